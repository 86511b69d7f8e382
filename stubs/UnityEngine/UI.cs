// Stand-in for the Unity engine's UI: RectTransform, Canvas, CanvasGroup (UnityEngine) and the
// UnityEngine.UI components the scripts use. Nothing is drawn: they hold the state the scripts and
// the host read (texts, colours, interactable, toggles, field text) and raise their events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition = Vector2.zero;
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		// with equal anchors, the size is sizeDelta; stretched, it adds the parent's share
		public Rect rect
		{
			get
			{
				Vector2 size = sizeDelta;
				RectTransform p = parent as RectTransform;
				if (p != null && anchorMin != anchorMax)
				{
					Rect pr = p.rect;
					size += new Vector2((anchorMax.x - anchorMin.x) * pr.width, (anchorMax.y - anchorMin.y) * pr.height);
				}
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}
	}

	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		/// <summary>
		/// An unset material is replaced by a new Material that is then kept, unlike Unity, which
		/// returns the shared default material and stores nothing.
		/// </summary>
		public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}
	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Type type;
		public Sprite sprite;
		public float fillAmount = 1f;
		/// <summary>
		/// Does nothing in this stub; Unity resizes the RectTransform to the sprite's pixel size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class GraphicRaycaster : Behaviour { }

	public class Selectable : Behaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		/// <summary>Interactable, and so are the canvas groups above it, as in the engine.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
				{
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			}
			return true;
		}
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set { m_Group = value; if (value != null && m_IsOn) value.NotifyToggleOn(this); }
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				// in a group that may not be all off, the last toggle on stays on
				if (m_Group != null && !value && m_IsOn && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) value = true;
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (value && m_Group != null) m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(m_IsOn);
			}
		}
	}

	public class ToggleGroup : Behaviour
	{
		public bool allowSwitchOff;

		IEnumerable<Toggle> Toggles()
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(Toggle)).Cast<Toggle>().Where(t => t.group == this);
		}
		internal bool AnyOtherOn(Toggle toggle) { return Toggles().Any(t => t != toggle && t.isOn); }
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in Toggles().ToArray())
				if (t != toggle && t.isOn) t.isOn = false;
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public enum ContentType { Standard = 0, EmailAddress = 6, Password = 7 }
		[SerializeField] string m_Text = "";
		public ContentType contentType;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				// The stub only turns null into an empty string; Unity's setter also removes null
				// characters and cuts the text to the character limit.
				value = value ?? "";
				if (m_Text == value) return;
				m_Text = value;
				onValueChanged.Invoke(m_Text);
			}
		}
	}

	public class Slider : Selectable
	{
		public float minValue = 0f, maxValue = 1f;
		[SerializeField] float m_Value;
		/// <summary>
		/// The stub only clamps; Unity's Slider also rounds when wholeNumbers is set and raises
		/// onValueChanged, an event this stub does not have.
		/// </summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, minValue, maxValue); } }
	}

	public class ScrollRect : Behaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public RectTransform viewport;
		public bool vertical = true, horizontal;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		RectTransform View { get { return viewport != null ? viewport : transform as RectTransform; } }

		// 1 at the top, 0 at the bottom, from where the content sits in the view
		public float verticalNormalizedPosition
		{
			get
			{
				float hidden = content.rect.height - View.rect.height;
				return hidden <= 0 ? (content.anchoredPosition.y > 0 ? 0f : 1f) : 1f - Mathf.Clamp01(content.anchoredPosition.y / hidden);
			}
			set
			{
				float hidden = Mathf.Max(0f, content.rect.height - View.rect.height);
				content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1f - Mathf.Clamp01(value)) * hidden);
				m_OnValueChanged.Invoke(new Vector2(0f, Mathf.Clamp01(value)));
			}
		}
	}

	public class LayoutElement : Behaviour
	{
		public float preferredHeight = -1;
	}
}
