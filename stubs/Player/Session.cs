// Stand-in for Unity's player: runs the game in the Unity stand-in, takes one typed command a line
// and prints what the screen shows. Tests drive the same class in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public class Session
	{
		private readonly TextWriter _output;

		public Session(TextWriter output)
		{
			_output = output;
			Engine.Reset();
			Engine.Output = output;
			Scenes.Register();
			Engine.LoadScene("_Scenes/MainMenu");
			Frames();
		}

		public bool Ended => Engine.QuitRequested;

		/// <summary>Reads commands until the input ends or the game quits; PlayerPrefs are saved then.</summary>
		public void Run(TextReader input)
		{
			_output.Write(Screen());
			string line;
			while (!Ended && (line = input.ReadLine()) != null)
			{
				_output.WriteLine($"> {line}");
				Execute(line);
			}
			PlayerPrefs.Save();
		}

		/// <summary>Runs one command, then the frames it needs, and prints the screen (or why nothing changed).</summary>
		public void Execute(string command)
		{
			var words = command.Trim().Split(' ', 2);
			var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			var problem = words[0] switch
			{
				"press" => Press(rest),
				"toggle" => Use<Toggle>(rest, Engine.Click),
				"type" => TypeText(rest),
				"choose" => Choose(rest),
				"click" => Mouse(0, rest, 2),
				"drag" => Mouse(0, rest, 4),
				"pan" => Mouse(1, rest, 4),
				"scroll" => Scroll(rest),
				"key" when rest == "escape" => Act(() => Engine.HoldKey(KeyCode.Escape)),
				"wait" when float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) => Act(() => Wait(seconds)),
				"pause" => Act(() => Engine.Pause(true)),
				"resume" => Act(() => Engine.Pause(false)),
				"show" or "" => null,
				_ => $"Unknown command: {command}"
			};
			if (problem != null)
			{
				_output.WriteLine(problem);
				return;
			}
			Frames();
			if (Ended)
			{
				PlayerPrefs.Save();
				_output.WriteLine("(the game has quit)");
				return;
			}
			_output.Write(Screen());
		}

		private static string Act(Action action)
		{
			action();
			return null;
		}

		private static void Frames()
		{
			// Each frame ends with its destroys and scene loads done; the second lets a new scene's Start and Update run.
			Engine.Step();
			Engine.Step();
		}

		private static void Wait(float seconds)
		{
			for (var t = 0f; t < seconds; t += Engine.FrameTime) Engine.Step();
		}

		private string Press(string label)
		{
			// Later objects are drawn on top, so the front-most button with the label is the one pressed.
			var button = Items().OfType<Button>().LastOrDefault(b => Label(b) == label);
			if (button == null) return $"No button \"{label}\" on screen.";
			return Engine.Click(button) ? null : $"The button \"{label}\" is disabled.";
		}

		private string Use<T>(string label, Func<T, bool> use) where T : Selectable
		{
			// A dropdown, or a toggle without a text of its own, is known by the row it stands in.
			var item = Items().OfType<T>().LastOrDefault(t => (t is Dropdown || Texts(t).Count == 0 ? RowLabel(t) : Label(t)) == label);
			if (item == null) return $"No {typeof(T).Name.ToLower()} \"{label}\" on screen.";
			return use(item) ? null : $"The {typeof(T).Name.ToLower()} \"{label}\" is disabled.";
		}

		private string TypeText(string text)
		{
			var fields = Items().OfType<InputField>().ToList();
			var field = fields.Contains(Engine.FocusedField) ? Engine.FocusedField : fields.Count == 1 ? fields[0] : null;
			if (field == null) return "No input field to type into.";
			return Engine.Type(field, text) ? null : "The input field is read-only.";
		}

		private string Choose(string rest)
		{
			var cut = rest.LastIndexOf(' ');
			if (cut < 0) return "Usage: choose LABEL OPTION";
			var option = rest.Substring(cut + 1);
			return Use<Dropdown>(rest.Substring(0, cut), d => Engine.Choose(d, option));
		}

		private string Mouse(int button, string rest, int count)
		{
			var numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)
				.Select(n => float.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : float.NaN).ToList();
			if (numbers.Count != count || numbers.Any(float.IsNaN)) return $"Usage: {(count == 2 ? "click X Y" : "drag X1 Y1 X2 Y2")}";
			if (UnityEngine.Camera.main == null) return "Nothing here to click.";
			var from = new Vector3(numbers[0], numbers[1]);
			var to = count == 2 ? from : new Vector3(numbers[2], numbers[3]);
			Engine.SetPointer(Engine.WorldToScreen(from));
			Engine.SetMouseButton(button, true);
			Engine.Step();
			const int moves = 5;
			for (var i = 1; i <= moves && count == 4; i++)
			{
				Engine.SetPointer(Engine.WorldToScreen(from + (to - from) * (i / (float)moves)));
				Engine.Step();
			}
			Engine.SetMouseButton(button, false);
			return null;
		}

		private static string Scroll(string rest)
		{
			if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var amount)) return "Usage: scroll AMOUNT";
			Engine.Scroll(amount);
			return null;
		}

		// ---- the screen ----

		private static List<Component> Items() => Engine.ScreenItems();

		/// <summary>The scene's name, the main camera's view if there is one, then one line an item in hierarchy order.</summary>
		public string Screen()
		{
			var text = new StringBuilder($"== {Engine.ActiveSceneName} ==\n");
			var camera = UnityEngine.Camera.main;
			if (camera != null) text.Append($"view at {(Vector2)camera.transform.position} size {camera.orthographicSize:0.##}\n");
			var items = Items();
			// A control, a box or a coloured image shows the texts and images on it in its own line.
			var shown = items.Where(i => i is Selectable or BoxCollider2D or Image)
				.SelectMany(i => Engine.Under(i).Where(c => c != i && c is Text or Image)).ToHashSet();
			Transform row = null;
			foreach (var item in items)
			{
				if (shown.Contains(item)) continue;
				var line = Line(item);
				if (line == null) continue;
				// A toggle without a text of its own starts a row: its siblings' controls share its line.
				var inRow = row != null && item.transform.parent == row && item is Selectable;
				if (inRow) text.Length--;
				else row = item is Toggle && Texts(item).Count == 0 ? item.transform.parent : null;
				text.Append(inRow ? "  " : string.Empty).Append(line).Append('\n');
			}
			return text.ToString();
		}

		private static string Line(Component item)
		{
			var texts = item is Text or Image ? new List<Text>() : Texts(item);
			var colour = Engine.Under(item).OfType<Image>().FirstOrDefault(Engine.ColourSet);
			var marks = (colour != null ? $" {Hex(colour.color)}" : string.Empty) + (item is Selectable { enabled: false } or Selectable { interactable: false } ? " (disabled)" : string.Empty);
			var extra = string.Concat(texts.Skip(1).Select(t => "  " + Plain(t.text)));
			switch (item)
			{
				case Button b:
					return $"[{Label(b)}]{extra}{marks}";
				case Toggle t:
					return $"[{(t.isOn ? "x" : " ")}]{(texts.Count > 0 ? " " + Label(t) : string.Empty)}{extra}{marks}";
				case InputField f:
					return $"<{f.text}>{marks}";
				case Dropdown d:
					return $"{{{d.captionText?.text}}}{marks}";
				case BoxCollider2D box:
					var bounds = box.bounds;
					var name = Texts(box).FirstOrDefault()?.text;
					return $"box \"{(string.IsNullOrEmpty(name) ? box.name : name)}\" at {(Vector2)bounds.center} size {box.size}";
				case Image image:
					var caption = Texts(image).FirstOrDefault();
					var what = image.overrideSprite != null ? $"(image {image.overrideSprite.name} {image.overrideSprite.rect.width}x{image.overrideSprite.rect.height})" : string.Empty;
					return string.Join(" ", new[] { caption == null ? null : Plain(caption.text), what }.Where(s => !string.IsNullOrEmpty(s))) + marks;
				case Text t when !string.IsNullOrWhiteSpace(t.text):
					return Plain(t.text);
				default:
					return null;
			}
		}

		private static List<Text> Texts(Component item) => Engine.Under(item).OfType<Text>()
			.Where(t => t.enabled && t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text)).ToList();

		/// <summary>A control's label is the first text on it, else its object's name.</summary>
		private static string Label(Component item) => Texts(item).Select(t => Plain(t.text)).FirstOrDefault() ?? item.name;

		/// <summary>A control without a text of its own is known by the first text of the row it stands in.</summary>
		private static string RowLabel(Component item) => item.transform.parent == null ? null
			: Engine.Under(item.transform.parent).OfType<Text>().Where(t => t.gameObject.activeInHierarchy).Select(t => Plain(t.text)).FirstOrDefault();

		private static string Hex(Color c) => $"#{(int)Math.Round(c.r * 255):X2}{(int)Math.Round(c.g * 255):X2}{(int)Math.Round(c.b * 255):X2}";

		/// <summary>Rich-text tags are dropped, and icon-font glyphs are named by their code.</summary>
		private static string Plain(string text) =>
			Regex.Replace(Regex.Replace(text, "<[^>]+>", string.Empty), "[\uE000-\uF8FF]", m => $"[icon {(int)m.Value[0]:X4}]").TrimEnd();
	}
}
