/*
 * Detects mouse flicks on the touch area and dispatches them by angle. Update passes button-0
 * press and release to Down and Up, and Down records the start position and time. Up measures
 * elapsed time, distance and angle, then calls SendMessage with the callback name of the first
 * rule whose angle window contains that angle. Both press and release must fall inside the touch
 * area.
 */
using UnityEngine;

public class Flick : MonoBehaviour
{
	[System.Serializable]
	public class FlickCallBackRule
	{
		public int Deg;			// 振り下ろされた方向の下
		public int DegRange;	// 許容範囲
		public string CallbackName;	// 振り下ろした時に呼び出されるハンドラの名前
	}
	public FlickCallBackRule[] rules;

	/// <summary> 判定を行う秒数 </summary>
	public float TouchTime = 0.5f;
	/// <summary> 判定を行う距離 </summary>
	public float TouchDistance = 20.0f;
	/// <summary>フリックを判定する秒数 </summary>
	public float FlickTime = 0.5f;
	/// <summary> フリックで判定される最小の範囲 </summary>
	public float FlickMinDistance = 30.0f;

	bool _IsTouch;
	Vector3 _Pos;
	float _Time;

	void Start ()
	{
	}
	
	void Update ()
	{
		if (Input.GetMouseButtonDown(0)) {
			Down();
		}
		if (Input.GetMouseButtonUp(0)) {
			Up();
		}
	}

	public void Down()
	{
		if (IsTouchRange() == false) {
			return;
		}
		this._Pos = Input.mousePosition;
		this._Time = Time.time;
		this._IsTouch = true;
	}

	public void Up()
	{
		if (IsTouchRange() == false) {
			return;
		}
		if (this._IsTouch == false) {
			return;
		}

		Vector3 pos = Input.mousePosition;
		float distance = Vector3.Distance(this._Pos, pos);
		// getDeg measures clockwise from up: a drag to the right gives 90, downward 180, left 270
		// and straight up 360.
		int deg = getDeg(this._Pos, pos);
		// The time held since Down, so a slow drag is no flick.
		if(IsFlick(Time.time - this._Time, distance))
		{
			foreach(FlickCallBackRule rule in rules)
			{
				// 角度による振り下ろした判定
				if(CheckFlickDeg(rule.Deg, rule.DegRange, deg))
				{
					// 外部関数呼び出し
					SendMessage(rule.CallbackName);
					// Only the first matching rule fires, so rule order decides overlapping
					// windows.
					break;
				}
			}
		}

		this._IsTouch = false;
	}

	// フリック判定
	bool IsFlick(float deltaTime, float distance)
	{
		// 一定間隔の時間を過ぎていれば
		if(this.FlickTime < deltaTime)
		{
			return false;
		}

		// 移動距離がフリックと判定される最小距離を超えていれば
		if(this.FlickMinDistance < distance)
		{
			return true;
		}

		return false;
	}

	/// <summary> 角度チェック </summary>
	bool CheckFlickDeg(int ruleDeg, int degRange, int deg)
	{
		int min = ruleDeg - degRange;
		int max = ruleDeg + degRange;
		if (min < deg && deg < max)
		{
			return true;
		}
		else
		{
			// The second try, shifted by 360, handles windows that wrap past 0. With Deg 0 and
			// DegRange 30, an angle of 350 fails the window -30..30 but matches 330..390. Both
			// bounds are exclusive.
			min += 360;
			max += 360;
			if (min < deg && deg < max)
			{
				return true;
			}
		}
		return false;
	}

	int getDeg(Vector3 a, Vector3 b)
	{
		return Mathf.RoundToInt(180 + Mathf.Atan2(a.x - b.x, a.y - b.y) * Mathf.Rad2Deg );
	}

	/// <summary> ゲーム画面内のタッチかどうか </summary>
	bool IsTouchRange()
	{
		RectTransform rect = this.GetComponent<RectTransform>();
		float rectHeight = rect.rect.height;
		
		float y = Input.mousePosition.y;
		// スクリーン解像度が違う場合の補正
		y *= (Define.BASE_SCREEN_HEIGHT / Screen.height);
		
		// Only points lower than the rect's height, measured from the screen bottom, count as
		// inside the game area.
		if (y < rectHeight) {
			return true;
		}
		
		return false;
	}
}
