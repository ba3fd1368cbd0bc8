// Stand-in for the game's Unity scene file of the class-structure editor: just the objects,
// components, prefabs and wiring that its scripts look up or bind.
using ClassStructureDiagrams;
using ClassStructureDiagrams.Camera;
using ClassStructureDiagrams.Structures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		private static void ClassStructureEditor()
		{
			var canvas = Canvas();
			// Unity keeps prefabs as assets outside any scene; here they are ordinary objects
			// built into this scene under an inactive holder, and Class.CreateChild copies the
			// class icon from one of them with Instantiate.
			var prefabs = Prefabs();

			var structure = Node<StructureController>("StructureController");
			var camera = Node<UnityEngine.Camera>("Main Camera");
			// Orthographic mode is never switched on here; in Unity a camera added to a new object
			// is perspective by default, so its orthographicSize would not set its view.
			camera.transform.position = new Vector3(0f, 0f, -10f);
			// The scene's size sets the bounds the diagram is kept in; ZoomAndPan then starts closer in.
			camera.orthographicSize = 8f;
			camera.gameObject.AddComponent<CameraBounds>();
			camera.gameObject.AddComponent<ZoomAndPan>().Structure = structure;
			// In Unity an EventSystem handles no pointer input without an input module such as
			// StandaloneInputModule, and none is added here; Class only reads its
			// pixelDragThreshold while a box is being dragged.
			Node<EventSystem>("EventSystem").gameObject.AddComponent<DragThreshold>();

			// The controls come first, so the panels drawn after them are on top.
			var controls = Node<StructureUiControls>("StructureUiControls", canvas);
			controls.Structure = structure;
			controls.ProblemViewControls = Node("ProblemViewControls", controls.transform);
			Button("Problem", controls.ProblemViewControls.transform, controls.ShowProblem);
			Button("Submit", controls.ProblemViewControls.transform, controls.ConfirmSubmit);
			Button("Back", controls.ProblemViewControls.transform, controls.ConfirmBack);
			controls.FeedbackViewControls = Node("FeedbackViewControls", controls.transform, false);
			var feedbackControls = controls.FeedbackViewControls.transform;
			Button("Feedback", feedbackControls, controls.Feedback);
			controls.AlternateSolutionButtonText = Caption(Button("See Model Solution...", feedbackControls, controls.AlternateSolutionShown));
			controls.ShowPseudocodeButtonText = Caption(Button("Pseudocode", feedbackControls, controls.Pseudocode));
			controls.ContinueButton = Button("Continue", feedbackControls, controls.Continue, "ContinueButton");
			controls.RetryButton = Button("Retry", feedbackControls, controls.ConfirmRetry, "RetryButton");

			var pseudocode = Node<PseudocodePanel>("PseudocodePanel", controls.transform, false);
			controls.PseudocodePanel = pseudocode.gameObject;
			pseudocode.BothButton = Button("Both", pseudocode.transform, pseudocode.ShowBoth);
			pseudocode.UserCodeButton = Button("Your Solution", pseudocode.transform, pseudocode.ShowUserCodeOnly);
			pseudocode.ModelCodeButton = Button("Model Solution", pseudocode.transform, pseudocode.ShowModelCodeOnly);
			pseudocode.UserHeading = Label("UserHeading", string.Empty, pseudocode.transform);
			pseudocode.UserScrollPane = Node("UserScrollPane", pseudocode.transform);
			pseudocode.UserCode = Label("UserCode", string.Empty, pseudocode.UserScrollPane.transform);
			pseudocode.ModelHeading = Label("ModelHeading", string.Empty, pseudocode.transform);
			pseudocode.ModelScrollPane = Node("ModelScrollPane", pseudocode.transform);
			pseudocode.ModelCode = Label("ModelCode", string.Empty, pseudocode.ModelScrollPane.transform);
			pseudocode.LargeHeading = Label("LargeHeading", string.Empty, pseudocode.transform);
			pseudocode.LargeScrollPane = Node("LargeScrollPane", pseudocode.transform);
			pseudocode.LargeCode = Label("LargeCode", string.Empty, pseudocode.LargeScrollPane.transform);
			Button("Close", pseudocode.transform, controls.HidePseudocode);
			Confirmation(canvas, out controls.ConfirmationDialog, out controls.ConfirmButton, out controls.ConfirmationText);

			structure.TextPanel = Node("TextPanel", canvas, false);
			var textPanel = structure.TextPanel.transform;
			structure.TextPanelHeader = Label("TextPanelHeader", string.Empty, textPanel);
			structure.TextScrollRect = Node<ScrollRect>("TextScrollRect", textPanel);
			structure.TextPanelRegularDisplay = Label("TextPanelRegularDisplay", string.Empty, structure.TextScrollRect.transform);
			Button("Close", textPanel, structure.HideTextPanel);
			structure.RegenerateButton = Button("Regenerate", textPanel, structure.RegenerateProblem).gameObject;
			structure.HelpButton = Button("Help", textPanel, null, "HelpButton");
			structure.HelpButtonText = Caption(structure.HelpButton);
			structure.MessagePopupPanel = Node("MessagePopupPanel", canvas, false);
			structure.MessagePopupText = Label("MessagePopupText", string.Empty, structure.MessagePopupPanel.transform);

			// Prefabs: a class's details panel with its member rows, the class icon, and the container.
			var row = Node<ClassMember>("ClassMember", prefabs);
			row.MemberElement = Node("MemberElement", row.transform);
			row.SelectedToggle = Node<Toggle>("SelectedToggle", row.MemberElement.transform);
			row.NameText = Node<Text>("NameText", row.MemberElement.transform);
			row.NameText.gameObject.AddComponent<Button>().onClick.AddListener(row.ToggleSelected);
			row.VisibilityDropdown = Node<Dropdown>("VisibilityDropdown", row.MemberElement.transform);
			row.VisibilityDropdown.captionText = Label("Caption", string.Empty, row.VisibilityDropdown.transform);
			row.VisibilityDropdown.onValueChanged.AddListener(row.ChangeVisibiity);

			var details = Node<ClassDetails>("ClassDetails", prefabs);
			details.ClassMemberRowPrefab = row.gameObject;
			details.ClassNameField = Node<InputField>("ClassNameField", details.transform);
			details.ClassNameField.textComponent = Label("Text", string.Empty, details.ClassNameField.transform);
			Label("FieldsHeading", "Fields", details.transform);
			details.FieldsPane = Node("FieldsPane", details.transform);
			Label("MethodsHeading", "Methods", details.transform);
			details.MethodsPane = Node("MethodsPane", details.transform);
			details.ToggleUnselectedButtonLabel = Caption(Button("Hide Unselected", details.transform, details.ToggleUnselectedDisplayListener));
			details.AddChildButton = Button("Add Child", details.transform, details.AddChild, "AddChildButton");
			details.DeleteClassButton = Button("Delete", details.transform, details.DeleteClass, "DeleteClassButton");
			Button("Problem", details.transform, details.ShowProblem);
			Button("Done", details.transform, details.SubmitAndHidePanel);

			var icon = Node<SpriteRenderer>("Class", prefabs, false);
			icon.gameObject.AddComponent<BoxCollider2D>();
			var classBox = icon.gameObject.AddComponent<Class>();
			icon.GetComponent<BoxCollider2D>().size = new Vector2(classBox.ClassWidth, classBox.ClassHeight);
			classBox.NameLabel = Label("NameLabel", string.Empty, icon.transform);
			classBox.ClassDetailsPanelPrefab = details.gameObject;

			var container = Node<ClassContainer>("ClassContainer", prefabs, false);
			container.ClassIconPrefab = icon.gameObject;
			container.GetComponent<BoxCollider2D>().size = new Vector2(classBox.ClassWidth + container.ColliderPadding, classBox.ClassHeight + container.ColliderPadding);
			structure.ClassContainerPrefab = container.gameObject;
		}
	}
}
