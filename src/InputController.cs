/*
 * Turns tap gestures into TapRecognizer notifications. Awake creates the gesture system from a
 * prefab under this object, and each tap is republished as a GestureOnTap notification that
 * carries the tap's screen position for GameplayController.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
    public static readonly string GestureOnTapNotification = "GestureOnTap";

    public GameObject fingerGesturePrefab;

    public void Awake()
    {
        if (fingerGesturePrefab != null)
        {
            // Created only when the prefab is set, and parented to this object's transform.
            GameObject fingerGestureCenter = Instantiate(fingerGesturePrefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (fingerGestureCenter)
            {
                fingerGestureCenter.transform.parent = transform;
            }
        }

        gameObject.AddComponent<TapRecognizer>();
    }

    private void OnTap(TapGesture gesture)
    {
        // GameplayController.GestureOnTapEvent reads TapPosition from this notification.
        GestureTapNotification notificationInfo = new GestureTapNotification(this, GestureOnTapNotification, gesture.Position);
        NotificationCenter.DefaultCenter.PublishNotification(notificationInfo);
    }
}
