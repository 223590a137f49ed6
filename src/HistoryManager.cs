/*
 * Keeps an undo/redo history of the parts the player has placed on the grid. Push snapshots the
 * board from GameManager and appends the snapshot only when it differs from the current entry,
 * dropping any redo entries first. Undo and Redo move _Index one step and compare the two
 * snapshots cell by cell. Edit then removes and recreates game objects until the board matches the
 * target snapshot. Call Reset first, so the history starts from an empty board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class HistoryManager : Singleton<HistoryManager> {
	/// <summary>
	/// One placed part: its cell, height, kind and direction. Equality compares all five fields.
	/// </summary>
	[System.Serializable]
	public class SetData {
		public int x;
		public int y;
		public int h;
		public Define.Parts parts;
		public Define.Direction dir;

		public SetData() {
		}

		public override bool Equals(object obj) {
			return (this == (SetData)obj);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// Two nulls are equal and one null is unequal; otherwise all five fields must match.
		/// </summary>
		public static bool operator == (SetData src, SetData dest) {
			if (object.ReferenceEquals(src, null) && object.ReferenceEquals(dest, null)) {
				return true;
			}

			if (object.ReferenceEquals(src, null)) {
				return false;
			}

			if (object.ReferenceEquals(dest, null)) {
				return false;
			}

			return (src.x == dest.x && src.y == dest.y && src.h == dest.h && src.parts == dest.parts && src.dir == dest.dir);
		}

		public static bool operator != (SetData src, SetData dest) {
			return !(src == dest);
		}
	}

	public class SetDataArray {
		public List<SetData> data = new List<SetData>();

		public SetDataArray() {
		}

		/// <summary>
		/// Returns the first entry recorded at the cell, or null when nothing was recorded there.
		/// The search is linear in the entry count.
		/// </summary>
		public SetData Get(int x, int y, int h) {
			IEnumerable<SetData> it = data.Where (q => q.x == x && q.y == y && q.h == h);
			if (it.Count () > 0) {
				return it.First ();
			}

			return null;
		}
	}


	/// <summary>
	/// Index of the snapshot that matches the board; entries after it are redo states.
	/// </summary>
	int _Index = 0;

	List<SetDataArray> _Stack = new List<SetDataArray>();

	void Awake() {
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnGUI() {
	}

	/// <summary>
	/// Seeds the history with one empty snapshot, so Undo can go back to an empty board and IsUndo
	/// stays false until a Push adds a second entry.
	/// </summary>
	public void Reset() {
		_Stack = new List<SetDataArray> ();
		_Stack.Add (new SetDataArray());
		_Index = 0;
	}

	/// <summary>
	/// Example: after Reset and two Pushes, Count is 3 and _Index is 2, so IsUndo is true and
	/// IsRedo false; one Undo makes _Index 1 and both become true.
	/// </summary>
	public bool IsUndo { get { return (_Stack.Count > 1 && _Index > 0); } }
	public bool IsRedo { get { return (_Index < (_Stack.Count - 1)); } }

    /// <summary>
    /// Records occupied cells walking x, then y, then h. Stage objects, dummies and part kinds not
    /// listed in the switch are skipped.
    /// </summary>
    SetDataArray Snapshot() {
        var sda = new SetDataArray();

		for (int x = 0; x < Define.FLOOR_X; x++) {
			for (int y = 0; y < Define.FLOOR_Y; y++) {
				for (int h = 0; h < Define.STAGE_H; h++) {
					if (!Singleton<GameManager>.Instance.IsSetObject(x, y, h)) {
						continue;
					}

					GameManager.SetData data = Singleton<GameManager>.Instance.GetParts(x, y, h);
					if (data.IsStageObject) {
						continue;
					}

					if (data.IsDummy) {
						continue;
					}

					switch (data.Parts) {
					case Define.Parts.HalfSlope:
					case Define.Parts.HalfBlock:
					case Define.Parts.Slope:
					case Define.Parts.Block:
					case Define.Parts.Arrow:
					case Define.Parts.Elevator:
					case Define.Parts.Dash:
					case Define.Parts.Bridge:
					case Define.Parts.LightBlock:
					case Define.Parts.Switch:
						{
                            var d = new SetData ();
						    d.x = x;
                            d.y = y;
						    d.h = h;
                            d.dir = data.Dir;
                            d.parts = data.Parts;
                            sda.data.Add(d);
						}
						break;
     
					default:
						break;
					}
				}
			}
		}

        return sda;
	}

	/// <summary>
	/// Compares in scan order, which is stable because Snapshot always walks x, then y, then h.
	/// </summary>
	bool IsDiff(SetDataArray now) {
		// With no entries at all, any snapshot counts as new.
		if (_Stack.Count <= 0) {
			return true;
		}

		SetDataArray old = _Stack [_Index];

		if (now.data.Count != old.data.Count) {
			return true;
		}
		
		for (int i = 0; i < now.data.Count; i++) {
			SetData nowd = now.data [i];
			SetData oldd = old.data [i];
			if (nowd != oldd) {
				return true;
			}
		}

		return false;
	}

    public void Push() {
        var sda = Snapshot();

        // An unchanged board adds nothing, so repeated Push calls don't fill the history.
        if (IsDiff(sda)) {
			// A new state discards every redo entry above _Index before appending; for example,
			// Count 4 with _Index 1 removes entries 3 and 2.
			for (int i = _Stack.Count-1; i >= (_Index + 1); i--) {
				_Stack.RemoveAt (i);
			}
			
			_Stack.Add (sda);
			_Index = (_Stack.Count - 1);
		}
	}

	public void Undo() {
		if (!IsUndo) {
			return;
		}

		// Edit receives the previous snapshot's cell as the state to restore and the current one
		// as what is on the board.
		SetDataArray nowsda = _Stack [_Index];

		_Index--;
		SetDataArray oldsda = _Stack [_Index];

		for (int x = 0; x < Define.FLOOR_X; x++) {
			for (int y = 0; y < Define.FLOOR_Y; y++) {
				for (int h = 0; h < Define.STAGE_H; h++) {
					SetData olddata = oldsda.Get(x, y, h);
					SetData nowdata = nowsda.Get(x, y, h);
					Edit (olddata, nowdata);
				}
			}
		}

		Singleton<GameManager>.Instance.DisableSelectingParts();
	}

	public void Redo() {
		if (!IsRedo) {
			return;
		}

		SetDataArray oldsda = _Stack [_Index];

		_Index++;
		SetDataArray nowsda = _Stack [_Index];

		for (int x = 0; x < Define.FLOOR_X; x++) {
			for (int y = 0; y < Define.FLOOR_Y; y++) {
				for (int h = 0; h < Define.STAGE_H; h++) {
					SetData olddata = oldsda.Get(x, y, h);
					SetData nowdata = nowsda.Get(x, y, h);
					// Arguments are swapped relative to Undo: the later snapshot is the state to
					// restore.
					Edit (nowdata, olddata);
				}
			}
		}

		Singleton<GameManager>.Instance.DisableSelectingParts();
	}

	/// <summary>
	/// old is the state to restore and now is what is on the board. A changed cell is removed and
	/// rebuilt, a cell only in old is created, a cell only in now is removed, and equal cells are
	/// left alone.
	/// </summary>
	void Edit(SetData old, SetData now) {
		if (old != null && now != null) {
			if (old != now) {
				Remove (now);
				Create (old);
			}
		} else if (old != null) {
			Create (old);
		} else if (now != null) {
			Remove (now);
		}
	}

	void Create(SetData data) {
		GameObject prefab = null;
		if (data.parts == Define.Parts.Elevator) {
			// An elevator directly above another elevator at h - 1 uses prefab variant 1;
			// otherwise it uses variant 0.
			int no = (Singleton<GameManager>.Instance.GetPartsFromSetObject(data.x, data.y, data.h - 1) == Define.Parts.Elevator) ? 1 : 0;
			prefab = Singleton<PartsPrefabManager>.Instance.Get(data.parts, no);
		} else {
			prefab = Singleton<PartsPrefabManager>.Instance.Get(data.parts, 0);
		}
		if (prefab != null) {
            // Each height step is half a world unit, so h = 3 is placed at 1.5 on the vertical
            // axis; grid y maps to world z.
            var instance = GameObject.Instantiate(prefab, new Vector3(data.x, data.h * 0.5f, data.y), Quaternion.identity) as GameObject;
			if (instance != null) {
                var pb = instance.GetComponent<PartsBase>();
				if (pb != null) {
		        	pb.Set(data.x, data.y, data.h);
                    pb.SetData.Parts = data.parts;
                    pb.SetData.Dir = data.dir;
					pb.Put();
					Singleton<GameManager>.Instance.AddObjectForce(pb);
					pb.SetDirection(data.dir);

					Transform trans = pb.gameObject.transform.FindChild("mesh");
					if (trans != null) {
						trans.gameObject.layer = (int)Define.Layer.Put;
					}
				}

				// The new object is parented under the fixed-parts object, which is looked up by
				// name.
				GameObject parent = GameObject.Find (Define.GO_NAME_PARTS_FIXED);
				instance.transform.parent = parent.transform;
			}
		}
	}

	void Remove(SetData data) {
		var setdata = Singleton<GameManager>.Instance.GetParts(data.x, data.y, data.h);
		if (setdata != null && setdata.Object != null) {
			// A LightBlock gets its OnDelete call before its cell is cleared.
			if (setdata.Parts == Define.Parts.LightBlock) {
				var pb = setdata.Object.GetComponent<PartsBase>();
				pb.OnDelete();
			}
		}


		Singleton<GameManager>.Instance.RemoveObject(data.x, data.y, data.h);
		// For these kinds the cell at h + 1 is cleared as well.
		switch (data.parts) {
		// 高さ２で置くパーツ
		case Define.Parts.Slope:
		case Define.Parts.Block:
		case Define.Parts.Elevator:
			Singleton<GameManager>.Instance.RemoveObject(data.x, data.y, data.h + 1);
			break;
		}
    }
}
