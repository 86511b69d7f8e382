/*
 * Base for one achievement tracker. StartBehaviour clears the changed flag and subscribes, and
 * StopBehaviour unsubscribes. Subclasses override the two listening hooks and set changedStatus
 * when they update the achievement's Percent.
 */
using UnityEngine;

public class AchievementBehaviour : MonoBehaviour {

    [SerializeField]
    protected Achievement achievement;

    /// <summary>
    /// The controller reads this after gameplay to decide which achievements to save.
    /// </summary>
    protected bool changedStatus;

    // Accessors

    public Achievement Achievement {
        get {
            return achievement;
        }
        set {
            achievement = value;
        }
    }

    public bool ChangedStatus {
        get {
            return changedStatus;
        }
    }

    public virtual void StartBehaviour() {
        changedStatus = false;
        BeginListeningToEvents();
    }

    public virtual void StopBehaviour() {
        EndListeningToEvents();
        Debug.LogWarning("ACHIEVEMENT " + this.name);
    }

    public virtual void BeginListeningToEvents() { }

    public virtual void EndListeningToEvents() { }
}
