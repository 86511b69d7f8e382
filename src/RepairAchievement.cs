/*
 * Completes its achievement after a set number of repair phases end with no failed minigame in
 * between.
 */
using UnityEngine;

public class RepairAchievement : AchievementBehaviour {

    /// <summary>
    /// StartBehaviour does not reset this count, so it carries over between plays of the same
    /// instance.
    /// </summary>
    private int current;
    [SerializeField]
    private int consecutivePerfectsNeeded = 3;

    public void ValueChanged() {
        current++;
        if (this.consecutivePerfectsNeeded <= current) {

            this.achievement.Percent = 100;
            this.changedStatus = true;

            this.StopBehaviour();
        }
    }

    public void Error() {
        // A failure sets -1 so the next repair phase end only brings the streak back to 0; for
        // example, with 3 needed, three more clean phase ends are then required.
        current = -1;
    }

    public override void BeginListeningToEvents() {
        base.BeginListeningToEvents();
        NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseRepairController.RepairPhaseDidEndedNotification, this, "ValueChanged");
        NotificationCenter.DefaultCenter.AddSubscriber(MinigameController.MinigameFailedNotification, this, "Error");
    }

    public override void EndListeningToEvents() {
        base.EndListeningToEvents();
        NotificationCenter.DefaultCenter.RemoveSubscriber(GamePhaseRepairController.RepairPhaseDidEndedNotification, this, "ValueChanged");
        NotificationCenter.DefaultCenter.RemoveSubscriber(MinigameController.MinigameFailedNotification, this, "Error");
    }
}
