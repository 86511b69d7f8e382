/*
 * Obstacle hooks with empty bodies; Spawn always reports success.
 */
using UnityEngine;

public class ObstacleController : MonoBehaviour
{
	public bool Spawn()
	{
		return true;
	}
	
	public void Despawn()
	{
	}
	
	public void DidStartCollidingWithPlayer()
	{
	}
	
	public void DidEndCollidingWithPlayer()
	{
	}
}
