using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing a stage as the Player does: typed commands on the game scene.</summary>
public class PlayTests
{
	/// <summary>What the Player's show prints now.</summary>
	static string Show()
	{
		int from = TestGame.Log.ToString().Length;
		TestGame.Do("show");
		return TestGame.Log.ToString().Substring(from);
	}

	static bool Open(string window)
	{
		return TestGame.Find(window).activeInHierarchy;
	}

	[Fact]
	public void TheStageIsBuiltFromItsData()
	{
		// Left start at height 1: both wall tiles it straddles go, its markers show; goal on the floor; colour 2.
		TestGame.Start("game", 3);
		Assert.Null(GameObject.Find("stage/wall_left/wall30"));
		Assert.Null(GameObject.Find("stage/wall_left/wall31"));
		Assert.NotNull(GameObject.Find("stage/wall_left/wall32"));
		Assert.NotNull(GameObject.Find("stage/wall_left/start/up"));
		Assert.Equal(Define.Floor.Goal, GameManager.Instance.Floor[3, 1]);
		Assert.Equal("wall_grn", TestGame.Find("Floor_normal00").GetComponent<MeshRenderer>().material.name);
		Assert.Equal("WORLD 3", TestGame.Find("stage_no").GetComponent<Text>().text);

		// Right start at height 0 hides its markers; a raised goal stands on a dummy.
		TestGame.Start("game", 7);
		Assert.Null(GameObject.Find("stage/wall_right/wall30"));
		Assert.NotNull(GameObject.Find("stage/wall_right/start"));
		Assert.Null(GameObject.Find("stage/wall_right/start/up"));
		Assert.True(GameManager.Instance.GetParts(3, 2, 0).IsDummy);

		// Tunnels: dimmed, and the goal's gate shut until they are passed.
		TestGame.Start("game", 19);
		Assert.Equal(0.5f, TestGame.Find("wall_right/tunnel0/mesh/plate").GetComponent<MeshRenderer>().material.color.r);
		Assert.True(TestGame.Find("goal/gate").activeSelf);

		// Stage blocks two heights tall, a switch block with its floor tile gone.
		TestGame.Start("game", 27);
		Assert.True(GameManager.Instance.GetParts(3, 1, 1).IsStageObject);
		Assert.NotNull(GameManager.Instance.GetParts(1, 1, 0).Object.GetComponent<PartsSwitchBlock>());
		Assert.Null(GameObject.Find("stage/floor/Floor_normal11"));

		// A switch goal at height 4 over four dummies, gate open.
		TestGame.Start("game", 21);
		Assert.Equal(Define.Parts.Goal, GameManager.Instance.GetParts(2, 1, 4).Parts);
		Assert.True(GameManager.Instance.GetParts(2, 1, 3).IsDummy);
		Assert.False(TestGame.Find("goal/gate").activeSelf);

		// Insert floor: only the listed tiles.
		TestGame.Start("game", 40);
		Assert.True(GameManager.Instance.IsFloor(1, 5));
		Assert.False(GameManager.Instance.IsFloor(1, 4));
		Assert.Null(GameObject.Find("stage/floor/Floor_normal14"));
	}

	[Fact]
	public void APanelShowsPreviewsAndTheOperatePanelPutsTurnsOrTakesBackThePart()
	{
		TestGame.Start("game", 16);
		Assert.False(TestGame.Find("panel_slope").GetComponent<Button>().enabled);
		Assert.Equal("1", TestGame.Find("panel_arrow/num").GetComponent<Text>().text);

		// Every floor cell but the goal's; the same panel again deselects.
		TestGame.Do("tap panel_arrow\nwait 0.1");
		Assert.Contains("selected: Arrow, 35 previews", Show());
		TestGame.Do("tap panel_arrow\nwait 0.1");
		Assert.DoesNotContain("selected:", Show());

		TestGame.Do("tap panel_arrow\nwait 0.1\ntouch 0 3 0\ntap arrow_right");
		Assert.True(Open("parts_operate"));
		TestGame.Do("tap cancel");
		Assert.False(Open("parts_operate"));
		Assert.Contains("placed: none", Show());

		TestGame.Do("touch 0 3 0\ntap arrow_right\ntap decide");
		string shown = Show();
		Assert.Contains("Arrow 0\n", shown);
		Assert.Contains("placed: Arrow (0 3 0) Right", shown);
		Assert.True(HistoryManager.Instance.IsUndo);
	}

