/*
 * Runs the game-over screen in two steps driven by flying-phase notifications.
 * FlyingGameplayWillOver enables the canvas but keeps it transparent, fills in score, earned XP
 * and rank, updates the signed-in profile and plays the popup sound. FlyingGameplayIsOver then
 * makes the screen visible, tells the achievement controller that gameplay ended and submits the
 * current user's score. When a new flying phase is about to begin, the canvas is hidden and
 * disabled again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameOverViewController : MonoBehaviour {
    private Canvas canvas;
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Text experienceValue;
    [SerializeField]
    private Text scoreValue;

    [SerializeField]
    private Text rankLabel;
    [SerializeField]
    private Text rankValueLabel;

    private AudioSource gameoverAudioSource;

    public void Awake() {
        SubscribeToNotifications();

        canvas = GetComponent<Canvas>();

        canvasGroup = GetComponent<CanvasGroup>();

        this.gameoverAudioSource = gameObject.GetComponent<AudioSource>();
    }

    /// <summary>
    /// The menu and restart buttons hand control to the app manager.
    /// </summary>
    public void MenuButtonWasPressed() {
        AppManager.DefaultManager.StartMenu();
    }

    public void RestartButtonWasPressed() {
        AppManager.DefaultManager.RestartGame();
    }

    private void SubscribeToNotifications() {
        var defaultCenter = NotificationCenter.DefaultCenter;

        defaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseWillBeginNotification, this, "FlyingPhaseWillBeginEvent");

        defaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingGameplayWillOverNotification, this, "FlyingGameplayWillOverEvent");
        defaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingGameplayIsOverNotification, this, "FlyingGameplayIsOverEvent");
    }

    private void FlyingPhaseWillBeginEvent(Notification notification) {
        if (canvasGroup != null) {
            canvasGroup.alpha = 0;
        }

        if (canvas != null) {
            canvas.enabled = false;
        }
    }

    private void FlyingGameplayWillOverEvent(Notification notification) {
        if (canvas != null) {
            canvas.enabled = true;
        }

        if (canvasGroup != null) {
            canvasGroup.alpha = 0;
        }

        var scoreController = GameplayController.SharedInstance.ScoreController;
        var experienceController = GameplayController.SharedInstance.ExperienceController;

        var profilesCoordinator = UserProfilesCoordinator.DefaultCoordinator;
        var profile = profilesCoordinator.CurrentUser;

        // A null current user counts as a guest: no profile is updated and the rank labels stay
        // hidden.
        var isGuest = (profile == null);

        string formattedScore;
        ScoreController.FormatScore(scoreController.ActualPoints, out formattedScore);

        scoreValue.text = formattedScore;

        // Earned XP always carries a plus sign, so 120 earned reads +120.
        string formattedXP = string.Format("+{0}", experienceController.Earned);

        experienceValue.text = formattedXP;

        rankValueLabel.gameObject.SetActive(isGuest);
        rankLabel.gameObject.SetActive(isGuest);

        // The stored high score rises only when beaten, and XP is added only when positive. Either
        // change marks the profile dirty.
        if (!isGuest) {
            if (scoreController.ActualPoints > profile.HighScore) {
                profile.HighScore = scoreController.ActualPoints;
                profile.Dirty = true;
            }

            if (experienceController.Earned > 0) {
                profile.XP += experienceController.Earned;
                profile.Dirty = true;
            }

            // Rank 0 hides both rank labels. Otherwise the name comes from the key profile_rank_
            // plus the rank, such as profile_rank_3 for rank 3.
            var rank = (int)profile.UserRank;

            rankLabel.gameObject.SetActive(rank >= 1);
            rankValueLabel.gameObject.SetActive(rank >= 1);

            var nameKey = "profile_rank_" + rank;
            rankValueLabel.text = Localization.Get(nameKey);
        } else {
            rankLabel.gameObject.SetActive(false);
            rankValueLabel.gameObject.SetActive(false);
        }

        if (this.gameoverAudioSource != null) {
            //The open-popup sound is a little bit late compare to the time it is requested. This delay is used to compensate this
            this.gameoverAudioSource.PlayDelayed(0.4f);
        }
    }

    private void FlyingGameplayIsOverEvent(Notification notification) {
        if (canvasGroup != null) {
            canvasGroup.alpha = 1;
        }

        var profilesCoordinator = UserProfilesCoordinator.DefaultCoordinator;

        AchievementController.DefaultController.GameplayDidEnd();

        // The user passed here is the coordinator's current user as read at this point, after the
        // achievement controller has been told that gameplay ended.
        profilesCoordinator.SetUserScore(profilesCoordinator.CurrentUser);
    }
}
