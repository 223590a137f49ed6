// Stand-in for Unity's UI (UnityEngine.UI), its event system types (UnityEngine.EventSystems) and
// UnityEvent (UnityEngine.Events), plus RectTransform. UI elements are data; the host delivers pointer
// events by calling the handler interfaces (e.g. Button.OnPointerClick).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>A Transform with a UI rectangle. Get one with new GameObject(name, typeof(RectTransform)),
	/// AddComponent&lt;RectTransform&gt;() (replaces the Transform) or EngineHost.CreateUI.</summary>
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
		/// <summary>The local rectangle: size from sizeDelta, placed around the pivot.</summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
		public void SetSizeWithCurrentAnchors(int axis, float size) { if (axis == 0) sizeDelta.x = size; else sizeDelta.y = size; }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal abstract UnityEventBase Copy();
	}

	/// <summary>Listeners set up front (as in the inspector; kept by RemoveAllListeners) and added at run time.</summary>
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> _Persistent = new List<UnityAction>(), _Runtime = new List<UnityAction>();
		public void AddListener(UnityAction call) { _Runtime.Add(call); }
		public void RemoveListener(UnityAction call) { _Runtime.Remove(call); }
		public void RemoveAllListeners() { _Runtime.Clear(); }
		/// <summary>Stand-in helper for the host: a listener as set in the inspector.</summary>
		public void AddPersistentListener(UnityAction call) { _Persistent.Add(call); }
		public int GetPersistentEventCount() { return _Persistent.Count; }
		public int ListenerCount { get { return _Persistent.Count + _Runtime.Count; } }
		public void Invoke()
		{
			foreach (UnityAction a in _Persistent.ToArray()) a();
			foreach (UnityAction a in _Runtime.ToArray()) a();
		}
		internal override UnityEventBase Copy()
		{
			UnityEvent e = (UnityEvent)MemberwiseClone();
			e._Persistent = new List<UnityAction>(_Persistent);
			e._Runtime = new List<UnityAction>(_Runtime);
			return e;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current;
	}

	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual bool used { get { return m_Used; } }
		public virtual void Use() { m_Used = true; }
		public virtual void Reset() { m_Used = false; }
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
		public EventSystem eventSystem { get; private set; }
		public GameObject selectedObject { get; set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject lastPress { get; set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
		public int clickCount { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.UI
{
	public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Font : Object { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public float lineSpacing = 1f;
		public Font font;
		/// <summary>Estimate: lines (newlines, and wrapping at the rect width: full-width glyphs one fontSize wide,
		/// others half) times fontSize times lineSpacing.</summary>
		public float preferredHeight
		{
			get
			{
				float width = rectTransform != null ? rectTransform.sizeDelta.x : 0f;
				int lines = 0;
				foreach (string line in (text ?? "").Split('\n'))
				{
					float w = 0f; int n = 1;
					foreach (char c in line)
					{
						float cw = c < 0x2E80 ? fontSize * 0.5f : fontSize;
						if (width > 0f && w + cw > width && w > 0f) { n++; w = 0f; }
						w += cw;
					}
					lines += n;
				}
				return lines * fontSize * lineSpacing;
			}
		}
		public float preferredWidth
		{
			get
			{
				float best = 0f;
				foreach (string line in (text ?? "").Split('\n'))
				{
					float w = 0f;
					foreach (char c in line) w += c < 0x2E80 ? fontSize * 0.5f : fontSize;
					best = Math.Max(best, w);
				}
				return best;
			}
		}
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public virtual bool IsInteractable() { return interactable; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>Invokes onClick when the button is active, enabled and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
		public float minValue = 0f, maxValue = 1f;
		public bool wholeNumbers;
		float _Value;
		public float value
		{
			get { return _Value; }
			set { float v = Mathf.Clamp(value, minValue, maxValue); _Value = wholeNumbers ? Mathf.Round(v) : v; }
		}
		public float normalizedValue { get { return maxValue == minValue ? 0f : (_Value - minValue) / (maxValue - minValue); } }
	}

	public class Scrollbar : Selectable
	{
		float _Value;
		public float size = 0.2f;
		public int numberOfSteps;
		public float value { get { return _Value; } set { _Value = Mathf.Clamp01(value); } }
	}

	/// <summary>Dragging moves the content's anchoredPosition by the pointer's travel on the enabled axes.</summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true, vertical = true;
		public Scrollbar horizontalScrollbar, verticalScrollbar;
		Vector2 _StartContent, _StartPointer;
		bool _Dragging;

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData == null) return;
			_Dragging = true;
			_StartPointer = eventData.position;
			_StartContent = content != null ? content.anchoredPosition : Vector2.zero;
		}
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!_Dragging || eventData == null || content == null) return;
			Vector2 d = eventData.position - _StartPointer;
			content.anchoredPosition = new Vector2(_StartContent.x + (horizontal ? d.x : 0f), _StartContent.y + (vertical ? d.y : 0f));
		}
		public virtual void OnEndDrag(PointerEventData eventData) { _Dragging = false; }

		/// <summary>0..1 across the content's scrollable width (content width minus view width).</summary>
		public float horizontalNormalizedPosition
		{
			get { float r = Range(true); return r <= 0f ? 0f : Mathf.Clamp01(-content.anchoredPosition.x / r); }
			set { float r = Range(true); if (content != null) content.anchoredPosition = new Vector2(-Mathf.Clamp01(value) * r, content.anchoredPosition.y); if (horizontalScrollbar != null) horizontalScrollbar.value = value; }
		}
		public float verticalNormalizedPosition
		{
			get { float r = Range(false); return r <= 0f ? 0f : Mathf.Clamp01(content.anchoredPosition.y / r); }
			set { float r = Range(false); if (content != null) content.anchoredPosition = new Vector2(content.anchoredPosition.x, Mathf.Clamp01(value) * r); if (verticalScrollbar != null) verticalScrollbar.value = value; }
		}
		float Range(bool x)
		{
			if (content == null) return 0f;
			RectTransform view = viewport != null ? viewport : transform as RectTransform;
			float vs = view == null ? 0f : (x ? view.sizeDelta.x : view.sizeDelta.y);
			return (x ? content.sizeDelta.x : content.sizeDelta.y) - vs;
		}
	}
}
