/*
 * Keeps a running experience total with no cap: each collected energy adds onCollectedEnergy and
 * each completed phase adds onCompletedPhase.
 */
using UnityEngine;

public class ExperienceController : MonoBehaviour
{
	public int Earned { get { return(earned); } }

	[SerializeField]
	private int earned = 0;
	
	public int onCollectedEnergy = 1;
	public int onCompletedPhase = 50;
	
	public void CollectedEnergy()
	{
		earned = earned + onCollectedEnergy;
	}
	
	public void CompletedPhase()
	{
		earned = earned + onCompletedPhase;	
	}
}
