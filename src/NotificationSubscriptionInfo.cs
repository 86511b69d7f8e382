/*
 * Pairs a subscribing component with a message name, both settable after construction.
 */
using UnityEngine;

public class NotificationSubscriptionInfo
{
    public NotificationSubscriptionInfo(Component subscriber, string messageName)
    {
        Subscriber = subscriber;
        MessageName = messageName;
    }

    public Component Subscriber { get; set; }
    public string MessageName { get; set; }
}
