/*
 * Runs each child GamePhaseBuilder once, 0.1 s after Start, and then announces that the build is
 * finished with the GameplayBuilderDidComplete notification.
 */
using UnityEngine;

public class GameplayBuilder : MonoBehaviour
{
    private ChildComponentList<GamePhaseBuilder> phaseBuilders;

    public static readonly string BuilderDidCompleteNotification = "GameplayBuilderDidComplete";

    // Use this for initialization
    public void Start ()
    {
        phaseBuilders = new ChildComponentList<GamePhaseBuilder>(gameObject, true);

        // The short delay lets the other objects finish their own Start before processing begins.
        Invoke("DoProcess", 0.1f);

    }

    private void DoProcess()
    {
        foreach (GamePhaseBuilder builder in phaseBuilders)
        {
            builder.BeginProcessing();
        }

        // Published right after every BeginProcessing call has returned, with this builder as the
        // publisher.
        NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, BuilderDidCompleteNotification));
    }
}
