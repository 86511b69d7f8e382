/*
 * Forwards each animation event's string parameter to ancestors as an ActivatePinWithName message.
 */
using UnityEngine;

public class DemoAnimationEventsCoordinator : MonoBehaviour
{
	public void OnAnimationEvent (string eventParam)
	{
		this.SendMessageUpwards("ActivatePinWithName", eventParam, SendMessageOptions.DontRequireReceiver);
	}

}
