// Stand-in for Unity's runtime services: Time, Input, Screen, Application, Resources, Debug, WWW, the
// coroutine yield types and the inspector attributes. Values the device would give come from EngineHost.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>Deterministic time: every frame lasts exactly 1/60 s.</summary>
	public static class Time
	{
		public const float FrameTime = 1f / 60f;
		internal static int _Frames;
		public static float deltaTime { get { return FrameTime; } }
		public static float time { get { return _Frames * FrameTime; } }
		public static float realtimeSinceStartup { get { return _Frames * FrameTime; } }
	}

	/// <summary>Mouse state for the current frame, as EngineHost.SetMouse gave it.</summary>
	public static class Input
	{
		internal static Vector3 _Pos;
		internal static bool _Down, _Held, _Up;
		public static Vector3 mousePosition { get { return _Pos; } }
		public static bool GetMouseButton(int button) { return button == 0 && _Held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && _Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && _Up; }
	}

	public static class Screen
	{
		internal static int _Width = 1080, _Height = 1920;
		public static int width { get { return _Width; } }
		public static int height { get { return _Height; } }
		/// <summary>Only records the request: the host decides the screen size (EngineHost.ScreenHeight).</summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { requestedWidth = width; requestedHeight = height; }
		public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
		public static int requestedWidth, requestedHeight;
	}

	public static class Application
	{
		/// <summary>Recorded only (frames are stepped by the host).</summary>
		public static int targetFrameRate = -1;
		internal static string _Level = "";
		public static string persistentDataPath { get { return EngineHost.DataPath; } }
		public static string streamingAssetsPath { get { return EngineHost.StreamingAssetsPath ?? Path.Combine(EngineHost.DataPath, "StreamingAssets"); } }
		public static string loadedLevelName { get { return _Level; } }
		/// <summary>At the end of the current frame (now, outside a frame): all but DontDestroyOnLoad objects go and the host builds the scene.</summary>
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> _Assets = new Dictionary<string, Object>();
		/// <summary>The asset the host registered under path (the prefab itself, not a clone), or null.</summary>
		public static Object Load(string path)
		{
			Object o;
			return path != null && _Assets.TryGetValue(path, out o) && o ? o : null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static Object Load(string path, Type type) { Object o = Load(path); return o != null && type.IsInstanceOfType(o) ? o : null; }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Output.WriteLine("[Log] " + message); }
		public static void LogError(object message) { EngineHost.Output.WriteLine("[Error] " + message); }
	}

	/// <summary>Reads file:// URLs and plain paths at once; there is no network, so other URLs fail.</summary>
	public class WWW : IDisposable
	{
		public byte[] bytes { get; private set; }
		public string error { get; private set; }

		public WWW(string url)
		{
			bytes = new byte[0];
			string path = url ?? "";
			if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = path.Substring(7);
			else if (path.Contains("://")) { error = "no network here: " + url; return; }
			try { bytes = File.ReadAllBytes(path); }
			catch (Exception e) { error = e.Message; }
		}
		public void Dispose() { }
	}

	public class YieldInstruction { }

	/// <summary>Handle of a running coroutine; yield it to wait for the end of that coroutine.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _Owner;
		internal System.Collections.IEnumerator _Routine;
		internal bool _Done;
		internal int _Wait;          // Engine.WaitNextFrame / WaitEndOfFrame / WaitCoroutine
		internal int _Frame;         // frame at which it may resume
		internal Coroutine _WaitFor;
		internal Coroutine() { }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }
}
