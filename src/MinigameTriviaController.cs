using UnityEngine;

[System.Serializable]
public class Trivia
{
	public string titleKey;
	public string[] answersKeys;
	public int correctAnswer;	
}

/// <summary>
/// Shows one trivia question and completes on the correct button, fails on any other.
/// </summary>
public class MinigameTriviaController : MinigameController
{
	[SerializeField]
	private MinigameTriviaButton[] buttons;
	
	[SerializeField]
	private Trivia[] allTrivia;
	
	[SerializeField]
	private int[] triviaStatus;
	
	private int selectedIndex;
	private int correctButtonId;
	
	public override void Start ()
	{
		// Do the base stuff
		base.Start ();
		
		// No selected index
		selectedIndex = -1;
		
		// Create status array
		triviaStatus = new int[ allTrivia.Length ];
		
		// Set all trivia as available
		for (int i = 0; i < triviaStatus.Length; i++)
		{
			triviaStatus[i] = 0;
		}
	}
	
	public override void Reset ()
	{
		// Reset the buttons
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i] != null)
			{
				buttons[i].Reset();
			}
		}
	}
	
	public override void Activate (MinigamesCoordinator minigamesCoordinator, UIMinigamesCoordinator uiMinigamesCoordinator, float duration)
	{
		// Do the base stuff
		base.Activate(minigamesCoordinator, uiMinigamesCoordinator, duration);
		
		// Select the trivia
		selectedIndex = -1;
		int attempts = 0;
		do
		{
			// Get a random trivia
			int randomIndex = Random.Range(0, allTrivia.Length);
			
			// Check status
			int status = triviaStatus[randomIndex];
			if (status == 0)
			{
				// Can use this one
				selectedIndex = randomIndex;
				
				// Set the repeat frequency
				triviaStatus[randomIndex] = Random.Range(1, 4);
			}
			else
			{
				// Decrement usage
				triviaStatus[randomIndex]--;
				if (triviaStatus[randomIndex] < 0)
				{
					triviaStatus[randomIndex]= 0;
				}
			}
			
			// Avoid too many attempts
			attempts++;
			// Caps the search so an all-cooling set cannot hang; every rejected draw also shortens
			// a cooldown.
			if (attempts > 1000)
			{
				break;
			}
			
		} while (selectedIndex == -1);
		// If can't select a valid trivia, just select a random one
		if (selectedIndex == -1)
		{
			selectedIndex = Random.Range(0, allTrivia.Length);
			triviaStatus[selectedIndex] = Random.Range(1, 4);
		}
		
		// Get the selected trivia
		Trivia selected = allTrivia[selectedIndex];
		
		// Setup the buttons
		int buttonsCount = buttons.Length;
		int correctAnswer = selected.correctAnswer;
		for (int i = 0; i < buttonsCount; i++)
		{
			// Each trivia needs at least as many answer keys as there are buttons.
			buttons[i].AnswerKey = selected.answersKeys[i];
			buttons[i].Show(true, duration);
			if (i == correctAnswer)
			{
				// Correctness is judged by UniqueId, not by the button index, when the press
				// arrives.
				correctButtonId = buttons[i].UniqueId;
			}
		}
		
		// Configure the instructions
		instructions = Localization.Get(selected.titleKey);
		
		// React to events
		SubscribeToNotifications();
	}
	
	public override void Deactivate (float duration)
	{
		// Do the base stuff
		base.Deactivate(duration);
		
		// Hide all the buttons
		int buttonsCount = buttons.Length;
		for (int i = 0; i < buttonsCount; i++)
		{
			buttons[i].Hide(true, duration);
		}
		
		// Stop reacting to events
		UnsubscribeToNotifications();
	}
	
	void SubscribeToNotifications ()
	{
		NotificationCenter nc = NotificationCenter.DefaultCenter;
		nc.AddSubscriber(MinigameTriviaButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent" );
	}
	
	void UnsubscribeToNotifications ()
	{
		NotificationCenter nc = NotificationCenter.DefaultCenter;
		nc.RemoveSubscriber(MinigameTriviaButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent" );
	}
	
	void ButtonWasPressedEvent (Notification notification)
	{
		MinigameTriviaButton button = (MinigameTriviaButton)notification.Publisher;
		if (button != null)
		{
			int buttonId = button.UniqueId;
			
			// Determine if the click was in the correct button
			if (correctButtonId != buttonId)
			{
				NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameFailedNotification));
			}
			else
			{
				NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameCompletedNotification));
			}
		}
	}
}
