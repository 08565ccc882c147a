/*
 * Holds the string keys and values shared across the installer code, many of them equal to their
 * own constant names, plus the product codes of the current and earlier releases. Every member is
 * a compile-time const except one static readonly array. Main compares ExtraStepsState and
 * ExtraStepsInstallState against its parsed arguments to decide whether to remove earlier
 * releases. DetectAndUninstallPreviousVersions passes the older product codes to msiexec and tags
 * each removal with ProductCode.
 */
namespace SnagitBA
{
    public static class Constants
    {
        /// <summary>
        /// This is a relative path with no drive or root, so it has to be joined to a base folder
        /// before use.
        /// </summary>
        public const string DEFAULT_INSTALL_DIRECTORY = @"ObsaDex\Snagit 2023";

        /// <summary>
        /// As const strings these values are copied into each referencing assembly at compile time,
        /// so a changed value takes effect only after those assemblies are rebuilt.
        /// </summary>
        public const string MainPage_InstallVisible = "MainPage_InstallVisible";
        public const string MainPage_ModifyRepairUninstallVisible = "MainPage_ModifyRepairUninstallVisible";
        public const string MainPage_ProgressVisible = "MainPage_ProgressVisible";
        public const string MainPage_SnagitIsRunningVisible = "MainPage_SnagitIsRunningVisible";
        public const string MainPage_ErrorVisible = "MainPage_ErrorVisible";
        public const string MainPage_FinishedVisible = "MainPage_FinishedVisible";

        public const string Install_InstallPanelVisible = "Install_InstallPanelVisible";
        public const string Install_OptionsPanelVisible = "Install_OptionsPanelVisible";

        public const string ModifyRepairUninstall_MainPageVisible = "ModifyRepairUninstall_MainPageVisible";
        public const string ModifyRepairUninstall_RemovePageVisible = "ModifyRepairUninstall_RemovePageVisible";
        public const string ModifyRepairUninstall_ModifyPageVisible = "ModifyRepairUninstall_ModifyPageVisible";

        public const string INSTALLDIR = "INSTALLDIR";

        public const string SOLVOFEN_START_NOW = "SOLVOFEN_START_NOW";
        public const string SOLVOFEN_DESKTOP_LINK = "SOLVOFEN_DESKTOP_LINK";
        public const string SOLVOFEN_START_AUTO = "SOLVOFEN_START_AUTO";
        public const string SOLVOFEN_DATA_STORE = "SOLVOFEN_DATA_STORE";
        public const string SOLVOFEN_TUDI_OPTIN = "SOLVOFEN_TUDI_OPTIN";
        public const string SOLVOFEN_ALLOW_FTP = "SOLVOFEN_ALLOW_FTP";

        public const string SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE = "SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE";
        /// <summary>
        /// These values differ from their constant names, so any comparison must use the value, and
        /// comparisons with == are case-sensitive.
        /// </summary>
        public const string InternalState_Install = "Install";
        public const string InternalState_Uninstall = "Uninstall";
        public const string InternalState_Modify = "Modify";
        public const string InternalState_Repair = "Repair";
        public const string InternalState_Cancel = "Cancel";

        public const string SOLVOFEN_FEATURE_PRINTER = "SOLVOFEN_FEATURE_PRINTER";
        public const string SOLVOFEN_FEATURE_EXPLORERMENU = "SOLVOFEN_FEATURE_EXPLORERMENU";
        public const string SOLVOFEN_FEATURE_WORDACCESSORY = "SOLVOFEN_FEATURE_WORDACCESSORY";
        public const string SOLVOFEN_FEATURE_EXCELACCESSORY = "SOLVOFEN_FEATURE_EXCELACCESSORY";
        public const string SOLVOFEN_FEATURE_POWERPOINTACCESSORY = "SOLVOFEN_FEATURE_POWERPOINTACCESSORY";
        public const string SOLVOFEN_FEATURE_SCREENCASTACCESSORY = "SOLVOFEN_FEATURE_SCREENCASTACCESSORY";
        public const string SOLVOFEN_FEATURE_CAMTASIASTUDIOACCESSORY = "SOLVOFEN_FEATURE_CAMTASIASTUDIOACCESSORY";

        // Custom Cloud Services
        public const string SOLVOFEN_FEATURE_YOUTUBEACCESSORY = "SOLVOFEN_FEATURE_YOUTUBEACCESSORY";
        public const string SOLVOFEN_FEATURE_GOOGLEDRIVEACCESSORY = "SOLVOFEN_FEATURE_GOOGLEDRIVEACCESSORY";
        public const string SOLVOFEN_FEATURE_DROPBOXACCESSORY = "SOLVOFEN_FEATURE_DROPBOXACCESSORY";
        public const string SOLVOFEN_FEATURE_ONEDRIVEACCESSORY = "SOLVOFEN_FEATURE_ONEDRIVEACCESSORY";
        public const string SOLVOFEN_FEATURE_ONENOTEACCESSORY = "SOLVOFEN_FEATURE_ONENOTEACCESSORY";
        public const string SOLVOFEN_FEATURE_KNOWMIAACCESSORY = "SOLVOFEN_FEATURE_KNOWMIAACCESSORY";
        public const string SOLVOFEN_FEATURE_SLACKACCESSORY = "SOLVOFEN_FEATURE_SLACKACCESSORY";
        public const string SOLVOFEN_FEATURE_BOXACCESSORY = "SOLVOFEN_FEATURE_BOXACCESSORY";
        public const string SOLVOFEN_FEATURE_EVERNOTEACCESSORY = "SOLVOFEN_FEATURE_EVERNOTEACCESSORY";
        public const string SOLVOFEN_FEATURE_TWITTERACCESSORY = "SOLVOFEN_FEATURE_TWITTERACCESSORY";
        public const string SOLVOFEN_FEATURE_SHAREPOINTACCESSORY = "SOLVOFEN_FEATURE_SHAREPOINTACCESSORY";
        public const string SOLVOFEN_FEATURE_PANOPTOACCESSORY = "SOLVOFEN_FEATURE_PANOPTOACCESSORY";

