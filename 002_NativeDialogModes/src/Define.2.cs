using UnityEngine;

public class Define
{
	/// <summary>
	/// Fixed 60 fps frame step in seconds (1 / 60 ≈ 0.0166667).
	/// </summary>
	public const float DeltaTime = 0.01666666f;

	/// <summary>
	/// Highest regular stage number. Stage numbers above this are bonus stages, and next/previous
	/// navigation wraps between 1 and this value.
	/// </summary>
	public const int MAX_STAGE = 40;

	// Map Define

	public const int FLOOR_X = 10;
	/// <summary>
	/// Floor grid size. GameManager allocates Floor as [FLOOR_X, FLOOR_Y], so every floor x and y
	/// from level data must fall in 0..9.
	/// </summary>
	public const int FLOOR_Y = 10;

	/// <summary>
	/// Height range used when scanning for switch blocks. The loop runs h from -STAGE_H up to
	/// STAGE_H - 1.
	/// </summary>
	public const int STAGE_H = 10;

	public const float BALL_MOVE_INTERVAL = 0.3f;

	public const string GO_NAME_BALL = "ball";
	public const string GO_NAME_SET = "set";
	public const string GO_NAME_START = "start";
	public const string GO_NAME_GOAL = "goal";
	public const string GO_NAME_STAGE = "stage";

	public const string GO_NAME_PARTS_DUMMY = "parts_dummy";
	public const string GO_NAME_PARTS_TEMP = "parts_temp";
	public const string GO_NAME_PARTS_FIXED = "parts_fixed";
	public const string GO_NAME_BRIDGE = "bridge";

	public const string GO_NAME_PARTS_TUNNEL0 = "tunnel";
	public const string GO_NAME_PARTS_TUNNEL1 = "tunnel1";

	public const string GO_NAME_GOAL_DUMMY = "goal_dummy";

	/// <summary>
	/// Scene-hierarchy paths like these are matched by GameObject.Find, so renaming a node in the
	/// scene breaks the lookup.
	/// </summary>
	public const string PATH_BALL = "ball/ball";
	public const string GO_PATH_SET = "stage/set";
	public const string GO_PATH_START_LEFT = "stage/root_floor/start";
	public const string GO_PATH_START_RIGHT = "stage/root_floor/start1";
	public const string GO_PATH_GOAL = "stage/root_floor/goal";
	public const string PATH_TUNNEL_ORB = "tunnel_orb";

	public const string PATH_PREFAB_BG_BOARD = "prefab/BgBoard";

	public const string PATH_PREFAB_BALL = "prefab/ball";

	public const string PATH_PREFAB_START = "prefab/start";

	public const string PATH_PREFAB_GOAL = "prefab/goal";
	public const string PATH_PREFAB_GOAL_DUMMY = "prefab/goal_dummy";

	public const string PATH_PREFAB_TUNNEL0 = "prefab/tunnel";
	public const string PATH_PREFAB_TUNNEL1 = "prefab/tunnel_1";

	public const string PATH_PREFAB_PARTS_HALF_SLOPE = "prefab/parts/half_slope";
	public const string PATH_PREFAB_PARTS_HALF_LIGHT_SLOPE = "prefab/parts/half_light_slope";
	public const string PATH_PREFAB_PARTS_HALF_BLOCK = "prefab/parts/half_block";
	public const string PATH_PREFAB_PARTS_ARROW = "prefab/parts/arrow";
	public const string PATH_PREFAB_PARTS_SLOPE = "prefab/parts/slope";
	public const string PATH_PREFAB_PARTS_LIGHT_SLOPE = "prefab/parts/light_slope";
	public const string PATH_PREFAB_PARTS_BLOCK = "prefab/parts/block";
	public const string PATH_PREFAB_PARTS_LIGHT_BLOCK = "prefab/parts/light_block";
	public const string PATH_PREFAB_PARTS_ELEVATOR = "prefab/parts/elevator";
	public const string PATH_PREFAB_PARTS_BRIDGE = "prefab/parts/bridge";
	public const string PATH_PREFAB_PARTS_CONVEYOR = "prefab/parts/conveyor";

	public const string PATH_PREFAB_STAGE_BLOCK = "prefab/stage_block";
	public const string PATH_PREFAB_STAGE_SWITCH = "prefab/stage_switch_block";
	public const string PATH_PREFAB_STAGE_SWITCH_GOAL = "prefab/stage_switch_goal";

