/*
 * Drives the title, stage select and game scenes through TestGame and EngineHost and checks what
 * those hosts record: files under the data path, plugin calls in AndroidJavaObject.Calls, log
 * text, ad visibility flags, and audio, transform and material values after a set number of frame
 * steps. The step counts work out to 60 steps a second, as the fade and frame-rate checks show.
 * Each test starts its own scene with TestGame.Start. The ad-margin test puts the screen height
 * back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Screenshot and sharing, sound, fade, analytics, ads, start-up and the small scene behaviours.</summary>
public class SystemTests
{
	static string Data(string file) { return Path.Combine(EngineHost.DataPath, file); }
	/// <summary>
	/// All recorded plugin calls joined one per line, so Contains and Matches can search every call
	/// at once.
	/// </summary>
	static string Calls { get { return string.Join("\n", AndroidJavaObject.Calls); } }
	/// <summary>
	/// Bridge("ShareLine", "c", "f") gives Plugin.ShareLine("c", "f"), the text a recorded plugin
	/// call is expected to contain.
	/// </summary>
	static string Bridge(string method, params string[] args) { return "Plugin." + method + "(\"" + string.Join("\", \"", args) + "\")"; }
	/// <summary>
	/// Reads four bytes with the most significant first; bytes 0, 0, 4, 56 give 4 × 256 + 56 =
	/// 1080.
	/// </summary>
	static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

	/// <summary>Width and height of a PNG, after its signature.</summary>
	static (int, int) PngSize(byte[] png)
	{
		Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, png.Take(8));
		// In the PNG format, the IHDR chunk follows the 8-byte signature and the chunk's length
		// and type fields, so its width starts at offset 16 and its height at offset 20.
		int w = BigEndian(png, 16), h = BigEndian(png, 20);
		return (w, h);
	}

	[Fact]
	public void ScreenShotWritesAPngAndSharesItThroughThePlugins()
	{
		TestGame.Start("game", 3);
		// The screenshot is written to ss.png in the data path, and the share calls below pass
		// this path.
		string ss = Data("ss.png");
		TestGame.Do("tap btn_screenshot\nwait 0.5");
		GameObject shot = TestGame.Find("screenshot");
		Assert.True(shot.activeSelf && TestGame.Find("screenshot/line").activeSelf);
		// Right after the shot, the line button is visible but the share child is still hidden.
		Assert.False(shot.transform.FindChild("share").gameObject.activeSelf);
		// The whole screen but the ad header (150 of 1920 units).
		Assert.Equal((1080, 1770), PngSize(File.ReadAllBytes(ss)));

		// Taps every share target in turn; the short wait lets the Twitter step finish before the
		// Facebook tap.
		TestGame.Do("tap screenshot/save\ntap screenshot/line\ntap screenshot/instagram\ntap screenshot/twitter\nwait 0.1\ntap screenshot/facebook");
		Assert.Contains(Bridge("SavePicture", ss + "_copy"), Calls);
		// Saving hands the plugin a "_copy" path, and that copy is gone once the call returns.
		Assert.False(File.Exists(ss + "_copy"));
		Assert.Contains(Bridge("ShareLine", Define.SHARE_LINE_COMMENT, ss), Calls);
		Assert.Contains(Bridge("ShareInstagram", Define.SHARE_INSTAGRAM_COMMENT, ss), Calls);
		Assert.Contains("putExtra(\"android.intent.extra.TEXT\", \"" + Define.SHARE_TWITTER_COMMENT + "\")", Calls);
		// The Twitter intent gets a file URI made of the screenshot path, an underscore and a
		// number.
		Assert.Matches("Uri.parse\\(\"file://" + System.Text.RegularExpressions.Regex.Escape(ss) + "_\\d+\"\\)", Calls);
		// Facebook sign-in fails under the host, so only the error response reaches the log;
		// carriage returns are removed so line endings don't affect the match.
		Assert.Contains("Error Response:\nFacebook sign-in is not available here", TestGame.Log.ToString().Replace("\r", ""));

		TestGame.Do("tap screenshot/close");
		Assert.False(shot.activeSelf);
		// Closing removes ss.png and every file whose name starts with it.
		Assert.Empty(Directory.GetFiles(EngineHost.DataPath, "ss.png*"));
	}

	[Fact]
	public void TitleShareMenuOpensClosesAndInstagramSendsTheShippedImage()
	{
		TestGame.Start("title");
		TestGame.Do("tap btn_share");
		Assert.True(TestGame.Find("share/menu").activeSelf && TestGame.Find("share/bg").activeSelf);
		// The footer banner is hidden while the share menu is open and comes back once the menu
		// closes.
		Assert.False(ADGUnitySDK_Footer.IsShown);
		TestGame.Do("tap menu/instagram\nwait 0.1");
		string copy = Data("share.png");
		byte[] shipped = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "share.png"));
		// PngSize is called here only for its signature assertion, which proves the shipped file
		// is a PNG.
		PngSize(shipped);
		// Instagram gets a byte-for-byte copy of the shipped image in the data path rather than
		// the streaming-assets file.
		Assert.Equal(shipped, File.ReadAllBytes(copy));
		Assert.Contains(Bridge("ShareInstagram", Define.SHARE_INSTAGRAM_COMMENT, copy), Calls);
		Assert.False(TestGame.Find("share/menu").activeSelf);
		Assert.True(ADGUnitySDK_Footer.IsShown);
		// Opening again starts without an image: the copy goes.
		TestGame.Do("tap btn_share");
		Assert.False(File.Exists(copy));
		TestGame.Do("tap menu/close");
		Assert.False(TestGame.Find("share/menu").activeSelf || TestGame.Find("share/bg").activeSelf);
	}

	[Fact]
	public void SoundFollowsTheBgmSettingAndPlaysEachEffectAtItsIndex()
	{
		TestGame.Start("title");
		AudioSource bgm = TestGame.Find("managers/bgm").GetComponent<AudioSource>();
		// The effect sources are several AudioSource components on one object, and each effect
		// owns one of them.
		AudioSource[] se = TestGame.Find("managers/se").GetComponents<AudioSource>();
		TestGame.Do("wait 0.5");
		Assert.True(bgm.isPlaying);
		Assert.Equal(1f, bgm.volume, 3);
		foreach (SoundManager.Se type in Enum.GetValues(typeof(SoundManager.Se)))
		{
			foreach (AudioSource s in se) s.Stop();
			SoundManager.Instance.PlaySe(type);
			// Exactly one source plays after each PlaySe, and it is the one whose index equals the
			// effect's enum value.
			Assert.Equal(new[] { (int)type }, Enumerable.Range(0, se.Length).Where(i => se[i].isPlaying));
		}

		TestGame.Do("tap btn_bgm");
		Assert.Equal(0f, bgm.volume);
		SoundManager.Instance.StopBgm(0f);
		// With BGM turned off, StopBgm with zero seconds leaves the source playing at volume 0.
		Assert.True(bgm.isPlaying);
		TestGame.Do("tap btn_bgm");
		Assert.Equal(1f, bgm.volume, 3);
	}

	[Fact]
	public void BgmFadesAlongItsCurveScaledByTheConfigVolume()
	{
		TestGame.Start("title");
		SoundManager sound = SoundManager.Instance;
		AudioSource bgm = TestGame.Find("managers/bgm").GetComponent<AudioSource>();
		// A custom curve whose value at the halfway point, 0.2, is easy to tell apart from a
		// straight line.
		sound.BgmCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.2f), new Keyframe(1f, 1f));
		sound.PlayBgm(1f);
		Assert.Equal(0f, bgm.volume);
		// 30 steps is 0.5 s of the 1 s fade, where the curve gives 0.2.
		EngineHost.Step(30);
		Assert.Equal(0.2f, bgm.volume, 3);
		EngineHost.Step(30);
		Assert.Equal(1f, bgm.volume, 3);
		sound.BgmConfigVolume = 0.5f;
		EngineHost.Step();
		// The config volume scales the curve's value on the next step: 1 × 0.5 = 0.5.
		Assert.Equal(0.5f, bgm.volume, 3);
		// The fade-out reads the curve backwards and stops at its end.
		sound.StopBgm(1f);
		EngineHost.Step(15);
		Assert.Equal(0.3f, bgm.volume, 3);
		Assert.True(bgm.isPlaying);
		// After 61 steps in total, just past one second, playback has stopped and the volume is 0.
		EngineHost.Step(46);
		Assert.False(bgm.isPlaying);
		Assert.Equal(0f, bgm.volume);
		// A zero-second PlayBgm goes straight to the scaled full volume, 0.5.
		sound.PlayBgm(0f);
		Assert.Equal(0.5f, bgm.volume, 3);
	}

	[Fact]
	public void FadeOutGatesInputLoadsTheNextSceneAndTheFirstFadeManagerStays()
	{
		TestGame.Start("title");
		FadeManager fade = FadeManager.Instance;
		Assert.True(fade.IsTransition);
		TestGame.Do("tap btn_start");
		// IsTransition goes false once the fade-out starts, so the BGM and share taps below are
		// ignored.
		Assert.False(fade.IsTransition);
		TestGame.Do("tap btn_bgm\ntap btn_share");
		Assert.True(SaveManager.Instance.Config.IsBgm);
		Assert.False(TestGame.Find("share/menu").activeSelf);
		TestGame.Do("wait 1.3");
		Assert.Equal("title", EngineHost.LoadedScene);
		TestGame.Do("wait 0.3");
		// The scene changes between 1.3 s and 1.6 s after the tap.
		Assert.Equal("stage_select", EngineHost.LoadedScene);
		TestGame.WaitReady();
		Assert.True(fade.IsTransition);
		Assert.Same(fade, FadeManager.Instance);
		// The FadeManager carried over from the title is the only one; the stage select's own copy
		// is gone.
		Assert.Single(EngineHost.AllObjects, g => g.GetComponent<FadeManager>() != null);
	}

	[Fact]
	public void BlackOutAndBlackInRunTheirSecondsAndCallBackOnce()
	{
		TestGame.Start("title");
		FadeManager fade = FadeManager.Instance;
		int called = 0;
		// A one-second black-out needs 60 steps: no callback after 58, one callback by 61.
		fade.BlackOut(1f, () => called++);
		Assert.True(fade.IsFade());
		EngineHost.Step(58);
		Assert.Equal(0, called);
		EngineHost.Step(3);
		Assert.Equal(1, called);
		Assert.False(fade.IsFade());
		Assert.False(fade.IsTransition);
		EngineHost.Step(10);
		// Ten more steps don't call the callback again.
		Assert.Equal(1, called);
		fade.BlackIn(0.5f, () => called++);
		EngineHost.Step(28);
		Assert.False(fade.IsTransition);
		EngineHost.Step(3);
		// A half-second black-in gives input back only once it ends: not after 28 steps, yes by
		// 31, with the second callback.
		Assert.True(fade.IsTransition);
		Assert.Equal(2, called);
	}

	[Fact]
	public void SessionsScreensAndEventsReachTheAnalyticsLog()
	{
		TestGame.Start("title");
		// debug_open lets stage 3 be released from the select page, then OK opens the game.
		TestGame.Do("tap debug_open\ntap btn_start\nwait 2\ntap page0/panel_stage(Clone)[0]/panel_stage_child2/release\ntap btn_ok\nwait 3");
		Assert.Equal("game", EngineHost.LoadedScene);
		TestGame.Do("tap btn_hint\ntap step1/watch\nwait 0.2\ntap step3/close");
		TestGame.LayAnswer();
		Assert.True(TestGame.RunToGoal());
		TestGame.Do("tap clear/select/ss\nwait 0.5\ntap screenshot/line");
		string stage = Define.StageName(3);
		// Drops the first four tab-separated fields of each line and compares the rest in order.
		List<string> hits = File.ReadAllLines(Data("analytics.log")).Select(l => string.Join("\t", l.Split('\t').Skip(4))).ToList();
		// Each scene change ends one session and starts another; the game events carry the stage
		// name and 0.
		string[] expected = { "session\tstart", "screen\tTitle", "session\tend", "session\tstart", "screen\tSelect", "session\tend",
			"session\tstart", "event\tPlay\tplay\t" + stage + "\t0", "screen\tGame", "event\tHint\thint\t" + stage + "\t0",
			"event\tClear\tclear\t" + stage + "\t0", "event\tShare\tgame\tLine\t0" };
		Assert.Equal(expected, hits);
	}

	[Fact]
	public void BannersIconsAndInterstitialFollowTheScreens()
	{
		TestGame.Start("title");
		int views = IMobileSdkAdsUnityPlugin.Views.Count;
		Assert.True(ADGUnitySDK_Footer.IsShown);
		TestGame.Start("title");
		// Starting the title again adds no new icon views.
		Assert.Equal(views, IMobileSdkAdsUnityPlugin.Views.Count);
		TestGame.Do("tap btn_start");
		Assert.False(ADGUnitySDK_Footer.IsShown);
		Assert.DoesNotContain(true, IMobileSdkAdsUnityPlugin.Views.Values);

		TestGame.Start("game", 3);
		Assert.True(ADGUnitySDK_Header.IsShown);
		int shows = IMobileSdkAdsUnityPlugin.FullScreenShows;
		for (int i = 0; i < 3; i++)
		{
			TestGame.Do("tap btn_start\nwait 5");
			Assert.True(ADGUnitySDK_Rect.IsShown);
			// The rectangle ad's margin array has 750 as its second entry at the default 1920
			// height.
			Assert.Equal(new[] { 0, 750, 0, 0 }, ADGUnitySDK_Rect.Margin);
			TestGame.Do("tap failed/close");
			Assert.False(ADGUnitySDK_Rect.IsShown);
		}
		// Three failed runs show the rectangle each time but the full-screen ad only once.
		Assert.Equal(shows + 1, IMobileSdkAdsUnityPlugin.FullScreenShows);
	}

	[Fact]
	public void AdMarginsScaleToTheScreenHeight()
	{
		EngineHost.ScreenHeight = 1280;
		try
		{
			Advertising.ShowAdGenRect();
			Advertising.ShowAdGenRect();
			Assert.Equal(new[] { 0, 433, 0, 0 }, ADGUnitySDK_Rect.Margin);
			Advertising.ChangePosAdGenRect(750);
			// The position is scaled to the screen height: 750 × 1280 / 1920 = 500.
			Assert.Equal(new[] { 0, 500, 0, 0 }, ADGUnitySDK_Rect.Margin);
			Advertising.ShowAdGenHeader();
			Advertising.ShowAdGenHeader();
			Assert.Equal(new[] { 0, 0, 0, 0 }, ADGUnitySDK_Header.Margin);
		}
		finally
		{
			// Puts back the default height so later tests see the 1920-unit layout.
			EngineHost.ScreenHeight = 1920;
		}
	}

	[Fact]
	public void FirstMainSetsUpThePluginsOnceAndOutlivesItsCopies()
	{
		// A fresh process: no Main has run yet.
		typeof(Main).GetField("_IsInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		TestGame.Start("title");
		Main main = (Main)UnityEngine.Object.FindObjectOfType(typeof(Main));
		Assert.Contains("[Facebook] init", TestGame.Log.ToString());
		Assert.Contains("[AdStir] init media " + Define.ADSTIR_MEDIA_ID, TestGame.Log.ToString());
		Assert.Contains("Plugin.SetupPartyTrack(" + Define.PARTY_TRACK_ID, Calls);
		TestGame.Do("tap btn_start\nwait 2");
		Assert.Equal("stage_select", EngineHost.LoadedScene);
		Assert.True(main);
		Assert.Single(EngineHost.AllObjects, g => g.GetComponent<Main>() != null);
		// SetupCAReward is called only once, even though the stage select creates a second Main.
		Assert.Single(AndroidJavaObject.Calls, c => c.Contains("SetupCAReward"));
		// The stage select's own copy destroyed itself, logging out.
		Assert.Contains("[Facebook] logout", TestGame.Log.ToString());
	}

	[Fact]
	public void SceneBehavioursTurnLabelColourMarkAndTakeTouches()
	{
		TestGame.Start("title");
		Transform logo = TestGame.Find("logo").transform;
		float z = logo.localEulerAngles.z;
		TestGame.Do("wait 1");
		// The logo turns 340 degrees in one second; Repeat keeps the difference within 0 to 360
		// across wrap-around.
		Assert.Equal(340f, Mathf.Repeat(logo.localEulerAngles.z - z, 360f), 1);

		TestGame.Start("game", 77);
		Assert.Equal(Define.TEXT_BONUS_TITLE, TestGame.Find("stage_no").GetComponent<Text>().text);
		TestGame.Start("game", 3);
		Assert.Equal("WORLD 3", TestGame.Find("stage_no").GetComponent<Text>().text);
		string color = Path.GetFileName(Define.PathStageMaterial[2]);
		Assert.Equal(color, TestGame.Find("floor/Floor_normal00").GetComponent<MeshRenderer>().sharedMaterial.name);
		StageAsset.StageData data = GameManager.Instance.StageData.Stage[3];
		// The checked wall is on the side opposite the start, coloured with the same material as
		// the floor.
		Assert.Equal(color, TestGame.Find(data.Start.left ? "wall_right/wall00" : "wall_left/wall00").GetComponent<MeshRenderer>().sharedMaterial.name);

		// Start markers show on odd heights only.
		for (int i = 0; i < 2; i++)
		{
			Transform start = GameObject.Find(data.Start.left ? Define.GO_PATH_START_LEFT : Define.GO_PATH_START_RIGHT).transform;
			// The loop runs once at the stage's start height and once at that height plus one, so
			// both the odd and the even case are checked.
			Assert.Equal(data.Start.y % 2 == 1, start.FindChild("up").gameObject.activeSelf && start.FindChild("down").gameObject.activeSelf);
			Assert.Equal(Path.GetFileName(Define.PathStageArrowTex[2]), start.FindChild("mesh").GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);
			data.Start.y++;
			GameManager.Instance.Reset();
			// Reset rebuilds the stage with the new height, and two steps give it time to finish.
			EngineHost.Step(2);
		}

		// The round button takes touches inside its radius only; the drag area hands its drag to the camera.
		CircleButton button = TestGame.Find("btn_start").GetComponent<CircleButton>();
		Vector3 c = Camera.main.WorldToScreenPoint(button.transform.GetChild(0).position);
		Assert.True(button.IsRaycastLocationValid(new Vector2(c.x + 89f, c.y), Camera.main));
		// The round button accepts a point 89 screen units from the centre of its first child and
		// rejects one 91 units away.
		Assert.False(button.IsRaycastLocationValid(new Vector2(c.x, c.y - 91f), Camera.main));
		Quaternion view = TestGame.Find("camera").transform.rotation;
		TestGame.Do("drag drag_area 200 0");
		Assert.NotEqual(view, TestGame.Find("camera").transform.rotation);
	}

	[Fact]
	public void PartAndTutorialMeshesScrollAndBlink()
	{
		TestGame.Start("game", 3);
		StageAsset.StageData data = GameManager.Instance.StageData.Stage[3];
		data.Parts = new List<StageAsset.PartsData> { new StageAsset.PartsData { parts = Define.Parts.Dash, num = 1 } };
		GameManager.NextStageNo = 3;
		Application.LoadLevel("game");
		// Stage 3 is reloaded with a single Dash in stock so the placed conveyor is the only one.
		TestGame.WaitReady();
		TestGame.Do("tap panel_dash\nwait 0.1\ntouch 0 0 0\ntap decide");
		Material belt = GameObject.Find(Define.GO_NAME_PARTS_FIXED).GetComponentInChildren<TexAnimConveyor>().GetComponent<MeshRenderer>().material;
		float y = belt.GetTextureOffset("_MainTex").y;
		EngineHost.Step(30);
		// 30 steps (0.5 s) move the belt's texture offset by 0.5, one unit a second.
		Assert.Equal(y + 0.5f, belt.GetTextureOffset("_MainTex").y, 3);

		GameObject flash = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(Define.PATH_PREFAB_TUTORIAL_BLOCK), Vector3.zero, Quaternion.identity);
		Material tile = flash.transform.FindChild("mesh").GetComponent<MeshRenderer>().material;
		EngineHost.Step(15);
		Assert.Equal(0.25f, tile.color.a, 2);
		EngineHost.Step(15);
		// The tutorial tile's alpha rises one unit a second: 0.25 after 15 steps, 0.5 after 30.
		Assert.Equal(0.5f, tile.color.a, 2);
	}

	[Fact]
	public void UnplacedBehavioursCountFramesPulseAndLetTouchesThrough()
	{
		TestGame.Start("title");
		// The probe sits under the UI so the tap at the end can reach it; none of these behaviours
		// is placed in any scene.
		GameObject probe = EngineHost.CreateChild(TestGame.Find("ui"), "probe", true);
		probe.AddComponent<MeshRenderer>().material = new Material("probe");
		Fps fps = probe.AddComponent<Fps>();
		MaterialMoving moving = probe.AddComponent<MaterialMoving>();
		bool clicked = false;
		probe.AddComponent<IgnoreTouch>().onClick.AddListener(() => clicked = true);
		EngineHost.Step(31);
		Material mat = probe.GetComponent<MeshRenderer>().material;
		// Alpha is 0.5 + sin(3t) / 2, wrapping at pi.
		Assert.Equal(0.5f + Mathf.Sin(31f / 20f) * 0.5f, mat.color.a, 2);
		EngineHost.Step(32);
		// At 63 steps 3t = 3.15, just past pi, so the phase wraps to about 0.008 and alpha sits
		// just above 0.5.
		Assert.InRange(mat.color.a, 0.5f, 0.6f);
		// The second half-second window: 30 frames.
		Assert.Equal("fps:60.00", typeof(Fps).GetField("_View", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fps));
		UnityEngine.Object.Destroy(moving);
		EngineHost.Step();
		// Once MaterialMoving is destroyed, the alpha is back at 1 by the next step.
		Assert.Equal(1f, mat.color.a);
		TestGame.Do("tap probe");
		// IgnoreTouch lets the tap through without firing its onClick listener.
		Assert.False(clicked);
	}
}
