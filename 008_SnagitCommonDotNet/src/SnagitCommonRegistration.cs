using System.Collections.Generic;
using ObsaDex.DependencyInjection;
using ObsaDex.ExtensibilityFramework.Plugins;
using SnagitCommonDotNet.IUE;
using SnagitCommonDotNet.IUE.Coachmarks;
using SnagitCommonDotNet.IUE.Interfaces;
using SnagitCommonDotNet.Licensing;
using SnagitCommonDotNet.Outputs.Contexts;
using SnagitCommonDotNet.Outputs.Installer;
using SnagitCommonDotNet.Outputs.Resolver;
using SnagitCommonDotNet.Outputs.Updater;
using SnagitCommonDotNet.Outputs.Utilities;
using SnagitCommonDotNet.Registry;
using SnagitCommonDotNet.Utilities;
using SnagitCommonDotNet.Utilities.Wrappers;
using Unity.Lifetime;

namespace SnagitCommonDotNet
{
    /// <summary>
    /// Registers this library's classes in the application's container. The host calls it after
    /// registering its own services (parent window, output controller, message boxes, app utils,
    /// analytics, IPC, redirects and the plug-in contexts).
    /// </summary>
    public static class SnagitCommonRegistration
    {
        public static void Register(IDependencyContainer container)
        {
            container.RegisterType<IRegistryConfig, RegistryConfig>();
            container.RegisterType<IRegistryKeyWrapper, RegistryKeyWrapper>();
            container.RegisterType<IDirectory, DirectoryWrapper>();
            container.RegisterType<IEnvironment, EnvironmentWrapper>();
            container.RegisterType<IFileAccessor, FileAccessor>();
            container.RegisterType<ISnagitPaths, SnagitPaths>();
            container.RegisterType<ISettingsSerializer<List<MaintenanceCacheData>>, JsonSettingsSerializer<List<MaintenanceCacheData>>>();
            container.RegisterType<IMaintenanceInfoCache, SubscriptionInfoCache>();
            container.RegisterType<IClientInfoContext, ClientInfoContext>();
            container.RegisterType<ICoachmarkAnalytics, CoachmarkAnalytics>();
            container.RegisterType<ICoachMarkConstants, CoachMarkConstants>();
            container.RegisterType<ICoachmarkInteropMessenger, CoachmarkInteropMessenger>(new ContainerControlledLifetimeManager());
            container.RegisterType<IObsaDexOutputUtils, ObsaDexOutputUtils>();
            container.RegisterType<IOutputDownloader, OutputDownloader>();
            container.RegisterType<ISilentOutputInstaller, SilentOutputInstaller>();
            container.RegisterType<IOutputUpdater, OutputUpdater>();
            // One feature provider and one installer serve the whole application.
            container.RegisterType<IThreadSafeFeatureProvider, ThreadSafeFeatureProvider>(new ContainerControlledLifetimeManager());
            container.RegisterType<OutputInstaller, OutputInstaller>(new ContainerControlledLifetimeManager());
            container.RegisterType<IOutputInstaller, OutputInstaller>();
            container.RegisterType<IOutputInstallerInterop, OutputInstaller>();
            container.RegisterType<ISpotlightVm, SpotlightVm>(new ContainerControlledLifetimeManager());
        }
    }
}
