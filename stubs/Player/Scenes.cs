// Stand-in for the game's Unity scene files: each builder makes just the objects, components,
// prefabs and wiring that the scripts look up or bind. No layout and no art.
using System;
using System.Linq;
using ClassStructureDiagrams;
using ClassStructureDiagrams.Camera;
using ClassStructureDiagrams.Structures;
using LevelBackground;
using MCQuiz;
using Menu;
using Menu.TopicMenu;
using Shared.Attributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Scene = Shared.Scenes.Scene;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// Unity loads scenes from scene assets listed in the build settings; here each Scene value
		/// is bound by its scene name to a builder method, and a value without a builder throws, so
		/// no value after it gets registered.
		/// </summary>
		public static void Register()
		{
			foreach (var scene in Enum.GetValues<Scene>())
			{
				Action build = scene switch
				{
					Scene.MainMenu => MainMenu,
					Scene.Help => HelpScreen,
					Scene.TopicMenu => TopicMenu,
					Scene.LevelBackground => Background,
					Scene.Quiz => Quiz,
					Scene.QuizResults => QuizResults,
					Scene.ClassStructureEditor => ClassStructureEditor,
					_ => throw new ArgumentOutOfRangeException(nameof(scene))
				};
				Engine.RegisterScene(scene.GetSceneName(), build);
			}
		}

		// ---- parts ----

		private static GameObject Node(string name, Transform parent = null, bool active = true)
		{
			var node = new GameObject(name);
			if (parent != null) node.transform.SetParent(parent);
			node.SetActive(active);
			return node;
		}

		private static T Node<T>(string name, Transform parent = null, bool active = true) where T : Component =>
			Node(name, parent, active).AddComponent<T>();

		private static Text Label(string name, string text, Transform parent)
		{
			var label = Node<Text>(name, parent);
			label.text = text;
			return label;
		}

		/// <summary>A button with an Image and its label on a Text child.</summary>
		private static Button Button(string label, Transform parent, UnityAction onClick = null, string name = null)
		{
			var button = Node<Button>(name ?? label, parent);
			button.gameObject.AddComponent<Image>();
			Label("Text", label, button.transform);
			if (onClick != null) button.onClick.AddListener(onClick);
			return button;
		}

		private static Text Caption(Button button) => Engine.Under(button).OfType<Text>().First();

		/// <summary>Prefabs are kept under an inactive holder, out of the scene.</summary>
		private static Transform Prefabs() => Node("Prefabs", null, false).transform;

		/// <summary>
		/// Only a Canvas is added; in Unity, controls under a canvas take pointer clicks only
		/// through a GraphicRaycaster on it, and no builder here adds one.
		/// </summary>
		private static Transform Canvas() => Node<Canvas>("Canvas").transform;

		private static void Confirmation(Transform parent, out GameObject dialog, out Button confirm, out Text text)
		{
			dialog = Node("ConfirmationDialog", parent, false);
			text = Label("ConfirmationText", string.Empty, dialog.transform);
			confirm = Button("Yes", dialog.transform, null, "ConfirmButton");
			var shown = dialog;
			Button("No", dialog.transform, () => shown.SetActive(false));
		}

		// ---- menus ----

		private static void MainMenu()
		{
			var canvas = Canvas();
			var menu = Node<MainMenu>("MainMenu", canvas);
			Label("Title", "Object-Oriented Design", menu.transform);
			Button("Play", menu.transform, menu.ShowTopicMenu);
			Button("Help", menu.transform, menu.ShowHelp);
			Button("Quit", menu.transform, menu.ConfirmQuit);
			menu.QuestionnaireButton = Button("Questionnaire", menu.transform, menu.GoToQuestionnaire).gameObject;
			menu.PrizeWinnerNotification = Node("PrizeWinnerNotification", menu.transform, false);
			Label("Text", "<size=40>You have won a prize! Your codeword is", menu.PrizeWinnerNotification.transform);
			Confirmation(canvas, out menu.ConfirmationDialog, out menu.ConfirmButton, out menu.ConfirmationText);

			var popup = Node<Image>("QuestionnairePopup", Prefabs());
			Label("Text", "The questionnaire is now available from the main menu.", popup.transform);
			var fade = popup.gameObject.AddComponent<QuestionnaireAvailablePopup>();
			fade.FadeTimeSeconds = 0.5f;
			fade.Opacity = 0.9f;
			fade.ShowForSeconds = 4;
			Node<QuestionnairePopupHandler>("QuestionnairePopupHandler").QuestionnairePopupPrefab = popup.gameObject;
		}

		private static void HelpScreen()
		{
			var help = Node<HelpScreen>("HelpScreen", Canvas());
			Label("HelpText", "Pick a topic, read its background, then try its exercises and quiz. " +
				"A check mark shows each activity you have completed successfully.", help.transform);
			help.ParticipantGuidText = Label("ParticipantGuidText", "Participant ID:", help.transform).gameObject;
			help.ParticipantGuidText.SetActive(false);
			Button("Participant Information", help.transform, help.ParticipantInformation);
			Button("Back", help.transform, help.BackToMenu);
		}

		private static void TopicMenu()
		{
			var canvas = Canvas();
			var prefabs = Prefabs();
			var menu = Node<TopicMenu>("TopicMenu", canvas);
			menu.TopicListPane = Node("TopicListPane", menu.transform).transform;
			Button("Back", menu.transform, menu.BackToMenu);

			var entry = Node<TopicEntry>("TopicEntry", prefabs);
			var title = Node<Text>("TopicTitle", entry.transform);
			title.gameObject.AddComponent<Button>().onClick.AddListener(entry.Activate);
			entry.TopicTitle = title;
			entry.TopicDescription = Label("TopicDescription", string.Empty, entry.transform);
			menu.TopicEntryPrefab = entry.gameObject;

			var dialog = Node<ActivitySelectDialog>("ActivitySelectDialog", canvas, false);
			var panel = Node<ContentSizeFitter>("Panel", dialog.transform).transform;
			dialog.TopicTitle = Label("TopicTitle", string.Empty, panel);
			dialog.TopicDescription = Label("TopicDescription", string.Empty, panel);
			dialog.ActivityButtonPanel = Node("ActivityButtonPanel", panel);
			Button("Close", panel, () => dialog.gameObject.SetActive(false));
			menu.ActivityDialog = dialog;

			var activity = Node<TopicActivityButton>("ActivityButton", prefabs);
			activity.gameObject.AddComponent<Button>().onClick.AddListener(activity.GoToActivity);
			activity.ActivityText = Label("ActivityText", string.Empty, activity.transform);
			activity.ActivitySymbol = Label("ActivitySymbol", string.Empty, activity.transform);
			activity.CheckMark = Label("CheckMark", "\u2713", activity.transform).gameObject;
			dialog.ActivityButtonPrefab = activity.gameObject;
		}

		private static void Background()
		{
			var prefabs = Prefabs();
			var background = Node<LevelBackground.LevelBackground>("LevelBackground", Canvas());
			background.ScrollContent = Node("ScrollContent", background.transform);
			Button("Back", background.transform, background.BackToMenu);
			background.TextPrefab = Node<Text>("Text", prefabs).gameObject;
			background.TextPrefab.AddComponent<TextItem>();
			var image = Node<ImageItem>("Image", prefabs);
			image.gameObject.AddComponent<Image>();
			image.MaxWidth = 600;
			image.MaxHeight = 400;
			background.ImagePrefab = image.gameObject;
		}

		// ---- quiz ----

		private static void Quiz()
		{
			var quiz = Quiz<Quiz>(out _);
			Button("Submit", quiz.transform, quiz.ConfirmSubmit);
			Button("Back", quiz.transform, quiz.ConfirmExit);
		}

		/// <summary>The quiz or results script sits above the question, whose toggles it looks for.</summary>
		private static T Quiz<T>(out Transform prefabs) where T : QuizBase
		{
			var canvas = Canvas();
			prefabs = Prefabs();
			var quiz = Node<T>(typeof(T).Name, canvas);
			quiz.CurrentQuestionDisplay = Label("CurrentQuestionDisplay", string.Empty, quiz.transform);
			quiz.TimerDisplay = Label("TimerDisplay", string.Empty, quiz.transform);

			var question = Node<Question>("QuestionGameObject", quiz.transform);
			question.QuestionStatementContainer = Label("QuestionStatementContainer", string.Empty, question.transform);
			question.QuestionImageContainer = Node("QuestionImageContainer", question.transform);
			question.QuestionImageContainer.AddComponent<Image>();
			var questionImage = question.QuestionImageContainer.AddComponent<QuestionImage>();
			questionImage.MaxWidth = 600;
			questionImage.MaxHeight = 300;
			question.AnswerOptionContainer = Node("AnswerOptionContainer", question.transform);
			question.AnswerOptionContainer.AddComponent<ToggleGroup>();
			quiz.QuestionGameObject = question.gameObject;

			var option = Node<Toggle>("AnswerOption", prefabs);
			Label("Label", string.Empty, option.transform);
			option.gameObject.AddComponent<AnswerOption>().ToggleBackground = Node<Image>("ToggleBackground", option.transform);
			quiz.AnswerOptionPrefab = option.gameObject;

			quiz.PreviousQuestionButton = Button("Previous", quiz.transform, quiz.PreviousQuestion);
			quiz.NextQuestionButton = Button("Next", quiz.transform, quiz.NextQuestion);
			Confirmation(canvas, out quiz.ConfirmationDialog, out quiz.ConfirmButton, out quiz.ConfirmationText);
			return quiz;
		}

		private static void QuizResults()
		{
			var results = Quiz<QuizResults>(out var prefabs);
			results.ContinueButton = Button("Continue", results.transform, results.ExitToMenu, "ContinueButton").gameObject;
			results.RetryButton = Button("Retry", results.transform, results.ConfirmRetry, "RetryButton").gameObject;
			var feedback = Node<Image>("Feedback", prefabs);
			results.FeedbackPrefab = feedback.gameObject;
			feedback.gameObject.AddComponent<Feedback>().FeedbackText = Label("FeedbackText", string.Empty, feedback.transform);
		}
	}
}
