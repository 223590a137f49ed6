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
		public static float unscaledDeltaTime { get { return FrameTime; } }
		public static float time { get { return _Frames * FrameTime; } }
		public static float realtimeSinceStartup { get { return _Frames * FrameTime; } }
		public static int frameCount { get { return _Frames; } }
		public static float timeScale = 1f;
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
		public static int touchCount { get { return 0; } }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Screen
	{
		internal static int _Width = 1080, _Height = 1920;
		public static int width { get { return _Width; } }
		public static int height { get { return _Height; } }
		public static float dpi { get { return 480f; } }
		public static bool fullScreen = true;
		/// <summary>Only records the request: the host decides the screen size (EngineHost.ScreenWidth/Height).</summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { requestedWidth = width; requestedHeight = height; }
		public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
		public static int requestedWidth, requestedHeight;
	}

	public enum RuntimePlatform { WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		/// <summary>Recorded only (frames are stepped by the host).</summary>
		public static int targetFrameRate = -1;
		internal static string _Level = "";
		public static string persistentDataPath { get { return EngineHost.DataPath; } }
		public static string streamingAssetsPath { get { return EngineHost.StreamingAssetsPath ?? Path.Combine(EngineHost.DataPath, "StreamingAssets"); } }
		public static string loadedLevelName { get { return _Level; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		/// <summary>At the end of the current frame (now, outside a frame): all but DontDestroyOnLoad objects go and the host builds the scene.</summary>
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static void Quit() { EngineHost.QuitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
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
		public static void UnloadUnusedAssets() { }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Output.WriteLine("[Log] " + message); }
		public static void LogWarning(object message) { EngineHost.Output.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { EngineHost.Output.WriteLine("[Error] " + message); }
		public static void LogException(Exception e) { EngineHost.Output.WriteLine("[Exception] " + e); }
		public static void DrawLine(Vector3 a, Vector3 b) { }
	}

	/// <summary>Reads file:// URLs and plain paths at once; there is no network, so other URLs fail.</summary>
	public class WWW : IDisposable
	{
		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		public WWW(string url)
		{
			this.url = url;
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
		internal int _Wait;          // Engine.WaitNextFrame / WaitEndOfFrame / WaitCoroutine / WaitTime
		internal int _Frame;         // frame at which it may resume
		internal float _Time;        // time at which a WaitForSeconds ends
		internal Coroutine _WaitFor;
		internal Coroutine() { }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _Seconds;
		public WaitForSeconds(float seconds) { _Seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
}
