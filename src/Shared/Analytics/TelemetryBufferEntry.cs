/*
 * One telemetry event in a form Json.NET can store in PlayerPrefs and read back; TelemetryBuffer
 * keys entries by Id and drops the oldest by Timestamp.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Shared.Analytics
{
    internal class TelemetryBufferEntry
    {
        /// <summary>
        /// Used for deserialization and object initializers; it leaves every property unset.
        /// </summary>
        [JsonConstructor]
        public TelemetryBufferEntry()
        {
            
        }
        
        public TelemetryBufferEntry(string eventName, IDictionary<string, string> properties, IDictionary<string, double> metrics)
        {
            // Each entry gets a new GUID id and the current UTC time, which becomes a
            // DateTimeOffset with zero offset.
            Id = Guid.NewGuid().ToString();
            Timestamp = DateTime.UtcNow;
            EventName = eventName;
            Properties = properties;
            Metrics = metrics;
        }
        
        public string Id { set; get; }
        public DateTimeOffset Timestamp { set; get; }
        public string EventName { set; get; }
        public IDictionary<string, string> Properties { set; get; }
        public IDictionary<string, double> Metrics { set; get; }
    }
}
