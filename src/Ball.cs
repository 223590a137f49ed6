/*
 * Moves a ball across a grid of cells and decides what drives it in each cell. Each frame, Update
 * faces the ball along Dir and then runs the current _Move state. In the main state, the behaviour
 * of the part under the ball moves it, and CheckMoving tracks the cell the ball is in. When the
 * ball leaves a cell, CheckMoving calls that part's exit and reset callbacks, then picks a new
 * part, a fall, a tunnel or straight rolling. A fall, a stall or zero speed leads to SetRestart,
 * which fades the ball out and reports the failure.
 */
using UnityEngine;
using System;

public class Ball : MonoBehaviour {
	/// <summary>
	/// Per-frame state run by Update: null until StartBall, then MoveMain, MoveFall, MoveTunnel,
	/// the restart pair or MoveGoal.
	/// </summary>
	private System.Action _Move			= null;
	/// <summary>
	/// Movement callback for the current cell. CheckMoving clears it on each cell change and
	/// refills it from the part found there, or with MoveStart or MoveStraight.
	/// </summary>
	private System.Action<Ball> _MovingBehavior	= null;
	/// <summary>
	/// Taken from the same part as _MovingBehavior, each called at most once and then cleared when
	/// the ball leaves the cell or restarts.
	/// </summary>
	private System.Action _ResetGimmick		= null;
	private System.Action<Ball> _MoveExit		= null;

	public int X		= 0;
	public int Y		= 0;
	public int H		= 0;
	public int NextH	= 0;
	public Define.Direction Dir = Define.Direction.Right;
	
	/// <summary>
	/// Distance travelled inside the current cell's part, reset to 0 on each cell change;
	/// MoveTunnel counts it up to TUNNEL_TRANS.
	/// </summary>
	public float Trans	= 0;
	
	[NonSerialized]
	public bool IsChange			= false;
	[NonSerialized]
	public float Speed			= Define.BALL_DEFAULT_SPEED;
	[NonSerialized]
	public float Gravity			= Define.BALL_GRAVITY;
	public float Radius			= 0.35f; 
	[NonSerialized]
	public float RestartSec			= 1.0f;
	[NonSerialized]
	public float Friction			= Define.BALL_DECELERATION;
	/// <summary>
	/// Height at which MoveFall stops and triggers a restart.
	/// </summary>
	private float _FallH			= 0.0f;
	private float _RestartTimer		= 0.0f;
	private int _EnterTunnelIndex		= 0;
	private float[] _Angle = new float[]
	{
		180f, // Direction.Down
		270f, // Direction.Left
		0f,   // Direction.Up
		90f,  // Direction.Right
	};

	[NonSerialized]
	public Define.ElevatorDirection ElevatorDir	= Define.ElevatorDirection.Up;

	private Transform _Mesh = null;
	private Vector3 _OldPos = Vector3.zero;
	private float _ResetTimer = 0.0f;

	private Material _Mat = null;
	
	void Start () {
		_MovingBehavior = MoveStart;

		_Mesh = transform.GetChild(0);
		_OldPos = transform.position;
	}
	
	void Update () {
		// The rotation is set before moving because every movement step translates along local z,
		// so Dir decides the world direction.
		UpdateRotation();

		if (_Move != null) {
			_Move();
		}

		if (_Mesh != null) {
			if (Vector3.Distance(transform.position, _OldPos) > 0.0f) {
				// Spins the mesh child by Speed * 180 degrees per second, and only when the ball
				// moved last frame.
				_Mesh.Rotate(Speed * 180f * Time.deltaTime, 0f, 0f);
			}
		}

		if (Speed > Define.MAX_BALL_SPPED) {
			Speed = Define.MAX_BALL_SPPED;
		}
		_OldPos = transform.position;
	}
	
	public void OnDestroy()
	{
		if (_Mat != null) {
			Color tmp = _Mat.color;
			tmp.a = 1.0f;
			_Mat.color = tmp;
		}
	}
	
	public void StartBall()
	{
		_Move = MoveMain;
		// NextH is synced with H so the first look-ahead in CheckMoving checks the ball's own
		// height.
		NextH = H;
		UpdateRotation();
	}

	public void OnGoal()
	{
		_Move = MoveGoal;
	}

	private void MoveMain()
	{
		if (_MovingBehavior != null) {
			_MovingBehavior(this);
			// After a cell change, the new part moves the ball in the same frame, with the
			// rotation refreshed because Dir may have been reversed.
			if (CheckMoving() && _MovingBehavior != null) {
				UpdateRotation();
				_MovingBehavior(this);
			}
		}

		// Stall check: at deltaTime 0.02 the ball must move at least 0.006 units per frame, or the
		// timer grows, and after 5 seconds the ball restarts.
		if (Vector3.Distance(transform.position, _OldPos) < 0.3f * Time.deltaTime) {
			_ResetTimer += Time.deltaTime;

			if (_ResetTimer >= 5.0f) {
				SetRestart();
			}
		} else {
			_ResetTimer = 0.0f;
		}
	}

	private void MoveGoal()
	{
		
	}

