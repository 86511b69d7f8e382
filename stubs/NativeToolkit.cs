// Stand-in for the phone's QR scanner behind the Android class com.brinotec.binding.NativeToolkit.
// initialize(objectName) answers true; qrScan waits for the host's "scan <text>" command, which
// hands the scanned text back through ScanQRCodeCallback on the object named at initialize. It
// returns what it is given and holds no code of its own.
using System;
using UnityEngine;

public static class NativeDevice
{
	const string ScannerClass = "com.brinotec.binding.NativeToolkit";
	static string callbackObject;

	/// <summary>True while the game waits for a scan.</summary>
	public static bool Scanning { get; private set; }

	internal static object Call(string className, string method, object[] args)
	{
		if (className != ScannerClass) throw new InvalidOperationException("java.lang.ClassNotFoundException: " + className);
		switch (method)
		{
			case "initialize":
				callbackObject = (string)args[0];
				return true;
			case "qrScan":
				Scanning = true;
				return null;
			default:
				throw new InvalidOperationException("java.lang.NoSuchMethodError: " + method);
		}
	}

	/// <summary>Host: the camera reads this text; it reaches the game if a scan was asked for.</summary>
	public static bool Scan(string text)
	{
		if (!Scanning || callbackObject == null) return false;
		Scanning = false;
		GameObject target = GameObject.Find(callbackObject);
		if (target == null) return false;
		target.SendMessage("ScanQRCodeCallback", text, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
