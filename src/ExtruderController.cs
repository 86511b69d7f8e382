/*
 * Records a trail of sections behind a tagged target while a path spline exists; PathController's
 * created and destroyed notifications start and stop sampling. Each LateUpdate drops sections
 * whose spline alpha the player has passed. It appends a new section once the target has moved far
 * enough from the last, publishing a notification for each removal pass and each added section.
 * GetSnapshot turns the current sections into one matrix per section.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;



[System.Serializable]
public class TrailSection
{
	public Vector3 point;
	public Matrix4x4 matrix;
	public float alpha;
}


public class ExtruderController : MonoBehaviour
{
	/// <summary>
	/// Holds the most recently awakened instance.
	/// </summary>
	public static ExtruderController SharedInstance;
	public string targetTag;
	
	public static readonly string ExtruderWillAddSectionNotification = "ExtruderWillAddSection";
	public static readonly string ExtruderWillRemoveSectionNotification = "ExtruderWillRemoveSection";
	private Transform targetXform;
	private Transform playerXform;
	
	[SerializeField]
	private List<TrailSection> sections;
	public float minimumDistance = 0.5f;
	public float threshold = 0.001f;
	
	private MegaShapeFollow targetFollowComponent;
	private MegaShapeFollow playerFollowComponent;
	[SerializeField]
	private float playerAlpha;
	
	
	public bool autoCalculateOrientation = true;
	
	
	private bool samplingStatus;
	
	public void Awake()
	{
		ExtruderController.SharedInstance = this;
		this.SubscribeToNotifications();
	}
	
	public void Start()
	{
		this.samplingStatus = false;
	}
	
	public void BeginSampling ()
	{
		GameObject target = GameObject.FindGameObjectWithTag(this.targetTag);
		if (target != null)
		{
			this.targetXform = target.transform;
		}
		
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
		{
			this.playerXform = player.transform;
		}
		
		// Without both a target and a player, the component disables itself and sampling stays
		// off.
		if (this.targetXform == null || this.playerXform == null)
		{
			this.enabled = false;
			return;
		}
		
		this.targetFollowComponent = this.targetXform.gameObject.GetComponent<MegaShapeFollow>();
		this.playerFollowComponent = this.playerXform.gameObject.GetComponent<MegaShapeFollow>();
		
		this.sections = new List<TrailSection>();
		this.samplingStatus = true;
	}
	
	public void EndSampling ()
	{
		this.sections = null;
		this.samplingStatus = false;
	}
	
	public void GetSnapshot (ref Matrix4x4[] sectionsInfo)
	{
		// Cleared first so the caller gets null when not sampling or when fewer than two sections
		// exist.
		sectionsInfo = null;
		
		if (!this.samplingStatus)
		{
			return;
		}
		
		int count = this.sections.Count;
		if (count < 2)
		{
			return;
		}
		
		sectionsInfo = new Matrix4x4[count];
		Quaternion prevQuat = Quaternion.identity;
		
		if (this.autoCalculateOrientation)
		{
			for (int i = 0; i < count; i ++)
			{
				if (i == 0)
				{
					// Each section faces away from the section after it, so the first section
					// needs a second one to aim from.
					Vector3 direction = this.sections[0].point - this.sections[1].point;
					Quaternion qt = Quaternion.LookRotation(direction, Vector3.up);
					prevQuat = qt;
					sectionsInfo[i] = Matrix4x4.TRS(this.sections[i].point, qt, Vector3.one);
				}
				else if (i != count -1)
				{
					Vector3 direction = this.sections[i].point - this.sections[i + 1].point;
					Quaternion qt = Quaternion.LookRotation(direction, Vector3.up);
					
					// Turns sharper than 20 degrees from the previous section are halved: a 50
					// degree jump becomes 25.
					if (Quaternion.Angle(prevQuat, qt) > 20.0f)
					{
						qt = Quaternion.Slerp(prevQuat, qt, 0.5f);
					}
					
					prevQuat = qt;
					sectionsInfo[i] = Matrix4x4.TRS(this.sections[i].point, qt, Vector3.one);
				}
				else
				{
					// The last section has no successor, so it copies the whole previous matrix,
					// position included.
					sectionsInfo[i] = sectionsInfo[i - 1];
				}
			}
		}
		else
		{
			for (int i = 0; i < count; i ++)
			{
				if (i == 0)
				{
					// Without auto orientation, the first entry is identity and the rest are the
					// target's stored localToWorld matrices.
					sectionsInfo[i] = Matrix4x4.identity;
				}
				else
				{
					sectionsInfo[i] = this.sections[i].matrix;
				}
			}
		}
	}
	
	// Update is called once per frame
	public void LateUpdate ()
	{
		if (!this.samplingStatus)
		{
			return;
		}
		
		Vector3 targetPosition = this.targetXform.position;
		this.playerAlpha = this.playerFollowComponent.Alpha;
		
		// Remove sections
		int count = this.sections.Count;
		
		if (count > 0)
		{
			List<int> toRemove = new List<int>();
	
			for (int i = 0; i < count; i ++)
			{
				// Sections the player has passed by more than threshold are removed. With 0.001, a
				// player at 0.500 removes a section at 0.4985 but keeps one at 0.4995.
				float dist = this.playerAlpha - this.sections[i].alpha;
				
				if (dist > 0 && dist > this.threshold)
				{
					toRemove.Add(i);
				}
			}
			

			if (toRemove.Count > 0)
			{
				// One remove notification per frame, published before the removal and carrying no
				// section.
				NotificationCenter.DefaultCenter.PublishNotification(
					new Notification(this, ExtruderWillRemoveSectionNotification));

				// Removes back to front so the stored indices stay valid.
				for (int i = toRemove.Count - 1; i >= 0; i --)
				{
					int index = toRemove[i];
					this.sections.RemoveAt(index);
				}
				toRemove.Clear();
				toRemove = null;
			}
		}
		
		
		
		// Add section
		count = this.sections.Count;
		// A section is added when the trail is empty or the target is more than minimumDistance
		// from the last section; comparing squared lengths, 0.5 becomes 0.25.
		if (count == 0 || (count > 0 && (this.sections[count - 1].point - targetPosition).sqrMagnitude > this.minimumDistance * this.minimumDistance))
		{
			TrailSection section = new TrailSection();
			section.point = targetPosition;
			section.matrix = this.targetXform.localToWorldMatrix;
			
			// Without a follow component on the target, the section keeps alpha 0.
			if (this.targetFollowComponent != null)
			{
				section.alpha = this.targetFollowComponent.Alpha;
			}
			
			this.sections.Add(section);

			NotificationCenter.DefaultCenter.PublishNotification(
				new ExtruderControllerNotification(this, ExtruderWillAddSectionNotification, section));
		}
	}
	
	
	void SubscribeToNotifications ()
	{
		NotificationCenter.DefaultCenter.AddSubscriber(
			PathController.ControlledSplineHasBeenCreatedNotification, this, "ControlledSplineHasBeenCreatedEvent");
		NotificationCenter.DefaultCenter.AddSubscriber(
			PathController.ControlledSplineHasBeenDestroyedNotification, this, "ControlledSplineHasBeenDestroyedEvent");
	}
	
	void ControlledSplineHasBeenCreatedEvent (Notification notification)
	{
		this.BeginSampling();
	}
	
	void ControlledSplineHasBeenDestroyedEvent (Notification notification)
	{
		this.EndSampling();
	}
	
}
