// Stand-in for the maker's update web services (the REST update check and the SOAP web
// service the updater calls), which can't be had here: part of the CloudServer stand-in.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    /// <summary>
    /// The update service, answered from updates.json in the data folder: a list of
    /// { "product", "nextVersion", "file" (served from the data folder) or "downloadLink",
    /// "infoLink", and optionally "fileHashCode" (else the file's hash is computed) }.
    /// </summary>
    public partial class Server
    {
        void AddUpdateRoutes()
        {
            _routes["POST /api/checkforupdates"] = CheckForUpdatesRest;
            _routes["POST /update_deploy/Updates.asmx"] = CheckForUpdatesSoap;
        }

        /// <summary>
        /// The newest entry for the product that is newer than the given version; null when the
        /// product is up to date. Throws KeyNotFoundException for a product the list lacks.
        /// </summary>
        JObject FindUpdate(string product, string version)
        {
            var entries = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "updates.json")))
                .OfType<JObject>()
                .Where(e => string.Equals((string)e["product"], product, StringComparison.OrdinalIgnoreCase))
                .ToList();
            if (entries.Count == 0)
            {
                throw new System.Collections.Generic.KeyNotFoundException("Unknown product " + product + ".");
            }
            var current = Version.Parse(version);
            return entries.Where(e => Version.Parse((string)e["nextVersion"]) > current)
                .OrderByDescending(e => Version.Parse((string)e["nextVersion"]))
                .FirstOrDefault();
        }

        string DownloadLink(JObject entry) => (string)entry["downloadLink"] ?? BaseUrl + "files/" + Uri.EscapeDataString((string)entry["file"]);

        /// <summary>The entry's hash, or the uppercase hex hash of its file in the data folder.</summary>
        string FileHash(JObject entry, HashAlgorithm algorithm)
        {
            if (entry["fileHashCode"] != null)
            {
                return (string)entry["fileHashCode"];
            }
            using (algorithm)
            using (var file = File.OpenRead(Path.Combine(DataFolder, (string)entry["file"])))
            {
                return BitConverter.ToString(algorithm.ComputeHash(file)).Replace("-", "");
            }
        }

        void CheckForUpdatesRest(HttpListenerContext context)
        {
            var request = JObject.Parse(ReadBody(context.Request));
            JObject update;
            try
            {
                update = FindUpdate((string)request["ProductName"], (string)request["ProductVersion"]);
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                Send(context.Response, 404, "text/plain", e.Message);
                return;
            }
            var answer = update == null ? new JObject() : new JObject
            {
                ["NextVersion"] = update["nextVersion"],
                ["DownloadLink"] = DownloadLink(update),
                ["InfoLink"] = update["infoLink"],
                ["FileHashCode"] = FileHash(update, SHA256.Create()),
            };
            Send(context.Response, 200, "application/json", answer.ToString(Formatting.None));
        }
    
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace TorroTro = "http://localhost/TorroTro";

        /// <summary>
        /// The SOAP 1.1 web service (operation CheckForUpdates, namespace http://localhost/TorroTro):
        /// the hash is the file's SHA-1; no update gives an empty result, an unknown product a fault.
        /// </summary>
        void CheckForUpdatesSoap(HttpListenerContext context)
        {
            var call = XDocument.Parse(ReadBody(context.Request)).Descendants(TorroTro + "CheckForUpdates").Single();
            XElement result;
            try
            {
                var update = FindUpdate((string)call.Element(TorroTro + "product"), (string)call.Element(TorroTro + "currentVersion"));
                result = new XElement(TorroTro + "CheckForUpdatesResult", update == null ? null : new object[]
                {
                    new XElement(TorroTro + "DownloadLink", DownloadLink(update)),
                    new XElement(TorroTro + "InfoLink", (string)update["infoLink"]),
                    new XElement(TorroTro + "FileHashCode", FileHash(update, SHA1.Create())),
                    new XElement(TorroTro + "NextVersion", (string)update["nextVersion"]),
                });
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                var fault = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
                Send(context.Response, 500, "text/xml", new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", fault))).ToString());
                return;
            }
            var answer = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body", new XElement(TorroTro + "CheckForUpdatesResponse", result)));
            Send(context.Response, 200, "text/xml", new XDocument(answer).ToString());
        }
    }
}