	public const string PATH_PREFAB_CHECK_PARTS = "prefab/checker/";
	public const string PATH_PREFAB_CHECK_PARTS_BLOCK = "block_checker";
	public const string PATH_PREFAB_CHECK_PARTS_HALF = "half_checker";
	public const string PATH_PREFAB_CHECK_PARTS_SLOPE = "slope_checker";
	public const string PATH_PREFAB_CHECK_PARTS_ARROW = "arrow_checker";
	public const string PATH_PREFAB_CHECK_PARTS_HALF_BLOCK = "half_block_checker";
	public const string PATH_PREFAB_CHECK_PARTS_ELEVATOR = "elevator_checker";
	public const string PATH_PREFAB_CHECK_PARTS_CONVEYOR = "conveyor_checker";
	public const string PATH_PREFAB_CHECK_PARTS_BRIDGE = "bridge_checker";

	public const string GO_NAME_DELETE_CONTROLLER = "delete_ctrl";
	public const string PATH_PREFAB_DELETE_CTRL = "prefab/delete_controller";

	public const string GO_NAME_REPLACE_CONTROLLER = "replace_ctrl";
	public const string PATH_PREFAB_REPLACE_CTRL = "prefab/replace_controller";

	public const string GO_NAME_TUTORIAL_HAND = "tutorial_hand";
	public const string PATH_PREFAB_TUTORIAL_HAND = "prefab/ui/tutorial_hand";

	public const string PATH_PREFAB_STAGE_NO = "prefab/ui/{0}";

	/// <summary>
	/// Format arguments are the wall column and the tile index. Each tile spans two height steps,
	/// so callers pass h / 2.
	/// </summary>
	public const string GO_PATH_WALL_LEFT = "stage/root_wall_1/wall_{0}/tile{1}";
	public const string GO_PATH_WALL_RIGHT = "stage/root_wall_1/wall1_{0}/tile{1}";
	public const string GO_PATH_ROOT_FLOOR = "stage/root_floor";

	public const string GO_PATH_ROOT_WALL_LEFT = "stage/root_wall_1";
	/// <summary>
	/// Both wall roots resolve to the same node, so left and right openings share one parent
	/// transform.
	/// </summary>
	public const string GO_PATH_ROOT_WALL_RIGHT = "stage/root_wall_1";

	/// <summary>
	/// Format arguments are floor x then floor y, e.g. "stage/root_floor/floor_3_7".
	/// </summary>
	public const string GO_PATH_FLOOR = "stage/root_floor/floor_{0}_{1}";

	public const string GO_PATH_DELETE_CTRL = "stage/parts_fixed/delete_ctrl";
	public const string GO_PATH_REPLACE_CTRL = "stage/parts_fixed/replace_ctrl";

	public const string EFT_PATH_HIT0 = "prefab/effect/fx_collision/fx_collision01";
	public const string EFT_PATH_HIT1 = "prefab/effect/fx_collision/fx_collision02";
	public const string EFT_PATH_HIT2 = "prefab/effect/fx_collision/fx_collision03";
	public const string EFT_PATH_HIT3 = "prefab/effect/fx_collision/fx_collision04";
	public const string EFT_PATH_HIT4 = "prefab/effect/fx_collision/fx_collision05";

	public const string EFT_SWITCH = "prefab/effect/fx_switch";
	public const string EFT_GOAL_LOOP = "prefab/effect/fx_goal";
	public const string EFT_BLOCK_SHAKE_SMOKE = "prefab/effect/fx_smoke";
	public const string EFT_BLOCK_SHAKE_HIT = "prefab/effect/fx_hit_soil";
	public const string EFT_BALL_TRAIL_MINT = "prefab/effect/fx_ball_trail";
	public const string EFT_BALL_TRAIL_RAINBOW = "prefab/effect/fx_ball_trail_rainbow";
	public const string EFT_BALL_TRAIL_GOLD = "prefab/effect/fx_ball_trail_gold";
	public const string EFT_BALL_BLUE_FLAME = "prefab/effect/fx_blue_flame";
	public const string EFT_BALL_GREEN_FLAME = "prefab/effect/fx_green_flame";

	/// <summary>
	/// Save-slot base for the bonus episode. GameManager reads the clear flag at index
	/// START_BONUS_STAGE + 3 = 33.
	/// </summary>
	public const int START_BONUS_STAGE = 30;

