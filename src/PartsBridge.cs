/*
 * A bridge part that counts as a wall; a ball on it decelerates and rolls straight. Deleting a
 * bridge starts a cascade. CheckDeleteObjectFooting flood-fills the bridge's layer from supported
 * cells and deletes every part it cannot reach. CheckDeleteUpObject deletes the column above a
 * removed cell, and CheckDeleteObject4Way spreads the deletion to side neighbours left without
 * support.
 */
using UnityEngine;

public class PartsBridge : PartsBase {
	
	// Use this for initialization
	void Start () {
		Parts = Define.Parts.Bridge;	// 置くもの
		if (SetData != null) {
			SetData.Parts = Parts;
		}
	}
	
	public override void Reset() {
	}
	
	public override void MoveBall(Ball ball) {
		ball.Deceleration();
        ball.transform.Translate (0, 0, ball.Speed * Time.deltaTime);
	}
	
	public override bool IsWall(Ball ball) {
		return true;
	}

	public override void OnDelete() {
		// Here DontDestroy selects removal by the SetData record instead of by cell.
		if (DontDestroy) {		// Dummy
			Singleton<GameManager>.Instance.RemoveObject(SetData);
		} else {
			Singleton<GameManager>.Instance.RemoveObject(SetData.x, SetData.y, SetData.h);
		}
        CheckDeleteObjectFooting(SetData.x, SetData.y, SetData.h);
        CheckDeleteUpObject(SetData.x, SetData.y, SetData.h + 1);
	}

    /// <summary>
    /// Calls OnDelete on the part at (x, y, h) and then removes it. When a removal happens, it
    /// continues with neighbours that lost footing and with the next level up. It stops once h
    /// reaches STAGE_H.
    /// </summary>
    void CheckDeleteUpObject(int x, int y, int h)
    {
        if (h >= Define.STAGE_H) {
            return;
        }

        var it = Singleton<GameManager>.Instance.GetParts(x, y, h);
        if (it != null && it.Object != null) {
            var pb = it.Object.GetComponent<PartsBase>();
            pb.OnDelete();
        }

        // RemoveObject's result gates the recursion, so an empty cell ends the chain.
        if (Singleton<GameManager>.Instance.RemoveObject(x, y, h)) {
            CheckDeleteObject4Way(x, y, h);
            CheckDeleteUpObject(x, y, h + 1);
        }
    }

    /// <summary>
    /// Each side neighbour at the same height that is occupied but has nothing at h - 1 gets the
    /// same cascading delete.
    /// </summary>
    void CheckDeleteObject4Way(int x, int y, int h)
    {
        if (!CheckFooting(x, y+1, h)) {
            CheckDeleteUpObject(x, y + 1, h);
        }
        if (!CheckFooting(x+1, y, h)) {
            CheckDeleteUpObject(x + 1, y, h);
        }
        if (!CheckFooting(x, y-1, h)) {
            CheckDeleteUpObject(x, y - 1, h);
        }
        if (!CheckFooting(x-1, y, h)) {
            CheckDeleteUpObject(x - 1, y, h);
        }
    }

    /// <summary>
    /// True means the cell needs no removal: it is outside the grid, empty, or resting on an
    /// occupied cell below. Example: an occupied (2,3,4) with (2,3,3) empty returns false.
    /// </summary>
    bool CheckFooting(int x, int y, int h)
    {
        if (x < 0) {
            return true;
        }

        if (x >= Define.FLOOR_X) {
            return true;
        }

        if (y < 0) {
            return true;
        }

        if (y >= Define.FLOOR_Y) {
            return true;
        }

        if (!Singleton<GameManager>.Instance.IsSetObject(x, y, h)) {
            return true;
        }

        return Singleton<GameManager>.Instance.IsSetObject(x, y, h - 1);
    }

