/*
 * Takes over a ball that reaches the goal cell. ExecMove carries it to the cell centre, it sinks
 * at 5 units per second, and an effect plays. After 2.5 s it calls OnGoal and opens the clear
 * window. Reset, which Ball calls when the ball leaves or restarts, returns the sequence to its
 * start.
 */
using UnityEngine;

public class PartsGoal : PartsBase {
	private System.Action _Exec = null;
	private Ball _Ball = null;

	private float _Timer = 0;

	// Use this for initialization
	void Start () {
		Parts = Define.Parts.Goal;
		if (SetData != null)
		{
			SetData.Parts = Parts;
		}
		Reset();

		if (SetData != null && SetData.h > 0) {
			Transform mesh = this.transform.FindChild("mesh");
			if (mesh != null) {
				Transform wall = mesh.FindChild("wall_shadow");
				if (wall != null) {
					wall.gameObject.SetActive(false);
				}
			}
		}
	}

	public override void Reset()
	{
		_Exec = ExecMove;
	}
	
	public override void MoveBall(Ball ball)
	{
		if (_Exec != null) {
			// _Ball is set only while the current step runs, so each step works on the ball that
			// the caller passed in.
			_Ball = ball;
			_Exec();
			_Ball = null;
		}
	}
	
	private void ExecMove()
	{
		float mov = _Ball.Speed * Time.deltaTime;
		// Once Trans would pass 0.5, the ball is snapped to the cell centre. For a cell at (3, 4),
		// that is x 3.5 and z 4.5.
		if (_Ball.Trans + mov >= 0.5f) {
			mov				= 0.5f - _Ball.Trans;
			_Exec				= MoveFall;
			Vector3 pos			= _Ball.transform.position;
			pos.x				= SetData.x + 0.5f;
			pos.z                          	= SetData.y + 0.5f;
			_Ball.transform.position    = pos;

			SoundManager.Instance.PlaySe(SoundManager.Se.Goal);
		} else {
			_Ball.Trans			+= mov;
			_Ball.transform.Translate(0f, 0f, mov);
		}
	}

	private void MoveFall()
	{
		_Ball.transform.Translate(0f, -5f * Time.deltaTime, 0f);

		if (_Ball.transform.position.y < -1.0f) {
			_Exec = MoveEffectWait;
			_Timer = 0.0f;

			GameObject eftObj = Resources.Load(Define.EFT_GOAL) as GameObject;
			GameObject eft = Instantiate(eftObj, Vector3.zero, Quaternion.identity) as GameObject;
			Transform mesh = transform.FindChild("mesh");
			eft.transform.SetParent(mesh, false);
		}
	}

	private void MoveEffectWait()
	{
		_Ball.transform.Translate(0f, -5f * Time.deltaTime, 0f);

		_Timer += Time.deltaTime;
		if (_Timer > 2.5f) {
			_Exec = MoveEnd;
			// OnGoal moves the ball to its empty goal state, so MoveMain no longer drives this
			// part.
			_Ball.OnGoal();
			SoundManager.Instance.PlaySe(SoundManager.Se.Clear);
			GameManager.Instance.OnClearWindow();
		}
	}
	
	private void MoveEnd()
	{
	}

	public override bool IsWall(Ball ball)
	{
		PartsSwitchBlock ps = GetComponent<PartsSwitchBlock>();
		// The goal blocks side entry unless a PartsSwitchBlock on the same object is a goal at the
		// ball's next height.
		if (ps != null && ps.IsGoal && ball.NextH == ps.SetData.h) {
			return false;
		}
		return true;
	}
}
