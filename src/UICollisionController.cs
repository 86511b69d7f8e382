/*
 * Flashes an image white for a moment when an entity hits the player, and clears it when a flying
 * phase begins or is about to end. Subscriptions are made in Awake, but the Image is only fetched
 * in Start, so hits reported before Start do nothing. In Survival mode, the shield's polarity and
 * the entity's energy type decide whether a hit flashes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UICollisionController : MonoBehaviour {
    private Image image;

    public void Awake() {
        SubscribeToNotifications();
    }

    public void Start() {
        image = GetComponent<Image>();

        ResetView();
    }

    private void SubscribeToNotifications() {
        NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");
        NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseWillEndNotification, this, "FlyingPhaseWillEndEvent");

        NotificationCenter.DefaultCenter.AddSubscriber(EntityController.EntityDidCollideWithPlayerNotification, this, "EntityDidCollideWithPlayerEvent");
    }

    private void FlyingPhaseDidBeganEvent(Notification notification) {
        ResetView();
    }

    private void FlyingPhaseWillEndEvent(Notification notification) {
        ResetView();
    }

    /// <summary>
    /// The flash shows on every hit outside Survival mode. In Survival mode a Generic entity always
    /// flashes, a TypeB only while the shield is positive, and a TypeA only while it is not.
    /// </summary>
    private void EntityDidCollideWithPlayerEvent(Notification notification) {
        if (image != null) {
            // The publisher of this notification is taken to be the colliding EntityController.
            var entity = (EntityController)notification.Publisher;
            if (entity != null) {
                var showFlash = true;

                var gameMode = AppManager.DefaultManager.CurrentGameMode;

                var gameplayController = GameplayController.SharedInstance;

                if (gameMode == AppManager.GameModes.Survival) {
                    var shield = gameplayController.ShieldController;

                    var entityEnergyType = entity.EnergyType;
                    if (entityEnergyType != EntityController.EnergyTypes.Generic) {
                        var isPositiveMode = shield.IsPositiveMode;

                        showFlash = ((isPositiveMode && entityEnergyType == EntityController.EnergyTypes.TypeB) ||
                            (!isPositiveMode && entityEnergyType == EntityController.EnergyTypes.TypeA));
                    }
                }

                if (showFlash) {
                    // Stopping first restarts the flash on rapid hits, instead of running two
                    // coroutines that would each reset the colour.
                    StopCoroutine("PerformFlashFeedback");
                    StartCoroutine("PerformFlashFeedback");
                }
            }
        }
    }

    private void ResetView() {
        if (image != null) {
            image.color = new Color(1f, 1f, 1f, 0f);
        }
    }

    /// <summary>
    /// The image is opaque white for two end-of-frame waits, then transparent again. Only the alpha
    /// changes, so the flash toggles visibility while the colour stays white.
    /// </summary>
    private IEnumerator PerformFlashFeedback() {
        image.color = new Color(1f, 1f, 1f, 1f);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        image.color = new Color(1f, 1f, 1f, 0f);
    }
}
