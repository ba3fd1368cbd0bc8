/*
 * Immutable base for the stats sent as analytics events; Analytics.CreateEventData turns Activity
 * and Completion into string properties and Correct, Retries and TimeTaken (as total seconds) into
 * metrics.
 */
using Shared.Activities;
using Shared.DataModel;
using System;

namespace Shared.Analytics
{
    public abstract class AnalyticsEvent
    {
        public readonly Activity Activity;
        public readonly ActivityCompletion Completion;
        public readonly double Correct;
        public readonly int Retries;
        public readonly TimeSpan TimeTaken;

        protected AnalyticsEvent(Activity activity, ActivityCompletion completion, double correct, int retries, TimeSpan timeTaken)
        {
            Activity = activity;
            Completion = completion;
            Correct = correct;
            Retries = retries;
            TimeTaken = timeTaken;
        }
    }
}
