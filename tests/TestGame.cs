using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Every test starts from a fresh engine, with its own saved-data folder.</summary>
public static class TestGame
{
	static GameApiServer server;

	public static void Fresh()
	{
		string dir = Path.Combine(Path.GetTempPath(), "arcadegame-tests-" + Environment.ProcessId);
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		Environment.SetEnvironmentVariable("ARCADE_DATA_DIR", dir);
		Environment.SetEnvironmentVariable("ARCADE_API_URL", server != null ? server.BaseUrl : null);
		NewRun();
	}

	/// <summary>As if the program started again on another phone: no saved data.</summary>
	public static void NewRunKeepingNothing()
	{
		PlayerPrefs.DeleteAll();
		NewRun();
	}

	/// <summary>As if the program started again: saved data stays, everything else goes.</summary>
	public static void NewRun()
	{
		Engine.Reset();
		PlayerPrefs.Reload();
	}

	/// <summary>The menu's singletons a scene holds, talking to the web API stand-in.</summary>
	public static UserProfilesCoordinator Services()
	{
		Api();
		new GameObject("Default AppManager", typeof(AppManager));
		new GameObject("Default Network Service Controller", typeof(NetworkServiceController));
		new GameObject("Default AchievementController", typeof(AchievementController));
		new GameObject("Default UserProfilesCoordinator", typeof(UserProfilesCoordinator));
		return UserProfilesCoordinator.DefaultCoordinator;
	}

	/// <summary>A mail no other test uses.</summary>
	public static string Mail(string who) { return who + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com"; }

	/// <summary>The game's web API stand-in, one for all tests.</summary>
	public static GameApiServer Api()
	{
		if (server == null)
		{
			server = new GameApiServer(0);
			server.Start();
		}
		Environment.SetEnvironmentVariable("ARCADE_API_URL", server.BaseUrl);
		return server;
	}
}

/// <summary>Records the notifications and messages a test listens for.</summary>
public class Probe : MonoBehaviour
{
	public List<Notification> received = new List<Notification>();
	public List<string> messages = new List<string>();
	public int hits { get { return received.Count; } }
	void Hit(Notification n) { received.Add(n); }

	/// <summary>Listens for these notifications; Run then tells which arrived while an action ran.</summary>
	public static Probe Listen(params string[] names)
	{
		Probe probe = new GameObject("probe").AddComponent<Probe>();
		foreach (string name in names) NotificationCenter.DefaultCenter.AddSubscriber(name, probe, "Hit");
		return probe;
	}

	public string Run(Action action)
	{
		received.Clear();
		action();
		Engine.Run(0.2f);
		return string.Join(" ", received.ConvertAll(n => n.Name));
	}
	void DidStartCollidingWithPlayer() { messages.Add("DidStartCollidingWithPlayer"); }
	void DidEndCollidingWithPlayer() { messages.Add("DidEndCollidingWithPlayer"); }
}
