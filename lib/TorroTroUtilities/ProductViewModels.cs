/*
 * Two views of one product entry in the updater's settings file, keyed by name and version: one
 * reads the installer-written settings with defaults, the other reads and writes the update state
 * carried between runs. Both load through SettingFileHelper.Read in their constructors, so each
 * instance holds a snapshot; ReadFromSettingsFile must be called again to see later changes. The
 * update view writes all its fields back at once in SaveToSettingsFile, and stored empty strings
 * read back as null or as defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TorroTroUtilities
{
    /// <summary>
    /// A configured product's settings, as the product's installer wrote them; loaded on construction.
    /// </summary>
    public class ProductSettingViewModel : IDisposable
    {
        private readonly KeyValuePair<string, string> _product;
        private Dictionary<string, string> _values;

        public ProductSettingViewModel(KeyValuePair<string, string> nameVersion)
        {
            _product = nameVersion;
            ReadFromSettingsFile();
        }

        public string ProductName => _product.Key;
        public string CurrentVersion => _product.Value;
        public string LanguageKey => Value(nameof(LanguageKey), "ENU");
        public string KeyType => Value(nameof(KeyType), string.Empty);
        public string ActivationKey => Value(nameof(ActivationKey), string.Empty);
        /// <summary>
        /// With no stored value the default follows the running OS: 64 on a 64-bit system, else 32.
        /// </summary>
        public string Bitness => Value(nameof(Bitness), Environment.Is64BitOperatingSystem ? "64" : "32");
        /// <summary>
        /// Parsed on every read with the invariant culture, so stored text that isn't a number
        /// throws FormatException here, not at load.
        /// </summary>
        public int KeyVersion => int.Parse(Value(nameof(KeyVersion), "0"), CultureInfo.InvariantCulture);
        /// <summary>
        /// bool.Parse accepts true or false in any letter case and throws on anything else, such as
        /// 1.
        /// </summary>
        public bool ManualModeOnly => bool.Parse(Value(nameof(ManualModeOnly), "false"));

        /// <summary>The program started after a successful install; empty for none.</summary>
        public string RestartProductAfterUpdate => Value(nameof(RestartProductAfterUpdate), string.Empty);

        /// <summary>The product's programs, separated by ';' in the settings.</summary>
        public IEnumerable<string> ProgramExePaths => Value(nameof(ProgramExePaths), string.Empty)
            .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// True when a process of any listed program's name runs; with no ProgramExePaths stored it
        /// is false.
        /// </summary>
        public bool IsProductRunning() => ProgramExePaths.Any(ProcessHelpers.IsRunning);

        public void ReadFromSettingsFile() => _values = SettingFileHelper.Read(_product);

        /// <summary>
        /// Empty strings count as missing, so a setting stored empty yields the default, e.g. no
        /// LanguageKey gives ENU.
        /// </summary>
        private string Value(string name, string defaultValue) =>
            _values.TryGetValue(name, out var value) && !string.IsNullOrEmpty(value) ? value : defaultValue;

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A product's update state, kept in the settings between runs; loaded on construction.
    /// </summary>
    public class ProductUpdateViewModel : IDisposable
    {
        private readonly KeyValuePair<string, string> _product;

        public ProductUpdateViewModel(KeyValuePair<string, string> nameVersion)
        {
            _product = nameVersion;
            ReadFromSettingsFile();
        }

        public StatusValue CurrentStatus { get; set; }
        public string Message { get; set; }
        public string NextVersion { get; set; }
        public string FileHashCode { get; set; }
        public string LocalFilePath { get; set; }
        public DateTime NextRun { get; set; }
        public Uri DownloadUrl { get; set; }
        public Uri InfoUrl { get; set; }
        public int RetryCount { get; set; }

        /// <summary>
        /// Looks across every entry of this product name, e.g. entries for 2.0 and 2.1 with
        /// NextVersion 2.1 give true.
        /// </summary>
        public bool NextVersionAlreadyInstalled() =>
            SettingFileHelper.GetAllCurrentVersionsInstalledOfProduct(_product.Key).Contains(NextVersion);

        public void ReadFromSettingsFile()
        {
            var values = SettingFileHelper.Read(_product);
            // Maps missing and empty values to null, so each field below picks its default with
            // one test; since Write stores nulls as empty strings, a save and reload keeps them
            // null.
            string Value(string name) => values.TryGetValue(name, out var value) && value.Length > 0 ? value : null;

            // Enum.Parse takes the stored name and throws on unknown text; nothing stored gives
            // Default, which is Check.
            CurrentStatus = Value(nameof(CurrentStatus)) is string status ? (StatusValue)Enum.Parse(typeof(StatusValue), status) : StatusValue.Default;
            Message = Value(nameof(Message)) ?? string.Empty;
            NextVersion = Value(nameof(NextVersion));
            FileHashCode = Value(nameof(FileHashCode));
            LocalFilePath = Value(nameof(LocalFilePath));
            // RoundtripKind matches the o format used when saving, so the stored Kind survives the
            // round trip; nothing stored gives DateTime.MinValue.
            NextRun = Value(nameof(NextRun)) is string nextRun ? DateTime.Parse(nextRun, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : DateTime.MinValue;
            DownloadUrl = Value(nameof(DownloadUrl)) is string downloadUrl ? new Uri(downloadUrl) : null;
            InfoUrl = Value(nameof(InfoUrl)) is string infoUrl ? new Uri(infoUrl) : null;
            // Nothing stored counts as no retries yet.
            RetryCount = int.Parse(Value(nameof(RetryCount)) ?? "0", CultureInfo.InvariantCulture);
        }

        public void SaveToSettingsFile()
        {
            // All nine fields are written together every time; null strings and URIs become empty
            // elements, which read back as null.
            SettingFileHelper.Write(_product, new Dictionary<string, string>
            {
                [nameof(CurrentStatus)] = CurrentStatus.ToString(),
                [nameof(Message)] = Message,
                [nameof(NextVersion)] = NextVersion,
                [nameof(FileHashCode)] = FileHashCode,
                [nameof(LocalFilePath)] = LocalFilePath,
                [nameof(NextRun)] = NextRun.ToString("o", CultureInfo.InvariantCulture),
                [nameof(DownloadUrl)] = DownloadUrl?.ToString(),
                [nameof(InfoUrl)] = InfoUrl?.ToString(),
                [nameof(RetryCount)] = RetryCount.ToString(CultureInfo.InvariantCulture),
            });
        }

        public void Dispose()
        {
        }
    }
}
