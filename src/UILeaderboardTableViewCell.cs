/*
 * Fills one leaderboard row with a username, a formatted score and a position. Each property
 * setter stores its value and redraws all three labels through UpdateView. Setting the four
 * properties in turn therefore redraws the row four times, and the last values win.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UILeaderboardTableViewCell.
/// Represent a empty cell in the Leaderboard TableView. This clase know how fill the cell view with a username and the recpective score.
/// </summary>

public class UILeaderboardTableViewCell : UITableViewCell 
{
    [SerializeField]
    private Text usernameLabel;
    private string username;
	public string Username
	{
		set
		{
			username = value;
			UpdateView();
		}
		get
		{
			return username;
		}
	}

    [SerializeField]
    private Text highscoreLabel;
    private long highscore;
	public long Highscore 
	{
		set
		{
			highscore = value;
			UpdateView();
		}
		get
		{
			return highscore;
		}
	}

    [SerializeField]
    private Text positionLabel;
	private int position;
	public int Position
	{
		set
		{
			position = value;
			UpdateView();
		}
		get
		{
			return position;
		}
	}

    [SerializeField]
    private Color defaultColor;
    [SerializeField]
    private Color currentUserColor;

	private bool isCurrentUser;
	public bool IsCurrentUser
	{
		set
		{
			isCurrentUser = value;
			UpdateView();
		}
		get
		{
			return isCurrentUser;
		}
	}

	private void UpdateView()
	{
        // Each label is optional; Unity's implicit bool conversion skips one that is unassigned or
        // destroyed.
        if (usernameLabel)
        {
            usernameLabel.text = username;
            // IsCurrentUser colours all three labels alike: currentUserColor when true, otherwise
            // defaultColor.
            usernameLabel.color = IsCurrentUser ? currentUserColor : defaultColor;
        }

        if (highscoreLabel)
        {
            string formattedScore = string.Empty;
            ScoreController.FormatScore(highscore, out formattedScore);
            highscoreLabel.text = formattedScore;
            highscoreLabel.color = IsCurrentUser ? currentUserColor : defaultColor;
        }
        
        if (positionLabel)
        {
            // The position is shown as a plain integer, without score formatting.
            positionLabel.text = position.ToString();
            positionLabel.color = IsCurrentUser ? currentUserColor : defaultColor;
        }
	}
}
