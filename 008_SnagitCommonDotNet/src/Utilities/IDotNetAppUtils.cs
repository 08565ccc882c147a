using System.Windows;
using Microsoft.Win32;

using ColorPicker.Controls;

using SnagitCommonDotNet.Controls;
using SnagitCommonDotNet.Updater;

namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// An interface for methods that affect an entire .Net application
    /// </summary>
    public interface IDotNetAppUtils
    {
        /// <summary>
        /// Gets the application type.
        /// </summary>
        /// <returns>the application type</returns>
        ApplicationType ApplicationType();

        /// <summary>
        /// Ensures the application is this application.
        /// </summary>
        void EnsureApplication();

        /// <summary>
        /// Sets the UI culture to the language code.
        /// </summary>
        /// <param name="languageCode">eg fr-FR</param>
        void SetUICulture(string languageCode);

        /// <summary>
        /// Loads the resource dictionaries.
        /// </summary>
        /// <param name="themeNum">the theme to use</param>
        void LoadThemes(int themeNum);

        /// <summary>
        /// Initializes the color picker with the specified default mode.
        /// </summary>
        /// <param name="defaultMode">the default mode</param>
        void InitializeColorPicker(ColorPickerMode defaultMode);

        /// <summary>
        /// Reloads the color picker's my colors.
        /// </summary>
        void ReloadColorPickerMyColors();

        /// <summary>
        /// Use to determine if the WebView2Runtime is installed on the machine for older machines (Win7, Win8.1...)
        /// </summary>
        /// <returns> Returns true if the WebView2Runtime is installed and false if it is not.</returns>
        bool IsWebView2RuntimeInstalled();
    }
}
