/*
 * A Button whose raycast filter rejects every screen point, so UI raycasts pass through it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タッチを無視する
/// </summary>
public class IgnoreTouch : Button, ICanvasRaycastFilter
{
	public bool IsRaycastLocationValid( Vector2 sp, Camera eventCamera )
	{
		return false;
	}
}
