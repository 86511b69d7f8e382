using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a timed session of minigames, feeding results into shield energy and the score multiplier.
/// </summary>
public class MinigamesCoordinator : MonoBehaviour
{
	public enum MinigameMode
	{
		Unknown = -1,
		Setup = 0,
		Repair,
	}
	
	public static readonly string GameplayTimeExpiredNotification = "MinigameGameplayTimeExpired";
	
	public MinigameMode currentMode;

	[SerializeField]
	private GameObject setupMinigamesRoot;
	[SerializeField]
	private GameObject repairMinigameRoot;
	[SerializeField]
	private UIMinigamesCoordinator uiSetupMinigamesCoordinator;
	[SerializeField]
	private UIMinigamesCoordinator uiRepairMinigamesCoordinator;
	
	[SerializeField]
	private AudioClip activateEffect;
	[SerializeField]
	private AudioClip rightAnswerEffect;
	[SerializeField]
	private AudioClip wrongAnswerEffect;
	[SerializeField]
	private AudioClip lightOnSound;
	[SerializeField]
	private AudioClip lightOffSound;
	
	// Artibuting child components
	private ChildComponentList<MinigameController> setupPhaseMinigames;
	private ChildComponentList<MinigameController> repairPhaseMinigames;
	
	// Minigames
	private UIMinigamesCoordinator currentMinigameCoordinator;
	private MinigameController currentMinigame;
	
	// Gameplay Flags
	private bool paused;
	private bool playing;
	private bool currentMinigameFailed;
	private bool timeExpired;
	private bool changingMinigame;
	private bool pendingNotify;
	
	// Feedback values
	private float initialShieldStatus;
	private float restoredShieldValue;
	
	// Gameplay properties
	public float overallDuration = 60.0f;
	public float deactivateTime = 0.5f;
	public float activateTime = 0.5f;
	public float stillTime = 0.3f;
	
	// Gameplay controller
	private ShieldController shieldController;
	private ScoreController scoreController;
	
	// Audio sources
	private AudioSource audioSource;
	private AudioSource lightOnSource;
	private AudioSource lightOffSource;
	
	// Trivia
	private int triviaMinigameIndex;
	[SerializeField]
	private int triviaMaxFrequency = 4;
	[SerializeField]
	private int triviaMinigameCount;
	
	public void Start ()
	{
		// Get the minigame component lists
		setupPhaseMinigames = new ChildComponentList<MinigameController>(setupMinigamesRoot, true);
		repairPhaseMinigames = new ChildComponentList<MinigameController>(repairMinigameRoot, true);
		
		// Look for the trivia minigame
		triviaMinigameIndex = -1;
		for (int i = 0; i < repairPhaseMinigames.Count; i++)
		{
			MinigameController mc = repairPhaseMinigames[i];
			if (mc.GetComponent<MinigameTriviaController>()) 
			{
				triviaMinigameIndex = i;
				break;
			}
		}
		
		// Required references
		shieldController = GameplayController.SharedInstance.ShieldController;
		scoreController = GameplayController.SharedInstance.ScoreController;
		
		// Create audio sources
		audioSource = gameObject.AddComponent<AudioSource>();
		lightOnSource = gameObject.AddComponent<AudioSource>();
		lightOnSource.playOnAwake = false;
		lightOnSource.clip = lightOnSound;
		
		lightOffSource = gameObject.AddComponent<AudioSource>();
		lightOffSource.playOnAwake = false;
		// Both light sources use the on clip; the off source is distinguished only by its lower
		// pitch.
		lightOffSource.clip = lightOnSound;
		lightOffSource.pitch = 0.7f;
		
		// Set current state
		currentMinigame = null;
		currentMode = MinigameMode.Repair;
		
		// Initial UI values
		UpdateView();
	}
	
	public void BeginGameplay (MinigameMode mode)
	{
		// Set current mode
		currentMode = mode;
		
		// Update flags
		playing = true;
		// Stays paused until the light-on animation finishes and ActivateMinigame unpauses, so the
		// timer does not run during the intro.
		paused = true;
		currentMinigameFailed = false;
		timeExpired = false;
		changingMinigame = false;
		pendingNotify = false;
		// Number of non-trivia picks before trivia is forced; 0..triviaMaxFrequency-1.
		triviaMinigameCount = Random.Range(0, triviaMaxFrequency);
		
		// Mark restored to zero
		restoredShieldValue = 0;
		
		// Store initial shield status
		initialShieldStatus = shieldController.ActualShieldStatus;
		
		// Set the current minigame coordinator
		currentMinigameCoordinator = (currentMode == MinigameMode.Setup) ? uiSetupMinigamesCoordinator : uiRepairMinigamesCoordinator;
		
		// React to notifications
		SubscribeToNotifications();
		
		// Update UI
		UpdateView();
		
		// Turn on the lights
		currentMinigameCoordinator.LightOn();
		lightOnSource.Play();
	}
	
