/*
 * Shows a plug-in as its author writes it: a main class marked with the plug-in's id, one feature
 * exported to MEF as IFeature, and one output module. The host enables the feature, calls
 * Initialize with its context provider, and then enumerates GetModules. SampleOutput's PluginId
 * uses the same Id constant as the attribute, so the output is tied to this plug-in.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ObsaDex.ExtensibilityFramework;
using ObsaDex.ExtensibilityFramework.Composition;
using ObsaDex.ExtensibilityFramework.Plugins;
using ObsaDex.ExtensibilityFramework.Plugins.Output;

namespace SamplePlugin
{
    /// <summary>A share plug-in with one output, as a plug-in author writes it.</summary>
    [PluginMetadata(Id)]
    public class SamplePlugin : ObsaDexPlugin
    {
        /// <summary>
        /// The same constant is used by the attribute and by SampleOutput.PluginId, so the two can
        /// never differ.
        /// </summary>
        public const string Id = "{6A1F7C3E-2B4D-4E8F-9A10-5C2D3E4F5A6B}";
    }

    /// <summary>
    /// The export makes MEF find this class as an IFeature, and FeatureMetadata records the
    /// framework version the feature was built against.
    /// </summary>
    [Export(typeof(IFeature))]
    [FeatureMetadata(CurrentVersion.ArchitectureVersion)]
    public class SampleFeature : IFeature
    {
        public bool IsEnabled => true;

        public IAppContextProvider Contexts { get; private set; }

        /// <summary>
        /// Only stores the provider in Contexts, where it stays after Initialize; nothing else here
        /// reads it.
        /// </summary>
        public void Initialize(IAppContextProvider appContextProvider) => Contexts = appContextProvider;

        /// <summary>
        /// This is an iterator, so each enumeration creates a new SampleOutput instead of reusing
        /// one.
        /// </summary>
        public IEnumerable<IFeatureModule> GetModules()
        {
            yield return new SampleOutput();
        }
    }

    public class SampleOutput : ObsaDexOutput
    {
        public override string Id => "SampleOutput";
        public override string PluginId => SamplePlugin.Id;
        public override string Name => "Sample output";
    }
}
