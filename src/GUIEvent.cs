/*
 * Relays the EventSystem's pointer and drag callbacks for this UI object to UnityEvents assigned
 * in the inspector, with one event per callback. Each handler ignores the PointerEventData it
 * receives and only invokes its event. Listeners therefore get no position or button data and must
 * read any state they need themselves.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// UGUIイベント処理
/// </summary>
public class GUIEvent : MonoBehaviour,
	IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	/// ドラッグ開始時
	/// <param name="ped">Ped.</param>
	public void OnBeginDrag( PointerEventData ped )
	{		
		eventBeginDrag.Invoke();
	}

	/// ドラッグ時
	/// <param name="ped">Ped.</param>
	public void OnDrag( PointerEventData ped )
	{
		eventDrag.Invoke();
	}

	/// ドラッグ終了時
	/// <param name="ped">Ped.</param>
	public void OnEndDrag( PointerEventData ped )
	{
		// ドラッグ終了
		eventEndDrag.Invoke();
	}

	/// ポインタ進入時
	/// <param name="ped">Ped.</param>
	public void OnPointerEnter( PointerEventData ped )
	{
		eventPointerEnter.Invoke();
	}

	/// ポインタ退出時
	/// <param name="ped">Ped.</param>
	public void OnPointerExit( PointerEventData ped )
	{		
		eventPointerExit.Invoke();
	}

	/// ポインタ押下時
	/// <param name="ped">Ped.</param>
	public void OnPointerDown( PointerEventData ped )
	{
		eventPointerDown.Invoke();
	}

	/// ポインタ解除時
	/// <param name="ped">Ped.</param>
	public void OnPointerUp( PointerEventData ped )
	{		
		eventPointerUp.Invoke();
	}

	/// <summary>
	/// Each event is invoked with no arguments by the handler whose name matches it. An event with
	/// no listeners does nothing when it is invoked.
	/// </summary>
	public UnityEvent eventBeginDrag;
	public UnityEvent eventDrag;
	public UnityEvent eventEndDrag;
	public UnityEvent eventPointerEnter;
	public UnityEvent eventPointerExit;
	public UnityEvent eventPointerDown;
	public UnityEvent eventPointerUp;
}
