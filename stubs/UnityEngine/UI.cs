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
	/// AddComponent&lt;RectTransform&gt;() (replaces the Transform) or EngineHost.CreateChild(parent, name, true).</summary>
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		/// <summary>The local rectangle: size from sizeDelta, placed around the pivot.</summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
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

	/// <summary>Listeners added at run time, called in order.</summary>
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> _Runtime = new List<UnityAction>();
		public void AddListener(UnityAction call) { _Runtime.Add(call); }
		public void Invoke()
		{
			foreach (UnityAction a in _Runtime.ToArray()) a();
		}
		internal override UnityEventBase Copy()
		{
			UnityEvent e = (UnityEvent)MemberwiseClone();
			e._Runtime = new List<UnityAction>(_Runtime);
			return e;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour { }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject lastPress { get; set; }
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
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
		public Material material;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public float lineSpacing = 1f;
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
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		/// <summary>
		/// Unity's Selectable.IsInteractable also returns false when a parent CanvasGroup blocks
		/// interaction; this stub returns the field alone.
		/// </summary>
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
			// Unity's Button ignores clicks that are not the left button before this check; this
			// stub reacts to any click it is given.
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
		public float minValue = 0f, maxValue = 1f;
		float _Value;
		public float value
		{
			get { return _Value; }
			// Only clamps: unlike Unity's Slider, there is no rounding for whole numbers and no
			// onValueChanged event.
			set { _Value = Mathf.Clamp(value, minValue, maxValue); }
		}
	}

	public class Scrollbar : Selectable
	{
		float _Value;
		public float value { get { return _Value; } set { _Value = Mathf.Clamp01(value); } }
	}

	/// <summary>Dragging moves the content's anchoredPosition by the pointer's travel on the enabled axes.</summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform content;
		public bool horizontal = true, vertical = true;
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
			// Unity's ScrollRect converts the pointer to the content's local space, adds
			// elasticity, inertia and limits to the viewport; this stub adds the raw screen travel
			// with no bounds.
			Vector2 d = eventData.position - _StartPointer;
			content.anchoredPosition = new Vector2(_StartContent.x + (horizontal ? d.x : 0f), _StartContent.y + (vertical ? d.y : 0f));
		}
		public virtual void OnEndDrag(PointerEventData eventData) { _Dragging = false; }
	}
}
