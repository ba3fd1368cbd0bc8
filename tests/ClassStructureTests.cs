using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ClassStructureDiagrams;
using ClassStructureDiagrams.Camera;
using ClassStructureDiagrams.Problems;
using ClassStructureDiagrams.Problems.DataModel;
using ClassStructureDiagrams.Structures.DataModel;
using Shared.Activities;
using Shared.Attributes;
using Xunit;
using V = ClassStructureDiagrams.Structures.DataModel.Visibility;

/// <summary>
/// The class-structure editor's seven exercises, played through the console player: model answers
/// built from the generated problem's targets, then the grading rules, the editor's refusals and the
/// generators.
/// </summary>
public class ClassStructureTests
{
	/// <summary>A class to draw: its name, its parent's name (null for a root) and its own members.</summary>
	record Uc(string Name, string Parent, Dictionary<string, V> Members);

	static StructureController Structure => UnityEngine.Object.FindObjectOfType<StructureController>();
	static Problem Problem => Structure.Problem;

	static string TopicName(Activity a) => System.Enum.GetValues<Topic>().Select(t => t.GetTopicData())
		.First(t => t.Activities.Contains(a)).Name;

	/// <summary>Opens the exercise from the topic menu and closes its problem text.</summary>
	static PlayerDriver Open(Activity a)
	{
		var d = PlayerDriver.Start();
		d.Do("press Play", "press " + TopicName(a), "press " + a.GetActivityData().Name, "press Close");
		return d;
	}

	static List<Uc> Model() => Problem.TargetClasses.Select(t => new Uc(t.Name, t.ParentName,
		t.ReachableMembers.Values.Where(m => m.ClassName == t.Name).ToDictionary(m => m.Name, m => m.Visibility))).ToList();

	/// <summary>Places for root classes, far enough apart for hierarchies up to about 10 x 4.5.</summary>
	static readonly string[] Slots = { "-7 6.5", "7 6.5", "0 1", "-9 -4.5", "9 -4.5", "0 -5" };

	/// <summary>Draws the classes with the player's commands: roots by clicks on free places, children by Add Child.</summary>
	static void Build(PlayerDriver d, List<Uc> classes)
	{
		var roots = classes.Where(c => c.Parent == null).ToList();
		for (var i = 0; i < roots.Count; i++)
		{
			d.Do("click " + Slots[i]);
			Fill(d, roots[i], classes);
			d.Do("press Done");
		}
		foreach (var c in classes) Assert.Contains($"box \"{c.Name}\" at", d.Screen);
	}

	static void Fill(PlayerDriver d, Uc c, List<Uc> all)
	{
		var pool = Problem.ProblemClassModel.Fields.Concat(Problem.ProblemClassModel.Methods).ToList();
		d.Do("type " + c.Name);
		foreach (var (name, vis) in c.Members)
		{
			d.Do("toggle " + name);
			if (pool.First(m => m.Name == name).MemberVisibility != vis) d.Do($"choose {name} {vis}");
		}
		var kids = all.Where(k => k.Parent == c.Name).ToList();
		for (var i = 0; i < kids.Count; i++)
		{
			if (i > 0) d.Do("press Done", "click " + Box(d, c.Name));
			d.Do("press Add Child");
			Fill(d, kids[i], all);
		}
	}

	/// <summary>The world point of a class box on screen, as "X Y".</summary>
	static string Box(PlayerDriver d, string name)
	{
		var m = Regex.Match(d.Screen, $"box \"{name}\" at \\(([-\\d.]+), ([-\\d.]+)\\) size \\(2, 1\\)");
		Assert.True(m.Success, name);
		return m.Groups[1].Value + " " + m.Groups[2].Value;
	}

	static string Submit(PlayerDriver d) => d.Do("press Submit", "press Yes");

	static void AssertAccepted(PlayerDriver d, string feedback)
	{
		Assert.True(Problem.IsCorrect, feedback);
		// A correct second part of Reuse still prints its "Reuse Benefit" note under "Issues".
		Assert.DoesNotMatch(@"Issues\n(?!Reuse Benefit)", feedback);
		Assert.Matches(@"\[Retry\].*\(disabled\)", feedback);
		PlayerDriver.NoErrors();
	}

	public static TheoryData<Activity> Exercises => new TheoryData<Activity>
	{
		Activity.ClassesSingle, Activity.ClassesMultiple, Activity.InheritanceSimple, Activity.Reuse,
		Activity.InheritanceAdvanced, Activity.InformationHidingSimple, Activity.InformationHidingAdvanced
	};

