/*
 * Connects light blocks that share a height by filling the cells between them with light-bridge
 * pieces. Put runs on placement, and again whenever GameManager flags a change while the block is
 * placed. It scans outward along ±x and ±y, stopping at the first occupied cell. When that cell
 * holds a light block, a bridge root is created under the fixed-parts object, and prefab clones
 * are added and registered with GameManager as dummy entries. Both blocks list the root, so
 * deleting either end destroys the bridge. When the +y or +x scan finds nothing, a tunnel at the
 * grid edge is checked, and the scan continues from the tunnel exit.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 光ブロック
/// </summary>
public class PartsLightBlock : PartsBase
{
	/// <summary>
	/// Bridge roots this block is part of. The list is internal so the block at the other end can
	/// add the same root.
	/// </summary>
	internal	List<GameObject> _BridgeManaged = new List<GameObject>();					// 管理している橋

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		Parts = Define.Parts.LightBlock;
		if( SetData != null )
		{
			SetData.Parts = Parts;
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	public override void Update()
	{
		base.Update();

		// Bridges are rebuilt only while the block is placed and GameManager reports changed
		// objects.
		if( _IsPut && GameManager.Instance.IsChangedObject )
		{
			Put();
		}
	}

	/// <summary>
	/// リセット
	/// </summary>
	public override  void Reset()
	{
	}

	/// <summary>
	/// ボールが上に乗っている間実行される
	/// </summary>
	/// <param name="ball"></param>
	public override void MoveBall( Ball ball )
	{
		ball.Deceleration();
		ball.transform.Translate( 0, 0, ball.Speed * Time.deltaTime );
	}

	/// <summary>
	/// 壁有り無し
	/// </summary>
	/// <param name="ball"></param>
	public override bool IsWall( Ball ball )
	{
		// 壁付きです
		return true;
	}

	/// <summary>
	/// 設置された時に呼ばれる
	/// x,z座標の4方向に光ブロックがあったら、１つ先まで橋をかける
	/// </summary>
	public override void Put()
	{
		base.Put();

		// Nothing is bridged while parts are being moved.
		if( GameManager.Instance.PartsPanelOperate.IsModeMove )
		{
			// 動く場合は処理を行わない
			return;
		}

		// 調べる
		bool isBlockH = false;
		// Each scan stops at the first occupied cell of any kind, so a bridge never passes through
		// another part. Only the +y and +x results are kept, to decide the tunnel checks below.
		for( int y = SetData.y + 1; y < Define.FLOOR_Y; ++y )
		{
			// 上
			if( isBlockH = SearchLightBlock( SetData.x, y, SetData.h ) )
			{
				break;
			}
		}

		for( int y = SetData.y - 1; y >= 0; --y )
		{
			// 下
			if( SearchLightBlock( SetData.x, y, SetData.h ) )
			{
				break;
			}
		}

		for( int x = SetData.x - 1; x >= 0; --x )
		{
			// 左
			if( SearchLightBlock( x, SetData.y, SetData.h ) )
			{
				break;
			}
		}

		bool isBlockW = false;
		for( int x = SetData.x + 1; x < Define.FLOOR_X; ++x )
		{
			// 右
			if( isBlockW = SearchLightBlock( x, SetData.y, SetData.h ) )
			{
				break;
			}
		}

		int index = -1;
		if( !isBlockH )
		{
			// トンネルがあったら調べる
			index = GameManager.Instance.GetTunnelIndex( SetData.x, Define.FLOOR_Y, SetData.h + 1 );
			// The tunnel is looked up one cell past the grid edge (y = FLOOR_Y) and one height up.
			// Its exit height is lowered by one to search at the block's level.
			if( index != -1 )
			{
				int exitX, exitY, exitH;
				bool left;
				GameManager.Instance.GetTunnelPos( index, out exitX, out exitY, out exitH, out left );
				SearchLightBlockForTunnel( SetData.x, Define.FLOOR_Y, SetData.h, exitX, exitY, exitH - 1, left );
			}
		}

		if( !isBlockW )
		{
			// トンネルがあったら調べる
			index = GameManager.Instance.GetTunnelIndex( Define.FLOOR_X, SetData.y, SetData.h + 1 );
			if( index != -1 )
			{
				int exitX, exitY, exitH;
				bool left;
				GameManager.Instance.GetTunnelPos( index, out exitX, out exitY, out exitH, out left );
				SearchLightBlockForTunnel( Define.FLOOR_X, SetData.y, SetData.h, exitX, exitY, exitH - 1, left );
			}
		}
	}

	/// <summary>
	/// 光ブロックを探して、見つかったら橋をかけます
	/// </summary>
	private bool SearchLightBlock( int x, int y, int h )
	{
		// The method returns true for any occupied cell, even a non-light-block, because the
		// caller uses the result to end its scan.
		if( GameManager.Instance.IsSetObject( x, y, h ) )
		{
			GameManager.SetData data = GameManager.Instance.GetParts( x, y, h );
			if( data.Parts == Define.Parts.LightBlock && data.Object != null )
			{
				PartsLightBlock block = data.Object.GetComponent< PartsLightBlock >();
				if( block != null )
				{
					// 橋を作る
					GameObject bridge = new GameObject();
					bridge.name = Define.GO_NAME_PARTS_LIGHT_BRIDGE;
					GameObject parent = GameObject.Find( Define.GO_NAME_PARTS_FIXED );
					bridge.transform.parent = parent.transform;

					// 作る
					CreateBridge( x, y, h, bridge.transform );
					_BridgeManaged.Add( bridge );
					// Both ends record the same root, so deleting either block removes the whole
					// bridge.
					block._BridgeManaged.Add( bridge );
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Pieces fill only the cells strictly between this block and (x, y). For example, a block at
	/// (2, 3) and one at (2, 7) get pieces at y = 4, 5 and 6.
	/// </summary>
	private void CreateBridge( int x, int y, int h, Transform parent )
	{
		GameObject prefab = PartsPrefabManager.Instance.Get( Define.Parts.LightBridge, 0 );

		// 橋のパーツを作る
		System.Action< int, int > Create = ( int xx, int yy ) =>
		{
			GameObject clone = Instantiate( prefab, new Vector3( xx, h * 0.5f, yy ), Quaternion.identity ) as GameObject;
			clone.transform.parent = parent;

			// GameManagerのリストに登録しておく
			PartsBase pb = clone.GetComponent< PartsBase >();
			pb.Set( xx, yy, h );
			// Bridge pieces are flagged as dummies so grid-wide scans can tell them from stage
			// parts; PartsSwitch, for example, skips them.
			pb.SetData.IsDummy = true;
			GameManager.Instance.AddObject( pb.SetData );
		};


		// Only blocks in the same row or column get a bridge; the callers only pass such cells.
		if( x == SetData.x )
		{
			// Z方向に伸ばす（上下　または　下上）
			if( y > SetData.y )
			{
				// SetData.y から y の手前まで橋を作る
				for( int cy = SetData.y + 1; cy < y; ++cy )
				{
					Create( x, cy );
				}
			}
			else
			{
				// SetData.y から y 終了まで橋を作る
				for( int cy = SetData.y - 1; cy > y; --cy )
				{
					Create( x, cy );
				}
			}
		}
		else if( y == SetData.y )
		{
			// X方向に伸ばす（左右　または　右左）
			if( x > SetData.x )
			{
				// SetData.x から x の手前まで橋を作る
				for( int cx = SetData.x + 1; cx < x; ++cx )
				{
					Create( cx, y );
				}
			}
			else
			{
				// SetData.x から x 終了まで橋を作る
				for( int cx = SetData.x - 1; cx > x; --cx )
				{
					Create( cx, y );
				}
			}
		}
	}

	/// <summary>
	/// 削除
	/// </summary>
	public override void OnDelete()
	{
		// Clearing _IsPut stops Update from rebuilding bridges for a block that is no longer
		// placed.
		base.OnDelete();

		// 物置から取り出された場合は
		_IsPut = false;

		// 管理している橋を全て削除
		foreach( var item in _BridgeManaged )
		{
			// Every bridge root this block shares is destroyed, including roots created by the
			// other block.
			Destroy( item );
		}
	}

	/// <summary>
	/// 光ブロックを探して、見つかったら橋をかけます
	/// </summary>
	private void SearchLightBlockForTunnel( int x0, int y0, int h0, int x1, int y1, int h1, bool left )
	{
		// The scan starts from the tunnel exit and runs toward index 0: along y when left is true,
		// otherwise along x. When it finds a light block, pieces are laid from the exit to that
		// block, and from the tunnel entrance back to this block.
		GameObject prefab = PartsPrefabManager.Instance.Get( Define.Parts.LightBridge, 0 );

		// 橋のパーツを作る
		System.Action< int, int, int, Transform > Create = ( int xx, int yy, int hh, Transform parent ) =>
		{
			GameObject clone = Instantiate( prefab, new Vector3( xx, hh * 0.5f, yy ), Quaternion.identity ) as GameObject;
			clone.transform.parent = parent;

			// GameManagerのリストに登録しておく
			PartsBase pb = clone.GetComponent< PartsBase >();
			pb.Set( xx, yy, hh );
			pb.SetData.IsDummy = true;
			GameManager.Instance.AddObject( pb.SetData );
		};

		System.Func< int, int, int, bool > Search = ( int x, int y, int h ) =>
		{
			// 有無の確認
			if( GameManager.Instance.IsSetObject( x, y, h ) )
			{
				GameManager.SetData data = GameManager.Instance.GetParts( x, y, h );
				if( data.Parts == Define.Parts.LightBlock && data.Object != null )
				{
					PartsLightBlock block = data.Object.GetComponent< PartsLightBlock >();
					if( block != null )
					{
						// 橋を作る
						GameObject bridge = new GameObject();
						bridge.name = Define.GO_NAME_PARTS_LIGHT_BRIDGE;
						GameObject fixed_ = GameObject.Find( Define.GO_NAME_PARTS_FIXED );
						bridge.transform.parent = fixed_.transform;
						_BridgeManaged.Add( bridge );
						block._BridgeManaged.Add( bridge );

						// The exit segment covers the cells between the exit and the found block,
						// exclusive at both ends.
						if( left )
						{
							// トンネルの出口側は左にあった場合、トンネルの出口部分は作成する
							for( int cy = y1 - 1; cy > y; --cy )
							{
								Create( x1, cy, h1, bridge.transform );
							}
						}
						else
						{
							// トンネルの出口側は右だった場合、トンネルの出口部分は作成する
							for( int cx = x1 - 1; cx > x; --cx )
							{
								Create( cx, y1, h1, bridge.transform );
							}
						}

						// トンネルの入口
						if( SetData.x == x0 )
						{
							// Z方向のトンネルならば、入口も作る
							for( int cy = y0 - 1; cy > SetData.y; --cy )
							{
								// The entrance segment runs from just inside the grid edge down to
								// the cell after this block.
								Create( SetData.x, cy, SetData.h, bridge.transform );
							}
						}
						else if( SetData.y == y0 )
						{
							// X方向のトンネルならば、入口も作る
							for( int cx = x0 - 1; cx > SetData.x; --cx )
							{
								Create( cx, SetData.y, SetData.h, bridge.transform );
							}
						}
					}
				}
				// Any occupied cell ends the scan, as in SearchLightBlock.
				return true;
			}
			return false;
		};

		// トンネルがあったらブロックが無いかを検索する
		if( left )
		{
			for( int i = y1 - 1; i >= 0; --i )
			{
				// 左
				if( Search( x1, i, h1 ) )
				{
					break;
				}
			}
		}
		else
		{
			for( int i = x1 - 1; i >= 0; --i )
			{
				// 左
				if( Search( i, y1, h1 ) )
				{
					break;
				}
			}
		}
	}
}
