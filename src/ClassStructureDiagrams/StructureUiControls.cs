/*
 * Connects the class structure screen's buttons to a StructureController, which does the actual
 * work. On start it can show the problem with regeneration allowed. Back, submit and retry all
 * reuse one confirmation dialog by replacing the confirm button's listeners each time. Submitting
 * swaps the problem-view controls for the feedback-view controls, and Retry or a successful
 * Continue swaps them back. Both Retry and Continue also flip the view back to the user's own
 * structure if the model solution is showing.
 */
using Shared;
using Shared.DataModel;
using Shared.Scenes;
using UnityEngine;
using UnityEngine.UI;

namespace ClassStructureDiagrams
{
    public class StructureUiControls : MonoBehaviour
    {
        /// <summary>
        /// Every action on this screen is delegated to this controller, and most handlers first
        /// check its IsInteractable flag.
        /// </summary>
        public StructureController Structure;
        public bool ShowProblemOnStart = true;

        public GameObject ProblemViewControls;         // Controls to show while viewing the problem, such as instructions/pseudocode
        public GameObject FeedbackViewControls;        // Controls to show after having submitted a solution, such as feedback & "continue" buttons/messages.

        public Text AlternateSolutionButtonText;
        /// <summary>
        /// True while the expected structure is shown in place of the user's.
        /// AlternateSolutionShown is the only method that flips it.
        /// </summary>
        private bool ShowingModelSolution { get; set; }

        public Text ShowPseudocodeButtonText;
        public GameObject PseudocodePanel;

        public Button ContinueButton;
        public Button RetryButton;

        public GameObject ConfirmationDialog;
        public Button ConfirmButton;
        public Text ConfirmationText;


        public void Start()
        {
            // Only the start-up call passes allowProblemRegeneration as true; the ShowProblem
            // button handler below passes false.
            if (ShowProblemOnStart)
                Structure.ShowProblem(makeInteractableAfterHidingPanel: true, allowProblemRegeneration: true);
        }


        public void Update()
        {
            // If the user presses escape, ask whether to go back to the menu.
            if (Input.GetKey(KeyCode.Escape)) {
                ConfirmBack();
            }
        }

        public void ConfirmBack()
        {
            // While the structure is not interactable, the request is ignored and no dialog opens.
            if (!Structure.IsInteractable)
                return;
            
            // The dialog is shared by back, submit and retry, so old listeners must be cleared.
            // Otherwise confirming a submit would also run an earlier Back or Retry.
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(Back);
            // Added after the action, so the dialog closes once the chosen action has run.
            ConfirmButton.onClick.AddListener(() => ConfirmationDialog.SetActive(false));
            
            ConfirmationText.text = "Are you sure you want to go back?";
            ConfirmationDialog.SetActive(true);
        }

        public void Back()
        {
            // Leaving through this path reports the activity as Incomplete; SubmitStructure
            // reports Complete.
            Structure.SendAnalytics(ActivityCompletion.Incomplete);
            SceneManager.LoadScene(Scene.TopicMenu);
        }

        public void ShowProblem()
        {
            
            if (Structure.IsInteractable)
            {
                Structure.ShowProblem(makeInteractableAfterHidingPanel: true, allowProblemRegeneration: false);
            }   
        }

        public void ConfirmSubmit()
        {
            if (!Structure.IsInteractable)
                return;

            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(SubmitStructure);
            ConfirmButton.onClick.AddListener(() => ConfirmationDialog.SetActive(false));

            ConfirmationText.text = "Are you sure you want to submit?";
            ConfirmationDialog.SetActive(true);
        }

        public void SubmitStructure()
        {
            // Solve runs before Problem.IsCorrect is read, and that value picks which of continue
            // and retry gets the primary highlight.
            Structure.Solve();
            Structure.SendAnalytics(ActivityCompletion.Complete);

            ProblemViewControls.SetActive(false);
            FeedbackViewControls.SetActive(true);
            this.HighlightPrimary(ContinueButton.gameObject, RetryButton.gameObject, Structure.Problem.IsCorrect);
            // Retry is given back for the reuse problem's second part, after a correct first part.
            RetryButton.enabled = true;
            // A correct answer leaves retry disabled, with its label in the disabled text colour.
            if (Structure.Problem.IsCorrect)
            {
                RetryButton.enabled = false;
                RetryButton.GetComponentInChildren<Text>().color = ColorScheme.DisabledText;
            }
        }

        public void ConfirmRetry()
        {
            
            if (!Structure.IsInteractable)
                return;
        
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(Retry);
            ConfirmButton.onClick.AddListener(() => ConfirmationDialog.SetActive(false));
            
            ConfirmationText.text = "Are you sure you want to retry?";
            ConfirmationDialog.SetActive(true);
	    	// ActionPerformed is set as soon as the dialog opens, before the user confirms.
	    	Structure.ActionPerformed = true;
            

        }

        public void Retry()
        {
        	Structure.ActionPerformed = true;
            Structure.Retry();

            // Switches back to the user's structure and resets the button label, so the retried
            // problem starts from the user's view.
            if (ShowingModelSolution)
                AlternateSolutionShown();

            ProblemViewControls.SetActive(true);
            FeedbackViewControls.SetActive(false);
        }

        public void Pseudocode()
        {
            // Structure interaction stays blocked while the pseudocode panel is open, until
            // HidePseudocode turns it back on.
            Structure.IsInteractable = false;
            // The panel is shown before its setup, which looks up the button labels on active objects only.
            PseudocodePanel.SetActive(true);
            var pseudocodePanel = PseudocodePanel.GetComponent<PseudocodePanel>();
            pseudocodePanel.Setup(Structure.Problem);
        }

        public void HidePseudocode()
        {
            Structure.IsInteractable = true;
            PseudocodePanel.SetActive(false);
        }

        public void AlternateSolutionShown()
        {
            // Each branch hides one structure before showing the other. It then labels the button
            // with the view that pressing it would show next.
            if (ShowingModelSolution)
            {
                Structure.HideExpectedStructure();
                Structure.ShowUserStructure();

                AlternateSolutionButtonText.text = "See Model Solution...";
                ShowingModelSolution = false;
            }
            else
            {
                Structure.HideUserStructure();
                Structure.ShowExpectedStructure();

                AlternateSolutionButtonText.text = "See Your Solution...";
                ShowingModelSolution = true;
            }
        }

        public void Feedback()
        {
            Structure.ShowFeedback(true);
        }

        public void Continue()
        {
            // The view only switches back to the problem controls when Continue returns true;
            // otherwise the feedback controls stay.
            if (Structure.Continue())
            {
                // The next part starts on the student's new structure, not the model solution.
                if (ShowingModelSolution)
                    AlternateSolutionShown();

                ProblemViewControls.SetActive(true);
                FeedbackViewControls.SetActive(false);
            }
        }
    }
}
