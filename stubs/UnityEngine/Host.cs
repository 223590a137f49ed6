// Stand-in for Unity's player loop and scene manager (Engine, internal), and the API a host program uses to
// drive it (EngineHost): scenes, prefabs, resources, frames, mouse, screen, data folder.
//
// How the host builds things:
// - Scene objects: inside a builder given to RegisterScene, use new GameObject(name), AddComponent<T>(),
//   transform.SetParent(parent, false), then set the components' inspector fields. Awake/OnEnable are held
//   back until the builder returns, then run for the whole scene (as a Unity scene load does), so fields set
//   by the builder are seen by Awake. Outside a builder, AddComponent on an active scene
//   object calls Awake at once.
// - UI objects with a RectTransform: new GameObject(name, typeof(RectTransform)), or
//   EngineHost.CreateChild(parent, name, rect: true), or go.AddComponent<RectTransform>() (replaces the
//   Transform, keeping parent, children and pose). GetComponent<RectTransform>() and transform as
//   RectTransform both work on them.
// - Prefabs: EngineHost.CreatePrefab(name) gives a root outside the scene (no Awake, not found by Find,
//   FindObjectOfType or Raycast, never updated); build children with EngineHost.CreateChild(prefab, "mesh")
//   (or SetParent under it), then EngineHost.Register("prefab/ball", prefab) for Resources.Load.
//   Object.Instantiate of it gives a live scene copy named "name(Clone)", awake if the prefab root is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Where Debug.Log/LogError and the Android bridge print (Console.Out by default).</summary>
		public static TextWriter Output = Console.Out;
		/// <summary>Exceptions thrown by game code during frames (logged, and the frame goes on, as Unity does).</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		/// <summary>When true, an exception from game code leaves Step() instead of being logged.</summary>
		public static bool ThrowExceptions;

		static string _DataPath;
		static bool _DataMade;
		/// <summary>streamingAssetsPath, the read-only files the build ships: set here, else DataPath's "StreamingAssets".</summary>
		public static string StreamingAssetsPath;
		/// <summary>persistentDataPath: set here, else env UNITY_DATA_PATH, else ./savedata; created on use.</summary>
		public static string DataPath
		{
			get
			{
				if (_DataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
					_DataPath = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "savedata") : env);
					_DataMade = false;
				}
				if (!_DataMade) { Directory.CreateDirectory(_DataPath); _DataMade = true; }
				return _DataPath;
			}
			set { _DataPath = value == null ? null : Path.GetFullPath(value); _DataMade = false; }
		}
		/// <summary>Screen.height (default 1920).</summary>
		public static int ScreenHeight { get { return Screen._Height; } set { Screen._Height = value; } }

		/// <summary>Registers the builder that creates scene name's objects (for OpenScene and Application.LoadLevel).</summary>
		public static void RegisterScene(string name, Action builder) { Engine.Scenes[name] = builder; }
		/// <summary>Loads scene name now (like LoadLevel outside a frame): all but DontDestroyOnLoad objects go, the builder runs.</summary>
		public static void OpenScene(string name) { Engine.LoadNow(name); }
		/// <summary>Name of the loaded scene (Application.loadedLevelName).</summary>
		public static string LoadedScene { get { return Application._Level; } }

		/// <summary>Makes asset answer Resources.Load(path).</summary>
		public static void Register(string path, Object asset) { Resources._Assets[path] = asset; }
		/// <summary>A prefab root outside the scene: its components get no Awake; Instantiate makes live copies.</summary>
		public static GameObject CreatePrefab(string name, bool rect = false) { return new GameObject(name, rect, null, true); }
		/// <summary>A new object under parent (a prefab's children stay outside the scene); rect gives it a RectTransform.</summary>
		public static GameObject CreateChild(GameObject parent, string name, bool rect = false)
		{
			GameObject go = new GameObject(name, rect, parent == null ? null : parent.transform);
			return go;
		}

		/// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, destroys, level load.</summary>
		public static void Step() { Engine.Step(); }
		/// <summary>Runs n frames.</summary>
		public static void Step(int n) { for (int i = 0; i < n; i++) Engine.Step(); }
		/// <summary>Frames run since start or Reset.</summary>
		public static int Frame { get { return global::UnityEngine.Time._Frames; } }

		/// <summary>Mouse for the next frame: position (pixels, origin bottom left), button 0 down/held/up; down and up clear after that frame.</summary>
		public static void SetMouse(Vector3 pos, bool down, bool held, bool up)
		{
			Input._Pos = pos; Input._Down = down; Input._Held = held; Input._Up = up;
		}

		/// <summary>The live root GameObjects of the scene, in order.</summary>
		public static GameObject[] Roots { get { return Engine.Roots.FindAll(g => !g._Destroyed).ToArray(); } }
		/// <summary>Every live scene object (inactive too), depth first.</summary>
		public static List<GameObject> AllObjects
		{
			get
			{
				List<GameObject> list = new List<GameObject>();
				foreach (GameObject r in Roots) AddTree(r.transform, list);
				return list;
			}
		}
		static void AddTree(Transform t, List<GameObject> list) { list.Add(t.gameObject); foreach (Transform c in t._Children) AddTree(c, list); }
		/// <summary>"root/child/name" path of a scene object.</summary>
		public static string PathOf(GameObject go)
		{
			string p = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
			return p;
		}
		/// <summary>Destroys everything (DontDestroyOnLoad objects too), forgets scenes, resources, coroutines, errors,
		/// the Android call log, and sets time back to 0 (screen size and DataPath stay).</summary>
		public static void Reset()
		{
			Engine.Reset();
			Errors.Clear();
			lock (AndroidJavaObject.Calls) AndroidJavaObject.Calls.Clear();
			Input._Pos = Vector3.zero; Input._Down = Input._Held = Input._Up = false;
			global::UnityEngine.Time._Frames = 0;
			Application._Level = "";
			Resources._Assets.Clear();
			RenderTexture.active = null;
			GUI.color = Color.white; GUI.matrix = Matrix4x4.identity;
		}
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> Roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Camera> Cameras = new List<Camera>();
		internal static readonly List<Collider> Colliders = new List<Collider>();
		internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		static readonly List<Object> _PendingDestroy = new List<Object>();
		static readonly List<Coroutine> _Coroutines = new List<Coroutine>();
		static string _PendingLevel;
		static bool _InFrame, _InEof, _Loading, _Quiet;
		static int _Defer;

		internal const int WaitNextFrame = 0, WaitEndOfFrame = 1, WaitCoroutine = 2;

		// ---- behaviour methods found by name, cached per type ----
		internal sealed class BehaviourInfo { public MethodInfo Awake, Start, Update, LateUpdate, OnGUI, OnDestroy, OnEnable, OnDisable; }
		static readonly Dictionary<Type, BehaviourInfo> _Infos = new Dictionary<Type, BehaviourInfo>();
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static BehaviourInfo Info(Type t)
		{
			BehaviourInfo i;
			if (!_Infos.TryGetValue(t, out i))
			{
				i = new BehaviourInfo
				{
					Awake = Method(t, "Awake"), Start = Method(t, "Start"), Update = Method(t, "Update"), LateUpdate = Method(t, "LateUpdate"),
					OnGUI = Method(t, "OnGUI"), OnDestroy = Method(t, "OnDestroy"), OnEnable = Method(t, "OnEnable"), OnDisable = Method(t, "OnDisable"),
				};
				_Infos[t] = i;
			}
			return i;
		}
		/// <summary>The most-derived parameterless method of that name; the stand-in's own empty ones are skipped.</summary>
		static MethodInfo Method(Type t, string name)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, Any, null, Type.EmptyTypes, null);
				if (m != null) return m.DeclaringType.Assembly == typeof(Engine).Assembly ? null : m;
			}
			return null;
		}
		static Action Bind(MonoBehaviour mb, MethodInfo m)
		{
			if (m == null) return null;
			if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
			return () => Call(mb, m);
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			if (_Quiet) return;
			if (EngineHost.ThrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
			EngineHost.Errors.Add(e);
			EngineHost.Output.WriteLine("[Exception] " + e);
		}
		static void Call(MonoBehaviour mb, MethodInfo m)
		{
			if (m == null) return;
			object r;
			try { r = m.Invoke(mb, null); }
			catch (Exception e) { Report(e); return; }
			if (r is IEnumerator ie) StartCoroutine(mb, ie);
		}

		// ---- components and activation ----
		internal static void Attach(GameObject go, Component c)
		{
			c._GameObject = go;
			go._Components.Add(c);
			InitSerialized(c);
			Register(c);
			if (c is MonoBehaviour mb && _Defer == 0 && go.InScene && go.activeInHierarchy) Awaken(mb);
		}
		static readonly Dictionary<Type, FieldInfo[]> _Serialized = new Dictionary<Type, FieldInfo[]>();
		/// <summary>As Unity's serializer leaves a new component or asset: null serialized fields (public or
		/// [SerializeField], of game types) that are strings, arrays, lists, UnityEvents or [Serializable] classes get empty values.</summary>
		internal static void InitSerialized(object o)
		{
			FieldInfo[] fields;
			Type type = o.GetType();
			if (!_Serialized.TryGetValue(type, out fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Any))
					{
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !f.IsPublic) continue;
						Type ft = f.FieldType;
						if (ft == typeof(string) || ft.IsArray || typeof(UnityEventBase).IsAssignableFrom(ft)
							|| (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
							|| (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft) && ft.Assembly != typeof(object).Assembly))
							list.Add(f);
					}
				_Serialized[type] = fields = list.ToArray();
			}
			foreach (FieldInfo f in fields)
			{
				if (f.GetValue(o) != null) continue;
				Type ft = f.FieldType;
				try { f.SetValue(o, ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft, true)); }
				catch (Exception) { }
			}
		}
		static void Register(Component c)
		{
			if (c is Camera cam) Cameras.Add(cam);
			if (c is Collider col) Colliders.Add(col);
			if (c is MonoBehaviour mb) mb._Info = Info(c.GetType());
		}
		static void Awaken(MonoBehaviour mb)
		{
			if (mb._Awoken || mb._Destroyed) return;
			mb._Awoken = true;
			Behaviours.Add(mb);
			mb._Update = Bind(mb, mb._Info.Update);
			mb._LateUpdate = Bind(mb, mb._Info.LateUpdate);
			mb._OnGUI = Bind(mb, mb._Info.OnGUI);
			Call(mb, mb._Info.Awake);
			RefreshEnabled(mb);
		}
		/// <summary>Calls OnEnable/OnDisable when "enabled and active" changes.</summary>
		internal static void RefreshEnabled(MonoBehaviour mb)
		{
			if (!mb._Awoken) return;
			bool want = mb._Enabled && !mb._Destroyed && mb._GameObject.InScene && mb._GameObject.activeInHierarchy;
			if (want == mb._EnabledState) return;
			mb._EnabledState = want;
			Call(mb, want ? mb._Info.OnEnable : mb._Info.OnDisable);
		}
		/// <summary>After SetActive or a parent change: Awake newly active behaviours, stop coroutines of deactivated ones.</summary>
		internal static void HierarchyActiveChanged(GameObject go) { Walk(go._Transform); }
		static void Walk(Transform t)
		{
			GameObject g = t._GameObject;
			foreach (Component c in g._Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb._Destroyed) continue;
				bool active = g.InScene && g.activeInHierarchy;
				if (active && !mb._Awoken) { if (_Defer == 0) Awaken(mb); }
				else RefreshEnabled(mb);
				if (!active) StopAll(mb);
			}
			foreach (Transform ch in t._Children.ToArray()) Walk(ch);
		}
		internal static void Deferred(Action build)
		{
			_Defer++;
			try { build(); }
			catch (Exception e) { Report(e); }
			finally { _Defer--; }
			if (_Defer == 0) foreach (GameObject r in Roots.ToArray()) if (!r._Destroyed) Walk(r._Transform);
		}

		/// <summary>Replaces go's Transform with a RectTransform (same parent, children and pose).</summary>
		internal static RectTransform MakeRect(GameObject go)
		{
			Transform old = go._Transform;
			if (old is RectTransform r0) return r0;
			RectTransform rt = new RectTransform { _GameObject = go, _Parent = old._Parent, _Children = old._Children, _LocalPosition = old._LocalPosition, _LocalRotation = old._LocalRotation };
			if (old._Parent != null) old._Parent._Children[old._Parent._Children.IndexOf(old)] = rt;
			foreach (Transform c in rt._Children) c._Parent = rt;
			go._Components[go._Components.IndexOf(old)] = rt;
			go._Transform = rt;
			old._Destroyed = true;
			return rt;
		}

		internal static bool SendMessage(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (Component c in go._Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb._Destroyed) continue;
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = t.GetMethod(name, Any, null, Type.EmptyTypes, null);
					object[] args = null;
					if (m == null && value != null)
					{
						m = t.GetMethod(name, Any, null, new[] { value.GetType() }, null);
						args = new[] { value };
					}
					if (m == null) continue;
					any = true;
					try { m.Invoke(mb, args); } catch (Exception e) { Report(e); }
					break;
				}
			}
			return any;
		}

		/// <summary>Components of type on active scene objects, in hierarchy order.</summary>
		internal static IEnumerable<Component> SceneComponents(Type type)
		{
			foreach (GameObject r in Roots.ToArray())
				foreach (Component c in ActiveComponents(r._Transform, type)) yield return c;
		}
		static IEnumerable<Component> ActiveComponents(Transform t, Type type)
		{
			GameObject g = t._GameObject;
			if (!g._ActiveSelf || g._Destroyed) yield break;
			foreach (Component c in g._Components) if (!c._Destroyed && type.IsInstanceOfType(c)) yield return c;
			foreach (Transform ch in t._Children)
				foreach (Component c in ActiveComponents(ch, type)) yield return c;
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object o) { if (!_PendingDestroy.Contains(o)) _PendingDestroy.Add(o); }
		internal static void DestroyNow(Object o)
		{
			if (o._Destroyed) return;
			if (o is GameObject g)
			{
				Transform t = g._Transform;
				if (t._Parent != null) t._Parent._Children.Remove(t);
				else Roots.Remove(g);
				DestroyTree(g);
			}
			else if (o is Transform) Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
			else if (o is Component c)
			{
				if (c._GameObject != null) c._GameObject._Components.Remove(c);
				DestroyComponent(c);
			}
			else o._Destroyed = true;
		}
		static void DestroyTree(GameObject g)
		{
			foreach (Transform ch in g._Transform._Children.ToArray()) DestroyTree(ch._GameObject);
			foreach (Component c in g._Components.ToArray()) DestroyComponent(c);
			g._Destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c._Destroyed) return;
			if (c is MonoBehaviour mb && mb._Awoken)
			{
				if (mb._EnabledState) { mb._EnabledState = false; Call(mb, mb._Info.OnDisable); }
				StopAll(mb);
				Call(mb, mb._Info.OnDestroy);
			}
			if (c is Camera cam) Cameras.Remove(cam);
			if (c is Collider col) Colliders.Remove(col);
			c._Destroyed = true;
		}
		static void FlushDestroy()
		{
			while (_PendingDestroy.Count > 0)
			{
				Object[] list = _PendingDestroy.ToArray();
				_PendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			Behaviours.RemoveAll(b => b._Destroyed);
			_Coroutines.RemoveAll(c => c._Done);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			Coroutine co = new Coroutine { _Owner = mb, _Routine = routine };
			if (routine == null) { co._Done = true; return co; }
			if (mb._Destroyed || !mb._GameObject.InScene || !mb._GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				co._Done = true;
				return co;
			}
			mb._Coroutines.Add(co);
			_Coroutines.Add(co);
			Advance(co);
			return co;
		}
		static void StopAll(MonoBehaviour mb) { if (mb._Coroutines.Count > 0) mb.StopAllCoroutines(); }
		static void Advance(Coroutine co)
		{
			MonoBehaviour mb = co._Owner;
			if (co._Done) return;
			if (mb._Destroyed || !mb._GameObject.activeInHierarchy) { Finish(co); return; }
			bool more;
			try { more = co._Routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more) { Finish(co); return; }
			object y = co._Routine.Current;
			int frame = Time._Frames;
			if (y is WaitForEndOfFrame) { co._Wait = WaitEndOfFrame; co._Frame = _InFrame && !_InEof ? frame : frame + 1; }
			else if (y is Coroutine w) { co._Wait = WaitCoroutine; co._WaitFor = w; }
			else if (y is IEnumerator ie) { co._Wait = WaitCoroutine; co._WaitFor = StartCoroutine(mb, ie); }
			else { co._Wait = WaitNextFrame; co._Frame = frame + 1; }   // null, WWW (already done) and anything else
		}
		static void Finish(Coroutine co) { co._Done = true; co._Owner._Coroutines.Remove(co); }
		static void RunCoroutines(bool endOfFrame)
		{
			int frame = Time._Frames, n = _Coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine co = _Coroutines[i];
				if (co._Done) continue;
				bool ready = endOfFrame
					? co._Wait == WaitEndOfFrame && co._Frame <= frame
					: (co._Wait == WaitNextFrame && co._Frame <= frame)
					  || (co._Wait == WaitCoroutine && (co._WaitFor == null || co._WaitFor._Done));
				if (ready) Advance(co);
			}
		}

		// ---- frames ----
		/// <summary>Enabled, active in the scene (the state RefreshEnabled keeps), not destroyed.</summary>
		static bool Live(MonoBehaviour mb) { return mb._EnabledState && !mb._Destroyed; }
		internal static void Step()
		{
			if (_InFrame) throw new InvalidOperationException("EngineHost.Step called inside a frame");
			_InFrame = true;
			Time._Frames++;
			try
			{
				int n = Behaviours.Count;
				for (int i = 0; i < n; i++)
				{
					MonoBehaviour mb = Behaviours[i];
					if (!mb._Started && Live(mb)) { mb._Started = true; Call(mb, mb._Info.Start); }
				}
				for (int i = 0; i < n; i++)
				{
					MonoBehaviour mb = Behaviours[i];
					if (mb._Update != null && mb._Started && Live(mb)) { try { mb._Update(); } catch (Exception e) { Report(e); } }
				}
				RunCoroutines(false);
				n = Behaviours.Count;
				for (int i = 0; i < n; i++)
				{
					MonoBehaviour mb = Behaviours[i];
					if (mb._LateUpdate != null && mb._Started && Live(mb)) { try { mb._LateUpdate(); } catch (Exception e) { Report(e); } }
				}
				n = Behaviours.Count;
				for (int i = 0; i < n; i++)
				{
					MonoBehaviour mb = Behaviours[i];
					if (mb._OnGUI != null && mb._Started && Live(mb)) { try { mb._OnGUI(); } catch (Exception e) { Report(e); } }
				}
				_InEof = true;
				RunCoroutines(true);
				_InEof = false;
				FlushDestroy();
				if (_PendingLevel != null) LoadPending();
			}
			finally
			{
				_InFrame = false; _InEof = false;
				Input._Down = false; Input._Up = false;
			}
		}

		internal static void RequestLevel(string name)
		{
			_PendingLevel = name;
			if (!_InFrame && !_Loading) LoadPending();
		}
		internal static void LoadNow(string name) { _PendingLevel = name; if (!_Loading) LoadPending(); }
		static void LoadPending()
		{
			_Loading = true;
			try
			{
				while (_PendingLevel != null)
				{
					string name = _PendingLevel;
					_PendingLevel = null;
					FlushDestroy();
					foreach (GameObject r in Roots.ToArray()) if (!r._KeepOnLoad) DestroyNow(r);
					Application._Level = name;
					Action build;
					if (Scenes.TryGetValue(name, out build)) Deferred(build);
					else Debug.LogError("Scene '" + name + "' couldn't be loaded: the host registered no builder for it.");
					FlushDestroy();
				}
			}
			finally { _Loading = false; }
		}

		internal static void Reset()
		{
			_Quiet = true;
			try
			{
				foreach (GameObject r in Roots.ToArray()) DestroyNow(r);
				foreach (Object o in Resources._Assets.Values) if (o is GameObject g && !g._Destroyed) DestroyNow(g);
			}
			finally { _Quiet = false; }
			Roots.Clear(); Behaviours.Clear(); Cameras.Clear(); Colliders.Clear(); Scenes.Clear();
			_PendingDestroy.Clear(); _Coroutines.Clear();
			_PendingLevel = null; _InFrame = _InEof = _Loading = false; _Defer = 0;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, bool setPose, Vector3 pos, Quaternion rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject g) return CloneObject(g, setPose, pos, rot, null);
			if (original is Component c) return CloneObject(c._GameObject, setPose, pos, rot, c);
			Object copy = original.CloneAsset();
			copy._Name = original._Name + "(Clone)";
			copy._Destroyed = false;
			return copy;
		}
		/// <summary>Deep copy of the hierarchy; component fields copied with references into the original re-pointed to the copy.</summary>
		static Object CloneObject(GameObject src, bool setPose, Vector3 pos, Quaternion rot, Component want)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			GameObject root = CloneTree(src, null, map, pairs);
			for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
			root._Name = src._Name + "(Clone)";
			if (setPose) { root._Transform._LocalPosition = pos; root._Transform._LocalRotation = rot; }
			else { root._Transform._LocalPosition = src._Transform.position; root._Transform._LocalRotation = src._Transform.rotation; }
			root._Prefab = false;
			Roots.Add(root);
			Walk(root._Transform);
			return want == null ? root : (Object)map[want];
		}
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject dst = new GameObject(src._Name, src._Transform is RectTransform, parent, parent == null);
			dst.layer = src.layer;
			dst._ActiveSelf = src._ActiveSelf;
			Transform st = src._Transform, dt = dst._Transform;
			dt._LocalPosition = st._LocalPosition; dt._LocalRotation = st._LocalRotation;
			map[src] = dst; map[st] = dt;
			pairs.Add(st); pairs.Add(dt);
			foreach (Component c in src._Components)
			{
				if (c is Transform || c._Destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc._GameObject = dst;
				dst._Components.Add(nc);
				Register(nc);
				map[c] = nc;
				pairs.Add(c); pairs.Add(nc);
			}
			foreach (Transform ch in st._Children) CloneTree(ch._GameObject, dt, map, pairs);
			return dst;
		}

		static readonly Dictionary<Type, FieldInfo[]> _Fields = new Dictionary<Type, FieldInfo[]>();
		/// <summary>Instance fields to copy: every declared field up to (not including) Object, minus [EngineState] ones.</summary>
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] f;
			if (_Fields.TryGetValue(type, out f)) return f;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo fi in t.GetFields(Any))
					if (!fi.IsDefined(typeof(EngineStateAttribute), false)) list.Add(fi);
			return _Fields[type] = list.ToArray();
		}
		internal static void CopyAssetFields(Object src, Object dst) { CopyFields(src, dst, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)); }
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}
		/// <summary>Engine objects re-pointed into the clone; arrays, lists, events and [Serializable] game classes copied; the rest shared.</summary>
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object done;
			if (v is Object) return map.TryGetValue(v, out done) ? done : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
			if (t.IsValueType) return v;
			if (map.TryGetValue(v, out done)) return done;
			if (v is Array a)
			{
				Array na = (Array)a.Clone();
				map[v] = na;
				Type et = t.GetElementType();
				if (!et.IsPrimitive && !et.IsEnum && et != typeof(string) && a.Rank == 1)
					for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v, dst = (IList)Activator.CreateInstance(t, src.Count);
				map[v] = dst;
				foreach (object e in src) dst.Add(CopyValue(e, map));
				return dst;
			}
			if (v is UnityEventBase ev) { UnityEventBase c = ev.Copy(); map[v] = c; return c; }
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				map[v] = c;
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (FieldInfo f in b.GetFields(Any)) f.SetValue(c, CopyValue(f.GetValue(v), map));
				return c;
			}
			return v;
		}
	}
}
