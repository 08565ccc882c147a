/*
 * The constructor fills a container with the common registrations and with this class for each
 * host interface it implements, then sets it as Dependency.DependencyContainer. Each test then
 * resolves the feature provider or builds an OutputInstaller from the container, works under a
 * fresh temp root, and checks the host calls recorded in hostCalls. Dispose releases the container
 * after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Directory = System.IO.Directory;
using System.Linq;
using System.Threading;
using ObsaDex.DependencyInjection;
using ObsaDex.ExtensibilityFramework.Plugins;
using ObsaDex.ExtensibilityFramework.Plugins.Output;
using ObsaDex.Tests.Common;
using SnagitCommonDotNet;
using SnagitCommonDotNet.Outputs;
using SnagitCommonDotNet.Outputs.Installer;
using SnagitCommonDotNet.Outputs.Resolver;
using SnagitCommonDotNet.Utilities;
using SnagitCommonDotNet.Utilities.MessageBoxes;
using Xunit;

namespace ObsaDex.Tests.SnagitCommon
{
    /// <summary>
    /// The output (plug-in) jobs that load under Mono, with 008's classes from the container as a
    /// host registers them, and the host's own services played by this class. Installing and
    /// updating go through IObsaDexOutputUtils, whose WPF image return type Mono cannot load.
    /// </summary>
    public class OutputsTests : IOutputController, IParentWindowWrapper, IMessageBoxFactory,
        IPluginContext, ISignInContext<OAuthAuthenticationInfo>, IProtocolContext, IDisposable
    {
        /// <summary>
        /// The id the sample plug-in reports, also used as its folder name under the install
        /// directory.
        /// </summary>
        const string PluginId = "{6A1F7C3E-2B4D-4E8F-9A10-5C2D3E4F5A6B}";
        readonly string root = MonoRun.NewTempDir();
        readonly SnagitDependencyContainerAdapter container = new SnagitDependencyContainerAdapter();
        /// <summary>
        /// Host calls in order, as message box type names and notification strings.
        /// </summary>
        readonly List<string> hostCalls = new List<string>();
        /// <summary>
        /// The answer every contextual message box gives.
        /// </summary>
        readonly MessageBoxResponse answer = MessageBoxResponse.Yes;

        class Paths : SnagitPaths
        {
            public string Root;
            public override string UserSettingsDirectory => Path.Combine(Root, "settings");
        }

        public OutputsTests()
        {
            SnagitCommonRegistration.Register(container);
            container.RegisterInstance<ISnagitPaths>(new Paths { Root = root });
            container.RegisterInstance<IOutputController>(this);
            container.RegisterInstance<IParentWindowWrapper>(this);
            container.RegisterInstance<IMessageBoxFactory>(this);
            container.RegisterInstance<IPluginContext>(this);
            container.RegisterInstance<ISignInContext<OAuthAuthenticationInfo>>(this);
            container.RegisterInstance<IProtocolContext>(this);
            // Set last, after every service is registered, so code resolving through the static
            // sees the full container.
            Dependency.DependencyContainer = container;
        }

        public void Dispose() => container.Dispose();

        /// <summary>
        /// Where the sample plug-in lives once installed: its id as a folder name under
        /// OutputInstallDirectory.
        /// </summary>
        string InstallDir => Path.Combine(container.Resolve<ISnagitPaths>().OutputInstallDirectory, PluginId);

        /// <summary>
        /// The installer as the container builds it, less the output utilities: their interface
        /// returns a WPF image, which Mono cannot load.
        /// </summary>
        OutputInstaller Installer() => new OutputInstaller(this, container.Resolve<IThreadSafeFeatureProvider>(), this,
            container.Resolve<SnagitCommonDotNet.Utilities.Wrappers.IDirectory>(), container.Resolve<ISnagitPaths>(), this, null);

        [Fact]
        public void DiscoveryFindsTheSampleOutputAndSkipsOtherDlls()
        {
            var pluginDir = Path.Combine(root, "plugin");
            var otherDir = Path.Combine(root, "other");
            Directory.CreateDirectory(pluginDir);
            Directory.CreateDirectory(otherDir);
            File.Copy(Path.Combine(MonoRun.BinDir, "SamplePlugin.dll"), Path.Combine(pluginDir, "SamplePlugin.dll"));
            // A DLL that is not a plug-in goes in a separate folder, to show that the scan skips
            // it.
            File.Copy(Path.Combine(MonoRun.BinDir, "WPFCommonViewModel.dll"), Path.Combine(otherDir, "WPFCommonViewModel.dll"));

            var provider = container.Resolve<IThreadSafeFeatureProvider>();
            var added = new List<string>();
            provider.ModulesAdded += (s, e) => added.AddRange(e.Modules.OfType<ObsaDexOutput>().Select(o => o.Name));
            // The other folder is listed first; Wait blocks until the scan of both has finished.
            provider.ResolveFeaturesInDirectoriesAsync(new[] { otherDir, pluginDir }).Wait();

            Assert.Equal(new[] { "Sample output" }, added);
            Assert.Equal(PluginId, provider.GetModules<ObsaDexOutput>().Single().PluginId);
        }

        [Fact]
        public void OnlyPluginPackagesAreQueuedWhateverTheirCase()
        {
            var installer = Installer();
            var done = new ManualResetEventSlim();
            installer.InstallationComplete += (s, e) => done.Set();
            installer.InstallOutput(Path.Combine(root, "old.zip"), true);
            // A .zip package is refused at once: the OldPlugin message box is already recorded
            // when InstallOutput returns.
            Assert.Equal(new[] { "OldPlugin" }, hostCalls);
            // The upper-case extension is still accepted: the file does not exist, yet the job is
            // queued, completes within ten seconds and shows no message.
            installer.InstallOutput(Path.Combine(root, "missing.TSCPLUGIN"), true);
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "OldPlugin" }, hostCalls);
        }

        [Fact]
        public void PendingOperationsDeleteMarkedOutputsAndMoveInPendingOnes()
        {
            var outputs = container.Resolve<ISnagitPaths>().OutputInstallDirectory;
            // A folder marked with pending.delete and with no replacement waiting.
            var removed = Path.Combine(outputs, "{REMOVED}");
            var pending = Path.Combine(outputs, "PendingInstall", PluginId);
            Directory.CreateDirectory(removed);
            File.WriteAllText(Path.Combine(removed, "pending.delete"), "");
            Directory.CreateDirectory(InstallDir);
            // The install folder itself is also marked for deletion, while a pending copy waits to
            // move into it.
            File.WriteAllText(Path.Combine(InstallDir, "pending.delete"), "");
            Directory.CreateDirectory(pending);
            // pending.install marks the folder under PendingInstall as ready to move in.
            File.WriteAllText(Path.Combine(pending, "pending.install"), "");
            File.Copy(Path.Combine(MonoRun.BinDir, "SamplePlugin.dll"), Path.Combine(pending, "SamplePlugin.dll"));

            Installer().DoPendingOutputOperations();

            Assert.False(Directory.Exists(removed));
            // The install folder ends up holding the pending DLL without its marker, and the
            // emptied PendingInstall folder is removed.
            Assert.True(File.Exists(Path.Combine(InstallDir, "SamplePlugin.dll")));
            Assert.False(File.Exists(Path.Combine(InstallDir, "pending.install")));
            Assert.False(Directory.Exists(Path.Combine(outputs, "PendingInstall")));
        }

        [Fact]
        public void ManifestWithAnXmlDeclarationGivesItsEntries()
        {
            var entries = new SnagitCommonDotNet.Outputs.Utilities.OutputManifestParser("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<outputs>" +
                $"<output id=\"{PluginId}\"><version>1.2.0.0</version><architectureVersion>2.5.1.0</architectureVersion><file>http://127.0.0.1/sample.tscplugin</file></output>" +
                "<output id=\"{BROKEN}\"><version>x</version></output></outputs>").GetManifestEntries().ToList();
            Assert.Equal(PluginId, entries.Single().Id);
            Assert.Equal(new Version(1, 2, 0, 0), entries.Single().Version);
            Assert.Equal("http://127.0.0.1/sample.tscplugin", entries.Single().PackageUrl);
        }

        // The host's services.
        public void TryToRestartSnagit() => hostCalls.Add("TryToRestartSnagit");
        public void NotifyOutputInstalled(string pluginId) => hostCalls.Add("NotifyOutputInstalled " + pluginId);
        /// <summary>
        /// The parent window has a zero handle and always reports itself visible and active.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public bool IsVisible => true;
        public bool IsApplicationActive() => true;
        /// <summary>
        /// Empty accessors: these window events are never raised.
        /// </summary>
        public event EventHandler WindowActivated { add { } remove { } }
        public event EventHandler WindowPositionChanged { add { } remove { } }
        public ShowMessageResult ShowMessageBox(MessageBoxType type, bool modal = true)
        {
            // Records the box type's name and returns a default result.
            hostCalls.Add(type.ToString());
            return new ShowMessageResult();
        }
        /// <summary>
        /// Ignores the button callback and records the call like the overload above.
        /// </summary>
        public ShowMessageResult ShowMessageBox(MessageBoxType type, EventHandler<CustomMessageBoxEventArgs> buttonSelected, bool modal) => ShowMessageBox(type, modal);
        public ShowMessageResult ShowContextualMessageBox(ContextualMessageBoxType type, string context)
        {
            hostCalls.Add(type + " " + context);
            // Records the type and the context, and answers with answer, which is Yes.
            return new ShowMessageResult { MessageBoxResponse = answer };
        }
    }
}
