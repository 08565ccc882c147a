/*
 * Lists boolean settings stored as registry DWORD values, one enum member per setting. Each
 * member's ConfigItem attribute gives the value name, the value kind, a third argument of true,
 * false or 0, the root hive and a RegistryKeyPath. IRegistryConfig's GetValue(BoolItem) and
 * SetValue(BoolItem, bool) take these members, so the member alone selects where a setting is read
 * and written. Most members name their value with nameof, which ties the stored name to the
 * member's spelling, while some use string literals that differ from it. Every member passes
 * RegistryValueKind.DWord and false as the last argument, and all but one use
 * RegistryKeyPath.SnagitVersion.
 */
using System;
using Microsoft.Win32;

namespace SnagitCommonDotNet.Registry
{
    /// <summary>
    /// Enum for boolean values in the Registry.
    /// The [RegistryKeyPath] determines what key to use based off of the value.
    /// </summary>
    public enum BoolItem
    {
        /// <summary>
        /// The explicit 0 fixes only the first number. Every later member takes the next integer by
        /// position: AllowOutputManager is 1, AllowTUDI is 2, and so on. Inserting a member above
        /// another, or reordering members, therefore changes the numeric value of every member that
        /// follows. Adding new members at the end keeps the existing numbers.
        /// </summary>
        [ConfigItem(nameof(AllowSystemAudio), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        AllowSystemAudio = 0,

        /// <summary>
        /// nameof(AllowOutputManager) makes the registry value name the member's own spelling.
        /// Renaming this member also renames the value that is read and written, and a value
        /// already stored under the old name is not under the new one.
        /// </summary>
        [ConfigItem(nameof(AllowOutputManager), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        AllowOutputManager,

        [ConfigItem(nameof(AllowTUDI), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        AllowTUDI,

        [ConfigItem(nameof(MobileAppServerEnabled), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        MobileAppServerEnabled,

        [ConfigItem(nameof(AllowIdentity), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        AllowIdentity,

        [ConfigItem(nameof(AllowSurvey), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        AllowSurvey,

        [ConfigItem(nameof(AllowOnlineHelp), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        AllowOnlineHelp,

        [ConfigItem(nameof(AllowFTP), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        AllowFTP,

        /// <summary>
        /// The literal "DataStoreNoMove" keeps the HKLM suffix of the member name out of the stored
        /// name. This member shares that value name and the SnagitVersion path with
        /// DataStoreNoMoveHKCU and differs only in the root, so the pair addresses one name in the
        /// machine-wide hive and in the current user's hive.
        /// </summary>
        [ConfigItem("DataStoreNoMove", RegistryValueKind.DWord, false, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        DataStoreNoMoveHKLM,

        /// <summary>
        /// Same value name and path as DataStoreNoMoveHKLM, but rooted at HKCU. The two members
        /// address separate registry values, one per hive, and writing through one member does not
        /// write the other's value.
        /// </summary>
        [ConfigItem("DataStoreNoMove", RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        DataStoreNoMoveHKCU,

        [ConfigItem(nameof(NoAutoUpdateSupport), RegistryValueKind.DWord, false, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        NoAutoUpdateSupport,

        [ConfigItem(nameof(NoRegistrationDialogSupport), RegistryValueKind.DWord, false, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        NoRegistrationDialogSupport,

        [ConfigItem(nameof(OnboardingWelcomeDisabled), RegistryValueKind.DWord, false, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        OnboardingWelcomeDisabled,

        [ConfigItem(nameof(AssetStoreIntegrationEnabled), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        AssetStoreIntegrationEnabled,

        [ConfigItem(nameof(ExperimentsAvailable), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        ExperimentsAvailable,

        /// <summary>
        /// From here on, most members use RegistryKeyRoot.HKCU, which places the value under the
        /// current user's hive. The members above use HKLM, the machine-wide hive shared by all
        /// users, except DataStoreNoMoveHKCU. Writing under HKLM generally needs administrative
        /// rights, while HKCU is writable by the user.
        /// </summary>
        [ConfigItem(nameof(OnboardingInstallSnagit), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingInstallSnagit,

        [ConfigItem(nameof(OnboardingCapture), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingCapture,

        [ConfigItem(nameof(OnboardingMarkup), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingMarkup,

        [ConfigItem(nameof(OnboardingShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingShare,

        [ConfigItem(nameof(OnboardingRecord), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingRecord,

        [ConfigItem(nameof(OnboardingBuy), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingBuy,

        [ConfigItem(nameof(OnboardingMultiTrack), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingMultiTrack,

        [ConfigItem(nameof(OnboardingSendImagesToCamtasiaOnline), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingSendImagesToCamtasiaOnline,

        [ConfigItem(nameof(OnboardingEditImagesFromCamtasiaEditor), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingEditImagesFromCamtasiaEditor,

        [ConfigItem(nameof(OnboardingStepCapture), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingStepCapture,

        [ConfigItem(nameof(OnboardingSmartRedact), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingSmartRedact,

        [ConfigItem(nameof(OnboardingRemoveBackgroundNoise), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingRemoveBackgroundNoise,

        [ConfigItem(nameof(OnboardingCoachmarkWFActive), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingCoachmarkWFActive,

        [ConfigItem(nameof(OnboardingEnabled), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingEnabled,

        [ConfigItem(nameof(OnboardingCompletedGettingStarted), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingCompletedGettingStarted,

        [ConfigItem(nameof(OnboardingCompletedWhatsNew), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingCompletedWhatsNew,

        [ConfigItem(nameof(OnboardingVideoFromImagesStart), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingVideoFromImagesStart,

        [ConfigItem(nameof(DisplayToolBarLabels), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        DisplayToolBarLabels,

        [ConfigItem(nameof(EnableEnhancedTooltips), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableEnhancedTooltips,

        [ConfigItem(nameof(HideSaveToolThemeWarning), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        HideSaveToolThemeWarning,

        [ConfigItem(nameof(PanoramicOnboardingShown), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        PanoramicOnboardingShown,

        [ConfigItem(nameof(ShowTranslationReviewDiscardWarning), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ShowTranslationReviewDiscardWarning,

        [ConfigItem(nameof(DefaultOutputsInstalled), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        DefaultOutputsInstalled,

        /// <summary>
        /// The stored value name "EmbedImagesInEmail" differs from the member name. Searching the
        /// registry for the member name will not find it, and renaming this member leaves the
        /// stored name unchanged.
        /// </summary>
        [ConfigItem("EmbedImagesInEmail", RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EmailOutputOptionEmbedImages,

        [ConfigItem(nameof(ShowVideo1GbWarning), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ShowVideo1GbWarning,

        /// <summary>
        /// Stored as "UseHTMLClipboard", not under the member name. The literal keeps the registry
        /// name fixed whatever the member is called.
        /// </summary>
        [ConfigItem("UseHTMLClipboard", RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EmailOutputOptionsUseHtml,

        /// <summary>
        /// Stored as "PreventTransparentHTMLClipboard", which differs from the member name
        /// ClipboardOutputOptionPreventTransparency. Look it up in the registry by the literal.
        /// </summary>
        [ConfigItem("PreventTransparentHTMLClipboard", RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ClipboardOutputOptionPreventTransparency,

        /// <summary>
        /// Uses a literal equal to the member name instead of nameof. Unlike the nameof members,
        /// renaming this member keeps the stored name ForceSoftwareRendering. It is also one of the
        /// few HKLM members in the second half of the list.
        /// </summary>
        [ConfigItem("ForceSoftwareRendering", RegistryValueKind.DWord, false, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        ForceSoftwareRendering,

        [ConfigItem(nameof(HideSimplifyTurnOffWarning), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        HideSimplifyTurnOffWarning,

        [ConfigItem(nameof(HideSimplifyDetailChgWarning), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        HideSimplifyDetailChgWarning,

        /// <summary>
        /// Stored under the shorter literal "SentProductKey" rather than the member name. The
        /// literal keeps that registry name fixed if the member is renamed.
        /// </summary>
        [ConfigItem("SentProductKey", RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        SentProductKeyToRevulytics,

        [ConfigItem(nameof(TrackMultiInputTouchEnabledSent), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        TrackMultiInputTouchEnabledSent,

        [ConfigItem(nameof(ForceStopTUDI), RegistryValueKind.DWord, false, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        ForceStopTUDI,

        [ConfigItem(nameof(AllowDeviceAudio), RegistryValueKind.DWord, true, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        AllowDeviceAudio,

        [ConfigItem(nameof(StartAsFirstRunTrialUser), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        StartAsFirstRunTrialUser,

        [ConfigItem(nameof(SentDrawingFallbackWARP), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        SentDrawingFallbackWARP,

        [ConfigItem(nameof(OneClickEnabled), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OneClickEnabled,

        /// <summary>
        /// Passes the integer 0 as the third argument where most members pass the bool false, so
        /// the attribute receives an int here. ScreenDrawAnimationDisplayed, ScreenDrawActivated
        /// and ScreencastNotInstalledTracked do the same.
        /// </summary>
        [ConfigItem(nameof(DeployedLibraryFolderCreated), RegistryValueKind.DWord, 0, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        DeployedLibraryFolderCreated,

        [ConfigItem(nameof(ServerEnvironmentDebug), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ServerEnvironmentDebug,

        [ConfigItem(nameof(DisableWebcamOnByDefault), RegistryValueKind.DWord, false, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        DisableWebcamOnByDefault,

        /// <summary>
        /// The stored name "DisableWebcamDefaultRecorded" omits "State" from the member name. This
        /// value sits in HKCU, while DisableWebcamOnByDefault just above sits in HKLM, so the two
        /// are separate values in different hives.
        /// </summary>
        [ConfigItem("DisableWebcamDefaultRecorded", RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        DisableWebcamDefaultStateRecorded,

        [ConfigItem(nameof(ScreenDrawAnimationDisplayed), RegistryValueKind.DWord, 0, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ScreenDrawAnimationDisplayed,

        [ConfigItem(nameof(ScreenDrawActivated), RegistryValueKind.DWord, 0, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ScreenDrawActivated,

        [ConfigItem(nameof(ScreencastNotInstalledTracked), RegistryValueKind.DWord, 0, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ScreencastNotInstalledTracked,

        [ConfigItem(nameof(LibraryStatusMessageExpandedState), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        LibraryStatusMessageExpandedState,

        [ConfigItem(nameof(ScreencastTermsOfServiceShown), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ScreencastTermsOfServiceShown,

        [ConfigItem(nameof(HideRegistrationKey), RegistryValueKind.DWord, false, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        HideRegistrationKey,

        [ConfigItem(nameof(ShowPostPanoramicCaptureMessage), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ShowPostPanoramicCaptureMessage,

        [ConfigItem(nameof(ShowCloseAllPinnedItemsMessage), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ShowCloseAllPinnedItemsMessage,

        [ConfigItem(nameof(CloseAllPinnedItems), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        CloseAllPinnedItems,

        [ConfigItem(nameof(ShowScrollingCaptureWarning), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ShowScrollingCaptureWarning,

        /// <summary>
        /// The only member here keyed to RegistryKeyPath.SnagitUpdater instead of SnagitVersion, so
        /// its value lives under a different key from every other member. The IRegistryConfig
        /// utilities that take a RegistryKeyPath (KeyExists, Export, Delete, GetRegistryPath) need
        /// SnagitUpdater, not SnagitVersion, to reach it.
        /// </summary>
        [ConfigItem(nameof(AllowDateBasedCheck), RegistryValueKind.DWord, true, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitUpdater, false)]
        AllowDateBasedCheck,

        [ConfigItem(nameof(LearningCenterOpened), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        LearningCenterOpened,

        [ConfigItem(nameof(OnboardingWelcomeShown), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OnboardingWelcomeShown,

        [ConfigItem(nameof(HasEditorEverShown), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        HasEditorEverShown,

        [ConfigItem(nameof(DiscoverMoreCoachmarkNeeded), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        DiscoverMoreCoachmarkNeeded,

        [ConfigItem(nameof(TrackOnboardingWelcomeDisabledSent), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        TrackOnboardingWelcomeDisabledSent,
       
        [ConfigItem(nameof(ImageCaptureDisabledTracked), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ImageCaptureDisabledTracked,

        [ConfigItem(nameof(VideoCaptureDisabledTracked), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        VideoCaptureDisabledTracked,

        [ConfigItem(nameof(ConversionInProgress), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ConversionInProgress,

        [ConfigItem(nameof(CustomizedShareLinkTracked), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        CustomizedShareLinkTracked,

        [ConfigItem(nameof(CustomizedShareLinkDialogShown), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        CustomizedShareLinkDialogShown,

        [ConfigItem(nameof(DisableNowStepCapturingMessage), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        DisableNowStepCapturingMessage,

        [ConfigItem(nameof(TrackingDisclosureShown), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        TrackingDisclosureShown,

        [ConfigItem(nameof(BackgroundNoiseRemovalAcknowledged), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        BackgroundNoiseRemovalAcknowledged,

        [ConfigItem(nameof(RemoteMaskingWarningDisplayed), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        RemoteMaskingWarningDisplayed,

        /// <summary>
        /// A per-user HKCU value with false as the third argument. It is separate from the HKLM
        /// ExperimentsAvailable value near the top of the list, which passes true.
        /// </summary>
        [ConfigItem(nameof(ExperimentsEnabled), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        ExperimentsEnabled,

        [ConfigItem(nameof(OcrPlainTextToggleState), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        OcrPlainTextToggleState,

        [ConfigItem(nameof(CaptureCrashOccurred), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        CaptureCrashOccurred,

        [ConfigItem(nameof(EditorCrashOccurred), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EditorCrashOccurred,

        // Share output visibility
        [ConfigItem(nameof(EnableWordShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableWordShare,

        /// <summary>
        /// Like EnableWordShare, each Enable...Share member through EnableMicrosoftTeamsShare is a
        /// per-user HKCU DWORD with false as the third argument. A member inserted inside this
        /// block shifts the numbers of every member after it, including the two
        /// DisableLibraryLocationPrompt members at the end.
        /// </summary>
        [ConfigItem(nameof(EnableExcelShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableExcelShare,

        [ConfigItem(nameof(EnablePowerpointShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnablePowerpointShare,

        [ConfigItem(nameof(EnableCamtasiaShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableCamtasiaShare,

        [ConfigItem(nameof(EnableCamtasiaOnlineShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableCamtasiaOnlineShare,

        [ConfigItem(nameof(EnableScreencastShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableScreencastShare,

        [ConfigItem(nameof(EnableYoutubeShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableYoutubeShare,

        [ConfigItem(nameof(EnableGoogleDriveShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableGoogleDriveShare,

        [ConfigItem(nameof(EnableDropboxShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableDropboxShare,

        [ConfigItem(nameof(EnableSlackShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableSlackShare,

        [ConfigItem(nameof(EnableBoxShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableBoxShare,

        [ConfigItem(nameof(EnableOneDriveShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableOneDriveShare,

        [ConfigItem(nameof(EnableOneNoteShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableOneNoteShare,

        [ConfigItem(nameof(EnableEvernoteShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableEvernoteShare,

        [ConfigItem(nameof(EnableTwitterShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableTwitterShare,

        [ConfigItem(nameof(EnableSharePointShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableSharePointShare,

        /// <summary>
        /// Last of the share members. After it, the same pattern as the DataStoreNoMove pair
        /// repeats: two members reuse one literal value name and differ only in root, HKLM then
        /// HKCU.
        /// </summary>
        [ConfigItem(nameof(EnableMicrosoftTeamsShare), RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        EnableMicrosoftTeamsShare,

        /// <summary>
        /// Skips the library location prompt (a policy set by an administrator, HKLM).
        /// </summary>
        [ConfigItem("DisableLibraryLocationPrompt", RegistryValueKind.DWord, false, RegistryKeyRoot.HKLM, RegistryKeyPath.SnagitVersion, false)]
        DisableLibraryLocationPromptForCustomerCapture,

        /// <summary>
        /// The same "DisableLibraryLocationPrompt" value name as the member above, read from the
        /// current user's key.
        /// </summary>
        [ConfigItem("DisableLibraryLocationPrompt", RegistryValueKind.DWord, false, RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        DisableLibraryLocationPromptForCustomerLocate,
    }
}
