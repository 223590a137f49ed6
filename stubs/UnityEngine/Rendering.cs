// Stand-in for Unity's render, camera, physics, audio and animation side: plain data that keeps state
// (materials, textures with real pixels and PNG output, play flags), a pinhole camera and box raycasts.
// Nothing is drawn: there is no screen here.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Material : Object
	{
		public Texture mainTexture;
		internal Dictionary<string, Color> _Colors = new Dictionary<string, Color>();
		internal Dictionary<string, Vector2> _Offsets = new Dictionary<string, Vector2>();
		internal Dictionary<string, Texture> _Textures = new Dictionary<string, Texture>();
		internal HashSet<string> _Keywords = new HashSet<string>();
		[EngineState] internal Renderer _Owner;   // the renderer whose own copy this is

		public Material(Material source)
		{
			_Name = source._Name;
			mainTexture = source.mainTexture;
			_Colors = new Dictionary<string, Color>(source._Colors);
			_Offsets = new Dictionary<string, Vector2>(source._Offsets);
			_Textures = new Dictionary<string, Texture>(source._Textures);
			_Keywords = new HashSet<string>(source._Keywords);
		}
		/// <summary>Stand-in helper: a named white material.</summary>
		public Material(string name) { _Name = name; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string name, Color c) { _Colors[name] = c; }
		public Color GetColor(string name) { Color c; return _Colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetTextureOffset(string name, Vector2 offset) { _Offsets[name] = offset; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return _Offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
		public void EnableKeyword(string keyword) { _Keywords.Add(keyword); }
		internal override Object CloneAsset() { return new Material(this); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		internal Material[] _Materials = new Material[0];

		public Material sharedMaterial
		{
			get { return _Materials.Length > 0 ? _Materials[0] : null; }
			set { if (_Materials.Length == 0) _Materials = new Material[1]; _Materials[0] = value; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])_Materials.Clone(); }
			set { _Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}
		/// <summary>This renderer's own copy of its first material, made on first access, as Unity does (a shared material set later is copied again).</summary>
		public Material material
		{
			get { return _Materials.Length > 0 ? Own(0) : null; }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				Material[] r = new Material[_Materials.Length];
				for (int i = 0; i < r.Length; i++) r[i] = Own(i);
				return r;
			}
			set { sharedMaterials = value; }
		}
		Material Own(int i)
		{
			if (_Materials[i] != null && _Materials[i]._Owner != this) _Materials[i] = new Material(_Materials[i]) { _Owner = this };
			return _Materials[i];
		}
	}

	public class MeshRenderer : Renderer { }

	public class Texture : Object
	{
		internal int _Width, _Height;
		public virtual int width { get { return _Width; } set { _Width = value; } }
		public virtual int height { get { return _Height; } set { _Height = value; } }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	/// <summary>A texture with real RGBA pixels (row 0 at the bottom, as Unity).</summary>
	public class Texture2D : Texture
	{
		internal byte[] _Pixels;
		public TextureFormat format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			_Width = Math.Max(width, 1); _Height = Math.Max(height, 1);
			this.format = format;
			_Pixels = new byte[_Width * _Height * 4];
		}
		public void SetPixel(int x, int y, Color c)
		{
			if (x < 0 || y < 0 || x >= _Width || y >= _Height) return;
			int i = (y * _Width + x) * 4;
			_Pixels[i] = B(c.r); _Pixels[i + 1] = B(c.g); _Pixels[i + 2] = B(c.b); _Pixels[i + 3] = format == TextureFormat.RGB24 ? (byte)255 : B(c.a);
		}
		static byte B(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }

		/// <summary>Copies the source rectangle of the "screen" to (destX, destY); the screen here is blank black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++) SetPixel(destX + x, destY + y, Color.black);
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		/// <summary>A real PNG file (RGB for RGB24, else RGBA), top row first.</summary>
		public byte[] EncodeToPNG()
		{
			bool rgb = format == TextureFormat.RGB24;
			int n = rgb ? 3 : 4;
			byte[] data = new byte[_Width * _Height * n];
			for (int y = 0; y < _Height; y++)
			{
				int src = (_Height - 1 - y) * _Width * 4, dst = y * _Width * n;
				for (int x = 0; x < _Width; x++, src += 4, dst += n)
				{
					data[dst] = _Pixels[src]; data[dst + 1] = _Pixels[src + 1]; data[dst + 2] = _Pixels[src + 2];
					if (!rgb) data[dst + 3] = _Pixels[src + 3];
				}
			}
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(data, _Width, _Height, rgb ? ColorComponents.RedGreenBlue : ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t._Pixels = (byte[])_Pixels.Clone();
			return t;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public bool enableRandomWrite;
		/// <summary>The render target ReadPixels reads (recorded only).</summary>
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { _Width = width; _Height = height; this.depth = depth; }
		public bool Create() { return true; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot }; }
	}

	/// <summary>A pinhole camera over the Screen size: WorldToScreenPoint and ScreenPointToRay are inverses.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public RenderTexture targetTexture;

		/// <summary>The first active, enabled camera named "Main Camera", else the first active, enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Engine.Cameras)
				{
					if (c._Destroyed || !c.enabled || !c._GameObject.InScene || !c._GameObject.activeInHierarchy) continue;
					if (c._GameObject._Name == "Main Camera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}
		float Focal { get { return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		/// <summary>Screen pixel (origin bottom left) and, in z, the depth along the camera's forward.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Transform t = transform;
			Vector3 l = Quaternion.Inverse(t.rotation) * (p - t.position);
			float f = Focal, z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
			return new Vector3(Screen.width * 0.5f + l.x * f / z, Screen.height * 0.5f + l.y * f / z, l.z);
		}
		/// <summary>The ray from the camera's position through that screen pixel.</summary>
		public Ray ScreenPointToRay(Vector3 s)
		{
			Transform t = transform;
			float f = Focal;
			Vector3 d = new Vector3((s.x - Screen.width * 0.5f) / f, (s.y - Screen.height * 0.5f) / f, 1f);
			return new Ray(t.position, t.rotation * d);
		}
		/// <summary>Does nothing: there is no renderer here.</summary>
		public void Render() { }
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		/// <summary>Entry distance of the ray into this collider, or -1 for no hit.</summary>
		internal virtual float Hit(Ray ray) { return -1f; }
	}

	/// <summary>An axis-aligned box at transform.position + center, size scaled by the lossy scale (rotation ignored).</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override float Hit(Ray ray)
		{
			Vector3 c = transform.position + center, h = size * 0.5f;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { c.x - Math.Abs(h.x), c.y - Math.Abs(h.y), c.z - Math.Abs(h.z) }, hi = { c.x + Math.Abs(h.x), c.y + Math.Abs(h.y), c.z + Math.Abs(h.z) };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return -1f; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return -1f;
			}
			if (tmin < 0f) return -1f;   // starts inside, or behind
			return tmin;
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
		/// <summary>Nearest hit among enabled colliders on active scene objects.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Engine.Colliders)
			{
				if (c._Destroyed || !c.enabled || !c._GameObject.InScene || !c._GameObject.activeInHierarchy) continue;
				float t = c.Hit(ray);
				if (t < 0f || t > best) continue;
				best = t; found = true;
				hitInfo = new RaycastHit { collider = c };
			}
			return found;
		}
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		internal bool _Playing;
		/// <summary>True after Play() until Stop() (no clip ever ends here).</summary>
		public bool isPlaying { get { return _Playing; } }
		public void Play() { _Playing = true; }
		public void Stop() { _Playing = false; }
	}

	public class Animation : Behaviour
	{
		internal bool _Playing;
		public bool isPlaying { get { return _Playing; } }
		/// <summary>Records that the default clip plays (there is no animation time here).</summary>
		public bool Play() { _Playing = true; return true; }
		public bool Play(string animation) { _Playing = true; return true; }
		public void Stop() { _Playing = false; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>A curve through its keys, linearly interpolated and clamped at both ends.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public AnimationCurve() : this(new Keyframe[0]) { }
		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			Keyframe[] k = (Keyframe[])keys.Clone();
			Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
			if (time <= k[0].time) return k[0].value;
			for (int i = 1; i < k.Length; i++)
			{
				if (time > k[i].time) continue;
				float span = k[i].time - k[i - 1].time;
				return span <= 0f ? k[i].value : Mathf.Lerp(k[i - 1].value, k[i].value, (time - k[i - 1].time) / span);
			}
			return k[k.Length - 1].value;
		}
	}

	/// <summary>Immediate-mode GUI: calls are accepted and nothing is drawn or recorded.</summary>
	public static class GUI
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawTexture(Rect position, Texture image) { }
		public static string TextArea(Rect position, string text) { return text; }
	}

	public static class GUIUtility
	{
		/// <summary>Accepted only: GUI.matrix is left as it is (nothing is drawn).</summary>
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
	}

	public class Canvas : Behaviour { }
}
