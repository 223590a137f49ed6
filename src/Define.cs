/*
 * Holds the game's shared constants as static members. These are resource and hierarchy path
 * strings built by concatenation, ball physics tuning, the reference screen size, stage counts,
 * text for prompts and sharing, and SDK identifiers. The class also holds the enums for colours,
 * floors, directions, parts, elevators and layers, plus two helpers: ReverseDirection and
 * StageName. Static readonly initializers run in textual order, so any field built from another
 * field must come after the field it uses.
 */
using UnityEngine;

public partial class Define {

	// Files
	public static readonly string SAVE_FILE = Application.persistentDataPath + "/savedata.bin";

	// Game Objects
	public static readonly string GO_NAME_BALL = "ball";
	/// <summary>
	/// These object names are reused below to build both prefab paths and hierarchy paths, so
	/// renaming one changes the object name that is looked up and also the prefab path.
	/// </summary>
	public static readonly string GO_NAME_START = "start";
	public static readonly string GO_NAME_STAGE = "stage";
	public static readonly string GO_NAME_SET = "set";
	public static readonly string GO_NAME_GOAL_DUMMY = "goal_dummy";
	public static readonly string GO_NAME_PARTS_DUMMY = "parts_dummy";
	public static readonly string GO_NAME_PARTS_FIXED = "parts_fixed";
	public static readonly string GO_NAME_PARTS_TUNNEL0 = "tunnel0";
	public static readonly string GO_NAME_PARTS_TUNNEL1 = "tunnel1";
	public static readonly string GO_NAME_PARTS_LIGHT_BRIDGE = "parts_light_bridge";
	public static readonly string GO_NAME_DELETE_CONTROLLER = "delete_controller";
	public static readonly string GO_NAME_REPLACE_CONTROLLER = "replace_controller";

	// Prefabs
	public static readonly string PATH_PREFAB_ROOT = "prefab/";
	/// <summary>
	/// Each prefab path is PATH_PREFAB_ROOT followed by a name. For example, PATH_PREFAB_START
	/// becomes "prefab/start" and PATH_PREFAB_GOAL becomes "prefab/goal".
	/// </summary>
	public static readonly string PATH_PREFAB_START = PATH_PREFAB_ROOT + GO_NAME_START;
	public static readonly string PATH_PREFAB_GOAL = PATH_PREFAB_ROOT + "goal";
	public static readonly string PATH_PREFAB_BALL = PATH_PREFAB_ROOT + GO_NAME_BALL;
	public static readonly string PATH_PREFAB_REPLACE_CTRL = PATH_PREFAB_ROOT + GO_NAME_REPLACE_CONTROLLER;
	public static readonly string PATH_PREFAB_DELETE_CTRL = PATH_PREFAB_ROOT + GO_NAME_DELETE_CONTROLLER;
	public static readonly string PATH_PREFAB_PARTS_HALF_BLOCK = PATH_PREFAB_ROOT + "parts_half_block";
	public static readonly string PATH_PREFAB_PARTS_BLOCK = PATH_PREFAB_ROOT + "parts_block";
	public static readonly string PATH_PREFAB_PARTS_HALF_SLOPE = PATH_PREFAB_ROOT + "parts_half_slope";
	public static readonly string PATH_PREFAB_PARTS_SLOPE = PATH_PREFAB_ROOT + "parts_slope";
	public static readonly string PATH_PREFAB_PARTS_ARROW = PATH_PREFAB_ROOT + "parts_arrow";
	public static readonly string PATH_PREFAB_PARTS_BRIDGE = PATH_PREFAB_ROOT + "parts_bridge";
	public static readonly string PATH_PREFAB_PARTS_SWITCH = PATH_PREFAB_ROOT + "parts_switch";
	public static readonly string PATH_PREFAB_PARTS_ELEVATOR_BASE = PATH_PREFAB_ROOT + "parts_elevator_base";
	public static readonly string PATH_PREFAB_PARTS_ELEVATOR_UPPER = PATH_PREFAB_ROOT + "parts_elevator_upper";
	public static readonly string PATH_PREFAB_PARTS_CONVEYOR = PATH_PREFAB_ROOT + "parts_conveyor";
	public static readonly string PATH_PREFAB_PARTS_LIGHT_BLOCK = PATH_PREFAB_ROOT + "parts_light_block";
	public static readonly string PATH_PREFAB_PARTS_LIGHT_BRIDGE = PATH_PREFAB_ROOT + GO_NAME_PARTS_LIGHT_BRIDGE;
	public static readonly string PATH_PREFAB_GOAL_DUMMY = PATH_PREFAB_ROOT + GO_NAME_GOAL_DUMMY;
	public static readonly string PATH_PREFAB_TUNNEL0 = PATH_PREFAB_ROOT + GO_NAME_PARTS_TUNNEL0;
	public static readonly string PATH_PREFAB_TUNNEL1 = PATH_PREFAB_ROOT + GO_NAME_PARTS_TUNNEL1;
	public static readonly string PATH_PREFAB_STAGE_BLOCK = PATH_PREFAB_ROOT + "stage_block";
	public static readonly string PATH_PREFAB_STAGE_SWITCH = PATH_PREFAB_ROOT + "stage_switch";
	public static readonly string PATH_PREFAB_STAGE_SWITCH_GOAL = PATH_PREFAB_ROOT + "stage_switch_goal";

