/*
 * Holds the game's shared constants: GameObject names and scene paths, Resources paths for prefabs
 * and effects, two tables of 2D layout positions, and a reference screen size with a rate derived
 * from it. Every member is static, so callers read them through the class name. The Vector2 tables
 * are public arrays, so any caller can overwrite an element for the rest of the run.
 */
using UnityEngine;

public partial class Define
{
	/// <summary>
	/// 0.01666666 is one sixtieth of a second, cut short, which matches the 60 frames per second
	/// that GameManager.Awake asks for.
	/// </summary>
	public const float DeltaTime = 0.01666666f;

	public const float BALL_MOVE_INTERVAL = 0.3f;

	/// <summary>
	/// Same text as the name that GameManager.CreateGoal gives each goal instance it creates.
	/// </summary>
	public const string GO_NAME_GOAL = "goal";

	public const string GO_NAME_PARTS_TEMP = "parts_temp";
	public const string GO_NAME_BRIDGE = "bridge";

	public const string PATH_BALL = "ball/ball";
	public const string GO_PATH_SET = "stage/set";
	public const string PATH_TUNNEL_ORB = "tunnel_orb";

	public const string PATH_PREFAB_BG_BOARD = "prefab/BgBoard";

	public const string PATH_PREFAB_PARTS_HALF_LIGHT_SLOPE = "prefab/parts/half_light_slope";
	public const string PATH_PREFAB_PARTS_LIGHT_SLOPE = "prefab/parts/light_slope";
	public const string PATH_PREFAB_PARTS_ELEVATOR = "prefab/parts/elevator";

	/// <summary>
	/// Ends in a slash, so appending one of the checker names below gives a full path such as
	/// prefab/checker/block_checker.
	/// </summary>
	public const string PATH_PREFAB_CHECK_PARTS = "prefab/checker/";
	public const string PATH_PREFAB_CHECK_PARTS_BLOCK = "block_checker";
	public const string PATH_PREFAB_CHECK_PARTS_HALF = "half_checker";
	public const string PATH_PREFAB_CHECK_PARTS_SLOPE = "slope_checker";
	public const string PATH_PREFAB_CHECK_PARTS_ARROW = "arrow_checker";
	public const string PATH_PREFAB_CHECK_PARTS_HALF_BLOCK = "half_block_checker";
	public const string PATH_PREFAB_CHECK_PARTS_ELEVATOR = "elevator_checker";
	public const string PATH_PREFAB_CHECK_PARTS_CONVEYOR = "conveyor_checker";
	public const string PATH_PREFAB_CHECK_PARTS_BRIDGE = "bridge_checker";

	public const string GO_NAME_TUTORIAL_HAND = "tutorial_hand";
	public const string PATH_PREFAB_TUTORIAL_HAND = "prefab/ui/tutorial_hand";

	/// <summary>
	/// Composite format string: string.Format with one argument puts that argument where {0} is,
	/// giving a path under prefab/ui.
	/// </summary>
	public const string PATH_PREFAB_STAGE_NO = "prefab/ui/{0}";

	public const string EFT_PATH_HIT0 = "prefab/effect/fx_collision/fx_collision01";
	public const string EFT_PATH_HIT1 = "prefab/effect/fx_collision/fx_collision02";
	public const string EFT_PATH_HIT2 = "prefab/effect/fx_collision/fx_collision03";
	public const string EFT_PATH_HIT3 = "prefab/effect/fx_collision/fx_collision04";
	public const string EFT_PATH_HIT4 = "prefab/effect/fx_collision/fx_collision05";

	public const string EFT_SWITCH = "prefab/effect/fx_switch";
	public const string EFT_BLOCK_SHAKE_SMOKE = "prefab/effect/fx_smoke";
	public const string EFT_BLOCK_SHAKE_HIT = "prefab/effect/fx_hit_soil";
	public const string EFT_BALL_TRAIL_MINT = "prefab/effect/fx_ball_trail";
	public const string EFT_BALL_TRAIL_RAINBOW = "prefab/effect/fx_ball_trail_rainbow";
	public const string EFT_BALL_TRAIL_GOLD = "prefab/effect/fx_ball_trail_gold";
	public const string EFT_BALL_BLUE_FLAME = "prefab/effect/fx_blue_flame";
	public const string EFT_BALL_GREEN_FLAME = "prefab/effect/fx_green_flame";

	/// <summary>
	/// 36 positions, grouped by blank lines into runs of 1, 8, 9, 8 and 10; the blank lines only
	/// separate groups and add no entries.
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
	/// Nine positions in three groups of three; GetBonusPos reads them with a bound check on the
	/// upper end.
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
	/// For example, i = 2 returns (-197, 56), and any i of 9 or more returns Vector2.zero instead
	/// of throwing.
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
	/// A static field, not a constant, so an assignment anywhere changes the reference size for
	/// every later reader.
	/// </summary>
	public static Vector2 BASE_SCREEN = new Vector2( 640, 1136 );
	/// <summary>
	/// World units per pixel of the reference height: 10 / 1920 ≈ 0.00521.
	/// </summary>
	public static float RATE_SCREEN = 1.0f / BASE_SCREEN_HEIGHT * 10f;

}
