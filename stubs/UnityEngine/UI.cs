// Stand-in for Unity's UI, events, event system and scene manager, with only the members that the
// game's scripts and the console player call. No layout is computed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		protected List<Delegate> Listeners = new List<Delegate>();

		public void RemoveAllListeners() => Listeners.Clear();

		/// <summary>A copy whose listeners on objects of a copied hierarchy call the copies instead.</summary>
		internal UnityEventBase Copy(Func<object, object> map)
		{
			var copy = (UnityEventBase)MemberwiseClone();
			copy.Listeners = Listeners.Select(d => d.Target == null || map(d.Target) == d.Target
				? d
				: Delegate.CreateDelegate(d.GetType(), map(d.Target), d.Method)).ToList();
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Listeners.Add(call);

		public void Invoke()
		{
			foreach (UnityAction call in Listeners.ToList()) call();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Listeners.Add(call);

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Listeners.ToList()) call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public int pixelDragThreshold { get; set; } = 10;

		public static EventSystem current => FindObjectOfType<EventSystem>();
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public string path { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene
		{
			name = Engine.ActiveSceneName?.Split('/').Last(),
			path = $"Assets/{Engine.ActiveSceneName}.unity"
		};

		/// <summary>The scene is loaded at the end of the frame, by the builder the host registered under its name.</summary>
		public static void LoadSceneAsync(string sceneName) => Engine.RequestScene(sceneName);
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		private Color _color = new Color(1f, 1f, 1f);
		internal bool ColorSet;

		public Color color
		{
			get => _color;
			set
			{
				_color = value;
				ColorSet = true;
			}
		}
	}

	public class Text : Graphic
	{
		public string text { get; set; } = string.Empty;
		public FontStyle fontStyle { get; set; }
	}

	public class Image : Graphic
	{
		public Sprite overrideSprite { get; set; }
	}

	public class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick { get; set; } = new UnityEvent();
	}

	public class Toggle : Selectable
	{
		private bool _isOn;
		private ToggleGroup _group;

		public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

		public ToggleGroup group
		{
			get => _group;
			set
			{
				_group = value;
				if (_isOn) value?.TurnOthersOff(this);
			}
		}

		/// <summary>A change raises onValueChanged; turning on turns the rest of its group off.</summary>
		public bool isOn
		{
			get => _isOn;
			set
			{
				if (_isOn == value) return;
				_isOn = value;
				if (value) _group?.TurnOthersOff(this);
				onValueChanged.Invoke(value);
			}
		}
	}

	/// <summary>At most one of its toggles is on; every toggle may be off.</summary>
	public class ToggleGroup : Behaviour
	{
		private IEnumerable<Toggle> Members => Engine.ActiveComponents().OfType<Toggle>().Where(t => t.group == this && t.enabled);

		internal void TurnOthersOff(Toggle on)
		{
			foreach (var t in Members.Where(t => t != on)) t.isOn = false;
		}

		public void SetAllTogglesOff()
		{
			foreach (var t in Members) t.isOn = false;
		}

		public bool AnyTogglesOn() => Members.Any(t => t.isOn);
		public IEnumerable<Toggle> ActiveToggles() => Members.Where(t => t.isOn);
	}

	public class InputField : Selectable
	{
		internal static InputField Focused;

		/// <summary>
		/// Setting the text raises no event here, unlike Unity's InputField, which raises
		/// onValueChanged.
		/// </summary>
		public string text { get; set; } = string.Empty;
		public bool readOnly { get; set; }
		public Text textComponent { get; set; }

		public void Select() => Focused = this;
	}

	public class Dropdown : Selectable
	{
		private int _value;

		public class OptionData
		{
			public string text { get; set; }
		}

		public List<OptionData> options { get; set; } = new List<OptionData>();
		public Text captionText { get; set; }
		public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

		/// <summary>A change raises onValueChanged and shows the chosen option in captionText.</summary>
		public int value
		{
			get => _value;
			set
			{
				var changed = _value != value;
				// The value is stored unclamped, where Unity clamps it to the option range; an
				// index past the options shows an empty caption.
				_value = value;
				ShowValue();
				if (changed) onValueChanged.Invoke(value);
			}
		}

		public void ClearOptions()
		{
			options.Clear();
			_value = 0;
			ShowValue();
		}

		public void AddOptions(List<string> newOptions)
		{
			options.AddRange(newOptions.Select(o => new OptionData { text = o }));
			ShowValue();
		}

		private void ShowValue()
		{
			if (captionText != null) captionText.text = _value < options.Count ? options[_value].text : string.Empty;
		}
	}

	public class ScrollRect : Behaviour
	{
		public float verticalNormalizedPosition { get; set; }
	}

	public class ContentSizeFitter : Behaviour
	{
		public void SetLayoutVertical() { }
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
