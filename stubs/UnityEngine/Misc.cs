// Stand-in for the Unity engine: Debug, Time, Application, PlayerPrefs, Resources, Input, Screen and the plain rest.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object sync = new object();
		/// <summary>
		/// Every kind of log message goes to standard output as one line, with Warning:, Error: or
		/// Exception: in front, and unlike Unity no stack trace is attached.
		/// </summary>
		static void Write(string text) { lock (sync) Console.WriteLine(text); }
		public static void Log(object message) { Write(message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture)); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
	}

	// Game time advances with the real clock, once per frame (EngineLoop.Tick), scaled by timeScale.
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double lastFrame = -1;
		const double maximumDeltaTime = 1.0 / 3.0;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		internal static void Advance()
		{
			double now = clock.Elapsed.TotalSeconds;
			float dt = lastFrame < 0 ? 0.02f : (float)Math.Min(now - lastFrame, maximumDeltaTime);
			lastFrame = now;
			frameCount++;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
		internal static void Reset()
		{
			lastFrame = -1;
			time = deltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public enum RuntimePlatform { WindowsPlayer = 2, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		static string dataPath_;

		/// <summary>
		/// Unlike Unity, where platform is read-only and reports the real runtime, this value can
		/// be set and starts as Android whatever machine runs the code.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		// The save folder: env GAME_DATA_PATH, else "savedata" under the current directory; settable (PlayerPrefs reload).
		public static string persistentDataPath
		{
			get {
				if (dataPath_ == null) dataPath_ = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "savedata");
				Directory.CreateDirectory(dataPath_);
				return dataPath_;
			}
			set {
				dataPath_ = Path.GetFullPath(value);
				PlayerPrefs.Reload();
			}
		}
		public static string streamingAssetsPath { get { return Path.Combine(Resources.Root, "StreamingAssets"); } }

		/// <summary>
		/// Only logs the address, unlike Unity, which opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { Engine.ApplicationQuit(); }
	}

	// Kept in PlayerPrefs.txt under Application.persistentDataPath, written on each change and on Save().
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get {
				if (values != null) return values;
				values = new Dictionary<string, object>();
				string file = FilePath;
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file)) {
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						if (p[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
						else values[key] = v;
					}
				return values;
			}
		}
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		internal static void Reload() { values = null; }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values) {
				string kind = kv.Value is int ? "i" : "s";
				string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(kind).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
			}
			string tmp = FilePath + ".tmp";
			File.WriteAllText(tmp, sb.ToString());
			File.Move(tmp, FilePath, true);
		}
		/// <summary>
		/// Every set rewrites the whole file at once, whereas Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
	}

	// What the project ships under env GAME_RESOURCES (default "resources" in the current directory); null for the rest.
	public static class Resources
	{
		internal static string Root
		{
			get { return Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_RESOURCES") ?? "resources"); }
		}

		public static Object Load(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Root, path)), name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, name + ".*")) {
				// The asset is a new blank object chosen only by the file's extension, and the
				// file's contents are never read, unlike Unity, which loads the asset data; a
				// .meta match is skipped and any other extension gives a TextAsset.
				Object asset = Asset(Path.GetExtension(file).ToLowerInvariant());
				if (asset != null) { asset.name = name; return asset; }
			}
			return null;
		}
		static Object Asset(string ext)
		{
			switch (ext) {
				case ".png": case ".jpg": case ".jpeg": return new Texture2D();
				case ".wav": case ".ogg": case ".mp3": return new AudioClip();
				case ".meta": return null;
				default: return new TextAsset();
			}
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	// Assets. Missing art is a blank object of its type.
	public class TextAsset : Object { }
	public class AudioClip : Object
	{
		/// <summary>
		/// Always 0 seconds, unlike Unity, which gives the clip's duration.
		/// </summary>
		public float length { get { return 0f; } }
	}
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Material : Object { }
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public void Clear() { vertices = normals = new Vector3[0]; tangents = new Vector4[0]; uv = new Vector2[0]; colors32 = new Color32[0]; triangles = new int[0]; bounds = new Bounds(); }
	}

	// Attributes: markers only.
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	// Input: no touches, no keys, no mouse.
	public enum TouchPhase { Began, Moved, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}
	public enum IMECompositionMode { On, Off }
	public static class Input
	{
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return new Touch(); }
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static string compositionString { get { return ""; } }
		public static IMECompositionMode imeCompositionMode { get; set; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetButtonDown(string name) { return false; }
		public static bool GetButtonUp(string name) { return false; }
		public static float GetAxis(string name) { return 0f; }
		public static string[] GetJoystickNames() { return new string[0]; }
	}
	public static class AndroidInput
	{
		public static int touchCountSecondary { get { return 0; } }
		public static bool secondaryTouchEnabled { get { return false; } }
		public static Touch GetSecondaryTouch(int index) { return new Touch(); }
	}
	public enum KeyCode
	{
		Backspace = 8, Return = 13, Pause = 19, Escape = 27,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, RightShift = 303, LeftShift,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
	}

	public enum TouchScreenKeyboardType { Default }
	// No on-screen keyboard: it opens, keeps its text, and is never done.
	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true,
			bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			return new TouchScreenKeyboard { text = text, active = true };
		}
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get { return false; } }
	}

	public static class Screen
	{
		/// <summary>
		/// These sizes can be set and start at 640 by 1136, unlike Unity, where width and height
		/// are read-only and report the real screen.
		/// </summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
	}
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string operatingSystem { get { return "Android OS (stand-in on " + Environment.OSVersion + ")"; } }
	}

	public static class Physics
	{
		// No physics scene: rays hit nothing.
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = -5) { return false; }
		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = -5) { return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = -5) { hitInfo = new RaycastHit(); return false; }
	}

	// A device's Java side, as far as the game asks it: java.util.UUID.randomUUID(); other calls give blank objects or defaults.
	public class AndroidJavaObject : IDisposable
	{
		internal readonly object value;
		internal AndroidJavaObject(object value) { this.value = value; }
		internal static T Result<T>(object value)
		{
			if (value is T) return (T)value;
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(value);
			return default(T);
		}
		public T Call<T>(string methodName, params object[] args) { return Result<T>(methodName == "toString" ? value?.ToString() : null); }
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return Result<T>(null); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaClass(string className) : base(null) { this.className = className; }
		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Result<T>(className == "java.util.UUID" && methodName == "randomUUID" ? (object)Guid.NewGuid() : null);
		}
	}
}

namespace UnityEngine.Assertions
{
	// src imports this namespace and calls nothing in it.
	public static class Assert { }
}
