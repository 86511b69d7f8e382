/*
 * Completes its achievement after a set number of flying phases end in a row without a shield
 * being consumed.
 */
using UnityEngine;

public class FlyingAchievement : AchievementBehaviour {

    private int current;
    [SerializeField]
    private int consecutivePerfectsNeeded = 3;

    public override void StartBehaviour() {
        // Resetting the streak at each start means progress never carries over between plays.
        current = 0;
        base.StartBehaviour();
    }

    public void ValueChanged() {
        current++;
        if (this.consecutivePerfectsNeeded <= current) {

            this.achievement.Percent = 100;
            this.changedStatus = true;

            this.StopBehaviour();
        }
    }

    /// <summary>
    /// Setting -1 rather than 0 makes the next phase end bring the streak only to 0, so the phase
    /// in which the shield was used does not count; for example, with 3 needed, end, end, shield,
    /// end leaves current at 0.
    /// </summary>
    public void Error() {
        current = -1;
    }

    public override void BeginListeningToEvents() {
        base.BeginListeningToEvents();
        NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidEndedNotification, this, "ValueChanged");
        NotificationCenter.DefaultCenter.AddSubscriber(ShieldController.ShieldHasBeenConsumedNotification, this, "Error");
    }

    public override void EndListeningToEvents() {
        base.EndListeningToEvents();
        NotificationCenter.DefaultCenter.RemoveSubscriber(GamePhaseFlyingController.FlyingPhaseDidEndedNotification, this, "ValueChanged");
        NotificationCenter.DefaultCenter.RemoveSubscriber(ShieldController.ShieldHasBeenConsumedNotification, this, "Error");
    }
}
