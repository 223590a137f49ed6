/*
 * Runs one puzzle stage as a singleton component. Awake settles the stage number, which can be
 * carried over a scene reload in the static NextStageNo, and then calls Reset. Reset rebuilds the
 * scene from the StageAsset entry: it copies the parts inventory, creates the start, stage blocks,
 * tunnels, goal and ball, removes wall and floor tiles where needed, and builds the floor grid.
 * Update runs whichever step _Update holds, and these steps hand over from answer generation to
 * tutorial checks to idle waiting. Occupancy of the board is kept in _Object, a list of SetData
 * keyed by x, y and h, in which parts that are two steps tall or sit above the ground add extra
 * dummy entries for the cells they fill. Button handlers, ball restarts and stage changes all work
 * through this shared state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GameManager : Singleton<GameManager>
{
	/// <summary> ステージ情報 </summary>
	public StageAsset StageData;
	/// <summary>
	/// Index into StageData.Stage; Awake replaces it with NextStageNo when one is set, and values
	/// above Define.MAX_STAGE mark a bonus stage.
	/// </summary>
	public int StageNo;

	[Button("Jump", "移動")]
	public int JumpButton;

	/// <summary>
	/// Static, so it outlives the Application.LoadLevel reload that NextStage, PrevStage and Jump
	/// trigger; -1 keeps the StageNo set in the inspector.
	/// </summary>
	[NonSerialized]
	public static int NextStageNo = -1;

	public ClearAsset ClearData;

	/// <summary> パーツ一覧 </summary>
	public List<PartsData> PartsList { get; private set; }

	/// <summary> 床情報 </summary>
	public Define.Floor[,] Floor { get; private set; }

	/// <summary> ヒント </summary>
	public Hint Hint;

	/// <summary> クリア </summary>
	public Clear ClearObject;
	/// <summary> 失敗 </summary>
	public Failed FailedObject;

	public TutorialGimmick GimmickTutorial;

	/// <summary>
	/// While true, IsEnableButton is false and OnReset does nothing.
	/// </summary>
	public bool IsGUI { get; set; }

	public ReviewDialog Review;

	public Define.StageColor StageColor { get; private set; }

	/// <summary>
	/// パーツ情報
	/// </summary>
	private StageAsset.StageData _CurrentStage;

	/// <summary>
	/// 配置物リスト
	/// </summary>
	private List<SetData> _Object;

	/// <summary>
	/// 選択中オブジェクト
	/// </summary>
	private GameObject _SelectingObject;

	/// <summary>
	/// ボール
	/// </summary>
	private Ball _Ball;

	/// <summary>
	/// ボール位置
	/// </summary>
	private Vector3 _PosBall;
	private Define.Direction _DirBall;

	/// <summary>
	/// Set by AddObject and RemoveObject and cleared in LateUpdate, so it reads true only for the
	/// rest of the frame in which the occupancy list changed.
	/// </summary>
	public bool IsChangedObject { get; set; }

	/// <summary>
	/// ゴールコンポーネント
	/// </summary>
	private PartsGoal _GoalComp;

	/// <summary>
	/// 開幕ゴールのアニメーション
	/// </summary>
	private Animation _GoalAnimation;

	/// <summary>
	/// 選択中のパーツインデックス
	/// </summary>
	private int _IndexPartsList = -1;

	/// <summary>
	/// ゴールオープン
	/// </summary>
	private bool _OpenedGoal = true;

	/// <summary>
	/// トンネル情報
	/// </summary>
	private TunnelData[] _Tunnel;

	/// <summary>
	/// 開始したかどうか
	/// </summary>
	private bool _IsStart = false;

	/// <summary>
	/// ボール配置ボタン制御クラス
	/// </summary>
	private PartsReplaceControler _Replace;

	/// <summary>
	/// 更新
	/// </summary>
	private Action _Update;

	public bool IsMoveCamera { get; set; }

	/// <summary>
	/// クリア解析フラグ
	/// </summary>
	private bool _IsClearAnalytics;

	/// <summary>
	/// すり抜けステージフラグ
	/// </summary>
	public bool IsBonusStage { get; set; }

	public GameObject PartsPanelSelect;

	/// <summary>
	/// Reset cancels this panel when it is active, and StartBall confirms it with OnDecide before
	/// the ball starts.
	/// </summary>
	public PartsPanelOperate PartsPanelOperate;

	//================================================================================
	// EventFunction
	//================================================================================

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		// 最大スクリーンサイズ設定
		float scale = Define.BASE_SCREEN_HEIGHT / Screen.height;
		// Only scales down: screens taller than 1920 px render at 1920 px height, and shorter
		// screens keep native resolution.
		if( scale > 1.0f )
		{
			scale = 1.0f;
		}

		// Both sides are scaled by the same factor and then cut to whole pixels, which keeps the
		// aspect ratio to within one pixel.
		int width = (int)( Screen.width * scale );
		int height = (int)( Screen.height * scale );

		// Asks for fullscreen at the scaled size with a 60 Hz refresh rate.
		Screen.SetResolution(width, height, true, 60);
		Application.targetFrameRate = 60;

		// NextStage, PrevStage and Jump set this just before reloading the scene.
		if (NextStageNo != -1)
		{
			StageNo = NextStageNo;
		}

		this.IsBonusStage = false;
		// Bonus stages take a separate path in UpdateCreateAnswer that skips the hint and the
		// gimmick tutorial check.
		if(this.StageNo > Define.MAX_STAGE)
		{
			this.IsBonusStage = true;
		}

		// Cycles the colour by stage: StageNo 1 gives index 0, each following stage moves up by
		// one, and StageNo StageColor.Max + 1 comes back to 0.
		this.StageColor = (Define.StageColor)((this.StageNo - 1) % (int)Define.StageColor.Max);

		// Must come after StageNo is final, because Reset indexes StageData.Stage with it.
		Reset();
	}

	/// <summary>
	/// Start
	/// </summary>
	private void Start()
	{
		// 答え生成
		_Update = UpdateCreateAnswer;
	}

	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		// Runs the current step; a step that assigns _Update hands over to the new step from the
		// next frame on.
		_Update();
	}

	/// <summary>
	/// LateUpdate
	/// </summary>
	private void LateUpdate()
	{
		// Clears the change flag at the end of every frame, after all Update calls have had a
		// chance to read it.
		IsChangedObject = false;
	}

	/// <summary>
	/// Destroy時
	/// </summary>
	public void OnDestroy()
	{
		Destroy();
	}

	/// <summary>
	/// OnGUI
	/// </summary>
	public void OnGUI()
	{
	}

	// ================================================================================
	// 初期化
	// ================================================================================
	/// <summary>
	/// リセット
	/// </summary>
	public void Reset()
	{
		// Drops any checker or delete controller that is still selected; DestroyObject does
		// nothing for null.
		DestroyObject(Singleton<GameManager>.Instance._SelectingObject);
		Singleton<GameManager>.Instance._SelectingObject = null;
		Singleton<GameManager>.Instance._IndexPartsList = -1;

		// If StageNo is out of range, the method logs and stops here: the old stage objects stay,
		// and no history entry is pushed.
		if( Singleton<GameManager>.Instance.StageNo >= Singleton<GameManager>.Instance.StageData.Stage.Count ||
		    Singleton<GameManager>.Instance.StageNo < 0 )
		{
			Debug.LogError("StageNo的值不正确");
			return;
		}

		Singleton<GameManager>.Instance._IndexPartsList = -1;
		_Ball = null;
		Singleton<GameManager>.Instance._CurrentStage = Singleton<GameManager>.Instance.StageData.Stage[Singleton<GameManager>.Instance.StageNo];

		// An open operate panel is cancelled before the objects it may refer to are rebuilt.
		if( this.PartsPanelOperate.gameObject.activeSelf )
		{
			this.PartsPanelOperate.OnCancel();
		}

		// Clearing _GoalComp makes CreateGoal treat this as a first build, so it registers the
		// goal dummies into the fresh _Object list.
		_GoalComp = null;
		// オブジェクトリスト作成
		SetObject();

		// ステージのパーツ作成
		CreateStage();
		// CreateTunnel builds tunnels only once, so on later resets this is what returns the
		// existing tunnels to their dimmed, closed look.
		ResetTunnel();

		// 床情報作成
		SetFloor();

		// 履歴プッシュ
		Singleton<HistoryManager>.Instance.Push();

		// Lets StartBall run again.
		_IsStart = false;
	}

	/// <summary>
	/// 待ち
	/// </summary>
	private void UpdateWait()
	{

	}

	/// <summary>
	/// 答え生成
	/// </summary>
	private void UpdateCreateAnswer()
	{
		{
			// Runs on the first frame only, because every path below replaces _Update, so the Play
			// event is sent once per scene load.
			string stageName = Define.StageName(this.StageNo);
			Singleton<Analytics>.Instance.SendEvent("Play", "play", stageName, 0);
		}
		Singleton<Analytics>.Instance.SendScreen("Game");

		// With no Hint, UpdateWaitAnswer fades in on the next frame.
		if (this.Hint == null)
		{
			_Update = UpdateWaitAnswer;
			return;
		}

		// Snaps to black with zero duration unless the screen is already faded out; it stays black
		// until a later BlackIn.
		if (Singleton<FadeManager>.Instance.GetFade() != FadeManager.Fade.FadeOut)
		{
			Singleton<FadeManager>.Instance.BlackOut(0f, null);
		}

		// Bonus stages fade in right away and go straight to idle, with no hint generation and no
		// gimmick tutorial check.
		if(this.IsBonusStage)
		{
			Singleton<SoundManager>.Instance.PlayBgm(0.5f);
			Singleton<FadeManager>.Instance.BlackIn(0.5f, () => {
				Singleton<TutorialManager>.Instance.Run();
				Advertising.ShowAdGenHeader();
			});
			this._Update = UpdateWait;
		}
		else
		{
			// Clear data is loaded before the hint starts; UpdateWaitAnswer then polls
			// Hint.AnswerTex every frame.
			this.ClearData.Load();
			this.Hint.OnStart();
			_Update = UpdateWaitAnswer;
		}
	}

	/// <summary>
	/// 答え出力完了待ち
	/// </summary>
	private void UpdateWaitAnswer()
	{
		// Same fade-in and tutorial start as the answer-ready branch, minus the extra Reset.
		if (this.Hint == null)
		{
			Singleton<SoundManager>.Instance.PlayBgm(0.5f);
			Singleton<FadeManager>.Instance.BlackIn(0.5f, () => {
				Singleton<TutorialManager>.Instance.Run();
				Advertising.ShowAdGenHeader();
			});
			_Update = UpdateCheckTutorial;
			return;
		}

		// 答え出力終わったら初期化
		if (this.Hint.AnswerTex != null)
		{
			// Rebuilds the stage from data once the answer texture exists and before the fade-in
			// shows it.
			Reset();

			Singleton<SoundManager>.Instance.PlayBgm(0.5f);
			Singleton<FadeManager>.Instance.BlackIn(0.5f, () => {
				Singleton<TutorialManager>.Instance.Run();
				Advertising.ShowAdGenHeader();
			});
			_Update = UpdateCheckTutorial;
		}
	}

	/// <summary>
	/// Runs once. The next step defaults to UpdateWait. If StageNo is listed in
	/// GIMMICK_TUTORIAL_STAGE_NO and that slot's flag in the saved config is still false, it opens
	/// the tutorial for that slot, marks the slot as seen in memory and waits for the tutorial to
	/// close. The break means only the first matching slot is looked at.
	/// </summary>
	private void UpdateCheckTutorial()
	{
		_Update = UpdateWait;
		for (int i = 0; i < Define.GIMMICK_TUTORIAL_STAGE_NO.Length; ++i)
		{
			if (Define.GIMMICK_TUTORIAL_STAGE_NO[i] == this.StageNo)
			{
				if (Singleton<SaveManager>.Instance.Config.IsGimmickTutorial[i] == false)
				{
					this.GimmickTutorial.OnOpen(i);
					_Update = UpdateWaitGimmickTutorial;
					Singleton<SaveManager>.Instance.Config.IsGimmickTutorial[i] = true;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Stays in this step until the tutorial window deactivates its own GameObject.
	/// </summary>
	private void UpdateWaitGimmickTutorial()
	{
		if (this.GimmickTutorial.gameObject.activeSelf == false)
		{
			_Update = UpdateWait;
		}
	}



	/// <summary>
	/// ステージパーツ作成
	/// </summary>
	private void CreateStage()
	{
		StageAsset.StageData stage = _CurrentStage;

		// Copies each entry, so placing and erasing parts changes these copies and the asset's
		// counts stay the same for the next Reset.
		Singleton<GameManager>.Instance.PartsList = new List<PartsData>();
		foreach( var parts in _CurrentStage.Parts )
		{
			var partsData = new PartsData();
			partsData.num = parts.num;
			partsData.parts = parts.parts;
			Singleton<GameManager>.Instance.PartsList.Add(partsData);
		}

		GameObject go;

		// ボール削除
		go = GameObject.Find(Define.GO_NAME_BALL);
		// Destroy is deferred, but DestroyObject renames the object first, so the Find calls that
		// follow and the new objects of the same name do not pick up the old ones.
		DestroyObject(go);

		// スタート・ゴール削除
		go = GameObject.Find(Define.GO_PATH_START_LEFT);
		DestroyObject(go);
		go = GameObject.Find(Define.GO_PATH_START_RIGHT);
		DestroyObject(go);
		go = GameObject.Find(Define.GO_PATH_GOAL);
		DestroyObject(go);

		// パーツ削除
		go = GameObject.Find(Define.GO_NAME_PARTS_DUMMY);
		DestroyObject(go);

		go = GameObject.Find(Define.GO_NAME_PARTS_FIXED);
		DestroyObject(go);

		GameObject objStart = Resources.Load(Define.PATH_PREFAB_START) as GameObject;
		// The position is given in world terms, but SetParent with false below keeps it as a local
		// offset under the wall root.
		GameObject obj = Instantiate(objStart,
									new Vector3(stage.Start.x, stage.Start.y * 0.5f, -0.1f),
									Quaternion.identity) as GameObject;
		obj.name = Define.GO_NAME_START;
		StartController start = obj.GetComponent<StartController>();
		if(start != null)
		{
			// Gets the raw start height in half-block steps, not the halved world height.
			start.Height = stage.Start.y;
		}

		// スタート作成
		if( stage.Start.left )
		{
			// A wall tile spans two height steps, so a start at height y removes tile y / 2 and,
			// for odd y, also tile y / 2 + 1; for example, y = 3 removes tiles 1 and 2, and y = 2
			// removes only tile 1.
			string path = string.Format(Define.GO_PATH_WALL_LEFT, stage.Start.x, stage.Start.y / 2);
			GameObject w = GameObject.Find(path);
			if( w != null )
			{
				DestroyObject(w);
			}

			if (stage.Start.y % 2 == 1)
			{
				path = string.Format(Define.GO_PATH_WALL_LEFT, stage.Start.x, stage.Start.y / 2 + 1);
				w = GameObject.Find(path);
				if (w != null)
				{
					DestroyObject(w);
				}
			}

			w = GameObject.Find(Define.GO_PATH_ROOT_WALL_LEFT);
			obj.transform.SetParent(w.transform, false);

			// On the left wall, the grid x runs along world x, and the ball sits half a unit into
			// the cell at the start height.
			_PosBall = w.transform.position + new Vector3( stage.Start.x + 0.5f, stage.Start.y * 0.5f, 0.25f );
			_DirBall = Define.Direction.Down;
		}
		else
		{
			string path = string.Format(Define.GO_PATH_WALL_RIGHT, stage.Start.x, stage.Start.y / 2);
			GameObject w = GameObject.Find(path);
			if (w != null)
			{
				DestroyObject(w);
			}

			if (stage.Start.y % 2 == 1)
			{
				path = string.Format(Define.GO_PATH_WALL_RIGHT, stage.Start.x, stage.Start.y / 2 + 1);
				w = GameObject.Find(path);
				if (w != null)
				{
					DestroyObject(w);
				}
			}

			w = GameObject.Find(Define.GO_PATH_ROOT_WALL_RIGHT);
			obj.transform.SetParent(w.transform, false);

			// On the right wall, the grid x runs along negative world z, so start.x = 2 puts the
			// ball at z offset -2.5 from the wall root.
			_PosBall = w.transform.position + new Vector3( 0.25f, stage.Start.y * 0.5f, -stage.Start.x - 0.5f );
			_DirBall = Define.Direction.Left;
		}

		// ステージパーツ作成
		if (stage.StageParts != null && stage.StageParts.Length > 0)
		{
			CreateStageObject();
		}
		// トンネル作成
		if (stage.Tunnel != null && stage.Tunnel.Length > 0)
		{
			CreateTunnel();
		}
		// ゴール作成
		CreateGoal();

		// ボール作成
		CreateBall();
		// Fresh containers for the checker object and the fixed parts; the old ones were destroyed
		// above, and CreateCheckPartsObject and Erase find these by name.
		GameObject parts_dummy = new GameObject(Define.GO_NAME_PARTS_DUMMY);
		GameObject parts_fixed = new GameObject(Define.GO_NAME_PARTS_FIXED);

		// パーツ配置ボタン制御クラス
		GameObject res = Resources.Load(Define.PATH_PREFAB_REPLACE_CTRL) as GameObject;
		GameObject replace = Instantiate(res, Vector3.zero, Quaternion.identity) as GameObject;
		replace.name = Define.GO_NAME_REPLACE_CONTROLLER;

		// The replace controller lives under parts_fixed, and EnableReplace turns it on and off
		// through _Replace.
		_Replace = replace.GetComponent<PartsReplaceControler>();
		_Replace.transform.parent = parts_fixed.transform;
	}

	/// <summary>
	/// 床情報作成
	/// </summary>
	private void SetFloor()
	{
		// Rebuilt on every Reset. Stage floor coordinates outside 0..5 throw
		// IndexOutOfRangeException here.
		Floor = new Define.Floor[Define.FLOOR_X, Define.FLOOR_Y];

		// Clearing every scene floor tile that the grid marks as None is the last step, so
		// SetFloor runs after the stage objects exist.
		StageAsset.StageData stage = _CurrentStage;

		// Two encodings: in the default mode stage.Floor lists holes in an otherwise full floor,
		// and in Insert mode it lists the only tiles that exist.
		if( stage.FloorSetMode != StageAsset.FloorSetMode.Insert )
		{
			// 初期値全部床
			for (int y = 0; y < Define.FLOOR_Y; ++y)
			{
				for (int x = 0; x < Define.FLOOR_X; ++x)
				{
					Floor[x, y] = Define.Floor.Normal;
				}
			}

			foreach (var floor in stage.Floor)
			{
				Floor[floor.x, floor.y] = Define.Floor.None;
			}
		}
		else
		{
			// 初期値全部なし
			for (int y = 0; y < Define.FLOOR_Y; ++y)
			{
				for (int x = 0; x < Define.FLOOR_X; ++x)
				{
					Floor[x, y] = Define.Floor.None;
				}
			}

			foreach (var floor in stage.Floor)
			{
				Floor[floor.x, floor.y] = Define.Floor.Normal;
			}
		}

		// A goal at height 0 or below marks its cell Goal, which IsFloor counts as floor; a raised
		// goal leaves the cell as the mode set it.
		if (stage.Goal.h <= 0)
		{
			Floor[stage.Goal.x, stage.Goal.y] = Define.Floor.Goal;
		}

		for (int y = 0; y < Define.FLOOR_Y; ++y)
		{
			for (int x = 0; x < Define.FLOOR_X; ++x)
			{
				// Scene tiles are found by formatting their grid coordinates into GO_PATH_FLOOR;
				// cells without a scene tile are skipped.
				if (Floor[x, y] == Define.Floor.None)
				{
					string path = string.Format(Define.GO_PATH_FLOOR, x, y);
					GameObject f = GameObject.Find(path);
					if (f != null)
					{
						DestroyObject(f);
					}
				}
			}
		}
	}

	/// <summary>
	/// ボール作成
	/// </summary>
	private void CreateBall()
	{
		// Relies on _PosBall and _DirBall from CreateStage; RestartBall reuses those stored values
		// without recomputing them.
		StageAsset.StageData stage = _CurrentStage;

		GameObject prefab = Resources.Load(Define.PATH_PREFAB_BALL) as GameObject;
		GameObject ball = Instantiate(prefab, _PosBall, Quaternion.identity) as GameObject;
		ball.name = Define.GO_NAME_BALL;
		_Ball = ball.GetComponent<Ball>();
		_Ball.Dir = _DirBall;

		// Grid coordinates for a wall start lie just outside the floor. A left start sits at y =
		// FLOOR_Y. A right start sits at x = FLOOR_X with y mirrored: start.x = 2 gives Y = 6 - 2
		// - 1 = 3.
		if( stage.Start.left )
		{
			_Ball.X = stage.Start.x;
			_Ball.Y = Define.FLOOR_Y;
			_Ball.H = stage.Start.y;
		}
		else
		{
			_Ball.X = Define.FLOOR_X;
			_Ball.Y = Define.FLOOR_Y - stage.Start.x - 1;
			_Ball.H = stage.Start.y;
		}
	}

	/// <summary>
	/// ゴール作成
	/// </summary>
	private void CreateGoal()
	{
		StageAsset.StageData stage = _CurrentStage;

		// Dummies are registered only on the first build after Reset. RestartBall calls this with
		// _GoalComp already set and _Object already holding them; the switch goal, whose old entry
		// RestartBall takes out, is registered again below.
		bool isSetObject = (_GoalComp == null);

		// 削除
		GameObject go = GameObject.Find(Define.GO_PATH_GOAL);
		// The rename in DestroyObject keeps later lookups of the goal path from finding this goal
		// while its destruction is still pending.
		DestroyObject(go);

		// Grid y maps to world z, and each height step is half a world unit.
		Vector3 posGoal = new Vector3(stage.Goal.x, stage.Goal.h * 0.5f, stage.Goal.y);
		GameObject objGoal = null;
		if( stage.Goal.IsSwitch )
		{
			objGoal = Resources.Load(Define.PATH_PREFAB_STAGE_SWITCH_GOAL) as GameObject;
		}
		else
		{
			objGoal = Resources.Load(Define.PATH_PREFAB_GOAL) as GameObject;
		}
		GameObject root_floor = GameObject.Find(Define.GO_PATH_ROOT_FLOOR);
		// ゴールの床部分
		string path = string.Format(Define.GO_PATH_FLOOR, stage.Goal.x, stage.Goal.y);
		GameObject f = GameObject.Find(path);
		if (f != null)
		{
			DestroyObject(f);
		}

		GameObject objGoalBase = Instantiate(objGoal, posGoal, Quaternion.identity) as GameObject;
		objGoalBase.name = "goal";
		// With false, posGoal is treated as local to the floor root.
		objGoalBase.transform.SetParent(root_floor.transform, false);
		_GoalComp = objGoalBase.GetComponent<PartsGoal>();
		_GoalComp.Set(stage.Goal.x, stage.Goal.y, stage.Goal.h);
		// Overrides whatever kind PartsGoal.Set assigned, so the component reports itself as the
		// goal.
		_GoalComp.SetData.Parts = Define.Parts.Goal;

		if (isSetObject)
		{
			// ゴール設置
			if (stage.Goal.IsSwitch)
			{
				// A switch goal prefab also carries a PartsSwitchBlock, and it is that component's
				// SetData, not the PartsGoal's, that enters the occupancy list.
				PartsSwitchBlock comp = objGoalBase.GetComponent<PartsSwitchBlock>();
				comp.Set(stage.Goal.x, stage.Goal.y, stage.Goal.h);
				comp.SetData.IsStageObject = true;

				AddObject(comp.SetData);
			}

			// ゴールダミー（高さがあるとき用）
			go = GameObject.Find(Define.GO_NAME_STAGE + "/" + Define.GO_NAME_GOAL_DUMMY);
			DestroyObject(go);

			GameObject stageNode = GameObject.Find(Define.GO_NAME_STAGE);
			go = new GameObject();
			go.name = Define.GO_NAME_GOAL_DUMMY;
			go.transform.parent = stageNode.transform;

			GameObject res = Resources.Load(Define.PATH_PREFAB_GOAL_DUMMY) as GameObject;
			// One dummy for each height step under a raised goal: h = 3 adds entries at heights 2,
			// 1 and 0, so the column under the goal counts as filled.
			for (int h = stage.Goal.h - 1; h >= 0; --h)
			{
				GameObject obj = Instantiate(res, new Vector3(posGoal.x , h * 0.5f, posGoal.z), Quaternion.identity) as GameObject;
				obj.transform.parent = go.transform;
				PartsGoalDummy dummy = obj.GetComponent<PartsGoalDummy>();
				dummy.Set(stage.Goal.x, stage.Goal.y, h);
				dummy.SetData.Parts = Define.Parts.Goal;
				dummy.SetData.IsDummy = true;
				dummy.SetData.IsStageObject = true;
				AddObject(dummy.SetData);
			}
		}
		else
		{
			// Reached from RestartBall: the dummies are still registered, and only the switch
			// block has to be added again.
			if( stage.Goal.IsSwitch )
			{
				PartsSwitchBlock switchBlock = _GoalComp.GetComponent<PartsSwitchBlock>();
				if( switchBlock )
				{
					switchBlock.Set(stage.Goal.x, stage.Goal.y, stage.Goal.h);
					switchBlock.SetData.IsStageObject = true;

					AddObject(switchBlock.SetData);
				}
			}
		}

		Transform gate = objGoalBase.transform.FindChild("gate");
		if(gate != null )
		{
			_GoalAnimation = gate.GetComponent<Animation>();

			// A stage with tunnels starts with the gate closed; SetTunnelPos opens it once every
			// tunnel has been passed through.
			if (stage.Tunnel.Length > 0)
			{
				EnableGoal(false);
			}
			else
			{
				EnableGoal(true);
			}
		}

	}

	/// <summary>
	/// Builds tunnels only while _Tunnel is null, so a GameManager creates them once and later
	/// resets only dim them through ResetTunnel.
	/// </summary>
	private void CreateTunnel()
	{
		if (_Tunnel != null)
		{
			 return;
		}

		StageAsset.StageData stage = _CurrentStage;

		GameObject prefabTunnel0 = Resources.Load(Define.PATH_PREFAB_TUNNEL0) as GameObject;
		GameObject prefabTunnel1 = Resources.Load(Define.PATH_PREFAB_TUNNEL1) as GameObject;
		_Tunnel = new TunnelData[stage.Tunnel.Length];
		int tunnelIndex = 0;
		foreach (var tunnel in stage.Tunnel)
		{
			// 配置
			GameObject obj;
			// Id 0 uses the first prefab and any other id uses the second; the id also pairs
			// tunnels in SetTunnelPos.
			if (tunnel.id == 0)
			{
				obj = Instantiate(prefabTunnel0, new Vector3(tunnel.x, tunnel.y * 0.5f, 0.0f), Quaternion.identity) as GameObject;
				obj.name = Define.GO_NAME_PARTS_TUNNEL0;
			}
			else
			{
				obj = Instantiate(prefabTunnel1, new Vector3(tunnel.x, tunnel.y * 0.5f, 0.0f), Quaternion.identity) as GameObject;
				obj.name = Define.GO_NAME_PARTS_TUNNEL1;
			}

			if (tunnel.left)
			{
				string path = string.Format(Define.GO_PATH_WALL_LEFT, tunnel.x, tunnel.y / 2);
				GameObject wall = GameObject.Find(path);
				if (wall != null)
				{
					DestroyObject(wall);
				}
				if(tunnel.y % 2 == 1)
				{
					path = string.Format(Define.GO_PATH_WALL_LEFT, tunnel.x, tunnel.y / 2 + 1);
					wall = GameObject.Find(path);
					if (wall != null)
					{
						DestroyObject(wall);
					}
				}

				GameObject w = GameObject.Find(Define.GO_PATH_ROOT_WALL_LEFT);
				obj.transform.SetParent(w.transform, false);
			}
			else
			{
				string path = string.Format(Define.GO_PATH_WALL_RIGHT, tunnel.x, tunnel.y / 2);
				GameObject wall = GameObject.Find(path);
				if (wall != null)
				{
					DestroyObject(wall);
				}
				if (tunnel.y % 2 == 1)
				{
					path = string.Format(Define.GO_PATH_WALL_RIGHT, tunnel.x, tunnel.y / 2 + 1);
					wall = GameObject.Find(path);
					if (wall != null)
					{
						DestroyObject(wall);
					}
				}

				GameObject w = GameObject.Find(Define.GO_PATH_ROOT_WALL_RIGHT);
				obj.transform.SetParent(w.transform, false);
			}

			// Reading renderer.material gives this tunnel its own material copy, so each tunnel
			// can be lit on its own.
			Transform mesh = obj.transform.FindChild("mesh");
			Transform plate = mesh.transform.FindChild("plate");
			Renderer renderer = plate.GetComponent<Renderer>();

			_Tunnel[tunnelIndex] = new TunnelData();
			_Tunnel[tunnelIndex].Mat = renderer.material;
			_Tunnel[tunnelIndex].BaseColor = renderer.material.color;

			// Closed look: base colour at half strength and emission at a tenth; SetTunnelPos
			// restores full strength, and ResetTunnel puts the closed look back.
			renderer.material.color = _Tunnel[tunnelIndex].BaseColor * 0.5f;
			renderer.material.EnableKeyword("_EMISSION");
			renderer.material.SetColor("_EmissionColor", _Tunnel[tunnelIndex].BaseColor * 0.1f);

			_Tunnel[tunnelIndex].Id = tunnel.id;

			// _Tunnel[i] is built in the same order as stage.Tunnel[i], so the two arrays line up
			// by index.
			++tunnelIndex;

			StartController start = obj.GetComponent<StartController>();
			if(start != null)
			{
				start.Height = tunnel.y;
			}
		}
	}

	/// <summary>
	/// ステージパーツ作成
	/// </summary>
	private void CreateStageObject()
	{
		StageAsset.StageData stage = _CurrentStage;

		// ステージパーツ作成
		if (stage.StageParts == null || stage.StageParts.Length <= 0)
		{
			return;
		}

		// The set container is removed and created again under the stage node, so blocks from an
		// earlier build go with it.
		GameObject obj_stage = GameObject.Find(Define.GO_NAME_STAGE);
		GameObject obj_set = GameObject.Find(Define.GO_NAME_STAGE + "/" + Define.GO_NAME_SET);
		DestroyObject(obj_set);
		GameObject setRoot = new GameObject();
		setRoot.name = Define.GO_NAME_SET;
		setRoot.transform.parent = obj_stage.transform;

		// 配置
		foreach (var stage_parts in stage.StageParts)
		{
			// Negative values for all three end coordinates mean a single cell; otherwise the
			// entry fills an inclusive box.
			if (stage_parts.xx < 0 && stage_parts.yy < 0 && stage_parts.hh < 0)
			{
				CreateStageObjectSub(stage_parts.x, stage_parts.y, stage_parts.h, stage_parts.Parts, setRoot);
			}
			else
			{
				for (int xx = stage_parts.x; xx <= stage_parts.xx; ++xx)
				{
					for (int yy = stage_parts.y; yy <= stage_parts.yy; ++yy)
					{
						// Height advances by 2, the size of a full block: x 0..1, y 2..2, h 0..2
						// creates four blocks, at heights 0 and 2 in both columns.
						for (int hh = stage_parts.h; hh <= stage_parts.hh; hh += 2)
						{
							CreateStageObjectSub(xx, yy, hh, stage_parts.Parts, setRoot);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// ステージパーツ作成
	/// </summary>
	private void CreateStageObjectSub(int x, int y, int h, Define.Parts parts, GameObject parent)
	{
		GameObject prefab = null;

		// Keeps the requested kind, because Switch is rewritten to Block below but still needs its
		// own floor and dummy handling.
		Define.Parts backup_parts = parts;

		// Only Block and Switch create anything; any other kind is passed over without a log.
		switch (parts)
		{
			case Define.Parts.Block:
			{
				prefab = Resources.Load(Define.PATH_PREFAB_STAGE_BLOCK) as GameObject;
			}
			break;

			case Define.Parts.Switch:
			{
				prefab = Resources.Load(Define.PATH_PREFAB_STAGE_SWITCH) as GameObject;
				// Registered as Block, so occupancy lookups treat a switch as solid;
				// ResetSwitchBlock later finds it through this Block kind.
				parts = Define.Parts.Block;
			}
			break;
		}

		if (prefab != null)
		{
			GameObject obj = Instantiate(prefab, new Vector3(x, h * 0.5f, y), Quaternion.identity) as GameObject;
			if (obj != null)
			{
				PartsBase comp = obj.GetComponent<PartsBase>();
				if (comp != null)
				{
					comp.Set(x, y, h);
					comp.SetData.Parts = parts;
					comp.SetData.IsStageObject = true;

					AddObject(comp.SetData);
				}
				obj.transform.parent = parent.transform;
			}

			// A switch removes the floor tile under it and fills every lower height with dummies
			// that share its object: h = 2 adds entries at 1 and 0, and AddObject has already
			// added one at 3.
			if(backup_parts == Define.Parts.Switch)
			{
				string path = string.Format(Define.GO_PATH_FLOOR, x , y);
				GameObject f = GameObject.Find(path);
				if (f != null)
				{
					DestroyObject(f);
				}

				// These entries go straight into the list, with no occupancy check and no
				// IsChangedObject update.
				for (int hh = h - 1; hh >= 0; --hh)
				{
					SetData setData = new SetData(x, y, hh, parts, Define.Direction.Down);
					setData.Object = obj;
					setData.IsStageObject = true;
					setData.IsDummy = true;
					
					Singleton<GameManager>.Instance._Object.Add(setData);
				}
			}
		}
	}

	/// <summary>
	/// オブジェクトリスト作成
	/// </summary>
	private void SetObject()
	{
		// Starts an empty occupancy list; anything placed before this is forgotten.
		_Object = new List<SetData>();
	}

	// ================================================================================
	// オブジェクト設置
	// ================================================================================
	/// <summary>
	/// 設置専用オブジェクト作成
	/// </summary>
	/// <param name="obj"></param>
	private void CreateCheckPartsObject(PartsData partsData)
	{
		// With no parts of this kind left, nothing is created and the current selection stays as
		// it is.
		if (partsData.num <= 0)
		{
			return;
		}

		// The checker becomes the single selected object under the parts_dummy container that
		// CreateStage made; the previous selection is destroyed.
		GameObject go = GameObject.Find(Define.GO_NAME_PARTS_DUMMY);

		GameObject checkObject = new GameObject();

		DestroyObject(Singleton<GameManager>.Instance._SelectingObject);
		Singleton<GameManager>.Instance._SelectingObject = checkObject;

		checkObject.transform.parent = go.transform;

		CheckPartsBase comp = null;

		// A kind with no case here leaves an empty GameObject selected, with no checker component
		// and no callbacks.
		switch (partsData.parts)
		{
			case Define.Parts.HalfSlope:
			{
				comp = checkObject.AddComponent<CheckPartsHalfSlope>();
			}
			break;

			case Define.Parts.HalfBlock:
			{
				comp = checkObject.AddComponent<CheckPartsHalfBlock>();
			}
			break;

			case Define.Parts.Arrow:
			{
				comp = checkObject.AddComponent<CheckPartsArrow>();
			}
			break;

			case Define.Parts.Slope:
			{
				comp = checkObject.AddComponent<CheckPartsSlope>();
			}
			break;

			case Define.Parts.Block:
			{
				comp = checkObject.AddComponent<CheckPartsBlock>();
			}
			break;

			case Define.Parts.Elevator:
			{
				comp = checkObject.AddComponent<CheckPartsElevator>();
			}
			break;

			case Define.Parts.Dash:
			{
				comp = checkObject.AddComponent<CheckPartsConveyor>();
			}
			break;

			case Define.Parts.LightBlock:
			{
				comp = checkObject.AddComponent<CheckPartsLightBlock>();
			}
			break;

			case Define.Parts.Bridge:
			{
				comp = checkObject.AddComponent<CheckPartsBridge>();
			}
			break;

			case Define.Parts.Switch:
			{
				comp = checkObject.AddComponent<CheckPartsSwitch>();
			}
			break;
		}

		if (comp != null)
		{
			// The placement direction goes back to Down every time the checker is created.
			partsData.Dir = Define.Direction.Down;

			// 設置成功
			comp.OnPutObject = () => {

				// The callbacks capture the PartsList entry itself, so placing and erasing change
				// the count that GetPartsInfo and UpdatePartsPanel read.
				--partsData.num;
			};

			// 設置解除
			comp.OnEraseObject = () => 
			{
				++partsData.num;
			};

			// 方向を取得
			comp.OnGetDirection = () => {
				// Reads Dir at call time, so direction changes made after selection reach the
				// checker.
				return partsData.Dir;
			};
		}

		// 配置ボタン
		EnableReplace = true;
	}

	/// <summary>
	/// Builds a checker for moving an already placed part: direction and the placement test come
	/// from the caller's callbacks, not from the PartsList entry.
	/// </summary>
	public void ReplaceCheckPartsObject(PartsBase parts, Func<Define.Direction> onGetDirection, Func<int, int, int, bool> checkEnableSet)
	{
		GameObject go = GameObject.Find(Define.GO_NAME_PARTS_DUMMY);

		GameObject checkObject = new GameObject();

		DestroyObject(Singleton<GameManager>.Instance._SelectingObject);
		Singleton<GameManager>.Instance._SelectingObject = checkObject;

		checkObject.transform.parent = go.transform;

		CheckPartsBase comp = null;

		switch (parts.GetParts)
		{
			case Define.Parts.HalfSlope:
				{
					comp = checkObject.AddComponent<CheckPartsHalfSlope>();
				}
				break;

			case Define.Parts.HalfBlock:
				{
					comp = checkObject.AddComponent<CheckPartsHalfBlock>();
				}
				break;

			case Define.Parts.Arrow:
				{
					comp = checkObject.AddComponent<CheckPartsArrow>();
				}
				break;

			case Define.Parts.Slope:
				{
					comp = checkObject.AddComponent<CheckPartsSlope>();
				}
				break;

			case Define.Parts.Block:
				{
					comp = checkObject.AddComponent<CheckPartsBlock>();
				}
				break;

			case Define.Parts.Elevator:
				{
					comp = checkObject.AddComponent<CheckPartsElevator>();
				}
				break;

			case Define.Parts.Dash:
				{
					comp = checkObject.AddComponent<CheckPartsConveyor>();
				}
				break;

			case Define.Parts.LightBlock:
				{
					comp = checkObject.AddComponent<CheckPartsLightBlock>();
				}
				break;

			case Define.Parts.Bridge:
				{
					comp = checkObject.AddComponent<CheckPartsBridge>();
				}
				break;

			case Define.Parts.Switch:
				{
					comp = checkObject.AddComponent<CheckPartsSwitch>();
				}
				break;
		}

		if (comp != null)
		{
			// 方向を取得
			comp.OnGetDirection = () => {
				return onGetDirection();
			};

			comp.CheckEnableSet = checkEnableSet;

			// First throws if PartsList has no entry of this kind; otherwise the selection index
			// is pointed at that entry, so IsSelectingParts and SelectParts report it.
			var partsData = Singleton<GameManager>.Instance.PartsList.Where( q => q.parts == parts.GetParts).First();
			if (partsData != null)
			{
				Singleton<GameManager>.Instance._IndexPartsList = Singleton<GameManager>.Instance.PartsList.IndexOf(partsData);

				// 設置成功
				comp.OnPutObject = () => {

					--partsData.num;
				};

				// 設置解除
				comp.OnEraseObject = () =>
				{
					++partsData.num;
				};
			}
		}
	}

	/// <summary>
	/// オブジェクト追加
	/// </summary>
	/// <param name="data"></param>
	public void AddObject(SetData data)
	{
		// A cell that is already filled, dummies included, rejects the entry with a log, and
		// IsChangedObject stays as it was.
		if (IsSetObject(data.x, data.y, data.h))
		{
			Debug.LogError("GameManager.SetO");
			return;
		}

		Singleton<GameManager>.Instance._Object.Add(data);

		IsChangedObject = true;

		// Slopes, blocks and elevators are two height steps tall: a block at h = 2 adds entries at
		// 2 and 3, and the upper one is a dummy sharing the same GameObject.
		switch (data.Parts)
		{
			case Define.Parts.Slope:
			case Define.Parts.Block:
			case Define.Parts.Elevator:
				{
					SetData setData = new SetData(data.x, data.y, data.h + 1, data.Parts, data.Dir);
					setData.Object = data.Object;
					setData.IsStageObject = data.IsStageObject;
					setData.IsDummy = true;

					Singleton<GameManager>.Instance._Object.Add(setData);
				}
				break;
		}
	}

	/// <summary>
	/// オブジェクト削除(分岐対応)
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="h"></param>
	public bool RemoveObject(int x, int y, int h)
	{
		bool ret = false;

		// Deferred query, run once by Count and again by First; only the first matching entry is
		// removed, and its GameObject is destroyed.
		var query = Singleton<GameManager>.Instance._Object.Where(q =>
		{
			return q.x == x && q.y == y && q.h == h;
		});
		if (query != null && query.Count() > 0)
		{
			var d = query.First();

			DestroyObject(d.Object);
			d.Object = null;

			Singleton<GameManager>.Instance._Object.Remove(d);

			ret = true;

			IsChangedObject = true;
		}

		return ret;
	}

	/// <summary>
	/// Removes this exact entry without destroying its GameObject; any dummy entries it added stay
	/// in the list.
	/// </summary>
	public void RemoveObject(SetData set)
	{
		Singleton<GameManager>.Instance._Object.Remove(set);
		IsChangedObject = true;
	}

	/// <summary>
	/// パーツが設置されているかどうか
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="h"></param>
	/// <returns></returns>
	public bool IsSetObject(int x, int y, int h)
	{
		// Every entry counts, dummies included, so the upper half of a block reports as filled.
		var query = Singleton<GameManager>.Instance._Object.Where(q =>
		{
			return q.x == x && q.y == y && q.h == h;
		});
		if (query != null && query.Count() > 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// パーツが設置されているならそのパーツを返す
	/// 無ければ未設定で返す
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="h"></param>
	/// <returns></returns>
	public Define.Parts GetPartsFromSetObject(int x, int y, int h)
	{
		// Returns the kind of the first matching entry, which for a cell filled by a dummy is the
		// owner's kind.
		var query = Singleton<GameManager>.Instance._Object.Where(q =>
		{
			return q.x == x && q.y == y && q.h == h;
		});
		if (query != null && query.Count() > 0)
		{
			return query.First().Parts;
		}

		return Define.Parts.None;
	}

	/// <summary>
	/// Returns the first matching entry, which may be a dummy, or null when the cell is empty.
	/// </summary>
	public SetData GetParts( int x, int y, int h )
	{
		var query = Singleton<GameManager>.Instance._Object.Where(q =>
		{
			return q.x == x && q.y == y && q.h == h;
		});
		if (query != null && query.Count() > 0)
		{
			return query.First();
		}

		return null;
	}

	/// <summary>
	/// The goal cell returns the goal only while it is open; a switch goal is also returned at its
	/// switch block's coordinates, open or not.
	/// </summary>
	public PartsGoal GetGoal( int x, int y, int h )
	{
		StageAsset.StageData stage = _CurrentStage;

		if( stage.Goal.x == x && stage.Goal.y == y && stage.Goal.h == h &&
		   	_OpenedGoal )
		{
			return _GoalComp;
		}

		// Needs _GoalComp, so this must not be called before CreateGoal has run.
		if (stage.Goal.IsSwitch)
		{
			PartsSwitchBlock comp = _GoalComp.GetComponent<PartsSwitchBlock>();
			if (comp != null && comp.SetData != null && 
			    x == comp.SetData.x && y == comp.SetData.y && h == comp.SetData.h)
			{
				return _GoalComp;
			}
		}

		return null;
	}

	/// <summary>
	/// 床があるかどうか
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <returns></returns>
	public bool IsFloor(int x, int y)
	{
		// Out-of-range coordinates, such as the wall positions at 6, count as no floor instead of
		// throwing.
		try
		{
			return Singleton<GameManager>.Instance.Floor[x, y] != Define.Floor.None;
		}
		catch( IndexOutOfRangeException )
		{
			return false;
		}
	}

	/// <summary>
	/// トンネルがあるかどうか
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="h"></param>
	/// <returns></returns>
	public int GetTunnelIndex( int x, int y, int h )
	{
		// Stays -1 when no tunnel sits at this position.
		int index = -1;

		int i = 0;
		StageAsset.StageData stage = _CurrentStage;
		foreach ( var tunnel in stage.Tunnel )
		{
			if( tunnel.left )
			{
				// Left-wall tunnels sit one row past the floor at y = FLOOR_Y, with tunnel.y as
				// the height.
				if (tunnel.x == x && Define.FLOOR_Y == y && tunnel.y == h)
				{
					index = i;
					break;
				}
			}
			else
			{
				// Right-wall tunnels sit at x = FLOOR_X with a mirrored row: tunnel.x = 1 matches
				// y = FLOOR_Y - 2.
				if (x == Define.FLOOR_X && tunnel.x == Define.FLOOR_Y - y - 1 && tunnel.y == h)
				{
					index = i;
					break;
				}
			}
			++i;
		}

		return index;
	}

	/// <summary>
	/// Moves the ball to the first other tunnel with the same id. It sets the grid position, H and
	/// NextH, a world position one unit outside the wall, and a direction facing onto the board.
	/// Afterwards the goal opens if every tunnel is lit.
	/// </summary>
	public void SetTunnelPos( int index, Ball ball )
	{
		StageAsset.StageData stage = _CurrentStage;
		StageAsset.TunnelData tunnel = stage.Tunnel[index];

		foreach (var t in stage.Tunnel )
		{
			// If no other tunnel shares the id, the ball is not moved, but the goal check below
			// still runs.
			if( tunnel.id == t.id && t != tunnel)
			{
				if( t.left )
				{
					ball.X = t.x;
					ball.Y = Define.FLOOR_Y;
					ball.H = ball.NextH = t.y;

					ball.transform.position = new Vector3(t.x + 0.5f, t.y * 0.5f, Define.FLOOR_Y + 1.0f);
					ball.Dir = Define.Direction.Down;
				}
				else
				{
					ball.X = Define.FLOOR_X;
					ball.Y = Define.FLOOR_Y - t.x - 1;
					ball.H = ball.NextH = t.y;

					ball.transform.position = new Vector3(Define.FLOOR_X + 1.0f, t.y * 0.5f, ball.Y + 0.5f);
					ball.Dir = Define.Direction.Left;
				}

				// 開く
				foreach( var tunnel_data in _Tunnel )
				{
					// Lights every tunnel with this id the first time the pair is used.
					if( tunnel_data.Id == tunnel.id && tunnel_data.IsOpened == false )
					{
						tunnel_data.IsOpened = true;
						tunnel_data.Mat.color = tunnel_data.BaseColor;
						tunnel_data.Mat.SetColor("_EmissionColor", tunnel_data.BaseColor);
					}
				}

				break;
			}
		}

		// When the last closed tunnel is lit, the gate animation plays, the goal opens, and the
		// loop effect is added once.
		if( _OpenedGoal == false )
		{
			// ゴール生成
			bool isAnyClosed = false;
			foreach( var tunnel_data in _Tunnel )
			{
				if( tunnel_data.IsOpened == false )
				{
					isAnyClosed = true;
					break;
				}
			}

			if (isAnyClosed == false)
			{
				_GoalAnimation.Play();

				_OpenedGoal = true;

				CreateGoalLoopEffect();
			}
		}
	}

	/// <summary>
	/// Same partner lookup as SetTunnelPos, with no side effects; all outputs stay 0 and false when
	/// there is no partner.
	/// </summary>
	public void GetTunnelPos(int index, out int x, out int y, out int h, out bool left)
	{
		StageAsset.StageData stage = _CurrentStage;
		StageAsset.TunnelData tunnel = stage.Tunnel[index];
		x = y = h = 0;
		left = false;

		foreach (var t in stage.Tunnel)
		{
			if (tunnel.id == t.id && t != tunnel)
			{
				if (t.left)
				{
					x = t.x;
					y = Define.FLOOR_Y;
					h = t.y;
					left = true;
				}
				else
				{
					x = Define.FLOOR_X;
					y = Define.FLOOR_Y - t.x - 1;
					h = t.y;
					left = false;
				}

				break;
			}
		}
	}

	/// <summary>
	/// ゴールを有効にするか
	/// </summary>
	/// <param name="open"></param>
	private void EnableGoal(bool open)
	{
		if( open )
		{
			// Opening adds another loop effect each time; the effects are children of the goal and
			// go away with it.
			CreateGoalLoopEffect();
		}

		_OpenedGoal = open;
		Transform gate = _GoalComp.transform.FindChild("gate");
		// The gate object is active while the goal is closed.
		gate.gameObject.SetActive(!open);
	}

	/// <summary>
	/// Does nothing until CreateTunnel has run; afterwards every tunnel goes back to closed and
	/// dimmed.
	/// </summary>
	private void ResetTunnel()
	{
		if (_Tunnel == null)
		{
			return;
		}

		foreach ( var tunnel_data in _Tunnel )
		{
			tunnel_data.IsOpened = false;
			tunnel_data.Mat.color = tunnel_data.BaseColor * 0.5f;
			tunnel_data.Mat.SetColor("_EmissionColor", tunnel_data.BaseColor * 0.1f);
		}
	}

	/// <summary>
	/// Visits every cell at heights -STAGE_H to STAGE_H - 1, looking each one up with a linear
	/// search through _Object.
	/// </summary>
	private void ResetSwitchBlock()
	{
		for (int x = 0; x < Define.FLOOR_X; ++x)
		{
			for (int y = 0; y < Define.FLOOR_Y; ++y)
			{
				for (int h = -Define.STAGE_H; h < Define.STAGE_H; ++h)
				{
					var setData = Singleton<GameManager>.Instance.GetParts(x, y, h );
					if( setData == null)
					{
						continue;
					}

					// Stops the column at the lowest stage-owned block; because a switch's lower
					// dummies share its object, that entry still reaches the switch component.
					if (setData.Parts == Define.Parts.Block && setData.IsStageObject == true)
					{
						PartsSwitchBlock comp = setData.Object.GetComponent<PartsSwitchBlock>();
						if (comp != null)
						{
							comp.Restart();
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Does nothing while a run is in progress.
	/// </summary>
	public void StartBall()
	{
		if (_IsStart)
		{
			return;
		}

		if(this.PartsPanelOperate.gameObject.activeSelf)
		{
			this.PartsPanelOperate.OnDecide();
		}

		// _IsStart is set only when a ball exists, so a missing ball leaves the start open.
		if (_Ball != null)
		{
			_IsStart = true;
			_Ball.StartBall();
		}
	}

	/// <summary>
	/// 削除開始
	/// </summary>
	private void Erase()
	{
		// Delete mode needs the parts_fixed container, so before the first CreateStage nothing
		// happens.
		var parts = GameObject.Find(Define.GO_NAME_PARTS_FIXED);
		if (parts != null)
		{
			// Placement is switched off while the delete controller is active; OnDelete or
			// RestartBall switches it back on.
			EnableReplace = false;

			GameObject res = Resources.Load(Define.PATH_PREFAB_DELETE_CTRL) as GameObject;
			// The delete controller becomes the selection, which is how OnDelete later tells that
			// delete mode is on.
			Singleton<GameManager>.Instance._SelectingObject = Instantiate(res, Vector3.zero, Quaternion.identity) as GameObject;
			Singleton<GameManager>.Instance._SelectingObject.name = Define.GO_NAME_DELETE_CONTROLLER;
			Singleton<GameManager>.Instance._SelectingObject.transform.parent = parts.transform;
		}
	}

	/// <summary>
	/// ボールエラー用リスタート
	/// </summary>
	public void RestartBall()
	{
		// Needs a ball from an earlier CreateBall; the new ball starts from the stored start
		// position.
		DestroyObject(_Ball.gameObject);
		CreateBall();

		GameObject parts = GameObject.Find(Define.GO_NAME_PARTS_FIXED);
		// Every fixed part with a PartsBase gets Reset and then Restart.
		for (int i = 0; i < parts.transform.childCount; ++i)
		{
			GameObject obj = parts.transform.GetChild(i).gameObject;
			PartsBase comp = obj.GetComponent<PartsBase>();
			if (comp != null)
			{
				comp.Reset();
				comp.Restart();
			}
		}

		// The old goal is destroyed only at the frame's end: its switch block and the dummies it
		// carried go back now, and its entry leaves the cell to the goal built next.
		PartsSwitchBlock goalBlock = _GoalComp.GetComponent<PartsSwitchBlock>();
		if (goalBlock != null)
		{
			goalBlock.Restart();
			RemoveObject(goalBlock.SetData);
		}
		// _GoalComp is still set here, so CreateGoal keeps the goal dummies already in the list.
		CreateGoal();
		ResetTunnel();
		// Runs after the goal is rebuilt; stage switch blocks get Restart as well.
		ResetSwitchBlock();

		EnableReplace = true;

		_IsStart = false;
	}

	/// <summary>
	/// オブジェクト削除
	/// </summary>
	/// <param name="obj"></param>
	private void DestroyObject(GameObject obj)
	{
		// Destroy is deferred to the end of the frame, so the "_delete" suffix keeps
		// GameObject.Find by the original name from returning this object until then.
		if (obj != null)
		{
			obj.name += "_delete";

			Destroy(obj);
		}
	}

	// ================================================================================
	// 画面遷移
	// ================================================================================
	/// <summary>
	/// 次のステージ
	/// </summary>
	public void NextStage()
	{
		Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);
		Singleton<SoundManager>.Instance.StopBgm(0.5f);
		Advertising.HideAdGenHeader();
		Advertising.HideAdGenRect();

		// Analytics is disconnected before the fade starts and the scene reloads.
		Singleton<Analytics>.Instance.Disconnect();

		Singleton<FadeManager>.Instance.BlackOut(0.5f, () =>
		{
			// Runs after the fade. The static value carries the stage into the reloaded scene,
			// wrapping 75 -> 1.
			NextStageNo = StageNo + 1;

			if (NextStageNo > Define.MAX_STAGE)
			{
				NextStageNo = 1;
			}

			Application.LoadLevel("game");
		});
	}

	/// <summary>
	/// 前のステージ
	/// </summary>
	public void PrevStage()
	{
		Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);
		Singleton<SoundManager>.Instance.StopBgm(0.5f);
		Advertising.HideAdGenHeader();
		Advertising.HideAdGenRect();

		Singleton<Analytics>.Instance.Disconnect();

		Singleton<FadeManager>.Instance.BlackOut(0.5f, () =>
		{
			// Stage 1 wraps to Define.MAX_STAGE; from a bonus stage, MAX_STAGE + 3 goes to
			// MAX_STAGE + 2, which is still a bonus stage.
			NextStageNo = StageNo - 1;

			if (NextStageNo <= 0)
			{
				NextStageNo = Define.MAX_STAGE;
			}

			Application.LoadLevel("game");
		});
	}

	/// <summary>
	/// ジャンプ
	/// </summary>
	private void Jump()
	{
		Singleton<SoundManager>.Instance.StopBgm(0.5f);
		Advertising.HideAdGenHeader();
		Advertising.HideAdGenRect();

		Singleton<Analytics>.Instance.Disconnect();

		Singleton<FadeManager>.Instance.BlackOut(0.5f, () =>
		{
			// Reloads the same stage through the same static hand-off.
			NextStageNo = StageNo;

			Application.LoadLevel("game");
		});
	}

	// ================================================================================
	// ボタンハンドラ
	// ================================================================================
	public void AddObjectForce(PartsBase comp)
	{
		// Only the first entry of a matching kind is used; with no match, the part is neither
		// counted nor registered.
		foreach (PartsData parts in Singleton<GameManager>.Instance.PartsList)
		{
			if (parts.parts == comp.SetData.Parts)
			{
				// The count goes down before AddObject runs, and the erase callback puts it back.
				--parts.num;

				// 設置解除
				comp.OnEraseObject = () =>
				{
					++parts.num;
				};

				AddObject(comp.SetData);

				break;
			}
		}
	}

	/// <summary>
	/// The effect sits at the goal's local origin and is destroyed along with the goal.
	/// </summary>
	private void CreateGoalLoopEffect()
	{
		GameObject prefab = Resources.Load(Define.EFT_GOAL_LOOP) as GameObject;
		GameObject effect = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

		effect.transform.SetParent(this._GoalComp.transform, false);
	}

	// ================================================================================
	// 広告イベント
	// ================================================================================
	private void ADGReceiveAd(string msg)
	{
		// Logs only; msg is ignored.
		Debug.Log("AdBehaviour : 记述收看广告时的处理");
	}

	// ================================================================================
	private void ADGFailedToReceiveAd(string msg)
	{
		Debug.Log("AdBehaviour : 记述收看广告失败时的处理");
	}

	// ================================================================================
	private void ADGBrowserShow(string msg)
	{
		Debug.Log("AdBehaviour : 记述APP内浏览器表示时的处理");
	}

	// ================================================================================
	private void ADGBrowserClose(string msg)
	{
		Debug.Log("AdBehaviour : 记述APP内浏览器表示结束时的处理");
	}

	// ================================================================================
	private void ADGVideoShow(string msg)
	{
		Debug.Log("AdBehaviour : 记述APP内动画播放器表示时的处理");
	}

	// ================================================================================
	private void ADGVideoDisappear(string msg)
	{
		Debug.Log("AdBehaviour : 记述APP内动画播放器表示结束时的处理");
	}

	// ================================================================================
	public class  SetData
	{
		/// <summary>
		/// Grid column and row; h counts half-block height steps.
		/// </summary>
		public int x;
		public int y;
		public int h;
		public Define.Direction Dir;
		public Define.Parts Parts;
		public GameObject Object;

		/// <summary>
		/// True for objects that come from the stage data rather than from the player.
		/// </summary>
		public bool IsStageObject;

		/// <summary>
		/// True for filler entries that only mark a cell as filled; Object points at the owner's
		/// GameObject.
		/// </summary>
		public bool IsDummy;

		public SetData()
		{
			x = y = h = 0;
			Dir = Define.Direction.Down;
			Parts = Define.Parts.None;

			IsStageObject = false;
			IsDummy = false;
		}

		/// <summary>
		/// IsStageObject and IsDummy keep their default false, and Object stays null.
		/// </summary>
		public SetData( int x, int y, int h, Define.Parts parts, Define.Direction dir )
		{
			this.x = x;
			this.y = y;
			this.h = h;
			this.Dir = dir;
			this.Parts = parts;
		}
	}

	public class PartsData
	{
		public Define.Parts parts;
		public Define.Direction Dir;
		/// <summary>
		/// Remaining placements of this kind.
		/// </summary>
		public int num = 1;

		public PartsData()
		{
			// CreateStage overwrites both kind and count straight after construction.
			parts = Define.Parts.HalfSlope;
			num = 1;
			Dir = Define.Direction.Down;
		}
	}

	public class TunnelData
	{
		/// <summary>
		/// Per-tunnel material copy taken from the plate renderer.
		/// </summary>
		public Material Mat;
		public Color BaseColor;
		public bool IsOpened;
		public int Id;

		public TunnelData()
		{
			Mat = null;
			BaseColor = Color.white;
			IsOpened = false;
			Id = 0;
		}
	}

	/// <summary>
	/// Gives 0 when PartsList has no entry of this kind.
	/// </summary>
	public void GetPartsInfo(Define.Parts parts, out int num)
	{
		num = 0;
		foreach (PartsData partsData in Singleton<GameManager>.Instance.PartsList )
		{
			if( partsData.parts == parts )
			{
				num = partsData.num;
				break;
			}
		}
	}

	/// <summary>
	/// パーツパネルボタン押下
	/// </summary>
	/// <param name="parts">パーツ</param>
	public void OnPartsPanel(Define.Parts parts)
	{
		// First throws if the kind is missing; pressing the already selected kind again changes
		// nothing.
		var partsData = Singleton<GameManager>.Instance.PartsList.Where(q => q.parts == parts).First();
		if (Singleton<GameManager>.Instance._IndexPartsList == Singleton<GameManager>.Instance.PartsList.IndexOf(partsData))
		{
			return;
		}

		// The index is set even when CreateCheckPartsObject made no checker because the count was
		// zero; UpdatePartsPanel builds the checker once the count returns.
		CreateCheckPartsObject(partsData);

		Singleton<GameManager>.Instance._IndexPartsList = Singleton<GameManager>.Instance.PartsList.IndexOf(partsData);
	}


	/// <summary>
	/// -1 means nothing is selected.
	/// </summary>
	public bool IsSelectingParts(Define.Parts parts)
	{
		if (Singleton<GameManager>.Instance._IndexPartsList < 0)
		{
			return false;
		}

		return Singleton<GameManager>.Instance.PartsList[Singleton<GameManager>.Instance._IndexPartsList].parts == parts;
	}

	public void DisableSelectingParts()
	{
		Singleton<GameManager>.Instance._IndexPartsList = -1;
		// The reference is not cleared; after Unity destroys the object, it compares equal to
		// null.
		DestroyObject(Singleton<GameManager>.Instance._SelectingObject);
	}

	public void UpdatePartsPanel(Define.Parts parts)
	{
		if( Singleton<GameManager>.Instance._IndexPartsList >= 0 &&
			Singleton<GameManager>.Instance.PartsList[Singleton<GameManager>.Instance._IndexPartsList].parts == parts &&
			Singleton<GameManager>.Instance._SelectingObject == null)
		{
			CreateCheckPartsObject(Singleton<GameManager>.Instance.PartsList[Singleton<GameManager>.Instance._IndexPartsList]);
		}
	}

	/// <summary>
	/// The catch covers index -1 and a PartsList that was never built, and returns None.
	/// </summary>
	public Define.Parts SelectParts
	{
		get
		{
			try
			{
				return Singleton<GameManager>.Instance.PartsList[Singleton<GameManager>.Instance._IndexPartsList].parts;
			}
			catch
			{
				return Define.Parts.None;
			}
		}
	}

	public PartsData PartsPanelData
	{
		get
		{
			try
			{
				return Singleton<GameManager>.Instance.PartsList[Singleton<GameManager>.Instance._IndexPartsList];
			}
			catch
			{
				return null;
			}
		}
	}

	/// <summary>
	/// パーツ配置の有効切り替え
	/// </summary>
	public bool EnableReplace
	{
		// Write-only; it does nothing until CreateStage has created the replace controller.
		set
		{
			if (_Replace != null)
			{
				_Replace.enabled = value;
			}
		}
	}

	public bool IsEnableButton
	{
		get
		{
			// Buttons are off during a ball run and while a GUI is open.
			return !_IsStart && !IsGUI;
		}
	}

	/// <summary>
	/// スタートボタン
	/// </summary>
	public void OnStart()
	{
		// Continues only while FadeManager.IsTransition is true.
		if (!Singleton<FadeManager>.Instance.IsTransition)
		{
			return;
		}

		if (!Singleton<GameManager>.Instance.IsEnableButton)
		{
			return;
		}

		// During a tutorial the button only advances the step that waits for the Start button and
		// never starts the ball.
		if (Singleton<TutorialManager>.Instance.IsTutorial)
		{
			if (Singleton<TutorialManager>.Instance.CurrentCmd == TutorialCommand.Cmd.TapButton &&
				(int)Singleton<TutorialManager>.Instance.CurrentParam == (int)TutorialCommand.Button.Start)
			{
				Singleton<TutorialManager>.Instance.IsEndAction = true;
			}
			return;
		}
		else
		{
			Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);
		}

		// The selection is cleared before the run so that no checker stays active during it.
		DestroyObject(Singleton<GameManager>.Instance._SelectingObject);
		Singleton<GameManager>.Instance._SelectingObject = null;
		Singleton<GameManager>.Instance._IndexPartsList = -1;

		StartBall();
	}

	/// <summary>
	/// 削除ボタン
	/// </summary>
	public void OnDelete()
	{
		// Works as a toggle: pressing while the delete controller is selected leaves delete mode
		// and turns placement back on, and any other press enters delete mode.
		bool wasDeleteMode = false;

		if (Singleton<GameManager>.Instance._SelectingObject != null)
		{
			GameObject delete = GameObject.Find(Define.GO_PATH_DELETE_CTRL);
			// The controller is found by path; it counts only when it is the very object currently
			// selected.
			if (Singleton<GameManager>.Instance._SelectingObject == delete)
			{
				wasDeleteMode = true;
				if (_Replace != null)
				{
					_Replace.enabled = true;
				}
			}
		}

		DestroyObject(Singleton<GameManager>.Instance._SelectingObject);
		Singleton<GameManager>.Instance._SelectingObject = null;
		Singleton<GameManager>.Instance._IndexPartsList = -1;

		// Leaving delete mode ends with the selection destroyed and does not call Erase again.
		if (!wasDeleteMode)
		{
			Erase();
		}
	}

	/// <summary>
	/// ゲームを終了
	/// </summary>
	public void OnReturn()
	{
		// Same IsTransition gate as OnStart; leaves to the stage_select scene after the fade.
		if (!Singleton<FadeManager>.Instance.IsTransition)
		{
			return;
		}

		Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Cancel);
		Singleton<SoundManager>.Instance.StopBgm(0.5f);
		Advertising.HideAdGenHeader();

		Singleton<Analytics>.Instance.Disconnect();

		Singleton<FadeManager>.Instance.BlackOut(0.5f, () =>
		{
			Application.LoadLevel("stage_select");
		});
	}

	public void OnClearWindow()
	{
		// Save index 80 is checked for the bonus episode review trigger.
		const int NextEpisodeStageNo = Define.START_BONUS_STAGE + 3;
		
		{
			// Takes these flags before ClearStage, so comparing them afterwards shows whether this
			// clear released stage 11 or 31 or cleared the next episode stage.
			bool is_released_calc3 = Singleton<SaveManager>.Instance.Stage[11].IsReleased;
			bool is_released_calc4 = Singleton<SaveManager>.Instance.Stage[31].IsReleased;
			bool is_clear_next_episode = Singleton<SaveManager>.Instance.Stage[NextEpisodeStageNo].IsClear;

			Singleton<SaveManager>.Instance.ClearStage(Singleton<GameManager>.Instance.StageNo);

			// The Clear analytics event is sent at most once per GameManager.
			if(_IsClearAnalytics == false)
			{
				_IsClearAnalytics = true;
				{
					string stageName = Define.StageName(Singleton<GameManager>.Instance.StageNo);
					Singleton<Analytics>.Instance.SendEvent("Clear", "clear", stageName, 0);
				}
			}

			{
				this.ClearObject.OnOpen();

				// The review prompt appears only until it has been accepted once. The type is
				// decided by the first flag that changed, checked in the order 11, 31, then the
				// episode stage, and selects a row of three texts in TEXT_REVIEW.
				if( Singleton<SaveManager>.Instance.Config.IsReview == false )
				{
					int type = -1;

					if (is_released_calc3 == false && Singleton<SaveManager>.Instance.Stage[11].IsReleased == true )
					{
						type = 0;
					}
					else if ( is_released_calc4 == false && Singleton<SaveManager>.Instance.Stage[31].IsReleased == true )
					{
						type = 1;
					}
					else if (is_clear_next_episode == false && Singleton<SaveManager>.Instance.Stage[NextEpisodeStageNo].IsClear == true)
					{
						type = 2;
					}

					if (type >= 0)
					{
						this.Review.OnOpen(
							Define.TEXT_REVIEW[type, 0],
							Define.TEXT_REVIEW[type, 1],
							Define.TEXT_REVIEW[type, 2],
							() =>
							{
								// Accepting marks the review as done and saves it at once;
								// declining saves nothing, so a later change can bring the prompt
								// back.
								Plugins.ShowReviewPage();
								Singleton<SaveManager>.Instance.Config.IsReview = true;
								Singleton<SaveManager>.Instance.Save();
							},
							() =>
							{
							});
					}
				}
			}
		}
	}

	public void OnFailed()
	{
		// During a tutorial, a failure only ends the current tutorial action and shows no failure
		// window.
		if(Singleton<TutorialManager>.Instance.IsTutorial)
		{
			Singleton<TutorialManager>.Instance.IsEndAction = true;
		}
		else
		{
			this.FailedObject.OnOpen();
		}
	}

	public void OnReset()
	{
		// A full Reset rebuilds the stage and pushes a new history entry; it is blocked while a
		// GUI is open.
		if (Singleton<GameManager>.Instance.IsGUI)
		{
			return;
		}

		Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);

		Reset();
	}
}
