/*
 * Drives the game's title, stage select and game scenes through TestGame, which restarts the game,
 * runs scripted taps, drags, waits and inspector buttons, and finds objects by slash-separated
 * paths. The checks read visible objects, UI text and interactable flags, the SaveManager flags,
 * the bytes of the save file, calls recorded by the AndroidJavaObject stub and the log text. The
 * small helpers turn a stage number into the path of its panel slot, count entries in the log, and
 * prepare a save before a scene opens. Tests that keep state across a restart pass keepSave, so
 * the save written by the earlier run is the one reloaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>A save edited from a fresh start, then scene opened on it (for "game" at stage).</summary>
	static void WithSave(Action<SaveManager> edit, string scene, int stage = -1)
	{
		// A fresh start gives the edit a known save to work from, and Save writes the edit to disk
		// so the second start, which passes true, can open the scene on it.
		TestGame.Start();
		edit(SaveManager.Instance);
		SaveManager.Instance.Save();
		TestGame.Start(scene, stage, true);
	}

	static bool Shown(string path)
	{
		return TestGame.Find(path).activeInHierarchy;
	}

	static string Text(string path)
	{
		return TestGame.Find(path).GetComponent<Text>().text;
	}

	static int Count(string logged)
	{
		// Regex.Escape makes the tab and any other special characters in the entry match
		// literally; the result counts non-overlapping occurrences in the whole log so far.
		return Regex.Matches(TestGame.Log.ToString(), Regex.Escape(logged)).Count;
	}

	/// <summary>A stage's panel slot on the select screen: 20 stages a page, five a panel.</summary>
	static string Panel(int stage)
	{
		int i = stage - 1;
		// For stage 23, i = 22 gives page 1, panel 22 % 20 / 5 = 0 and child 2; stage 75 gives
		// page 3, panel 2, child 4.
		return string.Format("page{0}/panel_stage(Clone)[{1}]/panel_stage_child{2}", i / 20, i % 20 / 5, i % 5);
	}

	static string Bonus(int stage)
	{
		// Bonus panels are numbered from page 0, two a page, so the eighth bonus stage (i = 7) is
		// slot 1 on page 3.
		int i = stage - Define.START_BONUS_STAGE;
		return string.Format("page{0}/panel_stage_bonus(Clone)[{1}]", i / 2, i % 2);
	}

	static void LoadedAt(string scene)
	{
		// The scene load is awaited for at most 5 seconds of game time before the test goes on to
		// wait for the scene to be ready.
		Assert.True(TestGame.WaitFor(() => EngineHost.LoadedScene == scene, 5f));
		TestGame.WaitReady();
	}

	// ------------------------------------------------------------------------------------------------
	// jobs, from the Player's commands
	// ------------------------------------------------------------------------------------------------
	[Fact]
	public void TitleTogglesSoundThatHoldsAfterARestartOpensTheWallAdAndStartsOnceIntoTheStageSelect()
	{
		TestGame.Start();
		Assert.True(ADGUnitySDK_Footer.IsShown);
		// After the BGM button is tapped, the restart below with the save kept checks that the
		// sound setting was saved: the button's texture, the BGM volume and the flag all read off.
		TestGame.Do("tap btn_bgm\ntap btn_wall");
		Assert.Contains(AndroidJavaObject.Calls, c => c.Contains("OpenWall"));

		TestGame.Start(keepSave: true);
		Assert.False(SaveManager.Instance.Config.IsBgm);
		Assert.Equal("bgm_off", TestGame.Find("btn_bgm").GetComponent<RawImage>().texture.name);
		Assert.Equal(0f, TestGame.Find("managers/bgm").GetComponent<AudioSource>().volume);
		// The second tap on start must not begin a second session: exactly one session end is
		// logged when the stage select loads.
		TestGame.Do("tap btn_start\ntap btn_start");
		// With sound off, the start effect's AudioSource is not playing even though start was
		// tapped.
		Assert.False(TestGame.Find("managers/se").GetComponents<AudioSource>()[(int)SoundManager.Se.Start].isPlaying);
		LoadedAt("stage_select");
		Assert.Equal(1, Count("session\tend"));

		// Back at the title it fades in, then shows the icon ads.
		TestGame.Do("tap btn_top");
		LoadedAt("title");
		Assert.Equal(FadeManager.Fade.FadeIn, FadeManager.Instance.GetFade());
		// Every icon-ad view registered with the plugin is visible once the title has faded in
		// again.
		Assert.True(IMobileSdkAdsUnityPlugin.Views.Values.All(v => v));
	}

	[Fact]
	public void InspectorButtonsSaveLoadAndResetInTheFixedLayout()
	{
		TestGame.Start();
		SaveManager save = SaveManager.Instance;
		// Flags are set directly on the save rather than through ClearStage, so stage 5 is cleared
		// without being released.
		save.Stage[5].IsClear = true;
		save.Stage[Define.START_BONUS_STAGE].IsReleased = true;
		save.Stage[99].IsHint = true;
		save.Config.IsTutorial2 = true;
		save.Config.IsReview = true;
		TestGame.Do("button managers SaveButton");
		byte[] file = File.ReadAllBytes(Define.SAVE_FILE);
		// Config: IsBgm, IsTutorial1, IsTutorial2, a flag per gimmick tutorial, IsReview; a slot: IsClear, IsReleased, IsHint.
		Assert.Equal(new byte[] { 1, 0, 1 }, file.Take(3));
		// The review flag is the byte right after the per-gimmick tutorial flags that follow the
		// first three Config bytes.
		Assert.Equal(1, file[3 + Define.GIMMICK_TUTORIAL_STAGE_NO.Length]);
		// Slots start at byte 256 and take 16 bytes each, indexed by stage number, so stage 1 is
		// at 272; on a fresh save only stage 1 is released.
		Assert.Equal(new byte[] { 0, 1, 0 }, file.Skip(256 + 16).Take(3));
		Assert.Equal(new byte[] { 1, 0, 0 }, file.Skip(256 + 5 * 16).Take(3));
		Assert.Equal(new byte[] { 0, 1, 0 }, file.Skip(256 + Define.START_BONUS_STAGE * 16).Take(3));
		Assert.Equal(new byte[] { 0, 0, 1 }, file.Skip(256 + 99 * 16).Take(3));

		TestGame.Do("button managers ResetButton");
		// Reset clears even the release of stage 1, and Load then brings back exactly what
		// SaveButton wrote.
		Assert.False(SaveManager.Instance.Stage[1].IsReleased || SaveManager.Instance.Stage[5].IsClear || SaveManager.Instance.Config.IsReview);
		TestGame.Do("button managers LoadButton");
		Assert.True(SaveManager.Instance.Stage[5].IsClear && SaveManager.Instance.Stage[1].IsReleased && SaveManager.Instance.Config.IsReview);
	}

	[Fact]
	public void StageSelectConfirmsAStageOrTheBonusAndOkOpensItInTheGame()
	{
		TestGame.Start();
		TestGame.Do("tap debug_open\ntap btn_start");
		LoadedAt("stage_select");
		TestGame.Do("tap " + Panel(3) + "/release");
		Assert.True(Shown("menu_confirm"));
		Assert.Equal(string.Format(Define.STAGE_SELECT_TEXT_CONFIRM, 3), Text("menu_confirm/title"));
		TestGame.Do("tap btn_close");
		Assert.False(Shown("menu_confirm"));
		TestGame.Do("tap " + Bonus(Define.START_BONUS_STAGE) + "/bonus");
		Assert.Equal(Define.BONUS_SELECT_TEXT_CONFIRM, Text("menu_confirm/title"));
		TestGame.Do("tap btn_ok");
		LoadedAt("game");
		Assert.Equal(Define.START_BONUS_STAGE, GameManager.Instance.StageNo);
	}

	[Fact]
	public void ClearWindowOpensAtTheGoalAndNextWaitsFiveSecondsBeforePlayLoadsTheNextStage()
	{
		// Stages 1 and 2 are cleared so that stage 3 is playable; clearing 3 does not release
		// stage 4 here, so Next is interactable only because of what the save holds.
		WithSave(s => { s.ClearStage(1); s.ClearStage(2); }, "game", 3);
		TestGame.LayAnswer();
		Assert.True(TestGame.RunToGoal());
		Assert.True(SaveManager.Instance.Stage[3].IsClear);
		Assert.True(TestGame.Find("clear/select/next").GetComponent<Button>().interactable);
		// Play stays disabled through 4.5 s of waiting and is complete only after 5.1 s, which
		// brackets the five-second wait.
		TestGame.Do("tap clear/select/next\nwait 4.5");
		Assert.True(Shown("clear/wait/waiting"));
		Assert.False(TestGame.Find("clear/wait/play").GetComponent<Button>().interactable);
		TestGame.Do("wait 0.6");
		Assert.Equal("100 %", Text("clear/wait/percent"));
		Assert.True(Shown("clear/wait/complete"));
		// Opened again, Next makes Play wait again.
		GameManager.Instance.OnClearWindow();
		TestGame.Do("tap clear/select/next");
		Assert.False(TestGame.Find("clear/wait/play").GetComponent<Button>().interactable);
		TestGame.Do("wait 5.1\ntap clear/wait/play");
		LoadedAt("game");
		Assert.Equal(4, GameManager.Instance.StageNo);
	}

	[Fact]
	public void HintCapturesTheAnswerAtStartAndShowsItWithoutUnlockingWhenTheVideoFails()
	{
		TestGame.Start("game", 3);
		// The answer image exists as soon as the stage starts, and afterwards the parts list still
		// holds the stage's full part counts.
		Assert.NotNull(GameManager.Instance.Hint.AnswerTex);
		Assert.Equal(GameManager.Instance.StageData.Stage[3].Parts.Sum(p => p.num), GameManager.Instance.PartsList.Sum(p => p.num));
		TestGame.Do("tap btn_hint\nwait 0.1");
		Assert.True(Shown("hint/step1"));
		TestGame.Do("tap hint/step1/watch\nwait 0.1");
		Assert.True(Shown("hint/step3"));
		Assert.NotNull(GameManager.Instance.Hint.Image.sprite);
		// The watch step reaches the answer view, but with the video failing the hint is not
		// marked unlocked in the save.
		Assert.False(SaveManager.Instance.Stage[3].IsHint);
		TestGame.Do("tap hint/step3/close");
		Assert.False(Shown("hint/step3"));
	}

	// ------------------------------------------------------------------------------------------------
	// rules
	// ------------------------------------------------------------------------------------------------
	[Fact]
	public void DebugButtonsResetOpenOrClearEveryStageInTheSave()
	{
		TestGame.Start();
		// Debug clear is checked after a restart with the save kept, so the values come from the
		// written save file.
		TestGame.Do("tap debug_clear");
		TestGame.Start(keepSave: true);
		SaveManager.StageData[] stage = SaveManager.Instance.Stage;
		Assert.True(stage[75].IsClear && stage[75].IsHint && stage[Define.START_BONUS_STAGE + Define.MAX_BONUS_STAGE - 1].IsReleased);
		Assert.True(SaveManager.Instance.Config.IsTutorial1 && SaveManager.Instance.Config.IsTutorial2);
		TestGame.Do("tap debug_open");
		stage = SaveManager.Instance.Stage;
		Assert.True(stage[75].IsReleased && stage[Define.START_BONUS_STAGE].IsReleased && SaveManager.Instance.Config.IsTutorial2);
		// Debug open drops the clear and hint flags that debug clear had set, while releasing
		// every stage and the first bonus stage.
		Assert.False(stage[3].IsClear || stage[3].IsHint);
		TestGame.Do("tap debug_init");
		TestGame.Start(keepSave: true);
		stage = SaveManager.Instance.Stage;
		Assert.True(stage[1].IsReleased);
		// After debug init and a restart only stage 1 is released: later stages, bonus stages and
		// the tutorial flag are all reset.
		Assert.False(stage[2].IsReleased || stage[Define.START_BONUS_STAGE].IsReleased || SaveManager.Instance.Config.IsTutorial1);
	}

	[Fact]
	public void UnlockRuleClampsTheLastBlockAndABonusClearReleasesNothing()
	{
		TestGame.Start();
		SaveManager save = SaveManager.Instance;
		// Clearing 61 through 67 releases up to 75 and bonus +6, but nothing beyond 75 or bonus
		// +7.
		for (int i = 61; i <= 67; i++) save.ClearStage(i);
		Assert.True(save.Stage[71].IsReleased && save.Stage[75].IsReleased && save.Stage[Define.START_BONUS_STAGE + 6].IsReleased);
		Assert.False(save.Stage[76].IsReleased || save.Stage[Define.START_BONUS_STAGE + 7].IsReleased);

		// A bonus clear sets IsClear only: the bonus itself and the next bonus stay unreleased,
		// and the clear survives a restart.
		save.ClearStage(Define.START_BONUS_STAGE + 1);
		Assert.True(save.Stage[Define.START_BONUS_STAGE + 1].IsClear);
		Assert.False(save.Stage[Define.START_BONUS_STAGE + 1].IsReleased || save.Stage[Define.START_BONUS_STAGE + 2].IsReleased);
		TestGame.Start(keepSave: true);
		Assert.True(SaveManager.Instance.Stage[Define.START_BONUS_STAGE + 1].IsClear);
	}

	[Fact]
	public void StagePanelsShowTheSavesMarksAndNumbersOnTheirPages()
	{
		WithSave(s =>
		{
			for (int i = 1; i <= 22; i++) s.Stage[i].IsReleased = true;
			// Stages 1 to 22 are released by flag; 2, 3 and 21 are cleared, and no bonus stage
			// besides +1 is released.
			s.Stage[2].IsClear = s.Stage[3].IsClear = s.Stage[21].IsClear = true;
			s.Stage[Define.START_BONUS_STAGE + 1].IsReleased = true;
		}, "stage_select");
		// Stages 1 and 2 show the tutorial mark, and stage 2 shows it instead of the clear mark
		// although it is cleared; stage 4 is released but shows neither mark.
		Assert.True(Shown(Panel(1) + "/release/up/tutorial"));
		Assert.True(Shown(Panel(2) + "/release/up/tutorial"));
		Assert.False(Shown(Panel(2) + "/release/up/clear"));
		Assert.True(Shown(Panel(3) + "/release/up/clear"));
		Assert.False(Shown(Panel(4) + "/release/up/clear") || Shown(Panel(4) + "/release/up/tutorial"));
		Assert.Equal("21", Text(Panel(21) + "/release/down/num"));
		Assert.True(Shown(Panel(21) + "/release/up/clear"));
		// Stage 23 is the first stage not released here, so its slot shows the lock and hides the
		// release view.
		Assert.True(Shown(Panel(23) + "/lock") && Shown(Panel(75) + "/lock"));
		Assert.False(Shown(Panel(23) + "/release"));
		Assert.True(Shown(Bonus(Define.START_BONUS_STAGE) + "/lock"));
		Assert.True(Shown(Bonus(Define.START_BONUS_STAGE + 1) + "/bonus"));
		Assert.True(Shown(Bonus(Define.START_BONUS_STAGE + 7) + "/lock"));

		// 75 stage slots in 15 panels and 8 bonus panels, two of them on each of the 4 pages.
		Transform context = TestGame.Find("scroll/context").transform;
		Assert.Equal(4, context.childCount);
		// Pages 0 to 2 hold 20 stages each, which is 4 stage panels plus 2 bonus panels; page 3
		// holds the last 15 stages, which is 3 panels plus 2 bonus panels.
		Assert.Equal(new[] { 6, 6, 6, 5 }, Enumerable.Range(0, 4).Select(p => context.GetChild(p).childCount));
		Assert.Equal(2, TestGame.Find("context/page3").transform.Cast<Transform>().Count(t => t.name.StartsWith("panel_stage_bonus")));
	}

	[Fact]
	public void PagesChangeBySwipeOrButtonStopAtTheEndsAndAreKeptAcrossVisits()
	{
		TestGame.Start("stage_select");
		TestGame.Do("tap page_button/page0\nwait 1");
		Transform content = TestGame.Find("scroll/context").transform;
		// A page is in view when the content sits at the negative of that page's local x.
		Func<int, float> at = page => -TestGame.Find("context/page" + page).transform.localPosition.x;

		// A 30-unit drag is too short to turn the page, and a 300-unit drag to the right on page 0
		// stops at the first page.
		TestGame.Do("drag scroll 30 0\nwait 1\ndrag scroll 300 0\nwait 1");
		Assert.True(Shown("page_button/page0/on"));
		TestGame.Do("drag " + Panel(1) + "/release -300 0\nwait 1");
		Assert.True(Shown("page_button/page1/on") && !Shown("page_button/page0/on") && Shown("page_button/page0/off"));
		Assert.Equal(at(1), content.localPosition.x);

		// A page button while the page still slides does nothing.
		TestGame.Do("tap page_button/page3\ntap page_button/page0\nwait 1");
		// The tap on page 0 came while the content was still sliding to page 3, so the content
		// ends at page 3; a further drag past the last page also stays there.
		Assert.Equal(at(3), content.localPosition.x);
		TestGame.Do("drag scroll -300 0\nwait 1");
		Assert.True(Shown("page_button/page3/on"));

		// A short drag on a stage is a tap.
		TestGame.Do("drag " + Panel(1) + "/release 20 0");
		Assert.True(Shown("menu_confirm"));

		// After a restart with the save kept, the select screen opens on page 3 again.
		TestGame.Start("stage_select", keepSave: true);
		Assert.True(Shown("page_button/page3/on"));
		Assert.Equal(at(3), TestGame.Find("scroll/context").transform.localPosition.x);
	}

	[Fact]
	public void ExtensionButtonsReleaseLockedStagesInOrderSaveThemAndEnableTheirButtons()
	{
		TestGame.Start("stage_select");
		// The first charge releases the next five locked stages in order, 2 to 6, and turns on the
		// lock button of stage 6 but not of stage 7.
		TestGame.Do("tap btn_ext\ntap charge0");
		SaveManager.StageData[] stage = SaveManager.Instance.Stage;
		Assert.True(stage[2].IsReleased && stage[6].IsReleased);
		Assert.False(stage[7].IsReleased);
		Assert.True(TestGame.Find(Panel(6) + "/lock").GetComponent<Button>().interactable);
		Assert.False(TestGame.Find(Panel(7) + "/lock").GetComponent<Button>().interactable);
		// Share, movie and review each release one more stage, which brings the released stages up
		// to 9.
		TestGame.Do("tap share\ntap movie\ntap review");
		Assert.True(stage[9].IsReleased);
		Assert.False(stage[10].IsReleased);
		TestGame.Do("tap menu_ext/close");
		Assert.False(Shown("menu_ext"));

		TestGame.Start("stage_select", keepSave: true);
		Assert.True(Shown(Panel(9) + "/release"));
		Assert.True(Shown(Panel(10) + "/lock"));
		// Charge3 releases every normal stage up to 75 but leaves the first bonus stage locked.
		TestGame.Do("tap btn_ext\ntap charge3");
		Assert.True(SaveManager.Instance.Stage[75].IsReleased);
		Assert.False(SaveManager.Instance.Stage[Define.START_BONUS_STAGE].IsReleased);
	}

	[Fact]
	public void ReviewAsksWhenAClearReleasesStage11Or31OrClearsTheFourthBonusUntilTheReviewIsWritten()
	{
		Action<SaveManager> block1 = s => { for (int i = 1; i <= 6; i++) s.ClearStage(i); };
		// Clearing stage 7 after 1 to 6 asks the first review question; declining with the right
		// button hides it, leaves IsReview false and opens no review page.
		WithSave(block1, "game", 7);
		GameManager.Instance.OnClearWindow();
		Assert.Equal(Define.TEXT_REVIEW[0, 0], Text("review/comment"));
		TestGame.Do("tap review/right");
		Assert.False(Shown("review"));
		Assert.False(SaveManager.Instance.Config.IsReview);
		Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Contains("ShowReviewPage"));

		// Clearing a stage again releases nothing new: no question.
		TestGame.Start("game", 7, true);
		// Stage 7 is cleared again with the save kept, so nothing new is released and no question
		// appears.
		GameManager.Instance.OnClearWindow();
		Assert.False(Shown("review"));

		// Stages 21 to 26 are marked cleared by flag, so the clear of 27 asks the second question.
		WithSave(s => { for (int i = 21; i <= 26; i++) s.Stage[i].IsClear = true; }, "game", 27);
		GameManager.Instance.OnClearWindow();
		Assert.Equal(Define.TEXT_REVIEW[1, 0], Text("review/comment"));

		// The fourth bonus stage asks the third question, and the left button opens the review
		// page.
		TestGame.Start("game", Define.START_BONUS_STAGE + 3);
		GameManager.Instance.OnClearWindow();
		Assert.Equal(Define.TEXT_REVIEW[2, 0], Text("review/comment"));
		TestGame.Do("tap review/left");
		Assert.Contains(AndroidJavaObject.Calls, c => c.Contains("ShowReviewPage"));

		TestGame.Start(keepSave: true);
		Assert.True(SaveManager.Instance.Config.IsReview);
		// The bonus clear is undone so that its clear counts as new, yet the question stays hidden
		// because the review has been written.
		SaveManager.Instance.Stage[Define.START_BONUS_STAGE + 3].IsClear = false;
		SaveManager.Instance.Save();
		TestGame.Start("game", Define.START_BONUS_STAGE + 3, true);
		GameManager.Instance.OnClearWindow();
		Assert.False(Shown("review"));
	}

	[Fact]
	public void ClearWindowSendsOneEventAndItsCloseScreenshotAndSelectButtonsWork()
	{
		TestGame.Start("game", 3);
		Ball ball = GameObject.Find(Define.GO_NAME_BALL).GetComponent<Ball>();
		int startY = ball.Y;
		TestGame.LayAnswer();
		Assert.True(TestGame.RunToGoal());
		// Stage 4 is not released on a fresh save.
		Assert.False(TestGame.Find("clear/select/next").GetComponent<Button>().interactable);
		TestGame.Do("tap clear/select/close\nwait 0.2");
		Assert.False(Shown("clear"));
		// Closing the clear window puts the ball back at its starting Y.
		Assert.Equal(startY, ball.Y);
		// Released since, stage 4 can be entered when the window opens again.
		SaveManager.Instance.Stage[4].IsReleased = true;
		Assert.True(TestGame.RunToGoal());
		Assert.True(TestGame.Find("clear/select/next").GetComponent<Button>().interactable);
		// Two goals in the same run still produce only one clear event in the log.
		Assert.Equal(1, Count("event\tClear"));
		TestGame.Do("tap clear/select/ss\nwait 1");
		Assert.True(Shown("screenshot") && !Shown("clear"));
		TestGame.Do("tap screenshot/close");
		Assert.True(TestGame.RunToGoal());
		TestGame.Do("tap clear/select/stage_select");
		LoadedAt("stage_select");
	}

	[Fact]
	public void AnUnlockedHintShowsAtOnceAndBonusStagesHaveNoHint()
	{
		WithSave(s => s.Stage[3].IsHint = true, "game", 3);
		TestGame.Do("tap btn_hint\nwait 0.1");
		Assert.True(Shown("hint/step3"));
		Assert.False(Shown("hint/step1"));

		TestGame.Start("game", Define.START_BONUS_STAGE);
		// On a bonus stage the hint button is not interactable, a tap on it opens no hint step,
		// and the failed window's hint button is disabled too.
		Assert.False(TestGame.Find("btn_hint").GetComponent<Button>().interactable);
		TestGame.Do("tap btn_hint\nwait 0.1");
		Assert.False(Shown("hint/step1") || Shown("hint/step3"));
		GameManager.Instance.OnFailed();
		TestGame.Do("wait 0.1");
		Assert.False(TestGame.Find("failed/hint").GetComponent<Button>().interactable);
	}
}
