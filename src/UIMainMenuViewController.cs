/*
 * Fills the main menu with the current user's name, localized rank, formatted high score and the
 * locked or unlocked state of extra content. Activate and Deactivate both only refresh the view,
 * and when there is no current user the labels keep their previous text. Button handlers hand off
 * to UIMenuCoordinator or AppManager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIMainMenuViewController
/// How user's interact with this page?
/// Play -> Nothing, Play is Single Gameplay
/// Profile -> Information about the current loged user (username, rank, highscore)
/// Information -> Web Page
/// Leaderboard -> Show worldwide leaderboard, Summit and the first 10 scores
/// </summary>

public class UIMainMenuViewController : MonoBehaviour 
{
    [SerializeField]
	private Text nameLabel;

	[SerializeField]
	private Text rankLabel;
	
    [SerializeField]
    private Text highScoreLabelValue;

    [SerializeField]
    private GameObject uiExtraContentRoot;
    [SerializeField]
    private GameObject uiPLayLockedRoot;
    [SerializeField]
    private GameObject uiPlayUnlockedRoot;

	public void Activate()
	{
		UpdateView();
	}

	public void Deactivate()
	{
		UpdateView();
	}

	public void UpdateView()
	{
		UserProfile currentUser = UserProfilesCoordinator.DefaultCoordinator.CurrentUser;

		if (currentUser == null)
		{
			return;
		}

        nameLabel.text = currentUser.Name;
			
		// Example: a UserRank whose integer value is 2 gives the key profile_rank_2, whose
		// localized text is then inserted into the menu_rank format.
		string key = "profile_rank_" + ((int)currentUser.UserRank).ToString();
		if (!string.IsNullOrEmpty(key)) 
		{
			this.rankLabel.text = string.Format(Localization.Get("menu_rank"), Localization.Get(key));
		}

		string formattedScore = string.Empty;
		ScoreController.FormatScore(currentUser.HighScore, out formattedScore);
		highScoreLabelValue.text = formattedScore;
        
        if(uiExtraContentRoot != null)
        {
            // This root is active only while extra content is still locked.
            uiExtraContentRoot.SetActive(!currentUser.UnlockedExtra);
        }

        // Both roots must be assigned; they are always set to opposite states, so exactly one of
        // them shows.
        if(uiPLayLockedRoot != null && uiPlayUnlockedRoot != null)
        {
            bool unlocked = currentUser.UnlockedExtra;
            uiPLayLockedRoot.SetActive(!unlocked);
            uiPlayUnlockedRoot.SetActive(unlocked);
        }
	}

	# region Buttons Actions

	public void OnProfileButtonPressed()
	{
		UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.UserProfile);
	}

	public void OnLeaderboardsButtonPressed()
	{
		UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.Leaderboard);
	}

	public void OnWebButtonPressed()
	{
        AppManager.DefaultManager.OpenOblivionHomepage();
	}

    public void UnlockButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.UnlockExtraContent();
    }
	# endregion Buttons Actions
}