	private bool CheckMoving()
	{		
		bool isChange = false;

		// The cell spans [X, X+1) on x and [Y, Y+1) on z, so a position on the lower edge already
		// counts as the previous cell.
		if (transform.position.x <= X) {
			X--;
			isChange = true;
		} else if (transform.position.x >= X + 1) {
			X++;
			isChange = true;
		}
		
		if (transform.position.z <= Y) {
			Y--;
			isChange = true;
		}else if (transform.position.z >= Y + 1) {
			Y++;
			isChange = true;
		}

		// The old part's exit and reset callbacks run before the new cell is looked up, so a part
		// can restore its own state.
		if (isChange || IsChange) {
			IsChange			= false;
			_MovingBehavior			= null;
			if (_MoveExit != null) {
				_MoveExit(this);
				_MoveExit = null;
			}
			if (_ResetGimmick != null) {
				_ResetGimmick();
				_ResetGimmick = null;
			}

			NextH				= H;
			// Lookup order: a goal first, then a fall into a floorless cell at height 0, then a
			// part at H, then at H-1. If H-1 has no object and is an elevator, slope or block, the
			// part at H-2 is used.
			PartsGoal goal			= GameManager.Instance.GetGoal(X, Y, H);
			if (goal != null) {
				_MovingBehavior	= goal.MoveBall;
				_ResetGimmick		= goal.Reset;
				_MoveExit		= goal.ExitMoveBall;
			} else if (H == 0 && !GameManager.Instance.IsFloor(X,Y)) {
				_Move	= MoveFall;
				_FallH	= -5.0f;
			} else {
				GameManager.SetData setData = GameManager.Instance.GetParts(X,Y,H);
				if (setData != null) {
					PartsBase pb = setData.Object.GetComponent<PartsBase>();
					_MovingBehavior	= pb.MoveBall;
					_ResetGimmick		= pb.Reset;
					_MoveExit		= pb.ExitMoveBall;
				} else {
					setData = GameManager.Instance.GetParts(X,Y, H - 1);
					if (setData != null) {
						if (setData.Object == null) {
							switch (setData.Parts)
							{
								case Define.Parts.Elevator:
								case Define.Parts.Slope:
								case Define.Parts.Block:
									setData = GameManager.Instance.GetParts(X,Y, H - 2);
									if (setData != null) {
										PartsBase pb = setData.Object.GetComponent<PartsBase>();
										_MovingBehavior	= pb.MoveBall;
										_ResetGimmick		= pb.Reset;
										_MoveExit		= pb.ExitMoveBall;
									}
									break;
							}
						} else {
							PartsBase pb = setData.Object.GetComponent<PartsBase>();
							_MovingBehavior	= pb.MoveBall;
							_ResetGimmick		= pb.Reset;
							_MoveExit		= pb.ExitMoveBall;
						}
					}
				}
			}
			// No part claimed the cell. The ball rolls straight at height 0, enters a tunnel,
			// bounces off the board edge, or falls.
			if (_MovingBehavior == null) {
				if (H == 0) {
					_MovingBehavior = MoveStraight;
				} else if (GameManager.Instance.GetTunnelIndex(X,Y,H) != -1) {
					_EnterTunnelIndex = GameManager.Instance.GetTunnelIndex(X,Y,H);
					_Move = MoveTunnel;
					H = NextH;
					Trans = 0.0f;
				} else if (IsWall()) {
					Dir = Define.ReverseDirection(Dir);
					_MovingBehavior = MoveStraight;
				} else {
					_Move	= MoveFall;
					if (!GameManager.Instance.IsFloor(X,Y)) {
						_FallH = -5.0f;
					} else {
						// Scans downward for the first occupied height. For example, an object at
						// tmpH 2 gives _FallH = 1.5.
						for (int tmpH = H - 1; tmpH >= 0; tmpH--) {
							GameManager.SetData setData = GameManager.Instance.GetParts(X, Y, tmpH);
							if (setData != null) {
								_FallH = tmpH * 0.5f + 0.5f; //0.5は当たり判定に使用する高さ。Define.HEIGHT_UNIT/2
								break;
							}
						}
					}
				}
			}
			Trans				= 0.0f;
		} else {
			// Within the cell, this looks ahead: once the ball is within Radius of the edge it
			// faces, the neighbouring cell at NextH is checked for a wall or tunnel.
			int newX = X;
			int newY = Y;
			int newH = NextH;
			bool isCalc = false;
			switch (Dir)
			{
			case Define.Direction.Down:
				if (transform.position.z <= Y + Radius) {
					newY--;
					isCalc = true;
				}
				break;
			case Define.Direction.Up:
				if (transform.position.z >= Y + 1 - Radius) {
					newY++;
					isCalc = true;
				}
				break;
			case Define.Direction.Right:
				if (transform.position.x >= X + 1 - Radius) {
					newX++;
					isCalc = true;
				}
				break;
			case Define.Direction.Left:
				if (transform.position.x <= X + Radius) {
					newX--;
					isCalc = true;
				}
				break;
			}

			if (isCalc) {
				GameManager.SetData setData = GameManager.Instance.GetParts(newX, newY, newH);
				if (setData != null) {
					PartsBase pb = setData.Object.GetComponent<PartsBase>();
					if (pb != null && pb.IsWall(this)) {
						Dir = Define.ReverseDirection(Dir);
						// Returning true makes MoveMain refresh the rotation and rerun the
						// behaviour, so the reversal takes effect this frame.
						isChange = true;
					}
				} else {
					if (GameManager.Instance.GetTunnelIndex(newX,newY,newH) != -1) {
						_EnterTunnelIndex	= GameManager.Instance.GetTunnelIndex(newX,newY,newH);
						_Move			= MoveTunnel;
						H 			= NextH;
						Trans 			= 0.0f;
					} else if (IsWall()) {
						Dir	= Define.ReverseDirection(Dir);
					}
				}
			}
		}

		return isChange;
	}

