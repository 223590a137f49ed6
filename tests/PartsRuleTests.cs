using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules placing, deleting and the ball's run rest on.</summary>
public class PartsRuleTests
{
	/// <summary>
	/// Stage 3 remade in memory: a left start at column x and height h, the goal at (5 0 0), floor holes at
	/// (x, y) pairs, four of each kind in stock, then "Kind x y h Dir; ..." laid by ClearAsset.Load as the hint does.
	/// </summary>
	static void Board(int x, int h, string layout, params int[] holes)
	{
		TestGame.Start("game", 3);
		StageAsset.StageData stage = GameManager.Instance.StageData.Stage[3];
		stage.Start = new StageAsset.StartData { x = x, y = h };
		stage.Goal = new StageAsset.GoalData { x = 5 };
		stage.FloorSetMode = StageAsset.FloorSetMode.Remove;
		stage.Floor = new StageAsset.FloorData[holes.Length / 2];
		for (int i = 0; i < stage.Floor.Length; i++) stage.Floor[i] = new StageAsset.FloorData { x = holes[i * 2], y = holes[i * 2 + 1] };
		stage.Parts = new List<StageAsset.PartsData>();
		for (Define.Parts kind = Define.Parts.HalfSlope; kind <= Define.Parts.Switch; kind++) stage.Parts.Add(new StageAsset.PartsData { parts = kind, num = 4 });
		ClearAsset.SetDataArray answer = new ClearAsset.SetDataArray { data = new List<ClearAsset.SetData>() };
		foreach (string part in layout.Split(';', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] a = part.Trim().Split(' ');
			answer.data.Add(new ClearAsset.SetData { parts = Enum.Parse<Define.Parts>(a[0]), x = int.Parse(a[1]), y = int.Parse(a[2]), h = int.Parse(a[3]), dir = Enum.Parse<Define.Direction>(a[4]) });
		}
		GameManager.Instance.ClearData.Clear[3] = answer;
		GameManager.NextStageNo = 3;
		Application.LoadLevel("game");
		TestGame.WaitReady();
		TestGame.LayAnswer();
	}

	static float Top, High;

	/// <summary>Starts the ball until the goal or a fail: the cells it was in as "|x y h Dir", its top speed and height.</summary>
	static string Run(float seconds = 12f)
	{
		string path = "";
		Top = High = 0f;
		GameManager.Instance.OnStart();
		TestGame.WaitFor(() =>
		{
			Ball ball = GameObject.Find(Define.GO_NAME_BALL).GetComponent<Ball>();
			string cell = "|" + ball.X + " " + ball.Y + " " + ball.H + " " + ball.Dir;
			if (!path.EndsWith(cell)) path += cell;
			Top = Math.Max(Top, ball.Speed);
			High = Math.Max(High, ball.transform.position.y);
			return GameManager.Instance.ClearObject.gameObject.activeSelf || GameManager.Instance.FailedObject.gameObject.activeSelf;
		}, seconds);
		return path;
	}

	static HashSet<(int, int, int)> Previews(string panel)
	{
		TestGame.Do("tap " + panel + "\nwait 0.1");
		HashSet<(int, int, int)> cells = new HashSet<(int, int, int)>();
		foreach (PartsBase part in GameObject.Find(Define.GO_NAME_PARTS_DUMMY).GetComponentsInChildren<PartsBase>())
		{
			cells.Add((part.SetData.x, part.SetData.y, part.SetData.h));
		}
		TestGame.Do("tap " + panel + "\nwait 0.1");
		return cells;
	}

	[Fact]
	public void PartsStandOnFloorOrAFlatTopAndElevatorsStack()
	{
		Board(0, 0, "HalfBlock 1 1 0 Down; HalfSlope 2 2 0 Down; Arrow 2 3 0 Down; Elevator 3 3 0 Down", 4, 4);
		foreach (string panel in new[] { "panel_slope", "panel_switch", "panel_elevator" })
		{
			HashSet<(int, int, int)> cells = Previews(panel);
			Assert.Contains((0, 0, 0), cells);
			Assert.Contains((1, 1, 1), cells);
			Assert.DoesNotContain((2, 2, 1), cells);
			Assert.DoesNotContain((2, 3, 1), cells);
			Assert.DoesNotContain((4, 4, 0), cells);
			Assert.DoesNotContain((5, 0, 0), cells);
			Assert.Equal(panel == "panel_elevator", cells.Contains((3, 3, 2)));
		}
		TestGame.Do("tap panel_elevator\nwait 0.1\ntouch 3 3 2\ntap decide");
		Assert.Equal(PartsElevator.SetType.Upper, GameManager.Instance.GetParts(3, 3, 2).Object.GetComponent<PartsElevator>().Type);
	}

