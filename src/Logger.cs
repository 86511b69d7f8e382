using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;

/**
 * LoggerChannel class is used to declare the channel names used by the app.
 */
public static class LoggerChannels {

	// Used for major updates instead of game play itself like switching levels, etc.
	public const string Lifecycle = "Lifecycle";
	
	// Gameplay specific logs like removing from lifebar, powerups
	public const string Gameplay = "Gameplay";
	
	/**
	 * Registers all the logs so you can control which logs are enabled via Unity Editor.
	 */
	public static void registerLogs() {
	}
}

/**
 * Basic logger that prints out logs to the console.
 */
public class Logger : MonoBehaviour {
	private static Logger sharedInstance;
	
	private Dictionary<string, Levels> channelLevelMap;
	
	/**
	 * Logger constructor that doesn't use language-dependent constructs.
	 */
	private void Awake() {
		channelLevelMap = new Dictionary<string, Levels>();
	}

	
	/**
	 * Initializes the shared, static instance if it is needed.
	 */
	private static void initializeIfNeeded() {
		
		if (sharedInstance == null) {
			// we are setting reference here for easy access
			GameObject go = new GameObject("Logger");
			// AddComponent runs Awake at once, so the map exists before registerLogs or
			// registerChannel writes to it.
			sharedInstance = go.AddComponent<Logger>();
			
			DontDestroyOnLoad(go);
			
			LoggerChannels.registerLogs();
		}
	}
	
	/**
	 * Post a message, with the given logging level.
	 */
	private static void tryPostMessage(string channel, string message, Levels level) {
		Dictionary<string, Levels> registeredChannels = sharedInstance.channelLevelMap;
		
		// Messages on unregistered channels are dropped. The channel level is a ceiling: Warn
		// prints errors and warnings, and None prints nothing.
		if (registeredChannels.ContainsKey(channel) && registeredChannels[channel] >= level) {
			string m = "<" + channel + ">: " + message;
			
			if (level == Levels.Error) {
				Debug.LogError(m);
			} else if (level == Levels.Warn) {
				Debug.LogWarning(m);
			} else {
				Debug.Log(m);
			}
		}
	}
	
	/** 
	 * registers a channel with the logging level
	 */
	[Conditional("DEBUG")]
	public static void registerChannel(string channel, Levels level)
	{
		initializeIfNeeded();
		// Registering a channel again replaces its level.
		sharedInstance.channelLevelMap[channel] = level;
	}
	
	/** 
	 * Simple logging statement that will be prefixed with a <channel> tag.
	 */
	[Conditional("DEBUG")]
	public static void log(string channel, string message) {
		initializeIfNeeded();

		tryPostMessage(channel, message, Levels.Message);
	}
	
	/** 
	 * Logging statement for warnings.
	 */
	[Conditional("DEBUG")]
	public static void warn(string channel, string message) {
		initializeIfNeeded();

		tryPostMessage(channel, message, Levels.Warn);
	}
	
	/** 
	 * Logging statement for errors.
	 */
	[Conditional("DEBUG")]
	public static void error(string channel, string message) {
		initializeIfNeeded();

		tryPostMessage(channel, message, Levels.Error);
	}
	
	/**
         * Retreives the channel and log-level lists to use in the Logger window
         */
	[Conditional("UNITY_EDITOR")]
	public static void getChannelLists(ref List<string> channelNames, ref List<Levels> channelLevels) { 

		channelNames.Clear();
		channelLevels.Clear();
		
		// This reads sharedInstance without creating it, so a log or registerChannel call must
		// come first.
		foreach (KeyValuePair<string, Levels> p in sharedInstance.channelLevelMap) {
			channelNames.Add(p.Key);
			channelLevels.Add(p.Value);
		}
	}
	
	/// <summary>
	/// Order matters because tryPostMessage compares these numerically; a higher value means more
	/// verbose.
	/// </summary>
	public enum Levels {
		None = 0,
		Error = 1,
		Warn = 2,
		Message = 3
	}
}
