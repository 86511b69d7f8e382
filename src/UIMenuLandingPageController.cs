/*
 * Landing page buttons that hand each choice to the shared UIMenuCoordinator, which starts a guest
 * game, opens the register or login screen, or begins the unlock-extras flow.
 */
using UnityEngine;

public class UIMenuLandingPageController : MonoBehaviour {

    [SerializeField] private GameObject uiExtraContentRoot;

    public void GuestButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.StartGameAsGuest();
    }

    public void RegisterButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.ChangeState( UIMenuCoordinator.StateNames.Register );
    }
    
    public void LoginButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.ChangeState( UIMenuCoordinator.StateNames.Login );
    }

    /// <summary>
    /// UnlockExtraContent itself decides whether login, the main menu or the QR screen comes next.
    /// </summary>
    public void UnlockButtonWasPressed()
    {
       UIMenuCoordinator.SharedInstance.UnlockExtraContent();
    }
}
