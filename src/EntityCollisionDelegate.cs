/*
 * Turns trigger contacts into messages. For a Bullet-tagged collider it sends the collision
 * message up this object's hierarchy with the bullet's GameObject, and also to the bullet itself.
 * For a Player-tagged collider it sends the player message upward only while the player's
 * CanCollide is true.
 */
using UnityEngine;

public class EntityCollisionDelegate : MonoBehaviour
{
	public void OnTriggerEnter (Collider other)
	{
		if (other != null)
		{
			string otherTag = other.tag;
			if (otherTag == "Bullet")
			{
				this.SendMessageUpwards("DidStartCollidingWithBullet", other.gameObject, SendMessageOptions.DontRequireReceiver);
				// The bullet receives the message too, so BulletController restarts its despawn.
				other.gameObject.SendMessage("DidStartCollidingWithBullet", SendMessageOptions.DontRequireReceiver);
			}
			else if (otherTag == "Player")
			{
				PlayerController playerController = other.gameObject.GetComponent<PlayerController>();
				if (playerController != null && playerController.CanCollide)
				{
					this.SendMessageUpwards("DidStartCollidingWithPlayer", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	/// <summary>
	/// Mirrors OnTriggerEnter with the matching end messages.
	/// </summary>
	public void OnTriggerExit (Collider other)
	{
		if (other != null)
		{
			string otherTag = other.tag;
			if (otherTag == "Bullet")
			{
				this.SendMessageUpwards("DidEndCollidingWithBullet", other.gameObject, SendMessageOptions.DontRequireReceiver);
				other.gameObject.SendMessage("DidEndCollidingWithBullet", SendMessageOptions.DontRequireReceiver);
			}
			else if (otherTag == "Player")
			{
				PlayerController playerController = other.gameObject.GetComponent<PlayerController>();
				if (playerController != null && playerController.CanCollide)
				{
					this.SendMessageUpwards("DidEndCollidingWithPlayer", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
}
