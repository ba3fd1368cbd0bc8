using Shared.Activities;
using Shared.Analytics;
using Shared.DataModel;
using System;

namespace ClassStructureDiagrams.Problems.DataModel
{
    /// <summary>
    /// This class is used solely to convert AnalyticsEvents that get logged using the AnalyticsLogger static class in the Shared.* namespace.
    /// The properties of this class must be JSON serializable, therefore properties must not be complex
    /// objects (i.e. ShapeInformation objects)
    /// </summary>
    public class ClassStructureStats : AnalyticsEvent
    {
        /// <summary>
        /// Kept in addition to the base double score so each scoring category is logged separately.
        /// </summary>
        public ProblemScore Score { get; }
        /// <summary>
        /// Identifies the attempt this event belongs to.
        /// </summary>
        public string AttemptId { get; }

        /// <summary>
        /// The root AnalyticsEvent constructor accepts score as a double.  We would prefer a ProblemScore object to be precisely stored, so we accept that and internally handle the type conversion
        /// </summary>
        public ClassStructureStats(Activity activity, ActivityCompletion completion, double correct, int retries, TimeSpan timeTaken, ProblemScore score, string attemptId) : base(activity, completion, correct, retries, timeTaken)
        {
            Score = score;
            AttemptId = attemptId;
        }
    }
}
