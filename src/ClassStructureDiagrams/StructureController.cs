/*
 * Runs the class-diagram editing scene: it builds the problem for the current activity, turns
 * clicks on empty space into new class containers, and tracks the classes and their names so
 * limits and duplicate names can be checked. Editing is possible only while IsEditable holds,
 * which the text panel, Solve, Retry and ResetEditor switch. ActionPerformed lets a click handled
 * elsewhere block class creation until LateUpdate clears it. Popup messages are queued and shown
 * one after another. Solve hands the class list to the problem for evaluation, and Continue either
 * resets the editor for another attempt or records the result and leaves the scene.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ClassStructureDiagrams.Problems;
using ClassStructureDiagrams.Problems.DataModel;
using ClassStructureDiagrams.Structures;
using ClassStructureDiagrams.Structures.DataModel;
using Shared;
using Shared.Activities;
using Shared.Attributes;
using Shared.DataModel;
using Shared.Scenes;
using UnityEngine;
using UnityEngine.UI;
using Activity = Shared.Activities.Activity;

namespace ClassStructureDiagrams
{
	public class StructureController : MonoBehaviour
	{
		/// <summary>
		/// Every registered class object; its count is what ClassLimitReached compares with the
		/// problem's limit, and it is what Solve passes to evaluation.
		/// </summary>
		private readonly List<Class> _classList = new List<Class>();
		/// <summary>
		/// Names currently taken, filled only through TrySetClassName and not by RegisterClass, so
		/// a class holds no entry here until it has been named.
		/// </summary>
		private readonly HashSet<string> _classNames = new HashSet<string>();

		/// <summary>
		/// Counts Retry calls; it is sent with analytics and stops incomplete reports after a
		/// retry.
		/// </summary>
		private int _retries;

		public bool IsReadonly { get; private set; }

		public bool IsInteractable { get; set; }

		public bool IsEditable => IsInteractable && !IsReadonly;

		public bool ActionPerformed { get; set; }

		private GameObject UserStructure { get; set; }

		public Problem Problem { get; set; }

		public GameObject ClassContainerPrefab;

		public GameObject MessagePopupPanel;
		public Text MessagePopupText;
		private Queue<string> _messageQueue = new Queue<string>();
		private bool _messageDisplayed;

		/// <summary>
		/// Seconds left for the message on screen, counted down in LateUpdate.
		/// </summary>
		private float _messageDisplayTime;
		private const float MaxMessageDisplayTime = 1.5f;

		public GameObject TextPanel;
		public Text TextPanelHeader;
		public Text TextPanelRegularDisplay;
		public ScrollRect TextScrollRect;
		public GameObject RegenerateButton;
		public Button HelpButton;
		public Text HelpButtonText;
		private bool _makeInteractableAfterHidingPanel;

		private const string HelpText = "Press anywhere in the white area to create a class. " +
			"A window will pop up to set the details of the class. " +
			"You need to give a class a name. You can use the toggle to indicate if a method or field should be part of the class. " +
			"You can hide the ones you haven't selected to make it easier to see what you have.\n\n" +
			"You can edit the details of a class at any time by clicking on it. It will bring up the same editor as described above.\n\n" +
			"In the later levels, you can add a child to a class to use inheritance. You may also have dropdowns which let you select the visibility of a method or field.\n\n" +
			"You can drag classes to reposition them. You can zoom using a pinch on a touch screen or a mouse scroll on a computer. You can pan using 2 fingers on mobile, or the right click on a computer.\n\n" +
			"Once you submit an answer, you can see feedback, a model solution, and pseudocode to help you compare you answer to what InteractiveOOP thought the answer should be.\n\n" +
			"All problems are randomly generated. You can regenerate one at the start of the exercise if you think its too similar to one you have already done.";

		/// <summary>
		/// Measures time spent in the activity, stopped while the application is paused.
		/// </summary>
		private readonly Stopwatch _stopwatch = new Stopwatch();

		public void Awake()
		{
			IsReadonly = false;
			IsInteractable = true;

			UserStructure = new GameObject
			{
				name = "UserStructure"
			};

			SetupProblem();

			_stopwatch.Start();
		}

		/// <summary>
		/// A left click on the empty diagram area creates a class there; a click that a class or a
		/// panel took this frame has already set ActionPerformed.
		/// </summary>
		public void Update()
		{
			if (Input.GetMouseButtonUp(0) && IsEditable && !ActionPerformed)
			{
				// The click is converted to world space; CreateTopLevelClass then flattens z to 0
				// for the container.
				CreateTopLevelClass(UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition));
			}
		}

		public void LateUpdate()
		{
			// Cleared after the frame's Update calls, so the flag blocks class creation only in
			// the frame it was set.
			ActionPerformed = false;

			if (_messageDisplayed)
			{
				TryHideMessage();
			}
		}

		public void SetupProblem()
		{
			var activityData = EnumUtil.GetActivityData(SceneManager.Activity);
			var type = activityData.ProblemClass;
			// The problem type and its data asset both come from the activity the scene was loaded
			// for.
			var textAsset = Resources.Load<TextAsset>(activityData.ActivityDataSource);

			// instantiate the problem class for the scene
			Problem = Activator.CreateInstance(type, this, textAsset) as Problem;
			// Activator passes this controller and the text asset to the type's constructor; if
			// the object is not a Problem, the as cast yields null and generation is skipped.
			Problem?.GenerateProblem();
			Resources.UnloadAsset(textAsset);
		}

		public void CreateTopLevelClass(Vector3 mouseWorldPoint)
		{
			// check limit on # of classes
			if (ClassLimitReached(true))
			{
				return;
			}

			// create the container object
			var newContainer = Instantiate(ClassContainerPrefab, new Vector3(mouseWorldPoint.x, mouseWorldPoint.y, 0f), Quaternion.identity);
			// Parenting under UserStructure lets ResetEditor and the show and hide methods treat
			// all user classes as one object.
			newContainer.transform.SetParent(UserStructure.transform);

			// setup the container object
			var containerComponent = newContainer.GetComponent<ClassContainer>();

			// SetupContainer returns false when the new container does not fit inside the camera
			// bounds, and the container is then removed rather than moved.
			if (containerComponent.SetupContainer(this, mouseWorldPoint))
			{
				containerComponent.SetActiveAndShowRootDetailsPanel();
			}
			else
			{
				Destroy(newContainer);
			}
		}

		public void RegisterClass(Class newClass)
		{
			_classList.Add(newClass);
		}

		public void UnregisterClass(Class existingClass)
		{
			_classList.Remove(existingClass);
			// The name is released as well, so another class can take it.
			_classNames.Remove(existingClass.Model.Name);
		}

		public bool ClassNameInUse(string nameToCheck)
		{
			return _classNames.Contains(nameToCheck);
		}

		/// <summary>
		/// Fails whenever newName is taken, so renaming a class "Car" to "Car" returns false
		/// because its own name is already in the set.
		/// </summary>
		public bool TrySetClassName(string oldName, string newName)
		{
			if (ClassNameInUse(newName))
			{
				return false;
			}

			_classNames.Remove(oldName);
			_classNames.Add(newName);
			return true;
		}

		public bool ClassLimitReached(bool showErrorMessage)
		{
			// For example, with a limit of 3, a fourth creation attempt finds 3 registered classes
			// and is refused.
			if (_classList.Count < Problem.ClassLimit)
			{
				return false;
			}

			if (showErrorMessage)
			{
				ShowPopupMessage("Class limit reached - Max " + Problem.ClassLimit + " Classes");
			}
			return true;
		}

		public void ShowPopupMessage(string message)
		{
			// Every message is queued; only when none is on screen is the first one dequeued and
			// shown straight away for MaxMessageDisplayTime.
			_messageQueue.Enqueue(message);

			if (!_messageDisplayed)
			{
				_messageDisplayed = true;
				_messageDisplayTime = MaxMessageDisplayTime;

				MessagePopupText.text = _messageQueue.Dequeue();
				MessagePopupPanel.transform.SetAsLastSibling();
				MessagePopupPanel.SetActive(true);
			}
		}

		public void TryHideMessage()
		{
			// Runs each LateUpdate while a message shows. When the time runs out, the next queued
			// message gets a fresh 1.5 s, so three messages sent together stay up about 4.5 s in
			// all before the panel hides.
			if (_messageDisplayTime > 0)
			{
				_messageDisplayTime -= Time.deltaTime;
			}
			else
			{
				if (_messageQueue.Count > 0)
				{
					MessagePopupText.text = _messageQueue.Dequeue();
					_messageDisplayTime = MaxMessageDisplayTime;
					MessagePopupPanel.transform.SetAsLastSibling();
				}
				else
				{
					MessagePopupPanel.SetActive(false);
					_messageDisplayed = false;
				}
			}
		}

		public void ShowTextPanel(string heading, string body, bool makeInteractableAfterHidingPanel, bool allowProblemRegeneration = false)
		{
			TextPanelHeader.text = heading;
			TextPanelRegularDisplay.text = body;
			// A value of 1 scrolls to the top, so each new text starts at its first line.
			TextScrollRect.verticalNormalizedPosition = 1f;

			// make not interactable until the text panel is closed
			IsInteractable = false;

			TextPanel.SetActive(true);
			TextPanel.transform.SetAsLastSibling();

			// Kept for HideTextPanel; Solve passes true through ShowFeedback, but IsReadonly still
			// blocks edits after feedback is closed.
			_makeInteractableAfterHidingPanel = makeInteractableAfterHidingPanel;
			RegenerateButton.SetActive(allowProblemRegeneration);
		}

		public void HideTextPanel()
		{
			// make sure it is interactable once the panel has been closed
			IsInteractable = _makeInteractableAfterHidingPanel;

			// to prevent adding a new class if the panel closing button was pressed over the editor
			ActionPerformed = true;

			TextPanel.SetActive(false);
		}

		public void ShowProblem(bool makeInteractableAfterHidingPanel, bool allowProblemRegeneration = false)
		{
			ShowTextPanel("Problem", Problem.ProblemText, makeInteractableAfterHidingPanel, allowProblemRegeneration);
			HelpButtonText.text = "Help";
			// Listeners are cleared before each AddListener, so the button toggles between help
			// and problem text with one handler per click.
			HelpButton.onClick.RemoveAllListeners();
			HelpButton.onClick.AddListener(SwitchToHelpText);
			HelpButton.gameObject.SetActive(true);
		}

		public void SwitchToHelpText()
		{
			TextPanelHeader.text = "Help";
			TextPanelRegularDisplay.text = HelpText;
			TextScrollRect.verticalNormalizedPosition = 1f;
			HelpButtonText.text = "Problem";
			HelpButton.onClick.RemoveAllListeners();
			HelpButton.onClick.AddListener(SwitchToProblemText);
		}

		public void SwitchToProblemText()
		{
			TextPanelHeader.text = "Problem";
			TextPanelRegularDisplay.text = Problem.ProblemText;
			TextScrollRect.verticalNormalizedPosition = 1f;
			HelpButtonText.text = "Help";
			HelpButton.onClick.RemoveAllListeners();
			HelpButton.onClick.AddListener(SwitchToHelpText);
		}

		public void ShowFeedback(bool makeInteractableAfterHidingPanel)
		{
			ShowTextPanel("Feedback", Problem.Feedback, makeInteractableAfterHidingPanel);
			// Feedback has no help toggle, so the button shown by ShowProblem is hidden.
			HelpButton.gameObject.SetActive(false);
		}

		public ClassModel GetClassModel()
		{
			// Called by ClassContainer for each new root class.
			return Problem.ProblemClassModel.CloneMembers(false);
		}

		public void MakeReadonly()
		{
			IsReadonly = true;
		}

		public void ShowUserStructure()
		{
			UserStructure.SetActive(true);
		}

		public void HideUserStructure()
		{
			UserStructure.SetActive(false);
		}

		public void ShowExpectedStructure()
		{
			Problem.ShowExpectedStructure();
		}

		public void HideExpectedStructure()
		{
			// Skipped when the problem has no expected structure object.
			if (Problem.ExpectedStructure != null)
			{
				Problem.ExpectedStructure.SetActive(false);
			}
		}

		public void Retry()
		{
			Problem.ClearErrors();
			_retries++;
			IsReadonly = false;
		}

		public void Solve()
		{
			IsReadonly = true;

			Problem.Evaluate(_classList);

			ShowFeedback(true);
		}

		private void ResetEditor()
		{
			//remove structure and set up a new one without reloading the scene definition
			IsReadonly = false;
			// Destroying the root also destroys every user class parented under it; Unity does
			// this at the end of the frame, while the lists below are cleared at once.
			Destroy(UserStructure);
			UserStructure = new GameObject("User Structure");
			UserStructure.SetActive(true);
			Destroy(Problem.ExpectedStructure);

			_classList.Clear();
			_classNames.Clear();
		}

		public void RegenerateProblem()
		{
			SetupProblem();
			// The new problem is shown with the regenerate button offered again, so the user can
			// regenerate more than once.
			ShowProblem(true, true);
		}

        public bool Continue()
        {
	        // When Problem.Continue ends the activity, completion is recorded only if at least one
	        // class was made, and success only if the answer was correct.
	        if (Problem.Continue())
	        {
		        if (_classList.Count > 0)
		        {
					ActivityManager.RegisterCompleted(SceneManager.Activity);
		        }

		        if (Problem.IsCorrect)
		        {
					ActivityManager.RegisterSuccess(SceneManager.Activity);
		        }

		        SceneManager.LoadScene(Scene.TopicMenu);
		        // Returns false when the scene is being left, and true when the editor has been
		        // reset for another attempt.
		        return false;
			}

	        // reset the editor if there are still mistakes to fix
	        ResetEditor();
			ShowProblem(true);

			return true;
		}

		private void OnApplicationPause(bool isPaused)
		{
			if (isPaused)
			{
				// Paused time is left out of the activity time.
				_stopwatch.Stop();
			}
			else
			{
				_stopwatch.Start();
			}
		}

		public void SendAnalytics(ActivityCompletion completion)
		{
			// An incomplete exit after at least one retry sends nothing and records no time.
			if (completion == ActivityCompletion.Incomplete && _retries > 0)
			{
				return;
			}

			ActivityManager.RegisterActivityTime(_stopwatch.Elapsed);

			// Correctness is sent as 1 or 0, and a new ProblemScore is sent when Score is null.
			var stats = new ClassStructureStats(SceneManager.Activity, completion, Problem.IsCorrect ? 1 : 0, _retries, _stopwatch.Elapsed, Problem.Score ?? new ProblemScore(), Problem.AttemptId);
			Shared.Analytics.Analytics.ClassStructureEvent(stats);
		}
	}
}
