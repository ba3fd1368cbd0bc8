/*
 * Plays the main menu, help screen, topic menu, background page and quizzes through PlayerDriver,
 * and compares the printed screens with the Quiz.json and background files under the output
 * folder's Resources. Questions and options are shuffled, so Shown finds the question on screen by
 * its statement and Option picks an answer by correctness; Answer then pages through a quiz and
 * checks its navigation. Most tests start a new player and end with PlayerDriver.NoErrors, and
 * several also check what ActivityManager recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MCQuiz.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Activities;
using Shared.DataModel;
using Shared.Scenes;
using Xunit;

public class MenuAndQuizTests
{
	/// <summary>
	/// Primary marks a chosen right answer, its feedback and the highlighted button; WrongColour
	/// marks a chosen wrong answer and its feedback, while #FFFAFF is the button that is not
	/// highlighted.
	/// </summary>
	const string Primary = "#1D76DB", WrongColour = "#D8315B";

	/// <summary>
	/// Each call reads and parses the file again, so every caller gets its own JArray.
	/// </summary>
	static JArray Quiz(string topic) =>
		JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Topics", topic, "Quiz.json")));

	/// <summary>
	/// Single throws if no statement is on screen, or if two are, for instance when one statement
	/// contains another.
	/// </summary>
	static JToken Shown(JArray quiz, string screen) => quiz.Single(q => screen.Contains((string)q["questionStatement"]));

	/// <summary>
	/// First throws when the question has no option of the requested correctness.
	/// </summary>
	static JToken Option(JToken question, bool correct) => question["answerOptions"].First(o => (bool)o["isCorrect"] == correct);

	/// <summary>Pages through the quiz on screen checking its paging, answering each question by <paramref name="answer"/> (null leaves it unanswered).</summary>
	static void Answer(PlayerDriver p, JArray quiz, Func<int, bool?> answer)
	{
		// For a quiz of 4: on page 1 only Previous is disabled, on page 4 only Next; after the
		// last page no Next is pressed, so the player stays there for Submit.
		for (var i = 1; i <= quiz.Count; i++)
		{
			var screen = p.Screen;
			var q = Shown(quiz, screen);
			Assert.Contains($"Question {i} of {quiz.Count}", screen);
			Assert.Equal(q["image"].Type != JTokenType.Null, screen.Contains($"(image {q["image"]} "));
			Assert.Equal(i == 1, screen.Contains("[Previous] (disabled)"));
			Assert.Equal(i == quiz.Count, screen.Contains("[Next] (disabled)"));
			// A null from answer leaves the question untouched; only a bool picks the right or
			// wrong option to toggle.
			if (answer(i) is bool right) p.Do($"toggle {Option(q, right)["optionText"]}");
			if (i < quiz.Count) p.Do("press Next");
		}
	}

	[Fact]
	public void MainMenuOpensTopicsAndHelpAndQuitsOnlyAfterConfirming()
	{
		var p = PlayerDriver.Start();
		Assert.Equal("== _Scenes/MainMenu ==\nObject-Oriented Design\n[Play]\n[Help]\n[Quit]\n", p.Screen);
		// A fresh start has no prize winner notification.
		Assert.True(UnityEngine.Object.FindObjectOfType<Menu.MainMenu>().PrizeWinnerNotification == null);
		Assert.StartsWith("== _Scenes/TopicMenu", p.Do("press Play"));
		Assert.StartsWith("== _Scenes/HelpScreen", p.Do("press Back", "press Help"));
		// Escape in the main menu opens the quit dialog, and No closes it without leaving the
		// scene.
		Assert.EndsWith("Are you sure you want to quit?\n[Yes]\n[No]\n", p.Do("press Back", "key escape"));
		Assert.DoesNotContain("quit?", p.Do("press No"));
		p.Do("press Quit", "press Yes");
		// Quit followed by Yes is the only step here that ends the session.
		Assert.True(p.Session.Ended);
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void HelpScreenShowsTheSheetAddressAndReturnsByBackOrEscape()
	{
		var p = PlayerDriver.Start();
		var screen = p.Do("press Help", "press Participant Information");
		Assert.DoesNotContain("Participant ID", screen);
		Assert.Contains("(would open the address \"\")", p.Output.ToString());
		Assert.StartsWith("== _Scenes/MainMenu", p.Do("press Back"));
		Assert.StartsWith("== _Scenes/MainMenu", p.Do("press Help", "key escape"));
		// An Escape held on into the main menu is no new press there, so no quit dialog opens.
		p.Do("press Help");
		Assert.Equal("== _Scenes/MainMenu ==\nObject-Oriented Design\n[Play]\n[Help]\n[Quit]\n", p.HoldEscape(2));
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void TopicMenuListsTopicsAndTheirActivitiesWithCheckMarksForSuccessOnly()
	{
		var p = PlayerDriver.Start();
		// Progress is registered before the topic menu is drawn; only the success earns a check
		// mark, and the merely completed Inheritance Quiz gets none.
		ActivityManager.RegisterSuccess(Activity.Reuse);
		ActivityManager.RegisterCompleted(Activity.InheritanceQuiz);
		var screen = p.Do("press Play");
		Assert.Contains("[Classes]\nUnderstand how to design simple classes and why we use them\n[Inheritance]\nUnderstand how sharing", screen);
		Assert.Contains("[Information Hiding]\nUnderstand how hiding information", screen);
		Assert.EndsWith("Inheritance\nUnderstand how sharing information through inheritance can improve the design of classes\n" +
			"[Background]  [icon F0F6]\n[Simple Inheritance]  [icon F0E8]\n[Inheritance for Reuse]  [icon F0E8]  ✓\n" +
			"[Furthering Inheritance]  [icon F0E8]\n[Inheritance Quiz]  [icon F29C]\n[Close]\n", p.Do("press Inheritance"));
		Assert.StartsWith("== _Scenes/Activities/Quiz", p.Do("press Inheritance Quiz"));
		// Leaving a quiz by Back asks first, so Yes is needed before the topic menu's Back reaches
		// the main menu.
		Assert.StartsWith("== _Scenes/MainMenu", p.Do("press Back", "press Yes", "press Back"));
		Assert.StartsWith("== _Scenes/MainMenu", p.Do("press Play", "key escape"));
		p.Do("press Play");
		// As on the help screen, a held Escape that reaches the main menu does not open the quit
		// dialog.
		Assert.DoesNotContain("quit?", p.HoldEscape(2));
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void BackgroundShowsTheFileEntriesInOrderThenGoesBack()
	{
		var p = PlayerDriver.Start();
		// The first line is the scene header and the last is the Back button; the lines between
		// them are the file's entries in order.
		var lines = p.Do("press Play", "press Classes", "press Background").TrimEnd().Split('\n');
		var entries = JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Topics/Classes/ClassesBackground.json")));
		// An Image entry is expected as "(image <Data>", and on screen only the first two words of
		// an image line are compared.
		Assert.Equal(entries.Select(e => (string)e["Type"] == "Image" ? $"(image {e["Data"]}" : (string)e["Data"]),
			lines[1..^1].Select(l => l.StartsWith("(image") ? l.Split(' ')[0] + " " + l.Split(' ')[1] : l));
		Assert.Equal("[Back]", lines[^1]);
		Assert.StartsWith("== _Scenes/TopicMenu", p.Do("press Back"));
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void RightAnswersSubmittedRecordSuccessAndHighlightContinue()
	{
		var p = PlayerDriver.Start();
		var quiz = Quiz("Inheritance");
		p.Do("press Play", "press Inheritance", "press Inheritance Quiz");
		// Every question is answered right, which should make this a success.
		Answer(p, quiz, _ => true);
		Assert.EndsWith("Are you sure you want to submit?\n[Yes]\n[No]\n", p.Do("press Submit"));
		var screen = p.Do("press Yes");
		Assert.True(ActivityManager.SuccessfullyCompleted(Activity.InheritanceQuiz));
		Assert.Equal(1, ActivityManager.CompletedActivityCount);
		Assert.True(ActivityManager.ActivityTime > TimeSpan.Zero);
		// With everything right, Continue is highlighted and Retry is not.
		Assert.Contains($"[Continue] {Primary}\n[Retry] #FFFAFF", screen);
		for (var i = 0; i < quiz.Count; i++)
		{
			if (i > 0) screen = p.Do("press Next");
			var right = Option(Shown(quiz, screen), true);
			// Each result page shows the chosen right answer ticked and disabled, with its
			// feedback, both in Primary.
			Assert.Contains($"[x] {right["optionText"]} {Primary} (disabled)\n{right["feedback"]} {Primary}\n", screen);
		}
		Assert.Contains("[Inheritance Quiz]  [icon F29C]  ✓", p.Do("press Continue", "press Inheritance"));
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void WrongAndMissingAnswersAreShownAsSuchAndRetryRestartsTheQuiz()
	{
		var p = PlayerDriver.Start();
		var quiz = Quiz("Classes");
		p.Do("press Play", "press Classes", "press Classes Quiz");
		// Question 1 right, question 2 wrong, and the rest (3 and 4) left unanswered.
		Answer(p, quiz, i => i switch { 1 => true, 2 => false, _ => null });
		var screen = p.Do("press Submit", "press Yes");
		// Submitting counts as a completion even though it is not a success, and Retry becomes the
		// highlighted button.
		Assert.Equal(1, ActivityManager.CompletedActivityCount);
		Assert.False(ActivityManager.SuccessfullyCompleted(Activity.ClassesQuiz));
		Assert.Contains($"[Continue] #FFFAFF\n[Retry] {Primary}", screen);
		Assert.Contains($"[x] {Option(Shown(quiz, screen), true)["optionText"]} {Primary} (disabled)", screen);
		var wrong = Option(Shown(quiz, screen = p.Do("press Next")), false);
		// The wrong choice and its feedback are drawn in WrongColour.
		Assert.Contains($"[x] {wrong["optionText"]} {WrongColour} (disabled)\n{wrong["feedback"]} {WrongColour}\n", screen);
		screen = p.Do("press Next");
		Assert.DoesNotContain("[x]", screen);
		// An unanswered question shows no tick, and every one of its options appears as an
		// unticked, disabled line.
		Assert.Equal(Shown(quiz, screen)["answerOptions"].Count(), screen.Split('\n').Count(l => l.StartsWith("[ ]") && l.EndsWith("(disabled)")));
		Assert.Contains("retry?", p.Do("press Retry"));
		// Retry asks for confirmation, and No stays on the results.
		Assert.StartsWith("== _Scenes/Activities/QuizResults", p.Do("press No"));
		screen = p.Do("press Retry", "press Yes");
		Assert.Contains("Question 1 of 4", screen);
		Assert.DoesNotContain("[x]", screen);
		// Each confirmed retry raises SceneManager.Parameters.Retries by one, so the count goes 1
		// and then 2.
		Assert.Equal(1, SceneManager.Parameters.Retries);
		p.Do("press Submit", "press Yes", "press Retry", "press Yes");
		Assert.Equal(2, SceneManager.Parameters.Retries);
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void ProgressSurvivesARestartOfThePlayer()
	{
		var p = PlayerDriver.Start();
		p.Do("press Play", "press Classes", "press Classes Quiz");
		Answer(p, Quiz("Classes"), _ => true);
		p.Do("press Submit", "press Yes", "press Continue");
		var time = ActivityManager.ActivityTime;
		// The player restart keeps both the recorded time and the completion with its check mark.
		p.Restart();
		Assert.Equal(time, ActivityManager.ActivityTime);
		Assert.Equal(1, ActivityManager.CompletedActivityCount);
		Assert.Contains("[Classes Quiz]  [icon F29C]  ✓", p.Do("press Play", "press Classes"));
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void OptionsAreShuffledAndStatsCountAnUnansweredQuestionAsWrong()
	{
		// Each Load deserialises a new list; across eight loads the first question's option ids
		// come in more than one order.
		System.Collections.Generic.List<QuestionData> Load() => JsonConvert.DeserializeObject<System.Collections.Generic.List<QuestionData>>(Quiz("Classes").ToString());
		Assert.True(Enumerable.Range(0, 8).Select(_ => string.Join(",", Load()[0].AnswerOptions.Select(o => o.Id))).Distinct().Count() > 1);
		var questions = Load();
		AnswerOptionData Pick(QuestionData q, bool right) => q.AnswerOptions.First(o => o.IsCorrect == right);
		questions[0].SelectedAnswer = Pick(questions[0], true);
		questions[1].SelectedAnswer = Pick(questions[1], false);
		questions[2].SelectedAnswer = null;
		questions[3].SelectedAnswer = Pick(questions[3], true);
		var stats = new QuizStats(Activity.ClassesQuiz, ActivityCompletion.Complete, questions, 0);
		// Two right out of four gives 0.5; the unanswered question counts as wrong.
		Assert.Equal(0.5, stats.Correct);
		Assert.False(stats.AllCorrect);
		questions[1].SelectedAnswer = Pick(questions[1], true);
		questions[2].SelectedAnswer = Pick(questions[2], true);
		stats = new QuizStats(Activity.ClassesQuiz, ActivityCompletion.Complete, questions, 0);
		// Once all four are right, Correct is 1.0 and AllCorrect holds.
		Assert.Equal(1.0, stats.Correct);
		Assert.True(stats.AllCorrect);
	}

	[Fact]
	public void AnAnswerIsRestoredOnGoingBackAndAfterAPause()
	{
		var p = PlayerDriver.Start();
		var first = p.Do("press Play", "press Classes", "press Classes Quiz");
		var option = (string)Option(Shown(Quiz("Classes"), first), false)["optionText"];
		// A chosen answer survives a move to the next question and back, and a pause and resume.
		Assert.Contains($"[x] {option}\n", p.Do($"toggle {option}", "press Next", "press Previous"));
		Assert.Contains($"[x] {option}\n", p.Do("pause", "resume"));
		// The next question does not inherit that choice.
		Assert.DoesNotContain("[x]", p.Do("press Next"));
		PlayerDriver.NoErrors();
	}

	[Fact]
	public void LeavingAQuizAsksThenRecordsItsTimeButNoCompletion()
	{
		var p = PlayerDriver.Start();
		p.Do("press Play", "press Classes", "press Classes Quiz");
		// The wait lets the quiz timer reach at least one second before the screen is printed.
		Thread.Sleep(1100);
		Assert.Matches("\n00:0[1-9]\n", p.Do("show"));
		Assert.Contains("go back?", p.Do("key escape"));
		Assert.StartsWith("== _Scenes/Activities/Quiz", p.Do("press No"));
		// Leaving asks first; No stays in the quiz, and confirming records at least the 1.1 s
		// spent.
		Assert.StartsWith("== _Scenes/TopicMenu", p.Do("press Back", "press Yes"));
		var time = ActivityManager.ActivityTime;
		Assert.True(time >= TimeSpan.FromSeconds(1.1));
		// The questions come in a new order on each load.
		var firsts = Enumerable.Range(0, 8).Select(_ => p.Do("press Classes", "press Classes Quiz").Split('\n')[3] + p.Do("key escape", "press Yes")).ToList();
		Assert.True(firsts.Distinct().Count() > 1);
		Assert.StartsWith("== _Scenes/TopicMenu", p.Screen);
		// Every visit adds time, but leaving early never counts a completion.
		Assert.True(ActivityManager.ActivityTime > time);
		Assert.Equal(0, ActivityManager.CompletedActivityCount);
		PlayerDriver.NoErrors();
	}
}
