/*
 * Placement rules for the switch piece, using the Switch prefab. Check applies the same empty-cell
 * and flat-support test as the block pieces. The material swap also looks one level into the
 * hierarchy.
 */
using UnityEngine;

public class CheckPartsSwitch : CheckPartsBase
{
	private static readonly string Name = "PartsSwitch";

	protected override void Start()
	{
		this.gameObject.name = CheckPartsSwitch.Name;
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override GameObject CreatePrefab()
	{
		return Singleton<PartsPrefabManager>.Instance.Get(Define.Parts.Switch, 0);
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
		// Falls back to the MaterialController on the first child when the root object has none.
		if (con == null) {
			con = go.transform.GetChild(0).GetComponent<MaterialController>();
		}
		if (con != null) {
			con.ChangeMaterial(moving);
		}
	}
}
