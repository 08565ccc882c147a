/*
 * Loads plugin features and hands out their modules from any thread. The constructor bundles four
 * context objects into one AppContextProvider, which is passed to every feature's Initialize.
 * AddFeatures initializes features one at a time and stores each one that succeeds in a list
 * guarded by a lock. It then raises ModulesAdded once with all the modules collected. GetModules
 * later filters the modules of the stored, enabled features by type under the same lock. Features
 * are only ever added, never removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObsaDex.ExtensibilityFramework;
using ObsaDex.ExtensibilityFramework.Composition;
using ObsaDex.ExtensibilityFramework.Plugins;

namespace SnagitCommonDotNet.Outputs
{
    /// <summary>
    /// Carries all modules collected in one AddFeatures call to the ModulesAdded handlers.
    /// </summary>
    public sealed class ModulesAddedEventArgs : EventArgs
    {
        public ModulesAddedEventArgs(List<IFeatureModule> modules)
        {
            Modules = modules;
        }

        public List<IFeatureModule> Modules { get; }
    }

    /// <summary>
    ///     Once features are added they may not be changed as any UI depending on these features will not be updated as the
    ///     application is running
    /// </summary>
    public sealed class ThreadSafeFeatureProvider : IThreadSafeFeatureProvider
    {
        private readonly IAppContextProvider _appContextProvider;
        private readonly List<IFeature> _features = new List<IFeature>();
        private readonly object _featureLock = new object();

        public event EventHandler<ModulesAddedEventArgs> ModulesAdded;

        public ThreadSafeFeatureProvider(IPluginContext pluginContext, ISignInContext<OAuthAuthenticationInfo> signInContext,
                                         IProtocolContext protocolContext, IClientInfoContext clientInfoContext)
        {
            AppContextProvider appContextProvider = new AppContextProvider();
            appContextProvider.Add(pluginContext);
            appContextProvider.Add(signInContext);
            appContextProvider.Add(protocolContext);
            appContextProvider.Add(clientInfoContext);
            _appContextProvider = appContextProvider;
        }

        /// <summary>
        /// A null sequence does nothing. A feature whose Initialize or GetModules throws is skipped
        /// silently and not stored, while modules from other features in the same call are still
        /// reported.
        /// </summary>
        public void AddFeatures(IEnumerable<IFeature> features)
        {
            if (features == null)
            {
                return;
            }

            List<IFeatureModule> modules = new List<IFeatureModule>();
            foreach (IFeature feature in features)
            {
                try
                {
                    feature.Initialize(_appContextProvider);
                    modules.AddRange(feature.GetModules());

                    // Only the list insert is locked; initialization runs outside the lock, so
                    // concurrent GetModules callers do not wait on a slow plugin. A feature is
                    // stored only after both calls succeed.
                    lock (_featureLock)
                    {
                        _features.Add(feature);
                    }
                }
                catch
                {
                }
            }

            if (modules.Count > 0)
            {
                // The event is raised on the calling thread, outside the lock, and only when at
                // least one module was collected. It includes modules from disabled features too.
                this.ModulesAdded?.Invoke(this, new ModulesAddedEventArgs(modules));
            }
        }

        /// <summary>
        /// GetModules is called afresh on each enabled feature, and a new list is returned every
        /// time. For example, if an enabled feature returns modules of types T and U and a disabled
        /// feature returns a T module, GetModules&lt;T&gt;() yields only the first feature's T
        /// module.
        /// </summary>
        public IReadOnlyList<T> GetModules<T>() where T : IFeatureModule
        {
            var modules = new List<T>();
            lock (_featureLock)
            {
                foreach (var feature in _features.Where(feature => feature.IsEnabled))
                {
                    modules.AddRange(feature.GetModules().OfType<T>());
                }
            }

            return modules;
        }
    }
}
