/*
 * Holds the despawn notification name for speed boosters and logs when a collision with the player
 * starts and ends; Despawn has an empty body.
 */
using UnityEngine;

public class SpeedBoosterController : MonoBehaviour
{
	public static readonly string SpeedBoosterDespawnedNotification = "SpeedBoosterDespawned";
	
	public void Despawn()
	{
	}
	
	public void DidStartCollidingWithPlayer()
	{
		Debug.Log("[SpeedBoosterController]: DidStartCollidingWithPlayer");	
	}

	public void DidEndCollidingWithPlayer()
	{
		Debug.Log("[SpeedBoosterController] DidEndCollidingWithPlayer");	
	}
}
