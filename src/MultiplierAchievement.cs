/*
 * Completes its achievement the first time the score multiplier reaches a threshold during play.
 */
using UnityEngine;

public class MultiplierAchievement : AchievementBehaviour {

    [SerializeField]
    private int multiplierNeeded = 20;

    public void ValueChanged() {
        // Rechecked on each multiplier change notification; with the default of 20, any multiplier
        // of 20 or more sets Percent to 100 and stops listening.
        if (this.multiplierNeeded <= GameplayController.SharedInstance.ScoreController.ActualMultiplier) {


            this.achievement.Percent = 100;
            this.changedStatus = true;

            this.StopBehaviour();
        }
    }

    // Events

    public override void BeginListeningToEvents() {
        base.BeginListeningToEvents();
        NotificationCenter.DefaultCenter.AddSubscriber(ScoreController.ActualMultiplierValueDidChangeNotification, this, "ValueChanged");
    }

    public override void EndListeningToEvents() {
        base.EndListeningToEvents();
        NotificationCenter.DefaultCenter.RemoveSubscriber(ScoreController.ActualMultiplierValueDidChangeNotification, this, "ValueChanged");
    }
}
