/*
 * Base for a game phase that owns a camera, an audio listener, a UI root and scene render
 * settings. Initialize finds them and switches them off; Prepare switches them on, tags the camera
 * MainCamera so Camera.main finds it, and applies the fog and ambient values; Cleanup switches
 * them off again but leaves the render settings as they are. Activate and Deactivate do nothing
 * here, and phase stays None unless a subclass sets it after base.Awake.
 */
using UnityEngine;

public class GamePhaseController : MonoBehaviour
{
	[System.Serializable]
	public class TransitionParams
	{
		public float inTime = 0.5f;
		public float stillTime = 0.5f;
		public float outTime = 0.5f;
	}
	
	public GameplayController.GamePhases Phase
	{
		get { return(phase); }
	}
	
	protected Camera 									controlledCamera = null;
	protected GameplayController.GamePhases		phase;
	
	protected AudioListener 							controllerAudioListener = null;
	
	public TransitionParams transitionParams;
	
	public GameObject	uiRoot = null;
	
	public bool 			fogEnabled = false;
	public FogMode 		fogMode = FogMode.Linear;
    public Color 			fogColor = new Color (0.2588235f, 0.2470588f, 0.2470588f);
    public float 			fogDensity = 0.005f;
	public Color 			ambientLight = new Color (0.5803922f, 0.5411765f, 0.4431373f);
		
	public virtual void Awake()
	{
		phase = GameplayController.GamePhases.None;
	}
	
	public virtual void Initialize()
	{
		// Initialize needs a child Camera, since the reference is used here without a null check;
		// Prepare and Cleanup do check it.
		controlledCamera = GetComponentInChildren<Camera>();
		controlledCamera.enabled = false;
		controlledCamera.tag = "Untagged";
		
		AudioListener[] listeners = GetComponentsInChildren<AudioListener>();
		if(listeners.Length > 0)
		{
			// Only the first listener found is managed; any others keep their state.
			controllerAudioListener = listeners[0];
			controllerAudioListener.enabled = false;
		}
		
		if(uiRoot != null) uiRoot.SetActive(false);
	}
	
	public virtual void Prepare()
	{
		if(controlledCamera != null)
		{
			controlledCamera.enabled = true;
			controlledCamera.tag = "MainCamera";
		}
		
		if(controllerAudioListener != null) controllerAudioListener.enabled = true;
		if(uiRoot != null) uiRoot.SetActive(true);
		
		// RenderSettings is global, so the most recently prepared phase sets fog and ambient light
		// for the whole scene.
		RenderSettings.fog = fogEnabled;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.ambientLight = ambientLight;
	}
	
	public virtual void Cleanup()
	{
		if(controlledCamera != null) 
		{
			controlledCamera.enabled = false;
			controlledCamera.tag = "Untagged";
		}
		
		if(controllerAudioListener != null) controllerAudioListener.enabled = false;
		if(uiRoot != null) uiRoot.SetActive(false);
	}
	
	public virtual void Activate()
	{
	}
	
	public virtual void Deactivate()
	{
	}
}
