using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using SnagitCommonDotNet.Outputs.Resolver;
using SnagitCommonDotNet.Utilities;
using static ObsaDex.DependencyInjection.Dependency;
using ObsaDex.ExtensibilityFramework.Plugins;
using ObsaDex.ExtensibilityFramework.Plugins.Output;

namespace SnagitCommonDotNet.Outputs.Utilities
{
    internal sealed class ObsaDexOutputUtils : IObsaDexOutputUtils
    {
        /// <summary>
        /// Resolved on first use, so the container need not provide the feature provider when this
        /// object is built.
        /// </summary>
        private readonly Lazy<IThreadSafeFeatureProvider> _featureProvider = new Lazy<IThreadSafeFeatureProvider>(DependencyContainer.Resolve<IThreadSafeFeatureProvider>);
        private readonly ISnagitPaths _snagitPaths;

        public ObsaDexOutputUtils(ISnagitPaths snagitPaths)
        {
            _snagitPaths = snagitPaths;
        }

        public bool IsOutputAvailable(ObsaDexOutput output)
        {
            // These plugin ids are offered only when the named COM ProgID resolves to a non-empty
            // CLSID. Any other plugin id counts as available.
            switch (output.PluginId)
            {
                case "{0BBFE402-CCA1-4f64-9322-13B66D841049}":
                    // TSO-674 - Office outputs may not be available despite StudioComponents detecting them
                    var clsId = Guid.Empty;
                    NativeMethods.CLSIDFromProgID("Word.Application", out clsId);
                    return clsId != Guid.Empty;
                case "{54050FBB-F2AE-404b-8BFD-7EE3EC784A52}":
                    NativeMethods.CLSIDFromProgID("Excel.Application", out clsId);
                    return clsId != Guid.Empty;
                case "{25D005BF-FE63-4cce-AA25-CE952B1D9381}":
                    NativeMethods.CLSIDFromProgID("PowerPoint.Application", out clsId);
                    return clsId != Guid.Empty;
                case "{7E230376-4C82-4539-A828-CE1BB88A8F9F}":
                    NativeMethods.CLSIDFromProgID("OneNote.Application.15", out clsId);
                    return clsId != Guid.Empty;
                default:
                    return true;
            }
        }

        private static BitmapSource GetHighestResIcon(string iconPath)
        {
            try
            {
                using (var iconStream = new FileStream(iconPath, FileMode.Open, FileAccess.Read))
                {
                    var iconDecoder = new IconBitmapDecoder(iconStream, BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.OnLoad);
                    // Frames are ordered by pixel area, so a 256x256 frame (65536) wins over a
                    // 48x48 one (2304). An icon with no frames yields null.
                    var orderedFrames =
                        iconDecoder.Frames.OrderByDescending(item => item.Width * item.Height).ToList();
                    return orderedFrames.Count > 0 ? orderedFrames[0] : null;
                }
            }
            catch
            {
                // Because outputs can run externally (split host model) and the output dlls may be changing as we do this
                // we have to ignore failures. We just want the icons, and we'll get them on the next attempt. IOException and its descendants cover
                // many of the failure cases.
            }
            return null;
        }

        public BitmapSource GetIconForOutput(ObsaDexOutput output)
        {
            // Returns null for a null output, an output with no matching module (the empty path
            // fails File.Exists), a missing file, or an unreadable icon.
            if (output != null)
            {
                var iconPath = GetIconLocationForOutput(output.Id);
                if (File.Exists(iconPath))
                    return GetHighestResIcon(iconPath);
            }
            return null;
        }
        
        public string GetIconLocationForOutput(string outputId)
        {
            // The module is found by Id, compared case-insensitively. The path is built from its
            // PluginId: OutputInstallDirectory\PluginId\Icon.ico.
            var output = _featureProvider.Value.GetModules<ObsaDexOutput>().FirstOrDefault(x => string.Equals(x.Id, outputId, StringComparison.OrdinalIgnoreCase));
            if (output != null)
                return Path.Combine(_snagitPaths.OutputInstallDirectory, output.PluginId, "Icon.ico");
            else
                return string.Empty;
        }

        public bool SnagitCanUseThisArchitectureVersion(Version architectureVersion, out bool pluginIsNewer)
        {
            var architectureVersionForSnagit = Version.Parse(CurrentVersion.ArchitectureVersion);
            // pluginIsNewer is set whatever the result, so callers can tell a too-new plugin from
            // a too-old one. With Snagit at 2.3, plugin 2.1 is usable, 2.4 is not (newer), and 1.9
            // is not (different major).
            pluginIsNewer = architectureVersion > architectureVersionForSnagit;
            // Snagit can use the plugin when
            // - the major versions are the same
            // - the Snagit version is equal to or greater than the plugin version
            return architectureVersionForSnagit.Major == architectureVersion.Major && architectureVersionForSnagit >= architectureVersion;
        }
    }
}
