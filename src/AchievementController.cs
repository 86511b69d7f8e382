/*
 * Coordinates every AchievementBehaviour found under its game object across one play session.
 * SetupAchievementStatus loads each behaviour's stored Achievement from a user profile.
 * GameplayWillStart starts only the behaviours not yet at 100 percent. GameplayDidEnd stops all of
 * them, writes back those whose status changed and marks the current user dirty. Both gameplay
 * calls do nothing when the coordinator has no current user.
 */
using UnityEngine;

public class AchievementController : MonoBehaviour {

    private const string DefaultControllerName = "Default AchievementController";

    private static AchievementController defaultController;

    private ChildComponentList<AchievementBehaviour> behaviours;

    public static bool DefaultControllerCreated {
        get {
            return defaultController != null;
        }
    }

    public static AchievementController DefaultController {
        get {
            if (!DefaultControllerCreated) {
                // Loaded on first access only and kept across scene loads when loading succeeds;
                // otherwise null is returned and the next access tries again.
                defaultController = SingletonUtility.LoadSingleton<AchievementController>(DefaultControllerName);
                if (defaultController != null) {
                    DontDestroyOnLoad(defaultController.gameObject);
                }
            }
            return defaultController;
        }
    }

    private ChildComponentList<AchievementBehaviour> Behaviours {
        get {
            // Built lazily on first use from this object's children.
            return behaviours ?? (behaviours = new ChildComponentList<AchievementBehaviour>(gameObject, true));
        }
        set {
            behaviours = value;
        }
    }

    public void SetupAchievementStatus(UserProfile user) {
        if (user == null) {
            return;
        }
        foreach (AchievementBehaviour behaviour in Behaviours) {
            behaviour.Achievement = user.GetAchievementStatus(behaviour.Achievement);
        }
    }

    // Gameplay

    public void GameplayWillStart() {
        UserProfilesCoordinator coordinator = UserProfilesCoordinator.DefaultCoordinator;
        if (coordinator.CurrentUser == null) {
            return;
        }
        foreach (AchievementBehaviour behaviour in Behaviours) {
            // Completed achievements are not started, so they stay unsubscribed for the whole
            // session.
            if (behaviour.Achievement.Percent >= 100) {
                continue;
            }

            behaviour.StartBehaviour();
        }
    }

    public void GameplayDidEnd() {
        UserProfilesCoordinator coordinator = UserProfilesCoordinator.DefaultCoordinator;
        if (coordinator.CurrentUser == null) {
            return;
        }
        foreach (AchievementBehaviour behaviour in Behaviours) {
            // Stop runs for every behaviour, started or not, before its changed flag is checked.
            behaviour.StopBehaviour();
            if (!behaviour.ChangedStatus) {
                continue;
            }

            Debug.Log("[AchievementController] achievement " + behaviour.Achievement.Name + " percent = " + behaviour.Achievement.Percent);
            coordinator.SetAchievementStatus(behaviour.Achievement);
            coordinator.CurrentUser.Dirty = true;
        }
    }
}
