/*
 * Start button hands off to UIMenuCoordinator's automatic login.
 */
using UnityEngine;

public class UIMenuTitlescreenController : MonoBehaviour
{
    public void StartButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.AutoLogin();
    }
}