	// UI - Panel
	public static readonly string PATH_PREFAB_PANEL_STAGE = "ui/prefab/panel_stage";
	/// <summary>
	/// The panel paths sit under "ui/prefab/", not under PATH_PREFAB_ROOT.
	/// </summary>
	public static readonly string PATH_PREFAB_PANEL_STAGE_BONUS = "ui/prefab/panel_stage_bonus";

	// Tutorial
	public static readonly string PATH_PREFAB_TUTORIAL_FLOOR = PATH_PREFAB_ROOT + "tutorial/tutorial_floor";
	/// <summary>
	/// Tutorial prefabs sit one folder deeper, so this resolves to
	/// "prefab/tutorial/tutorial_block".
	/// </summary>
	public static readonly string PATH_PREFAB_TUTORIAL_BLOCK = PATH_PREFAB_ROOT + "tutorial/tutorial_block";

	// Game Path
	public static readonly string GO_PATH_START_LEFT = GO_NAME_STAGE + "/wall_left/" + GO_NAME_START;
	/// <summary>
	/// The start object is looked up under the wall_left or wall_right node of the stage object,
	/// e.g. "stage/wall_right/start".
	/// </summary>
	public static readonly string GO_PATH_START_RIGHT = GO_NAME_STAGE + "/wall_right/" + GO_NAME_START;
	/// <summary>
	/// The {0}{1} pair is filled by string.Format with no separator: the arguments 2 and 3 give
	/// "stage/wall_left/wall23".
	/// </summary>
	public static readonly string GO_PATH_WALL_LEFT = GO_NAME_STAGE + "/wall_left/wall{0}{1}";
	public static readonly string GO_PATH_WALL_RIGHT = GO_NAME_STAGE + "/wall_right/wall{0}{1}";
	public static readonly string GO_PATH_ROOT_WALL_LEFT = GO_NAME_STAGE + "/wall_left";
	public static readonly string GO_PATH_ROOT_WALL_RIGHT = GO_NAME_STAGE + "/wall_right";
	public static readonly string GO_PATH_GOAL = GO_NAME_STAGE + "/floor/goal";
	/// <summary>
	/// Same two-placeholder pattern as the walls: the arguments 1 and 4 give
	/// "stage/floor/Floor_normal14".
	/// </summary>
	public static readonly string GO_PATH_FLOOR = GO_NAME_STAGE + "/floor/Floor_normal{0}{1}";
	public static readonly string GO_PATH_ROOT_FLOOR = GO_NAME_STAGE + "/floor";
	/// <summary>
	/// Both controllers are found under the parts_fixed object, e.g.
	/// "parts_fixed/delete_controller".
	/// </summary>
	public static readonly string GO_PATH_DELETE_CTRL = GO_NAME_PARTS_FIXED + "/" + GO_NAME_DELETE_CONTROLLER;
	public static readonly string GO_PATH_REPLACE_CTRL = GO_NAME_PARTS_FIXED + "/" + GO_NAME_REPLACE_CONTROLLER;