	[Fact]
	public void MoveTakesThePartToAnotherCellWhilePlacingAndWhenPlaced()
	{
		TestGame.Start("game", 16);
		TestGame.Do("tap panel_halfblock\nwait 0.1\ntouch 2 2 0\ntap move\ntouch 4 4 0\ntap decide");
		Assert.Contains("placed: HalfBlock (4 4 0) Down\n", Show());

		// A short tap on the placed part opens it; Move builds the previews through ReplaceCheckPartsObject.
		TestGame.Do("touch 4 4 0\ntap arrow_left\ntap move\nwait 0.1");
		Assert.Contains("selected: HalfBlock", Show());
		TestGame.Do("touch 1 1 0\ntap decide");
		string shown = Show();
		Assert.Contains("placed: HalfBlock (1 1 0) Left\n", shown);
		Assert.Contains("HalfBlock 0,", shown);
	}

	[Fact]
	public void DeleteTakesThePartWithWhatStoodOnItAndTheBridgeItHeld()
	{
		TestGame.Start("game", 48);
		TestGame.Do("tap panel_halfblock\nwait 0.1\ntouch 0 0 0\ntap decide\ntap panel_bridge\nwait 0.1\ntouch 1 0 0\ntap decide\n" +
			"tap panel_halfslope\nwait 0.1\ntouch 0 0 1\ntap decide\ntap btn_delete");
		Assert.Contains("delete mode", Show());

		// Delete again leaves the mode: a touch opens the part instead.
		TestGame.Do("tap btn_delete\ntouch 0 0 1");
		Assert.DoesNotContain("delete mode", Show());
		Assert.True(Open("parts_operate"));

		TestGame.Do("tap cancel\ntap btn_delete\ntouch 0 0 0");
		string shown = Show();
		Assert.Contains("parts left: HalfSlope 1, HalfBlock 1, Bridge 1", shown);
		Assert.Contains("placed: none", shown);

		// A collider one level under the part's mesh (as a switch's button) takes the whole part along, also one
		// whose OnDelete only takes its record (DontDestroy).
		TestGame.Do("tap btn_delete\ntap panel_halfblock\nwait 0.1\ntouch 2 2 0\ntap decide");
		GameObject part = GameManager.Instance.GetParts(2, 2, 0).Object;
		part.GetComponent<PartsBase>().DontDestroy = true;
		GameObject button = new GameObject("button");
		button.transform.SetParent(part.transform.FindChild("mesh"), false);
		button.AddComponent<BoxCollider>().center = new Vector3(0f, 0.3f, 0f);
		TestGame.Do("tap btn_delete\ntouch 2 2 0");
		Assert.False(part);
		Assert.Contains("placed: none", Show());

		// A collider on a root object is passed over in delete mode and while placing.
		GameObject ground = new GameObject("ground");
		ground.transform.position = new Vector3(4f, 0f, 4f);
		ground.AddComponent<BoxCollider>().center = new Vector3(0.5f, 0.5f, 0.5f);
		TestGame.Do("touch 4 4 0\ntap btn_delete\ntap panel_halfblock\nwait 0.1\ntouch 4 4 0");
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void UndoAndRedoStepThroughThePlacementsAndResetRebuilds()
	{
		TestGame.Start("game", 16);
		Button undo = TestGame.Find("undo").GetComponent<Button>();
		Button redo = TestGame.Find("redo").GetComponent<Button>();
		Assert.False(undo.interactable || redo.interactable);

		TestGame.Do("tap panel_arrow\nwait 0.1\ntouch 0 3 0\ntap decide\ntap panel_halfslope\nwait 0.1\ntouch 0 5 0\ntap decide");
		TestGame.Do("tap undo\ntap undo");
		Assert.Contains("placed: none", Show());
		Assert.False(undo.interactable);
		TestGame.Do("tap redo");
		Assert.Contains("placed: Arrow (0 3 0) Down\n", Show());
		Assert.True(undo.interactable && redo.interactable);
		TestGame.Do("tap redo");
		Assert.False(redo.interactable);

		// A delete is a step of its own: undo brings the part back, redo takes it away again.
		TestGame.Do("tap btn_delete\ntouch 0 5 0\ntap btn_delete\ntap undo");
		Assert.Contains("placed: Arrow (0 3 0) Down, HalfSlope (0 5 0) Down\n", Show());
		TestGame.Do("tap redo");
		Assert.Contains("placed: Arrow (0 3 0) Down\n", Show());

		TestGame.Do("tap btn_reset");
		string shown = Show();
		Assert.Contains("parts left: HalfSlope 1, HalfBlock 1, Arrow 1", shown);
		Assert.Contains("placed: none", shown);
	}

	[Fact]
	public void StartRunsTheBallIntoAFailOrTheGoal()
	{
		TestGame.Start("game", 16);
		TestGame.Do("tap panel_halfslope\nwait 0.1\ntouch 0 5 0\ntap arrow_left\ntap decide\ntap btn_start\nwait 1");
		Ball ball = GameObject.Find("ball").GetComponent<Ball>();
		GameManager.Instance.OnStart();
		Assert.Same(ball, GameObject.Find("ball").GetComponent<Ball>());
		Assert.True(TestGame.WaitFor(() => Open("failed"), 10f));
		Assert.True(ball.transform.FindChild("mesh").GetComponent<MeshRenderer>().material.color.a < 0.1f);
		GameManager.Instance.OnStart();
		Assert.Contains("MoveBallRestartEnd", Show());

		// Close keeps the parts; the turned slope and an arrow bring the ball home.
		TestGame.Do("tap failed/close\ntouch 0 5 0\ntap arrow_down\ntap decide\ntap panel_arrow\nwait 0.1\ntouch 0 3 0\ntap arrow_right\ntap decide");
		Assert.Contains("ball (0 6 1) Down waiting", Show());
		TestGame.Do("tap btn_start");
		Assert.True(TestGame.WaitFor(() => Open("clear"), 15f));
		Assert.True(SaveManager.Instance.Stage[16].IsClear);

		// Retry rebuilds the stage.
		TestGame.Do("tap clear/select/close\ntap btn_delete\ntouch 0 3 0\ntap btn_delete\ntap btn_start");
		Assert.True(TestGame.WaitFor(() => Open("failed"), 15f));
		TestGame.Do("tap retry");
		Assert.Contains("placed: none", Show());
	}

	[Fact]
	public void NextPreviousAndJumpReloadTheGameAtTheirStageWrappingAtTheEnds()
	{
		TestGame.Start("game", 75);
		TestGame.Do("tap debug_next\nwait 2");
		Assert.Equal(1, GameManager.Instance.StageNo);
		TestGame.Do("tap debug_prev\nwait 2");
		Assert.Equal(75, GameManager.Instance.StageNo);
		TestGame.Do("tap debug_prev\nwait 2");
		Assert.Equal(74, GameManager.Instance.StageNo);
		TestGame.Do("set managers StageNo 40\nbutton managers JumpButton\nwait 2");
		Assert.Equal(40, GameManager.Instance.StageNo);
		Assert.Equal("WORLD 40", TestGame.Find("stage_no").GetComponent<Text>().text);
	}
}
