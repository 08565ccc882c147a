/*
 * Forwards an update query to a remote SOAP web service and maps its reply into UpdateData. It
 * checks that a network is available, builds a proxy whose URL comes from app settings with a
 * built-in fallback, and logs the request with the activation key masked. It then calls
 * CheckForUpdates with a fixed "x86" processor value. A missing network and any failure inside the
 * call surface as UpdateException carrying only the original message; a null reply returns null.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Web.Services.Protocols;
using ValneRa.obsadex.torrotro.webservice;
using TorroTroUtilities;
using System.Configuration;
using System.Net.NetworkInformation;

#pragma warning disable 1591

namespace ValneRa.Server
{
    /// <summary>
    /// Thrown by GetUpdates for a missing network and for any failure in its try block; it carries
    /// only a message.
    /// </summary>
    [Serializable]
    internal class UpdateException : Exception
    {
        public UpdateException(string message)
            : base(message)
        {
            // nothing to do
        }
    }

    internal class ObsaDexWebService : IUpdateServer
    {
        public UpdateData GetUpdates(ProductSettingViewModel psvm, Version os, Version dotNet)
        {
            // Checked before any proxy is created; this reports only whether some network
            // interface is up, not whether the server can be reached.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                Logging.Warning(string.Format(CultureInfo.InvariantCulture, "Internet Access Not Present"));
                throw new UpdateException("Internet Access Not Present");
            }

            UpdateInformation results;
            try
            {
                using (var svc = CreateWebServiceInstance())
                {
                    Logging.Info("CheckingState: CheckForUpdates:");
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, @"ProductName = {0}", psvm.ProductName));
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, @"CurrentVersion = {0}", psvm.CurrentVersion));
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, @"LanguageKey = {0}", psvm.LanguageKey));
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, @"KeyType = {0}", psvm.KeyType));
                    // The key itself never reaches the log, only whether one is set.
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, @"ActivationKey = {0}", string.IsNullOrEmpty(psvm.ActivationKey) ? "(none)" : "(set)"));
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, @"osValue = {0}", os));
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, @"Bitness = {0}", psvm.Bitness));
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, @"KeyVersion = {0}", psvm.KeyVersion));
                    // Argument order must match the service's CheckForUpdates signature; the
                    // processor is always "x86" and versions are sent in their ToString form.
                    results = svc.CheckForUpdates(psvm.ProductName, psvm.CurrentVersion, psvm.LanguageKey,
                        psvm.KeyType, psvm.ActivationKey, os.ToString(), dotNet.ToString(), @"x86", psvm.Bitness, psvm.KeyVersion);
                    // Each field logs "no-reply" when the whole reply is null and "null" when that
                    // field is empty.
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, @"Response: {0};{1};{2};{3}",
                        results == null ? "no-reply" : string.IsNullOrEmpty(results.NextVersion) ? "null" : results.NextVersion,
                        results == null ? "no-reply" : string.IsNullOrEmpty(results.DownloadLink) ? "null" : results.DownloadLink,
                        results == null ? "no-reply" : string.IsNullOrEmpty(results.InfoLink) ? "null" : results.InfoLink,
                        results == null ? "no-reply" : string.IsNullOrEmpty(results.FileHashCode) ? "null" : results.FileHashCode));
                }
            }
            catch (System.Net.WebException ex)
            {
                // All three handlers act alike: the original exception goes only to the event log,
                // and the thrown UpdateException keeps just its message. The general catch must
                // stay last.
                EventLogHelper.WriteTypeEntry(ex, EventLogEntryType.Warning);
                throw new UpdateException(ex.Message);
            }
            catch (SoapException ex)
            {
                EventLogHelper.WriteTypeEntry(ex, EventLogEntryType.Warning);
                throw new UpdateException(ex.Message);
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteTypeEntry(ex, EventLogEntryType.Warning);
                throw new UpdateException(ex.Message);
            }

            // A null reply becomes a null result, which is distinct from an UpdateData with empty
            // fields.
            if (results == null)
                return null;

            return new UpdateData()
            {
                DownloadLink = results.DownloadLink,
                FileHashCode = results.FileHashCode,
                InfoLink = results.InfoLink,
                NextVersion = results.NextVersion,
            };
        }


        private static TorroTroWebService CreateWebServiceInstance()
        {
            // The "torrotro_webservice" app setting, when present, replaces the built-in URL.
            var url = ConfigurationManager.AppSettings["torrotro_webservice"] ?? "https://updaterstage.vendor-host.example/update_deploy/Updates.asmx";

            // The caller disposes the proxy.
            var svc = new TorroTroWebService();
            svc.Url = url;

            svc.Timeout = -1; // always wait for reply; never timeout
            return svc;
        }
    }
}
#pragma warning restore 1591