	// Material
	public static readonly string MAT_PARTS_MOVING = "material/parts_moving";
	public static readonly string MAT_PARTS_PUT = "material/parts_put";
	public static readonly string MAT_BALL_FAILED = "material/ball_failed";
	/// <summary>
	/// The eight entries follow StageColor order from White to Navy, so (int)StageColor indexes
	/// this array, and StageColor.Max (8) equals its length.
	/// </summary>
	public static readonly string[] PathStageMaterial =
	{
		"material/stage/wall_white",
		"material/stage/wall_blue",
		"material/stage/wall_grn",
		"material/stage/wall_ygrn",
		"material/stage/wall_org",
		"material/stage/wall_red",
		"material/stage/wall_pink",
		"material/stage/wall_navy",
	};
	/// <summary>
	/// Uses the same colour order and the same length of eight as PathStageMaterial, so one
	/// StageColor index picks matching entries from both arrays.
	/// </summary>
	public static readonly string[] PathStageArrowTex =
	{
		"material/stage/ana_arw_white",
		"material/stage/ana_arw_blue",
		"material/stage/ana_arw_grn",
		"material/stage/ana_arw_ygrn",
		"material/stage/ana_arw_org",
		"material/stage/ana_arw_red",
		"material/stage/ana_arw_pink",
		"material/stage/ana_arw_navy",
	};
	/// <summary>
	/// Again eight entries in StageColor order, matching the two arrays above.
	/// </summary>
	public static readonly string[] PathStageConveyorTex =
	{
		"material/stage/tex_conv_white",
		"material/stage/tex_conv_blue",
		"material/stage/tex_conv_grn",
		"material/stage/tex_conv_ygrn",
		"material/stage/tex_conv_org",
		"material/stage/tex_conv_red",
		"material/stage/tex_conv_pink",
		"material/stage/tex_conv_navy",
	};

	// Effect
	public static readonly string EFT_BALL_FAILED = "prefab/effect/eff_dead";
	public static readonly string EFT_GOAL = "prefab/effect/eff_goal";
	public static readonly string EFT_GOAL_LOOP = "prefab/effect/eff_goal_loop";

	// Texture
	public static readonly string TEXTURE_BTN_FOOTER = "ui/game_btn_footer";
	public static readonly string TEXTURE_BTN_FOOTER_PUSH = "ui/game_btn_footer_push";
	public static readonly string TEXTURE_BTN_CLOSE = "ui/common_botn_cancel";
	public static readonly string TEXTURE_BTN_NEXTWORLD = "ui/popup_btn_next";
	public static readonly string TEXTURE_BTN_OK = "ui/game_btn_ctrl_ok";

	// Texture - Tutorial
	public static readonly string TEXTURE_TUTORIAL_ARROW_LEFT = "ui/game_bg_ctrl_tutorial01";
	public static readonly string TEXTURE_TUTORIAL_ARROW_UP = "ui/game_bg_ctrl_tutorial02";
	public static readonly string TEXTURE_TUTORIAL_ARROW_RIGHT= "ui/game_bg_ctrl_tutorial03";
	public static readonly string TEXTURE_TUTORIAL_ARROW_DOWN= "ui/game_bg_ctrl_tutorial04";
	public static readonly string PREFAB_TUTORIAL_NAVI = "ui/prefab/navi";

