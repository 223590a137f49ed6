/*
 * A dash conveyor that speeds up, slows or deflects a ball. The first MoveBall after Reset
 * compares the ball's direction with the conveyor's and picks a step function; later calls keep
 * that step until Reset.
 */
using UnityEngine;

public class PartsConveyor : PartsBase {
	System.Action _Exec = null;

	readonly float _Acceleration = Define.CONVEYOR_ACCELERATION;
	Ball _Ball;

	// Use this for initialization
	void Start () {
		Parts = Define.Parts.Dash;	// 置くもの
		if (SetData != null) {
			SetData.Parts = Parts;
		}
		Reset();
	}
	
	public override void Reset()
	{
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

	public override bool IsWall(Ball ball)
	{
		return true;
	}

	// 初期化
	void ExecInit()
	{
		// Same direction accelerates the ball and the opposite direction slows it. Any other
		// direction reverses the ball, which then only decelerates.
		if (_Ball.Dir == SetData.Dir) {
			// 加速
			_Exec = ExecMove;
		} else if (Define.ReverseDirection(_Ball.Dir) == SetData.Dir) {
			// 減速
			_Exec = ExecReverse;
		} else {
			_Exec = ExecReflect;
			_Ball.Dir = Define.ReverseDirection(_Ball.Dir);
		}
	}
	
	// 移動
	void ExecMove()
	{
		// _Acceleration is applied per second, so at 60 frames per second speed rises by one
		// sixtieth of it each frame.
		_Ball.Speed += _Acceleration * Time.deltaTime;
        _Ball.transform.Translate (0, 0, _Ball.Speed * Time.deltaTime);
	}

	// 減速
	void ExecReverse()
	{
		_Ball.Speed -= _Acceleration * Time.deltaTime;
		// When the slowing ball's speed falls below zero, it is stopped and turned to face the
		// conveyor, and ExecMove then accelerates it.
		if (_Ball.Speed < 0) {
			_Exec = ExecMove;
			_Ball.Speed = 0;
			_Ball.Dir = Define.ReverseDirection(_Ball.Dir);
		}
        _Ball.transform.Translate (0, 0, _Ball.Speed * Time.deltaTime);
	}

	// 逆方向
	void ExecReflect()
	{
		_Ball.Deceleration();
        _Ball.transform.Translate (0, 0, _Ball.Speed * Time.deltaTime);
	}
}
