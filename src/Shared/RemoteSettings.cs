/*
 * Fixed local values stand in for remote settings: analytics and the questionnaire are off,
 * thresholds are at their maximums and strings are empty, so the Analytics event methods return
 * early and QuestionnaireThresholdMet is false.
 */
using System;
using UnityEngine;

namespace Shared
{
	/// <summary>
	/// Shim for remote settings from the remote settings repository. See the repository for comment information
	/// </summary>
	public static class RemoteSettings
	{
		public static bool AnalyticsEnabled() => false;
		public static string GetAppInstrumentationKey() => string.Empty;
		/// <summary>
		/// The only value that varies: it is true in Unity debug builds, which puts
		/// UnityTelemetryChannel into developer mode.
		/// </summary>
		public static bool IsDebug() => Debug.isDebugBuild;
		public static string GetQuestionnaireLink() => string.Empty;
		public static int GetQuestionnaireActivityThreshold() => int.MaxValue;
		public static TimeSpan GetQuestionnaireTimeThreshold() => TimeSpan.MaxValue;
		public static bool QuestionnaireEnabled() => false;
		public static string GetParticipantInformationSheetUrl() => string.Empty;
		public static bool ShowGuidOnAboutScreen() => false;
		public static bool ShowPrizeWinnerNotification() => false;
		public static string GetPrizeWinnerId() => string.Empty;
		public static string GetPrizeWinnerCodeword() => string.Empty;
	}
}
