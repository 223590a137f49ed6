// The Player's asset side: what a Unity build ships in its Resources folder and asset files.
// Stage and answer data are loaded from data/stage.json and data/clear.json into the game's ScriptableObjects;
// prefabs, materials and textures are built here from the game's own components. Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Holds the loaded stage and answer assets in static fields. Scenes.Boot calls Load before it
	/// registers any scene, so the game scene's builder finds Stages and Answers already filled.
	/// </summary>
	public static class Assets
	{
		/// <summary>Folder of stage.json and clear.json (next to the Player's binary).</summary>
		public static string DataFolder = Path.Combine(AppContext.BaseDirectory, "data");

		/// <summary>
		/// Stays null until Load runs. After Load, every stage entry has non-null Floor,
		/// StageParts, Tunnel and Parts, even where the JSON leaves them out.
		/// </summary>
		public static StageAsset Stages;
		/// <summary>
		/// Stays null until Load runs. After Load, every answer set's data list is non-null.
		/// </summary>
		public static ClearAsset Answers;

		/// <summary>
		/// IncludeFields makes System.Text.Json read public fields as well as properties. The
		/// string enum converter accepts enum values written by name in the JSON as well as by
		/// number.
		/// </summary>
		static readonly JsonSerializerOptions Json = new JsonSerializerOptions
		{
			IncludeFields = true,
			Converters = { new JsonStringEnumConverter() },
		};

		/// <summary>Registers every prefab, material and texture, and loads the stage and answer data.</summary>
		public static void Load()
		{
			// A build's StreamingAssets folder ships next to it, read-only.
			EngineHost.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			// ScriptableObjects are made with CreateInstance, not with new.
			Stages = ScriptableObject.CreateInstance<StageAsset>();
			// Read throws if stage.json is missing or has no top-level "Stage" property. Load does
			// not catch this, so the loading stops there.
			Stages.Stage = Read<List<StageAsset.StageData>>("stage.json", "Stage");
			// If "Stage" holds JSON null, Deserialize returns null and this loop throws.
			foreach (StageAsset.StageData s in Stages.Stage)
			{
				// Unity's serialiser never leaves a serialised array or list null.
				s.Floor = s.Floor ?? new StageAsset.FloorData[0];
				s.StageParts = s.StageParts ?? new StageAsset.StagePartsData[0];
				s.Tunnel = s.Tunnel ?? new StageAsset.TunnelData[0];
				// Parts is a List rather than an array, so a missing value becomes an empty list.
				// Later code can then iterate or add to it without a null check.
				s.Parts = s.Parts ?? new List<StageAsset.PartsData>();
			}
			// The same pattern applied to clear.json and its top-level "Clear" property.
			Answers = ScriptableObject.CreateInstance<ClearAsset>();
			Answers.Clear = Read<List<ClearAsset.SetDataArray>>("clear.json", "Clear");
			foreach (ClearAsset.SetDataArray a in Answers.Clear)
			{
				a.data = a.data ?? new List<ClearAsset.SetData>();
			}
			// Runs after the data is loaded. Nothing in RegisterResources reads Stages or Answers.
			RegisterResources();
		}

		/// <summary>
		/// Parses the whole file but deserialises only the named top-level property, so any other
		/// properties are ignored. Disposing the JsonDocument frees its buffers once the objects
		/// are built. A missing property throws KeyNotFoundException.
		/// </summary>
		static T Read<T>(string file, string field)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataFolder, file))))
			{
				return doc.RootElement.GetProperty(field).Deserialize<T>(Json);
			}
		}

		// ------------------------------------------------------------------------------------------------
		// Resources
		// ------------------------------------------------------------------------------------------------
		static void RegisterResources()
		{
			// Each material is named after the last segment of its path. For example, a path
			// "dir/name" gives a material called "name", and it is registered under the full path.
			foreach (string path in new[] { Define.MAT_PARTS_MOVING, Define.MAT_PARTS_PUT, Define.MAT_BALL_FAILED })
			{
				EngineHost.Register(path, new Material(Path.GetFileName(path)));
			}
			foreach (string path in Define.PathStageMaterial)
			{
				EngineHost.Register(path, new Material(Path.GetFileName(path)));
			}
			List<string> textures = new List<string>
			{
				Define.TEXTURE_BTN_FOOTER, Define.TEXTURE_BTN_FOOTER_PUSH, Define.TEXTURE_BTN_CLOSE, Define.TEXTURE_BTN_NEXTWORLD,
				Define.TEXTURE_BTN_OK, Define.TEXTURE_TUTORIAL_ARROW_LEFT, Define.TEXTURE_TUTORIAL_ARROW_UP,
				Define.TEXTURE_TUTORIAL_ARROW_RIGHT, Define.TEXTURE_TUTORIAL_ARROW_DOWN,
			};
			// Arrow and conveyor textures come as path lists and join the fixed UI textures.
			textures.AddRange(Define.PathStageArrowTex);
			textures.AddRange(Define.PathStageConveyorTex);
			// Each tutorial animation is an array of frame paths. They are flattened into the same
			// list so that each frame gets its own texture.
			foreach (string[] frames in new[] { Define.TEXTURE_TUTORIAL_ARROW, Define.TEXTURE_TUTORIAL_BRIDGE, Define.TEXTURE_TUTORIAL_ELEVATOR,
				Define.TEXTURE_TUTORIAL_CONVEYOR, Define.TEXTURE_TUTORIAL_SWITCH, Define.TEXTURE_TUTORIAL_LIGHT_BLOCK })
			{
				textures.AddRange(frames);
			}
			foreach (string path in textures)
			{
				// Each path gets its own 4x4 blank texture, registered under that path.
				EngineHost.Register(path, Blank(path));
			}

			// Parts the player places: root with its Parts* component, child "mesh" with renderer and collider.
			Part<PartsHalfSlope>(Define.PATH_PREFAB_PARTS_HALF_SLOPE, 0.5f, false);
			Part<PartsHalfBlock>(Define.PATH_PREFAB_PARTS_HALF_BLOCK, 0.5f, false);
			Part<PartsSlope>(Define.PATH_PREFAB_PARTS_SLOPE, 1f, false);
			Part<PartsBlock>(Define.PATH_PREFAB_PARTS_BLOCK, 1f, false);
			// The last argument adds a MaterialController to the mesh child. The arrow, light
			// block and conveyor get one, and so do both elevators through Elevator.
			Part<PartsArrow>(Define.PATH_PREFAB_PARTS_ARROW, 0.5f, true);
			Part<PartsBridge>(Define.PATH_PREFAB_PARTS_BRIDGE, 0.5f, false);
			Part<PartsLightBlock>(Define.PATH_PREFAB_PARTS_LIGHT_BLOCK, 0.5f, true);
			Part<PartsLightBridge>(Define.PATH_PREFAB_PARTS_LIGHT_BRIDGE, 0.5f, false);
			// Part returns the mesh child, not the root. So the conveyor's texture animation and
			// material controller sit on the object that holds the renderer.
			GameObject conveyorMesh = Part<PartsConveyor>(Define.PATH_PREFAB_PARTS_CONVEYOR, 0.5f, true);
			conveyorMesh.AddComponent<TexAnimConveyor>();
			conveyorMesh.AddComponent<StageMaterialController>().SetType = StageMaterialController.Type.Conveyor;
			Elevator(Define.PATH_PREFAB_PARTS_ELEVATOR_BASE, PartsElevator.SetType.Base);
			Elevator(Define.PATH_PREFAB_PARTS_ELEVATOR_UPPER, PartsElevator.SetType.Upper);
			// A switch's mesh gets an Animation and a "button" child. Height 0 gives the button no
			// collider, and its MaterialController is added directly.
			GameObject switchMesh = Part<PartsSwitch>(Define.PATH_PREFAB_PARTS_SWITCH, 0.5f, false);
			switchMesh.AddComponent<Animation>();
			Mesh(switchMesh, "button", 0f, false).AddComponent<MaterialController>();

			// The stage's own objects.
			GameObject ball = Prefab<Ball>(Define.PATH_PREFAB_BALL);
			// Mesh centres a child at (0.5, 0, 0.5). The ball's mesh is moved back to its root's
			// origin, and it has no collider.
			Mesh(ball, "mesh", 0f, false).transform.localPosition = Vector3.zero;
			GameObject start = Prefab<StartController>(Define.PATH_PREFAB_START);
			Mesh(start, "mesh", 0f, false).AddComponent<StageMaterialController>().SetType = StageMaterialController.Type.Arrow;
			// Apart from its mesh, the start prefab has two empty children, "up" and "down".
			EngineHost.CreateChild(start, "up");
			EngineHost.CreateChild(start, "down");
			foreach (string path in new[] { Define.PATH_PREFAB_TUNNEL0, Define.PATH_PREFAB_TUNNEL1 })
			{
				// Tunnels also carry a StartController. Their mesh holds a "plate" child, and
				// neither has a collider.
				GameObject tunnel = Prefab<StartController>(path);
				Mesh(Mesh(tunnel, "mesh", 0f, false), "plate", 0f, false);
			}
			Goal(Define.PATH_PREFAB_GOAL, false);
			Goal(Define.PATH_PREFAB_STAGE_SWITCH_GOAL, true);
			Prefab<PartsGoalDummy>(Define.PATH_PREFAB_GOAL_DUMMY);
			// The stage's own block uses the same PartsBlock as the placed block, but its mesh
			// gets a StageMaterialController instead of a MaterialController.
			Mesh(Prefab<PartsBlock>(Define.PATH_PREFAB_STAGE_BLOCK), "mesh", 1f, false).AddComponent<StageMaterialController>();
			Mesh(Prefab<PartsSwitchBlock>(Define.PATH_PREFAB_STAGE_SWITCH), "mesh", 1f, false).AddComponent<StageMaterialController>();
			Prefab<PartsReplaceControler>(Define.PATH_PREFAB_REPLACE_CTRL);
			Prefab<PartsDeleteControler>(Define.PATH_PREFAB_DELETE_CTRL);
			foreach (string path in new[] { Define.EFT_BALL_FAILED, Define.EFT_GOAL, Define.EFT_GOAL_LOOP })
			{
				// Effects are bare prefabs named after their file name, with no component added
				// here.
				Register(EngineHost.CreatePrefab(Path.GetFileName(path)), path);
			}
			// Two floor paths are formed by appending "0" and "1" to the tutorial floor path.
			foreach (string path in new[] { Define.PATH_PREFAB_TUTORIAL_FLOOR + "0", Define.PATH_PREFAB_TUTORIAL_FLOOR + "1", Define.PATH_PREFAB_TUTORIAL_BLOCK })
			{
				GameObject flash = Prefab<TutorialFloorFlashing>(path);
				// The curve is a triangle pulse: 0 at t=0, 1 at t=0.5, and back to 0 at t=1.
				flash.GetComponent<TutorialFloorFlashing>().Curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
				Mesh(flash, "mesh", 0f, false);
			}
			Register(EngineHost.CreatePrefab("navi", true), Define.PREFAB_TUTORIAL_NAVI);
			StagePanels();
		}

		/// <summary>A blank placeholder texture named after its path.</summary>
		public static Texture2D Blank(string path)
		{
			// A 4x4 texture is the whole content. Only its name, the file name of the path, tells
			// one blank apart from another.
			Texture2D tex = new Texture2D(4, 4);
			tex.name = Path.GetFileName(path);
			return tex;
		}

		/// <summary>
		/// Returns the prefab so that calls can chain.
		/// </summary>
		static GameObject Register(GameObject prefab, string path)
		{
			EngineHost.Register(path, prefab);
			return prefab;
		}

		/// <summary>
		/// The root is named after the path's last segment and holds one T, but it is registered
		/// under the whole path. So lookups use the path, while the object's name is only its last
		/// segment.
		/// </summary>
		static GameObject Prefab<T>(string path) where T : Component
		{
			GameObject prefab = EngineHost.CreatePrefab(Path.GetFileName(path));
			prefab.AddComponent<T>();
			return Register(prefab, path);
		}

		/// <summary>A child with a renderer, centred on the cell, and a box collider of that height when height > 0.</summary>
		static GameObject Mesh(GameObject parent, string name, float height, bool controller)
		{
			GameObject mesh = EngineHost.CreateChild(parent, name);
			// (0.5, 0, 0.5) puts the child at the centre of the cell whose corner is the parent's
			// origin.
			mesh.transform.localPosition = new Vector3(0.5f, 0f, 0.5f);
			// Every mesh gets its own material, named after parent and child. For example, a
			// parent "block" with child "mesh" gives "block_mesh".
			mesh.AddComponent<MeshRenderer>().material = new Material(parent.name + "_" + name);
			// With height 0 there is no collider, so Physics.Raycast cannot hit this child.
			if (height > 0f)
			{
				BoxCollider box = mesh.AddComponent<BoxCollider>();
				// The box's bottom rests on the child's origin. For height 1: centre y 0.5, size
				// 0.9 x 1 x 0.9. That is 0.1 narrower than a cell, so the boxes of neighbouring
				// cells do not touch.
				box.center = new Vector3(0f, height * 0.5f, 0f);
				box.size = new Vector3(0.9f, height, 0.9f);
			}
			if (controller)
			{
				mesh.AddComponent<MaterialController>();
			}
			return mesh;
		}

		static GameObject Part<T>(string path, float height, bool controller) where T : Component
		{
			return Mesh(Prefab<T>(path), "mesh", height, controller);
		}

		static void Elevator(string path, PartsElevator.SetType type)
		{
			// Part returns the mesh child, whose parent is the root that holds the PartsElevator.
			GameObject mesh = Part<PartsElevator>(path, 1f, true);
			PartsElevator elevator = mesh.transform.parent.gameObject.GetComponent<PartsElevator>();
			elevator.Type = type;
			// The on material is kept on the component rather than on the renderer.
			elevator.OnMaterial = new Material("elv_on");
			// Replaces the single material Mesh gave with two: body first, then off.
			mesh.GetComponent<MeshRenderer>().materials = new[] { new Material("elv_body"), new Material("elv_off") };
		}

		static void Goal(string path, bool isSwitch)
		{
			GameObject goal = Prefab<PartsGoal>(path);
			// The goal's mesh and its "wall_shadow" child have no collider. The "gate" child is a
			// bare node with an Animation.
			Mesh(Mesh(goal, "mesh", 0f, false), "wall_shadow", 0f, false);
			EngineHost.CreateChild(goal, "gate").AddComponent<Animation>();
			if (isSwitch)
			{
				// Only the switch goal gets a PartsSwitchBlock, marked as a goal.
				goal.AddComponent<PartsSwitchBlock>().IsGoal = true;
			}
		}

		/// <summary>The stage select's panels: five stages a panel, or one bonus stage.</summary>
		static void StagePanels()
		{
			// Five child slots, named "panel_stage_child0" to "panel_stage_child4". Each slot
			// holds a "release" button and a "lock" button that cannot be pressed.
			GameObject panel = Register(EngineHost.CreatePrefab("panel_stage", true), Define.PATH_PREFAB_PANEL_STAGE);
			for (int i = 0; i < 5; i++)
			{
				// Created inactive, like release and lock below, so a slot shows nothing until the
				// game activates parts of it.
				GameObject child = Scenes.Node(panel, "panel_stage_child" + i, false);
				GameObject release = Scenes.Node(child, "release", false);
				release.AddComponent<UnityEngine.UI.Button>();
				GameObject up = Scenes.Node(release, "up");
				Scenes.Node(up, "tutorial", false);
				Scenes.Node(up, "clear", false);
				// The stage number label starts empty.
				Scenes.Label(Scenes.Node(release, "down"), "num", "");
				Scenes.Node(child, "lock", false).AddComponent<UnityEngine.UI.Button>().interactable = false;
			}
			// The bonus panel has a single "bonus" button and a "lock" node, both inactive.
			GameObject bonus = Register(EngineHost.CreatePrefab("panel_stage_bonus", true), Define.PATH_PREFAB_PANEL_STAGE_BONUS);
			Scenes.Node(bonus, "bonus", false).AddComponent<UnityEngine.UI.Button>();
			Scenes.Node(bonus, "lock", false);
		}
	}
}
