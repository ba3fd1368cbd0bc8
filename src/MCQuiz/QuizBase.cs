/*
 * Shared navigation for the quiz and results screens. It holds the question list and the index
 * being shown, drives the single Question view, and enables Previous and Next only where a
 * neighbouring question exists. Subclasses fill Questions and call ShowQuestion from Start. Update
 * keeps a running total of all questions' time on screen and opens the exit confirmation on
 * Escape. A single confirmation dialog and its button serve every confirm action, and each action
 * rewires the button's listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MCQuiz.DataModel;

using Newtonsoft.Json;

using Shared;
using Shared.Scenes;

using UnityEngine;
using UnityEngine.UI;

namespace MCQuiz
{

    public abstract class QuizBase : MonoBehaviour
    {
        #region Displays and Prefabs

        public GameObject QuestionGameObject;
        public GameObject AnswerOptionPrefab;
        public Text CurrentQuestionDisplay;
        public Text TimerDisplay;

        public Button PreviousQuestionButton;
        public Button NextQuestionButton;

        #endregion

        #region Attributes

        protected Question QuestionComponent;

        protected List<QuestionData> Questions;
        protected QuestionData CurrentQuestion;

        protected int CurrentQuestionIndex;

        #endregion

        #region Confirmation Dialog

        public GameObject ConfirmationDialog;
        public Button ConfirmButton;
        public Text ConfirmationText;

        #endregion

        #region UnityEngine Methods

        protected virtual void Awake()
        {
            QuestionComponent = QuestionGameObject.GetComponent<Question>();

            CurrentQuestionIndex = 0;
        }

        protected virtual void Update()
        {
            UpdateTimerDisplay();

            if (Input.GetKey(KeyCode.Escape))
                ConfirmExit();
        }

        #endregion

        #region Methods

        protected virtual void ShowQuestion(int index)
        {
            CurrentQuestionIndex = index;
            CurrentQuestion = Questions[index];

            QuestionComponent.ApplyData(CurrentQuestion, AnswerOptionPrefab);

            // With 5 questions, Previous is disabled at index 0 and Next at index 4, and the label
            // colour follows that state.
            PreviousQuestionButton.enabled = index > 0;
            PreviousQuestionButton.GetComponentInChildren<Text>().color = PreviousQuestionButton.enabled
                ? ColorScheme.Foreground
                : ColorScheme.DisabledText;

            NextQuestionButton.enabled = index < Questions.Count - 1;
            NextQuestionButton.GetComponentInChildren<Text>().color = NextQuestionButton.enabled
                ? ColorScheme.Foreground
                : ColorScheme.DisabledText;

            UpdateCurrentQuestionDisplay();
        }

        protected void UpdateCurrentQuestionDisplay()
        {
            // Shows the position counting from one, so index 2 of 5 questions reads as Question 3
            // of 5.
            CurrentQuestionDisplay.text = $"Question {CurrentQuestionIndex + 1:d} of {Questions.Count:d}";
        }

        public void PreviousQuestion()
        {
            if (CurrentQuestionIndex == 0) return;

            ShowQuestion(CurrentQuestionIndex - 1);
        }

        public void NextQuestion()
        {
            // Guards the last index so navigation never runs past the end of the list.
            if (CurrentQuestionIndex + 1 == Questions.Count) return;

            ShowQuestion(CurrentQuestionIndex + 1);
        }

        public virtual void ExitToMenu()
        {
            SceneManager.LoadScene(Scene.TopicMenu);
        }

        #region Confirmation Dialog

        public void ConfirmExit()
        {
            // Drops actions left by other confirm methods on the shared button, so a click runs
            // only the exit and then hides the dialog.
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(ExitToMenu);
            ConfirmButton.onClick.AddListener(() => { ConfirmationDialog.SetActive(false); });

            ConfirmationText.text = "Are you sure you want to go back?";

            ConfirmationDialog.SetActive(true);
        }

        #endregion

        public void UpdateTimerDisplay()
        {
            // Skips the display while no question list has been set.
            if (Questions == null) return;

            TimeSpan timeTaken =
                Questions.Aggregate(TimeSpan.Zero, (current, question) => current + question.TimeTaken);

            // Minutes are total minutes and are not wrapped at 60, so 75 seconds shows as 01:15
            // and 3700 seconds as 61:40.
            TimerDisplay.text = $"{(int)timeTaken.TotalMinutes:00}:{timeTaken.Seconds:00}";
        }
        
        #endregion
    }
}
