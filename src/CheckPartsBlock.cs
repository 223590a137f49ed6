using UnityEngine;

public class CheckPartsBlock : CheckPartsBase
{
	private static readonly string Name = "PartsBlock";

	protected override void Start()
	{
		this.gameObject.name = CheckPartsBlock.Name;
		base.Start();
	}

	protected override GameObject CreatePrefab()
	{
		return Singleton<PartsPrefabManager>.Instance.Get(Define.Parts.Block, 0);
	}

	/// <summary>
	/// The half block's rule for a part two heights tall: h and h + 1 free (AddObject claims h + 1 as its
	/// dummy), on plain floor at h 0, or above a HalfBlock, Block, Bridge or LightBlock.
	/// </summary>
	protected override bool Check(int x, int y, int h)
	{
		bool flg = false;

		if (Singleton<GameManager>.Instance.IsSetObject(x, y, h) == false &&
			Singleton<GameManager>.Instance.IsSetObject(x, y, h + 1) == false)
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
				case Define.Parts.Block:
				case Define.Parts.Bridge:
				case Define.Parts.LightBlock:
					flg = true;
					break;
				}
			}
		}

		return flg;
	}
}
