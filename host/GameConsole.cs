// The host's typed commands: what a player sees (screen) and does (click, type, toggle, tap, tilt,
// back, home, scan), and the passing of time (wait). Each action is followed by SettleSeconds of frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class GameConsole
{
	public const float SettleSeconds = 1f;
	public const string Help = "screen | click <name> | type <name> <text> | toggle <name> | tap <x> <y> | tilt <x> | back | home | scan <text> | wait <seconds> | quit";

	/// <summary>A fresh engine with the game's scenes registered and the menu loaded.</summary>
	public static GameConsole Start()
	{
		Engine.Reset();
		PlayerPrefs.Reload();
		Scenes.Register();
		Engine.LoadScene(Scenes.MainMenu, false);
		GameConsole console = new GameConsole();
		Engine.Run(SettleSeconds);
		return console;
	}

	public string Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		string arg = words.Length > 1 ? words[1] : null;
		string rest = words.Length > 2 ? words[2] : "";
		try
		{
			switch (words[0])
			{
				case "screen": return Screen();
				case "wait": Engine.Run(Number(arg)); return "";
				case "quit": Application.Quit(); return "";
				case "click":
					return Act(() =>
					{
						Button button = Find<Selectable>(arg, true) as Button;
						if (button == null) return "no button " + arg;
						button.onClick.Invoke();
						return "";
					});
				case "type":
					return Act(() =>
					{
						InputField field = Find<Selectable>(arg, true) as InputField;
						if (field == null) return "no field " + arg;
						field.text = rest;
						field.onEndEdit.Invoke(field.text);
						return "";
					});
				case "toggle":
					return Act(() =>
					{
						Toggle toggle = Find<Selectable>(arg, true) as Toggle;
						if (toggle == null) return "no toggle " + arg;
						toggle.isOn = !toggle.isOn;
						return "";
					});
				case "tap":
					return Act(() => { TapRecognizer.Tap(new Vector2(Number(arg), Number(rest))); return ""; });
				case "tilt":
					return Act(() => { Input.SetAcceleration(new Vector3(Number(arg), 0f, 0f)); Input.SetAxis("Horizontal", Number(arg)); return ""; });
				case "back": return Act(() => { Input.PressKey(KeyCode.Escape); return ""; });
				case "home": return Act(() => { Engine.ApplicationPause(true); Engine.ApplicationPause(false); return ""; });
				case "scan": return Act(() => NativeDevice.Scan((arg + " " + rest).Trim()) ? "" : "no scan was asked for");
				default: return "unknown command: " + words[0] + "\n" + Help;
			}
		}
		catch (FormatException)
		{
			return "bad number in: " + line;
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static string Act(Func<string> action)
	{
		string result = action();
		Engine.Run(SettleSeconds);
		return result;
	}

	#region What is shown
	/// <summary>Shown: active, enabled, and not faded out by a canvas group or a disabled canvas.</summary>
	public static bool IsShown(Component c)
	{
		if (c == null || !c.gameObject.activeInHierarchy) return false;
		if (c is Behaviour && !((Behaviour)c).enabled) return false;
		for (Transform t = c.transform; t != null; t = t.parent)
		{
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null && group.alpha < 0.01f) return false;
			Canvas canvas = t.GetComponent<Canvas>();
			if (canvas != null && !canvas.enabled) return false;
		}
		return true;
	}

	/// <summary>Takes clicks: shown, interactable, and no disabled raycaster or blocking group above.</summary>
	public static bool IsClickable(Selectable s)
	{
		if (!IsShown(s) || !s.IsInteractable()) return false;
		for (Transform t = s.transform; t != null; t = t.parent)
		{
			GraphicRaycaster raycaster = t.GetComponent<GraphicRaycaster>();
			if (raycaster != null && !raycaster.enabled) return false;
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null && !group.blocksRaycasts) return false;
		}
		return true;
	}

	/// <summary>The shown (and, if asked, clickable) component of type T on an object of that name.</summary>
	public static T Find<T>(string name, bool clickable) where T : Component
	{
		foreach (GameObject go in Roots().SelectMany(r => r.GetComponentsInChildren<Transform>(false)).Select(t => t.gameObject))
		{
			if (go.name != name) continue;
			T c = go.GetComponent<T>();
			if (c != null && IsShown(c) && (!clickable || !(c is Selectable) || IsClickable(c as Selectable))) return c;
		}
		return null;
	}

	static IEnumerable<GameObject> Roots()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
	}

	public static string Screen()
	{
		StringBuilder b = new StringBuilder();
		foreach (GameObject root in Roots()) Describe(root.transform, b);
		GameplayController gameplay = GameplayController.SharedInstance;
		if (gameplay != null && gameplay.ScoreController != null)
		{
			string score;
			ScoreController.FormatScore(gameplay.ScoreController.ActualPoints, out score);
			b.Append("hud score: ").Append(score).Append(" multiplier: x").Append(gameplay.ScoreController.ActualMultiplier).Append('\n');
		}
		Tunnel(b);
		return b.ToString().TrimEnd('\n');
	}

	/// <summary>While a flight runs: the craft's angle around the tunnel, then each entity ahead whose block
	/// is still there to meet, nearest first, with its angle and distance along the path. Angles grow as a
	/// positive tilt steers, and are measured where the path runs by each block.</summary>
	static void Tunnel(StringBuilder b)
	{
		GameObject craft = GameObject.FindGameObjectWithTag("Player");
		PlayerController player = craft != null ? craft.GetComponent<PlayerController>() : null;
		SpawnPool pool = PoolManager.Pools["entities"];
		if (player == null || !player.CanCollide || pool == null) return;
		MegaShapeFollow follow = craft.GetComponent<MegaShapeFollow>();
		b.Append("craft: angle ").Append(Angle(follow.rotate.z)).Append('\n');
		var ahead = new List<KeyValuePair<float, string>>();
		foreach (Transform t in pool)
		{
			Collider block = t.GetComponentInChildren<Collider>();
			if (block == null || block.GetComponentsInChildren<Renderer>(false).Length == 0) continue;
			int angle;
			float distance = AlongPath(follow, block.transform.position, out angle);
			if (distance > 0f) ahead.Add(new KeyValuePair<float, string>(distance, Kind(t.GetComponent<EntityController>().EnergyType) + " at angle " + angle));
		}
		foreach (KeyValuePair<float, string> e in ahead.OrderBy(e => e.Key)) b.Append("ahead ").Append(Mathf.RoundToInt(e.Key)).Append(": ").Append(e.Value).Append('\n');
	}

	/// <summary>How far along the path a point lies from the follower, and its angle around the tunnel where the path runs by it.</summary>
	static float AlongPath(MegaShapeFollow follow, Vector3 position, out int angle)
	{
		MegaShape path = follow.Targets[0].shape;
		float length = path.splines[0].length, alpha = follow.Alpha;
		Vector3 heading;
		for (int i = 0; i < 3; i++) alpha += Vector3.Dot(position - path.InterpCurve3D(0, alpha, out heading), heading.normalized) / length;
		Vector3 at = position - path.InterpCurve3D(0, alpha, out heading);
		at = Quaternion.Inverse(Quaternion.LookRotation(heading, path.transform.up)) * at;
		angle = Angle(Mathf.Atan2(at.x, -at.y) * Mathf.Rad2Deg);
		return (alpha - follow.Alpha) * length;
	}

	/// <summary>Degrees around the tunnel from its bottom, -180 .. 180.</summary>
	static int Angle(float degrees) { return Mathf.RoundToInt(Mathf.Repeat(degrees + 180f, 360f) - 180f); }

	/// <summary>An entity as a player sees it: energy blocks by their colour in the scene's GameConfig.</summary>
	static string Kind(EntityController.EnergyTypes type)
	{
		switch (type)
		{
			case EntityController.EnergyTypes.TypeA:
			case EntityController.EnergyTypes.TypeB: return ColorName(GameConfig.SharedInstance.GetColorForType(type)) + " block";
			case EntityController.EnergyTypes.Generic: return "obstacle";
			case EntityController.EnergyTypes.SpeedBooster: return "speed booster";
			default: return type.ToString().ToLowerInvariant();
		}
	}

	/// <summary>A control's text, else its pictures.</summary>
	static string LabelOf(Component c)
	{
		Text t = c.GetComponentsInChildren<Text>(false).FirstOrDefault(IsShown);
		if (t != null) return t.text;
		return string.Join(" ", c.GetComponentsInChildren<Image>(false).Where(i => IsShown(i) && i.sprite != null).Select(Picture));
	}

	static readonly Dictionary<string, Color> ColorNames = new Dictionary<string, Color>
	{
		{ "white", Color.white }, { "black", Color.black }, { "red", Color.red }, { "green", new Color(0f, 1f, 0f) }, { "blue", Color.blue },
		{ "yellow", Color.yellow }, { "cyan", Color.cyan }, { "magenta", Color.magenta }, { "orange", new Color(1f, 0.5f, 0f) },
		{ "purple", new Color(0.5f, 0f, 0.5f) }, { "pink", new Color(1f, 0.4f, 0.7f) },
	};

	/// <summary>A placeholder picture as a player would see it: what it shows, its tint unless white, its size unless whole.</summary>
	static string Picture(Image image)
	{
		string tint = ColorName(image.color);
		float scale = image.transform.localScale.x;
		return image.sprite.name + (tint == "white" ? "" : " " + tint) + (Mathf.Abs(scale - 1f) < 0.005f ? "" : " x" + scale.ToString("0.00", CultureInfo.InvariantCulture));
	}

	/// <summary>The nearest of the named colours.</summary>
	static string ColorName(Color c)
	{
		return ColorNames.OrderBy(n => Mathf.Abs(n.Value.r - c.r) + Mathf.Abs(n.Value.g - c.g) + Mathf.Abs(n.Value.b - c.b)).First().Key;
	}

	/// <summary>A shown control that takes no clicks, or that its groups dim to half or less (a pressed minigame button, the demo's info button while the pins are hidden).</summary>
	static string State(Selectable s)
	{
		float alpha = 1f;
		for (Transform t = s.transform; t != null; t = t.parent)
		{
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null) alpha *= group.alpha;
		}
		return (IsClickable(s) ? "" : " (disabled)") + (alpha <= 0.5f ? " (dimmed)" : "");
	}

	static void Describe(Transform t, StringBuilder b)
	{
		if (!t.gameObject.activeInHierarchy) return;
		Button button = t.GetComponent<Button>();
		InputField field = t.GetComponent<InputField>();
		Toggle toggle = t.GetComponent<Toggle>();
		if (button != null && IsShown(button))
		{
			b.Append("button ").Append(t.name).Append(": ").Append(LabelOf(button)).Append(State(button)).Append('\n');
			return;
		}
		if (field != null && IsShown(field))
		{
			string text = field.contentType == InputField.ContentType.Password ? new string('*', field.text.Length) : field.text;
			b.Append("field ").Append(t.name).Append(": ").Append(text.Length > 0 ? text : "<" + LabelOf(field) + ">").Append(State(field)).Append('\n');
			return;
		}
		if (toggle != null && IsShown(toggle))
		{
			b.Append("toggle ").Append(t.name).Append(": ").Append(toggle.isOn ? "[x] " : "[ ] ").Append(LabelOf(toggle)).Append(State(toggle)).Append('\n');
			return;
		}
		Text label = t.GetComponent<Text>();
		if (label != null && IsShown(label) && label.text.Length > 0) b.Append("text ").Append(t.name).Append(": ").Append(label.text.Replace("\n", " / ")).Append('\n');
		Image image = t.GetComponent<Image>();
		if (image != null && IsShown(image))
		{
			if (image.type == Image.Type.Filled) b.Append("bar ").Append(t.name).Append(": ").Append(Mathf.RoundToInt(image.fillAmount * 100)).Append("%\n");
			else if (image.sprite != null) b.Append("image ").Append(t.name).Append(": ").Append(Picture(image)).Append('\n');
		}
		foreach (Transform child in t) Describe(child, b);
	}
	#endregion
}
