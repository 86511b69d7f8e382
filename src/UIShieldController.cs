/*
 * Keeps the shield HUD in step with the gameplay shield and protection state: it subscribes to
 * four notifications in Awake, and each handler redraws through UpdateView. UpdateView reads the
 * shared GameplayController, its ShieldController and the current game mode, then picks one color
 * for the labels, bar, polarity icons and shield icons. Survival mode shows the positive or
 * negative icon, and Shooter mode shows the shield on or off icon. Mode and protection changes
 * redraw with a color tween, while the flight start and shield status changes redraw at once.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIShieldController : MonoBehaviour
{
	// Propiedades
	public Text[] allLabels;
	public Slider shieldSlider;
	public Text shieldValueLabel;
	public Image positiveIcon,negativeIcon;
	public Image barFillImage;

	public Image shieldOnIcon, shieldOffIcon;
	
	// Atributos
	[SerializeField] private UITweenColor positiveTweenColor;
	[SerializeField] private UITweenColor negativeTweenColor;
	[SerializeField] private UITweenScale shieldTweenScale;
	
	// MARK: - Publicos
	
	public void Awake() {
		this.SubscribeToNotifications();
	}
	
	public void Start () {
		this.UpdateView(false);
	}
	
	// Metodos
	private void SubscribeToNotifications() {
		var center = NotificationCenter.DefaultCenter;
		// The third argument names one of the private handlers below.
		center.AddSubscriber( GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");
		center.AddSubscriber( ShieldController.ActualShieldModeDidChangeNotification, this, "ActualShieldModeDidChangeEvent");
		center.AddSubscriber( ShieldController.ActualShieldStatusDidChangeNotification, this, "ActualShieldStatusDidChangeEvent");
		center.AddSubscriber( ProtectionController.ProtectionStatusDidChangedNotification, this, "ProtectionStatusDidChangedEvent");
	}
	
	
	// MARK: Eventos
	
	private void FlyingPhaseDidBeganEvent( Notification notification) {
		this.UpdateView(false);
	}
	
	private void ActualShieldModeDidChangeEvent( Notification notification) {
		this.UpdateView(true);
	}

	private void ActualShieldStatusDidChangeEvent( Notification notification) {
		this.UpdateView(false);
	}

	private void ProtectionStatusDidChangedEvent( Notification notification) {
		this.UpdateView(true);
		
		// The scale tween is optional. When it is set, the on icon's scale goes back to 1 first so
		// a stopped pulse never leaves it enlarged, and the tween runs from its start only while
		// protection is active.
		if( this.shieldTweenScale != null) {
			var playEffect = GameplayController.SharedInstance.ProtectionIsActive;
			
			shieldOnIcon.rectTransform.localScale = Vector3.one;
			this.shieldTweenScale.enabled = playEffect;
			if( playEffect) {
				this.shieldTweenScale.ResetToBeginning();
				this.shieldTweenScale.PlayForward();
			}
		}
	}
	
	// MARK: Privado
	
	private void UpdateView(bool animated) {
		
		var config = GameConfig.SharedInstance;

		var gameMode = AppManager.DefaultManager.CurrentGameMode;

		var controller = GameplayController.SharedInstance;
		var shieldController = controller.ShieldController;
		// Without a shield controller nothing is redrawn, so the view keeps whatever it last
		// showed.
		if( shieldController != null) {

			var positiveMode = shieldController.IsPositiveMode;
			var protectionActive = controller.ProtectionIsActive;

			this.positiveIcon.enabled = positiveMode && gameMode == AppManager.GameModes.Survival;
			this.positiveIcon.color = Color.white;

			this.negativeIcon.enabled = !positiveMode && gameMode == AppManager.GameModes.Survival;
			this.negativeIcon.color = Color.white;

			this.shieldOnIcon.enabled = protectionActive && gameMode == AppManager.GameModes.Shooter;
			this.shieldOffIcon.enabled = !protectionActive && gameMode == AppManager.GameModes.Shooter;
			
			// Survival colors follow the shield polarity; in Shooter mode the color shows
			// protection instead, and is white when protection is off.
			var color = config.GetShieldColor(positiveMode);
			if(gameMode == AppManager.GameModes.Shooter) {
				color = controller.ProtectionIsActive ? config.GetProtectionColor() : Color.white;
			} 
			
			foreach( var label in this.allLabels) {
				if( label != null) {
					label.color = color;
				}
			}
			
			shieldSlider.value = shieldController.ActualShieldStatus;
			// ActualShieldStatus is scaled to a whole percent, e.g. 0.756 becomes 76 and the label
			// reads "76%", while the slider gets the raw value.
			var percentage = Mathf.RoundToInt(shieldController.ActualShieldStatus*100);
			var text = string.Format("{0}%", percentage);
			shieldValueLabel.text = text;
			this.barFillImage.color = color;
			
			// Animated redraws start both icons from white and tween only the icon of the current
			// polarity toward the new color; the other one stays white until the next unanimated
			// redraw.
			if( animated) {
				
				this.positiveIcon.color = Color.white;
				this.negativeIcon.color = Color.white;
				
				if( positiveMode) {
					this.positiveTweenColor.to = color;
					this.positiveTweenColor.ResetToBeginning();
					this.positiveTweenColor.PlayForward();
				} else {
					this.negativeTweenColor.to = color;
					this.negativeTweenColor.ResetToBeginning();
					this.negativeTweenColor.PlayForward();
				}
			} else {
				this.positiveIcon.color = color;
				this.negativeIcon.color = color;
			}
			
			shieldOnIcon.color  = color;
			shieldOffIcon.color = color;
		}
	}  // UpdateView
}  // UIShieldController