	[Theory, MemberData(nameof(Exercises))]
	public void ModelAnswerIsAcceptedAndTicked(Activity activity)
	{
		var d = Open(activity);
		var parts = 0;
		do
		{
			if (parts++ > 0) d.Do("press Close");
			Build(d, Model());
			AssertAccepted(d, Submit(d));
		} while (d.Do("press Close", "press Continue").Contains("ClassStructureEditor"));
		Assert.Equal(activity == Activity.Reuse ? 2 : 1, parts);
		var name = activity.GetActivityData().Name;
		Assert.DoesNotContain($"[{name}]", d.Screen);
		Assert.Matches($@"\[{name}\].*✓", d.Do("press " + TopicName(activity)));
	}

	static Uc C(string name, string parent, params Dictionary<string, V>[] sets) =>
		new Uc(name, parent, sets.SelectMany(x => x).ToDictionary(x => x.Key, x => x.Value));

	/// <summary>Runs a command the game may refuse, and returns what the player printed.</summary>
	static string Try(PlayerDriver d, string command)
	{
		var before = d.Output.GetStringBuilder().Length;
		d.Session.Execute(command);
		return d.Output.ToString().Substring(before);
	}

	static void Retry(PlayerDriver d) => d.Do("press Close", "press Retry", "press Yes");

	[Fact]
	public void EvaluateReportsEachStructureFault()
	{
		// Simple Inheritance: a root (pseudocode only) with two children a and b, each one level down.
		// Each case: the classes drawn, the issue sections expected, a pattern in the feedback, a score count.
		void Case(System.Func<Uc, Uc, Uc, Uc[]> spec, string sections, System.Func<string, string, string> pattern,
			System.Func<ProblemScore, int> count, int expected)
		{
			var d = Open(Activity.InheritanceSimple);
			var m = Model();
			var (r, a, b) = (m[0], m[1], m[2]);
			Assert.Null(r.Parent);
			Build(d, spec(r, a, b).ToList());
			var feedback = Submit(d);
			Assert.Equal(sections == "", Problem.IsCorrect);
			foreach (var section in new[] { "Missing Details", "Duplication", "Excess Class Members", "Excessive Inheritance" })
				Assert.True(sections.Contains(section) == feedback.Contains(section + "\n"), section + "\n" + feedback);
			Assert.Matches(pattern(a.Name, b.Name), feedback);
			Assert.Equal(expected, count(Problem.Score));
			PlayerDriver.NoErrors();
		}
		// Both children drawn alone, each with the root's members too: too little inheritance.
		Case((r, a, b) => new[] { C(a.Name, null, r.Members, a.Members), C(b.Name, null, r.Members, b.Members) },
			"Excess Class Members", (a, b) => $"{{{a}}} could be {a} in the model solution", s => s.LowInheritance, 2);
		// Two children with a's members: duplication.
		Case((r, a, b) => new[] { r, a, C(a.Name + "2", r.Name, a.Members), b },
			"Duplication", (a, b) => $"{{{a}, {a}2}} all matched {a} in the model solution", s => s.MultipleMatches, 1);
		// a also holds b's members: excess members.
		Case((r, a, b) => new[] { r, C(a.Name, r.Name, a.Members, b.Members), b },
			"Excess Class Members", (a, b) => $"{{{a}}} could be {a} in the model solution", s => s.ExcessMembers, 1);
		// Two such classes tie: duplication too.
		Case((r, a, b) => new[] { r, C(a.Name, r.Name, a.Members, b.Members), C(a.Name + "2", r.Name, a.Members, b.Members), b },
			"Duplication Excess Class Members", (a, b) => $"{{{a}, {a}2}} all matched {a}", s => s.ExcessMemButNotLow, 1);
		// b below an empty middle class: too much inheritance.
		Case((r, a, b) => new[] { r, a, C("Middle", r.Name), C(b.Name, "Middle", b.Members) },
			"Excessive Inheritance", (a, b) => $"{{{b}}} could be {b} in the model solution", s => s.HighInheritance, 1);
		// b left out: missing details, with partial praise.
		Case((r, a, b) => new[] { r, a }, "Missing Details", (a, b) => $"partially represents[^$]* - {b}\n\n", s => s.Unmatched, 1);
		// The root's members private: the children can't reach them.
		Case((r, a, b) => new[] { C(r.Name, null, r.Members.ToDictionary(x => x.Key, x => V.Private)), a, b },
			"Missing Details", (a, b) => $" - {a}\n - {b}\n", s => s.Unmatched, 2);
		// Two copies of the root, one per child: the root is pseudocode only, so its duplication is not graded.
		Case((r, a, b) => new[] { r, a, C("Base", null, r.Members), C(b.Name, "Base", b.Members) }, "", (a, b) => "used inheritance well", s => s.MultipleMatches, 0);
	}

