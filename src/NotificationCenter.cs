using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Delivers notifications by name to the subscribed components, as SendMessage with the
/// notification as argument; inactive subscribers and missing handlers are skipped.
/// </summary>
public class NotificationCenter
{
	private static NotificationCenter defaultCenter;
	
	private Dictionary<string, List<NotificationSubscriptionInfo>> subscriptions = new Dictionary<string, List<NotificationSubscriptionInfo>>();
	
	public static NotificationCenter DefaultCenter
	{
		get
		{
			if (defaultCenter == null)
				defaultCenter = new NotificationCenter();
			return defaultCenter;
		}
	}
	
	/// <summary>
	/// Adding the same subscriber and message twice keeps one subscription.
	/// </summary>
	public void AddSubscriber(string name, Component subscriber, string messageName)
	{
		List<NotificationSubscriptionInfo> list;
		if (!subscriptions.TryGetValue(name, out list))
		{
			list = new List<NotificationSubscriptionInfo>();
			subscriptions.Add(name, list);
		}
		if (list.Exists(info => info.Subscriber == subscriber && info.MessageName == messageName))
			return;
		list.Add(new NotificationSubscriptionInfo(subscriber, messageName));
	}
	
	public void RemoveSubscriber(string name, Component subscriber, string messageName)
	{
		List<NotificationSubscriptionInfo> list;
		if (subscriptions.TryGetValue(name, out list))
			list.RemoveAll(info => info.Subscriber == subscriber && info.MessageName == messageName);
	}
	
	/// <summary>
	/// Goes to the subscriptions held when publishing starts; handlers may subscribe and
	/// unsubscribe meanwhile. Destroyed subscribers are dropped.
	/// </summary>
	public void PublishNotification(Notification notification)
	{
		List<NotificationSubscriptionInfo> list;
		if (!subscriptions.TryGetValue(notification.Name, out list))
			return;
		list.RemoveAll(info => info.Subscriber == null);
		foreach (NotificationSubscriptionInfo info in list.ToArray())
		{
			if (info.Subscriber != null)
				info.Subscriber.SendMessage(info.MessageName, notification, SendMessageOptions.DontRequireReceiver);
		}
	}
}
