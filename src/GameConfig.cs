/*
 * Holds the materials and colors for each energy type and hands them out by type through a static
 * SharedInstance set in Awake. Start paints the TypeA and TypeB trail and obstacle materials with
 * their configured colors, while the other materials keep their own. Lookups fall back to generic
 * materials, or to white, for types without their own entry.
 */
using UnityEngine;

public class GameConfig : MonoBehaviour
{
	public static GameConfig SharedInstance;

	[SerializeField]
	private Material	trailTypeA, obstacleTypeA;
	
	[SerializeField]
	private Material	trailTypeB, obstacleTypeB;

	[SerializeField]
	private Material 	trailGeneric, obstacleGeneric;

	[SerializeField]
	private Material	trailSpeedBooster;

	[SerializeField]
	private Material	obstacleSpecial, trailSpecial;

	[SerializeField]
	private Material	obstacleProtection, trailProtection;

	[SerializeField]
	private Color		colorTypeA = Color.red;

	[SerializeField]
	private Color		colorTypeB = Color.blue;

	[SerializeField]
	private Color		colorSpeedBooster = Color.cyan;

	[SerializeField]
	private Color		colorSpecial = Color.yellow;

	[SerializeField]
	private Color		colorProtection = Color.magenta;
	
	public void Awake()
	{
		// The last GameConfig to run Awake is the one callers such as EntityController.Spawn get.
		SharedInstance = this;
	}
	
	public void Start()
	{
		// These are shared material assets, so the color change reaches every renderer using them.
		trailTypeA.color = colorTypeA;
		obstacleTypeA.color = colorTypeA;
		
		trailTypeB.color = colorTypeB;
		obstacleTypeB.color = colorTypeB;
	}
	
	/// <summary>
	/// Only TypeA and TypeB have their own obstacle material; Generic, SpeedBooster, Special and
	/// Protection all get obstacleGeneric.
	/// </summary>
	public Material GetEntityMaterial(EntityController.EnergyTypes type)
	{
		if(type == EntityController.EnergyTypes.TypeA) 
		{
			return(obstacleTypeA);
		}
		else
		{
			if(type == EntityController.EnergyTypes.TypeB) 
			{
				return(obstacleTypeB);
			}
		}
		
		return(obstacleGeneric);
	}
	
	/// <summary>
	/// Each type has its own trail material; trailGeneric is returned for Generic and for any value
	/// not matched above.
	/// </summary>
	public Material GetEntityTrailMaterial(EntityController.EnergyTypes type)
	{
		if(type == EntityController.EnergyTypes.TypeA) 
		{
			return(trailTypeA);
		}
		else
		{
			if(type == EntityController.EnergyTypes.TypeB) 
			{
				return(trailTypeB);
			}
		}	
		
		if(type == EntityController.EnergyTypes.SpeedBooster)
		{
			return(trailSpeedBooster);
		}
		else
		if(type == EntityController.EnergyTypes.Special)
		{
			return(trailSpecial);
		}
		else
		if(type == EntityController.EnergyTypes.Protection)
		{
			return(trailProtection);
		}
		
		return(trailGeneric);
	}	
	
	/// <summary>
	/// Generic and Protection both return white; colorProtection is given out only by
	/// GetProtectionColor.
	/// </summary>
	public Color GetColorForType(EntityController.EnergyTypes type)
	{
		if(type == EntityController.EnergyTypes.TypeA) 
		{
			return(colorTypeA);
		}
		else
		if( type == EntityController.EnergyTypes.TypeB) 
		{
			return(colorTypeB);
		}
		else
		if(type == EntityController.EnergyTypes.SpeedBooster)
		{
			return(colorSpeedBooster);
		}
		else
		if(type == EntityController.EnergyTypes.Special)
		{
			return(colorSpecial);
		}

		return(Color.white);
	}
	
	/// <summary>
	/// true maps to colorTypeA, false to colorTypeB.
	/// </summary>
	public Color GetShieldColor(bool isPositiveShield)
	{
		if(isPositiveShield == true) 
		{
			return(colorTypeA);
		}
		else
		{
			return(colorTypeB);
		}
	}
	
	public Color GetSpeedBoosterColor()
	{
		return(colorSpeedBooster);
	}
	
	public Color GetSpecialColor()
	{
		return(colorSpecial);	
	}
	
	public Color GetProtectionColor()
	{
		return(colorProtection);			
	}
}