	/// <summary>
	/// Six values, the same count as GIMMICK_TUTORIAL_DESC and as the six gimmick image arrays
	/// below.
	/// </summary>
	public static readonly int[] GIMMICK_TUTORIAL_STAGE_NO =
	{
		36176414, 705298432, 75170334, 704905216, 103421450, 2063736362
	};
	/// <summary>
	/// Each gimmick array lists sequential images, image0 up to imageN-1; this one holds 6 entries.
	/// </summary>
	public static readonly string[] TEXTURE_TUTORIAL_ARROW =
	{
		"ui/tutorial/gimmick/arrow/image0",
		"ui/tutorial/gimmick/arrow/image1",
		"ui/tutorial/gimmick/arrow/image2",
		"ui/tutorial/gimmick/arrow/image3",
		"ui/tutorial/gimmick/arrow/image4",
		"ui/tutorial/gimmick/arrow/image5",
	};
	/// <summary>
	/// 4 images, image0 to image3.
	/// </summary>
	public static readonly string[] TEXTURE_TUTORIAL_BRIDGE =
	{
		"ui/tutorial/gimmick/bridge/image0",
		"ui/tutorial/gimmick/bridge/image1",
		"ui/tutorial/gimmick/bridge/image2",
		"ui/tutorial/gimmick/bridge/image3",
	};
	/// <summary>
	/// 10 images, image0 to image9, the longest of the gimmick sets.
	/// </summary>
	public static readonly string[] TEXTURE_TUTORIAL_ELEVATOR =
	{
		"ui/tutorial/gimmick/elevator/image0",
		"ui/tutorial/gimmick/elevator/image1",
		"ui/tutorial/gimmick/elevator/image2",
		"ui/tutorial/gimmick/elevator/image3",
		"ui/tutorial/gimmick/elevator/image4",
		"ui/tutorial/gimmick/elevator/image5",
		"ui/tutorial/gimmick/elevator/image6",
		"ui/tutorial/gimmick/elevator/image7",
		"ui/tutorial/gimmick/elevator/image8",
		"ui/tutorial/gimmick/elevator/image9",
	};
	/// <summary>
	/// 6 images, image0 to image5.
	/// </summary>
	public static readonly string[] TEXTURE_TUTORIAL_CONVEYOR =
	{
		"ui/tutorial/gimmick/conveyor/image0",
		"ui/tutorial/gimmick/conveyor/image1",
		"ui/tutorial/gimmick/conveyor/image2",
		"ui/tutorial/gimmick/conveyor/image3",
		"ui/tutorial/gimmick/conveyor/image4",
		"ui/tutorial/gimmick/conveyor/image5",
	};
	/// <summary>
	/// 7 images, image0 to image6.
	/// </summary>
	public static readonly string[] TEXTURE_TUTORIAL_SWITCH =
	{
		"ui/tutorial/gimmick/switch/image0",
		"ui/tutorial/gimmick/switch/image1",
		"ui/tutorial/gimmick/switch/image2",
		"ui/tutorial/gimmick/switch/image3",
		"ui/tutorial/gimmick/switch/image4",
		"ui/tutorial/gimmick/switch/image5",
		"ui/tutorial/gimmick/switch/image6",
	};
	/// <summary>
	/// 7 images, read from the gimmick/block folder instead of a folder with the light-block name.
	/// </summary>
	public static readonly string[] TEXTURE_TUTORIAL_LIGHT_BLOCK =
	{
		"ui/tutorial/gimmick/block/image0",
		"ui/tutorial/gimmick/block/image1",
		"ui/tutorial/gimmick/block/image2",
		"ui/tutorial/gimmick/block/image3",
		"ui/tutorial/gimmick/block/image4",
		"ui/tutorial/gimmick/block/image5",
		"ui/tutorial/gimmick/block/image6",
	};

	/// <summary>
	/// Six user-facing gimmick descriptions, the same count as GIMMICK_TUTORIAL_STAGE_NO.
	/// </summary>
	public static readonly string[] GIMMICK_TUTORIAL_DESC =
	{
		"可根据箭头的方向改变行进路线",
		"使用机关可以搭桥",
		"放进入口，就能运至出口",
		"通过上面之后会加速",
		"凭借开关可以消除障碍物",
		"通过设置在机关间搭桥",
	};

	// Position
	public static readonly int FLOOR_X = 6;
	/// <summary>
	/// Together with FLOOR_X, this gives a floor of 6 by 6 cells; STAGE_H is 14.
	/// </summary>
	public static readonly int FLOOR_Y = 6;
	public static readonly int STAGE_H = 14;

	// Ball
	public static readonly float BALL_DEFAULT_SPEED = 4.0f;
	/// <summary>
	/// Decelerations are stored as negative numbers. Full slopes use ±7.5 and half slopes ±3.0,
	/// each acceleration matching its deceleration in size.
	/// </summary>
	public static readonly float BALL_DECELERATION = -2.0f;
	public static readonly float BALL_GRAVITY = -10.0f;
	public static readonly float SLOPE_ACCELERATION = 7.5f;
	public static readonly float SLOPE_DECELERATION = -7.5f;
	public static readonly float HALF_SLOPE_ACCELERATION = 3.0f;
	public static readonly float HALF_SLOPE_DECELERATION = -3.0f;
	public static readonly float CONVEYOR_ACCELERATION = 10.0f;
	/// <summary>
	/// The speed cap is 20, five times the default ball speed of 4.
	/// </summary>
	public static readonly float MAX_BALL_SPPED = 20.0f;

