/*
 * Extends the Application Insights transmission so its HTTP requests check the server certificate
 * against a root certificate bundled as a Unity resource. The root is loaded once in the static
 * constructor, and each request made afterwards gets a validation callback that builds the
 * presented chain with that root available.
 */
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Shared.Analytics
{
    internal class UnityTelemetryTransmission : Microsoft.ApplicationInsights.Channel.Transmission
    {
        private const string TelemetryCertResource = "Misc/TelemetryCert";
        private static readonly X509Certificate2 RootCertificate;

        static UnityTelemetryTransmission()
        {
            // If the resource is missing, Resources.Load returns null and reading its bytes makes
            // the type initializer fail.
            var telemetryCert = Resources.Load<TextAsset>(TelemetryCertResource);
            RootCertificate = new X509Certificate2(telemetryCert.bytes);
            Resources.UnloadAsset(telemetryCert);
        }

        public UnityTelemetryTransmission(Uri address, byte[] content, string contentType, string contentEncoding, TimeSpan timeout = default(TimeSpan)) : base(address, content, contentType, contentEncoding, timeout)
        {
        }

        protected override WebRequest CreateRequest(Uri address)
        {
            var httpWebRequest = (HttpWebRequest)base.CreateRequest(address);
            httpWebRequest.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
            {
                // A missing certificate or a host name mismatch is rejected outright; other policy
                // errors, such as an unknown chain root, are still checked below.
                if ((errors & (SslPolicyErrors.RemoteCertificateNotAvailable | SslPolicyErrors.RemoteCertificateNameMismatch)) != 0)
                {
                    return false;
                }

                // Revocation checks are off and the URL retrieval timeout is zero, so building the
                // chain needs no network; unknown authorities are allowed so a chain ending at the
                // bundled root can still build.
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                chain.ChainPolicy.VerificationTime = DateTime.Now;
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, 0);
                    
                chain.ChainPolicy.ExtraStore.Add(RootCertificate);

                if (!chain.Build((X509Certificate2) certificate))
                {
                    return false;
                }

                // The last chain element is the root, and the connection is accepted either when
                // there were no policy errors or when that root's thumbprint equals the bundled
                // certificate's.
                var chainRoot = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
                return errors == SslPolicyErrors.None || chainRoot.Thumbprint == RootCertificate.Thumbprint;
            };
            return httpWebRequest;
        }
    }
}
