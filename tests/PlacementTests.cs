using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlacementTests
{
	/// <summary>Stage 3 (a flat floor) with the given parts in stock, loaded again as the game reloads a stage.</summary>
	static void StageWith(params Define.Parts[] kinds)
	{
		TestGame.Start("game", 3);
		StageAsset.StageData stage = GameManager.Instance.StageData.Stage[3];
		stage.Parts = new List<StageAsset.PartsData>();
		foreach (Define.Parts kind in kinds) stage.Parts.Add(new StageAsset.PartsData { parts = kind, num = 2 });
		GameManager.NextStageNo = 3;
		Application.LoadLevel("game");
		TestGame.WaitReady();
	}

	/// <summary>The cells the selected kind's previews stand on.</summary>
	static HashSet<(int, int, int)> Previews()
	{
		HashSet<(int, int, int)> cells = new HashSet<(int, int, int)>();
		foreach (Transform checker in GameObject.Find(Define.GO_NAME_PARTS_DUMMY).transform)
		{
			foreach (Transform part in checker)
			{
				GameManager.SetData d = part.GetComponent<PartsBase>().SetData;
				cells.Add((d.x, d.y, d.h));
			}
		}
		return cells;
	}

	static void Put(string panel, int x, int y, int h)
	{
		TestGame.Do("tap " + panel + "\nwait 0.1\ntouch " + x + " " + y + " " + h + "\ntap decide");
	}

	[Fact]
	public void BlocksStandOnFloorOrOnBlocksAndBridgesNeedAPartBeside()
	{
		StageWith(Define.Parts.HalfBlock, Define.Parts.Block, Define.Parts.Bridge, Define.Parts.HalfSlope);
		TestGame.Do("tap panel_block\nwait 0.1");
		HashSet<(int, int, int)> cells = Previews();
		// Every floor cell but the goal's, at height 0 only.
		Assert.Equal(35, cells.Count);
		Assert.DoesNotContain((3, 1, 0), cells);
		TestGame.Do("tap panel_block\nwait 0.1");

		Put("panel_halfblock", 0, 0, 0);
		Assert.Equal(Define.Parts.HalfBlock, GameManager.Instance.GetPartsFromSetObject(0, 0, 0));
		TestGame.Do("tap panel_block\nwait 0.1");
		cells = Previews();
		Assert.Contains((0, 0, 1), cells);
		Assert.DoesNotContain((0, 0, 0), cells);
		TestGame.Do("tap panel_block\nwait 0.1");

		// A half slope holds no block above it.
		Put("panel_halfslope", 5, 5, 0);
		TestGame.Do("tap panel_block\nwait 0.1");
		Assert.DoesNotContain((5, 5, 1), Previews());
		TestGame.Do("tap panel_block\nwait 0.1");

		// A bridge hangs beside a part at its height; the half slope faces Down, so it holds only the cell at y + 1.
		TestGame.Do("tap panel_bridge\nwait 0.1");
		cells = Previews();
		Assert.Contains((1, 0, 0), cells);
		Assert.Contains((0, 1, 0), cells);
		Assert.DoesNotContain((2, 0, 0), cells);
		Assert.DoesNotContain((4, 5, 0), cells);
		Assert.DoesNotContain((5, 4, 0), cells);
	}
}