        public const string Images = "Images";
        public const string SnagIt_Printer_Files = "SnagIt_Printer_Files";
        public const string SnagIt_Printer = "SnagIt_Printer";
        public const string Explorer_Menu_Extension = "Explorer_Menu_Extension";
        public const string Accessory_Word = "Accessory_Word";
        public const string Accessory_Excel = "Accessory_Excel";
        public const string Accessory_PowerPoint = "Accessory_PowerPoint";
        public const string Accessory_Screencast = "Accessory_Screeencast";
        /// <summary>
        /// The value is shorter than the constant's name, so anything matched against it must go by
        /// the value.
        /// </summary>
        public const string Accessory_CamtasiaStudio = "Accessory_CS";

        // Custom Cloud Services
        public const string Accessory_YouTube = "Accessory_Youtube";
        public const string Accessory_GoogleDrive = "Accessory_GoogleDrive";
        public const string Accessory_Dropbox = "Accessory_Dropbox";
        public const string Accessory_OneDrive = "Accessory_OneDrive";
        public const string Accessory_OneNote = "Accessory_OneNote";
        public const string Accessory_Knowmia = "Accessory_Knowmia";
        public const string Accessory_Slack = "Accessory_Slack";
        public const string Accessory_Box = "Accessory_Box";
        public const string Accessory_Evernote = "Accessory_Evernote";
        public const string Accessory_Twitter = "Accessory_Twitter";
        public const string Accessory_SharePoint = "Accessory_SharePoint";
        public const string Accessory_Panopto = "Accessory_Panopto";

        public const string Accessory_FTP = "Accessory_FTP";

        /// <summary>
        /// RunMsiExecUninstall spells this property name out literally in its msiexec arguments, so
        /// changing this value does not change that command line.
        /// </summary>
        public const string UPGRADINGPRODUCTCODE = "UPGRADINGPRODUCTCODE";
        public const string UPGRADE_1 = "UPGRADE_1";

        /// <summary>
        /// Main splits each argument at '=' and keeps only two-part pairs, so this must arrive as
        /// ExtraStepsState=install. An argument with a second '=' is dropped, and a repeated key
        /// makes Dictionary.Add throw.
        /// </summary>
        public const string ExtraStepsState = "ExtraStepsState";
        /// <summary>
        /// Only this exact value triggers removal of earlier releases: Main compares with ==, so
        /// Install or INSTALL would not match. Any other value, including the two below, skips that
        /// step.
        /// </summary>
        public const string ExtraStepsInstallState = "install";
        public const string ExtraStepsUninstallState = "uninstall";
        public const string ExtraStepsRepairState = "repair";

        public const string DotNetPackageId = "NetFx472Redist";
        public const string WebView2PackageId = "WebView2Setup";
        public const string UninstallerToolPackageId = "UninstallerTool";

        public const string SOLVOFEN_UNINSTALL_PREVIOUS_MAJORS = "SOLVOFEN_UNINSTALL_PREVIOUS_MAJORS";
        public const string FORCE_DOTNET_ALREADY_INSTALLED = "FORCE_DOTNET_ALREADY_INSTALLED";

        public const string SOLVOFEN_NEWER_MAJORS_TO_KEEP = "SOLVOFEN_NEWER_MAJORS_TO_KEEP";

        public const string SOLVOFEN_INSTALLED_BY_UPDATER = "SOLVOFEN_INSTALLED_BY_UPDATER";

        public const string ProgramFiles6432Folder = "ProgramFiles6432Folder";

        /// <summary>
        /// Arrays cannot be const, so this is static readonly, which fixes only the field's
        /// reference.
        /// </summary>
        public static readonly string[] SnagitInstallerPackageId = { "SnagitInstallerX86", "SnagitInstallerX64" };

        // New versions of this product add at the TOP.

        public const string ProductCode =
            "{E662247C-B76C-4FD6-A1AE-6772C8D4D0D5}";
        /// <summary>
        /// ProductCode above identifies the current release and is sent as UPGRADINGPRODUCTCODE.
        /// Each code from here down names a subkey under the Uninstall registry key and is the
        /// target of msiexec /X, but only once it is listed in the detection array.
        /// </summary>
        public const string ProductCode23_2_0 = "{367EF3F7-DA3F-441F-9DD8-263E3CC5E2DA}";
        public const string ProductCode23_1_2 = "{411D28B3-4B51-41A6-A174-49F97C421F1A}";
        public const string ProductCode23_1_1 = "{16034018-1710-4DBD-9B56-10AFC03ACEE5}";
        public const string ProductCode23_1_0 = "{426D9849-EACF-471B-B1F5-BDB93F68F8A5}";
        public const string ProductCode23_0_4 = "{0C499728-1226-4909-9C3E-78C73AE05C2A}";
        public const string ProductCode23_0_3 = "{A4896E39-497E-4D3A-942D-28E2F320BBB6}";
        public const string ProductCode23_0_2 = "{8AC76153-0A4F-491F-9934-A89EC99FCFFD}";
        public const string ProductCode23_0_1 = "{F6947C67-F86D-4464-856D-54C82D40EB1F}";
        /// <summary>
        /// This is the last entry in the detection array, so it is checked and removed last.
        /// </summary>
        public const string ProductCode23_0_0 = "{4B236807-DE08-4EED-A525-B2337E604905}";
    }
}
