/*
 * Fills the profile panel from UserProfilesCoordinator's current user. It shows name, formatted
 * high score, XP, a localized rank name and an "unlocked N of M" line. A fill bar shows XP
 * progress between the current rank's threshold and the next. Activate and Deactivate both just
 * refresh, and with no logged-in user nothing is written. Logout clears the user through the
 * coordinator and returns to the title screen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class UIMenuProfileViewController : MonoBehaviour
{
    [SerializeField] private Text nameLabel;
    [SerializeField] private Text highScoreLabel;
    private string highScoreText;
    [SerializeField] private Text xpLabel;
    private string xpText;
	[SerializeField] private Text rankLabel;
	private string rankText;
	[SerializeField] private Image fillBar;
	[SerializeField] private Text fillBarValueLabel;
	
	[SerializeField] private Text rankListUnlockedLabel;
	[SerializeField] private List<Text> rankTresholdLabels;
    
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
        UserProfile user = UserProfilesCoordinator.DefaultCoordinator.CurrentUser;
        
        if (user == null)
        {
            return;
        }
        
        string scoreString = string.Empty;
        ScoreController.FormatScore(user.HighScore, out scoreString);
        
        nameLabel.text = user.Name;
        highScoreLabel.text = scoreString;
        xpLabel.text = user.XP.ToString();
        
		rankLabel.text = Localization.Get("profile_rank_" + (int)user.UserRank);
		
		// Ranks are zero-based and Rank.length serves as the rank count, so with five ranks a user
		// at rank 2 reads as 3 of 5.
		int rankId = (int)user.UserRank + 1;
		int rankTotalCount = (int)UserProfile.Rank.length;
		string rankUnlockText = Localization.Get("profile_unlocked");
		rankListUnlockedLabel.text = string.Format(rankUnlockText, rankId, rankTotalCount);
		
		// Clamped so the top rank points at itself instead of past the end of RankTresholds; the
		// branch below then avoids dividing by the zero rankLength this gives.
		int nextRankIndex = Mathf.Clamp((int)user.UserRank + 1, 0, (int)UserProfile.Rank.length - 1);
		
		int lowTreshold = UserProfile.RankTresholds[(int)user.UserRank];
		int rankLength = UserProfile.RankTresholds[nextRankIndex] - lowTreshold;
		string rankProgress = string.Empty;
		
		if ((int)user.UserRank < (int)UserProfile.Rank.length - 1)
		{
			// With thresholds 100 and 300 and 250 XP: (250 - 100) / 200 = 0.75, and the label
			// reads "0150/0200".
			fillBar.fillAmount = Mathf.Clamp01((float)(user.XP - lowTreshold) / rankLength);
			FormatRankProgress(rankLength, user.XP - lowTreshold, out rankProgress);
		}
		else
		{
			fillBar.fillAmount = 1f;
			// At the top rank the bar is full and the label reads "0000/0000".
			FormatRankProgress(0, 0, out rankProgress);
		}
		
		
		fillBarValueLabel.text = rankProgress;
		
		// Label i shows threshold i + 1, so RankTresholds needs at least Count + 1 entries; with
		// nextRankIndex 2, label 0 is hidden and labels 1 onward are shown.
		for (int i = 0; i < rankTresholdLabels.Count; i++)
		{
			rankTresholdLabels[i].text = UserProfile.RankTresholds[i + 1] + "XP";
			rankTresholdLabels[i].gameObject.SetActive(i + 1 >= nextRankIndex);
		}
	}
    
	public void OnHomeButtonPressed()
    {
		UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.MainMenu);
	}
	
	public void OnLogoutButtonPressed()
	{
		UserProfilesCoordinator.DefaultCoordinator.Logout();
        		
		UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.Titlescreen);
        
	}
	
	public static void FormatRankProgress(int rankLength, int current, out string result)
	{
        // Four-digit zero padding is a minimum; 12345 still prints in full.
        result = string.Format("{0:0000}/{1:0000}", current, rankLength);
    }
}
