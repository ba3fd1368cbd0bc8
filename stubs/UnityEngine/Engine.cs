// Stand-in for Unity: the engine loop that runs the scripts (scenes, Awake/Start/Update/LateUpdate,
// coroutines, mouse messages, destroys), and the calls its host, the console player, makes:
// register scene builders, step frames, feed input and list what is on screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;

		internal static List<GameObject> SceneRoots = new List<GameObject>();
		internal static readonly List<GameObject> PersistentRoots = new List<GameObject>();
		internal static readonly List<Object> DestroyQueue = new List<Object>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
		private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
		private static int _building;
		private static string _pendingScene;
		private static GameObject _mouseTarget;

		/// <summary>Where the engine writes what it would show outside the game (opened addresses, exceptions).</summary>
		public static TextWriter Output { get; set; } = Console.Out;
		/// <summary>Exceptions the scripts threw; Unity logs them and carries on, and so does this.</summary>
		public static List<Exception> Errors { get; } = new List<Exception>();
		public static string ActiveSceneName { get; private set; }
		public static bool QuitRequested { get; internal set; }

		/// <summary>Forgets every object, scene and input state, and reloads PlayerPrefs from disk, as a new start of the player does.</summary>
		public static void Reset()
		{
			SceneRoots = new List<GameObject>();
			PersistentRoots.Clear();
			DestroyQueue.Clear();
			Coroutines.Clear();
			Builders.Clear();
			Errors.Clear();
			_pendingScene = null;
			_mouseTarget = null;
			ActiveSceneName = null;
			QuitRequested = false;
			Time.time = 0f;
			Input.Reset();
			InputField.Focused = null;
			PlayerPrefs.Reload();
		}

		public static void RegisterScene(string name, Action build) => Builders[name] = build;

		internal static void RequestScene(string name)
		{
			if (!Builders.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' is not registered.");
			_pendingScene = name;
		}

		/// <summary>Loads a scene at once: the old scene's objects go, the builder makes the new ones, then they wake.</summary>
		public static void LoadScene(string name)
		{
			foreach (var root in SceneRoots.ToList()) DestroyNow(root);
			SceneRoots = new List<GameObject>();
			ActiveSceneName = name;
			_building++;
			try
			{
				Builders[name]();
			}
			finally
			{
				_building--;
			}
			foreach (var root in SceneRoots.ToList()) AwakeTree(root);
		}

		private static bool Busy => _pendingScene != null || DestroyQueue.Count > 0;

		/// <summary>One frame: Start for new behaviours, mouse messages, Update, coroutines, LateUpdate, then destroys and scene loads.</summary>
		public static void Step(float deltaTime = FrameTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.BeginFrame();
			var behaviours = LiveBehaviours().ToList();
			foreach (var b in behaviours.Where(b => !b.Started && Live(b)))
			{
				b.Started = true;
				Send(b, "Start");
			}
			SendMouseMessages();
			foreach (var b in behaviours.Where(b => b.Started && Live(b))) Send(b, "Update");
			RunCoroutines(false);
			foreach (var b in behaviours.Where(b => b.Started && Live(b))) Send(b, "LateUpdate");
			RunCoroutines(true);
			EndFrame();
			Input.EndFrame();
		}

		private static void EndFrame()
		{
			while (Busy)
			{
				foreach (var obj in DestroyQueue.ToList())
				{
					DestroyQueue.Remove(obj);
					DestroyNow(obj);
				}
				if (_pendingScene == null) continue;
				var scene = _pendingScene;
				_pendingScene = null;
				LoadScene(scene);
			}
		}

		public static void Pause(bool paused)
		{
			foreach (var b in LiveBehaviours().ToList()) Send(b, "OnApplicationPause", paused);
		}

		// ---- objects ----

		internal static IEnumerable<GameObject> AllObjects()
		{
			foreach (var root in SceneRoots.Concat(PersistentRoots).ToList())
				foreach (var go in Tree(root)) yield return go;
		}

		internal static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (var child in go.transform.Children.ToList())
				foreach (var inner in Tree(child.gameObject)) yield return inner;
		}

		/// <summary>The components of every active object, in hierarchy order.</summary>
		internal static IEnumerable<Component> ActiveComponents() => AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Components);

		private static IEnumerable<MonoBehaviour> LiveBehaviours() => ActiveComponents().OfType<MonoBehaviour>().Where(b => b.enabled);

		private static bool Live(Behaviour b) => !b.Destroyed && b.enabled && b.gameObject.activeInHierarchy;

		internal static List<GameObject> RootListOf(GameObject go) => PersistentRoots.Contains(go) ? PersistentRoots : SceneRoots;

		internal static void RemoveRoot(GameObject go)
		{
			SceneRoots.Remove(go);
			PersistentRoots.Remove(go);
		}

		/// <summary>Awake for each component of an active tree that hasn't had it, unless a scene or a copy is still being made.</summary>
		internal static void AwakeTree(GameObject go)
		{
			if (_building > 0 || go.Destroyed || !go.activeInHierarchy) return;
			foreach (var obj in Tree(go).Where(g => g.activeInHierarchy))
				foreach (var c in obj.Components.ToList().Where(c => !c.Awoken && !c.Destroyed))
				{
					c.Awoken = true;
					if (c is MonoBehaviour) Send(c, "Awake");
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.Destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var g in Tree(go).ToList())
				{
					g.Destroyed = true;
					foreach (var c in g.Components) c.Destroyed = true;
				}
				if (go.transform.parent != null) go.transform.parent.Children.Remove(go.transform);
				else RemoveRoot(go);
			}
			else if (obj is Component c)
			{
				c.Destroyed = true;
				c.gameObject.Components.Remove(c);
			}
			else obj.Destroyed = true;
		}

		// ---- Instantiate: the whole hierarchy, its components and their field values, with references inside it pointing at the copies ----

		internal static T Instantiate<T>(T original, Transform parent, Vector3? position) where T : Object
		{
			var source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			_building++;
			GameObject copy;
			try
			{
				copy = CopyTree(source, map);
				foreach (var pair in map.ToList()) CopyFields(pair.Key, pair.Value, map);
				if (parent != null) copy.transform.SetParent(parent, false);
				else Engine.SceneRoots.Add(copy);
				if (position != null) copy.transform.position = position.Value;
			}
			finally
			{
				_building--;
			}
			AwakeTree(copy);
			return (T)map[original];
		}

		private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, source.activeSelf);
			map[source] = copy;
			foreach (var component in source.Components)
			{
				var clone = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
				map[component] = clone;
			}
			copy.transform = (Transform)map[source.transform];
			foreach (var child in source.transform.Children)
			{
				var childCopy = CopyTree(child.gameObject, map);
				copy.transform.Children.Add(childCopy.transform);
				childCopy.transform._parent = copy.transform;
			}
			return copy;
		}

		/// <summary>
		/// The stand-in's own components copy all their state; a script copies what Unity serialises, its public
		/// fields, while its private fields keep the values its constructor gave them.
		/// </summary>
		private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			if (from is GameObject) return;
			for (var type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
			{
				var engineLevel = type.Assembly == typeof(Object).Assembly;
				var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | (engineLevel ? BindingFlags.NonPublic : 0);
				foreach (var field in type.GetFields(flags))
				{
					if (field.Name == "Children" || field.Name == "_parent") continue;
					if (!engineLevel && field.IsInitOnly) continue;
					field.SetValue(to, MapValue(field.GetValue(from), map));
				}
			}
		}

		private static object MapValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case Object obj:
					return map.TryGetValue(obj, out var mapped) ? mapped : obj;
				case Events.UnityEventBase unityEvent:
					return unityEvent.Copy(target => target is Object o && map.TryGetValue(o, out var m) ? m : target);
				case Array array:
					var newArray = (Array)array.Clone();
					for (var i = 0; i < array.Length; i++) newArray.SetValue(MapValue(array.GetValue(i), map), i);
					return newArray;
				case System.Collections.IList list when value.GetType().IsGenericType:
					var newList = (System.Collections.IList)Activator.CreateInstance(value.GetType());
					foreach (var item in list) newList.Add(MapValue(item, map));
					return newList;
				default:
					return value;
			}
		}

		// ---- messages ----

		internal static void Send(Component target, string message, params object[] args)
		{
			var method = FindMessage(target.GetType(), message, args.Length);
			if (method == null) return;
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		private static MethodInfo FindMessage(Type type, string message, int argumentCount)
		{
			if (Messages.TryGetValue((type, message), out var cached)) return cached;
			MethodInfo found = null;
			for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argumentCount);
			return Messages[(type, message)] = found;
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Output.WriteLine($"Exception: {e.GetType().Name}: {e.Message}{Environment.NewLine}{e.StackTrace}");
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in Coroutines.ToList())
			{
				if (c.Done || c.Owner.Destroyed || !c.Owner.gameObject.activeInHierarchy)
				{
					Coroutines.Remove(c);
					continue;
				}
				if (c.AtEndOfFrame == endOfFrame && (endOfFrame || Time.time >= c.ResumeTime)) c.Step();
			}
		}

		// ---- mouse messages, sent before Update to the front-most active BoxCollider2D under the pointer ----

		private static void SendMouseMessages()
		{
			if (Input.GetMouseButtonDown(0))
			{
				_mouseTarget = ColliderUnderPointer();
				SendToScripts(_mouseTarget, "OnMouseDown");
			}
			else if (Input.GetMouseButton(0) && _mouseTarget != null)
				SendToScripts(_mouseTarget, "OnMouseDrag");
			if (Input.GetMouseButtonUp(0) && _mouseTarget != null)
			{
				var target = _mouseTarget;
				_mouseTarget = null;
				SendToScripts(target, "OnMouseUp");
				if (ColliderUnderPointer() == target) SendToScripts(target, "OnMouseUpAsButton");
			}
		}

		private static GameObject ColliderUnderPointer()
		{
			var camera = Camera.main;
			if (camera == null) return null;
			var point = camera.ScreenToWorldPoint(Input.mousePosition);
			return ActiveComponents()
				.OfType<BoxCollider2D>()
				.Where(c => c.enabled && c.bounds.Contains2D(point))
				.OrderBy(c => c.transform.position.z)
				.FirstOrDefault()?.gameObject;
		}

		private static void SendToScripts(GameObject target, string message)
		{
			if (target == null) return;
			foreach (var b in target.Components.OfType<MonoBehaviour>().ToList()) Send(b, message);
		}

		// ---- for the host ----

		public static void SetPointer(Vector3 screenPosition) => Input.mousePosition = screenPosition;
		public static void SetMouseButton(int button, bool down) => Input.Buttons[button] = down;
		public static void HoldKey(KeyCode key) => Input.Keys.Add(key);
		public static void Scroll(float amount) => Input.ScrollDelta = amount;

		public static Vector3 WorldToScreen(Vector3 world)
		{
			// The inverse of the camera's own mapping, from the world points at its view's corners.
			var camera = Camera.main;
			Vector3 bottomLeft = camera.ViewportToWorldPoint(new Vector3()), topRight = camera.ViewportToWorldPoint(new Vector3(1f, 1f));
			return new Vector3((world.x - bottomLeft.x) / (topRight.x - bottomLeft.x) * Screen.width,
				(world.y - bottomLeft.y) / (topRight.y - bottomLeft.y) * Screen.height, 0f);
		}

		/// <summary>
		/// What is on screen, in hierarchy order: each active Text, Button, Toggle, InputField and Dropdown,
		/// each Image whose colour or sprite the code set, and each collider box.
		/// </summary>
		public static List<Component> ScreenItems() =>
			ActiveComponents().Where(c =>
				c is Text or Selectable or BoxCollider2D || c is Image { ColorSet: true } || c is Image { overrideSprite: not null }).ToList();

		public static IEnumerable<Component> Under(Component item) => Tree(item.gameObject).SelectMany(g => g.Components);

		public static bool Click(Button button)
		{
			if (!Usable(button)) return false;
			Safely(button.onClick.Invoke);
			return true;
		}

		public static bool Click(Toggle toggle)
		{
			if (!Usable(toggle)) return false;
			Safely(() => toggle.isOn = !toggle.isOn);
			return true;
		}

		public static bool Type(InputField field, string text)
		{
			if (!Usable(field) || field.readOnly) return false;
			field.text = text;
			return true;
		}

		public static bool Choose(Dropdown dropdown, string option)
		{
			var index = dropdown.options.FindIndex(o => o.text == option);
			if (!Usable(dropdown) || index < 0) return false;
			Safely(() => dropdown.value = index);
			return true;
		}

		public static InputField FocusedField => InputField.Focused;
		public static bool ColourSet(Graphic graphic) => graphic.ColorSet;

		private static bool Usable(Selectable s) => !s.Destroyed && s.enabled && s.interactable && s.gameObject.activeInHierarchy;

		private static void Safely(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Report(e);
			}
		}
	}
}
