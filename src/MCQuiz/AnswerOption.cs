using MCQuiz.DataModel;
using UnityEngine;
using UnityEngine.UI;

namespace MCQuiz
{
    /// <summary>
    /// Represents a single answer option for a question.
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Global
    public class AnswerOption : MonoBehaviour
    {
        public Image ToggleBackground;

        /// <summary>
        /// The data used to create this answer option.
        /// </summary>
        public AnswerOptionData AnswerOptionData { get; private set; }
        /// <summary>
        /// The correct option is shown in the primary colour and any other option in the wrong
        /// colour.
        /// </summary>
        private Color HighlightColor => AnswerOptionData.IsCorrect ? Shared.ColorScheme.Primary : Shared.ColorScheme.Wrong;

        /// <summary>
        /// Copies relevant content to this answer option and adds it to a toggle group.
        /// </summary>
        /// <param name="data">The data to copy.</param>
        /// <param name="toggleGroup">The toggle group this option belongs to.</param>
        public void ApplyData(AnswerOptionData data, ToggleGroup toggleGroup)
        {
            AnswerOptionData = data;
            GetComponentInChildren<Text>().text = data.OptionText;

            GetComponent<Toggle>().group = toggleGroup;
        }

        public void HighlightSelectedAnswer()
        {
            ToggleBackground.color = HighlightColor;
        }

        /// <summary>
        /// Inserts a new feedback object into the parent's child list after this option.
        /// </summary>
        /// <param name="feedbackPrefab">The prefab to create.</param>
        public void InsertFeedback(GameObject feedbackPrefab)
        {
            var feedback = Instantiate(feedbackPrefab, transform.parent);
            // Placing the feedback at the next sibling index puts it directly below this option.
            feedback.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);

            feedback.GetComponent<Feedback>().SetFeedback(AnswerOptionData.Feedback, HighlightColor);

            // Feedback object needs changes to be evaluated after having all attributes set.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
        }
    }
}
