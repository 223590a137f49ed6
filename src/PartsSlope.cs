/*
 * Carries the ball down or up a full-height slope across one cell, and lets it bounce back.
 * MoveBall runs the current _Exec step: ExecInit classifies the entry, ExecMove moves the ball by
 * linear interpolation between the edge points, and ExecFall drops it until it restarts. The logic
 * matches the half slope, with a rise of one world unit and NextH steps of 2. When the ball turns
 * around mid-slope, _Bound is set and its speed is halved and flipped. ExitMoveBall then makes the
 * speed positive again.
 */
using UnityEngine;

public class PartsSlope : PartsBase
{
	System.Action _Exec;				// 実行
	Ball _Ball;

	Vector3 _PosStart;					// 始まりの場所
	Vector3 _PosEnd;					// 終わりの場所

	bool	_Reverse;					// 逆方向フラグ
	/// <summary>
	/// Set when the ball turned around on the slope. ExitMoveBall clears it and makes the speed
	/// positive.
	/// </summary>
	bool	_Bound;						// 跳ね返り
	Define.Direction _BallStartDir;	// ボールが最初に持っていた向き

	readonly float _Acceleration = Define.SLOPE_ACCELERATION;		// 加速度
	readonly float _Deceleration = Define.SLOPE_DECELERATION;		// 減速度

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		// パーツ見定め
		Parts = Define.Parts.Slope;
		if( SetData != null )
		{
			SetData.Parts = Parts;
		}
		Reset();
	}


	/// <summary>
	/// リセット
	/// </summary>
	public override  void Reset()
	{
		_Reverse	= false;
		_Bound		= false;
		_Exec		= ExecInit;
	}

	/// <summary>
	/// ボールが上に乗っている間実行される
	/// </summary>
	/// <param name="ball"></param>
	public override void MoveBall( Ball ball )
	{
		if( _Exec != null )
		{
			_Ball = ball;
			_Exec();
			_Ball = null;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void ExecInit()
	{
		_BallStartDir = _Ball.Dir;

		// 進行方向と設置方向がそのままだったら通常通り進む
		if( SetData.Dir != _Ball.Dir )
		{
			// 進行方向が逆だったら、上下と左右が逆なのでその指定
			// (_ballDir.Down ⇔ _setData.Direction.Up) :または:
			// (_ballDir.Up   ⇔ _setData.Direction.Down) :または:
			// (_ballDir.Right ⇔ _setData.Direction.Left) :または:
			// (_ballDir.Left ⇔ _setData.Direction.Right)
			if( ( _Ball.Dir == Define.Direction.Down && SetData.Dir == Define.Direction.Up ) ||
				( _Ball.Dir == Define.Direction.Up && SetData.Dir == Define.Direction.Down ) ||
				( _Ball.Dir == Define.Direction.Right && SetData.Dir == Define.Direction.Left ) ||
				( _Ball.Dir == Define.Direction.Left && SetData.Dir == Define.Direction.Right ) )
			{
				// 高さが異なる場合は落ちる
				if( _Ball.H == SetData.h )
				{
					// The ball entered against the slope at the base height, so it climbs. Other
					// mismatched entries fall.
					_Reverse = true;
				}
				else
				{
					_Exec = ExecFall;
					return;
				}
			}
			else
			{
				// 落ちる
				_Exec = ExecFall;
				return;
			}
		}

		_Exec = ExecMove;
		switch( SetData.Dir )
		{
			case Define.Direction.Down:
				// The high edge is one world unit above the base. For example, x = 2, y = 3, h = 4
				// facing Down gives a start of (2.5, 3.0, 4.0) and an end of (2.5, 2.0, 3.0).
				_PosStart	= new Vector3( SetData.x + 0.5f, SetData.h * 0.5f + 1.0f, SetData.y + 1.0f );
				_PosEnd		= new Vector3( SetData.x + 0.5f, SetData.h * 0.5f, SetData.y );
				break;

			case Define.Direction.Left:
				_PosStart	= new Vector3( SetData.x + 1.0f, SetData.h * 0.5f + 1.0f, SetData.y + 0.5f );
				_PosEnd		= new Vector3( SetData.x, SetData.h * 0.5f, SetData.y + 0.5f );
				break;

			case Define.Direction.Up:
				_PosStart	= new Vector3( SetData.x + 0.5f, SetData.h * 0.5f + 1.0f, SetData.y );
				_PosEnd		= new Vector3( SetData.x + 0.5f, SetData.h * 0.5f, SetData.y + 1.0f );
				break;

			case Define.Direction.Right:
				_PosStart	= new Vector3( SetData.x, SetData.h * 0.5f + 1.0f, SetData.y + 0.5f );
				_PosEnd		= new Vector3( SetData.x + 1.0f, SetData.h * 0.5f, SetData.y + 0.5f );
				break;
		}

		// y方向に移動するので、ps変化
		if( _Reverse )
		{
			// A climbing ball runs the same line backwards, from the low edge to the high edge.
			Vector3 temp = _PosStart;
			_PosStart = _PosEnd;
			_PosEnd = temp;
		}

		if( !_Reverse )
		{
			// A full slope spans two half-unit heights. NextH is only copied to H when Trans
			// reaches 1.
			_Ball.NextH -= 2;
		}
		else
		{
			_Ball.NextH += 2;
		}
	}

	/// <summary>
	/// 移動
	/// </summary>
	private void ExecMove()
	{
		// A turned-around ball loses half its speed and reverses, so Trans runs back. For example,
		// a speed of 3 becomes -1.5.
		if( _BallStartDir != _Ball.Dir )
		{
			// 跳ね返りフラグをON
			_Bound = true;

			// 進行方向が変わった為、状態を変化させる
			_BallStartDir = _Ball.Dir;

			// スピードを反転させる
			_Ball.Speed = -_Ball.Speed * 0.5f;

			// 次の高さ調整
			if( _Ball.H != _Ball.NextH )
			{
				// When H has not yet taken NextH, NextH is reset to H so the ball returns to its
				// entry height. Otherwise the height step is applied again in the travel
				// direction.
				_Ball.NextH = _Ball.H;
			}
			else
			{
				if( _Reverse )
				{
					_Ball.NextH += 2;
				}
				else
				{
					_Ball.NextH -= 2;
				}
			}
		}

		// 移動
		if( !_Reverse )
		{
			_Ball.Speed += _Acceleration * Time.deltaTime;
		}
		else
		{
			_Ball.Speed += _Deceleration * Time.deltaTime;
		}
		// Vector3.Lerp clamps Trans to 0..1, and reaching 1 commits the height and ends the state
		// machine.
		_Ball.Trans += _Ball.Speed * Time.deltaTime;

		// Ballの位置を変更
		_Ball.transform.position = Vector3.Lerp( _PosStart, _PosEnd, _Ball.Trans );

		// 終了
		if( _Ball.Trans >= 1.0f )
		{
			_Ball.H = _Ball.NextH;
			_Exec = null;
		}
	}

	/// <summary>
	/// 落ちる
	/// </summary>
	private void ExecFall()
	{
		// ガソンぽとん
		_Ball.transform.Translate( 0, _Ball.Gravity * Time.deltaTime, _Ball.Speed * 0.5f * Time.deltaTime );

		// 地面以下に落ちた場合,リスタートを実施
		if( _Ball.transform.position.y <= ( SetData.h * 0.5f + 0.5f ) )
		{
			// A falling ball restarts once world y reaches h * 0.5 + 0.5.
			_Ball.SetRestart();
		}
	}

	/// <summary>
	/// ボールが乗っていない間実行される
	/// </summary>
	public override void ExitMoveBall( Ball ball )
	{
		// 反射範囲を出ていたら
		if( _Reverse && ball.Speed < 0 )
		{
			// A reversed ball leaving with negative speed has rolled back. It is turned to the
			// slope's direction with positive speed.
			ball.Dir = SetData.Dir;
			ball.Speed = Mathf.Abs( ball.Speed );
			_Reverse = false;

			// もう終わっていた場合は、進むようにする
			if( ball.Trans >= 1.0f || _Exec == null )
			{
				_Reverse = false;
			}
		}

		// 跳ね返りの為の終了
		if( _Bound )
		{
			_Bound = false;
			// The bounce is finished by making the speed positive once the ball leaves the part.
			ball.Speed = Mathf.Abs( ball.Speed );
		}
	}

	/// <summary>
	/// 壁有り無し
	/// </summary>
	/// <param name="ball"></param>
	public override bool IsWall( Ball ball )
	{
		// 進行方向と逆がスロープの方向ではなかったら
		Define.Direction reverse = Define.ReverseDirection( ball.Dir );
		// The only open side is the one a ball enters when its reverse direction equals the slope
		// direction.
		if( reverse != SetData.Dir )
		{
			// 壁付きです
			return true;
		}
		else
		{
			return false;
		}
	}
}
