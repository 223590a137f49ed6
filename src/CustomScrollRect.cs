/*
 * A ScrollRect that turns a drag that did not scroll into a click. It remembers the pressed object
 * when dragging starts, and at drag end it clicks the last pressed Button if the pointer is still
 * over that same target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomScrollRect : ScrollRect
{
	private GameObject TapGO;

	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
	
		TapGO = eventData.pointerPress;
	}
	
	public override void OnDrag(PointerEventData eventData)
	{
		base.OnDrag(eventData);
	}

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

		StageSelect ss = this.transform.parent.parent.GetComponent<StageSelect>();
		// A click is considered only when StageSelect.OnScroll returns false for the press and
		// release positions; the StageSelect sits two levels above this object.
		if (! ss.OnScroll(eventData.pressPosition, eventData.position))
		{
			bool push = false;
			if (eventData.pointerEnter != null)
			{
				if (eventData.pointerEnter.name.Equals("release") &&
				    eventData.pointerEnter == TapGO)
				{
					push = true;
				}
				else if (eventData.pointerEnter.name.Equals("num") &&
				    eventData.pointerEnter.transform.parent.parent.gameObject == TapGO)
				{
					push = true;
				}
				else if (eventData.pointerEnter.name.Equals("bonus") && 
				    eventData.pointerEnter == TapGO)
				{
					push = true;
				}
			}

			
			// ステージ選択のリリースボタンが押されたらリリース画面へ
			GameObject go = eventData.lastPress;
			if (go != null && push)
			{
				Button button = go.GetComponent<Button>();
				if (button != null)
				{
					button.OnPointerClick(eventData);
				}
			}
		}
	}
}
