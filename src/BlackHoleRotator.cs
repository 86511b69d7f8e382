/*
 * Spins the object every frame around Y, or around Z when zAxis is set, at DefaultRps degrees per
 * second, sped up as the main camera comes within DistanceThreshold.
 */
using UnityEngine;


public class BlackHoleRotator : MonoBehaviour
{
	public float DefaultRps = 30.0f;
	public float DistanceThreshold = 30.0f;
	public float MultiplierMax = 10.0f;
	
	public bool zAxis;
	public bool reverse;
	
	
	private float distance;
	private float multiplier;
	private float distanceFactor;

	// Use this for initialization
	public void Start ()
	{
	}
	
	// Update is called once per frame
	public void Update ()
	{
		Camera camera = Camera.main;
		
		if (camera == null)
		{
			return;
		}
		
		this.distance = Vector3.Distance(this.transform.position, camera.transform.position);
		
		if (this.distance <= this.DistanceThreshold)
		{
			// Maps distance linearly so that the threshold gives 0 and a distance of 1 gives 1.
			// With the defaults, a distance of 15.5 gives (-14.5)/(-29) = 0.5 and a multiplier of
			// 6, rising to 11 at distance 1.
			this.distanceFactor = (this.distance - this.DistanceThreshold) / (1.0f - this.DistanceThreshold);
			this.multiplier = this.distanceFactor * this.MultiplierMax + 1.0f;
		}
		
		if (this.distance > this.DistanceThreshold)
		{
			this.multiplier = 1.0f;
		}
		
		// reverse is read only in the Z branch, so the Y spin always turns the positive way.
		if (!this.zAxis)
		{
			this.transform.Rotate(0.0f, this.DefaultRps * this.multiplier * Time.deltaTime, 0.0f);
		}
		else
		{
			if (!this.reverse)
			{
				this.transform.Rotate(0.0f, 0.0f, -this.DefaultRps * this.multiplier * Time.deltaTime);
			}
			else
			{
				this.transform.Rotate(0.0f, 0.0f, this.DefaultRps * this.multiplier * Time.deltaTime);
			}
		}
	}
}
