/*
 * Models one quiz question together with its answer options, the answer the user picked and a
 * stopwatch for how long the question was open. QuizStats turns a list of answered questions into
 * an analytics event. It reports the share of questions answered correctly and the sum of their
 * times, alongside the activity, completion state and retry count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using Shared;
using Shared.Analytics;
using Shared.DataModel;

namespace MCQuiz.DataModel
{
    /// <summary>
    /// Data model representing an instance of a question.
    /// </summary>
    public class QuestionData
    {
        [JsonConstructor]
        public QuestionData(int id, string questionStatement, List<AnswerOptionData> answerOptions, string image)
        {
            Id = id;
            QuestionStatement = questionStatement;
            AnswerOptions = answerOptions;
            Image = image;

            // The stopwatch is created stopped. Time only builds up between StartTimer and
            // StopTimer calls, and repeated pairs add together.
            _stopwatch = new Stopwatch();
            // The options are shuffled in place when the question is built, so their display order
            // is random.
            AnswerOptions.Shuffle();
        }

        public readonly int Id;
        public readonly string QuestionStatement;
        public readonly List<AnswerOptionData> AnswerOptions;
        public readonly string Image;

        private readonly Stopwatch _stopwatch;

        private AnswerOptionData _selectedAnswer = AnswerOptionData.NoAnswer;


        /// <summary>
        /// The amount of time that this question was open.
        /// </summary>
        public TimeSpan TimeTaken => _stopwatch.Elapsed;

        /// <summary>
        /// The answer selected by the user, or nothing if the question was left unanswered.
        /// </summary>
        public AnswerOptionData SelectedAnswer { 
            get => _selectedAnswer;
            // A null value is stored as NoAnswer, so SelectedAnswer.IsCorrect can always be read.
            // An unanswered question counts as wrong.
            set => _selectedAnswer = value  ?? AnswerOptionData.NoAnswer;
        }
        
        
        public void StopTimer() => _stopwatch.Stop();

        public void StartTimer() => _stopwatch.Start();
    }


    #region Analytics models

    public class QuizStats : AnalyticsEvent
    {
        public readonly List<QuestionData> Questions;

        public QuizStats(Shared.Activities.Activity activity, ActivityCompletion completion, List<QuestionData> questions, int retries)
            : base(
                activity,
                completion,
                GetCorrectProportion(questions),
                retries, 
                SumQuestionTimes(questions)) 
        {
            Questions = questions;
        }

        /// <summary>
        /// An empty question list gives true here.
        /// </summary>
        public bool AllCorrect => Questions.All(q => q.SelectedAnswer.IsCorrect);

        /// <summary>
        /// For example, 3 correct out of 4 gives 0.75. An empty list divides 0.0 by 0 and gives
        /// NaN.
        /// </summary>
        private static double GetCorrectProportion(List<QuestionData> questions) => 1.0 * questions.Count(q => q.SelectedAnswer.IsCorrect) / questions.Count;
        private static TimeSpan SumQuestionTimes(List<QuestionData> questions) => questions.Aggregate(TimeSpan.Zero, (t, q) => t + q.TimeTaken);
    }

    #endregion
}
