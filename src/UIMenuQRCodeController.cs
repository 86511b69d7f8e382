/*
 * Runs the QR code panel in one of two modes chosen through IsTutorial before Activate. Tutorial
 * mode shows tutorial texts, a back button, and an image carousel that Update advances every two
 * seconds. Success mode shows success texts, plays the unlock sound after 0.3 seconds and hides
 * the tutorial group by alpha. Activate picks the three localization keys and resets the carousel,
 * then UpdateView applies them. The main button either starts a scan through UIMenuCoordinator or
 * returns to the main menu.
 */
using UnityEngine;

public class UIMenuQRCodeController : MonoBehaviour {
	
	public bool IsTutorial
	{ 
		get
		{
			return isTutorial;
		}
		set
		{
			isTutorial = value;
		}
	}
	
	[SerializeField] private GameObject backButton;
	
	[SerializeField] private UILocalize titleLocalize;
	[SerializeField] private UILocalize textLocalize;
	[SerializeField] private UILocalize buttonLocalize;
	[SerializeField] private CanvasGroup[] tutorialImages;
	[SerializeField] private CanvasGroup tutorial;
	[SerializeField] private CanvasGroup success;
	
	[SerializeField] private AudioSource unlockEffect;
	
	private string titleKey;
	private string textKey;
	private string buttonKey;

    private float time = 0.0f;
    private int activeImage = 0;
    private float carouselTime = 2.0f;
    
    private bool isTutorial = true;

	public void Activate()
    {
		// Keys are computed only here, so a change to IsTutorial reaches the texts on the next
		// Activate; UpdateView alone reuses the old keys.
		titleKey = (IsTutorial) ? "qrcode_tutorial_title" : "qrcode_success_title";
		textKey = (IsTutorial) ? "qrcode_tutorial_text" : "qrcode_success_text";
		buttonKey = (IsTutorial) ? "qrcode_tutorial_button" : "qrcode_success_button";
		
        time = 0.0f;
        activeImage = 0;

		if (!isTutorial && unlockEffect != null)
		{
			unlockEffect.PlayDelayed(0.3f);
		}
		
		UpdateView();
    }
    
    public void UpdateView()
    {
		if (titleLocalize != null)
		{
			titleLocalize.key = titleKey;
			titleLocalize.SendMessage("OnLocalize");
		}
		
		if (textLocalize != null)
		{
			textLocalize.key = textKey;
			textLocalize.SendMessage("OnLocalize");
		}
		
		if (buttonLocalize != null)
		{
			buttonLocalize.key = buttonKey;
			buttonLocalize.SendMessage("OnLocalize");
        }
		
		if (success != null)
		{
			// Both groups are switched by alpha only, so each stays active while invisible.
			success.alpha = IsTutorial ? 0 : 1;
        }
		
		if (tutorial != null)
		{
			tutorial.alpha = IsTutorial ? 1 : 0;
			if (tutorialImages != null && tutorialImages.Length >= 0)
			{
				Carousel();
			}
        }
        
        if (backButton != null)
        {
            backButton.SetActive(isTutorial);
		}
        
    }
    
    private void Carousel()
    {
		for (int i = 0; i < tutorialImages.Length; i++)
		{
			// Hiding every image first leaves exactly one, the one at activeImage, visible.
			tutorialImages[i].alpha = 0.0f;
		}
		tutorialImages[activeImage].alpha = 1.0f;
	}
    
    public void Update()
    {
        if (!IsTutorial)
        {
            return;
        }
        
        // With three images and carouselTime 2, activeImage goes 0 to 1 after 2 s and wraps back
        // to 0 after 6 s; resetting time to zero drops any overshoot past 2 s.
        time += Time.deltaTime;
        if (time >= carouselTime)
        {
            time = 0.0f;
            activeImage += 1;
            activeImage %= tutorialImages.Length;
            Carousel();
        }
    }
    
    public void ButtonPressed()
    {
        if (IsTutorial)
        {
			UIMenuCoordinator.SharedInstance.ScanQRCode();
        }
        else
        {
            BackButtonPressed();
        }
    }
    
    public void BackButtonPressed()
    {
		UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.MainMenu);
	}
    
}
