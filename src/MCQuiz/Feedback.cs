/*
 * Shows a feedback message in FeedbackText and tints the Image on this same GameObject with the
 * given colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MCQuiz
{
    public class Feedback : MonoBehaviour
    {
        public Text FeedbackText;

        public void SetFeedback(string feedback, Color highlightColor)
        {
            FeedbackText.text = feedback;
            GetComponent<Image>().color = highlightColor;
        }
    }
}
