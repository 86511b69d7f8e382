/*
 * Base class for minigames. It stores the instruction text and the energy reward, keeps the
 * coordinators passed to Activate, and defines the completed and failed notification names that
 * subclasses publish; its lifecycle methods are overridable hooks.
 */
using UnityEngine;

public class MinigameController : MonoBehaviour
{
    public static readonly string MinigameCompletedNotification = "MinigameCompleted";
    public static readonly string MinigameFailedNotification = "MinigameFailed";

    /// <summary>
    /// Subclasses localize this text or use it as a format key, and some of them overwrite it.
    /// </summary>
    [SerializeField]
    protected string instructions = null;

    protected MinigamesCoordinator minigamesCoordinator;
    protected UIMinigamesCoordinator uiMinigamesCoordinator;

    /// <summary>
    /// Exposed through RewardedEnergyValue; it is not used in this class itself.
    /// </summary>
    [SerializeField]
    protected float rewardedEnergy = 0.01f;

    public string InstructionText
    {
        get { return instructions; }
    }

    public float RewardedEnergyValue
    {
        get { return rewardedEnergy; }
    }

    public virtual void Awake()
    {
        
    }

    public virtual void Start()
    {
        
    }

    public virtual void Reset()
    {
    }

    /// <summary>
    /// Subclasses call this first so the coordinators are stored before their own setup runs.
    /// </summary>
    public virtual void Activate(MinigamesCoordinator minigamesCoordinator, UIMinigamesCoordinator uiMinigamesCoordinator, float duration)
    {
        this.minigamesCoordinator = minigamesCoordinator;
        this.uiMinigamesCoordinator = uiMinigamesCoordinator;
    }

    public virtual void Deactivate(float duration)
    {
    }
}