	[Fact]
	public void TheBallFollowsEachPartsRule()
	{
		// A conveyor its way speeds the ball up; against it, stops and turns it; the start wall turns it back.
		Board(0, 1, "HalfBlock 0 5 0 Down; Dash 0 4 0 Down; HalfBlock 0 3 0 Down");
		Run();
		Assert.True(Top > 5f);
		Board(0, 1, "HalfBlock 0 5 0 Down; Dash 0 4 0 Up");
		Assert.Contains("|0 4 1 Up|0 5 1 Up|0 5 1 Down", Run());

		Board(0, 0, "Arrow 0 4 0 Right");
		Assert.Contains("|1 4 0 Right", Run());

		// A slope the ball meets from below lifts it and rolls it back; a block just turns it.
		Board(0, 0, "Slope 0 2 0 Up");
		Assert.Contains("|0 2 0 Down|0 3 0 Up", Run());
		Assert.True(High > 0.1f);
		Board(0, 0, "Block 0 2 0 Down");
		Assert.Contains("|0 3 0 Up", Run());
		Assert.Equal(0f, High);

		// A half slope met from the side drops the ball.
		Board(0, 1, "HalfSlope 0 5 0 Left");
		Assert.EndsWith("|0 5 1 Down", Run());

		// The first elevator lifts the ball two heights, the next one met from above takes it down.
		Board(0, 0, "Elevator 0 4 0 Down; Block 0 3 0 Down; Elevator 0 2 0 Down");
		Assert.Contains("|0 4 2 Down|0 3 2 Down|0 2 2 Down|0 2 0 Down", Run());

		// A bridge and the light bridges between two light blocks carry the ball over holes.
		Board(0, 1, "HalfBlock 0 5 0 Down; Bridge 0 4 0 Down; HalfBlock 0 3 0 Down", 0, 4);
		Assert.Contains("|0 3 1 Down", Run());
		Board(0, 1, "LightBlock 0 5 0 Down; LightBlock 0 2 0 Down", 0, 4, 0, 3);
		Assert.Contains("|0 2 1 Down", Run());
	}

	[Fact]
	public void DeletingTakesAlongBridgesLeftWithoutFootingAndWhatStoodOnThem()
	{
		Board(0, 0, "HalfBlock 0 0 0 Down; Bridge 1 0 0 Down; Bridge 2 0 0 Down; HalfSlope 2 0 1 Down; Bridge 3 0 0 Down; HalfBlock 4 0 0 Down; " +
			"Block 0 2 0 Down; Bridge 1 2 1 Down; Bridge 1 3 1 Down");
		// Still held from the other end.
		TestGame.Do("tap btn_delete\ntouch 0 0 0");
		Assert.Equal(Define.Parts.Bridge, GameManager.Instance.GetPartsFromSetObject(1, 0, 0));
		TestGame.Do("touch 4 0 0");
		for (int x = 1; x < 4; x++) Assert.False(GameManager.Instance.IsSetObject(x, 0, 0));
		Assert.False(GameManager.Instance.IsSetObject(2, 0, 1));

		// Up a height, a bridge is held by a part with something below it.
		TestGame.Do("touch 0 2 0");
		Assert.False(GameManager.Instance.IsSetObject(1, 3, 1));
		int num;
		GameManager.Instance.GetPartsInfo(Define.Parts.Bridge, out num);
		Assert.Equal(4, num);
	}

	[Fact]
	public void LightBlocksBridgeTheGapToTheNextPartInLineAndTakeTheBridgeAlong()
	{
		Board(0, 0, "LightBlock 0 5 0 Down; HalfBlock 0 3 0 Down; LightBlock 0 1 0 Down; LightBlock 2 2 0 Down");
		Assert.False(GameManager.Instance.IsSetObject(0, 4, 0) || GameManager.Instance.IsSetObject(0, 2, 0));

		// A block put later bridges to the next block in line; deleting either takes the bridge.
		TestGame.Do("tap panel_lightblock\nwait 0.1\ntouch 5 2 0\ntap decide");
		Assert.Equal(Define.Parts.LightBridge, GameManager.Instance.GetPartsFromSetObject(3, 2, 0));
		Assert.Equal(Define.Parts.LightBridge, GameManager.Instance.GetPartsFromSetObject(4, 2, 0));
		TestGame.Do("tap btn_delete\ntouch 2 2 0\nwait 0.1");
		Assert.False(GameManager.Instance.IsSetObject(3, 2, 0) || GameManager.Instance.IsSetObject(4, 2, 0));
	}

