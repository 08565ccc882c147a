using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using Newtonsoft.Json;

namespace SnagitCommonDotNet.Utilities
{
    /// <summary>The product's processes; CaptureProcess names the same process as Capture.</summary>
    public enum SnagitProcess
    {
        Editor,
        Capture,
        CaptureProcess = Capture
    }

    public class SendIPCNotifyParameters
    {
        public bool StartProcessIfNotRunning { get; set; }
    }

    /// <summary>The user's custom colors.</summary>
    public class MyColors
    {
    }

    /// <summary>Marks windows that are never used as a parent for the product's dialogs.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IgnoreWindowForParentingAttribute : Attribute
    {
    }

    /// <summary>The product's folders.</summary>
    public interface ISnagitPaths
    {
        string UserSettingsDirectory { get; }
        string OutputInstallRootDirectory { get; }
        string OutputInstallDirectory { get; }
        string DefaultOutputsDirectory { get; }
    }

    /// <summary>
    /// The user's settings under LocalApplicationData\ObsaDex\Snagit; outputs are installed
    /// below it in Outputs\&lt;architecture version&gt;; the default outputs ship beside the program.
    /// </summary>
    public class SnagitPaths : ISnagitPaths
    {
        public virtual string UserSettingsDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ObsaDex", "Snagit");
        public string OutputInstallRootDirectory => Path.Combine(UserSettingsDirectory, "Outputs");
        public string OutputInstallDirectory => Path.Combine(OutputInstallRootDirectory, ObsaDex.ExtensibilityFramework.Plugins.CurrentVersion.ArchitectureVersion);
        public string DefaultOutputsDirectory => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultOutputs");
    }

    /// <summary>The host's main window (the host supplies it).</summary>
    public interface IParentWindowWrapper
    {
        IntPtr Handle { get; }
        bool IsVisible { get; }
        bool IsApplicationActive();
        event EventHandler WindowActivated;
        event EventHandler WindowPositionChanged;
    }

    /// <summary>Converts between a window's pixels and WPF's device-independent units.</summary>
    public class DPI
    {
        public DPI(IntPtr hwnd)
        {
            var source = HwndSource.FromHwnd(hwnd);
            if (source?.CompositionTarget != null)
            {
                ScaleX = source.CompositionTarget.TransformToDevice.M11;
                ScaleY = source.CompositionTarget.TransformToDevice.M22;
            }
        }

        public double ScaleX { get; } = 1;
        public double ScaleY { get; } = 1;

        public Rect FromPixels(Rect pixels) => new Rect(pixels.X / ScaleX, pixels.Y / ScaleY, pixels.Width / ScaleX, pixels.Height / ScaleY);
    }

    public static class WindowExtensions
    {
        /// <summary>Shows the window owned by a native window.</summary>
        public static void Show(this Window window, IntPtr owner)
        {
            new WindowInteropHelper(window) { Owner = owner };
            window.Show();
        }

        /// <summary>A rectangle with a real position and size.</summary>
        public static bool IsWellFormed(this Rect rect) =>
            !rect.IsEmpty && !double.IsNaN(rect.X) && !double.IsNaN(rect.Y) && rect.Width > 0 && rect.Height > 0
            && !double.IsInfinity(rect.Width) && !double.IsInfinity(rect.Height);
    }

    public static class UtilityMethods
    {
        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static void CallOnUIThread(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }
    }

    public static class PreventXXEUtils
    {
        /// <summary>Stops the document from resolving external entities.</summary>
        public static void PreventXXE(XmlDocument document) => document.XmlResolver = null;
    }

    /// <summary>
    /// Makes a hidden file writable for a while: unhides it now and hides it again on Dispose.
    /// </summary>
    public sealed class FileUnhiderRehider : IDisposable
    {
        private readonly string _path;
        private readonly bool _wasHidden;

        public FileUnhiderRehider(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                var attributes = File.GetAttributes(path);
                _wasHidden = (attributes & FileAttributes.Hidden) != 0;
                File.SetAttributes(path, attributes & ~FileAttributes.Hidden);
            }
        }

        public void Dispose()
        {
            if (_wasHidden && File.Exists(_path))
            {
                File.SetAttributes(_path, File.GetAttributes(_path) | FileAttributes.Hidden);
            }
        }
    }

    /// <summary>Reads and writes a settings object in a file of the user's settings folder.</summary>
    public interface ISettingsSerializer<T>
    {
        T DeserializeWithoutMigrating(string fileName);
        void Serialize(string fileName, T settings);
    }

    /// <summary>ISettingsSerializer as JSON files in a folder.</summary>
    public class JsonSettingsSerializer<T> : ISettingsSerializer<T>
    {
        private readonly string _folder;

        public JsonSettingsSerializer(ISnagitPaths paths)
        {
            _folder = paths.UserSettingsDirectory;
        }

        public T DeserializeWithoutMigrating(string fileName) =>
            JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(_folder, fileName)));

        public void Serialize(string fileName, T settings)
        {
            System.IO.Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, fileName), JsonConvert.SerializeObject(settings, Newtonsoft.Json.Formatting.Indented));
        }
    }
}
