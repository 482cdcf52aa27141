// Stand-in for Unity UI (UnityEngine.UI) and UnityEngine.Events: Image, Text, Button, Outline, Shadow, Mask, ScrollRect,
// HorizontalLayoutGroup and UnityEvent. Nothing is drawn or laid out: each keeps the values the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_Listeners.Add(call); }
		public void RemoveAllListeners() { m_Listeners.Clear(); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	/// <summary>Base of the drawn UI elements: colour, material and the element's RectTransform.</summary>
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		Material m_Material;
		/// <summary>Never null, as in Unity (an element with no material of its own draws with a default one).</summary>
		public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
		/// <summary>UI elements live on a RectTransform: a plain Transform is turned into one on first use, as Unity's
		/// required component would have made it.</summary>
		public RectTransform rectTransform
		{
			get
			{
				RectTransform rt = transform as RectTransform;
				return rt != null ? rt : gameObject.AddComponent<RectTransform>();
			}
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }

		/// <summary>Sizes the RectTransform to the sprite's rect.</summary>
		public void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (sprite != null && rt != null) rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent {}

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}

	public class Shadow : MonoBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}

	public class Outline : Shadow {}

	public class Mask : MonoBehaviour {}

	public class ScrollRect : MonoBehaviour {}

	public class HorizontalLayoutGroup : MonoBehaviour
	{
		public float spacing { get; set; }
		public bool childForceExpandWidth { get; set; } = true;
		public bool childForceExpandHeight { get; set; } = true;
		public TextAnchor childAlignment { get; set; }
	}
}