	public void EndGameplay ()
	{
		// Stop corotines
		StopAllCoroutines();
		
		// If we have a minigame, Deactivate it
		if (currentMinigame != null)
		{
			currentMinigame.Deactivate(0);
		}
		currentMinigame = null;
		
		// Set UI values
		currentMinigameCoordinator.SetInstructionsText(string.Empty);
		currentMinigameCoordinator.Reset();
		
		// Re place the blue shield
		float delay = 0.5f;
		// End text only appears when the shield started below full; it then gets a longer delay
		// before lights go off.
		if (initialShieldStatus < 1)
		{
			bool restored = (restoredShieldValue > 0);
			float difference = shieldController.ActualShieldStatus - initialShieldStatus;
			// Shown as a whole percentage, e.g. 0.4 to 0.65 gives 25.
			float diferencePercent = Mathf.Round(difference * 100);
			
			currentMinigameCoordinator.ShowEndPhaseText(restored, diferencePercent);
			delay = 2.5f;
		}
		
		// Put the light off after some time
		Invoke("LightOffUI", delay);
		
		// Turn off gameplay
		paused = true;
		playing = false;
		
		// Remove notifications
		UnsubscribeToNotifications();
	}
	
	public void LateUpdate ()
	{
		// Time-out is announced only after a minigame change finishes, and at most once per
		// session.
		if (timeExpired && !changingMinigame && pendingNotify)
		{
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, GameplayTimeExpiredNotification));
			pendingNotify = false;
		}
	}
	
	void LightOffUI ()
	{
		// Turn off the lights
		currentMinigameCoordinator.LightOff();
		lightOffSource.Play();
	}
	
	void SubscribeToNotifications ()
	{
		NotificationCenter nc = NotificationCenter.DefaultCenter;
		nc.AddSubscriber(MinigameController.MinigameCompletedNotification, this, "MinigameCompletedEvent");
		nc.AddSubscriber(MinigameController.MinigameFailedNotification, this, "MinigameFailedEvent");
		nc.AddSubscriber(UIMinigamesCoordinator.LightOnAnimationDidFinishedNotification, this, "LightOnAnimationDidFinishedEvent");
	}
	
	void UnsubscribeToNotifications ()
	{
		NotificationCenter nc = NotificationCenter.DefaultCenter;
		nc.RemoveSubscriber(MinigameController.MinigameCompletedNotification, this, "MinigameCompletedEvent");
		nc.RemoveSubscriber(MinigameController.MinigameFailedNotification, this, "MinigameFailedEvent");
		nc.RemoveSubscriber(UIMinigamesCoordinator.LightOnAnimationDidFinishedNotification, this, "LightOnAnimationDidFinishedEvent");
	}
	
	void StartPlaying ()
	{
		StartCoroutine(UpdateTime(overallDuration));
		ChangeMinigame();
	}
	
	void MinigameCompletedEvent (Notification notification)
	{
		if (!playing)
		{
			return;
		}
		
		// Play right answer
		audioSource.PlayOneShot(rightAnswerEffect);
		
		// Set failed to false
		currentMinigameFailed = false;
		
		// Notify energy change
		if (currentMinigame != null)
		{
			bool setupMode = (currentMode == MinigameMode.Setup);
			float energy = currentMinigame.RewardedEnergyValue;
			shieldController.IncreaseByMinigame(energy, setupMode);
			
			float currentEnergy = shieldController.ActualShieldStatus;
			float maxEnergy = (setupMode ? (shieldController.maxEnergy) : 1);
			// Outside setup mode full shield is 1.0; reaching it on a win raises the multiplier by
			// one.
			if (currentEnergy >= maxEnergy)
			{
				scoreController.IncreaseMultiplier(1);
			}
			
			// Update shield restored
			restoredShieldValue += energy;
		}
		
		// Update UI
		UpdateView();
		
		// When repairing
		if (currentMode == MinigameMode.Repair)
		{
			ChangeMinigame();
		}
	}
	
	void MinigameFailedEvent (Notification notification)
	{
		if (!playing)
		{
			return;
		}
		
		// Play wrong answer
		audioSource.PlayOneShot(wrongAnswerEffect);
		
		// Set failed flag
		currentMinigameFailed = true;
		
		// Update UI
		UpdateView();
		
		// On repear minigame
		if (currentMode == MinigameMode.Repair)
		{
			ChangeMinigame();
		}
	}
	
	void LightOnAnimationDidFinishedEvent (Notification notification)
	{
		// Start playing
		StartPlaying();
	}
	
	/// <summary>
	/// Counts down only while not paused, so transitions between minigames do not spend time.
	/// </summary>
	IEnumerator UpdateTime (float duration)
	{
		float totalTime = duration;
		while (totalTime > 0)
		{
			if (!paused)
			{
				totalTime -= Time.deltaTime;
				if (totalTime < 0)
				{
					totalTime = 0;
				}
			}
			
			// Update time counter
			if (currentMinigameCoordinator != null)
			{
				currentMinigameCoordinator.SetTimeValue(totalTime);
			}
			
			yield return null;
		}
		
		// Mark briefly as not playing to avoid player false dead
		playing = false;
		timeExpired = true;
		pendingNotify = true;
	}
	
	void ChangeMinigame ()
	{
		if (!playing)
		{
			return;
		}
		
		// Stop current task and start a new one
		StopCoroutine("ActivateMinigame");
		StartCoroutine("ActivateMinigame");
	}
	
	void UpdateView ()
	{
		float shieldStatus = shieldController.ActualShieldStatus;
		int shieldPercent = Mathf.RoundToInt( shieldStatus * 100 );
		
		int multiplier = scoreController.ActualMultiplier;
		
		if (currentMinigameCoordinator != null)
		{
			currentMinigameCoordinator.SetEnergyValue(shieldPercent);
			currentMinigameCoordinator.SetMultiplierValue(multiplier);
		}
	}
	
	IEnumerator ActivateMinigame ()
	{
		// Disable the current minigame coordinator buttons
		changingMinigame = true;
		currentMinigameCoordinator.SetUserInteractionEnabled(false);
		// Waiting one frame lets the disabled interaction take effect before the old minigame is
		// torn down.
		yield return new WaitForEndOfFrame();
		
		if (playing)
		{
			// Deactivate the current minigame
			if (currentMinigame != null)
			{
				currentMinigame.Deactivate(deactivateTime * 0.5f);
				currentMinigameCoordinator.ShowCompletionFeedback(deactivateTime, !currentMinigameFailed);
				currentMinigameCoordinator.SetInstructionsText(string.Empty);
				yield return new WaitForSeconds(deactivateTime);
			}
			
			// Wait after a still time
			yield return new WaitForSeconds(stillTime);
		}
		
		// Clean the current minigame coordinator
		currentMinigameCoordinator.Reset();
		
		if (playing)
		{
			// Activate a new minigame
			currentMinigame = GetMinigame();
			if (currentMinigame != null)
			{
				currentMinigame.Activate(this, currentMinigameCoordinator, activateTime);
				currentMinigameCoordinator.SetInstructionsText(currentMinigame.InstructionText);
				audioSource.PlayOneShot(activateEffect);
				
				// Wait for it
				yield return new WaitForSeconds(activateTime);
			}
			
			// Enable the current minigame coordinator buttons
			currentMinigameCoordinator.SetUserInteractionEnabled(true);
			// After time expiry the timer stays paused even though buttons are re-enabled.
			if (!timeExpired)
			{
				paused = false;
			}
		}
		
		changingMinigame = false;
	}
	
	MinigameController GetMinigame ()
	{
		// In setup mode, return the setup minigame
		if (currentMode == MinigameMode.Setup)
		{
			// Setup mode always uses the first setup minigame.
			return setupPhaseMinigames[0];
		}
		
		// On gameplay, return a random one
		int minigamesCount = repairPhaseMinigames.Count;
		int index = -1;
		
		// Verify if we need to select the trivia mini game
		triviaMinigameCount--;
		if (triviaMinigameIndex >= 0 && triviaMinigameIndex < minigamesCount && triviaMinigameCount < 0)
		{
			index = triviaMinigameIndex;
		}
		else
		{
			// Select a minigame randomly
			int attempts = 0;
			bool selected = false;
			do
			{
				// Selecrt a random minigame
				int randomIndex = Random.Range(0, minigamesCount);
				MinigameController mc = repairPhaseMinigames[randomIndex];
				
				// Determine if active
				if (mc != null)
				{
					// Only use active ones
					if (mc.gameObject.activeSelf)
					{
						index = randomIndex;
						selected = true;
					}
				}
				
				// Increment
				attempts++;
				// Limits random retries when few or no minigames are active; the linear scan below
				// then takes over.
				if (attempts > 1000)
				{
					selected = true;
				}
				
			} while (selected == false);
			
			// If no minigame yet, get the first active one
			if (index == -1)
			{
				for (int i = 0; i < minigamesCount; i++)
				{
					MinigameController mc = repairPhaseMinigames[i];
					if (mc != null)
					{
						if (mc.gameObject.activeSelf)
						{
							index = i;
							break;
						}
					}
				}
			}
		}
		
		// Set trivia probability if necessary
		if (index == triviaMinigameIndex)
		{
			// After trivia, the next one comes after 0 to triviaMaxFrequency-2 more picks.
			triviaMinigameCount = Random.Range(1, triviaMaxFrequency);
		}
		
		// If no active minigame exists, index stays -1 here.
		return repairPhaseMinigames[index];
	}
}
