/*
 * Runs the answering phase of a multiple-choice quiz. Questions load from a JSON resource named by
 * the current activity, are shuffled, and each shown question runs its own timer. Before a
 * question is replaced, the app pauses, or the quiz is left, StoreCurrentQuestionState stops the
 * timer and copies the chosen toggle into the question data, so answers survive navigation.
 * Submitting records completion, success when all answers are correct, and time, then passes the
 * stats to the results scene.
 */
using System.Collections.Generic;
using System.Linq;

using MCQuiz.DataModel;

using Newtonsoft.Json;

using Shared;
using Shared.Activities;
using Shared.Analytics;
using Shared.Attributes;
using Shared.DataModel;
using Shared.Scenes;

using UnityEngine;

namespace MCQuiz
{
    public class Quiz : QuizBase
    {
        protected override void Awake()
        {
            base.Awake();

            ActivityData activityData = SceneManager.Activity.GetActivityData();

            TextAsset asset = Resources.Load<TextAsset>(activityData.ActivityDataSource);

            Questions = JsonConvert.DeserializeObject<List<QuestionData>>(asset.text);

            // Shuffled once per load of this scene, so the question order differs between
            // attempts.
            Questions.Shuffle();

            Resources.UnloadAsset(asset);
        }

        protected void Start()
        {
            ShowQuestion(CurrentQuestionIndex);
        }

        private void StoreCurrentQuestionState()
        {
            // Null only before the first question is shown, when there is no state to keep.
            if (CurrentQuestion == null) return;

            CurrentQuestion.StopTimer();

            CurrentQuestion.SelectedAnswer = QuestionComponent.GetSelectedAnswer();
        }

        private void OnApplicationPause(bool isPaused)
        {
            // Stops the timer while the app is in the background, then on resume restarts it and
            // re-applies the saved answer.
            if (isPaused)
                StoreCurrentQuestionState();
            else
                ShowQuestion(CurrentQuestionIndex);
        }

        protected override void ShowQuestion(int index)
        {
            // Must run before base.ShowQuestion replaces CurrentQuestion, so the outgoing
            // question's time and answer are the ones saved.
            StoreCurrentQuestionState();

            base.ShowQuestion(index);

            CurrentQuestion.StartTimer();
        }
        
        private QuizStats SendAnalytics(ActivityCompletion completion)
        {
            // Saves the current question first so its running time and latest answer are included
            // in the stats.
            StoreCurrentQuestionState();

            QuizStats stats = new(SceneManager.Activity, completion, Questions, SceneManager.Parameters.Retries);
            
            Analytics.QuizEvent(stats);
            ActivityManager.RegisterActivityTime(stats.TimeTaken);
            
            return stats;
        }

        public void ConfirmSubmit()
        {
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(Submit);
            ConfirmButton.onClick.AddListener(() => { ConfirmationDialog.SetActive(false); });

            ConfirmationText.text = "Are you sure you want to submit?";

            ConfirmationDialog.SetActive(true);
        }

        public void Submit()
        {
            QuizStats stats = SendAnalytics(ActivityCompletion.Complete);

            ActivityManager.RegisterCompleted(SceneManager.Activity);

            if (stats.AllCorrect)
                ActivityManager.RegisterSuccess(SceneManager.Activity);

            SceneParameters parameters = new()
            {
                QuizStats = stats
            };

            SceneManager.LoadActivity(SceneManager.Activity, parameters, Scene.QuizResults);
        }

        public override void ExitToMenu()
        {
            SendAnalytics(ActivityCompletion.Incomplete);

            base.ExitToMenu();
        }
    }
}
