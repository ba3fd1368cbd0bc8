// Stand-in for Unity: resources, PlayerPrefs, application, screen, input, camera, collider and
// renderer, with only the members that the game's scripts and the console player call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	public class Sprite : Object
	{
		public Rect rect { get; internal set; }
	}

	/// <summary>Reads the game's resources from the Resources folder copied beside the built program.</summary>
	public static class Resources
	{
		private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(Sprite))
			{
				var file = Path.Combine(Folder, path + ".png");
				if (!File.Exists(file)) return null;
				// A PNG's IHDR chunk holds the width and height, big-endian, at bytes 16 to 23.
				var header = File.ReadAllBytes(file);
				int Read(int at) => (header[at] << 24) | (header[at + 1] << 16) | (header[at + 2] << 8) | header[at + 3];
				return (T)(Object)new Sprite { name = path, rect = new Rect(0, 0, Read(16), Read(20)) };
			}
			// Only these three extensions are searched, where Unity takes text assets from more
			// file types.
			var found = new[] { ".json", ".txt", ".bytes" }.Select(e => Path.Combine(Folder, path + e)).FirstOrDefault(File.Exists);
			if (found == null) return null;
			var data = File.ReadAllBytes(found);
			return (T)(Object)new TextAsset { name = path, bytes = data, text = File.ReadAllText(found) };
		}

		/// <summary>
		/// Does nothing here; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }

		public static void UnloadUnusedAssets() { }
	}

	/// <summary>
	/// Kept in PlayerPrefs.json, in the folder that UNITY_PLAYERPREFS_DIR names (else the user's local
	/// application data); written on Save() and when the player quits.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, JsonElement> _values;

		private static string FilePath
		{
			get
			{
				var folder = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_DIR");
				if (string.IsNullOrEmpty(folder))
					folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "oo-design-game");
				return Path.Combine(folder, "PlayerPrefs.json");
			}
		}

		private static Dictionary<string, JsonElement> Values => _values ??= File.Exists(FilePath)
			? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
			: new Dictionary<string, JsonElement>();

		internal static void Reload() => _values = null;

		public static int GetInt(string key, int defaultValue = 0) =>
			Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;

		public static void SetInt(string key, int value) => Values[key] = JsonSerializer.SerializeToElement(value);

		public static string GetString(string key) => GetString(key, string.Empty);

		public static string GetString(string key, string defaultValue) =>
			Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

		public static void SetString(string key, string value) => Values[key] = JsonSerializer.SerializeToElement(value);

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public static class Application
	{
		/// <summary>
		/// Fixed values in this stub, whatever machine runs it.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isMobilePlatform => false;

		/// <summary>No browser here: the address it would open is printed.</summary>
		public static void OpenURL(string url) => Engine.Output.WriteLine($"(would open the address \"{url}\")");

		/// <summary>
		/// Only raises a flag for the host to read; Unity ends the player.
		/// </summary>
		public static void Quit() => Engine.QuitRequested = true;
	}

	public static class Debug
	{
		public static bool isDebugBuild => false;
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1280 by 720 screen at 96 dpi, unlike Unity, which reports the real display.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
		public static float dpi => 96f;
	}

	/// <summary>Fed by the host through Engine: pointer, mouse buttons, keys held for a frame, the wheel.</summary>
	public static class Input
	{
		internal static readonly bool[] Buttons = new bool[3];
		private static readonly bool[] Previous = new bool[3];
		internal static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> KeysBefore = new HashSet<KeyCode>();
		internal static float ScrollDelta;
		private static readonly bool[] Down = new bool[3];
		private static readonly bool[] Up = new bool[3];

		public static Vector3 mousePosition { get; internal set; }
		public static bool mousePresent => true;
		public static bool touchSupported => false;
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index));

		public static bool GetKey(KeyCode key) => key switch
		{
			KeyCode.Mouse0 => Buttons[0],
			KeyCode.Mouse1 => Buttons[1],
			_ => Keys.Contains(key)
		};

		/// <summary>True in the first frame of a key held over several frames.</summary>
		public static bool GetKeyDown(KeyCode key) => Keys.Contains(key) && !KeysBefore.Contains(key);

		/// <summary>
		/// Only the two mouse buttons report a release; every other key gives false, where Unity
		/// reports any key's release.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) => key switch
		{
			KeyCode.Mouse0 => Up[0],
			KeyCode.Mouse1 => Up[1],
			_ => false
		};

		public static bool GetMouseButton(int button) => Buttons[button];
		public static bool GetMouseButtonDown(int button) => Down[button];
		public static bool GetMouseButtonUp(int button) => Up[button];

		/// <summary>
		/// Any other axis name gives 0 here, where Unity returns the named axis's input or throws
		/// for an undefined one.
		/// </summary>
		public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? ScrollDelta : 0f;

		internal static void BeginFrame()
		{
			for (var i = 0; i < Buttons.Length; i++)
			{
				Down[i] = Buttons[i] && !Previous[i];
				Up[i] = !Buttons[i] && Previous[i];
				Previous[i] = Buttons[i];
			}
		}

		internal static void EndFrame()
		{
			KeysBefore.Clear();
			KeysBefore.UnionWith(Keys);
			Keys.Clear();
			ScrollDelta = 0f;
		}

		internal static void Reset()
		{
			EndFrame();
			KeysBefore.Clear();
			Array.Clear(Buttons);
			Array.Clear(Previous);
			Array.Clear(Down);
			Array.Clear(Up);
			mousePosition = new Vector3();
		}
	}

	/// <summary>An orthographic camera looking along +z from its position.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		/// <summary>
		/// The first active camera in hierarchy order, whereas Unity picks an enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => FindObjectOfType<Camera>();

		public Vector3 ViewportToWorldPoint(Vector3 viewport)
		{
			var height = 2f * orthographicSize;
			var width = height * Screen.width / Screen.height;
			var origin = transform.position;
			return new Vector3(origin.x + (viewport.x - 0.5f) * width, origin.y + (viewport.y - 0.5f) * height, origin.z + viewport.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen) =>
			ViewportToWorldPoint(new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z));
	}

	public class BoxCollider2D : Behaviour
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
		public Vector2 offset { get; set; }
		/// <summary>
		/// The transform's scale is ignored, unlike Unity, where a collider's bounds grow with it.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position + (Vector3)offset, size);
	}

	public class SpriteRenderer : Behaviour
	{
		public Color color { get; set; } = new Color(1f, 1f, 1f);
	}

	public class Canvas : Behaviour { }
}
