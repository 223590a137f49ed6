using UnityEngine;

/// <summary>
/// 部品プレファブ管理
/// Gives the prefab of each part kind from Resources. Goal, None and Max have no placeable prefab and give null.
/// </summary>
public class PartsPrefabManager : Singleton<PartsPrefabManager>
{
	/// <summary>
	/// プレファブ取得
	/// </summary>
	/// <param name="parts">部品の種類</param>
	/// <param name="index">Elevator only: 1 is the upper half stacked on another elevator, 0 the base.</param>
	public GameObject Get(Define.Parts parts, int index)
	{
		string path = GetPath(parts, index);
		if (path == null)
		{
			return null;
		}
		return Resources.Load(path) as GameObject;
	}

	private static string GetPath(Define.Parts parts, int index)
	{
		switch (parts)
		{
			case Define.Parts.HalfSlope:	return Define.PATH_PREFAB_PARTS_HALF_SLOPE;
			case Define.Parts.HalfBlock:	return Define.PATH_PREFAB_PARTS_HALF_BLOCK;
			case Define.Parts.Slope:		return Define.PATH_PREFAB_PARTS_SLOPE;
			case Define.Parts.Block:		return Define.PATH_PREFAB_PARTS_BLOCK;
			case Define.Parts.Arrow:		return Define.PATH_PREFAB_PARTS_ARROW;
			case Define.Parts.Elevator:
				return index == 1 ? Define.PATH_PREFAB_PARTS_ELEVATOR_UPPER : Define.PATH_PREFAB_PARTS_ELEVATOR_BASE;
			// Dash is the conveyor (PartsConveyor sets Parts.Dash, CheckPartsConveyor asks for Dash).
			case Define.Parts.Dash:			return Define.PATH_PREFAB_PARTS_CONVEYOR;
			case Define.Parts.Bridge:		return Define.PATH_PREFAB_PARTS_BRIDGE;
			case Define.Parts.LightBlock:	return Define.PATH_PREFAB_PARTS_LIGHT_BLOCK;
			case Define.Parts.Switch:		return Define.PATH_PREFAB_PARTS_SWITCH;
			case Define.Parts.LightBridge:	return Define.PATH_PREFAB_PARTS_LIGHT_BRIDGE;
		}
		return null;
	}
}
