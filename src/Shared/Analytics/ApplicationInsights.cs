/*
 * Holds the per-install user id and a lazily built Application Insights client used by Analytics.
 * The user id is kept in PlayerPrefs and is also put on the client context, so the id on each
 * event stays the same across sessions.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using System;
using UnityEngine;

namespace Shared.Analytics
{
    internal static class ApplicationInsights
    {
        private const string UserGuidKey = "userGuid";

        private static TelemetryClient _telemetryClient;

        public static string UserGuid
        {
            get
            {
                // PlayerPrefs gives an empty string when the key is absent, so the first read
                // creates a new GUID and saves it at once for later sessions to reuse.
                var currentUserGuid = PlayerPrefs.GetString(UserGuidKey);

                if (!string.IsNullOrEmpty(currentUserGuid))
                {
                    return currentUserGuid;
                }

                currentUserGuid = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(UserGuidKey, currentUserGuid);
                PlayerPrefs.Save();
                
                return currentUserGuid;
            }
        }

        public static TelemetryClient TelemetryClient
        {
            get
            {
                // The client is built on first access only; later reads return the cached instance
                // with the settings it was built with.
                if (_telemetryClient != null) return _telemetryClient;
                
                var instrumentationKey = RemoteSettings.GetAppInstrumentationKey();
                // Developer mode follows RemoteSettings.IsDebug, which is true in Unity debug
                // builds.
                var unityTelemetryChannel = new UnityTelemetryChannel { DeveloperMode = RemoteSettings.IsDebug() };
                // The context sets the user id, a fixed location IP instead of the device's, and a
                // role instance that names the Unity platform.
                _telemetryClient = new TelemetryClient(new TelemetryConfiguration(instrumentationKey, unityTelemetryChannel))
                {
                    Context =
                    {
                        User =
                        {
                            Id = UserGuid
                        },
                        Location =
                        {
                            Ip =  "127.0.0.1"
                        },
                        Cloud =
                        {
                            RoleInstance = "InteractiveOOP_" + Application.platform
                        }
                    }
                };

                return _telemetryClient;
            }
        }
    }
}
