/*
 * Acts as the Application Insights channel, but instead of transmitting, it collects tracked
 * telemetry in memory and on Flush or Dispose moves it into the PlayerPrefs-backed
 * TelemetryBuffer. Send keys each item by its operation Id, which Analytics.SendTelemetry sets
 * from the buffer entry Id, so ids carry over between the two buffers. A semaphore guards the
 * in-memory dictionary; Flush copies and clears it under the lock and converts the copy after
 * releasing it.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Shared.Analytics
{
    internal class UnityTelemetryChannel : ITelemetryChannel
    {
        public const string AzureEndpointAddress = "https://dc.services.visualstudio.com/v2/track";
        public const string LocalTestEndpointAddress = "http://localhost:5000/api";
        private const string RemoteSettingsEnableAnalyticsKey = "EnableAnalytics";

        private Uri _endpointAddress = new Uri(AzureEndpointAddress);
        /// <summary>
        /// Keyed by operation Id; Dictionary.Add throws if the same Id is sent twice before a
        /// flush.
        /// </summary>
        private readonly Dictionary<string, ITelemetry> _sendBuffer = new Dictionary<string, ITelemetry>();
        private readonly SemaphoreSlim _sendBufferLock = new SemaphoreSlim(1, 1);
        public bool? DeveloperMode { get; set; }

        public string EndpointAddress
        {
            get => _endpointAddress.ToString();
            // A null or empty value falls back to the Azure endpoint constant; any other string
            // must parse as an absolute URI or the Uri constructor throws.
            set => _endpointAddress = string.IsNullOrEmpty(value) ? new Uri(AzureEndpointAddress) : new Uri(value);
        }

        public void Send(ITelemetry item)
        {
            _sendBufferLock.Wait();
            _sendBuffer.Add(item.Context.Operation.Id, item);
            _sendBufferLock.Release();
        }

        public async void Flush()
        {
            await _sendBufferLock.WaitAsync();
            var allItems = new Dictionary<string, ITelemetry>(_sendBuffer);
            _sendBuffer.Clear();
            _sendBufferLock.Release();
            foreach (var kvp in allItems)
            {
                // Only EventTelemetry items are handled; any other telemetry type throws
                // InvalidCastException here.
                var eventItem = (EventTelemetry) kvp.Value;
                var entry = new TelemetryBufferEntry
                {
                    Id = kvp.Key,
                    EventName = eventItem.Name,
                    Metrics = eventItem.Metrics,
                    Properties = eventItem.Properties,
                    Timestamp = eventItem.Timestamp
                };

                TelemetryBuffer.AddToBuffer(entry);
            }
        }

        /// <summary>
        /// Get telemetry buffer entries from the local send buffer
        /// </summary>
        private IEnumerable<TelemetryBufferEntry> GetSendBufferEntries()
        {
            // The projection is lazy, so it must be enumerated before _sendBuffer is cleared, as
            // Dispose does while it holds the lock.
            return _sendBuffer
                .Select(item => new {item, eventItem = (EventTelemetry) item.Value})
                .Select(a => new TelemetryBufferEntry
                {
                    Id = a.item.Key,
                    EventName = a.eventItem.Name,
                    Metrics = a.eventItem.Metrics,
                    Properties = a.eventItem.Properties,
                    Timestamp = a.eventItem.Timestamp
                });
        }

        public void Dispose()
        {
            _sendBufferLock.Wait();
            TelemetryBuffer.AddToBuffer(GetSendBufferEntries());
            _sendBuffer.Clear();
            _sendBufferLock.Release();
        }
    }
}
