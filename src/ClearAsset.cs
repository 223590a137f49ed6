/*
 * A ScriptableObject that records, for each stage, a set of placed parts and can rebuild them.
 * Save walks every grid cell through GameManager and stores position, height, part and direction
 * for the listed part kinds. Load resets the board and instantiates each stored entry back into
 * GameManager. Both methods index Clear by GameManager's current StageNo, so that list must
 * already hold an entry for the stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClearAsset : ScriptableObject
{
	[Serializable]
	public class SetDataArray
	{
		public List<SetData> data;
	}
	
	[Serializable]
	public class SetData
	{
		public int x;
		public int y;
		public int h;
		public Define.Parts parts;
		public Define.Direction dir;
	}
	
	/// <summary>
	/// One entry per stage number; a null entry makes Load do nothing.
	/// </summary>
	public List<SetDataArray> Clear;

	void Start()
	{
	}
	
	void Update()
	{
	}

	public void Save()
	{
		SetDataArray stageArray = new SetDataArray();
		stageArray.data = new List<SetData>();

		for (int x = 0; x < Define.FLOOR_X; x++) {
			for (int y = 0; y < Define.FLOOR_Y; y++) {
				for (int h = 0; h < Define.STAGE_H; h++) {
					if (Singleton<GameManager>.Instance.IsSetObject(x, y, h) == false) { continue; }
					GameManager.SetData data = Singleton<GameManager>.Instance.GetParts(x, y, h);
					// Stage-defined objects and dummy placeholders are skipped, so only real
					// placed parts are stored.
					if (data.IsStageObject) { continue; }
					if (data.IsDummy) { continue; }
					switch(data.Parts)
					{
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
						SetData add = new SetData();
						add.x = x;
						add.y = y;
						add.h = h;
						add.dir = data.Dir;
						add.parts = data.Parts;
						stageArray.data.Add(add);
						break;
					}
				}
			}
		}

		this.Clear[Singleton<GameManager>.Instance.StageNo] = stageArray;
	}

	public void Load()
	{
		SetDataArray stageArray = this.Clear[Singleton<GameManager>.Instance.StageNo];
		if (stageArray == null) { return; }
		Singleton<GameManager>.Instance.Reset();
		foreach (SetData data in stageArray.data) {
			int index = 0;
			if (data.parts == Define.Parts.Elevator) {
				// Save stores each column from low h to high, so a lower elevator is already
				// registered when an upper one loads, and index 1 then selects the upper-section
				// prefab.
				index = (Singleton<GameManager>.Instance.GetPartsFromSetObject(data.x, data.y, data.h - 1) == Define.Parts.Elevator) ? 1 : 0;
			}
			GameObject prefab = Singleton<PartsPrefabManager>.Instance.Get(data.parts, index);
			if (prefab != null) {
				// Height is in half units, with grid y mapped to world z: h = 3 puts the part at
				// world y 1.5.
				GameObject go = Instantiate(prefab, new Vector3(data.x, data.h * 0.5f, data.y), Quaternion.identity) as GameObject;
				if (go != null)
				{
					PartsBase parts = go.GetComponent<PartsBase>();
					if (parts != null) {
						parts.Set(data.x, data.y, data.h);
						parts.SetData.Parts = data.parts;
						parts.SetData.Dir = data.dir;
						parts.Put();
						Singleton<GameManager>.Instance.AddObjectForce(parts);
						parts.SetDirection(data.dir);
						Transform trans = parts.gameObject.transform.FindChild("mesh");
						if (trans != null) {
							trans.gameObject.layer = (int)Define.Layer.Put;
						}
					}
					// Loaded parts are parented under the object named by GO_NAME_PARTS_FIXED.
					GameObject partsFixed = GameObject.Find(Define.GO_NAME_PARTS_FIXED);
					go.transform.parent = partsFixed.transform;
				}
			}
		}
	}
}
