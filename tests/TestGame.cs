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

	/// <summary>As if the program started again: saved data stays, everything else goes.</summary>
	public static void NewRun()
	{
		Engine.Reset();
		PlayerPrefs.Reload();
	}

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
	void DidStartCollidingWithPlayer() { messages.Add("DidStartCollidingWithPlayer"); }
	void DidEndCollidingWithPlayer() { messages.Add("DidEndCollidingWithPlayer"); }
}
