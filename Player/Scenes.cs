// The Player's scene side: what Unity's scene files hold. Each builder makes the object tree of one scene with
// the names the game's code looks up, puts the game's components on it, sets their inspector fields and wires
// each button to the handler the game has for it. Awake runs when a builder returns, as at a Unity scene load.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// Boot registers each builder by name, and the builder runs when that scene opens. Every
	/// builder calls Common first, so the fade, main and managers objects exist before the scene's
	/// own objects.
	/// </summary>
	public static class Scenes
	{
		/// <summary>Loads the data and prefabs, registers the three scenes and opens the first (the title at a start).</summary>
		public static void Boot(string first = "title")
		{
			// Load comes first, so prefabs are registered and Assets.Stages and Assets.Answers are
			// filled before any builder runs.
			Assets.Load();
			EngineHost.RegisterScene("title", Title);
			EngineHost.RegisterScene("stage_select", StageSelect);
			EngineHost.RegisterScene("game", Game);
			// first must be one of the three names registered just above.
			EngineHost.OpenScene(first);
		}

		// ------------------------------------------------------------------------------------------------
		// UI helpers
		// ------------------------------------------------------------------------------------------------
		/// <summary>A UI node (RectTransform) under parent.</summary>
		public static GameObject Node(GameObject parent, string name, bool active = true)
		{
			// The true argument asks for a UI node. SetActive(false) hides the node together with
			// everything built under it.
			GameObject go = EngineHost.CreateChild(parent, name, true);
			go.SetActive(active);
			return go;
		}

		public static Text Label(GameObject parent, string name, string text)
		{
			Text label = Node(parent, name).AddComponent<Text>();
			label.text = text;
			return label;
		}

		/// <summary>
		/// An inactive button is still built and wired; it is only hidden.
		/// </summary>
		public static Button Press(GameObject parent, string name, UnityAction onClick, bool active = true)
		{
			Button button = Node(parent, name, active).AddComponent<Button>();
			button.onClick.AddListener(onClick);
			return button;
		}

		/// <summary>
		/// Used only on nodes made by Node or Label, which carry the RectTransform this reads.
		/// </summary>
		static RectTransform Sized(GameObject go, float width, float height)
		{
			RectTransform rect = go.GetComponent<RectTransform>();
			rect.sizeDelta = new Vector2(width, height);
			return rect;
		}

		/// <summary>The objects every scene has: fade, start-up, save, sound and analytics.</summary>
		static GameObject Common()
		{
			// Both are root objects, apart from the managers tree.
			new GameObject("fade").AddComponent<FadeManager>();
			new GameObject("main").AddComponent<global::Main>();
			GameObject managers = new GameObject("managers");
			SaveManager save = managers.AddComponent<SaveManager>();
			// Config and each slot of the Stage array are set to fresh objects. The array's length
			// comes from SaveManager itself.
			save.Config = new SaveManager.ConfigData();
			for (int i = 0; i < save.Stage.Length; i++)
			{
				save.Stage[i] = new SaveManager.StageData();
			}
			SoundManager sound = managers.AddComponent<SoundManager>();
			// A linear curve from 0 to 1.
			sound.BgmCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			EngineHost.CreateChild(managers, "bgm").AddComponent<AudioSource>();
			GameObject se = EngineHost.CreateChild(managers, "se");
			// One AudioSource is added per value of SoundManager.Se; only the count of values
			// matters. The i-th source therefore matches the enum's i-th value, which is how
			// Shell.Show reads them back.
			foreach (SoundManager.Se unused in Enum.GetValues(typeof(SoundManager.Se)))
			{
				se.AddComponent<AudioSource>();
			}
			CGoogleAnalytics ga = managers.AddComponent<CGoogleAnalytics>();
			ga.appname = Define.APP_NAME;
			ga.profileId = "UA-PLAYER";
			// The Analytics component is given the configured CGoogleAnalytics on the same object.
			managers.AddComponent<Analytics>().ga = ga;
			return managers;
		}

		static GameObject Camera(GameObject parent)
		{
			// With no parent, the camera is a root object. The game scene passes its pivot
			// instead, so the camera turns with it.
			GameObject cam = parent == null ? new GameObject("Main Camera") : EngineHost.CreateChild(parent, "Main Camera");
			cam.AddComponent<Camera>();
			return cam;
		}

		/// <summary>A screen-space canvas in front of the camera, so buttons stay where they are seen when the camera turns.</summary>
		static GameObject Canvas(GameObject camera, string name)
		{
			// The canvas sits one unit in front of the camera, along its local z axis.
			GameObject canvas = Node(camera, name);
			canvas.transform.localPosition = new Vector3(0f, 0f, 1f);
			canvas.AddComponent<Canvas>();
			return canvas;
		}

		// ------------------------------------------------------------------------------------------------
		// title
		// ------------------------------------------------------------------------------------------------
		static void Title()
		{
			Common();
			GameObject ui = Canvas(Camera(null), "ui");
			// The Title component lives on the canvas, and each button below calls one of its
			// handlers.
			global::Title title = ui.AddComponent<global::Title>();
			Node(ui, "logo").AddComponent<Logo>();
			Press(ui, "btn_start", title.OnStart);
			Press(ui, "btn_wall", title.OnWallAd);
			// Built by hand, not with Press, because the handler belongs to the BGMSetting on the
			// button's own object. So the button has to exist before the listener can be added.
			Button bgm = Node(ui, "btn_bgm").AddComponent<Button>();
			BGMSetting setting = bgm.gameObject.AddComponent<BGMSetting>();
			setting.Image = bgm.gameObject.AddComponent<RawImage>();
			setting.BgmOn = Assets.Blank("bgm_on");
			setting.BgmOff = Assets.Blank("bgm_off");
			bgm.onClick.AddListener(setting.OnClick);
			// The share menu is built before btn_share, whose click opens it.
			ShareMenu share = Node(ui, "share").AddComponent<ShareMenu>();
			Press(ui, "btn_share", share.OpenMenu);
			ShareButtons(share);
			Press(ui, "debug_init", title.DebugSaveInit);
			Press(ui, "debug_open", title.DebugSaveAllOpen);
			Press(ui, "debug_clear", title.DebugSaveAllClear);
		}

		static void ShareButtons(ShareMenu share)
		{
			// The background and the menu both start hidden. The five buttons inside the menu are
			// wired to the ShareMenu.
			share.Bg = Node(share.gameObject, "bg", false);
			share.Menu = Node(share.gameObject, "menu", false);
			Press(share.Menu, "twitter", share.Twitter);
			Press(share.Menu, "line", share.Line);
			Press(share.Menu, "facebook", share.Facebook);
			Press(share.Menu, "instagram", share.Instagram);
			Press(share.Menu, "close", share.CloseMenu);
		}

		// ------------------------------------------------------------------------------------------------
		// stage_select
		// ------------------------------------------------------------------------------------------------
		static void StageSelect()
		{
			Common();
			GameObject ui = Canvas(Camera(null), "ui");
			global::StageSelect select = ui.AddComponent<global::StageSelect>();
			GameObject frame = Node(ui, "frame");
			// The scroll rect's content is "context", which StageSelect also holds as its scroll
			// view context. The pages are built as children of that node.
			CustomScrollRect scroll = Node(frame, "scroll").AddComponent<CustomScrollRect>();
			GameObject context = Node(scroll.gameObject, "context");
			scroll.content = context.GetComponent<RectTransform>();
			select.ScrollViewContext = context.transform;
			select.ScrollBar = Node(frame, "scrollbar").AddComponent<Scrollbar>();
			select.PageButton = Node(ui, "page_button");
			// Four pages side by side, each one screen width right of the last. For example, page
			// 2 sits at x = 2 * BASE_SCREEN_WIDTH.
			for (int i = 0; i < 4; i++)
			{
				Node(context, "page" + i).transform.localPosition = new Vector3(i * Define.BASE_SCREEN_WIDTH, 0f, 0f);
				// page copies i, so each lambda keeps its own number. Capturing the loop variable
				// i would give every button its final value, 4.
				int page = i;
				GameObject button = Press(select.PageButton, "page" + i, () => select.OnPageButton(page)).gameObject;
				// Shell.Show finds the current page from whichever page button has an active "on"
				// child.
				Node(button, "on");
				Node(button, "off");
			}
			Press(ui, "btn_top", select.OnTouchTop);
			Press(ui, "btn_ext", select.OnTouchExt);
			// The confirm window starts hidden; its title label, OK and close buttons, and a
			// hidden "not_ad" panel are built inside it.
			select.MenuConfirm = Node(ui, "menu_confirm", false);
			select.TextTitle = Label(select.MenuConfirm, "title", "");
			Press(select.MenuConfirm, "btn_ok", select.OnTouchStageOK);
			Press(select.MenuConfirm, "btn_close", select.OnTouchStageClose);
			select.NotAdPanel = Node(select.MenuConfirm, "not_ad", false);
			select.MenuExt = Node(ui, "menu_ext", false);
			for (int i = 0; i < 4; i++)
			{
				// The same copy as page, so charge0 to charge3 pass 0 to 3.
				int index = i;
				Press(select.MenuExt, "charge" + i, () => select.OnCharges(index));
			}
			Press(select.MenuExt, "share", select.OnShareTwitter);
			Press(select.MenuExt, "movie", select.OnPlayMovie);
			Press(select.MenuExt, "review", select.OnReview);
			Press(select.MenuExt, "close", select.OnTouchExtClose);
		}

		// ------------------------------------------------------------------------------------------------
		// game
		// ------------------------------------------------------------------------------------------------
		static void Game()
		{
			// TutorialManager comes first: the others read IsTutorial in their Start.
			GameObject managers = Common();
			TutorialManager tutorial = managers.AddComponent<TutorialManager>();
			managers.AddComponent<HistoryManager>();
			managers.AddComponent<PartsPrefabManager>();
			// The GameManager gets the ScriptableObjects that Assets.Load filled. StageNo starts
			// at 1.
			GameManager game = managers.AddComponent<GameManager>();
			game.StageData = Assets.Stages;
			game.ClearData = Assets.Answers;
			game.StageNo = 1;

			// Builds the stage floor and walls before the camera and HUD.
			Board();

			// Camera on a pivot over the board's centre; CameraControll turns the pivot.
			GameObject pivot = new GameObject("camera");
			// The pivot sits over the board's centre with a 45° yaw, so the view looks across the
			// board diagonally.
			pivot.transform.position = new Vector3(Define.FLOOR_X * 0.5f, 0f, Define.FLOOR_Y * 0.5f);
			pivot.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
			CameraControll control = pivot.AddComponent<CameraControll>();
			GameObject cam = Camera(pivot);
			// The offset (0, 9, -9) has equal height and back distance. So a 45° pitch aims the
			// camera straight at the pivot, about 12.7 units away (the square root of 162).
			cam.transform.localPosition = new Vector3(0f, 9f, -9f);
			cam.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
			control.Camera = cam.GetComponent<Camera>();
			// The tutorial shares the same CameraControll.
			tutorial.CameraCtrl = control;

			GameObject hud = Canvas(cam, "hud");
			// Kept for the Hint, which is wired near the end.
			Canvas canvas = hud.GetComponent<Canvas>();

			// Header, stage number and footer; their heights are what the hint capture leaves out.
			GameObject header = Node(hud, "header");
			Sized(header, 1080f, 150f);
			tutorial.ButtonReturn = Press(header, "btn_return", game.OnReturn);
			Text number = Label(hud, "stage_no", "WORLD ");
			Sized(number.gameObject, 1080f, 100f);
			number.gameObject.AddComponent<StageNumber>();
			GameObject footer = Node(hud, "footer");
			Sized(footer, 1080f, 300f);

			GameObject select = Node(footer, "parts_select");
			game.PartsPanelSelect = select;
			Press(select, "btn_delete", game.OnDelete);
			// Every Define.Parts value from HalfSlope to Switch, in declaration order, gets a
			// panel. Values outside that range get none.
			for (Define.Parts kind = Define.Parts.HalfSlope; kind <= Define.Parts.Switch; kind++)
			{
				PartsPanel(select, kind);
			}
			History<UndoButton>(footer, "undo");
			History<RedoButton>(footer, "redo");

			// The operate panel (closed) and the 3D preview beside it.
			PartsPanelMesh preview = new GameObject("parts_preview").AddComponent<PartsPanelMesh>();
			// Sized by Max and indexed by the enum value. Slots outside HalfSlope..Switch stay
			// null.
			preview.PartsMesh = new GameObject[(int)Define.Parts.Max];
			for (Define.Parts kind = Define.Parts.HalfSlope; kind <= Define.Parts.Switch; kind++)
			{
				preview.PartsMesh[(int)kind] = EngineHost.CreateChild(preview.gameObject, kind.ToString());
				preview.PartsMesh[(int)kind].SetActive(false);
			}
			PartsPanelOperate operate = Node(hud, "parts_operate").AddComponent<PartsPanelOperate>();
			game.PartsPanelOperate = operate;
			operate.PanelMesh = preview;
			operate.Arrow = Node(operate.gameObject, "arrow").AddComponent<RawImage>();
			// One button for each Direction from Down up to, but not including, Max. Each is named
			// after the lowercased value; for example, Down gives "arrow_down".
			for (Define.Direction dir = Define.Direction.Down; dir < Define.Direction.Max; dir++)
			{
				int value = (int)dir;
				Press(operate.gameObject, "arrow_" + dir.ToString().ToLowerInvariant(), () => operate.OnTouchArrow(value));
			}
			Press(operate.gameObject, "decide", operate.OnTouchDecide);
			Press(operate.gameObject, "cancel", operate.OnTouchCancel);
			Press(operate.gameObject, "move", operate.OnTouchMove);
			// Deactivated only after its children and wiring are in place.
			operate.gameObject.SetActive(false);

			// Windows.
			Hint hint = Node(hud, "hint").AddComponent<Hint>();
			game.Hint = hint;
			// The screenshot window is created hidden, and the round start, reset, hint and
			// screenshot buttons are wired to their handlers.
			ScreenShot shot = Node(hud, "screenshot", false).AddComponent<ScreenShot>();
			Circle(hud, "btn_start", game.OnStart);
			Circle(hud, "btn_reset", game.OnReset);
			Circle(hud, "btn_hint", hint.OnHint);
			Circle(hud, "btn_screenshot", shot.OnOpen);
			// The debug buttons step to the previous or next stage.
			Press(hud, "debug_prev", game.PrevStage);
			Press(hud, "debug_next", game.NextStage);

			control.Stick = Node(hud, "stick");
			// Shell.Show reports "arrow" when this first child of the stick is active, and
			// "natural" otherwise.
			Node(control.Stick, "stick", false);
			Node(control.Stick, "natural").AddComponent<RawImage>();
			// The drag area forwards drag and release events to the camera control, which turns
			// the pivot.
			GUIEvent drag = Node(hud, "drag_area").AddComponent<GUIEvent>();
			drag.eventBeginDrag.AddListener(control.OnDragStart);
			drag.eventDrag.AddListener(control.OnDrag);
			drag.eventEndDrag.AddListener(control.OnDragEnd);
			drag.eventPointerUp.AddListener(control.OnTouchUp);

			tutorial.TextPanel = Node(hud, "tutorial_text").AddComponent<TutorialText>();
			Label(tutorial.TextPanel.gameObject, "text", "");
			tutorial.TextPanel.Arrow = Node(tutorial.TextPanel.gameObject, "arrow", false);
			// The red tutorial marks all start hidden.
			tutorial.ButtonStartRed = Node(hud, "red_start", false);
			tutorial.RedPartsPanel = Node(hud, "red_parts", false);
			tutorial.RedArrow = Node(hud, "red_arrow", false);
			tutorial.RedClose = Node(hud, "red_close", false);
			tutorial.RedNextWorld = Node(hud, "red_next", false);

			Clear clear = Node(hud, "clear").AddComponent<Clear>();
			game.ClearObject = clear;
			clear.SS = shot;
			clear.SelectPanel = Node(clear.gameObject, "select");
			// The select panel starts shown and the wait panel hidden. Play starts not
			// interactable.
			clear.NextStageButton = Press(clear.SelectPanel, "next", clear.OnNext);
			clear.StageSelect = Press(clear.SelectPanel, "stage_select", clear.OnStageSelect);
			clear.Close = Press(clear.SelectPanel, "close", clear.OnClose);
			clear.SSBtn = Press(clear.SelectPanel, "ss", clear.OnScreenShot);
			clear.WaitPanel = Node(clear.gameObject, "wait", false);
			clear.Gauge = Node(clear.WaitPanel, "gauge").AddComponent<Slider>();
			clear.Percent = Label(clear.WaitPanel, "percent", "");
			clear.TextWaiting = Label(clear.WaitPanel, "waiting", "");
			clear.TextComplate = Label(clear.WaitPanel, "complete", "COMPLETE");
			clear.PlayButton = Press(clear.WaitPanel, "play", clear.OnPlay);
			clear.PlayButton.interactable = false;
			clear.gameObject.SetActive(false);

			Failed failed = Node(hud, "failed").AddComponent<Failed>();
			game.FailedObject = failed;
			Press(failed.gameObject, "close", failed.OnClose);
			Press(failed.gameObject, "retry", failed.OnRetry);
			// Its hint button calls the same handler as the HUD's round hint button.
			failed.Hint = Press(failed.gameObject, "hint", hint.OnHint);
			failed.gameObject.SetActive(false);

			// The Hint is wired only now, because hint.Failed needs the failed window built above.
			hint.Hud = canvas;
			hint.Header = header.GetComponent<RectTransform>();
			hint.StageNumber = number.GetComponent<RectTransform>();
			hint.Footer = footer.GetComponent<RectTransform>();
			hint.Failed = failed.gameObject;
			hint.Bg = Node(hint.gameObject, "bg", false);
			hint.Step1 = Node(hint.gameObject, "step1", false);
			Press(hint.Step1, "watch", hint.OnWatch);
			Press(hint.Step1, "close", hint.OnClose);
			hint.Step2 = Node(hint.gameObject, "step2", false);
			hint.MovieText = Label(hint.Step2, "count", "");
			hint.Step3 = Node(hint.gameObject, "step3", false);
			hint.Image = Node(hint.Step3, "answer").AddComponent<Image>();
			// The answer image is 540 by 540.
			Sized(hint.Image.gameObject, 540f, 540f);
			Press(hint.Step3, "close", hint.OnClose);

			shot.gameObject.AddComponent<ShareMenu>();
			Node(shot.gameObject, "share");
			// AdHeader is the same header rect that the Hint uses.
			shot.Image = Node(shot.gameObject, "image").AddComponent<Image>();
			shot.AdHeader = header.GetComponent<RectTransform>();
			Press(shot.gameObject, "close", shot.OnClose);
			Press(shot.gameObject, "save", shot.OnSave);
			Press(shot.gameObject, "twitter", shot.OnTwitter);
			Press(shot.gameObject, "line", shot.OnLine);
			Press(shot.gameObject, "facebook", shot.OnFacebook);
			Press(shot.gameObject, "instagram", shot.OnInstagram);

			ReviewDialog review = Node(hud, "review").AddComponent<ReviewDialog>();
			game.Review = review;
			// Box is the review node's own RectTransform. Each side button carries a "text" label
			// that the dialog holds.
			review.Box = review.GetComponent<RectTransform>();
			review.Comment = Label(review.gameObject, "comment", "");
			review.ButtonL = Label(Press(review.gameObject, "left", review.OnLeftButton).gameObject, "text", "");
			review.ButtonR = Label(Press(review.gameObject, "right", review.OnRightButton).gameObject, "text", "");
			Press(review.gameObject, "close", review.OnClose);
			review.gameObject.SetActive(false);

			// The gimmick window starts hidden, with an image, a description label and a close
			// button.
			TutorialGimmick gimmick = Node(hud, "gimmick").AddComponent<TutorialGimmick>();
			game.GimmickTutorial = gimmick;
			gimmick.Image = Node(gimmick.gameObject, "image").AddComponent<RawImage>();
			gimmick.Description = Label(gimmick.gameObject, "description", "");
			Press(gimmick.gameObject, "close", gimmick.OnClose);
			gimmick.gameObject.SetActive(false);
		}

		/// <summary>The stage: floor tiles and the two walls of tiles two heights tall.</summary>
		static void Board()
		{
			GameObject stage = new GameObject(Define.GO_NAME_STAGE);
			GameObject floor = EngineHost.CreateChild(stage, "floor");
			for (int x = 0; x < Define.FLOOR_X; x++)
			{
				for (int y = 0; y < Define.FLOOR_Y; y++)
				{
					// Tiles are named from their indices. For example, x = 3 and y = 4 gives
					// "Floor_normal34" at (3, 0, 4).
					Tile(floor, string.Format("Floor_normal{0}{1}", x, y), new Vector3(x, 0f, y));
				}
			}
			foreach (bool left in new[] { true, false })
			{
				GameObject wall = EngineHost.CreateChild(stage, left ? "wall_left" : "wall_right");
				// The left wall runs along the board's far z edge. The right wall starts at the
				// far corner and, turned 90° in yaw, runs with its local x toward −z.
				wall.transform.position = left ? new Vector3(0f, 0f, Define.FLOOR_Y) : new Vector3(Define.FLOOR_X, 0f, Define.FLOOR_Y);
				wall.transform.rotation = Quaternion.Euler(0f, left ? 0f : 90f, 0f);
				for (int x = 0; x < Define.FLOOR_X; x++)
				{
					// k runs from 0 to STAGE_H / 2 inclusive, using integer division.
					for (int k = 0; k <= Define.STAGE_H / 2; k++)
					{
						Tile(wall, string.Format("wall{0}{1}", x, k), new Vector3(x, k, 0f));
					}
				}
			}
		}

		static void Tile(GameObject parent, string name, Vector3 local)
		{
			GameObject tile = EngineHost.CreateChild(parent, name);
			tile.transform.localPosition = local;
			// Each tile has its own material named after the tile, and a StageMaterialController
			// of the default type.
			tile.AddComponent<MeshRenderer>().material = new Material(name);
			tile.AddComponent<StageMaterialController>();
		}

		static void PartsPanel(GameObject parent, Define.Parts kind)
		{
			// Named after the lowercased enum value. The panel takes pointer down, up and exit
			// through a GUIEvent rather than the Button's click.
			GameObject node = Node(parent, "panel_" + kind.ToString().ToLowerInvariant());
			global::PartsPanel panel = node.AddComponent<global::PartsPanel>();
			panel.Parts = kind;
			node.AddComponent<RawImage>();
			node.AddComponent<Button>();
			GUIEvent events = node.AddComponent<GUIEvent>();
			events.eventPointerDown.AddListener(panel.OnTouchDown);
			events.eventPointerUp.AddListener(panel.OnTouchRelease);
			events.eventPointerExit.AddListener(panel.OnPointerExit);
			Label(node, "num", "");
			Node(node, "mesh");
			Node(node, "disable", false);
		}

		static void History<T>(GameObject parent, string name) where T : MonoBehaviour
		{
			GameObject node = Node(parent, name);
			Button button = node.AddComponent<Button>();
			RawImage image = node.AddComponent<RawImage>();
			Text back = Label(node, "text", "");
			GameObject red = Node(node, "red", false);
			// T only selects the branch: any T other than UndoButton gets a RedoButton.
			if (typeof(T) == typeof(UndoButton))
			{
				UndoButton undo = node.AddComponent<UndoButton>();
				undo.Image = image; undo.TextBack = back; undo.TutorialPanel = red;
				button.onClick.AddListener(undo.OnTouch);
			}
			else
			{
				RedoButton redo = node.AddComponent<RedoButton>();
				redo.Image = image; redo.TextBack = back; redo.TutorialPanel = red;
				button.onClick.AddListener(redo.OnTouch);
			}
		}

		/// <summary>A round HUD button; its first child marks the centre of its hit circle.</summary>
		static void Circle(GameObject parent, string name, UnityAction onClick)
		{
			GameObject node = Node(parent, name);
			// Made before anything else on the node, so it is the node's first child.
			Node(node, "center");
			node.AddComponent<CircleButton>().onClick.AddListener(onClick);
		}
	}
}
