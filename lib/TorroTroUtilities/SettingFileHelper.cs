/*
 * Keeps every product's settings in one XML file, with one Product element per name and version
 * pair and one child element per setting. Each call loads the file afresh, and a missing file acts
 * as an empty UpdaterSettings root, so reads never need the file to exist. Changes go through
 * Change or RemoveSettingsForProduct, each a load, edit and save under one lock, so writers on
 * different threads of this process don't overwrite each other's edits; reads don't take the lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace TorroTroUtilities
{
    /// <summary>
    /// The updater's settings: one file, UpdaterSettings.xml under
    /// &lt;LocalApplicationData&gt;\ObsaDex\Updater, with an element per configured product and
    /// version holding its settings and its update state.
    /// </summary>
    public static class SettingFileHelper
    {
        private const string UpdaterName = "ObsaDex Updater";
        private static readonly object Lock = new object();

        /// <summary>Joined as the updater's states join it, so the Installers folder sits beside the file.</summary>
        internal static string UpdaterFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ObsaDex\Updater";

        internal static string InstallersFolder => UpdaterFolder + @"\Installers";

        private static string SettingsFile => Path.Combine(UpdaterFolder, "UpdaterSettings.xml");

        public static int NumberOfConfiguredProducts => Load().Root.Elements("Product").Count();

        public static bool IsProductConfigured(KeyValuePair<string, string> product) => Find(Load(), product) != null;

        public static void CreateDefaultSettingsForProduct(KeyValuePair<string, string> product)
        {
            // An empty change still runs Change's create-and-save path, so this adds the product's
            // element with no settings, and only rewrites the file when the product is already
            // there.
            Change(product, element => { });
        }

        public static void CreateInitialSettingsForUpdater()
        {
            Directory.CreateDirectory(InstallersFolder);
            var version = Assembly.GetEntryAssembly()?.GetName().Version.ToString() ?? "1.0.0.0";
            CreateDefaultSettingsForProduct(new KeyValuePair<string, string>(UpdaterName, version));
        }

        public static void RemoveSettingsForProduct(KeyValuePair<string, string> product)
        {
            lock (Lock)
            {
                var document = Load();
                Find(document, product)?.Remove();
                document.Save(SettingsFile);
            }
        }

        public static IEnumerable<string> GetAllCurrentVersionsInstalledOfProduct(string productName)
        {
            // Several versions of one product can be configured side by side; ToList takes them as
            // they are at call time.
            return Load().Root.Elements("Product")
                .Where(p => (string)p.Attribute("Name") == productName)
                .Select(p => (string)p.Attribute("Version"))
                .ToList();
        }

        /// <summary>Every configured product as a DictionaryEntry of name and version.</summary>
        public static IEnumerable GetListOfProductsToCheck()
        {
            return Load().Root.Elements("Product")
                .Select(p => new DictionaryEntry((string)p.Attribute("Name"), (string)p.Attribute("Version")))
                .ToList();
        }

        /// <summary>The product's stored values, empty when it is not configured.</summary>
        internal static Dictionary<string, string> Read(KeyValuePair<string, string> product)
        {
            // Keys are child element names, so two children of one name would make ToDictionary
            // throw; Write's SetElementValue keeps names unique.
            return Find(Load(), product)?.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value)
                   ?? new Dictionary<string, string>();
        }

        /// <summary>Stores the values under the product, creating its element when missing.</summary>
        internal static void Write(KeyValuePair<string, string> product, IDictionary<string, string> values)
        {
            Change(product, element =>
            {
                foreach (var pair in values)
                {
                    // SetElementValue replaces the first child of that name or adds one, and a
                    // null value would remove it, so nulls are stored as empty strings instead.
                    element.SetElementValue(pair.Key, pair.Value ?? string.Empty);
                }
            });
        }

        private static void Change(KeyValuePair<string, string> product, Action<XElement> change)
        {
            lock (Lock)
            {
                var document = Load();
                var element = Find(document, product);
                // A first write for an unknown name and version creates its element, so any Write
                // also registers the product.
                if (element == null)
                {
                    element = new XElement("Product", new XAttribute("Name", product.Key), new XAttribute("Version", product.Value));
                    document.Root.Add(element);
                }
                change(element);
                // On a first save the folder may not exist yet, and XDocument.Save does not create
                // it.
                Directory.CreateDirectory(UpdaterFolder);
                document.Save(SettingsFile);
            }
        }

        private static XElement Find(XDocument document, KeyValuePair<string, string> product)
        {
            // Name and version must both match exactly, case included; with duplicates the first
            // element wins.
            return document.Root.Elements("Product").FirstOrDefault(p =>
                (string)p.Attribute("Name") == product.Key && (string)p.Attribute("Version") == product.Value);
        }

        private static XDocument Load()
        {
            return File.Exists(SettingsFile) ? XDocument.Load(SettingsFile) : new XDocument(new XElement("UpdaterSettings"));
        }
    }
}