	// Screen
	public static readonly float BASE_SCREEN_WIDTH = 1080.0f;
	/// <summary>
	/// Reference height for vertical scaling. Advertising.ScalingMargin divides by it, and because
	/// it is a float the division happens in floating point.
	/// </summary>
	public static readonly float BASE_SCREEN_HEIGHT = 1920.0f;

	// Stage
	public static readonly int MAX_STAGE = 75;
	/// <summary>
	/// Declared const, not static readonly, so it can appear where a compile-time constant is
	/// required, such as a case label.
	/// </summary>
	public const int START_BONUS_STAGE = 77;
	public static readonly int MAX_BONUS_STAGE = 8;

	// Stage Parts
	public enum StageColor
	{
		/// <summary>
		/// Max is 8, the count of real colours, and matches the length of the three stage arrays.
		/// </summary>
		White,
		Blue,
		Green,
		YellowGreen,
		Orange,
		Red,
		Pink,
		Navy,
		Max,
	};

	/// <summary>
	/// None is 0, so a Floor field that has not been set reads as None.
	/// </summary>
	public enum Floor
	{
		None,
		Normal,
		Goal,
	};

	/// <summary>
	/// Opposite directions are two apart in this order (Down 0 and Up 2, Left 1 and Right 3), so
	/// for the four real values (d + 2) % 4 gives the same result as ReverseDirection.
	/// </summary>
	public enum Direction
	{
		Down,
		Left,
		Up,
		Right,
		Max,
	};

	/// <summary>
	/// Swaps each of the four real directions with its opposite. Max, or any other value, reaches
	/// the default case and returns Down, the value set at the start.
	/// </summary>
	public static Direction ReverseDirection(Direction dir) {
		Direction re_dir = Direction.Down;
		switch( dir ) {
		case Direction.Down:
			re_dir = Direction.Up;
			break;

		case Direction.Up:
			re_dir = Direction.Down;
			break;

		case Direction.Right:
			re_dir = Direction.Left;
			break;

		case Direction.Left:
			re_dir = Direction.Right;
			break;

		default:
			break;

		}
		return re_dir;
	}

	/// <summary>
	/// None is -1, so HalfSlope is 0 and Max is 12, the count of real parts; every real part can be
	/// used directly as an index from 0 to 11.
	/// </summary>
	public enum Parts
	{
		None = -1,
		HalfSlope,
		HalfBlock,
		Slope,
		Block,
		Arrow,
		Elevator,
		Dash,
		Bridge,
		LightBlock,
		Switch,
		Goal,
		LightBridge,
		Max,
	};

	/// <summary>
	/// None is 0, so an elevator direction that has not been set is None.
	/// </summary>
	public enum ElevatorDirection
	{
		None,
		Up,
		Down,
		Max,
	}

	/// <summary>
	/// These are Unity layer indices. Unity keeps 0 to 7 for built-in layers, so 8 and 9 are the
	/// first user layers. A layer mask for one of them is 1 &lt;&lt; value, e.g. 1 &lt;&lt; 9 = 512
	/// for Put.
	/// </summary>
	public enum Layer
	{
		Selecting = 8,
		Put = 9,
	}

	/// <summary>
	/// A bare file name with no directory part.
	/// </summary>
	public static readonly string PATH_NAME_SCREENSHOT = "ss.png";

	// String
	public static readonly string STAGE_SELECT_TEXT_CONFIRM = "要挑战WORLD.{0}吗？";
	public static readonly string BONUS_SELECT_TEXT_CONFIRM = "要挑战BONUS GAME吗？";
	public static readonly string TEXT_NOW_LOADING = "Now Loading";
	public static readonly string TEXT_BONUS_TITLE = "BONUS";

