/*
 * Renders one quiz question: its statement, a rebuilt set of answer toggles that share one
 * ToggleGroup, and an optional image. ApplyData relies on the group cached in Awake, and
 * GetSelectedAnswer later reads the choice back from whichever toggle is on.
 */
using System.Linq;

using MCQuiz.DataModel;

using Shared;

using UnityEngine;
using UnityEngine.UI;

namespace MCQuiz
{
    public class Question : MonoBehaviour
    {
        #region Displays and Prefabs

        public Text QuestionStatementContainer;
        public GameObject AnswerOptionContainer;
        public GameObject QuestionImageContainer;

        #endregion

        #region Attributes

        private ToggleGroup _answerOptionToggleGroup;
        public QuestionData QuestionData { get; private set; }

        #endregion

        #region UnityEngine Methods

        private void Awake()
        {
            // Cached once, and every answer option built in ApplyData joins this group, so turning
            // one option on turns the others off.
            _answerOptionToggleGroup = AnswerOptionContainer.GetComponent<ToggleGroup>();
        }

        #endregion

        #region Methods

        public void ApplyData(QuestionData data, GameObject answerOptionPrefab)
        {
            QuestionData = data;
            QuestionStatementContainer.text = QuestionData.QuestionStatement;

            // Removes the previous question's options before new ones are built, so options never
            // pile up across questions.
            AnswerOptionContainer.DestroyAllChildren();

            foreach (AnswerOptionData answerOptionData in QuestionData.AnswerOptions)
            {
                GameObject newAnswerOption = Instantiate(answerOptionPrefab, AnswerOptionContainer.transform);

                AnswerOption answerOption = newAnswerOption.GetComponent<AnswerOption>();

                answerOption.ApplyData(answerOptionData, _answerOptionToggleGroup);

                // Restores an earlier choice when a question is shown again: all toggles are
                // switched off first, then only the matching option is turned on.
                if (QuestionData.SelectedAnswer != null && answerOptionData == QuestionData.SelectedAnswer)
                {
                    _answerOptionToggleGroup.SetAllTogglesOff();
                    newAnswerOption.GetComponent<Toggle>().isOn = true;
                }
            }

            QuestionImageContainer.GetComponent<QuestionImage>()
                .SetImage(QuestionData.Image);
        }

        public AnswerOptionData GetSelectedAnswer()
        {
            // Returns null when nothing is picked, as on a question the player skipped.
            if (!_answerOptionToggleGroup.AnyTogglesOn()) return null;

            Toggle toggle = _answerOptionToggleGroup.ActiveToggles().First();

            return toggle.GetComponent<AnswerOption>().AnswerOptionData;
        }
        #endregion
    }
}
