/*
 * Keeps one persistent app-wide component that holds the starting menu state, the chosen game mode
 * and the guest flag, sets the localization language on Awake, and loads scenes by name after a
 * delay. Each scene request stores a name in pendingLoadLevelName and schedules InternalLoadLevel,
 * cancelling any earlier schedule so only the latest request loads. DefaultManager creates the
 * instance on first access.
 */
using UnityEngine;

public class AppManager : MonoBehaviour
{
	private const string DefaultManagerName = "Default AppManager";
	
	private static AppManager defaultManager;
	
	[SerializeField]
	private UIMenuCoordinator.StateNames	startingMenuState;	
	
	[SerializeField]
	private ForcedLanguage forcedLanguage;
	
	private bool playingAsGuest;
	
	[SerializeField]	
	private GameModes currentGameMode;
	
	private string	pendingLoadLevelName;
	
	public static bool	DefaultManagerCreated
	{	
		get
		{
			return defaultManager != null;
		}
	}
	
	public static AppManager	DefaultManager
	{
		get
		{
			if (!DefaultManagerCreated)
			{				
				// Created lazily on first access, and DontDestroyOnLoad keeps it across scene
				// loads so later callers reuse the same instance.
				defaultManager = SingletonUtility.LoadSingleton<AppManager>(DefaultManagerName);
				
			    if (defaultManager != null)
					DontDestroyOnLoad(defaultManager.gameObject);
			}
			
			return defaultManager;
		}
	}
	
	public UIMenuCoordinator.StateNames	StartingMenuState
	{
		get { return startingMenuState; }
	}
	
	public bool	PlayingAsGuest
	{
		get { return playingAsGuest; }
	}
	
	public GameModes	CurrentGameMode
	{
		get { return currentGameMode; }
	}

	public void	Awake()
	{		
		DontDestroyOnLoad(gameObject);
		
		string systemLanguage = (Application.systemLanguage == SystemLanguage.Italian) ? "Italian" : "English";
		// A forced language wins, using its enum name ("English" or "Italian"). With None, only an
		// Italian system language gives "Italian" and any other gives "English".
		Localization.language = (forcedLanguage == ForcedLanguage.None) ? systemLanguage : forcedLanguage.ToString();
	}
	
	public void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus)
		{	
		}
	}
	
	public string GetCurrentLanguage()
	{	
		// This is based only on the system language, so it can differ from a forcedLanguage
		// applied in Awake.
		return ( Application.systemLanguage == SystemLanguage.Italian) ? "it" : "en";
	}
	
	public void OpenOblivionHomepage()
	{
		const string englishHomepage = "http://www.themepark.example/en";
		const string italianHomepage = "http://www.themepark.example";
		
		string url = englishHomepage;
		
		if (Application.systemLanguage == SystemLanguage.Italian)
			url = italianHomepage;
		
		Application.OpenURL(url);
	}
	
	public void StartMenu()
	{				
		// Invoke delays run on scaled time, so restoring the time scale lets the delayed load fire
		// even after a pause.
		Time.timeScale = 1.0f;

		pendingLoadLevelName = "mainmenu";
		CancelInvoke("InternalLoadLevel");
		Invoke("InternalLoadLevel", 0.1f);
	}	
	
    public void StartGame(GameModes gameMode, bool guestMode, float delay)
	{
		// RestartGame reuses these values, so they stay in effect until the next StartGame call.
		currentGameMode = gameMode; 
		playingAsGuest = guestMode;
						
		Time.timeScale = 1.0f;
		pendingLoadLevelName = "loading";
		CancelInvoke("InternalLoadLevel");
		Invoke("InternalLoadLevel", delay);		
	}
	
	public void RestartGame()
	{	
   		Time.timeScale = 1.0f;
		pendingLoadLevelName = "loading";
		CancelInvoke("InternalLoadLevel");
		Invoke("InternalLoadLevel", 0.1f);	
	}
	
	
	private void InternalLoadLevel()
	{
		Application.LoadLevel(pendingLoadLevelName);
	}

	public bool CanUseUberEffects()
	{
		return false;
	}
	
	
	private enum ForcedLanguage
	{
		None,
		English,
		Italian
	}
	
	public enum GameModes
	{
		None = -1,
		Survival,
		Shooter
	}
}
