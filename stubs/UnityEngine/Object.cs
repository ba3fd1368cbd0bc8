// Stand-in for Unity: Object, GameObject, Component, Behaviour, MonoBehaviour and the Transform
// hierarchy, with only the members that the game's scripts and the console player call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		private string _name;
		internal bool Destroyed;

		public virtual string name { get => _name; set => _name = value; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			var aNull = a is null || a.Destroyed;
			var bNull = b is null || b.Destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => base.GetHashCode();

		public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent, null);
		/// <summary>
		/// The rotation argument is ignored here, unlike Unity, which gives the copy that rotation.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Instantiate(original, null, position);

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj is not null) Engine.DestroyQueue.Add(obj);
		}

		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// This stub keeps the whole hierarchy of the object's root, even when a child is
			// passed, whereas Unity only accepts root objects and warns about the rest.
			var root = go.transform.root.gameObject;
			Engine.SceneRoots.Remove(root);
			if (!Engine.PersistentRoots.Contains(root)) Engine.PersistentRoots.Add(root);
		}

		public static T FindObjectOfType<T>() where T : Object =>
			Engine.ActiveComponents().OfType<T>().FirstOrDefault();
	}

	public class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		private bool _active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			// Every new object gets a RectTransform here, where Unity gives a plain Transform to
			// objects made in code.
			transform = Attach(new RectTransform());
			Engine.SceneRoots.Add(this);
		}

		// Made by Instantiate: no transform of its own yet, and no place among the roots.
		internal GameObject(string name, bool active)
		{
			this.name = name;
			_active = active;
		}

		public Transform transform { get; internal set; }
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			// Activation only runs Awake for components that have not had it; unlike Unity, no
			// OnEnable or OnDisable message is sent either way.
			if (value) Engine.AwakeTree(this);
		}

		internal T Attach<T>(T component) where T : Component
		{
			component.gameObject = this;
			Components.Add(component);
			return component;
		}

		public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		/// <summary>Depth first, over active objects only, as Unity does by default.</summary>
		public T[] GetComponentsInChildren<T>() =>
			Engine.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.Components.OfType<T>()).ToArray();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!Components.Any(c => required.RequiredType.IsInstanceOfType(c))) AddComponent(required.RequiredType);
			var component = Attach((Component)Activator.CreateInstance(type, true));
			if (activeInHierarchy) Engine.AwakeTree(this);
			return component;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type RequiredType { get; }
		public RequireComponent(Type requiredType) => RequiredType = requiredType;
	}

	public class Component : Object
	{
		internal bool Awoken;
		internal bool Started;

		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain property here: unlike Unity, changing it sends no OnEnable or OnDisable.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine(this, routine);
			Engine.Coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> Children = new List<Transform>();
		internal Transform _parent;
		private Vector3 _localPosition;

		public Transform parent => _parent;

		internal Transform root => _parent == null ? this : _parent.root;

		public int childCount => Children.Count;
		public Transform GetChild(int index) => Children[index];

		public Vector3 localPosition
		{
			get => _localPosition;
			set
			{
				_localPosition = value;
				hasChanged = true;
			}
		}

		/// <summary>A child moves with its parent; scale and rotation don't enter the sum.</summary>
		public Vector3 position
		{
			get => _parent == null ? _localPosition : _parent.position + _localPosition;
			set => localPosition = _parent == null ? value : value - _parent.position;
		}

		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public bool hasChanged { get; set; }

		public void Translate(Vector3 translation) => position += translation;

		public void SetParent(Transform newParent) => SetParent(newParent, true);

		internal void SetParent(Transform newParent, bool worldPositionStays)
		{
			var world = position;
			var wasActive = gameObject.activeInHierarchy;
			if (_parent != null) _parent.Children.Remove(this);
			else Engine.RemoveRoot(gameObject);
			_parent = newParent;
			if (newParent != null) newParent.Children.Add(this);
			else Engine.SceneRoots.Add(gameObject);
			if (worldPositionStays) position = world;
			if (!wasActive && gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
		}

		private List<Transform> Siblings => _parent?.Children ?? Engine.RootListOf(gameObject).Select(g => g.transform).ToList();

		public int GetSiblingIndex() => Siblings.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			if (_parent == null)
			{
				var roots = Engine.RootListOf(gameObject);
				roots.Remove(gameObject);
				roots.Insert(Math.Min(index, roots.Count), gameObject);
				return;
			}
			_parent.Children.Remove(this);
			_parent.Children.Insert(Math.Min(index, _parent.Children.Count), this);
		}

		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
	}

	public class Coroutine
	{
		internal readonly MonoBehaviour Owner;
		private readonly IEnumerator _routine;
		internal float ResumeTime;
		internal bool AtEndOfFrame;
		internal bool Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			_routine = routine;
		}

		/// <summary>Runs to the next yield and notes what it waits for.</summary>
		internal void Step()
		{
			AtEndOfFrame = false;
			try
			{
				Done = !_routine.MoveNext();
			}
			catch (Exception e)
			{
				Done = true;
				Engine.Report(e);
			}
			if (Done) return;
			switch (_routine.Current)
			{
				case WaitForSeconds wait:
					ResumeTime = Time.time + wait.Seconds;
					break;
				case WaitForEndOfFrame:
					AtEndOfFrame = true;
					break;
				// Anything else, including a yielded Coroutine, resumes on the next frame, whereas
				// Unity waits for a yielded coroutine to finish.
				default:
					ResumeTime = Time.time;
					break;
			}
		}
	}

	public class WaitForSeconds
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) => Seconds = seconds;
	}

	public class WaitForEndOfFrame { }
}
