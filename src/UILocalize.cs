using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This localization component should be attached to every UIText in the UI 
/// </summary>
[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
public class UILocalize : MonoBehaviour
{
	/// <summary>
	/// Localization key.
	/// </summary>

	public string key;

	/// <summary>
	/// Guards OnEnable so the first localization happens in Start, not before.
	/// </summary>
	bool mStarted = false;

	/// <summary>
	/// Set the label's text.
	/// </summary>

	public string value { set { if (!string.IsNullOrEmpty(value)) {
		UnityEngine.UI.Text lbl = GetComponent<UnityEngine.UI.Text>();
		if (lbl != null) lbl.text = value;
	} } }

	/// <summary>
	/// Localize the widget on enable, but only if it has been started already.
	/// </summary>

	void OnEnable() { if (mStarted) OnLocalize(); }

	/// <summary>
	/// Localize the widget on start.
	/// </summary>
	void Start()
	{
        mStarted = true;
		OnLocalize();
	}

	/// <summary>
	/// Force-localize the widget.
	/// </summary>

	void OnLocalize()
	{
		// If no localization key has been specified, use the label's text as the key
		if (string.IsNullOrEmpty(key))
		{
			// With no key, the label's current text becomes the key and is kept for later calls.
			UnityEngine.UI.Text lbl = GetComponent<UnityEngine.UI.Text>();
			if (lbl != null) key = lbl.text;
		}

		// If we still don't have a key, leave the value as blank
		if (!string.IsNullOrEmpty(key))
		{
			value = (Localization.Get(key));
		}
	}
}
