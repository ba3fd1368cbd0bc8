/*
 * Shows a problem's user pseudocode and model pseudocode, either side by side or one at a time in
 * a single large pane. Setup stores both strings and opens the side-by-side view. The three Show
 * methods swap the headings and which scroll panes are active. Each Show method then passes its
 * own button to DisableCurrentButton first, so that button is greyed out and the other two become
 * clickable again.
 */
using UnityEngine;
using UnityEngine.UI;
using ClassStructureDiagrams.Problems;
using Shared;

namespace ClassStructureDiagrams
{
	public class PseudocodePanel : MonoBehaviour
	{
		public Text UserHeading;
		public Text ModelHeading;
		public Text LargeHeading;

		public GameObject UserScrollPane;
		public GameObject ModelScrollPane;
		public GameObject LargeScrollPane;

		public Text UserCode;
		public Text ModelCode;
		public Text LargeCode;

		public Button UserCodeButton;
		public Button ModelCodeButton;
		public Button BothButton;

		private string _userPseudocode;
		private string _modelPseudocode;

		private const string UserHeadingText = "Your Solution";
		private const string ModelHeadingText = "Model Solution";

		public void Setup(Problem problem)
		{
			_userPseudocode = problem.UserPseudocode;
			_modelPseudocode = problem.ExpectedPseudocode;

			// default to show both
			ShowBoth();
			// The side-by-side texts are set only here, while LargeCode is rewritten on every
			// switch to a single view, since the user and model views share that one pane.
			UserCode.text = _userPseudocode;
			ModelCode.text = _modelPseudocode;
		}

		public void ShowBoth()
		{
			UserHeading.text = UserHeadingText;
			ModelHeading.text = ModelHeadingText;
			// Headings of unused views are blanked rather than hidden, so only the visible layout
			// carries a title.
			LargeHeading.text = string.Empty;

			UserScrollPane.SetActive(true);
			ModelScrollPane.SetActive(true);
			LargeScrollPane.SetActive(false);

			DisableCurrentButton(BothButton, UserCodeButton, ModelCodeButton);
		}

		public void ShowUserCodeOnly()
		{
			ShowLargeCodeView(UserHeadingText, _userPseudocode);
			DisableCurrentButton(UserCodeButton, BothButton, ModelCodeButton);
		}

		public void ShowModelCodeOnly()
		{
			ShowLargeCodeView(ModelHeadingText, _modelPseudocode);
			DisableCurrentButton(ModelCodeButton, BothButton, UserCodeButton);
		}

		private void ShowLargeCodeView(string heading, string pseudocode)
		{
			UserHeading.text = string.Empty;
			ModelHeading.text = string.Empty;
			LargeHeading.text = heading;

			UserScrollPane.SetActive(false);
			ModelScrollPane.SetActive(false);
			LargeScrollPane.SetActive(true);

			LargeCode.text = pseudocode;
		}

		/// <summary>
		/// Turning off the Button component stops clicks on the button for the view already shown.
		/// The other two are restored, so after each Show call exactly one of the three buttons is
		/// inactive.
		/// </summary>
		public void DisableCurrentButton(Button selectedButton, Button alternateButton1, Button alternateButton2)
		{
			// disable the selected button
			selectedButton.enabled = false;
			// GetComponentInChildren takes the first Text on the button or its children, so each
			// button's label must be a Text for the colour change to reach it.
			selectedButton.GetComponentInChildren<Text>().color = ColorScheme.DisabledText;

			// re-enable the other buttons
			alternateButton1.enabled = true;
			alternateButton1.GetComponentInChildren<Text>().color = ColorScheme.Foreground;

			alternateButton2.enabled = true;
			alternateButton2.GetComponentInChildren<Text>().color = ColorScheme.Foreground;
		}
	}
}
