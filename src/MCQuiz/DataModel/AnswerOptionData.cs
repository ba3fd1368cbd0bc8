using Newtonsoft.Json;

namespace MCQuiz.DataModel
{
    /// <summary>
    /// An option presented by a multiple-choice question.
    /// </summary>
    public class AnswerOptionData
    {
        /// <summary>
        /// Special ID representing that no real answer was selected.
        /// </summary>
        public const int NoAnswerSelectedId = -1;

        [JsonConstructor]
        public AnswerOptionData(int id, string optionText, string feedback, bool isCorrect)
        {
            Id = id;
            OptionText = optionText;
            Feedback = feedback;
            IsCorrect = isCorrect;
        }

        public readonly int Id;
        public readonly string OptionText;
        public readonly string Feedback;
        public readonly bool IsCorrect;

        /// <summary>
        /// Shared placeholder with Id -1 and no text, so SelectedAnswer is never null and IsCorrect
        /// reads false.
        /// </summary>
        public static readonly AnswerOptionData NoAnswer = new AnswerOptionData(NoAnswerSelectedId, null, null, false);
    }
}
