// Stand-in for the FingerGestures library: a TapRecognizer turns taps into an "OnTap" message with
// a TapGesture on its object. The host reports taps through TapRecognizer.Tap.
using UnityEngine;

public class TapGesture
{
	public Vector2 Position;	// screen position of the tap
}

public class TapRecognizer : MonoBehaviour
{
	/// <summary>A tap at a screen position: sends OnTap to the object of every active, enabled
	/// recognizer. Returns how many recognizers it reached.</summary>
	public static int Tap(Vector2 position)
	{
		Object[] recognizers = Object.FindObjectsOfType(typeof(TapRecognizer));
		foreach (Object r in recognizers)
			((TapRecognizer)r).gameObject.SendMessage("OnTap", new TapGesture { Position = position }, SendMessageOptions.DontRequireReceiver);
		return recognizers.Length;
	}
}
