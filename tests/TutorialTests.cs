/*
 * Drives the game's tutorial, camera, gimmick panel and flick input through TestGame: each test
 * boots a world, then steps frames until the tutorial manager reaches an expected command before
 * it sends the next input. Await, Read, Put and NextWorld follow the scripted order of Tutorial1
 * and Tutorial2. An input sent before its step is not acted on, or is taken by a different step.
 * Show clears the shared log before printing, so assertions see only the current state. WithScript
 * swaps the static stage-1 script for one test and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Cmd = TutorialCommand.Cmd;

public class TutorialTests
{
	/// <summary>
	/// The getter reads Instance on each use, so it follows the manager of whichever world the
	/// current test started.
	/// </summary>
	static TutorialManager Tutorial { get { return TutorialManager.Instance; } }

	/// <summary>What the Player's show prints now.</summary>
	static string Show()
	{
		// Clearing first keeps earlier output, such as boot lines or a previous show, from
		// satisfying a Contains check.
		TestGame.Log.GetStringBuilder().Clear();
		TestGame.Do("show");
		return TestGame.Log.ToString();
	}

	/// <summary>The red marks the tutorial shows, as show prints them (they follow the step within a frame or two).</summary>
	static void Marked(string marks)
	{
		// The wait's result is ignored; the Assert after it reports the final output if the marks
		// never appear within 0.2 s (12 frames). The trailing newline anchors the match to the
		// line end, so one mark cannot match a longer list.
		TestGame.WaitFor(() => Show().Contains("marks: " + marks + "\n"), 0.2f);
		Assert.Contains("marks: " + marks + "\n", Show());
	}

	static bool Shown(string path)
	{
		// activeInHierarchy is false when the object or any parent is inactive.
		return TestGame.Find(path).activeInHierarchy;
	}

	static void Await(Cmd cmd)
	{
		// The message names the step actually reached, which shows where a changed script went off
		// course.
		Assert.True(TestGame.WaitFor(() => Tutorial.CurrentCmd == cmd, 10f), "no step " + cmd + ", at " + Tutorial.CurrentCmd);
	}

	/// <summary>Reads n texts: each typed out, then a tap on the text panel goes on.</summary>
	static void Read(int n)
	{
		for (int i = 0; i < n; i++)
		{
			// This relies on Cmd's numeric order, counting any command up to TextTap as a text
			// step. IsFinishMessage waits for the text to be fully typed, because a tap on text
			// still typing only completes it.
			Assert.True(TestGame.WaitFor(() => Tutorial.CurrentCmd <= Cmd.TextTap && Tutorial.TextPanel.IsFinishMessage, 10f));
			TestGame.Do("tap tutorial_text");
		}
	}

	static void Put(string panel, int x, int y, int h)
	{
		// Each input waits for its own step; the stage-2 test shows that a tap on the wrong panel
		// leaves the step at TapPanel.
		Await(Cmd.TapPanel);
		TestGame.Do("tap " + panel);
		Await(Cmd.PutParts);
		// touch takes x, y and height, printed later as "(x y h)".
		TestGame.Do("touch " + x + " " + y + " " + h);
		Await(Cmd.DecideParts);
		TestGame.Do("tap decide");
	}

	static void NextWorld(int stage)
	{
		Await(Cmd.TapButton);
		// The stage number must change before WaitReady is useful, or it would wait on the old
		// stage's fade.
		TestGame.Do("tap clear/select/next");
		Assert.True(TestGame.WaitFor(() => GameManager.Instance.StageNo == stage, 5f));
		TestGame.WaitReady();
	}

	/// <summary>Runs the game's tutorial on stage 1 with another script in place of Tutorial1.</summary>
	static void WithScript(Action run, params TutorialCommand.Data[] script)
	{
		// Tutorial1 is static and shared. The finally restores it even when run fails an
		// assertion, so later tests see the real script; tests run one at a time, so the swap is
		// never seen by a concurrent test.
		List<TutorialCommand.Data> saved = TutorialCommand.Tutorial1;
		TutorialCommand.Tutorial1 = new List<TutorialCommand.Data>(script);
		try
		{
			TestGame.Start("game", 1);
			run();
		}
		finally
		{
			TutorialCommand.Tutorial1 = saved;
		}
	}

	[Fact]
	public void Stage1TutorialFailsOnceThenPlacesTheSlopeAndOpensTheNextWorld()
	{
		TestGame.Start("game", 1);
		// Before stage 1 has been cleared once, its return button cannot be used.
		Assert.False(TestGame.Find("btn_return").GetComponent<Button>().interactable);
		Read(5);
		Await(Cmd.TapButton);
		Marked("red_start");
		// At the TapButton step the panel tap selects nothing; only the marked start button
		// counts.
		TestGame.Do("tap panel_halfslope");
		Assert.False(GameManager.Instance.IsSelectingParts(Define.Parts.HalfSlope));

		// The first run has no part: the ball breaks, no failed window, and it is put back.
		TestGame.Do("tap btn_start");
		// The scripted first run has no part, so the ball breaks and WaitFailed takes over instead
		// of the failed window.
		Await(Cmd.WaitFailed);
		Assert.True(TestGame.WaitFor(() => Tutorial.IsEndAction, 10f));
		Read(1);
		Assert.False(Shown("failed"));
		// The ball is back at its start (6 2 1), facing Left and waiting.
		Assert.Contains("ball (6 2 1) Left waiting", Show());

		Read(5);
		Await(Cmd.TapPanel);
		Marked("red_parts");
		TestGame.Do("tap panel_halfslope");
		Read(2);
		Await(Cmd.PutParts);
		TestGame.Do("touch 5 2 0");
		// Placing the part opens its operate panel, which the arrow steps use.
		Assert.True(Shown("parts_operate"));
		Read(4);
		Await(Cmd.TapArrow);
		Marked("red_arrow");
		// The TapArrow step waits for one scripted direction, so up and decide leave it in place.
		TestGame.Do("tap arrow_up\ntap decide");
		Assert.Equal(Cmd.TapArrow, Tutorial.CurrentCmd);
		// The 1.2 s wait gives the panel time to close before the placed part is read.
		TestGame.Do("tap arrow_left\nwait 1.2");
		Assert.False(Shown("parts_operate"));
		Assert.Contains("placed: HalfSlope (5 2 0) Left", Show());

		Read(2);
		Await(Cmd.TapButton);
		TestGame.Do("tap btn_start");
		Assert.True(TestGame.WaitFor(() => Shown("clear"), 20f));
		Read(2);
		Marked("red_close");
		Read(1);
		Marked("red_next");
		// Close stays locked, so next is the only way on.
		Assert.False(TestGame.Find("clear/select/close").GetComponent<Button>().interactable);
		NextWorld(2);
		Assert.Contains("tutorial TextTap T2_0", Show());
		Assert.Empty(EngineHost.Errors);

		// Stage 1 finished once: its return button works from now on; stage 2's does not yet.
		Assert.True(SaveManager.Instance.Config.IsTutorial1);
		// The new stage 2 has not had its tutorial finished, so its return button is off.
		Assert.False(TestGame.Find("btn_return").GetComponent<Button>().interactable);
		// keepSave reloads stage 1 with the saved IsTutorial1 flag, which now enables its return
		// button.
		TestGame.Start("game", 1, keepSave: true);
		Assert.True(TestGame.Find("btn_return").GetComponent<Button>().interactable);
	}

	[Fact]
	public void Stage2TutorialStacksPartsUndoesRedoesAndClears()
	{
		TestGame.Start("game", 2);
		Read(3);
		Await(Cmd.TapPanel);
		TestGame.Do("tap panel_halfslope");
		// TapPanel's parameter is a panel index (0 or 1), and here it asks for panel_halfblock
		// first.
		Assert.Equal(Cmd.TapPanel, Tutorial.CurrentCmd);
		Put("panel_halfblock", 1, 5, 0);
		Read(2);
		Put("panel_halfslope", 1, 5, 1);
		Read(1);
		Put("panel_halfslope", 1, 4, 0);
		// Parts print in the order they were placed, each with position and facing.
		Assert.Contains("placed: HalfBlock (1 5 0) Down, HalfSlope (1 5 1) Down, HalfSlope (1 4 0) Down", Show());

		Read(4);
		Await(Cmd.TapButton);
		Marked("undo/red");
		// At the undo step redo does nothing, and undo removes the last part placed, (1 4 0).
		TestGame.Do("tap redo\ntap undo");
		// Removing "\r" lets the "\n" anchor match CRLF output, and proves nothing follows the
		// second part.
		Assert.Contains("placed: HalfBlock (1 5 0) Down, HalfSlope (1 5 1) Down\n", Show().Replace("\r", ""));
		Read(4);
		Await(Cmd.TapButton);
		Marked("redo/red");
		TestGame.Do("tap redo");
		Assert.Contains("HalfSlope (1 4 0) Down", Show());

		Read(3);
		Await(Cmd.TapButton);
		TestGame.Do("tap btn_start");
		Assert.True(TestGame.WaitFor(() => Shown("clear"), 20f));
		Read(4);
		NextWorld(3);
		// Stage 3 runs no tutorial, and stage 2's flag is saved.
		Assert.False(Tutorial.IsTutorial);
		Assert.True(SaveManager.Instance.Config.IsTutorial2);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TextTypesOutWholeTagsAndAFirstTapOnlyCompletesIt()
	{
		TestGame.Start("game", 1);
		Read(1);
		Text text = TestGame.Find("tutorial_text/text").GetComponent<Text>();
		// A length over 3 means typing has begun.
		Assert.True(TestGame.WaitFor(() => text.text.Length > 3, 1f));
		// The first frame past three characters already holds the whole colour tag, so markup is
		// added as one unit and is never shown half-typed.
		Assert.Equal("本游戏<color=#ff0000>基于</color>", text.text);
		TestGame.Do("tap tutorial_text");
		// The first tap only completes the text; the parameter stays T1_1 until the second tap.
		Assert.Equal(TutorialMessage.Text[1], text.text);
		Assert.Equal(TutorialMessage.Def.T1_1, Tutorial.CurrentParam);
		TestGame.Do("tap tutorial_text");
		Assert.Equal(TutorialMessage.Def.T1_2, Tutorial.CurrentParam);
	}

	[Fact]
	public void ScriptStepsCarryTheTypesTheirReadersCast()
	{
		// Text has one entry per Def below Max, so a Def can index it.
		Assert.Equal(TutorialMessage.Text.Length, (int)TutorialMessage.Def.Max);
		foreach (List<TutorialCommand.Data> script in new[] { TutorialCommand.Tutorial1, TutorialCommand.Tutorial2 })
		{
			foreach (TutorialCommand.Data d in script)
			{
				// Each case checks the type the command's reader expects in Param, so a script
				// entry with a wrong type fails here.
				switch (d.Command)
				{
					case Cmd.Text: Assert.IsType<TutorialMessage.Def>(d.Param); break;
					case Cmd.TextTap: Assert.True(d.Param == null || d.Param is TutorialMessage.Def); break;
					case Cmd.Wait: case Cmd.WaitFailed: Assert.IsType<float>(d.Param); break;
					case Cmd.ButtonOn: case Cmd.TapButton: Assert.IsType<TutorialCommand.Button>(d.Param); break;
					case Cmd.TapPanel: Assert.InRange(Assert.IsType<int>(d.Param), 0, 1); break;
					case Cmd.FontSize: Assert.IsType<int>(d.Param); break;
					// OnViewFloor takes either a single int or three ints.
					case Cmd.OnViewFloor: Assert.True(d.Param is int || (d.Param as int[]).Length == 3); break;
					case Cmd.TapNaviOn: Assert.Equal(2, Assert.IsType<float[]>(d.Param).Length); break;
					case Cmd.PutParts: Assert.Equal(3, Assert.IsType<int[]>(d.Param).Length); break;
					case Cmd.TapArrow: Assert.IsType<Define.Direction>(d.Param); break;
				}
			}
		}
	}

	[Fact]
	public void OnlyTheStepsButtonIsActiveOnlyTheDemoStepTurnsTheCameraAndTheScriptEndsQuietly()
	{
		TestGame.Start("game", 3);
		// With no tutorial on stage 3, Hint and Back are active.
		Assert.True(Tutorial.IsActiveButton(TutorialCommand.Button.Hint) && Tutorial.IsActiveButton(TutorialCommand.Button.Back));
		WithScript(() =>
		{
			Transform pivot = TestGame.Find("camera").transform;
			Quaternion start = pivot.rotation;
			// During the script the stick is hidden, and dragging does not turn the camera.
			Assert.Contains("stick hidden", Show());
			TestGame.Do("drag drag_area 100 50");
			Assert.Equal(start, pivot.rotation);
			Assert.False(Tutorial.IsActiveButton(TutorialCommand.Button.Start));

			// Panel index 0 is the half slope here, and tapping it moves the script on to
			// DemoCamera.
			TestGame.Do("tap panel_halfslope");
			Await(Cmd.DemoCamera);
			TestGame.Do("wait 1");
			Assert.NotEqual(start, pivot.rotation);
			Await(Cmd.ButtonOn);
			// The camera is back at its start once the demo step ends.
			Assert.Equal(start, pivot.rotation);
			TestGame.Do("wait 1");
			// The last step stays current and logs no error once the script has nothing more to
			// run.
			Assert.Equal(Cmd.ButtonOn, Tutorial.CurrentCmd);
			Assert.True(Tutorial.IsActiveButton(TutorialCommand.Button.Hint));
			Assert.False(Tutorial.IsActiveButton(TutorialCommand.Button.Start));
			Assert.Empty(EngineHost.Errors);
		},
		new TutorialCommand.Data { Command = Cmd.TapPanel, Param = 0 },
		new TutorialCommand.Data { Command = Cmd.DemoCamera },
		new TutorialCommand.Data { Command = Cmd.ButtonOn, Param = TutorialCommand.Button.Hint });
	}

	[Fact]
	public void GimmickPanelStaysShutOffTheTableAndLoopsItsTypesFramesWhenOpened()
	{
		TestGame.Start("game", 3);
		// Stage 3 is not in the gimmick table and no gimmick flag is saved, so the panel stays
		// shut and parts can still be picked.
		Assert.DoesNotContain(3, Define.GIMMICK_TUTORIAL_STAGE_NO);
		Assert.DoesNotContain("open camera/Main Camera/hud/gimmick", Show());
		Assert.DoesNotContain(true, SaveManager.Instance.Config.IsGimmickTutorial);
		TestGame.Do("tap panel_halfslope");
		Assert.True(GameManager.Instance.IsSelectingParts(Define.Parts.HalfSlope));

		TutorialGimmick gimmick = GameManager.Instance.GimmickTutorial;
		gimmick.OnOpen(2);
		EngineHost.Step();
		Assert.Contains("open camera/Main Camera/hud/gimmick", Show());
		Assert.Equal(Define.GIMMICK_TUTORIAL_DESC[2], gimmick.Description.text);
		List<Texture> frames = new List<Texture> { gimmick.Image.texture };
		TestGame.WaitFor(() =>
		{
			// Each change of texture is recorded. With three frames the wait stops at four
			// records: one full loop and the return to the first frame.
			if (gimmick.Image.texture != frames[frames.Count - 1]) frames.Add(gimmick.Image.texture);
			return frames.Count > Define.TEXTURE_TUTORIAL_ELEVATOR.Length;
		}, 5f);
		List<Texture> expected = new List<Texture>();
		foreach (string path in Define.TEXTURE_TUTORIAL_ELEVATOR) expected.Add(Resources.Load<Texture>(path));
		expected.Add(expected[0]);
		Assert.Equal(expected, frames);
		Assert.Empty(EngineHost.Errors);
		TestGame.Do("tap gimmick/close");
		Assert.False(Shown("gimmick"));
	}

	[Fact]
	public void DraggingTheStickTurnsTheViewAndADoubleTapResetsIt()
	{
		TestGame.Start("game", 3);
		Assert.Contains("camera pitch 0 yaw 45  stick natural", Show());
		// A 100 px sideways drag adds 17.5 degrees of yaw: 45 becomes 62.5, and the stick turns to
		// 90.
		TestGame.Do("drag drag_area 100 0");
		Assert.Contains("camera pitch 0 yaw 62.5  stick natural", Show());
		Assert.Equal(90f, TestGame.Find("stick/stick").transform.localEulerAngles.z, 3);
		GUIEvent area = TestGame.Find("drag_area").GetComponent<GUIEvent>();
		area.OnBeginDrag(null);
		Assert.Contains("stick arrow", Show());
		Assert.True(GameManager.Instance.IsMoveCamera);
		area.OnEndDrag(null);
		Assert.False(GameManager.Instance.IsMoveCamera);
		// After 0.5 s a single tap does not reset the view; the next tap comes soon enough to
		// count as a double tap.
		TestGame.Do("wait 0.5\ntap drag_area");
		Assert.Contains("yaw 62.5", Show());
		TestGame.Do("tap drag_area");
		Assert.Contains("camera pitch 0 yaw 45  stick natural", Show());
	}

	[Fact]
	public void CameraStaysWithinItsLimits()
	{
		TestGame.Start("game", 3);
		// From below the horizon (pitch 345) a long drag down wraps past 360 and stops at the top limit.
		TestGame.Do("drag drag_area 0 100");
		Assert.Contains("camera pitch 345 yaw 45", Show());
		TestGame.Do("drag drag_area 0 -500");
		Assert.Contains("camera pitch 30 yaw 45", Show());
		// Turned from where the last drag started.
		CameraControll camera = TestGame.Find("camera").GetComponent<CameraControll>();
		// A huge speed shows the clamp: yaw stays within 35 of 45, and pitch stays within 30 of
		// level (30 to 330).
		camera.UpdateRotation(new Vector2(-1f, 0f), 1000f);
		Assert.Equal(80f, camera.transform.eulerAngles.y, 3);
		camera.UpdateRotation(new Vector2(1f, 0f), 1000f);
		Assert.Equal(10f, camera.transform.eulerAngles.y, 3);
		camera.UpdateRotation(new Vector2(0f, 1f), 1000f);
		Assert.Equal(30f, camera.transform.eulerAngles.x, 3);
		camera.UpdateRotation(new Vector2(0f, -1f), 1000f);
		Assert.Equal(330f, camera.transform.eulerAngles.x, 3);
	}

	/// <summary>
	/// Flick reaches these methods through a rule's CallbackName, so their names must match those
	/// strings.
	/// </summary>
	class FlickReceiver : MonoBehaviour
	{
		public List<string> Calls = new List<string>();
		void OnRight() { Calls.Add("right"); }
		void OnUp() { Calls.Add("up"); }
		void OnNear() { Calls.Add("near"); }
	}

	/// <summary>
	/// Three mouse states: pressed at the start point for frames frames, released at the end point,
	/// then idle, so the next swipe starts fresh.
	/// </summary>
	static void Swipe(float x0, float y0, float x1, float y1, int frames = 1)
	{
		EngineHost.SetMouse(new Vector3(x0, y0, 0f), true, true, false);
		EngineHost.Step(frames);
		EngineHost.SetMouse(new Vector3(x1, y1, 0f), false, false, true);
		EngineHost.Step();
		EngineHost.SetMouse(new Vector3(x1, y1, 0f), false, false, false);
		EngineHost.Step();
	}

	[Fact]
	public void FlicksCallTheFirstRuleOfTheirAngleInsideTheTouchArea()
	{
		// No scene of the game holds a Flick and no handler in the game's code is named by one: built here.
		TestGame.Start("title");
		GameObject go = new GameObject("flick", typeof(RectTransform));
		go.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, 1000f);
		FlickReceiver receiver = go.AddComponent<FlickReceiver>();
		Flick flick = go.AddComponent<Flick>();
		// The rules are checked in order. Near (100±45) overlaps Right (90±45), and the first
		// match wins, so OnNear is never called.
		flick.rules = new[]
		{
			new Flick.FlickCallBackRule { Deg = 90, DegRange = 45, CallbackName = "OnRight" },
			new Flick.FlickCallBackRule { Deg = 0, DegRange = 30, CallbackName = "OnUp" },
			new Flick.FlickCallBackRule { Deg = 100, DegRange = 45, CallbackName = "OnNear" },
		};
		// Moving right gives 90 degrees, which calls OnRight.
		Swipe(500f, 500f, 600f, 500f);
		// Moving up gives 0 degrees, which calls OnUp; the downward swipe that follows matches no
		// rule.
		Swipe(500f, 400f, 500f, 500f);
		Swipe(500f, 500f, 500f, 400f);
		// A 20 px move makes no call.
		Swipe(500f, 500f, 520f, 500f);
		// Held longer than FlickTime: a slow drag, no flick.
		Swipe(500f, 500f, 600f, 500f, 40);
		// This swipe starts at y 1500, outside the 1080×1000 area, so it is ignored.
		Swipe(500f, 1500f, 600f, 1500f);
		Assert.Equal(new[] { "right", "up" }, receiver.Calls);
	}
}
