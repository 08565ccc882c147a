/*
 * Describes one output destination for the UI, in one of three forms: the shared None placeholder,
 * a built-in output made from an id, a title and an icon handle, or a plugin output wrapping an
 * ObsaDexOutput. Each form fills in the title, ids, icon, options help text and the
 * DocumentShareType flags it supports. Built-in outputs also get an options view model chosen by
 * id, while plugin outputs take their capabilities from the plugin. The menu is fetched from the
 * wrapped plugin on every read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using ObsaDex.ExtensibilityFramework.Plugins.Output;
using SnagitCommonDotNet.Outputs.Options;
using WPFCommonViewModel.Command;
using WPFCommonViewModel.ViewModel;

namespace SnagitCommonDotNet.Outputs
{
    public class OutputViewModel : ViewModelBase
    {
        /// <summary>
        /// A shared placeholder with id "0". PluginIdToOutputTitleConverter maps a null selection
        /// back to its OutputId.
        /// </summary>
        public static readonly OutputViewModel None = new OutputViewModel();
        /// <summary>
        /// This stays null for None and for built-in outputs, so Menu returns an empty list for
        /// them.
        /// </summary>
        private readonly ObsaDexOutput _output;
        private bool _isEnabled;

        private OutputViewModel()
        {
            // CanBeDisabled and _isEnabled both stay false here, so None always reports IsEnabled
            // false.
            OutputId = PluginId = "0";
            Title = SnagitCommonDotNetRes.Resources.OutputNoneTitle;
            OptionsHelpTextLabel = string.Empty;
            ShareTypes = DocumentShareType.ImageAndVideo;
        }

        /// <summary>
        /// For built-in outputs the id serves as both OutputId and PluginId. CanBeDisabled stays
        /// false, so IsEnabled stays true, and HasOptions and HasMenu stay false.
        /// </summary>
        public OutputViewModel(string id, string title, string description, IntPtr iconHandle,
                               DocumentShareType shareTypes)
        {
            IsBuiltIn = true;
            OutputId = PluginId = id;
            Title = title;
            ShareTypes = shareTypes;
            // string.Format throws on a null format, so a missing resource falls back to an empty
            // string. The title is the single format argument.
            OptionsHelpTextLabel = string.Format(SnagitCommonDotNetRes.Resources.OutputOptions ?? string.Empty, Title);
            _isEnabled = true;
            // A zero handle leaves IconBitmap null.
            if (iconHandle != IntPtr.Zero)
            {
                IconBitmap = Imaging.CreateBitmapSourceFromHIcon(iconHandle, System.Windows.Int32Rect.Empty,
                                                                 BitmapSizeOptions.FromEmptyOptions());
            }

            // Three ids get their own options view model, and any other id gets the general
            // OutputOptionsViewModel, so Options is never null for a built-in output.
            switch (id)
            {
                case "25234":
                    Options = new ClipboardOptionsViewModel();
                    break;
                case "25231":
                    Options = new EmailOptionsViewModel();
                    break;
                case "25233":
                    Options = new ProgramOutputOptionsViewModel();
                    break;
                default:
                    Options = new OutputOptionsViewModel();
                    break;
            }
        }

        /// <summary>
        /// For plugin outputs, Options stays null, so OutputOptionsContextConverter falls back to
        /// this view model itself. IsBuiltIn stays false.
        /// </summary>
        public OutputViewModel(ObsaDexOutput output, bool isEnabled, Registry.BoolItem isEnabledRegKey, bool canBeDisabled)
        {
            _output = output;
            _isEnabled = isEnabled;
            IsEnabledRegKey = isEnabledRegKey;
            CanBeDisabled = canBeDisabled;

            if (output.PluginIcon != null)
            {
                IconBitmap = Imaging.CreateBitmapSourceFromHIcon(output.PluginIcon.Handle, System.Windows.Int32Rect.Empty,
                                                                 BitmapSizeOptions.FromEmptyOptions());
            }

            OutputId = output.Id;
            PluginId = output.PluginId;
            Title = output.Name;
            OptionsHelpTextLabel = string.Format(SnagitCommonDotNetRes.Resources.OutputOptions ?? string.Empty, Title);
            HasOptions = output.CanShowOptions;
            HasMenu = output.HasMenu;

            // ShareTypes starts at its default value and gains one flag per capability. For
            // example, a plugin supporting images and videos ends with Video | Image, and
            // MultiFile is added only when the plugin can output several files.
            if (output.SupportsVideos)
            {
                ShareTypes |= DocumentShareType.Video;
            }

            if (output.SupportsAnimatedGifs)
            {
                ShareTypes |= DocumentShareType.AnimatedImage;
            }

            if (output.SupportsImages)
            {
                ShareTypes |= DocumentShareType.Image;
            }

            if (output.CanOutputMultiple)
            {
                ShareTypes |= DocumentShareType.MultiFile;
            }
        }

        public bool MatchesId(string pluginId)
        {
            // The comparison is ordinal and ignores case, so "ABC" matches "abc". A null argument
            // returns false.
            return PluginId.Equals(pluginId, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsBuiltIn { get; }

        public BitmapSource IconBitmap { get; }

        public bool HasMenu { get; }

        public bool HasOptions { get; }

        public string Title { get; }

        public string OutputId { get; }

        public string PluginId { get; }

        public string OptionsHelpTextLabel { get; }

        public DocumentShareType ShareTypes { get; }

        public OutputOptionsViewModel Options { get; }

        public bool CanBeDisabled { get; }

        public Registry.BoolItem IsEnabledRegKey { get; }

        public ICommand ShowOptionsCommand { get; set; }

        public IEnumerable<IOutputMenuItem> Menu
        {
            get
            {
                // GetMenu is called on every read. An exception or a null result gives an empty
                // list, so bindings never receive null.
                try
                {
                    return _output?.GetMenu() ?? new List<IOutputMenuItem>();
                }
                catch
                {
                    // ignored
                }
                return new List<IOutputMenuItem>();
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // When CanBeDisabled is false, the new value is dropped and no change notification
                // is raised.
                if(CanBeDisabled)
                {
                    SetProperty(ref _isEnabled, value);
                }
            }
        }
    }
}
