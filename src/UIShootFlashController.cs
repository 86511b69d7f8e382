/*
 * Flashes a full-image overlay in the color of each bullet the player fires, then returns it to
 * transparent white after stillTime seconds; the flight phase starting or about to end also clears
 * it. Subscriptions happen in Awake but the Image is fetched in Start, so shots before Start are
 * ignored by the null check.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;


public class UIShootFlashController : MonoBehaviour {

	Image image;
	[SerializeField] float stillTime = 0.2f;

	public void Awake() {
		this.SubscribeToNotifications();
	}

	public void Start () {
		this.image = this.GetComponent<Image>();
		this.ResetView();
	}

	private void SubscribeToNotifications() {
		NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");
		NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseWillEndNotification, this, "FlyingPhaseWillEndEvent");

		NotificationCenter.DefaultCenter.AddSubscriber(BulletsManager.PlayerHaShotBulletNotification, this, "PlayerHaShotBulletEvent");
	}

	private void FlyingPhaseDidBeganEvent( Notification notification) {
		this.ResetView();
	}

	private void FlyingPhaseWillEndEvent( Notification notification) {
		this.ResetView();
	}

	private void PlayerHaShotBulletEvent( Notification notification) {
		if( this.image != null) {
			var bullet = (BulletController)notification.Publisher;
			
			if( bullet != null) {
				EntityController.EnergyTypes type = bullet.EnergyType;
				Color color = GameConfig.SharedInstance.GetColorForType(type);

				// Stopping the running flash by name first means rapid shots restart the hold
				// time, instead of an earlier coroutine clearing the newer color.
				this.StopCoroutine("PerformFlashFeedback");
				this.StartCoroutine("PerformFlashFeedback", color);
			}
		}
	}

	private void ResetView() {
		if( this.image != null) {
			this.image.color = new Color(1,1,1,0);
		}
	}

	private IEnumerator PerformFlashFeedback(Color color) {
		this.image.color = color;
		yield return new WaitForSeconds(this.stillTime);
		this.image.color = new Color(1,1,1,0);
	}

}
