using System;
using System.IO;
using UnityEngine;

/// <summary>Every test starts from a fresh engine, with its own saved-data folder.</summary>
public static class TestGame
{
	public static void Fresh()
	{
		string dir = Path.Combine(Path.GetTempPath(), "arcadegame-tests-" + Environment.ProcessId);
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		Environment.SetEnvironmentVariable("ARCADE_DATA_DIR", dir);
		PlayerPrefs.Reload();
		Engine.Reset();
	}
}
