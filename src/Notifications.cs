/*
 * Notification subclasses that carry extra data along with the publisher and name: a game phase
 * transition with its current phase, next phase and a duration; an extruder trail section; and a
 * tap position. Each sets its fields once in the constructor and exposes them through read-only
 * properties, so a subscriber casts the received Notification to the matching subclass to read
 * them.
 */
using UnityEngine;

//GAME PHASE NOTIFICATIONS
public class GamePhasesLifecycleNotification : Notification
{
	private GameplayController.GamePhases currentPhase;
	private GameplayController.GamePhases nextPhase;
	
	/// <summary>
	/// Unlike the phase fields it has no access modifier, so it is private by default and is read
	/// through Duration.
	/// </summary>
	float duration;
	
	public GamePhasesLifecycleNotification(Component publisher, string name, GameplayController.GamePhases currentPhase, GameplayController.GamePhases nextPhase, float duration) : base (publisher, name)
	{
		this.currentPhase = currentPhase;
		this.nextPhase = nextPhase;
		this.duration = duration;
	}
	
	public GameplayController.GamePhases CurrentPhase
	{
		get
		{
			return this.currentPhase;
		}
	}
	
	public GameplayController.GamePhases NextPhase
	{
		get
		{
			return this.nextPhase;
		}
	}

	public float Duration
	{
		get
		{
			return this.duration;
		}
	}
}

public class ExtruderControllerNotification : Notification
{
	private TrailSection section;
	
	public ExtruderControllerNotification(Component publisher, string name, TrailSection section) : base (publisher, name)
	{
		this.section = section;
	}
	
	public TrailSection Section
	{
		get
		{
			return this.section;		
		}
	}
}

public class GestureTapNotification : Notification
{
	private Vector2 tapPosition;
	
	public GestureTapNotification(Component publisher, string name, Vector2 position) : base (publisher, name)
	{
		tapPosition = position;
	}
	
	public Vector2 TapPosition
	{
		get
		{
			return tapPosition;
		}
	}
}
