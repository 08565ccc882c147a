/*
 * Discovers plugin features in directories on a background task and initializes each with one app
 * context provider built from four contexts. Successful features are kept in a list guarded by a
 * lock. After each batch, ModulesAdded subscribers receive every module that batch produced, and
 * GetModules later returns the modules of a requested type from enabled features. Initialization
 * and the event run after the await, on whatever context resumes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObsaDex.ExtensibilityFramework;
using ObsaDex.ExtensibilityFramework.Composition;
using ObsaDex.ExtensibilityFramework.Plugins;

namespace SnagitCommonDotNet.Outputs.Resolver
{
    public sealed class ThreadSafeFeatureProvider : IThreadSafeFeatureProvider
    {
        public event EventHandler<ModulesAddedEventArgs> ModulesAdded;

        /// <summary>
        /// Guarded by _featureLock; features are only ever added to it.
        /// </summary>
        private readonly List<IFeature> _features = new List<IFeature>();
        private readonly object _featureLock = new object();

        private readonly IAppContextProvider _appContextProvider;

        public ThreadSafeFeatureProvider(IPluginContext pluginContext, ISignInContext<OAuthAuthenticationInfo> signInContext, IProtocolContext protocolContext, IClientInfoContext clientInfoContext)
        {
            // Every feature that is loaded receives this same provider in Initialize.
            var appContextProvider = new AppContextProvider();
            appContextProvider.Add(pluginContext);
            appContextProvider.Add(signInContext);
            appContextProvider.Add(protocolContext);
            appContextProvider.Add(clientInfoContext);
            _appContextProvider = appContextProvider;
        }

        public async Task ResolveFeaturesInDirectoriesAsync(IEnumerable<string> directories)
        {
            var features = new List<IFeature>();

            // The loop runs on a thread-pool thread; if one directory throws during resolution,
            // the awaited task faults and the whole batch is dropped before AddFeatures.
            await Task.Run(() => {
                foreach(string dir in directories)
                {
                    features.AddRange(ResolveFeatures(dir));
                }
            });

            AddFeatures(features);
        }

        public async Task ResolveFeaturesInDirectoryAsync(string directory)
        {
            var features = new List<IFeature>();

            await Task.Run(() => features.AddRange(ResolveFeatures(directory)));

            AddFeatures(features);
        }

        public void AddFeatures(IEnumerable<IFeature> features)
        {
            var featuresList = features.ToList();

            var modules = new List<IFeatureModule>();

            foreach (var feature in featuresList)
            {
                // A feature that throws in Initialize or GetModules is skipped, so one bad
                // plug-in cannot stop the rest.
                try
                {
                    feature.Initialize(_appContextProvider);
                    modules.AddRange(feature.GetModules());
                    lock (_featureLock)
                    {
                        _features.Add(feature);
                    }
                }
                catch
                {
                }
            }
            // No event is raised for a batch with no modules, so subscribers hear nothing when
            // nothing loaded.
            if (modules.Count > 0)
            {
                var modulesAddedArgs = new ModulesAddedEventArgs(modules);
                // Raised outside the lock, on the thread that ran AddFeatures.
                ModulesAdded?.Invoke(this, modulesAddedArgs);
            }
        }

        /// <summary>
        /// Builds a new list under the lock on every call, skipping disabled features and asking
        /// each enabled feature for its modules again, so the result reflects each feature's
        /// current state.
        /// </summary>
        public IReadOnlyList<T> GetModules<T>() where T : IFeatureModule
        {
            var modules = new List<T>();

            lock(_featureLock)
            {
                foreach(var feature in _features.Where(feature => feature.IsEnabled))
                {
                    modules.AddRange(feature.GetModules().OfType<T>());
                }
            }

            return modules;
        }

        private static IEnumerable<IFeature> ResolveFeatures(string directory)
        {
            var resolver = new MefWrapper();
            // ToList copies the imported features into a list that stays valid after the wrapper's
            // container is disposed.
            return resolver.ResolveFeaturesInDirectory(directory).ToList();
        }
    }
}
