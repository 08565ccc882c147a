/*
 * Contract for finding features in directories asynchronously, adding features directly, listing
 * loaded modules by type, and announcing new modules through ModulesAdded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaDex.ExtensibilityFramework;

namespace SnagitCommonDotNet.Outputs.Resolver
{
    public interface IThreadSafeFeatureProvider
    {
        Task ResolveFeaturesInDirectoriesAsync(IEnumerable<string> directories);

        Task ResolveFeaturesInDirectoryAsync(string directory);

        void AddFeatures(IEnumerable<IFeature> features);

        IReadOnlyList<T> GetModules<T>() where T : IFeatureModule;

        event EventHandler<ModulesAddedEventArgs> ModulesAdded;
    }
}