	/// <summary>
	/// Numbers from START_BONUS_STAGE (77) upward are bonus stages counted from 1: 77 gives
	/// "Bonus1" and 84 gives "Bonus8", matching MAX_BONUS_STAGE. Any lower number gives "World"
	/// followed by the number, e.g. 12 gives "World12".
	/// </summary>
	public static string StageName( int no ) {
		string str = string.Empty;
		if( no >= START_BONUS_STAGE ) {
			str = string.Format ( "Bonus{0}", no - START_BONUS_STAGE + 1 );
		}
		else {
			str = string.Format ( "World{0}", no );
		}
		return str;
	}

	public static readonly string PACKAGE_NAME = "com.app.blackhole";
	public static readonly string APP_NAME = "BLACK HOLE";
	public static readonly string PLAY_STORE_SHORT_PATH = "http://shortlink.example/url/app/";
	/// <summary>
	/// The store page address is a fixed prefix followed by PACKAGE_NAME, so it must be declared
	/// after PACKAGE_NAME.
	/// </summary>
	public static readonly string PLAY_STORE_PATH = "https://play.google.com/store/apps/details?id=" + PACKAGE_NAME;
	/// <summary>
	/// The share texts are built from APP_NAME, PLAY_STORE_SHORT_PATH and PLAY_STORE_PATH, which is
	/// why they come after those fields.
	/// </summary>
	public static readonly string SHARE_TWITTER_COMMENT = "你能通关吗？\n−−\n世界上最难的物理游戏\n−BLACK HOLE−\n" + "\n" + PLAY_STORE_SHORT_PATH + "\n\n#BLACKHOLE\n#物理游戏";
	public static readonly string SHARE_LINE_COMMENT = "世界上最难的物理游戏−BLACK HOLE−" + PLAY_STORE_SHORT_PATH;
	public static readonly string SHARE_FACEBOOK_COMMENT = APP_NAME;
	public static readonly string SHARE_INSTAGRAM_COMMENT = APP_NAME + "\n" + PLAY_STORE_PATH;

	// Review
	public static readonly string[,] TEXT_REVIEW =
	{
		{ "感谢您玩black hole。这个世界还在持续，逐渐去克服困难吧。方便的话，请向其他玩家写些建议吧。", 	"写建议",		"不写" },
		{ "能到达这里你真牛逼啊。这个世界会越来越困难的。方便的话，请向其他玩家写些诀窍吧", 				"写诀窍",		"跨过不写" },
		{ "恭喜您通过奖金阶段。今后若希望追加阶段，请写些评论来支持我们。",						"希望追加阶段",		"跨过" },
	};

	// App Promotion
	public static readonly string IMOBILE_PID				= "YOUR_IMOBILE_PID";
	public static readonly string IMOBILE_MID				= "YOUR_IMOBILE_MID";
	public static readonly string IMOBILE_SID				= "YOUR_IMOBILE_SID";
	public static readonly string IMOBILE_INST_PID			= "YOUR_IMOBILE_INST_PID";
	public static readonly string IMOBILE_INST_MID			= "YOUR_IMOBILE_INST_MID";
	public static readonly string IMOBILE_INST_SID			= "YOUR_IMOBILE_INST_SID";
	/// <summary>
	/// Advertising.ShowIMobileInst shows an interstitial once every this many calls.
	/// </summary>
	public static readonly int IMOBILE_VIEW_INTERVAL		= 3;

	/// <summary>
	/// Advertising copies these three identifiers into AndroidLocationID before it calls initADG on
	/// each banner slot.
	/// </summary>
	public static readonly string ADGEN_RECT				= "YOUR_ADGEN_RECT_ID";
	public static readonly string ADGEN_HEADER				= "YOUR_ADGEN_HEADER_ID";
	public static readonly string ADGEN_FOOTER				= "YOUR_ADGEN_FOOTER_ID";

	public static readonly string APPLIPROMATION_APP_KEY 	= "YOUR_APPLIPROMOTION_APP_KEY";

	public static readonly string ADSTIR_MEDIA_ID			= "YOUR_ADSTIR_MEDIA_ID";
	public static readonly int ADSTIR_SPOT					= 1;

	public static readonly int PARTY_TRACK_ID				= 0;
	public static readonly string PARTY_TRACK_KEY			= "YOUR_PARTY_TRACK_KEY";
}
