/*
 * Moves the ball up or down between heights while it is on an elevator part. The base class calls
 * MoveBall each frame, and MoveBall runs whichever step _Exec points at. ExecInit chooses the
 * direction and the target height, and ExecEnter rolls the ball into the cell centre. ExecCarry
 * then moves the ball vertically until it reaches the target height, after which it keeps carrying
 * or hands over to ExexMoveAfter, which rolls the ball out. Reset returns the machine to ExecInit.
 * Upper-type parts light up by swapping an "off" material while they carry the ball.
 */
using UnityEngine;

public class PartsElevator : PartsBase
{
	public enum SetType : int
	{
		Base	= 0,
		Upper	= 1,
	}

	public SetType Type;		// 設置タイプ
	public Material OnMaterial;	// 光らせる際のマテリアル

	/// <summary>
	/// Current step of the per-frame state machine; MoveBall does nothing while it is null.
	/// </summary>
	System.Action _Exec;		// 実行
	/// <summary>
	/// Holds the ball only during one MoveBall call, so the Exec steps can read it without taking a
	/// parameter.
	/// </summary>
	Ball _Ball;				// 処理中のボール

	/// <summary>
	/// The mesh's own off material, kept so EnableLight can swap it back. When none is found,
	/// lighting stays off.
	/// </summary>
	Material _MatSwitch;		// 切った状態のままのマテリアル
	MeshRenderer _Mesh;		// 光るのに使用しているメッシュ

	/// <summary>
	/// Matched as a substring because Unity appends " (Instance)" to the names of instanced
	/// materials.
	/// </summary>
	string _OffMaterialName = "elv_off";		// オフのマテリアル名

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		// パーツ見定め
		Parts = Define.Parts.Elevator;
		if( SetData != null )
		{
			SetData.Parts = Parts;
		}
		// Reset runs before _Mesh and _MatSwitch are found, so its EnableLight call returns early
		// on the null _MatSwitch check.
		Reset();

