/*
 * Replays a submitted quiz in read-only form. Questions and answers come from the QuizStats passed
 * in through the scene parameters. Each shown question has its toggles locked and the chosen
 * answer highlighted with feedback. Continue or Retry is highlighted depending on whether all
 * answers were correct, and retrying reloads the activity with the retry count raised by one.
 */
using MCQuiz.DataModel;

using Shared;
using Shared.Scenes;

using UnityEngine;
using UnityEngine.UI;

namespace MCQuiz
{
    public class QuizResults : QuizBase
    {
        #region Displays and Prefabs

        public GameObject FeedbackPrefab;

        public GameObject ContinueButton;
        public GameObject RetryButton;

        #endregion

        #region Attributes

        private QuizStats _quizStats;

        #endregion

        #region UnityEngine Methods

        protected override void Awake()
        {
            base.Awake();

            _quizStats = SceneManager.Parameters.QuizStats;

            Questions = _quizStats.Questions;
        }

        protected void Start()
        {
            ShowQuestion(CurrentQuestionIndex);

            this.HighlightPrimary(ContinueButton, RetryButton, _quizStats.AllCorrect);
        }

        #endregion

        #region Methods

        protected override void ShowQuestion(int index)
        {
            base.ShowQuestion(index);

            // Runs after base.ShowQuestion, so the toggles found are the newly built ones with the
            // stored answer already switched on.
            Toggle[] toggles = GetComponentsInChildren<Toggle>();

            foreach (Toggle toggle in toggles)
            {
                toggle.interactable = false;

                // Only the chosen answer gets a highlight and feedback; the others are just
                // locked.
                if (!toggle.isOn) continue;

                AnswerOption answerOption = toggle.gameObject.GetComponent<AnswerOption>();
                answerOption.HighlightSelectedAnswer();
                answerOption.InsertFeedback(FeedbackPrefab);
            }
        }

        public void ConfirmRetry()
        {
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(RetryQuiz);
            ConfirmButton.onClick.AddListener(() => { ConfirmationDialog.SetActive(false); });

            ConfirmationText.text = "Are you sure you want to retry?";

            ConfirmationDialog.SetActive(true);
        }

        public void RetryQuiz()
        {
            // The counter carries forward, so stats built with Retries 0 lead to Retries 1 on the
            // next attempt.
            SceneParameters parameters = new()
            {
                Retries = _quizStats.Retries + 1
            };

            SceneManager.LoadActivity(SceneManager.Activity, parameters, null);
        }
        #endregion
    }
}
