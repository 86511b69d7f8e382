/*
 * Instantiates each non-null prefab in prefabs under phaseRoot and then publishes
 * BuilderDidCompleteNotification, even when nothing was created. BeginProcessing does it all in
 * one call; PerformBuilding does the same one prefab per frame, waiting for the end of each frame.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class GamePhaseBuilder : MonoBehaviour
{
	public static readonly string BuilderDidCompleteNotification = "PhaseBuilderDidComplete";
	
	public GameObject phaseRoot = null;
	public GameObject[] prefabs;

	public void BeginProcessing()
	{
		foreach(GameObject go in prefabs)
		{
			if(go != null)
			{
				GameObject newObject = Object.Instantiate(go) as GameObject;
				if(newObject != null)
				{
					// Setting parent keeps the new object's world pose, so it stays where the
					// prefab placed it.
					newObject.transform.parent = phaseRoot.transform;
				}
			}
		}
		
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, BuilderDidCompleteNotification));
	}
	
	private IEnumerator PerformBuilding()
	{
		foreach(GameObject go in prefabs)
		{
			if(go != null)
			{
				GameObject newObject = Object.Instantiate(go) as GameObject;
				if(newObject != null)
				{
					newObject.transform.parent = phaseRoot.transform;
				}
			}
			yield return new WaitForEndOfFrame();
		}
		
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, BuilderDidCompleteNotification));
		yield break;
	}
}
