/*
 * Tests the analytics telemetry buffer that PlayerPrefs stores under TelemetryBuffer, reaching the
 * non-public static BufferEvent and SendTelemetry by reflection through Call.
 */
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Shared.Activities;
using Shared.DataModel;
using UnityEngine;
using Xunit;

public class AnalyticsTests
{
	private static readonly System.Type AnalyticsType = typeof(Shared.Analytics.Analytics);

	private static void Call(string name, params object[] args) =>
		AnalyticsType.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

	[Fact]
	public void TheShimKeepsEventsOutOfTheBuffer()
	{
		Fresh.Start();
		var stats = new MCQuiz.DataModel.QuizStats(Activity.ClassesQuiz, ActivityCompletion.Complete, new List<MCQuiz.DataModel.QuestionData>(), 0);
		// The public QuizEvent leaves the stored buffer empty.
		Shared.Analytics.Analytics.QuizEvent(stats);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("TelemetryBuffer"));
	}

	[Fact]
	public void ABufferedEventIsTrackedAndTheChannelKeepsItUnsent()
	{
		Fresh.Start();
		Call("BufferEvent", "Quiz", new Dictionary<string, string> { { "LevelId", "ClassesQuiz" } }, new Dictionary<string, double> { { "Correct", 0.75 } });
		// After a send, the one buffered event is still in the stored JSON object, under some key,
		// with its event name, properties and metrics.
		Call("SendTelemetry");

		var buffer = JObject.Parse(PlayerPrefs.GetString("TelemetryBuffer"));
		var entry = Assert.Single(buffer.Properties()).Value;
		Assert.Equal("Quiz", (string)entry["EventName"]);
		Assert.Equal("ClassesQuiz", (string)entry["Properties"]["LevelId"]);
		Assert.Equal(0.75, (double)entry["Metrics"]["Correct"]);
	}
}
