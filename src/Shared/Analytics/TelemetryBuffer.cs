using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shared.Analytics
{
    /// <summary>
    /// Keeps pending telemetry as JSON in PlayerPrefs, keyed by entry id, so it persists across
    /// sessions.
    /// </summary>
    internal static class TelemetryBuffer
    {
        private const string PlayerPrefsBufferKey = "TelemetryBuffer";
        /// <summary>
        /// Once exceeded, the oldest entries by timestamp are dropped until 50 remain.
        /// </summary>
        private const int BufferSizeLimit = 50;

        /// <summary>
        /// One permit, so only one holder at a time; callers take it themselves, and the methods
        /// here do not.
        /// </summary>
        public static readonly System.Threading.SemaphoreSlim Lock = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Get the contents of the buffer from PlayerPrefs as a Key-Value pair array
        /// Key: The Id of the item
        /// Value: The item
        /// </summary>
        /// <returns>The contents of the buffer as a Key-Value pair array Key: Id of the item Value: The item</returns>
        public static Dictionary<string, TelemetryBufferEntry> GetBufferContents()
        {
            var serialisedBuffer = PlayerPrefs.GetString(PlayerPrefsBufferKey);
            // A missing key yields an empty string, which maps to an empty dictionary instead of a
            // deserialisation call.
            return string.IsNullOrEmpty(serialisedBuffer)
                ? new Dictionary<string, TelemetryBufferEntry>()
                : JsonConvert.DeserializeObject<Dictionary<string, TelemetryBufferEntry>>(serialisedBuffer);
        }

        /// <summary>
        /// Save items to the PlayerPrefs
        /// </summary>
        /// <param name="items">The items to save</param>
        private static void SetBufferContents(Dictionary<string, TelemetryBufferEntry> items)
        {
            PlayerPrefs.SetString(PlayerPrefsBufferKey, JsonConvert.SerializeObject(items));
        }

        /// <summary>
        /// Add an item to the buffer
        /// </summary>
        /// <param name="item">The item to add</param>
        public static void AddToBuffer(TelemetryBufferEntry item)
        {
            AddToBuffer(new [] { item });
        }

        /// <summary>
        /// Add items to the buffer
        /// Limits buffer to <see cref="BufferSizeLimit"/> items by deleting the oldest entries after the buffer item limit is exceeded
        /// </summary>
        /// <param name="items">The items to add</param>
        public static void AddToBuffer(IEnumerable<TelemetryBufferEntry> items)
        {
            // Each add reads, modifies and rewrites the whole buffer, so callers must hold Lock to
            // avoid losing writes.
            var currentBuffer = GetBufferContents();
            foreach (var item in items)
            {
                // Dictionary.Add throws on a duplicate id, including an entry already in the
                // buffer.
                currentBuffer.Add(item.Id, item);
            }

            // Limit the buffer size and delete older items to work within player prefs etc
            if (currentBuffer.Count > BufferSizeLimit)
            {
                // Count minus the limit is the number to drop: 53 entries with a limit of 50
                // removes the 3 oldest.
                var removals = currentBuffer.Values
                    .OrderBy(q => q.Timestamp)
                    .Take(currentBuffer.Count - BufferSizeLimit);
                // The removal sequence is materialised before removing, so the dictionary is not
                // changed while Take still reads from it.
                foreach (var removal in removals)
                {
                    currentBuffer.Remove(removal.Id);
                }
            }
            
            SetBufferContents(currentBuffer);
        }

        /// <summary>
        /// Remove all items from the telemetry buffer
        /// </summary>
        public static void Clear()
        {
            SetBufferContents(new Dictionary<string, TelemetryBufferEntry>());
        }
    }
}
