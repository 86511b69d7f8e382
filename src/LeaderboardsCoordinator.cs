/*
 * A scene component whose Unity Start and Update hooks perform no work.
 */
using UnityEngine;

public class LeaderboardsCoordinator : MonoBehaviour
{
	
	void Start()
	{
		
	}
	
	void Update ()
	{
		
	}
}
