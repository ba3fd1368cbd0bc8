/*
 * Persists progress in PlayerPrefs: the completion and success of each activity as bits in two
 * integer fields, and the total activity time as a string of milliseconds. Writes to completion or
 * time compare the questionnaire threshold before and after the write, and ask the registered
 * popup handler to show its popup only when that write makes the threshold newly met. The bit
 * operations depend on each Activity's GetBitValue mask.
 */
using System;

using Menu;

using Shared.Analytics;
using Shared.Attributes;

using UnityEngine;

namespace Shared.Activities
{
    public static class ActivityManager
    {
        #region PlayerPrefs Keys

        private const string ActivityCompletionPlayerPrefsKey = @"ActivityCompletion";
        private const string ActivitySuccessPlayerPrefsKey = @"ActivitySuccess";
        private const string ActivityTimePlayerPrefsKey = @"ActivityTime";

        #endregion

        #region Bit Properties

        private static int ActivityCompletedBitfield
        {
            get => PlayerPrefs.GetInt(ActivityCompletionPlayerPrefsKey, 0);
            set
            {
                // Read before writing, so a crossing can be told apart from a threshold that was
                // already met: false before and true after triggers the popup, while true before
                // triggers nothing.
                bool thresholdMet = Analytics.Analytics.QuestionnaireThresholdMet();

                PlayerPrefs.SetInt(ActivityCompletionPlayerPrefsKey, value);

                // Unity's overloaded null check treats a destroyed handler as null, so nothing is
                // called once the handler has shown its popup and destroyed itself.
                if (_popupHandler != null && !thresholdMet && Analytics.Analytics.QuestionnaireThresholdMet())
                {
                    _popupHandler.ShowPopup();
                }
            }
        }

        private static int ActivitySuccessBitfield
        {
            get => PlayerPrefs.GetInt(ActivitySuccessPlayerPrefsKey, 0);
            set => PlayerPrefs.SetInt(ActivitySuccessPlayerPrefsKey, value);
        }

        #endregion

        #region Activity Time

        public static TimeSpan ActivityTime
        {
            get
            {
                // A missing key defaults to "0", which gives a zero TimeSpan.
                double timeSpanMilliseconds =
                    double.Parse(PlayerPrefs.GetString(ActivityTimePlayerPrefsKey, "0"));

                return TimeSpan.FromMilliseconds(timeSpanMilliseconds);
            }
            private set
            {
                bool thresholdMet = Analytics.Analytics.QuestionnaireThresholdMet();

                // Stored as a string of total milliseconds because PlayerPrefs has no double or
                // TimeSpan setter.
                PlayerPrefs.SetString(ActivityTimePlayerPrefsKey, value.TotalMilliseconds.ToString());

                if (_popupHandler != null && !thresholdMet && Analytics.Analytics.QuestionnaireThresholdMet())
                    _popupHandler.ShowPopup();
            }
        }

        #endregion

        #region Completed Operations

        public static int CompletedActivityCount => ActivityCompletedBitfield.CountOnBits();

        public static void RegisterCompleted(Activity? activity)
        {
            if (activity == null) return;
            // OR sets the activity's bit, so registering the same activity twice leaves the field
            // unchanged.
            ActivityCompletedBitfield |= activity.Value.GetBitValue();
        }

        public static void UnregisterCompleted(Activity? activity)
        {
            if (activity == null) return;
            // AND with the complement clears only that activity's bit.
            ActivityCompletedBitfield &= ~activity.Value.GetBitValue();
        }

        public static void ClearCompleted()
        {
            // Goes through the setter, so the threshold check runs here as well.
            ActivityCompletedBitfield = 0;
        }

        #endregion

        #region Success Operations

        public static void RegisterSuccess(Activity? activity)
        {
            if (activity == null) return;
            ActivitySuccessBitfield |= activity.Value.GetBitValue();
        }

        public static void UnregisterSuccess(Activity? activity)
        {
            if (activity == null) return;
            ActivitySuccessBitfield &= ~activity.Value.GetBitValue();
        }

        public static bool SuccessfullyCompleted(Activity activity)
        {
            // True when the masked field has exactly one bit set, which means the activity's bit
            // is recorded.
            return (ActivitySuccessBitfield & activity.GetBitValue()).CountOnBits() == 1;
        }

        public static void ClearSuccess()
        {
            ActivitySuccessBitfield = 0;
        }

        #endregion

        #region Activity Time Operations

        public static void RegisterActivityTime(TimeSpan time)
        {
            // Read, modify and write through the property: the stored total is parsed, the time is
            // added, then the sum is written back and the threshold is checked.
            ActivityTime += time;
        }

        #endregion

        #region Questionnaire Popup

        private static QuestionnairePopupHandler _popupHandler;
        public static void RegisterQuestionnairePopupHandler(QuestionnairePopupHandler handler) => _popupHandler = handler;

        #endregion
    }
}