	private void MoveStart(Ball ball)
	{
		ball.transform.Translate(0f, 0f, ball.Speed * Time.deltaTime);
	}

	private void MoveFall()
	{
		// Moves forward at half speed while Gravity * deltaTime is applied on y. Both are in local
		// space.
		transform.Translate(0f, Gravity * Time.deltaTime, Speed * 0.5f * Time.deltaTime);
		if (transform.position.y <= _FallH) {
			transform.position = new Vector3(transform.position.x, _FallH, transform.position.z);
			SetRestart();
		}
	}
	
	private void MoveStraight(Ball ball)
	{
		Deceleration();
		ball.transform.Translate(0f, 0f, ball.Speed * Time.deltaTime);
	}

	private void MoveBallRestart()
	{
		_RestartTimer += Time.deltaTime;
		
		if (_Mat != null) {
			Color tmp = _Mat.color;
			// Alpha fades linearly. With RestartSec 1.0, after 0.25 s it is 0.75.
			tmp.a = 1 - _RestartTimer / RestartSec;
			_Mat.color = tmp;
		}

		if (_RestartTimer > RestartSec) {
			// The empty end state stops further updates until something else replaces _Move.
			_Move			= MoveBallRestartEnd;
			_RestartTimer		= 0.0f;
			if (_ResetGimmick != null) {
				_ResetGimmick();
				_ResetGimmick = null;
			}
			GameManager.Instance.OnFailed();
		}
	}
	
	private void MoveBallRestartEnd()
	{
		
	}

	const float TUNNEL_TRANS = 1.0f;
	private void MoveTunnel()
	{
		float dis = Speed * Time.deltaTime;
		Trans += dis;
		transform.Translate(0f, 0f, dis);

		// After one unit of travel, GameManager places the ball at the exit of the tunnel with
		// this index, and rolling resumes with MoveStart.
		if (Trans >= TUNNEL_TRANS) {
			GameManager.Instance.SetTunnelPos(_EnterTunnelIndex, this);
			_Move = MoveMain;
			_MovingBehavior = MoveStart;
		}
	}

	private void UpdateRotation()
	{
		transform.rotation = Quaternion.Euler(0f , _Angle[(int)Dir], 0f);
	}

	public void SetRestart()
	{
		// _Move is switched first, so the restart proceeds even if the mesh or renderer lookup
		// below returns early.
		_Move = MoveBallRestart;
		_Mat = Resources.Load(Define.MAT_BALL_FAILED) as Material;
		Transform mesh = transform.FindChild("mesh");
		if (mesh == null) { return; }
		MeshRenderer mr = mesh.GetComponent<MeshRenderer>();
		if (mr == null) { return ; }
		mr.material = _Mat;
		Color tmp = _Mat.color;
		tmp.a = 1.0f;
		_Mat.color = tmp;
		GameObject eftObj = Resources.Load(Define.EFT_BALL_FAILED) as GameObject;
		// The effect is spawned at the origin, so its own position serves as an offset that is
		// added to the ball's position after parenting.
		GameObject eft = Instantiate(eftObj, Vector3.zero, Quaternion.identity) as GameObject;
		Vector3 pos = eft.transform.position;
		Quaternion rot = eft.transform.rotation;
		eft.transform.parent = transform;
		eft.transform.position = transform.position + pos;
		eft.transform.rotation = rot;
		
		SoundManager.Instance.PlaySe(SoundManager.Se.Failed);
	}

	private bool IsWall()
	{
		// Board edges: the ball counts as at a wall when, heading along Dir, it is within Radius
		// of 0 or of FLOOR_X/FLOOR_Y.
		if (	(Dir == Define.Direction.Right && transform.position.x >= Define.FLOOR_X - Radius)
		     || (Dir == Define.Direction.Left && transform.position.x <= Radius)
		     || (Dir == Define.Direction.Down && transform.position.z <= Radius)
		     || (Dir == Define.Direction.Up && transform.position.z >= Define.FLOOR_Y - Radius)) {
			return true;
		}
		return false; 
	}

	public void Deceleration()
	{
		// Friction is added each frame, so speed drops only when Friction is negative. Reaching
		// below zero clamps speed to 0 and starts a restart.
		Speed += Friction * Time.deltaTime;
		if (Speed < 0) {
			Speed = 0.0f;
			SetRestart();
		}
	}
}
