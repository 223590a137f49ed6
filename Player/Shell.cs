// The Player's input side: typed commands stand for the player's fingers (UI taps, touches on the board, drags),
// the passing of time, the editor's inspector buttons, and a look at the scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public class Shell
	{
		readonly TextWriter _Out;

		public Shell(TextWriter output)
		{
			_Out = output;
		}

		public const string Help =
			"commands: tap <path> | touch <x> <y> <h> | drag <path> <dx> <dy> | wait <seconds> | button <path> <field> | set <path> <field> <value> | show | quit";

		/// <summary>Reads commands until quit or the end of input.</summary>
		public void Run(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				if (!Execute(line))
				{
					break;
				}
			}
		}

		/// <summary>Runs one command; false on quit. A bad command prints why and changes nothing.</summary>
		public bool Execute(string line)
		{
			string[] a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#"))
			{
				return true;
			}
			try
			{
				switch (a[0])
				{
					case "tap": Need(a, 2); Tap(Find(a[1])); break;
					case "touch": Need(a, 4); Touch(Int(a[1]), Int(a[2]), Int(a[3])); break;
					case "drag": Need(a, 4); Drag(Find(a[1]), Float(a[2]), Float(a[3])); break;
					case "wait": Need(a, 2); EngineHost.Step(Math.Max(1, (int)Math.Round(Float(a[1]) * 60f))); break;
					case "button": Need(a, 3); InspectorButton(Find(a[1]), a[2]); break;
					case "set": Need(a, 4); InspectorField(Find(a[1]), a[2], a[3]); break;
					case "show": Show(); break;
					case "quit": return false;
					default: throw new ArgumentException(Help);
				}
			}
			catch (ArgumentException e)
			{
				_Out.WriteLine("? " + e.Message);
			}
			return true;
		}

		static void Need(string[] a, int n)
		{
			if (a.Length < n) throw new ArgumentException(Help);
		}

		static int Int(string s)
		{
			int v;
			if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) throw new ArgumentException("not a whole number: " + s);
			return v;
		}

		static float Float(string s)
		{
			float v;
			if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) throw new ArgumentException("not a number: " + s);
			return v;
		}

		/// <summary>
		/// A scene object by its whole path, or by the end of its path when only one object has that end. Among siblings of
		/// one name, "name[i]" picks the i-th (from 0).
		/// </summary>
		public static GameObject Find(string path)
		{
			List<GameObject> all = EngineHost.AllObjects;
			Func<GameObject, bool> matches = g => { string p = Indexed(g); return p == path || p.EndsWith("/" + path) || EngineHost.PathOf(g) == path || EngineHost.PathOf(g).EndsWith("/" + path); };
			List<GameObject> found = all.Where(matches).ToList();
			List<GameObject> active = found.Where(g => g.activeInHierarchy).ToList();
			if (active.Count == 1) return active[0];
			if (found.Count == 1) return found[0];
			if (found.Count == 0) throw new ArgumentException("no object at " + path);
			throw new ArgumentException(path + " names several objects, e.g. " + string.Join(", ", found.Take(3).Select(Indexed)));
		}

		/// <summary>The path with "[i]" after each name that several siblings share.</summary>
		public static string Indexed(GameObject go)
		{
			Transform t = go.transform;
			string name = t.name;
			if (t.parent != null)
			{
				List<Transform> same = new List<Transform>();
				foreach (Transform sibling in t.parent) if (sibling.name == t.name) same.Add(sibling);
				if (same.Count > 1) name += "[" + same.IndexOf(t) + "]";
				return Indexed(t.parent.gameObject) + "/" + name;
			}
			return name;
		}

		static Vector3 ScreenPoint(GameObject go)
		{
			Camera cam = Camera.main;
			return cam == null ? Vector3.zero : cam.WorldToScreenPoint(go.transform.position);
		}

		/// <summary>A finger on a UI element: press one frame, release the next, as the event system hands them on.</summary>
		public void Tap(GameObject go)
		{
			if (!go.activeInHierarchy) throw new ArgumentException(EngineHost.PathOf(go) + " is not shown");
			Vector3 sp = ScreenPoint(go);
			foreach (ICanvasRaycastFilter filter in go.GetComponents<ICanvasRaycastFilter>())
			{
				if (!filter.IsRaycastLocationValid(new Vector2(sp.x, sp.y), Camera.main)) throw new ArgumentException(EngineHost.PathOf(go) + " takes no touch here");
			}
			Selectable selectable = go.GetComponent<Selectable>();
			if (selectable != null && (!selectable.interactable || !selectable.enabled))
			{
				_Out.WriteLine(EngineHost.PathOf(go) + " is disabled");
			}
			PointerEventData e = new PointerEventData(null) { position = sp, pressPosition = sp, pointerEnter = go, pointerPress = go, lastPress = go };
			// The mouse goes down and up off the board, as a finger on the HUD does not reach it.
			EngineHost.SetMouse(Vector3.zero, true, true, false);
			foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
			EngineHost.Step();
			if (!go) { EngineHost.Step(); return; }
			EngineHost.SetMouse(Vector3.zero, false, false, true);
			foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
			foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(e);
			EngineHost.Step();
			EngineHost.SetMouse(Vector3.zero, false, false, false);
			EngineHost.Step();
		}

		/// <summary>
		/// A finger on the board at cell (x, y, h): pressed and released at a screen point of that cell, chosen so that
		/// the game's own raycast through Camera.main meets the object standing there first.
		/// </summary>
		public void Touch(int x, int y, int h)
		{
			Camera cam = Camera.main;
			if (cam == null) throw new ArgumentException("no camera in this scene");
			Vector3? found = null;
			foreach (Vector3 p in Samples(x, y, h))
			{
				Vector3 s = cam.WorldToScreenPoint(p);
				RaycastHit hit;
				if (Physics.Raycast(cam.ScreenPointToRay(s), out hit) && InCell(hit.collider.transform, x, y, h))
				{
					found = s;
					break;
				}
			}
			if (found == null)
			{
				_Out.WriteLine("cell ({0} {1} {2}) is hidden from the camera (turn the camera with drag)", x, y, h);
				return;
			}
			Vector3 sp = found.Value;
			EngineHost.SetMouse(sp, true, true, false);
			EngineHost.Step();
			EngineHost.SetMouse(sp, false, false, true);
			EngineHost.Step();
			EngineHost.SetMouse(sp, false, false, false);
			EngineHost.Step();
		}

		static IEnumerable<Vector3> Samples(int x, int y, int h)
		{
			for (float dy = 0.45f; dy >= 0.05f; dy -= 0.2f)
			{
				for (float dx = 0.1f; dx < 1f; dx += 0.2f)
				{
					for (float dz = 0.1f; dz < 1f; dz += 0.2f)
					{
						yield return new Vector3(x + dx, h * 0.5f + dy, y + dz);
					}
				}
			}
		}

		static bool InCell(Transform mesh, int x, int y, int h)
		{
			Vector3 p = mesh.parent != null ? mesh.parent.position : mesh.position;
			return Mathf.RoundToInt(p.x) == x && Mathf.RoundToInt(p.z) == y && Mathf.RoundToInt(p.y * 2f) == h;
		}

		/// <summary>
		/// A drag on a UI element by (dx, dy) pixels over a third of a second, with the mouse following. As Unity's event
		/// system does, the drag goes to the nearest object up from the element that takes drags (a scroll view around a button).
		/// </summary>
		public void Drag(GameObject go, float dx, float dy)
		{
			if (!go.activeInHierarchy) throw new ArgumentException(EngineHost.PathOf(go) + " is not shown");
			GameObject target = go;
			while (target.GetComponent<IDragHandler>() == null && target.transform.parent != null) target = target.transform.parent.gameObject;
			if (target.GetComponent<IDragHandler>() == null) target = go;
			Vector3 from = ScreenPoint(go);
			PointerEventData e = new PointerEventData(null) { position = from, pressPosition = from, pointerEnter = go, pointerPress = go, lastPress = go };
			EngineHost.SetMouse(from, true, true, false);
			foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
			foreach (IBeginDragHandler h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(e);
			EngineHost.Step();
			const int steps = 20;
			for (int i = 1; i <= steps; i++)
			{
				Vector3 p = from + new Vector3(dx * i / steps, dy * i / steps, 0f);
				e.position = p;
				EngineHost.SetMouse(p, false, true, false);
				foreach (IDragHandler h in target.GetComponents<IDragHandler>()) h.OnDrag(e);
				EngineHost.Step();
			}
			EngineHost.SetMouse(e.position, false, false, true);
			foreach (IEndDragHandler h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(e);
			foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
			EngineHost.Step();
			EngineHost.SetMouse(e.position, false, false, false);
			EngineHost.Step();
		}

		/// <summary>What the editor's inspector does for a field marked [Button]: calls the method the attribute names.</summary>
		public void InspectorButton(GameObject go, string field)
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				FieldInfo f = mb.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				ButtonAttribute attr = f == null ? null : f.GetCustomAttribute<ButtonAttribute>();
				if (attr == null) continue;
				MethodInfo m = mb.GetType().GetMethod(attr.Function, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (m == null) throw new ArgumentException(mb.GetType().Name + " has no method " + attr.Function);
				_Out.WriteLine(attr.Name + ": " + mb.GetType().Name + "." + attr.Function);
				m.Invoke(mb, attr.Parameters.Length == 0 ? null : attr.Parameters);
				EngineHost.Step();
				return;
			}
			throw new ArgumentException(EngineHost.PathOf(go) + " has no [Button] field " + field);
		}

		/// <summary>What the editor's inspector does for a public field: sets it on the object's component, the value converted to the field's type.</summary>
		public void InspectorField(GameObject go, string field, string value)
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				FieldInfo f = mb.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
				if (f == null) continue;
				try
				{
					f.SetValue(mb, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value) : Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
				}
				catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
				{
					throw new ArgumentException("not a " + f.FieldType.Name + ": " + value);
				}
				_Out.WriteLine("{0}.{1} = {2}", mb.GetType().Name, field, f.GetValue(mb));
				return;
			}
			throw new ArgumentException(EngineHost.PathOf(go) + " has no public field " + field);
		}

		// ------------------------------------------------------------------------------------------------
		// show
		// ------------------------------------------------------------------------------------------------
		static readonly string[] Windows = { "menu_confirm", "menu_ext", "menu", "parts_operate", "clear", "wait", "failed", "step1", "step2", "step3", "screenshot", "review", "gimmick" };

		public void Show()
		{
			FadeManager fade = UnityEngine.Object.FindObjectOfType(typeof(FadeManager)) as FadeManager;
			_Out.WriteLine("scene {0}  frame {1}  fade {2}{3}", EngineHost.LoadedScene, EngineHost.Frame,
				fade == null ? "-" : fade.GetFade().ToString(), fade != null && fade.IsTransition ? " (input open)" : "");
			SoundManager sound = SoundManager.Instance;
			if (sound != null && SaveManager.Instance != null)
			{
				AudioSource bgm = sound.transform.FindChild("bgm").GetComponent<AudioSource>();
				// The stand-in's sources never end: an effect played since the scene loaded stays "playing".
				AudioSource[] se = sound.transform.FindChild("se").GetComponents<AudioSource>();
				_Out.WriteLine("  sound: setting {0}  bgm playing {1} volume {2:0.00}  se played: {3}", SaveManager.Instance.Config.IsBgm ? "on" : "off", bgm.isPlaying, bgm.volume,
					string.Join(" ", Enumerable.Range(0, se.Length).Where(i => se[i].isPlaying).Select(i => (SoundManager.Se)i)));
			}
			int page = 0;
			List<string> stages = new List<string>();
			foreach (GameObject go in EngineHost.AllObjects.Where(g => g.activeInHierarchy))
			{
				Text text = go.GetComponent<Text>();
				if (go.name == "num" && go.transform.parent.name == "down")
				{
					// A stage panel: number, then T for tutorial or C for clear.
					Transform up = go.transform.parent.parent.FindChild("up");
					stages.Add(text.text + (up.FindChild("tutorial").gameObject.activeSelf ? "T" : up.FindChild("clear").gameObject.activeSelf ? "C" : ""));
				}
				else if (go.name == "bonus" && go.transform.parent.name.StartsWith("panel_stage_bonus"))
				{
					stages.Add("bonus");
				}
				else if (go.name == "on" && go.transform.parent.parent.name == "page_button")
				{
					page = int.Parse(go.transform.parent.name.Substring(4));
				}
				else if (text != null && !string.IsNullOrEmpty(text.text))
				{
					_Out.WriteLine("  text {0}: {1}", Indexed(go), text.text.Replace("\n", " / "));
				}
			}
			if (stages.Count > 0)
			{
				int locked = EngineHost.AllObjects.Count(g => g.activeInHierarchy && g.name == "lock");
				_Out.WriteLine("  page {0}  released: {1}  locked: {2}", page, string.Join(" ", stages), locked);
			}
			foreach (GameObject go in EngineHost.AllObjects.Where(g => g.activeInHierarchy && Windows.Contains(g.name) && !Mark(g)))
			{
				_Out.WriteLine("  open {0}", Indexed(go));
			}
			GameManager game = GameManager.Instance;
			if (game != null && game.PartsList != null)
			{
				_Out.WriteLine("  stage {0}{1}  parts left: {2}", game.StageNo, game.IsBonusStage ? " (bonus)" : "",
					string.Join(", ", game.PartsList.Select(p => p.parts + " " + p.num)));
				GameObject fixedParts = GameObject.Find(Define.GO_NAME_PARTS_FIXED);
				List<string> placed = new List<string>();
				if (fixedParts != null)
				{
					foreach (PartsBase part in Placed(fixedParts.transform))
					{
						placed.Add(string.Format("{0} ({1} {2} {3}) {4}", part.SetData.Parts, part.SetData.x, part.SetData.y, part.SetData.h, part.SetData.Dir));
					}
				}
				_Out.WriteLine("  placed: {0}", placed.Count == 0 ? "none" : string.Join(", ", placed));
				GameObject previews = GameObject.Find(Define.GO_NAME_PARTS_DUMMY);
				int count = previews == null ? 0 : Placed(previews.transform).Count();
				if (game.SelectParts != Define.Parts.None || count > 0)
				{
					_Out.WriteLine("  selected: {0}, {1} previews", game.SelectParts, count);
				}
				if (GameObject.Find(Define.GO_PATH_DELETE_CTRL) != null)
				{
					_Out.WriteLine("  delete mode");
				}
				GameObject ballObject = GameObject.Find(Define.GO_NAME_BALL);
				Ball ball = ballObject == null ? null : ballObject.GetComponent<Ball>();
				if (ball != null)
				{
					Delegate move = (Delegate)typeof(Ball).GetField("_Move", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ball);
					_Out.WriteLine("  ball ({0} {1} {2}) {3} {4}", ball.X, ball.Y, ball.H, ball.Dir, move == null ? "waiting" : move.Method.Name);
				}
				// The tutorial's step and the red marks it shows; the camera's angles and whether its drag arrow is shown.
				TutorialManager tutorial = TutorialManager.Instance;
				if (tutorial != null && tutorial.IsTutorial)
				{
					object param = tutorial.CurrentParam;
					_Out.WriteLine("  tutorial {0} {1}  marks: {2}", tutorial.CurrentCmd, param is Array ? string.Join(" ", ((Array)param).Cast<object>()) : param,
						string.Join(" ", EngineHost.AllObjects.Where(g => g.activeInHierarchy && (g.name == "red" || g.name.StartsWith("red_"))).Select(g => g.name == "red" ? g.transform.parent.name + "/red" : g.name)));
				}
				CameraControll camera = UnityEngine.Object.FindObjectOfType(typeof(CameraControll)) as CameraControll;
				if (camera != null)
				{
					Vector3 e = camera.transform.eulerAngles;
					_Out.WriteLine("  camera pitch {0:0.#} yaw {1:0.#}  stick {2}", e.x + 0f, e.y + 0f, !camera.Stick.activeInHierarchy ? "hidden" : camera.Stick.transform.GetChild(0).gameObject.activeSelf ? "arrow" : "natural");
				}
			}
			SaveManager save = SaveManager.Instance;
			if (save != null && game != null && game.PartsList != null)
			{
				SaveManager.StageData s = save.Stage[game.StageNo];
				_Out.WriteLine("  save: released {0} clear {1} hint {2}", s.IsReleased, s.IsClear, s.IsHint);
			}
		}

		/// <summary>A stage panel's clear mark or a button of the extension menu, not a window.</summary>
		static bool Mark(GameObject go)
		{
			Transform parent = go.transform.parent;
			return parent != null && (parent.name == "up" || parent.name == "menu_ext");
		}

		static IEnumerable<PartsBase> Placed(Transform root)
		{
			foreach (Transform child in root)
			{
				PartsBase part = child.GetComponent<PartsBase>();
				if (part != null && part.SetData != null) yield return part;
				else if (part == null) foreach (PartsBase inner in Placed(child)) yield return inner;
			}
		}
	}
}
