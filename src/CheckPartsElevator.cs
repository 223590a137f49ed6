/*
 * Placement rules for the elevator piece. Unlike the other checkers, CreatePrefab loads two
 * prefabs, a base and an upper section, and returns no single one. GetPrefab then chooses per cell
 * and uses the upper section when an elevator already sits one level below, so stacked elevators
 * join up. Check accepts the usual flat supports and also another elevator, which is what allows
 * stacking.
 */
using UnityEngine;

public class CheckPartsElevator : CheckPartsBase
{
	GameObject _PrefabBase;
	GameObject _PrefabUpper;
	private static readonly string Name = "PartsElevator";

	protected override void Start()
	{
		this.gameObject.name = CheckPartsElevator.Name;
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override GameObject CreatePrefab()
	{
		this._PrefabBase = Resources.Load(Define.PATH_PREFAB_PARTS_ELEVATOR_BASE) as GameObject;
		this._PrefabUpper = Resources.Load(Define.PATH_PREFAB_PARTS_ELEVATOR_UPPER) as GameObject;
		// Returns null because the right prefab depends on the cell; GetPrefab reads the two
		// loaded prefabs later.
		return null;
	}

	protected override GameObject GetPrefab(int x, int y, int h)
	{
		Define.Parts parts = Singleton<GameManager>.Instance.GetPartsFromSetObject(x, y, h - 1);
		switch(parts)
		{
		case Define.Parts.Elevator:
			return this._PrefabUpper;
		}
		return this._PrefabBase;
	}
	
	protected override bool Check(int x, int y, int h)
	{
		bool flg = false;

		if (Singleton<GameManager>.Instance.IsSetObject(x, y, h) == false)
		{
			if (h == 0) {
				if (Singleton<GameManager>.Instance.Floor[x, y] == Define.Floor.Normal) {
					flg = true;
				}
			} else {
				Define.Parts parts = Singleton<GameManager>.Instance.GetPartsFromSetObject(x, y, h - 1);
				switch(parts)
				{
				case Define.Parts.HalfBlock:
					flg = true;
					break;
				case Define.Parts.Block:
					flg = true;
					break;
				case Define.Parts.Elevator:
					flg = true;
					break;
				case Define.Parts.Bridge:
					flg = true;
					break;
				case Define.Parts.LightBlock:
					flg = true;
					break;
				}
			}
		}

		return flg;
	}
	
	public override void ChangeMaterial(GameObject go, bool moving)
	{
		MaterialController con = go.GetComponent<MaterialController>();
		if (con != null) {
			con.ChangeMaterial(moving);
		}
	}
}