		// 子の名前から、パーツ本体を探す
		Transform child = transform.FindChild( "mesh" );
		// Start needs a child named "mesh" with a MeshRenderer, because the light swap works on
		// its material array.
		_Mesh = child.GetComponent< MeshRenderer >();
		foreach( var item in _Mesh.materials )
		{
			if( item.name.IndexOf( _OffMaterialName ) >= 0 )
			{
				// When several materials match, the last one is kept.
				_MatSwitch = item;
			}
		}
	}

	/// <summary>
	/// リセット
	/// </summary>
	public override  void Reset()
	{
		_Exec = ExecInit;
		EnableLight( false );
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
		// Noneだった場合は、方向を設定する
		if( _Ball.ElevatorDir == Define.ElevatorDirection.None )
		{
			// A ball at the elevator's own height goes up, and any other ball goes down. Heights
			// count half units (world y = H * 0.5), so ±2 is one world unit; for example, H = 4
			// gives NextH = 6, and ExecCarry stops at y ≥ 3.0.
			if( _Ball.H == SetData.h )
			{
				// 上に行く
				_Exec = ExecEnter;
				_Ball.ElevatorDir	= Define.ElevatorDirection.Up;
				_Ball.NextH			= _Ball.H + 2;
			}
			else
			{
				// 下に行く
				_Exec = ExecEnter;
				_Ball.ElevatorDir	= Define.ElevatorDirection.Down;
				_Ball.NextH			= _Ball.H - 2;
			}
		}
		else
		{
			// カゴに乗った状態
			_Exec = ExecCarry;
			// A ball that already has a direction, such as one handed on by a chained elevator,
			// skips the entry roll and is carried at once with the light on.
			if( _Ball.ElevatorDir == Define.ElevatorDirection.Up )
			{
				_Ball.NextH = _Ball.H + 2;
			}
			else if( _Ball.ElevatorDir == Define.ElevatorDirection.Down )
			{
				_Ball.NextH = _Ball.H - 2;
			}

			// カゴ移動中はパーツが光る
			EnableLight( true );
		}
	}

	/// <summary>
	/// カゴに入る
	/// </summary>
	private void ExecEnter()
	{
		// 最低スピード設定
		if( _Ball.Speed < 1.0f )
		{
			// Speed is raised to at least 1 so a slow ball cannot stall before it reaches the
			// cage.
			_Ball.Speed = 1.0f;
		}

		// 移動
		float distance = _Ball.Speed * Time.deltaTime;
		// Trans measures progress into the cell, and 0.5 is the centre. On reaching it the ball is
		// snapped to the cell centre, with grid x and y mapped to world x and z.
		if( _Ball.Trans + distance >= 0.5f )
		{
			// Carryへ移行
			distance = 0.5f - _Ball.Trans;
			_Exec		= ExecCarry;

			// ピッタリの位置にする
			Vector3 pos = _Ball.transform.position;
			pos.x = SetData.x + 0.5f;
			pos.z = SetData.y + 0.5f;
			_Ball.transform.position = pos;
		}
		else
		{
			// ボールを進める
			_Ball.Trans += distance;
			_Ball.transform.Translate( 0, 0, distance );
		}
	}

	/// <summary>
	/// カゴに乗っている間は呼ばれる
	/// </summary>
	private void ExecCarry()
	{
		// ボールを進める
		float distance = _Ball.Speed * Time.deltaTime;
		// Speed moves the ball along its local y, and the sign is flipped for Down. The step ends
		// once world y passes NextH * 0.5.
		if( _Ball.ElevatorDir == Define.ElevatorDirection.Down )
		{
			// 下がる場合は、移動量を逆にする
			distance = -distance;
		}

		// Y方向に移動する
		_Ball.transform.Translate( 0, distance, 0 );

		// 規定の高さに抜けたかチェック
		if( ( _Ball.ElevatorDir == Define.ElevatorDirection.Up && _Ball.transform.position.y >= _Ball.NextH * 0.5f ) ||
			( _Ball.ElevatorDir == Define.ElevatorDirection.Down && _Ball.transform.position.y <= _Ball.NextH * 0.5f ) )
		{
			// 終了
			_Ball.IsChange	= true;
			_Ball.H		= _Ball.NextH;
			if( _Ball.ElevatorDir == Define.ElevatorDirection.Up )
			{
				// 上がった先にブロックがなければ、放り出されるように
				GameManager.SetData block = GameManager.Instance.GetParts( _Ball.X, _Ball.Y, _Ball.H + 1 );
				// When nothing is in the cell above the new height, the ball is released to roll
				// out and its direction is cleared. Otherwise the step stays ExecCarry with
				// IsChange set.
				if( block == null )
				{
					// 逃がす
					_Exec = ExexMoveAfter;
					_Ball.IsChange		= false;
					_Ball.ElevatorDir	= Define.ElevatorDirection.None;

					// もどす
					EnableLight( false );
				}
			}
			else
			{
				// 下がった先に、エレベーターがあったら、また移動する
				GameManager.SetData block = GameManager.Instance.GetParts( _Ball.X, _Ball.Y, _Ball.H - 1 );
				// Going down, the ball is carried again when the cell below is another elevator;
				// otherwise it is released.
				if( block == null || block.Parts != Define.Parts.Elevator )
				{
					// 終了
					_Exec = ExexMoveAfter;
					_Ball.IsChange		= false;
					_Ball.ElevatorDir	= Define.ElevatorDirection.None;
				}
			}
		}
	}

	/// <summary>
	/// 後処理
	/// </summary>
	private void ExexMoveAfter()
	{
		// The final step: the ball decelerates and rolls forward along its local z.
		_Ball.Deceleration();
		_Ball.transform.Translate( 0, 0, _Ball.Speed * Time.deltaTime );
	}

	/// <summary>
	/// ボールが乗っていない間実行される
	/// </summary>
	public override void ExitMoveBall( Ball ball )
	{
		// 光を消す
		if( _MatSwitch != null )
		{
			// The light is switched off only when an off material was found in Start.
			EnableLight( false );
		}
	}

	/// <summary>
	/// 壁有り無し
	/// </summary>
	/// <param name="ball"></param>
	public override bool IsWall( Ball ball )
	{
		// Only the Upper type acts as a wall.
		if( Type == SetType.Upper )
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 向きをセットする
	/// </summary>
	/// <param name="dir"></param>
	public override void SetDirection( Define.Direction dir )
	{
		// Upperの場合は向きをそのままに
		if( Type == SetType.Upper )
		{
			// パーツは上までスライドしているので、内部に保持している部分は
			// 固定で入れ替える
			SetData.Dir = dir;

			// もとになる方の地面との向きを合わせる為の回転調整
			int num = transform.childCount;
			for( int i = 0; i < num; ++i )
			{
				Transform child = transform.GetChild( i );
				if( child == null )
					continue;

				Vector3 euler = child.rotation.eulerAngles;
				// Upper parts store the requested direction but force each child's world yaw to
				// 270, regardless of dir.
				euler.y = 270;

				child.rotation = Quaternion.Euler( euler );
			}
		}
		else
		{
			base.SetDirection( dir );
		}
	}

	/// <summary>
	/// リストアップされている光る場所を全て光らせる(切らせる)
	/// </summary>
	private void EnableLight( bool enable )
	{
		// Upperの場合のみ
		if( Type != SetType.Upper )
			return;

		// マテリアルが無い
		if( _MatSwitch == null )
			return;

		// マテリアルを取得
		Material[] materials = _Mesh.materials;

		// オンの場合
		if( enable )
		{
			// The first off material is replaced with OnMaterial. In the else branch, the material
			// named like OnMaterial is swapped back to _MatSwitch.
			int num = materials.Length;
			for( int i = 0; i < num; ++i )
			{
				if( materials[i].name.IndexOf( _OffMaterialName ) != -1 )
				{
					// 差し替える
					materials[i] = OnMaterial;
					break;
				}
			}
		}
		else
		{
			// オフ(元に戻す)
			int num = materials.Length;
			for( int i = 0; i < num; ++i )
			{
				if( materials[i].name.IndexOf( OnMaterial.name ) >= 0 )
				{
					materials[i] = _MatSwitch;
					break;
				}
			}
		}
		// Renderer.materials returns a copy of the array, so the edited array must be assigned
		// back for the swap to show.
		_Mesh.materials = materials;
	}
}