    /// <summary>
    /// Keeps every part on layer h that connects to a supported seed. It deletes the rest of that
    /// layer together with whatever stands on those parts.
    /// </summary>
    public void CheckDeleteObjectFooting(int x, int y, int h)
    {
        if (x < 0) {
            return;
        }
        
        if (x >= Define.FLOOR_X) {
            return;
        }
        
        if (y < 0) {
            return;
        }
        
        if (y >= Define.FLOOR_Y) {
            return;
        }

		// flag[x, y] marks cells on layer h that stay. Seeds are non-bridge cells resting on an
		// occupied cell below, or on floor when h is 0.
		bool[,] flag = new bool[Define.FLOOR_X, Define.FLOOR_Y];
        if (h > 0) {
            // 足場はあるかチェック
            for (var y1 = 0; y1 < Define.FLOOR_Y; y1++) {
                for (var x1 = 0; x1 < Define.FLOOR_X; x1++) {
                    if (Singleton<GameManager>.Instance.IsSetObject(x1, y1, h) &&
                        Singleton<GameManager>.Instance.IsSetObject(x1, y1, h-1) &&
						Singleton<GameManager>.Instance.GetPartsFromSetObject(x1, y1, h) != Define.Parts.Bridge) {
                                flag[x1, y1] = true;
                    }
                }
            }
        } else {
            // 下段なら地面はあるかチェック
            for (var y1 = 0; y1 < Define.FLOOR_Y; y1++) {
                for (var x1 = 0; x1 < Define.FLOOR_X; x1++) {
					if (Singleton<GameManager>.Instance.IsSetObject(x1, y1, h) &&
						Singleton<GameManager>.Instance.IsFloor(x1, y1) &&
						Singleton<GameManager>.Instance.GetPartsFromSetObject(x1, y1, h) != Define.Parts.Bridge) {
                                flag[x1, y1] = true;
                    }
                }
            }
        }

		for (var y1 = 0; y1 < Define.FLOOR_Y; y1++) {
            for (var x1 = 0; x1 < Define.FLOOR_X; x1++) {
				if (!flag[x1, y1]) {
                    continue;
                }

                var td = Singleton<GameManager>.Instance.GetParts(x1, y1, h);
                if (td != null) {
                    // A slope or half slope connects only to the one neighbour its direction
                    // selects, for example Down to y1 + 1 and Left to x1 + 1. Other cells connect
                    // to all four sides.
                    if (td.Parts == Define.Parts.Slope ||
                        td.Parts == Define.Parts.HalfSlope) {
                        if (td.Dir == Define.Direction.Down) {
							MarkConnected(flag, x1, y1 + 1, h);
						} else if (td.Dir == Define.Direction.Up) {
							MarkConnected(flag, x1, y1 - 1, h);
						} else if (td.Dir == Define.Direction.Right) {
							MarkConnected(flag, x1 - 1, y1, h);
						} else if (td.Dir == Define.Direction.Left) {
							MarkConnected(flag, x1 + 1, y1, h);
						}
						continue;
                    }
                }

                MarkConnected(flag, x1, y1 + 1, h);
                MarkConnected(flag, x1, y1 - 1, h);
                MarkConnected(flag, x1 + 1, y1, h);
                MarkConnected(flag, x1 - 1, y1, h);
            }
        }

        // Every cell left unflagged gets OnDelete and is removed, and the column above it is then
        // checked.
        for (var y1 = 0; y1 < Define.FLOOR_Y; y1++) {
            for (var x1 = 0; x1 < Define.FLOOR_X; x1++) {
				if (flag[x1, y1]) {
                    continue;
                }

                var td = Singleton<GameManager>.Instance.GetParts(x1, y1, h);
                if (td != null && td.Object != null) {
                    var pb = td.Object.GetComponent<PartsBase>();
                    pb.OnDelete();
                }

                if (Singleton<GameManager>.Instance.RemoveObject(x1, y1, h)) {
                    CheckDeleteUpObject(x1, y1, h+1);
                }
            }
        }
    }

	// くっついてるオブジェクトをフラグに入れていく
	void MarkConnected(bool[,] flag, int x, int y, int h) {
		if (x < 0) {
			return;
		}
		
		if (x >= Define.FLOOR_X) {
			return;
		}
		
		if (y < 0) {
			return;
		}
		
		if (y >= Define.FLOOR_Y) {
			return;
		}

		if (flag[x, y]) {
			return;
		}

		if (!Singleton<GameManager>.Instance.IsSetObject(x, y, h)) {
			return;
		}

		flag[x, y] = true;

		MarkConnected(flag, x, y + 1, h);
		MarkConnected(flag, x, y - 1, h);
		MarkConnected(flag, x + 1, y, h);
		MarkConnected(flag, x - 1, y, h);
	}
}
