// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour,
// ScriptableObject. Lifecycle, frames and the scene live in Host.cs (Engine, EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Marks stand-in bookkeeping fields that Instantiate must not copy to a clone.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	internal sealed class EngineStateAttribute : Attribute { }

	public class Object
	{
		static int _NextId;
		[EngineState] internal int _Id = ++_NextId;
		[EngineState] internal bool _Destroyed;
		internal string _Name = "";

		public virtual string name { get { return _Name; } set { _Name = value; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return _Id; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && _Destroyed); }

		static bool IsNull(Object o) { return (object)o == null || o._Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>Destroys a GameObject (with its children) or a component at the end of the frame.</summary>
		public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.QueueDestroy(obj); }
		/// <summary>
		/// The delay t is ignored, so the object is queued for destruction at once; Unity waits t
		/// seconds before destroying it.
		/// </summary>
		public static void Destroy(Object obj, float t) { Destroy(obj); }
		/// <summary>Legacy alias of Destroy.</summary>
		public static void DestroyObject(Object obj) { Destroy(obj); }

		/// <summary>Marks the object's root so LoadLevel keeps it.</summary>
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._KeepOnLoad = true;
		}

		/// <summary>First live component of that type (or subclass) on an active scene object.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (Component c in Engine.SceneComponents(type)) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType(typeof(T)) as T; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, true, position, rotation); }
		public static Object Instantiate(Object original) { return Engine.Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		/// <summary>Copy of a non-GameObject asset (Material, Texture...): a shallow copy by default.</summary>
		internal virtual Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o._Id = ++_NextId;
			return o;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type t)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(t, true);
			Engine.InitSerialized(o);
			return o;
		}
		/// <summary>Instantiate of an asset copies its fields (arrays, lists and [Serializable] data deeply).</summary>
		internal override Object CloneAsset()
		{
			ScriptableObject c = CreateInstance(GetType());
			Engine.CopyAssetFields(this, c);
			return c;
		}
	}

	public sealed class GameObject : Object
	{
		[EngineState] internal Transform _Transform;
		[EngineState] internal List<Component> _Components = new List<Component>();
		[EngineState] internal bool _ActiveSelf = true;
		[EngineState] internal bool _Prefab;      // a template outside the scene (set on the root)
		[EngineState] internal bool _KeepOnLoad;  // DontDestroyOnLoad, set on the root
		/// <summary>
		/// Any int is stored as it is; Unity's layer property only accepts layers 0 to 31 and
		/// reports an error for other values.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, null) { }
		/// <summary>Unity's form: with typeof(RectTransform) among the types the object gets a RectTransform.</summary>
		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, null)
		{
			foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}
		/// <summary>Creates the object under parent (at scene root when null, or outside the scene when prefab).</summary>
		internal GameObject(string name, bool rect, Transform parent, bool prefab = false)
		{
			_Name = name ?? "";
			_Prefab = prefab;
			_Transform = rect ? new RectTransform() : new Transform();
			_Transform._GameObject = this;
			_Components.Add(_Transform);
			if (parent != null) { _Transform._Parent = parent; parent._Children.Add(_Transform); }
			else if (!prefab) Engine.Roots.Add(this);
		}

		public Transform transform { get { return _Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _Transform; t != null; t = t._Parent) if (!t._GameObject._ActiveSelf) return false;
				return true;
			}
		}
		/// <summary>In the live scene: not destroyed and not under a prefab template.</summary>
		internal bool InScene { get { return !_Destroyed && !_Transform.root.gameObject._Prefab; } }

		public void SetActive(bool value)
		{
			if (_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			_ActiveSelf = value;
			if (was != activeInHierarchy) Engine.HierarchyActiveChanged(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform)) return Engine.MakeRect(this);
			if (type == typeof(Transform)) return _Transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			Engine.Attach(this, c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in _Components) if (type.IsInstanceOfType(c) && !c._Destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in _Components) if (c is T t && !c._Destroyed) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(_Transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool inactive, List<T> list)
		{
			if (!inactive && !t._GameObject.activeInHierarchy) return;
			foreach (Component c in t._GameObject._Components) if (c is T x && !c._Destroyed) list.Add(x);
			foreach (Transform ch in t._Children) Collect(ch, inactive, list);
		}

		/// <summary>Calls the named method (any visibility, no arguments, or one with value) on every MonoBehaviour.</summary>
		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			if (!Engine.SendMessage(this, methodName, value)) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>Active, in-scene object by name (no '/'), or by path "root/child/..." from a root.</summary>
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject r in Engine.Roots.ToArray())
				{
					GameObject g = FindActive(r._Transform, name);
					if (g != null) return g;
				}
				return null;
			}
			// "a/b/c": a is a root (Unity: a leading '/' insists on it; without one, any active "a" is tried after the roots)
			bool rootOnly = name[0] == '/';
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash), rest = slash < 0 ? "" : path.Substring(slash + 1);
			foreach (GameObject r in Engine.Roots.ToArray())
			{
				GameObject g = r._Name == first && r._ActiveSelf ? Below(r._Transform, rest) : null;
				if (g != null) return g;
			}
			if (rootOnly) return null;
			foreach (GameObject r in Engine.Roots.ToArray())
			{
				GameObject g = FindPath(r._Transform, first, rest);
				if (g != null) return g;
			}
			return null;
		}
		static GameObject Below(Transform t, string rest)
		{
			Transform f = rest.Length == 0 ? t : t.Find(rest);
			return f != null && f._GameObject.activeInHierarchy ? f._GameObject : null;
		}
		static GameObject FindPath(Transform t, string first, string rest)
		{
			if (!t._GameObject._ActiveSelf) return null;
			foreach (Transform c in t._Children)
			{
				GameObject g = c._GameObject._Name == first && c._GameObject._ActiveSelf ? Below(c, rest) : null;
				if (g == null) g = FindPath(c, first, rest);
				if (g != null) return g;
			}
			return null;
		}
		static GameObject FindActive(Transform t, string name)
		{
			if (!t._GameObject._ActiveSelf) return null;
			if (t._GameObject._Name == name) return t._GameObject;
			foreach (Transform c in t._Children)
			{
				GameObject g = FindActive(c, name);
				if (g != null) return g;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[EngineState] internal GameObject _GameObject;

		public GameObject gameObject { get { return _GameObject; } }
		public Transform transform { get { return _GameObject == null ? null : _GameObject._Transform; } }
		public override string name { get { return _GameObject == null ? _Name : _GameObject.name; } set { if (_GameObject != null) _GameObject.name = value; else _Name = value; } }

		public T GetComponent<T>() { return _GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { _GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _GameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool _Enabled = true;
		public bool enabled
		{
			get { return _Enabled; }
			set
			{
				if (_Enabled == value) return;
				_Enabled = value;
				if (this is MonoBehaviour mb) Engine.RefreshEnabled(mb);
			}
		}
		public bool isActiveAndEnabled { get { return _Enabled && _GameObject != null && _GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[EngineState] internal bool _Awoken, _Started, _EnabledState;
		[EngineState] internal Engine.BehaviourInfo _Info;
		[EngineState] internal Action _Update, _LateUpdate, _OnGUI;
		[EngineState] internal List<Coroutine> _Coroutines = new List<Coroutine>();

		/// <summary>Runs the routine up to its first yield now; it then resumes as the frames go.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in _Coroutines) c._Done = true;
			_Coroutines.Clear();
		}
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		[EngineState] internal Transform _Parent;
		[EngineState] internal List<Transform> _Children = new List<Transform>();
		[EngineState] internal Vector3 _LocalPosition = Vector3.zero;
		[EngineState] internal Quaternion _LocalRotation = Quaternion.identity;

		public Vector3 localPosition { get { return _LocalPosition; } set { _LocalPosition = value; } }
		public Quaternion localRotation { get { return _LocalRotation; } set { _LocalRotation = value; } }
		public Vector3 localEulerAngles { get { return _LocalRotation.eulerAngles; } set { _LocalRotation = Quaternion.Euler(value); } }

		/// <summary>World position: parent.rotation * local + parent.position (scale is not composed).</summary>
		public Vector3 position
		{
			get { return _Parent == null ? _LocalPosition : _Parent.rotation * _LocalPosition + _Parent.position; }
			set { _LocalPosition = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * (value - _Parent.position); }
		}
		public Quaternion rotation
		{
			get { return _Parent == null ? _LocalRotation : _Parent.rotation * _LocalRotation; }
			set { _LocalRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Transform parent { get { return _Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t._Parent != null) t = t._Parent; return t; } }
		public int childCount { get { return _Children.Count; } }
		public Transform GetChild(int index) { return _Children[index]; }
		/// <summary>
		/// Enumerates a snapshot of the children, so reparenting or removing children inside a
		/// foreach still visits every child that was present at the start; Unity's enumerator reads
		/// the live child list by index and can skip children changed during the loop.
		/// </summary>
		public IEnumerator GetEnumerator() { return _Children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		/// <summary>Moves under p (null: scene root); worldPositionStays keeps the world pose.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _Parent) return;
			for (Transform t = p; t != null; t = t._Parent) if (t == this) return;
			Vector3 pos = position; Quaternion rot = rotation;
			GameObject go = _GameObject;
			bool wasActive = go.activeInHierarchy, wasScene = go.InScene;
			if (_Parent != null) _Parent._Children.Remove(this);
			else Engine.Roots.Remove(go);
			_Parent = p;
			if (p != null) p._Children.Add(this);
			else if (!go._Prefab) Engine.Roots.Add(go);
			if (worldPositionStays) { position = pos; rotation = rot; }
			if (wasActive != go.activeInHierarchy || wasScene != go.InScene) Engine.HierarchyActiveChanged(go);
		}

		/// <summary>Child by relative path "a/b" (inactive children too); null when missing.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t._Children) if (c._GameObject._Name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		/// <summary>Legacy alias of Find.</summary>
		public Transform FindChild(string name) { return Find(name); }

		/// <summary>Moves in self space (by rotation * (x,y,z)).</summary>
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Translate(Vector3 v) { position = position + rotation * v; }
		/// <summary>Rotates in self space (local rotation post-multiplied by Euler(x,y,z)).</summary>
		public void Rotate(float x, float y, float z) { _LocalRotation = _LocalRotation * Quaternion.Euler(x, y, z); }
		public void Rotate(Vector3 euler) { Rotate(euler.x, euler.y, euler.z); }
	}
}