	[Fact]
	public void SwitchesSinkTheirBlocksAndTheGoalAndCloseRaisesThemAgain()
	{
		TestGame.Start("game", 70);
		TestGame.LayAnswer();
		Assert.True(TestGame.RunToGoal());
		Assert.Equal(Define.Parts.Block, GameManager.Instance.GetPartsFromSetObject(3, 2, -2));
		TestGame.Do("tap clear/select/close");
		Assert.Equal(0, GameManager.Instance.GetParts(3, 2, 0).h);
		Assert.Equal(0f, GameManager.Instance.GetParts(3, 2, 0).Object.transform.position.y);
		Assert.True(TestGame.RunToGoal());

		// A run that fails before the switch, then Close: the switch still sinks the goal to the floor.
		TestGame.Start("game", 21);
		GameManager.Instance.ClearData.Clear[21].data.RemoveAt(0);
		TestGame.LayAnswer();
		Assert.False(TestGame.RunToGoal());
		TestGame.Do("tap failed/close\ntap panel_switch\nwait 0.1\ntouch 2 4 0\ntap decide");
		Assert.True(TestGame.RunToGoal());
		TestGame.Do("tap clear/select/close");
		Assert.True(GameManager.Instance.GetParts(2, 1, 0).IsDummy);
		Assert.False(GameManager.Instance.GetParts(2, 1, 4).IsDummy);
	}

	[Fact]
	public void TunnelsMoveTheBallAndTheGoalOpensWhenAllArePassed()
	{
		TestGame.Start("game", 80);
		// Without the last half slope the ball passes both tunnels and falls.
		GameManager.Instance.ClearData.Clear[80].data.RemoveAt(3);
		TestGame.LayAnswer();
		MeshRenderer plate = GameObject.Find("stage/wall_left/tunnel1/mesh/plate").GetComponent<MeshRenderer>();
		GameManager.Instance.OnStart();
		Ball ball = GameObject.Find(Define.GO_NAME_BALL).GetComponent<Ball>();
		Assert.True(TestGame.WaitFor(() => ball.X == 6 && ball.Y == 2, 5f));
		Assert.Null(GameManager.Instance.GetGoal(4, 4, 0));
		Assert.Equal(0.5f, plate.material.color.r);
		Assert.True(TestGame.WaitFor(() => ball.X == 6 && ball.Y == 4, 5f));
		Assert.NotNull(GameManager.Instance.GetGoal(4, 4, 0));
		Assert.Equal(1f, plate.material.color.r);

		// Retry shuts the goal and dims the tunnels again.
		Assert.False(TestGame.RunToGoal());
		TestGame.Do("tap retry");
		Assert.Null(GameManager.Instance.GetGoal(4, 4, 0));
		Assert.Equal(0.5f, plate.material.color.r);
	}

	[Fact]
	public void HistoryKeepsChangedBoardsOnlyRebuildsStackedElevatorsAndDropsRedoOnANewPut()
	{
		TestGame.Start("game", 24);
		TestGame.Do("tap panel_elevator\nwait 0.1\ntouch 2 4 0\ntap decide\ntap panel_elevator\nwait 0.1\ntouch 2 4 2\ntap decide\ntap undo\ntap undo\ntap redo\ntap redo");
		Assert.Equal(PartsElevator.SetType.Upper, GameManager.Instance.GetParts(2, 4, 2).Object.GetComponent<PartsElevator>().Type);
		int num;
		GameManager.Instance.GetPartsInfo(Define.Parts.Elevator, out num);
		Assert.Equal(0, num);

		// Opening a part and cancelling leaves the history as it was; a new put drops the step to redo.
		TestGame.Do("tap undo\ntouch 2 4 0\ntap cancel");
		Assert.True(HistoryManager.Instance.IsRedo);
		TestGame.Do("tap panel_elevator\nwait 0.1\ntouch 0 0 0\ntap decide");
		Assert.False(HistoryManager.Instance.IsRedo);
		TestGame.Do("tap undo");
		Assert.True(GameManager.Instance.IsSetObject(2, 4, 0));
		Assert.False(GameManager.Instance.IsSetObject(0, 0, 0));
	}

	[Fact]
	public void TheAnswerIsSavedWithoutStageObjectsAndLoadedOnAFreshBoard()
	{
		TestGame.Start("game", 13);
		ClearAsset answers = GameManager.Instance.ClearData;
		TestGame.Do("tap panel_bridge\nwait 0.1\ntouch 2 4 1\ntap decide");
		answers.Save();
		ClearAsset.SetData saved = Assert.Single(answers.Clear[13].data);
		Assert.Equal((Define.Parts.Bridge, 2, 4, 1), (saved.parts, saved.x, saved.y, saved.h));

		TestGame.Do("tap btn_reset");
		answers.Load();
		Assert.Equal(Define.Parts.Bridge, GameManager.Instance.GetPartsFromSetObject(2, 4, 1));
		Assert.True(GameManager.Instance.GetParts(2, 5, 1).IsStageObject);

		// No answer for the stage: the board stays.
		answers.Clear[13] = null;
		answers.Load();
		Assert.Equal(Define.Parts.Bridge, GameManager.Instance.GetPartsFromSetObject(2, 4, 1));
	}
}
