/*
 * Draws the speed gauge as two mirrored rows of stage images, tinted with the same color rule as
 * the shield HUD. Four notifications trigger UpdateView, which enables one image per reached stage
 * and sets the colors, while Update only refreshes the fill of the current stage every frame. Both
 * arrays are indexed together, so rightStages needs at least as many entries as leftStages.
 */
using UnityEngine;
using UnityEngine.UI;


public class UISpeedController : MonoBehaviour
{
	// Propiedades
	public Image[] leftStages;
	public Image[] rightStages;
	public Image border;

	private GameplayController gameplayController;
	
	// MARK: - Publicos
	
	public void Awake() {
		this.SubscribeToNotifications();
	}
	
	public void Start () {
		this.gameplayController = GameplayController.SharedInstance;
		this.UpdateView();
	}
	
	// Metodos
	
	private void SubscribeToNotifications() {
		NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");
		NotificationCenter.DefaultCenter.AddSubscriber(ShieldController.ActualShieldModeDidChangeNotification, this, "ActualShieldModeDidChangeEvent");
		NotificationCenter.DefaultCenter.AddSubscriber(SpeedController.ActualSpeedDidChangedNotification, this, "ActualSpeedDidChangeEvent");
		NotificationCenter.DefaultCenter.AddSubscriber(ProtectionController.ProtectionStatusDidChangedNotification, this, "ProtectionStatusDidChangedEvent");
	}
	
	
	// MARK: Eventos
	
	private void FlyingPhaseDidBeganEvent( Notification notification) {
		this.UpdateView();
	}
	
	private void ActualSpeedDidChangeEvent( Notification notification) {
		this.UpdateView();
	}
	
	private void ActualShieldModeDidChangeEvent( Notification notification) {
		this.UpdateView();
	}

	private void ProtectionStatusDidChangedEvent( Notification notification) {
		this.UpdateView();
	}



	public void Update() {
		var controller = this.gameplayController.SpeedController;
		if( controller != null) {
			// Stages are counted from 1, so stage 0 gives index -1 and nothing is filled.
			var index = controller.GetActualStage()-1;
			if( index >= 0 && index < this.leftStages.Length) {
				
				var factor = controller.GetActualStageFactor();
				
				this.leftStages[index].fillAmount  = factor ;
				this.rightStages[index].fillAmount = factor ;
			}
		}
	}

	// MARK: Privado

	private void UpdateView() {
		var shieldController = this.gameplayController.ShieldController;
		var speedController = this.gameplayController.SpeedController;
		
		if( shieldController != null && speedController != null) {

			var gameMode = AppManager.DefaultManager.CurrentGameMode;

			var config = GameConfig.SharedInstance;
			var color = config.GetShieldColor(shieldController.IsPositiveMode);

			if(gameMode == AppManager.GameModes.Shooter) {
				color = gameplayController.ProtectionIsActive ? config.GetProtectionColor() : Color.white;
			} 

			// Example with five images, stage 3 and factor 0.4: images 0 and 1 are enabled and
			// full, image 2 is enabled at 0.4 fill, and images 3 and 4 are disabled.
			var actualStage = speedController.GetActualStage();
			var actualStageFactor = speedController.GetActualStageFactor();
			
			for( int i=0; i<this.leftStages.Length; i++) {
				var stageIsActive = i<actualStage;
				this.leftStages[i].enabled  = stageIsActive;
				this.leftStages[i].color    = color;
				this.rightStages[i].enabled = stageIsActive;
				this.rightStages[i].color   = color;

				// Every image is reset to full before the current stage is overridden, so images
				// that Update left partly filled at an earlier stage don't stay partial.
				this.leftStages[i].fillAmount  = 1;
				this.rightStages[i].fillAmount = 1;

				if( i == actualStage-1) {
					this.leftStages[i].fillAmount  = actualStageFactor ;
					this.rightStages[i].fillAmount = actualStageFactor ;
				}
			}
			
			this.border.color = color;
		}
	}
	
}
