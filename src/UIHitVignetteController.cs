/*
 * Flashes a coloured vignette image when an entity collides with the player, and clears it to
 * transparent when the flying phase begins or is about to end. Subscriptions are made in Awake,
 * but the image and tween are fetched only in Start. A collision notified before Start therefore
 * finds null fields and is ignored by the guard in the handler. The flash colour is white outside
 * Survival mode; in Survival it follows the shield mode unless the entity's energy type overrides
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHitVignetteController : MonoBehaviour
{
	private UITweenAlpha tweenAlpha;
	private Image vignetteImage;

	public void Awake()
	{
		SubscribeToNotifications();
	}

	public void Start()
	{
		tweenAlpha = GetComponent<UITweenAlpha>();
		vignetteImage = GetComponent<Image>();
		ResetView();
	}

	private void SubscribeToNotifications()
	{
		NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");
		NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseWillEndNotification, this, "FlyingPhaseWillEndEvent");
		NotificationCenter.DefaultCenter.AddSubscriber(EntityController.EntityDidCollideWithPlayerNotification, this, "EntityDidCollideWithPlayerEvent");
	}

	private void FlyingPhaseDidBeganEvent(Notification notification)
	{
		ResetView();
	}

	private void FlyingPhaseWillEndEvent(Notification notification)
	{
		ResetView();
	}

	private void EntityDidCollideWithPlayerEvent(Notification notification)
	{
		if (tweenAlpha != null && vignetteImage != null)
		{
			// The publisher is cast directly, so it is expected to be the colliding
			// EntityController.
			EntityController entity = (EntityController)notification.Publisher;
			
			if (entity != null)
			{
                Color vignetteColor = Color.white;

                GameplayController gameplayController = GameplayController.SharedInstance;
                AppManager.GameModes gameMode = AppManager.DefaultManager.CurrentGameMode;
                if (gameMode == AppManager.GameModes.Survival)
                {
                    ShieldController shieldController = gameplayController.ShieldController;
                    bool isPositive = shieldController.IsPositiveMode;

                    GameConfig gameConfig = GameConfig.SharedInstance;
                    // In Survival the flash takes the shield colour for its current mode,
                    // unless the hitting entity's type overrides it below.
                    vignetteColor = gameConfig.GetShieldColor(isPositive);

                    // Hits from speed boosters and special blocks are allways the same
                    if (entity.EnergyType == EntityController.EnergyTypes.SpeedBooster)
                    {
                        // Example: in Survival with the shield in positive mode, a SpeedBooster
                        // hit still flashes the speed booster colour, not the positive shield
                        // colour.
                        vignetteColor = gameConfig.GetSpeedBoosterColor();
                    }
                    else if (entity.EnergyType == EntityController.EnergyTypes.Special)
                    {
                        vignetteColor = gameConfig.GetSpecialColor();
                    }
                }

				vignetteImage.color = vignetteColor;

				tweenAlpha.enabled = true;
				// Resetting before playing restarts the flash when hits arrive in quick
				// succession.
				tweenAlpha.ResetToBeginning();
				tweenAlpha.PlayForward();
			}
		}
	}

	private void ResetView()
	{
		if (tweenAlpha != null)
		{
			tweenAlpha.enabled = false;
		}

		if (vignetteImage != null)
		{
			// Transparent white, so nothing shows until the next hit sets a colour.
			vignetteImage.color = new Color(1f, 1f, 1f, 0f);
		}
	}
}
