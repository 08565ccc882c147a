using System;
using WPFCommonViewModel.ViewModel;

namespace SnagitCommonDotNet.Outputs
{
    /// <summary>What a document being shared is; ImageAndVideo is every kind.</summary>
    [Flags]
    public enum DocumentShareType
    {
        Image = 1,
        Video = 2,
        AnimatedImage = 4,
        MultiFile = 8,
        ImageAndVideo = Image | Video | AnimatedImage | MultiFile
    }

    public enum FinishShareType
    {
        Preset,
        CamtasiaLiveEdit
    }

    /// <summary>The state of the share in progress, as the output progress UI shows it.</summary>
    public interface ISharingStateInterop
    {
        DocumentShareType CurrentDocumentShareType { get; set; }
        bool OutputInProgress { get; set; }
        double OutputProgress { get; set; }
        bool OutputFinished { get; set; }
        bool OutputCanceled { get; set; }
        string ActiveOutputTitle { get; set; }
        void Reset();
    }

    /// <summary>The outputs the user can share to (the host supplies it).</summary>
    public interface IOutputManager
    {
        string GetOutputTitleById(string outputId);
        object ViewModel { get; }
    }

    /// <summary>The host's side of output installs (the host supplies it).</summary>
    public interface IOutputController
    {
        void TryToRestartSnagit();
        void NotifyOutputInstalled(string pluginId);
    }
}

namespace SnagitCommonDotNet.Outputs.Options
{
    /// <summary>An output's options pane; the base has none.</summary>
    public class OutputOptionsViewModel : ViewModelBase
    {
    }

    public class ClipboardOptionsViewModel : OutputOptionsViewModel
    {
    }

    public class EmailOptionsViewModel : OutputOptionsViewModel
    {
    }

    public class ProgramOutputOptionsViewModel : OutputOptionsViewModel
    {
    }
}

namespace SnagitCommonDotNet.Outputs.Dialogs
{
    /// <summary>The uninstall dialog's answer; closing the dialog leaves Cancel.</summary>
    public enum UninstallOutputDialogResult
    {
        Cancel = 0,
        Uninstall,
        UninstallAndRestart
    }
}
