/*
 * Turns a rolling ball 90 degrees onto the arrow's direction. The first MoveBall after Reset runs
 * ExecInit, which fixes the turn's start and end points; later calls run ExecMove, which advances
 * ball.Trans across the cell. _Ball is set only while a step runs.
 */
using UnityEngine;

public class PartsArrow : PartsBase {
	System.Action _Exec = null;
	
	Ball _Ball;
	Vector3 _PosStart;
	Vector3 _PosEnd;

	// Use this for initialization
	void Start () {
		Parts = Define.Parts.Arrow;	// 置くもの
		if (SetData != null) {
			SetData.Parts = Parts;
		}
		Reset();
	}
	
	public override void Reset()
	{
		// Rearms ExecInit, so the next ball recomputes the turn points.
		_Exec = ExecInit;
	}

	public override void MoveBall (Ball ball)
	{
		if (_Exec != null) {
			_Ball = ball;
			_Exec();
			_Ball = null;
		}
	}
	
	// 初期化
	void ExecInit()
	{
		_Exec = ExecMove;

		switch (SetData.Dir) {
		case Define.Direction.Down:
			// Both points sit at the ball's height on the centres of the cell's edges, with world
			// z equal to grid y. For Down, the path runs from the y + 1 edge to the y edge.
			_PosStart = new Vector3(_Ball.X + 0.5f, _Ball.H * 0.5f, _Ball.Y + 1);
			_PosEnd = new Vector3(_Ball.X + 0.5f, _Ball.H * 0.5f, _Ball.Y);
			break;
		case Define.Direction.Left:
			_PosStart = new Vector3(_Ball.X + 1, _Ball.H * 0.5f, _Ball.Y + 0.5f);
			_PosEnd = new Vector3(_Ball.X, _Ball.H * 0.5f, _Ball.Y + 0.5f);
			break;
		case Define.Direction.Up:
			_PosStart = new Vector3(_Ball.X + 0.5f, _Ball.H * 0.5f, _Ball.Y);
			_PosEnd = new Vector3(_Ball.X + 0.5f, _Ball.H * 0.5f, _Ball.Y + 1);
			break;
		case Define.Direction.Right:
			_PosStart = new Vector3(_Ball.X , _Ball.H * 0.5f, _Ball.Y + 0.5f);
			_PosEnd = new Vector3(_Ball.X + 1, _Ball.H * 0.5f, _Ball.Y + 0.5f);
			break;
		}
	}

	// 移動
	void ExecMove()
	{
		_Ball.Deceleration();
		float move = _Ball.Speed * Time.deltaTime;
		// Once Trans is at least 0.5, a ball whose direction differs from the arrow's moves Trans
		// backwards.
		if (_Ball.Trans >= 0.5f &&_Ball.Dir != SetData.Dir) {
			move = -move;
		}
		if (_Ball.Trans < 0.5f && _Ball.Trans + move >= 0.5f) {
			// 90度曲がってるので、向きを変更
			_Ball.Dir = SetData.Dir;
		}
		_Ball.Trans += move;

		// Below 0.5 the ball moves straight along its own facing. From 0.5 on, its position is
		// interpolated between the turn points; for example, Trans 0.75 puts it three quarters of
		// the way from _PosStart to _PosEnd.
		if (_Ball.Trans < 0.5f) {
			// 直進
			_Ball.transform.Translate (0, 0, move);
		} else {
			// 曲がる
			_Ball.transform.position = Vector3.Lerp(_PosStart, _PosEnd, _Ball.Trans);
		}
	}

	public override bool IsWall(Ball ball)
	{
		return false;
	}
}