	[Fact]
	public void RetryAfterAFaultClearsItsErrors()
	{
		var d = Open(Activity.InheritanceSimple);
		var m = Model();
		Build(d, m.Take(2).ToList());
		Assert.Contains("Missing Details", Submit(d));
		Retry(d);
		d.Do("click " + Box(d, m[0].Name));
		d.Do("press Add Child");
		Fill(d, m[2], m);
		d.Do("press Done");
		AssertAccepted(d, Submit(d));
	}

	[Theory, InlineData(Activity.InformationHidingSimple), InlineData(Activity.InformationHidingAdvanced)]
	public void WrongVisibilitiesAreListedOnceTheStructureIsRight(Activity activity)
	{
		var d = Open(activity);
		var m = Model();
		var t = m.Last(c => !Problem.TargetClasses.Single(x => x.Name == c.Name).PseudocodeOnly);
		var (member, right) = t.Members.First();
		var wrong = right == V.Public ? V.Private : V.Public;
		t.Members[member] = wrong;
		Build(d, m);
		var feedback = Submit(d);
		Assert.Contains($"{member} in your class {t.Name} should be {right.ToString().ToLower()}", feedback);
		Assert.DoesNotContain("You chose visibilities correctly!", feedback);
		Assert.Equal(1, Problem.Score.SpecialRequirement);

		// Without t the visibilities can't be checked.
		Retry(d);
		d.Do("click " + Box(d, t.Name), "press Delete");
		feedback = Submit(d);
		Assert.Contains("Visibilities could not be checked", feedback);
		Assert.DoesNotContain("in your class", feedback);

		// t drawn again, right this time.
		Retry(d);
		t.Members[member] = right;
		d.Do(t.Parent == null ? "click " + Slots[m.Count(c => c.Parent == null) - 1] : "click " + Box(d, t.Parent));
		if (t.Parent != null) d.Do("press Add Child");
		Fill(d, t, m);
		feedback = d.Do("press Done", "press Submit", "press Yes");
		AssertAccepted(d, feedback);
		Assert.Contains("You chose visibilities correctly!", feedback);
	}

	[Fact]
	public void ReuseAsksForThePartWithInheritanceAfterThePartWithout()
	{
		// A correct first part counts 1, then 2 in the second part; the second part resets the diagram.
		var d = Open(Activity.Reuse);
		var flat = Model();
		Assert.DoesNotContain(Problem.TargetClasses, t => t.PseudocodeOnly || t.ParentName != null);
		Build(d, flat);
		Assert.Contains("You should move on to the inheritance part", Submit(d));
		Assert.Equal(1, Problem.Score.SpecialRequirement);
		var screen = d.Do("press Close", "press See Model Solution...", "press Continue");
		Assert.Contains("with inheritance.", screen);
		Assert.DoesNotContain("box ", screen);
		Assert.Equal(Problem.ProblemType.Inheritance, Problem.TypeOfProblem);
		d.Do("press Close");
		Build(d, flat);
		var feedback = Submit(d);
		Assert.Contains("Excess Class Members", feedback);
		// The model solution shown before Continue is not carried into the second part.
		Assert.Contains("[See Model Solution...]", feedback);
		Assert.Equal(2, Problem.Score.SpecialRequirement);
		Assert.False(Problem.IsCorrect);
		Assert.DoesNotContain("(disabled)", d.Do("press Close", "press Retry", "press Yes"));

		// A wrong first part counts 1, then 3 even when the second part is right.
		d = Open(Activity.Reuse);
		Assert.Contains("You should fix issues with the structure before continuing", Submit(d));
		Assert.Equal(1, Problem.Score.SpecialRequirement);
		d.Do("press Close", "press Continue", "press Close");
		Build(d, Model());
		AssertAccepted(d, Submit(d));
		Assert.Equal(3, Problem.Score.SpecialRequirement);
	}

