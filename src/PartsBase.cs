/*
 * Base class for placeable stage parts. Set records a part's grid cell and links it to its
 * GameObject, and SetDirection turns its children. OnDelete removes the part together with the
 * column stacked above it, and at each removed height it asks neighbouring bridges to recheck
 * their footing. Subclasses supply ball movement, wall checks and reset.
 */
using UnityEngine;

public abstract class PartsBase : MonoBehaviour
{
	// パーツの種類
	protected Define.Parts Parts;
	public Define.Parts GetParts
	{
		get { return Parts; }
	}

	// マップチップに配置したときのデータ
	public GameManager.SetData SetData = null;

	// 消えたことを通知するデリゲート
	public System.Action OnEraseObject = null;

    public bool DontDestroy = false;
    protected bool _IsPut = false;

	/// <summary>
	/// 初期設定
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="h"></param>
	public void Set(int x, int y, int h)
	{
		// Direction starts as Down. Parts must already be assigned by the subclass, because its
		// current value is stored here.
		SetData = new GameManager.SetData(x, y, h, Parts, Define.Direction.Down);

		SetData.Object = this.gameObject;
	}

	/// <summary>
	/// 配置する
	/// </summary>
	public virtual void Put()
	{
        _IsPut = true;
	}

    /// <summary>
    /// 削除.
    /// </summary>
    public virtual void OnDestroy()
    {
        // 消えたことを通知
        if (OnEraseObject != null)
        {
            // The listener is cleared after the call, so it runs at most once even if OnDestroy is
            // invoked again.
            OnEraseObject();
            OnEraseObject = null;
        }
    }
	
	/// <summary>
	/// リスタート
	/// </summary>
	public virtual void Restart()
    {
	}

	/// <summary>
	/// ボールが通過した
	/// </summary>
	/// <param name="ball"></param>
	public virtual void ExitMoveBall(Ball ball)
	{
	}
	public abstract void MoveBall(Ball ball);
	public abstract void Reset();
	public abstract bool IsWall(Ball ball);

	/// <summary>
	/// 向き設定
	/// </summary>
	public virtual void SetDirection(Define.Direction dir)
	{
		SetData.Dir = dir;

		for (int i = 0; i < this.transform.childCount; i++) {
			Transform child = this.transform.GetChild(i);
			if (child != null) {
				Vector3 v = child.rotation.eulerAngles;
				// Each step of the direction value adds a quarter turn on top of a half turn; for
				// example, a value of 1 gives 270 degrees of yaw. The x and z angles of each child
				// are kept.
				v.y = (int)dir * 90.0f + 180.0f;
				child.rotation = Quaternion.Euler(v);
			}
		}
	}

	/// <summary>
	/// 消去処理
	/// </summary>
	public virtual void OnDelete()
	{
		// Walks up the column from this part's own height and stops at the first empty cell or at
		// a LightBridge. The first cell holds this part itself, and the b != this check keeps it
		// from recursing into itself.
		for (int height = SetData.h; height < Define.STAGE_H; height++) {
			// 自分の高さから上へイテレートして削除
			GameManager.SetData data = GameManager.Instance.GetParts (SetData.x, SetData.y, height);
			if (data != null && data.Object != null) {
                // 上にブロックがある.
                if( data.Parts == Define.Parts.LightBlock )
                {
                    PartsBase b = data.Object.GetComponent<PartsBase>();
                    // A light block higher up deletes its own column first, recursively.
                    if( b != null && b != this )
                    {
                        b.OnDelete();
                    }
                }else if( data.Parts == Define.Parts.LightBridge )
                { 
                    // ブリッジの上にブロックはない.
                    break;
                }

                // 削除.
                if( DontDestroy == true )
                {
                    // DontDestroy selects which RemoveObject overload receives this cell.
                    GameManager.Instance.RemoveObject( data );
                }else
                {
                    GameManager.Instance.RemoveObject(SetData.x, SetData.y, height);
                }
				// ブリッジは足場なしで削除
				DeleteBridge (SetData.x, SetData.y, height);

			} else {
				break;
			}
		}
	}

	/// <summary>
	/// Does nothing unless the given cell holds a Bridge; if it does, that bridge checks its
	/// footing at those coordinates.
	/// </summary>
	void CheckDeleteBridge(int x, int y, int h)
	{
		if (GameManager.Instance.GetPartsFromSetObject (x, y, h) == Define.Parts.Bridge) {
			GameManager.SetData data = GameManager.Instance.GetParts (x, y, h);
			PartsBridge bridge = data.Object.GetComponent<PartsBridge> ();
			bridge.CheckDeleteObjectFooting (x, y, h);
		}
	}
	public void DeleteBridge(int x, int y, int h)
	{
		// Only the four side neighbours at the same height are checked, not diagonals or other
		// heights.
		CheckDeleteBridge (x, y+1, h);
		CheckDeleteBridge (x, y-1, h);
		CheckDeleteBridge (x+1, y, h);
		CheckDeleteBridge (x-1, y, h);
	}

	/// <summary>
	/// 更新
	/// </summary>
	public virtual void Update ()
	{
    }
}
