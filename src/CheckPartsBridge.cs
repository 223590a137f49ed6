using UnityEngine;

public class CheckPartsBridge : CheckPartsBase
{
	private static readonly string Name = "PartsBridge";

	protected override void Start()
	{
		this.gameObject.name = CheckPartsBridge.Name;
		base.Start();
	}

	protected override GameObject CreatePrefab()
	{
		return Singleton<PartsPrefabManager>.Instance.Get(Define.Parts.Bridge, 0);
	}

	/// <summary>
	/// What PartsBridge.CheckDeleteObjectFooting keeps: a bridge is never footing by itself, even over a
	/// part or floor, but is held by a part beside it on the same height. So a free cell with a part on
	/// one of its four sides at h; a slope holds only the cell on the side its direction spreads to.
	/// </summary>
	protected override bool Check(int x, int y, int h)
	{
		if (Singleton<GameManager>.Instance.IsSetObject(x, y, h))
		{
			return false;
		}

		// The direction a slope beside needs, as CheckDeleteObjectFooting spreads from it:
		// Down to y + 1, Up to y - 1, Right to x - 1, Left to x + 1.
		return IsHeldBy(x, y + 1, h, Define.Direction.Up) ||
			IsHeldBy(x, y - 1, h, Define.Direction.Down) ||
			IsHeldBy(x + 1, y, h, Define.Direction.Right) ||
			IsHeldBy(x - 1, y, h, Define.Direction.Left);
	}

	/// <summary>
	/// 隣の部品が橋を支えるかどうか
	/// </summary>
	private bool IsHeldBy(int x, int y, int h, Define.Direction slopeDir)
	{
		GameManager.SetData data = Singleton<GameManager>.Instance.GetParts(x, y, h);
		if (data == null)
		{
			return false;
		}

		if (data.Parts == Define.Parts.Slope || data.Parts == Define.Parts.HalfSlope)
		{
			return data.Dir == slopeDir;
		}

		return true;
	}
}