	static (float X, float Y, float Size) View(string screen)
	{
		var m = Regex.Match(screen, @"view at \(([-\d.]+), ([-\d.]+)\) size ([\d.]+)");
		Assert.True(m.Success, screen);
		return (Number(m.Groups[1].Value), Number(m.Groups[2].Value), Number(m.Groups[3].Value));
	}

	static float Number(string text) => float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

	[Fact]
	public void ScrollZoomsAndRightDragPansInsideTheBounds()
	{
		var d = Open(Activity.ClassesSingle);
		var zoom = UnityEngine.Object.FindObjectOfType<ZoomAndPan>();
		Assert.Equal((0f, 0f, zoom.StartingOrthographicSize), View(d.Screen));
		// Scrolling changes the size, stopping at its limits; a zoom out past the bounds recorded when the scene
		// loaded is undone, so 4 + 3 = 7 stays and the maximum of 15 is not reached.
		Assert.Equal(7f, View(d.Do("scroll 1", "scroll 10")).Size);
		Assert.Equal(zoom.MinOrthographicSize, View(d.Do("scroll -20")).Size);
		// The view moves against the pointer, as if the diagram were dragged.
		Assert.Equal((-2f, -1f, 4f), View(d.Do("scroll 1", "pan 0 0 2 1")));
		// A far pan stops short of the edge of the bounds recorded when the scene loaded.
		var far = View(d.Do("pan 0 0 -30 0"));
		var right = UnityEngine.Object.FindObjectOfType<CameraBounds>().TopRightWorldPoint.x;
		Assert.InRange(far.X, 0f, right - far.Size * UnityEngine.Screen.width / UnityEngine.Screen.height);
		// Zooming out there would cross the edge, so it is undone, and a pan back inwards still moves the view.
		Assert.Equal(far, View(d.Do("scroll 1")));
		var inwards = View(d.Do("pan 0 0 2 0"));
		Assert.Equal(far.X - 2, inwards.X, 2);
		far = inwards;
		// A left drag does not pan; it places a class, and nothing moves while its panel is open.
		Assert.Equal(far, View(d.Do("drag 2 -1 4 0")));
		Assert.Contains("[Done]", d.Screen);
		Assert.Equal(far, View(d.Do("scroll 1", "pan 2 -1 4 0")));
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void ClassNamesMustBeGivenAndUnique()
	{
		var d = Open(Activity.InheritanceSimple);
		d.Do("click -7 6.5");
		Assert.Contains("Class must have a name", Try(d, "press Add Child"));
		Assert.Contains("Please name this class before adding a child to it", d.Do("wait 2"));
		d.Do("type A", "press Done", "wait 2", "click 7 6.5", "type A");
		Assert.Contains("Class name already used", d.Do("press Done"));
		Assert.Contains("[Done]", d.Screen);
		// A rename or a delete frees the old name.
		d.Do("type B", "press Done");
		d.Do("click " + Box(d, "B"), "type C", "press Done", "click 0 1", "type B", "press Done");
		d.Do("click " + Box(d, "A"), "press Delete", "click -7 6.5", "type A", "press Done");
		Assert.Equal(new[] { "A", "B", "C" }, Regex.Matches(d.Screen, "box \"(\\w+)\" at \\S+ \\S+ size \\(2, 1\\)").Select(x => x.Groups[1].Value).OrderBy(x => x));
		PlayerDriver.NoErrors();
	}

	static int Boxes(PlayerDriver d) => Regex.Matches(d.Screen, @"size \(2, 1\)").Count;

	[Fact]
	public void ClassLimitStopsNewClassesAndChildren()
	{
		var d = Open(Activity.InheritanceSimple);
		d.Do("click 0 6", "type R");
		foreach (var child in new[] { "A", "B", "C", "D" })
		{
			d.Do("press Add Child", "type " + child, "press Done");
			d.Do("click " + Box(d, "R"));
		}
		Assert.Contains("Class limit reached - Max 5 Classes", d.Do("press Add Child"));
		Assert.Equal(5, Boxes(d));
		Assert.Contains("Class limit reached - Max 5 Classes", d.Do("wait 2", "click 0 -3"));
		Assert.Equal(5, Boxes(d));
		// A deleted class makes room again.
		d.Do("wait 2", "click " + Box(d, "D"), "press Delete", "click 0 -3", "type E", "press Done");
		Assert.Equal(5, Boxes(d));
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void PanelOffersAddChildOnlyInInheritanceAndOnlyBeforeSubmit()
	{
		var d = Open(Activity.ClassesSingle);
		d.Do("click 0 0", "type A");
		Assert.Contains("is disabled", Try(d, "press Add Child"));
		Assert.Contains("[Delete]\n", d.Screen);

		d = Open(Activity.InheritanceSimple);
		d.Do("click 0 0", "type A", "press Done", "press Submit", "press Yes", "press Close");
		d.Do("click " + Box(d, "A"));
		Assert.Contains("is disabled", Try(d, "press Add Child"));
		Assert.Contains("is disabled", Try(d, "press Delete"));
		Assert.Contains("is read-only", Try(d, "type B"));
		d.Do("press Done");
		Assert.Equal(1, Boxes(d));
	}

	/// <summary>Gives the problem on screen a random number generator from the seed, so that a run can be repeated.</summary>
	static void Seed(int seed) => typeof(Problem).GetField("RandomNumberGenerator", BindingFlags.NonPublic | BindingFlags.Instance)
		.SetValue(Problem, new System.Random(seed));

	[Theory, MemberData(nameof(Exercises))]
	public void GeneratorsMakeSolvableProblems(Activity activity)
	{
		var d = Open(activity);
		for (var seed = 0; seed < 200; seed++)
		{
			Structure.SetupProblem();
			Seed(seed);
			var e = Record.Exception(Problem.GenerateProblem);
			Assert.True(e == null, $"seed {seed}: {e}");
			Solvable(Problem, $"seed {seed}");
			if (Problem is ClassStructureDiagrams.Problems.Levels.ReuseProblem)
			{
				Assert.False(Problem.Continue());
				Solvable(Problem, $"seed {seed}, part 2");
			}
		}
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void AMiddleClassKeepsItsOwnVersionOfAMemberItsTopClassDeclares()
	{
		var d = Open(Activity.InheritanceAdvanced);
		foreach (var top in Problem.TopLevelClasses)
			foreach (var middle in top.Subclasses.Where(s => s.Subclasses.Count > 0))
				middle.Methods.Add(new InputClassMember { Name = top.Methods[0].Name, Description = "It does that in its own way." });
		var middles = 0;
		for (var seed = 0; seed < 20; seed++)
		{
			Seed(seed);
			var e = Record.Exception(Problem.GenerateProblem);
			Assert.True(e == null, $"seed {seed}: {e}");
			foreach (var t in Problem.TargetClasses.Where(t => t.PseudocodeOnly && t.ParentName != null))
			{
				middles++;
				var inherited = Problem.TopLevelClasses.Single(c => c.ClassName == t.ParentName).Methods[0].Name;
				Assert.Equal(t.Name, t.ReachableMembers[inherited].ClassName);
			}
		}
		Assert.True(middles > 0);
		PlayerDriver.NoErrors();
	}

	/// <summary>
	/// Every target's members are on offer in a visibility the player can set, and each target reaches
	/// exactly its own members and its ancestors' non-private ones, at its depth.
	/// </summary>
	static void Solvable(Problem p, string at)
	{
		var pool = p.ProblemClassModel.Fields.Concat(p.ProblemClassModel.Methods).ToDictionary(m => m.Name, m => m.MemberVisibility);
		var targets = p.TargetClasses.ToDictionary(t => t.Name);
		Assert.InRange(targets.Count, 1, p.ClassLimit);
		Assert.Contains(p.TargetClasses, t => !t.PseudocodeOnly);
		foreach (var t in p.TargetClasses)
		{
			var expected = new List<string>();
			var depth = 0;
			for (var c = t; c != null; c = c.ParentName == null ? null : targets[c.ParentName], depth++)
				foreach (var m in c.ReachableMembers.Values.Where(m => m.ClassName == c.Name && (c == t || m.Visibility != V.Private)))
				{
					Assert.True(pool.ContainsKey(m.Name), $"{at}: {m.Name} of {c.Name} not on offer");
					Assert.True(pool[m.Name] == m.Visibility || p.Visibilities.Contains(m.Visibility), $"{at}: {m.Name} can't be {m.Visibility}");
					expected.Add($"{m.Name}:{c.Name}:{m.Visibility}");
				}
			Assert.Equal(depth - 1, t.ExpectedLevel);
			Assert.Equal(expected.OrderBy(x => x), t.ReachableMembers.Select(x => $"{x.Key}:{x.Value.ClassName}:{x.Value.Visibility}").OrderBy(x => x));
		}
	}
}
