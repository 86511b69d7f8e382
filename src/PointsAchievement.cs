/*
 * Completes its achievement once the player's points reach a threshold during play.
 */
using UnityEngine;

public class PointsAchievement : AchievementBehaviour {

    [SerializeField]
    private int pointsNeeded = 50000;

    public void ValueChanged() {
        // Each points change notification compares the current total; with the default of 50000,
        // reaching 50000 sets Percent to 100, flags the change and unsubscribes.
        if (this.pointsNeeded <= GameplayController.SharedInstance.ScoreController.ActualPoints) {

            this.achievement.Percent = 100;
            this.changedStatus = true;

            this.StopBehaviour();
        }
    }

    // Events

    public override void BeginListeningToEvents() {
        base.BeginListeningToEvents();
        NotificationCenter.DefaultCenter.AddSubscriber(ScoreController.ActualPointsValueDidChangeNotification, this, "ValueChanged");
    }

    public override void EndListeningToEvents() {
        base.EndListeningToEvents();
        NotificationCenter.DefaultCenter.RemoveSubscriber(ScoreController.ActualPointsValueDidChangeNotification, this, "ValueChanged");
    }
}
