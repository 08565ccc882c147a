/*
 * Contract for per-output queries: whether an output is available, its icon as a bitmap or as a
 * file location, and whether this build can use a plugin's architecture version.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using SnagitCommonDotNet.Localization;
using SnagitCommonDotNet.Utilities;
using ObsaDex.Logging;
using ObsaDex.ExtensibilityFramework.Plugins.Output;
using Encoder = System.Drawing.Imaging.Encoder;

namespace SnagitCommonDotNet.Outputs.Utilities
{
    public interface IObsaDexOutputUtils
    {
        bool IsOutputAvailable(ObsaDexOutput output);
        System.Windows.Media.Imaging.BitmapSource GetIconForOutput(ObsaDexOutput output);
        string GetIconLocationForOutput(string outputId);
        bool SnagitCanUseThisArchitectureVersion(Version architectureVersion, out bool pluginIsNewer);
    }
}
