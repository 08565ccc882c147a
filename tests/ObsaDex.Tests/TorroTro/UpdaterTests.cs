/*
 * Drives Updater against local files, a local REST server and the background transfer service.
 * LocalCheck writes an XML response and checks it through a file URI for product Demo at version
 * 2.0. Download attaches the completion and error handlers, starts the transfer and waits for one
 * of them. Offered files live under folder/offered, downloads land in folder as DemoUpdate plus
 * the link's extension, and a named pipe lets one test hold a transfer open for pause, resume and
 * cancel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using BITSReference5_0;
using Microsoft.Win32;
using ObsaDex.Tests.Common;
using TorroTro;
using TorroTro.ServerEnvironmentInternals;
using Xunit;

namespace ObsaDex.Tests.TorroTro
{
    public class UpdaterTests
    {
        readonly string folder = MonoRun.NewTempDir();

        internal static string Sha256(string path)
        {
            using (var sha = SHA256.Create())
            using (var file = File.OpenRead(path))
            {
                // BitConverter gives upper-case hex pairs joined by dashes; removing the dashes
                // leaves plain hex, the form passed as FileHashCode.
                return BitConverter.ToString(sha.ComputeHash(file)).Replace("-", "");
            }
        }

        internal static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read back and released for the
            // server to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        string Offer(string name, string content = "installer")
        {
            var path = Path.Combine(folder, "offered", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        UpdateResponse LocalCheck(string version, string link, string hash)
        {
            var responseFile = Path.Combine(folder, "response.xml");
            File.WriteAllText(responseFile, "<r xmlns=\"http://localhost/TorroTro\"><NextVersion>" + version + "</NextVersion>" +
                $"<DownloadLink>{link}</DownloadLink><InfoLink>https://www.vendor.example/notes</InfoLink><FileHashCode>{hash}</FileHashCode></r>");
            // The current version is 2.0, so an offered 2.0 counts as up to date and 2.1 does not.
            return new Updater().CheckForUpdatesAsync(new ProductInfo("Demo", new Version(2, 0), ServerEnvironment.Local(new Uri(responseFile).AbsoluteUri))).Result;
        }

        /// <summary>Starts a download and waits for its completed or error event.</summary>
        static (DownloadResult Result, DownloadError Error, bool Started) Download(Updater updater, UpdateResponse response, string target, Action whileRunning = null)
        {
            var done = new ManualResetEventSlim();
            DownloadResult result = null;
            DownloadError error = null;
            // The handlers are attached before the start, so an event raised early is not missed.
            updater.DownloadCompleted += (s, e) => { result = e.Result; done.Set(); };
            updater.DownloadError += (s, e) => { error = e.Result; done.Set(); };
            // Result is true when a transfer job was started and false when none was needed.
            var started = updater.StartDownloadAsync(new DownloadOptions(target), response).Result;
            whileRunning?.Invoke();
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            return (result, error, started);
        }

        [Fact]
        public void LocalCheckGivesTheOfferAndAnUpToDateAnswer()
        {
            var response = LocalCheck("2.1", "https://downloads.vendor.example/DemoSetup.exe", "AB12");
            Assert.Equal(new Version(2, 1), response.NextVersion);
            Assert.Equal(new Uri("https://www.vendor.example/notes"), response.ReleaseNotesURL);
            Assert.False(response.IsUpToDate());

            Assert.True(LocalCheck("2.0", "https://downloads.vendor.example/DemoSetup.exe", "AB12").IsUpToDate());
        }

        [Fact]
        public void RestCheckAsksTheUpdateServiceAndWrapsItsErrors()
        {
            using (var ndp = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                ndp.SetValue("Install", 1);
                ndp.SetValue("Version", "4.8.04084");
            }
            var data = MonoRun.NewTempDir();
            File.WriteAllText(Path.Combine(data, "updates.json"),
                "[{\"product\":\"Demo\",\"nextVersion\":\"2.2.0\",\"downloadLink\":\"https://downloads.vendor.example/DemoSetup.exe\",\"fileHashCode\":\"CD34\"}]");
            var server = new CloudServer.Server(FreePort(), data);
            server.Start();
            var dev = RestServerUri.Dev;
            // The Dev address is static, so it is pointed at the local server here and restored in
            // finally for other tests.
            RestServerUri.Dev = new Uri(server.BaseUrl);
            try
            {
                var response = new Updater().CheckForUpdatesAsync(new ProductInfo("Demo", new Version(2, 0), ServerEnvironment.Dev())).Result;
                Assert.Equal(new Version(2, 2, 0), response.NextVersion);
                Assert.False(response.IsUpToDate());
                // A current version of 2.2.0 matches the offer, so it is up to date.
                Assert.True(new Updater().CheckForUpdatesAsync(new ProductInfo("Demo", new Version(2, 2, 0), ServerEnvironment.Dev())).Result.IsUpToDate());

                // The served list has no Unknown product; Result wraps the failure in an
                // AggregateException whose inner exception is CheckForUpdatesException.
                var failed = Assert.Throws<AggregateException>(() => new Updater().CheckForUpdatesAsync(new ProductInfo("Unknown", new Version(1, 0), ServerEnvironment.Dev())).Result);
                Assert.IsType<CheckForUpdatesException>(failed.InnerException);
            }
            finally
            {
                RestServerUri.Dev = dev;
                server.Stop();
            }
        }

        [Fact]
        public void DownloadChecksTheHashAndInstallChecksItAgain()
        {
            // The installer writes the options it was started with beside itself.
            var installer = "#!/bin/sh\necho \"$@\" > \"$0.options\"\n";
            var offered = Offer("DemoSetup.exe", installer);
            // The hash matches, so the download completes as DemoUpdate.exe: the product name,
            // then Update, then the link's extension.
            var good = Download(new Updater(), LocalCheck("2.1", new Uri(offered).AbsoluteUri, Sha256(offered)), folder);
            Assert.True(good.Started);
            Assert.Equal(Path.Combine(folder, "DemoUpdate.exe"), good.Result.InstallerPath);
            Assert.Equal(installer, File.ReadAllText(good.Result.InstallerPath));

            // Windows runs a downloaded .exe as it is; here the script needs the execute bit.
            Process.Start("chmod", $"+x \"{good.Result.InstallerPath}\"").WaitForExit();
            new Updater().InstallUpdate(good.Result, InstallOptions.Quiet);
            var options = good.Result.InstallerPath + ".options";
            // InstallUpdate does not wait for the script, so this polls up to 100 times, 100 ms
            // apart.
            for (var waited = 0; !File.Exists(options) && waited < 100; waited++)
            {
                Thread.Sleep(100);
            }
            // The file exists as soon as the shell opens the redirect, before echo writes, so a
            // short pause lets the text arrive.
            Thread.Sleep(100);
            Assert.Equal(InstallOptions.Quiet.ToString(), File.ReadAllText(options).Trim());

            File.AppendAllText(good.Result.InstallerPath, "changed");
            // Any change to the downloaded file fails the hash check made before installing.
            Assert.Throws<UnableToInstallUpdateException>(() => new Updater().InstallUpdate(good.Result, InstallOptions.Quiet));

            var other = MonoRun.NewTempDir();
            // A fresh folder keeps the earlier download out of the way; the wrong hash ends in the
            // error event with InvalidHashcodeError.
            var bad = Download(new Updater(), LocalCheck("2.1", new Uri(offered).AbsoluteUri, "00FF"), other);
            Assert.Equal(DownloadErrorCodes.InvalidHashcodeError, bad.Error.DownloadErrorCode);
        }

        [Fact]
        public void AlreadyDownloadedFileCompletesWithoutAJob()
        {
            var offered = Offer("DemoSetup.exe");
            // The file is already in place with the offered content, whose hash the check gives.
            File.Copy(offered, Path.Combine(folder, "DemoUpdate.exe"));
            // A signed link carries a query after the file name; the extension stops before it.
            var done = Download(new Updater(), LocalCheck("2.1", new Uri(offered).AbsoluteUri + "?sig=1", Sha256(offered)), folder);
            // No job is started, yet DownloadCompleted still fires with the existing path.
            Assert.False(done.Started);
            Assert.Equal(Path.Combine(folder, "DemoUpdate.exe"), done.Result.InstallerPath);
        }

        /// <summary>
        /// Walks the background transfer jobs one at a time until Next fetches none, and gives the
        /// state of the first job with the given name.
        /// </summary>
        static BG_JOB_STATE JobState(string name)
        {
            new BackgroundCopyManager5_0Class().EnumJobs(0, out var jobs);
            for (jobs.Next(1, out var job, out var fetched); fetched > 0; jobs.Next(1, out job, out fetched))
            {
                job.GetDisplayName(out var displayName);
                if (displayName == name)
                {
                    job.GetState(out var state);
                    return state;
                }
            }
            // A job that is not found reads as acknowledged, so the cancel check passes whether
            // the job is gone or acknowledged.
            return BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED;
        }

        /// <summary>
        /// A pipe as the offered file keeps the transfer waiting until the test writes it; a shell
        /// writes it, as Mono refuses a second handle on a file it is reading.
        /// </summary>
        string OfferPipe(string name)
        {
            var path = Path.Combine(folder, "offered", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Process.Start("mkfifo", "\"" + path + "\"").WaitForExit();
            return path;
        }

        [Fact]
        public void PauseResumeAndCancelDriveTheJob()
        {
            // The bytes the pipe will carry, kept in a file so their hash can be taken before the
            // transfer starts.
            File.WriteAllText(Path.Combine(folder, "content"), "paused installer");
            var pipe = OfferPipe("PausedSetup.exe");
            var updater = new Updater();
            var response = LocalCheck("2.1", new Uri(pipe).AbsoluteUri, Sha256(Path.Combine(folder, "content")));
            var paused = Download(updater, response, folder, () =>
            {
                updater.PauseDownloadingUpdate();
                // JobState finds this download's job under the name DemoUpdate.
                Assert.Equal(BG_JOB_STATE.BG_JOB_STATE_SUSPENDED, JobState("DemoUpdate"));
                updater.ResumeDownloadingUpdate();
                // The pipe is written only after resume, since the transfer stays waiting on it
                // until then.
                Process.Start("sh", $"-c \"printf 'paused installer' > '{pipe}'\"").WaitForExit();
            });
            Assert.Equal("paused installer", File.ReadAllText(paused.Result.InstallerPath));

            var other = MonoRun.NewTempDir();
            var cancelled = new Updater();
            var raised = false;
            cancelled.DownloadCompleted += (s, e) => raised = true;
            // True: a job starts, since other holds no earlier download.
            Assert.True(cancelled.StartDownloadAsync(new DownloadOptions(other), response).Result);
            cancelled.CancelDownloadingUpdate();
            // After cancel, the job is acknowledged or no longer listed.
            Assert.Equal(BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED, JobState("DemoUpdate"));
            // Opened for reading and writing, the pipe lets a waiting transfer go without blocking.
            Process.Start("sh", $"-c \"exec 3<> '{pipe}'\"").WaitForExit();
            // Gives a late completion time to show up before checking that none did.
            Thread.Sleep(200);
            Assert.False(raised);
            Assert.False(File.Exists(Path.Combine(other, "DemoUpdate.exe")));
        }
    }
}
