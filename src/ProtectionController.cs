/*
 * Tracks an on/off protection state. It loops a sound while active and publishes
 * ProtectionStatusDidChanged only when the state actually flips, so repeated Activate or
 * Deactivate calls do nothing.
 */
using UnityEngine;

public class ProtectionController : MonoBehaviour
{
	public static readonly string ProtectionStatusDidChangedNotification = "ProtectionStatusDidChanged";
	
	[SerializeField]
	private AudioClip protectionEffect;
	
	private AudioSource audioSource;

	public void Start ()
	{
		// The source exists only after Start, so the null checks below let state changes before
		// Start skip the sound.
		audioSource = gameObject.AddComponent<AudioSource>();
		if (audioSource)
		{
			audioSource.clip = protectionEffect;
			audioSource.playOnAwake = false;
			audioSource.loop = true;
		}
		
		_active = false;
	}

	private bool _active;		
	public bool IsActive
	{
		get { return _active; }
	}
	
	public void Activate ()
	{
		if (_active == false)
		{
			_active = true;
			
			if (audioSource != null)
			{
				audioSource.Play();
			}
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ProtectionStatusDidChangedNotification));
		}
	}
	
	public void Deactivate ()
	{
		if (_active == true)
		{
			_active = false;
			
			if (audioSource != null)
			{
				audioSource.Stop();
			}
			
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ProtectionStatusDidChangedNotification));
		}
	}
}
