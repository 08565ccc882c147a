/*
 * Runs the RennoRex.exe updater as a separate Mono process and checks its exit code, its output
 * and the XML settings it writes. Each test instance gets its own data directory and a served
 * directory published by a local CloudServer. The constructor points the updater's config at that
 * server. Offer writes the update list the server hands out, Store edits saved settings between
 * runs, and Product reads them back. Both settings helpers need a prior "add" run to have created
 * the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ObsaDex.Tests.Common;
using ObsaDex.Tests.TorroTro;
using Xunit;

namespace ObsaDex.Tests.ValneRa
{
    /// <summary>
    /// Runs the built updater (RennoRex.exe) under Mono against the CloudServer stand-in, which its
    /// config is pointed at.
    /// </summary>
    public class UpdaterProgramTests : IDisposable
    {
        /// <summary>
        /// Root of the updater's per-user data; settings, installers and the log end up under
        /// data/ObsaDex/Updater.
        /// </summary>
        readonly string data = MonoRun.NewTempDir();
        readonly string served = MonoRun.NewTempDir();
        readonly CloudServer.Server server;

        public UpdaterProgramTests()
        {
            server = new CloudServer.Server(UpdaterTests.FreePort(), served);
            server.Start();
            // The config sits in the shared bin directory, so each instance overwrites it with its
            // own server URL before running the updater.
            File.WriteAllText(Path.Combine(MonoRun.BinDir, "RennoRex.exe.config"),
                "<configuration><appSettings><add key=\"UpdateServer\" value=\"RennoRex!ValneRa.Server.ObsaDexWebService\" />" +
                $"<add key=\"torrotro_webservice\" value=\"{server.BaseUrl}update_deploy/Updates.asmx\" /></appSettings></configuration>");
            File.Copy(Path.Combine(MonoRun.BinDir, "msiexec.exe"), Path.Combine(served, "DemoSetup.exe"));
        }

        public void Dispose() => server.Stop();

        /// <summary>
        /// Omitting the hash leaves out fileHashCode entirely; Offer("1.1.0") writes
        /// [{"product":"Demo","nextVersion":"1.1.0","file":"DemoSetup.exe"}], the doubled braces
        /// being interpolation escapes.
        /// </summary>
        void Offer(string nextVersion, string hash = null) =>
            File.WriteAllText(Path.Combine(served, "updates.json"),
                $"[{{\"product\":\"Demo\",\"nextVersion\":\"{nextVersion}\",\"file\":\"DemoSetup.exe\"{(hash == null ? "" : $",\"fileHashCode\":\"{hash}\"")}}}]");

        (int ExitCode, string Output) Updater(string args, string variable = null, string value = null)
        {
            // XDG_DATA_HOME moves the updater's data into this test's directory; MONO_IOMAP=all
            // lets Mono resolve Windows-style paths case-insensitively.
            var env = new Dictionary<string, string> { ["XDG_DATA_HOME"] = data, ["MONO_IOMAP"] = "all" };
            if (variable != null)
            {
                // An extra variable replaces any default of the same name.
                env[variable] = value;
            }
            return MonoRun.Run("RennoRex.exe", args, env);
        }

        string SettingsFile => Path.Combine(data, "ObsaDex", "Updater", "UpdaterSettings.xml");

        /// <summary>
        /// Returns null when the product is absent and throws if the name appears twice.
        /// </summary>
        XElement Product(string name) => XDocument.Load(SettingsFile)
            .Root.Elements("Product").SingleOrDefault(p => (string)p.Attribute("Name") == name);

        void Store(string name, string element, string value)
        {
            var document = XDocument.Load(SettingsFile);
            // Throws if the product was never added.
            document.Root.Elements("Product").Single(p => (string)p.Attribute("Name") == name).SetElementValue(element, value);
            document.Save(SettingsFile);
        }

        [Fact]
        public void AddAndRemoveWriteAndRemoveTheSettings()
        {
            // Adding a product also registers the updater's own "ObsaDex Updater" entry, and
            // removing it drops both.
            Updater("add Demo 1.0.0");
            Assert.NotNull(Product("Demo"));
            Assert.NotNull(Product("ObsaDex Updater"));
            Assert.True(Directory.Exists(Path.Combine(data, "ObsaDex", "Updater", "Installers")));

            Updater("remove Demo 1.0.0");
            Assert.Null(Product("Demo"));
            Assert.Null(Product("ObsaDex Updater"));
        }

        [Fact]
        public void CheckForNewVersionAnswersThroughTheExitCode()
        {
            Updater("add Demo 1.0.0");
            Offer("1.1.0");
            // Exit code 1 means a newer version is offered; 0 means the given version already
            // matches the offer.
            Assert.Equal(1, Updater("checkfornewversion Demo 1.0.0").ExitCode);
            Assert.Equal(0, Updater("checkfornewversion Demo 1.1.0").ExitCode);
        }

        [Fact]
        public void ForcedCycleInstallsAndAWrongHashFailsVerification()
        {
            Updater("add Demo 1.0.0");
            Offer("1.1.0");
            // Here the product and version come before the command word.
            var run = Updater("Demo 1.0.0 install");
            Assert.Contains("msiexec SOLVOFEN_INSTALLEDVIAUPDATER=1 /q /norestart", run.Output);
            Assert.Equal("Installed", (string)Product("Demo").Element("Message"));
            Assert.Equal("1.1.0", (string)Product("Demo").Element("NextVersion"));

            // Clears the state left by the first install so the second run checks again.
            Updater("reseterrors Demo 1.0.0");
            Offer("1.1.0", "00FF");
            Assert.DoesNotContain("msiexec", Updater("Demo 1.0.0 install").Output);
            Assert.Equal("VerificationFailed", (string)Product("Demo").Element("CurrentStatus"));
            Assert.NotEmpty((string)Product("Demo").Element("Message"));

            var log = Path.Combine(data, "ObsaDex", "Updater", "Updater.log");
            // Deleting the log first means the assertion below sees only what reseterrors wrote.
            File.Delete(log);
            Updater("reseterrors Demo 1.0.0");
            Assert.Equal("", (string)Product("Demo").Element("Message"));
            Assert.Equal("Check", (string)Product("Demo").Element("CurrentStatus"));
            Assert.DoesNotContain("IterateThroughTheStates", File.ReadAllText(log));

            // A signed link carries a query after the file name.
            File.WriteAllText(Path.Combine(served, "updates.json"),
                $"[{{\"product\":\"Demo\",\"nextVersion\":\"1.1.0\",\"file\":\"DemoSetup.exe\",\"downloadLink\":\"{server.BaseUrl}files/DemoSetup.exe?sig=1\"}}]");
            Assert.Contains("msiexec SOLVOFEN_INSTALLEDVIAUPDATER=1", Updater("Demo 1.0.0 install").Output);
        }

        [Fact]
        public void CheckForSameMajorAnswersFromTheStoredAndTheOfferedVersion()
        {
            Updater("add Demo 1.0.0");
            // The stored NextVersion 2.0.0 is what gets compared: offered 2.1.0 shares major 2 and
            // gives 1, offered 3.0.0 does not and gives 0.
            Store("Demo", "NextVersion", "2.0.0");
            Offer("2.1.0");
            Assert.Equal(1, Updater("checkforsamemajor Demo 1.0.0").ExitCode);
            Offer("3.0.0");
            Assert.Equal(0, Updater("checkforsamemajor Demo 1.0.0").ExitCode);
        }

        [Fact]
        public void AllChecksTheDueProductsAndSkipsAnInstalledOne()
        {
            Updater("add Demo 1.0.0");
            Updater("add Other 1.0.0");
            // Marking Other as installed makes "all" skip it, so it gets no NextRun.
            Store("Other", "Message", "Installed");
            // Offering the version Demo already has leaves nothing to install.
            Offer("1.0.0");
            Updater("all");
            Assert.Equal("Done", (string)Product("Demo").Element("Message"));
            Assert.True(DateTime.Parse((string)Product("Demo").Element("NextRun")) > DateTime.Now);
            Assert.Null(Product("Other").Element("NextRun"));
        }

        [Fact]
        public void TaskAndEventLogCommandsReachTheirTools()
        {
            // Putting the bin directory first on PATH makes the updater find the schtasks program
            // placed there.
            var output = Updater("removetask", "PATH", MonoRun.BinDir + ":" + Environment.GetEnvironmentVariable("PATH")).Output;
            Assert.Contains("schtasks /Delete /TN ObsaDex Updater /F", output);

            var eventLog = MonoRun.NewTempDir();
            // With a local: event log type, Mono keeps event sources as directories under the
            // given path.
            Updater("createlogsource", "MONO_EVENTLOG_TYPE", "local:" + eventLog);
            Assert.True(Directory.Exists(Path.Combine(eventLog, "Application", "ObsaDex Updater")));
        }
    }
}
