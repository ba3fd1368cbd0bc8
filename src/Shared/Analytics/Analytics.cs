using System;
using System.Collections.Generic;
using ClassStructureDiagrams.Problems.DataModel;
using MCQuiz.DataModel;
using Microsoft.ApplicationInsights.Channel;
using Shared.Scenes;
using TelemetryClient = Microsoft.ApplicationInsights.TelemetryClient;

namespace Shared.Analytics
{
    /// <summary>
    /// Static entry point for telemetry and questionnaire helpers; buffered events persist in
    /// PlayerPrefs until SendTelemetry drains them.
    /// </summary>
    public static class Analytics
    {
        private const string QuizAnalyticsEvent = "Quiz";
        private const string ClassStructureAnalyticsEvent = "ClassStructure";

        /// <summary>
        /// Reading this creates and saves a new id on first use, so it is never empty once read.
        /// </summary>
        public static string ParticipantId => ApplicationInsights.UserGuid;

        /// <summary>
        /// Generate two dictionaries for the expected properties and metrics in a <see cref="TelemetryClient.TrackEvent"/> event
        /// </summary>
        /// <remarks>
        /// When Track() in the client is called these dictionaries get added to the object which
        /// is submitted to Application Insights
        /// </remarks>
        /// <param name="eventData">The <see cref="AnalyticsEvent"/> to generate the dictionaries for</param>
        /// <param name="properties">The properties dictionary</param>
        /// <param name="metrics">The metrics dictionary</param>
        private static void CreateEventData(AnalyticsEvent eventData, out Dictionary<string, string> properties, out Dictionary<string, double> metrics)
        {
            // Activity and completion are sent as strings because Application Insights properties
            // are string-valued.
            properties = new Dictionary<string, string>
            {
                {"LevelId", eventData.Activity.ToString()},
                {"Completion", eventData.Completion.ToString()}
            };
            // Time is in seconds; for example, a TimeSpan of 1 minute 30 seconds becomes 90.
            metrics = new Dictionary<string, double>
            {
                {"Time", eventData.TimeTaken.TotalSeconds},
                {"Correct", eventData.Correct},
                {"Retries", eventData.Retries}

            };
        }

        /// <param name="quizStats">The stats of a quiz</param>
        public static void QuizEvent(QuizStats quizStats)
        {
            if (!RemoteSettings.AnalyticsEnabled()) return;

            CreateEventData(quizStats, out var properties, out var metrics);
            BufferEvent(QuizAnalyticsEvent, properties, metrics);
            SendTelemetry();
        }

        /// <param name="classStructureStats">The states of a class structure</param>
        public static void ClassStructureEvent(ClassStructureStats classStructureStats)
        {
            if (!RemoteSettings.AnalyticsEnabled()) return;

            CreateEventData(classStructureStats, out var properties, out var metrics);
            properties["AttemptId"] = classStructureStats.AttemptId;
            // Each scoring category is a metric of its own.
            foreach (var category in typeof(ProblemScore).GetProperties())
            {
                metrics[category.Name] = (int)category.GetValue(classStructureStats.Score);
            }
            BufferEvent(ClassStructureAnalyticsEvent, properties, metrics);
            SendTelemetry();
        }

        /// <summary>
        /// Buffer an event for sending to telemetry at a later point
        /// </summary>
        /// <param name="name">The name of the event</param>
        /// <param name="properties">The properties of the event</param>
        /// <param name="metrics">The metrics of the event</param>
        private static void BufferEvent(string name, IDictionary<string, string> properties, IDictionary<string, double> metrics)
        {
            // The semaphore is shared with SendTelemetry, so a buffer write cannot interleave with
            // a read-and-clear.
            TelemetryBuffer.Lock.Wait();
            TelemetryBuffer.AddToBuffer(new TelemetryBufferEntry(name, properties, metrics));
            TelemetryBuffer.Lock.Release();
        }

        /// <summary>
        /// Attempt to send the contents of the <see cref="TelemetryBuffer"/> to Azure Application Insights and then Clear the buffer of sent items
        /// </summary>
        private static async void SendTelemetry()
        {
            // The buffer is snapshotted and cleared under the lock, so events buffered during
            // sending wait for the next call.
            await TelemetryBuffer.Lock.WaitAsync();
            var bufferContents = TelemetryBuffer.GetBufferContents();
            TelemetryBuffer.Clear();
            TelemetryBuffer.Lock.Release();
            // Items were cleared before tracking, so anything not tracked here is not retried from
            // the local buffer.
            foreach (var item in bufferContents.Values)
            {
                // The buffer entry id becomes the operation id, which the channel then uses as its
                // send-buffer key.
                var eventTelemetry = new Microsoft.ApplicationInsights.DataContracts.EventTelemetry(item.EventName)
                {
                    Context =
                    {
                        Operation =
                        {
                            Id = item.Id
                        }
                    },
                    Timestamp = item.Timestamp
                };
                foreach (var metric in item.Metrics)
                {
                    eventTelemetry.Metrics[metric.Key] = metric.Value;
                }
                foreach (var property in item.Properties)
                {
                    eventTelemetry.Properties[property.Key] = property.Value;
                }

                ApplicationInsights.TelemetryClient.Track(eventTelemetry);
            }
            // Flush on the channel moves tracked items back into the TelemetryBuffer rather than
            // discarding them.
            ApplicationInsights.TelemetryClient.Flush();
        }

        public static string GetQuestionnaireLink()
        {
            // UriBuilder throws on an empty or malformed link, so a usable questionnaire link is
            // required before calling this.
            var uriBuilder = new UriBuilder(RemoteSettings.GetQuestionnaireLink());

            var idComponent = $"id={ApplicationInsights.UserGuid}";

            // Query keeps its leading '?', so Substring(1) drops it before appending; "?a=1"
            // becomes "a=1&id=...".
            uriBuilder.Query = uriBuilder.Query.Length > 1
                ? $"{uriBuilder.Query.Substring(1)}&{idComponent}"
                : $"{idComponent}";

            // The builder's string form includes scheme, host, path and the rebuilt query.
            return $"{uriBuilder}";
        }

        /// <summary>
        /// All three conditions must hold, and the time threshold is strictly exceeded, not merely
        /// reached.
        /// </summary>
        public static bool QuestionnaireThresholdMet()
        {
            return RemoteSettings.QuestionnaireEnabled() 
                && Activities.ActivityManager.CompletedActivityCount >= RemoteSettings.GetQuestionnaireActivityThreshold()
                && Activities.ActivityManager.ActivityTime > RemoteSettings.GetQuestionnaireTimeThreshold();
        }
    }
}