	/// <summary>
	/// Per-stage UI positions in canvas units. Blank lines group the entries into chapters of 1 +
	/// 8, 9, 8 and 10.
	/// </summary>
	public static Vector2[] StageLayout = new Vector2[]{
		new Vector2(-101, 21),

		new Vector2(-20, -142),
		new Vector2(110, -183),
		new Vector2(177, -51),
		new Vector2(147, 102),
		new Vector2(246, 122),
		new Vector2(198, 55),
		new Vector2(188, -108),
		new Vector2(44, -202),

		new Vector2(0, -129),
		new Vector2(119, -96),
		new Vector2(125, 25),
		new Vector2(232, 40),
		new Vector2(231, -129),
		new Vector2(158, -223),
		new Vector2(116, -75),
		new Vector2(27, -101),
		new Vector2(-127, -255),

		new Vector2(19, -211),
		new Vector2(213, -247),
		new Vector2(237, -85),
		new Vector2(232, 101),
		new Vector2(109, 148),
		new Vector2(104, -23),
		new Vector2(133, -92),
		new Vector2(-36, -139),

		new Vector2(-7, -179),
		new Vector2(69, -197),
		new Vector2(192, -9),
		new Vector2(260, -51),
		new Vector2(233, -170),
		new Vector2(141, -95),
		new Vector2(58, -21),
		new Vector2(-117, -61),
		new Vector2(-82, -237),
		new Vector2(-158, -214),
	};

	/// <summary>
	/// Positions for bonus entries, indexed by GetBonusPos.
	/// </summary>
	public static Vector2[] ScrollLayout = new Vector2[]{
		new Vector2(-29, -129),
		new Vector2(128, 91),
		new Vector2(-197, 56),

		new Vector2(-26, 21),
		new Vector2(-229, -126),
		new Vector2(-51, 199),

		new Vector2(-95, 408),
		new Vector2(88, -16),
		new Vector2(-5, 88),
	};

	/// <summary>
	/// Returns the origin for any index past the table instead of throwing. A negative index is not
	/// guarded.
	/// </summary>
	public static Vector2 GetBonusPos(int i)
	{
		if (i >= Define.ScrollLayout.Length)
		{
			return Vector2.zero;
		}

		return Define.ScrollLayout[i];
	}

	/// <summary>
	/// GameManager picks the colour from (StageNo - 1) % 8, so the enum must keep exactly 8 members
	/// in this order. For example, stage 9 maps to Mint.
	/// </summary>
	public enum StageColor
	{
		Mint = 0,
		Rainbow,
		Light_Blue,
		Coral,
		Pink,
		Gold,
		Hot_Coral,
		Yellow_Blue,
	}

	public enum Direction
	{
		Left,
		Up,
		Right,
		Down,
	}

	/// <summary>
	/// The numeric values are significant: None is -1 so HalfSlope starts at 0. Stage data and save
	/// data may store these as integers, so do not reorder.
	/// </summary>
	public enum Parts
	{
		None = -1,
		HalfSlope,
		Slope,
		Elevator,
		HalfBlock,
		Block,
		LightBlock,
		Arrow,
		Dash,
		Tunnel,
		Goal,
		Bridge,
		Switch,
	}

	/// <summary>
	/// Lock is given -1 explicitly so that None = 0 and Normal = 1 stay unchanged.
	/// </summary>
	public enum Floor
	{
		None,
		Normal,
		Goal,
		Lock = -1,
	}

	public static Vector2 BASE_SCREEN = new Vector2( 640, 1136 );
	public static int BASE_SCREEN_HEIGHT = 1196;
	/// <summary>
	/// World units per pixel of the reference height: 10 / 1196 ≈ 0.00836.
	/// </summary>
	public static float RATE_SCREEN = 1.0f / (float)BASE_SCREEN_HEIGHT * 10f;

	/// <summary>
	/// Zero-padded two-digit name for analytics, e.g. 7 -&gt; "Stage_07". Values of 100 or more get
	/// three digits.
	/// </summary>
	public static string StageName(int stageNo)
	{
		return "Stage_" + stageNo.ToString("D2");
	}

	/// <summary>
	/// Rows are review prompt types 0..2 chosen in OnClearWindow. Columns are title, message and
	/// button text.
	/// </summary>
	public static string[,] TEXT_REVIEW = new string[,] {
		{ "お願い", "面白かったら星5評価を付けてね", "評価・感想を描く" },
		{ "お願い", "かわいそうなところが面白いですよね", "評価・感想を描く" },
		{ "お願い", "かわいそうって言われると、ちょっとうれしかったりして", "評価・感想を描く" },
	};

	/// <summary>
	/// Index i here pairs with Config.IsGimmickTutorial[i], so the order must match the saved
	/// flags. Stage 12 appears twice, and only its first entry can ever fire, because the lookup
	/// stops at the first match.
	/// </summary>
	public static int[] GIMMICK_TUTORIAL_STAGE_NO = new int[]{
		4,
		12,
		16,
		21,
		22,
		12,
		32,
		28,
	};
}
