/*
 * Drives the leaderboard screen. Activate fills in the player's name, formatted high score and
 * completed-achievement count, shows a loading message and requests the user's scores from
 * UserProfilesCoordinator. Results arrive as notifications subscribed by method name, and each
 * handler removes its request's subscriptions. On success a handler copies CurrentHighScores and
 * UserPosition, reloads the table and swaps the message group for the table group by alpha.
 * OnTopButtonPressed switches between this user-centred list and the top list, and the Top flag
 * records which one is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UILeaderboardTableViewController.
/// Manage a tableview where every cell repreent a highscore that contains a username and the respective score. This class is reponsible to populate the
/// tableview with the first 10 scores in Oblivion, storead in an online database.
/// </summary>

public class UILeaderboardTableViewController : MonoBehaviour, UITableViewDataSource
{
	[SerializeField]
	private UITableView tableView;

    [SerializeField]
    private UILeaderboardTableViewCell cellPrefab;

	/// <summary>
	/// Row count handed to the table; it is replaced by the copied list's count on each successful
	/// load, and GetCellForRowInTableView reads currentHighScores by the same row index.
	/// </summary>
	private int numberOfRows = 10;
	private List<HighScoreSnapshot> currentHighScores = new List<HighScoreSnapshot>();

	/// <summary>
	/// Copied from UserProfilesCoordinator on each successful load and compared with each cell's
	/// Position to pick the highlighted row; it is -1 until then.
	/// </summary>
	private int userPosition = -1;

    [SerializeField]
    private CanvasGroup messageGroup;
	[SerializeField]
	private Image messageIcon;
    [SerializeField]
    private UILocalize messageLabel;
    [SerializeField]
    private Sprite loadingSprite;
    [SerializeField]
    private Sprite errorSprite;
    [SerializeField]
    private Sprite okSprite;

	[SerializeField]
	private Text nicknameLabel;
	[SerializeField]
	private Text highscoreLabel;

	[SerializeField]
	private Image leaderboardModeImage;
	[SerializeField]
	private Sprite leaderboardTopMode;
	[SerializeField]
	private Sprite leaderboardUserMode;
	[SerializeField]
	private Text leaderboardModeText;

    [SerializeField]
    private GameObject leaderboardModeButton;

	/// <summary>
	/// True while the top list is shown, false for the user-centred list. The setter re-enables the
	/// mode button that each request hides while loading, and it shows the sprite and text of the
	/// other mode, the one a press would switch to.
	/// </summary>
	private bool top = false;
	private bool Top 
	{
		get
		{
			return top;
		}
		set 
		{
			top = value;

            if (leaderboardModeButton != null)
            {
                leaderboardModeButton.SetActive(true); // Enable leaderboard button
            }

            if (leaderboardModeImage != null)
            {
                leaderboardModeImage.sprite = top ? leaderboardUserMode : leaderboardTopMode;
            }

            if (leaderboardModeText != null)
            {
                leaderboardModeText.text = top ? Localization.Get("menu_text_player") : Localization.Get("menu_text_top");
            }
		}
	}

    [SerializeField]
    private List<UIAchievementItem> visibleAchievements;
    /// <summary>
    /// Index in visibleAchievements of the selected item, or -1 when none is selected.
    /// </summary>
    private int selectedAchievement = -1;

    private int completed;

    [SerializeField]
    private Text unlockedACLabel;

	/// <summary>
	/// Fetched with GetComponent on every access.
	/// </summary>
	private CanvasGroup TableGroup
	{
		get
		{
			return tableView.GetComponent<CanvasGroup>();
		}
	}

	public void Awake()
	{
		LoadTableViewCellPrefab();
	}


    public void Start()
    {
    }

	public void Activate()
	{
		UserProfile currentUser = UserProfilesCoordinator.DefaultCoordinator.CurrentUser;

        if (currentUser != null)
        {
            nicknameLabel.text = currentUser.Name;
					
			string formattedScore = string.Empty;
			ScoreController.FormatScore(currentUser.HighScore, out formattedScore);
            highscoreLabel.text = formattedScore;

            // Reset on every activation so the count does not add to the previous one.
            completed = 0;
            foreach (UIAchievementItem item in visibleAchievements)
            {
                // Replaces each item's achievement with the user's status; a null status is
                // skipped, leaving the item's own achievement, and not counted.
                Achievement status = currentUser.GetAchievementStatus(item.Achievement);
                if (status == null)
                {
                    continue;
                }
                item.Achievement = status;

                // Only achievements at exactly 100 percent count as completed.
                if (item.Achievement.Percent == 100)
                {
                    completed += 1;
                }
            }

            string text = Localization.Get("achievements_unlocked");
            // Example: with 3 of 8 visible items complete, 3 and 8 fill the first two placeholders
            // of the localized text.
            unlockedACLabel.text = string.Format(text, completed, visibleAchievements.Count);
        }

        // Hidden while loading; the Top setter shows it again after a successful load or a
        // user-not-found result.
        if (leaderboardModeButton != null)
        {
            leaderboardModeButton.SetActive(false); // Disable leaderboard button
        }

		ShowMessage(UIAlertController.Style.ProgressView, "leaderboard_loading");
		UserProfilesCoordinator.DefaultCoordinator.GetUserHighScore(10);
		UserProfilesCoordinator.DefaultCoordinator.SaveDirtyUsers(); // Username may changed in Localization.

		Subscribe("GetUserHighScoreDidSucceed", "GetUserHigscoreSucceeded");
		Subscribe("GetUserHighScoreDidFail", "GetUserHigscoreFailed");
		// Here a user-not-found result goes straight to loading the top list.
		Subscribe("GetUserHighScoreNotFound", "ShowTopLeaderboards");
	}

	public void Deactivate()
	{
		UnsubscribeToNotifications();
	}

	/// <summary>
	/// Removes each notification and method pair that Activate, ShowUserPosition and
	/// ShowTopLeaderboards can add.
	/// </summary>
	private void UnsubscribeToNotifications()
	{
		Unsubscribe("GetUserHighScoreNotFound", "ShowTopLeaderboards");
		
		Unsubscribe("GetHighScoreDidSucceed", "GetHighscoreSucceeded");
		Unsubscribe("GetHighScoreDidFail", "GetHighscoreFailed");
		Unsubscribe("GetHighScoreNotFound", "GetHighscoreFailed");

        Unsubscribe("GetUserHighScoreDidSucceed", "GetUserHigscoreSucceeded");
        Unsubscribe("GetUserHighScoreDidFail", "GetUserHigscoreFailed");
        Unsubscribe("GetUserHighScoreNotFound", "GetUserHighscoreNotFound");
	}

	private void Subscribe(string notification, string method)
	{
		NotificationCenter.DefaultCenter.AddSubscriber(notification, this, method);
	}

	private void Unsubscribe(string notification, string method)
	{
		NotificationCenter.DefaultCenter.RemoveSubscriber(notification, this, method);
	}

	# region UITableViewDataSource

	public int GetNumberOfRowsForTableView(UITableView tableView)
	{
		return numberOfRows;
	}

	public float GetHeightForRowInTableView(UITableView tableView, int row)
	{
        // Every row has the prefab's own RectTransform height.
        return (cellPrefab.transform as RectTransform).rect.height;
	}

	public UITableViewCell GetCellForRowInTableView(UITableView tableView, int row)
	{
		// Reuses a pooled cell with the prefab's reuse identifier when one is available, otherwise
		// instantiates a new copy of the prefab.
		UILeaderboardTableViewCell cell = tableView.GetReusableCell(cellPrefab.reuseIdentifier) as UILeaderboardTableViewCell;

		if (cell == null)
		{
			cell = (UILeaderboardTableViewCell)Instantiate(cellPrefab);
        }

        
        HighScoreSnapshot snapshot = currentHighScores[row];

        cell.Username = snapshot.UserName;
        cell.Position = snapshot.Position;
        cell.Highscore = snapshot.Score;

        // Example: with userPosition 7, only the cell showing position 7 takes the current-user
        // colour.
        cell.IsCurrentUser = (cell.Position == userPosition); // Check if the cell beongs to the current user and higlight
		
		return cell;
	}

	# endregion UITableViewDataSource

	# region Cell Instantiate

	private void LoadTableViewCellPrefab()
	{
		string path = "Prefabs/UILeaderboardTableItem";
		GameObject prefabGo = Resources.Load(path) as GameObject;
		// When the resource loads, its cell component replaces the serialized cellPrefab;
		// otherwise the serialized prefab is kept.
		if (prefabGo != null)
		{
			cellPrefab = prefabGo.GetComponent<UILeaderboardTableViewCell>();
		}
	}
	# endregion Cell Instantiate


    /// <summary>
    /// Repeats Activate's request, but a user-not-found result goes to GetUserHighscoreNotFound,
    /// which shows the no-ranked error instead of loading the top list.
    /// </summary>
    private void ShowUserPosition()
    {
        if (leaderboardModeButton != null)
        {
            leaderboardModeButton.SetActive(false); // Disable leaderboard button
        }

        ShowMessage(UIAlertController.Style.ProgressView, "leaderboard_loading");
        UserProfilesCoordinator.DefaultCoordinator.GetUserHighScore(10);
        UserProfilesCoordinator.DefaultCoordinator.SaveDirtyUsers(); // Username may changed in Localization.

		Subscribe("GetUserHighScoreDidSucceed", "GetUserHigscoreSucceeded");
		Subscribe("GetUserHighScoreDidFail", "GetUserHigscoreFailed");
		Subscribe("GetUserHighScoreNotFound", "GetUserHighscoreNotFound");
    }

	private void GetUserHigscoreSucceeded()
	{
		Unsubscribe("GetUserHighScoreDidSucceed", "GetUserHigscoreSucceeded");
		Unsubscribe("GetUserHighScoreDidFail", "GetUserHigscoreFailed");
		Unsubscribe("GetUserHighScoreNotFound", "ShowTopLeaderboards");

        // The table reads from this copy rather than from the coordinator's collection.
        currentHighScores = new List<HighScoreSnapshot>(UserProfilesCoordinator.DefaultCoordinator.CurrentHighScores);
        userPosition = UserProfilesCoordinator.DefaultCoordinator.UserPosition;

        numberOfRows = currentHighScores.Count;
		tableView.dataSource = this;
        tableView.ReloadData();
		StartCoroutine(RefreshTableViewPosition());

        messageGroup.alpha = 0f;
        TableGroup.alpha = 1f;

        // Marks the user-centred view, so the button offers the top list next.
        Top = false;
	}

    private void GetUserHigscoreFailed()
    {
		Unsubscribe("GetUserHighScoreDidSucceed", "GetUserHigscoreSucceeded");
		Unsubscribe("GetUserHighScoreDidFail", "GetUserHigscoreFailed");
		Unsubscribe("GetUserHighScoreNotFound", "ShowTopLeaderboards");
        
        // The mode button stays hidden here because Top is not set.
        ShowMessage(UIAlertController.Style.ErrorView, "leaderboard_error");
    }

	private void GetUserHighscoreNotFound()
	{
		Unsubscribe("GetUserHighScoreDidSucceed", "GetUserHigscoreSucceeded");
		Unsubscribe("GetUserHighScoreDidFail", "GetUserHigscoreFailed");
		Unsubscribe("GetUserHighScoreNotFound", "ShowTopLeaderboards");
		
		Top = false;

        // This is the one message during which OnTopButtonPressed still accepts a press and
        // switches modes.
        ShowMessage(UIAlertController.Style.ErrorView, "leaderboard_error_noranked");
	}

    # region Button Actions

    public void OnTopButtonPressed()
	{
		// Presses are ignored while any message is visible, such as loading or an error, except
		// the no-ranked error. Example: during loading the alpha is 1 and the key is
		// leaderboard_loading, so the press returns here.
		if (messageGroup.alpha == 1f && !messageLabel.key.Equals("leaderboard_error_noranked")) {
			return;
		}

		// When the top list is showing, a press switches back to the user-centred list; otherwise
		// it requests the top list.
		if (Top) {
			ShowUserPosition ();
		}
		else {
			ShowTopLeaderboards ();
		}
	}

    private void ShowTopLeaderboards()
    {
		// Drops the user-request subscriptions first, so a later user result does not reach those
		// handlers while the top list loads.
		Unsubscribe("GetUserHighScoreNotFound", "ShowTopLeaderboards");
		Unsubscribe("GetUserHighScoreDidSucceed", "GetUserHigscoreSucceeded");
		Unsubscribe("GetUserHighScoreDidFail", "GetUserHigscoreFailed");
		Unsubscribe("GetUserHighScoreNotFound", "GetUserHigscoreFailed");

        if (leaderboardModeButton != null)
        {
            leaderboardModeButton.SetActive(false); // Disable leaderboard button
        }

        ShowMessage(UIAlertController.Style.ProgressView, "leaderboard_loading");
        UserProfilesCoordinator.DefaultCoordinator.GetHighScore(0, 10);

		Subscribe("GetHighScoreDidSucceed", "GetHighscoreSucceeded");
		Subscribe("GetHighScoreDidFail", "GetHighscoreFailed");
		// A not-found result for the top list is handled as a failure.
		Subscribe("GetHighScoreNotFound", "GetHighscoreFailed");
    }

    public void GetHighscoreSucceeded()
    {
		Unsubscribe("GetHighScoreDidSucceed", "GetHighscoreSucceeded");
		Unsubscribe("GetHighScoreDidFail", "GetHighscoreFailed");
		Unsubscribe("GetHighScoreNotFound", "GetHighscoreFailed");

        currentHighScores = new List<HighScoreSnapshot>(UserProfilesCoordinator.DefaultCoordinator.CurrentHighScores);
        userPosition = UserProfilesCoordinator.DefaultCoordinator.UserPosition;

        numberOfRows = currentHighScores.Count;
        tableView.dataSource = this;
        tableView.ReloadData();
        StartCoroutine(RefreshTableViewPosition());

        messageGroup.alpha = 0f;
        TableGroup.alpha = 1f;

        // Marks the top list, so the button offers the user-centred view next.
        Top = true;
    }

    public void GetHighscoreFailed()
    {
		Unsubscribe("GetHighScoreDidSucceed", "GetHighscoreSucceeded");
		Unsubscribe("GetHighScoreDidFail", "GetHighscoreFailed");
		Unsubscribe("GetHighScoreNotFound", "GetHighscoreFailed");

        ShowMessage(UIAlertController.Style.ErrorView, "leaderboards_error");
    }

	# endregion Backend caller

	/// <summary>
	/// Waits one frame after the reload, scrolls to the bottom and refreshes the visible rows, then
	/// returns to the top and refreshes again, leaving the list at its start.
	/// </summary>
	private IEnumerator RefreshTableViewPosition()
	{
		yield return 0;
		tableView.scrollY = tableView.scrollableHeight;
		tableView.RefreshVisibleRows();
		tableView.scrollY = 0f;
		tableView.RefreshVisibleRows();
	}


    # region Button Actions

    public void OnHomeButtonPressed()
    {
        UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.MainMenu);
    }

    # endregion Button Actions


	/// <summary>
	/// Replaces the table with the message group. The icon's rotation tween is reset and runs only
	/// for ProgressView, so only the loading icon spins.
	/// </summary>
	private void ShowMessage(UIAlertController.Style style, string message = "")
	{
		messageGroup.alpha = 1f;
		TableGroup.alpha = 0f;

        messageIcon.GetComponent<UITweenRotation>().ResetToBeginning();
		messageIcon.GetComponent<UITweenRotation>().enabled = style == UIAlertController.Style.ProgressView;

		messageLabel.key = message;
		// SendMessage reaches UILocalize's private OnLocalize by name, which looks up the new key
		// and writes the localized text into the label.
		messageLabel.SendMessage("OnLocalize");

		// Any style not listed keeps the previous sprite.
		switch (style)
		{
			case UIAlertController.Style.ProgressView:
				messageIcon.sprite = loadingSprite;
				break;
			case UIAlertController.Style.ErrorView:
				messageIcon.sprite = errorSprite;
				break;
			case UIAlertController.Style.InfoView:
				messageIcon.sprite = okSprite;
				break;
		}
	}

    public void OnAchievementSelected (UIAchievementItem sender) 
    {
        // A missing sender, or a press on the item already selected, changes nothing.
        if (sender == null || sender.Selected == true)
        {
            return;
        }

        // Only one item stays selected: the previous one is cleared by its stored index before the
        // new index is stored and the sender is marked.
        if (selectedAchievement != -1)
        {
            visibleAchievements[selectedAchievement].Selected = false;
        }

        selectedAchievement = visibleAchievements.IndexOf(sender);
        sender.Selected = true;
    }
}
