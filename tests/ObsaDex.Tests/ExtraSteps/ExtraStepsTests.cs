using System.Collections.Generic;
using System.IO;
using ObsaDex.Tests.Common;
using Xunit;

namespace ObsaDex.Tests.ExtraSteps
{
    public class ExtraStepsTests
    {
        const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        const string Release23_2_0 = "{367EF3F7-DA3F-441F-9DD8-263E3CC5E2DA}";
        const string Release23_0_0 = "{4B236807-DE08-4EED-A525-B2337E604905}";

        readonly string registry = MonoRun.NewTempDir();

        Dictionary<string, string> Env(bool withMsiexec) => new Dictionary<string, string>
        {
            ["MONO_REGISTRY_PATH"] = registry,
            ["PATH"] = (withMsiexec ? MonoRun.BinDir + ":" : "") + "/usr/bin:/bin",
        };

        static string Seed(string registry, string code)
        {
            // The file-backed registry keeps a key as a folder holding values.xml.
            var dir = Path.Combine(registry, "LocalMachine", "software", "microsoft", "windows", "currentversion", "uninstall", code.ToLowerInvariant());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "values.xml"),
                "<values><value name=\"UninstallString\" type=\"string\">MsiExec.exe /X" + code + "</value></values>");
            return dir;
        }

        [Fact]
        public void InstallStateRemovesEarlierReleasesOtherStatesLeaveThem()
        {
            var newer = Seed(registry, Release23_2_0);
            var older = Seed(registry, Release23_0_0);

            Assert.Equal(0, MonoRun.Run("ExtraSteps.exe", "ExtraStepsState=uninstall", Env(true)).ExitCode);
            Assert.True(Directory.Exists(newer) && Directory.Exists(older));

            Assert.Equal(0, MonoRun.Run("ExtraSteps.exe", "ExtraStepsState=install", Env(true)).ExitCode);
            Assert.False(Directory.Exists(newer));
            Assert.False(Directory.Exists(older));
        }

        [Fact]
        public void FailedRemovalExitsOne()
        {
            Seed(registry, Release23_2_0);
            Assert.Equal(1, MonoRun.Run("ExtraSteps.exe", "ExtraStepsState=install", Env(false)).ExitCode);
        }

        [Fact]
        public void InstallDirWritesProtocolKeys()
        {
            Assert.Equal(0, MonoRun.Run("ExtraSteps.exe", "InstallDir=/opt/app", Env(true)).ExitCode);
            var values = File.ReadAllText(Path.Combine(registry, "ClassesRoot", "obsadexsnagit", "shell", "open", "command", "values.xml"));
            Assert.Contains("\"/opt/app\\SnagitEditor.exe\" \"%1\"", System.Net.WebUtility.HtmlDecode(values));
            Assert.Contains("/opt/app\\SnagitEditor.exe", File.ReadAllText(Path.Combine(registry, "ClassesRoot", "obsadexsnagit", "defaulticon", "values.xml")));
        }
    }
}
