/*
 * Holds the observable state of an output or share: document type, video name, progress, cancel
 * and finish flags, and the texts for the finish and sharing controls. Views such as the progress
 * dialog bind to it. Setters go through SetProperty. CurrentDocumentShareType also asks WPF to
 * requery command CanExecute, and FinishShareType also refreshes two computed text properties.
 * Reset puts the completion, cancel and in-progress flags back to their starting values.
 */
using System.Windows;
using System.Windows.Input;
using WPFCommonViewModel.ViewModel;

namespace SnagitCommonDotNet.Outputs
{
    public class SharingStateViewModel : ViewModelBase, ISharingStateInterop
    {
        /// <summary>
        /// This starts true and Reset sets it true again, so finish-share progress stays on unless
        /// a caller turns it off through UseFinishShareProgress.
        /// </summary>
        private bool _finishShareProgress = true;
        #region Member variables

        private DocumentShareType _currentDocumentShareType;
        private string _videoDocumentBeingOutput;
        private bool _finishShareVisible;
        private FinishShareType _finishShareType;
        private string _activeOutputTitle;
        private bool _progressIsIndeterminate;
        private bool _outputInProgress;
        private double _outputProgress;
        private bool _shareLinkInProgress;
        private bool _canCancelOutput;
        private bool _outputFinished;
        private bool _outputCanceled;
        private string _outputFinishedText;
        private string _sharingButtonText;
        #endregion

        #region Methods

        /// <summary>
        /// Reset writes the fields directly, without per-property notifications, then raises a
        /// single notification with an empty name so WPF rereads every property. Fields not listed
        /// here keep their values across a reset: share type, video, progress value, titles, button
        /// text, CanCancelOutput, FinishShareVisible and FinishShareType.
        /// </summary>
        public void Reset()
        {
            _outputFinished = false;
            _outputFinishedText = string.Empty;
            _outputCanceled = false;
            _shareLinkInProgress = false;
            _outputInProgress = false;
            _finishShareProgress = true;
            OnPropertyChanged(string.Empty);
            // Commands re-evaluate CanExecute here, since their conditions may depend on the flags
            // just cleared.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        #region Properties

        public DocumentShareType CurrentDocumentShareType
        {
            get { return _currentDocumentShareType; }
            set
            {
                // The requery runs only when SetProperty reports a change, so setting the same
                // type again does nothing more.
                if (SetProperty(ref _currentDocumentShareType, value))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public string VideoDocumentBeingOutput
        {
            get { return _videoDocumentBeingOutput; }
            set
            {
                SetProperty(ref _videoDocumentBeingOutput, value);
            }
        }

        public bool FinishShareVisible
        {
            get { return _finishShareVisible; }
            set
            {
                SetProperty(ref _finishShareVisible, value);
            }
        }

        public bool UseFinishShareProgress
        {
            get { return _finishShareProgress;  }
            set
            {
                SetProperty(ref _finishShareProgress, value);
            }
        }

        public FinishShareType FinishShareType
        {
            get { return _finishShareType; }
            set
            {
                // FinishShareHeaderText and FinishShareButtonText have no backing field and are
                // computed from FinishShareType, so their change notices must be raised here by
                // hand.
                if (SetProperty(ref _finishShareType, value))
                {
                    OnPropertyChanged(nameof(FinishShareHeaderText));
                    OnPropertyChanged(nameof(FinishShareButtonText));
                }
            }
        }

        public string FinishShareHeaderText
        {
            get
            {
                // Every FinishShareType except the one checked here uses the preset header text.
                if (FinishShareType != FinishShareType.CamtasiaLiveEdit)
                {
                    return SnagitCommonDotNetRes.Resources.FinishPresetHeaderText;
                }

                return SnagitCommonDotNetRes.Resources.FinishCamtasiaLiveEditHeaderText;
            }
        }

        public string FinishShareButtonText
        {
            get
            {
                // This follows the same split as the header text, so the header and button always
                // change together.
                if (FinishShareType != FinishShareType.CamtasiaLiveEdit)
                {
                    return SnagitCommonDotNetRes.Resources.FinishPresetButtonText;
                }

                return SnagitCommonDotNetRes.Resources.FinishCamtasiaLiveEditButtonText;
            }
        }

        public string ActiveOutputTitle
        {
            get { return _activeOutputTitle; }
            set
            {
                SetProperty(ref _activeOutputTitle, value);
            }
        }

        public bool ProgressIsIndeterminate
        {
            get { return _progressIsIndeterminate; }
            set
            {
                SetProperty(ref _progressIsIndeterminate, value);
            }
        }

        public bool OutputInProgress
        {
            get { return _outputInProgress; }
            set
            {
                SetProperty(ref _outputInProgress, value);
            }
        }

        public double OutputProgress
        {
            get { return _outputProgress; }
            set
            {
                // No range is enforced here; the value is stored as given.
                SetProperty(ref _outputProgress, value);
            }
        }

        public bool ShareLinkInProgress
        {
            get { return _shareLinkInProgress; }
            set
            {
                SetProperty(ref _shareLinkInProgress, value);
            }
        }

        public bool CanCancelOutput
        {
            get { return _canCancelOutput; }
            set
            {
                SetProperty(ref _canCancelOutput, value);
            }
        }

        public bool OutputFinished
        {
            get { return _outputFinished; }
            set
            {
                SetProperty(ref _outputFinished, value);
            }
        }

        public bool OutputCanceled
        {
            get { return _outputCanceled; }
            set
            {
                SetProperty(ref _outputCanceled, value);
            }
        }

        public string OutputFinishedText
        {
            get { return _outputFinishedText; }
            set
            {
                SetProperty(ref _outputFinishedText, value);
            }
        }

        public string SharingButtonText
        {
            get { return _sharingButtonText; }
            set
            {
                SetProperty(ref _sharingButtonText, value);
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification, so bindings do not see later updates
        /// to it.
        /// </summary>
        public int FilesBeingUploaded { get; set; }

        #endregion
    }
}
