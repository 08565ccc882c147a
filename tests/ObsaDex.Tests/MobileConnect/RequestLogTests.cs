/*
 * Checks request logging from the HTTP filter to the log files. LoggingAgent queues lines and
 * passes them to RequestLogWriter in the background once started, and the writer rotates through
 * numbered files. RequestLogFilter sends one line per request to the agent it gets from
 * GlobalDependencyResolver. The class is its own IServerInfoProvider, so each instance's random
 * application id prefixes its files, and Dispose deletes them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.ServiceModel.Channels;
using System.Threading;
using System.Web.Http.Controllers;
using ObsaDex.MobileConnect;
using ObsaDex.MobileConnect.HttpServer;
using Xunit;

namespace ObsaDex.Tests.MobileConnect
{
    public class RequestLogTests : IServerInfoProvider, IDisposable
    {
        static readonly string LogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ObsaDex\\SOLVOFENConnect\\Logs");
        readonly string appId = "Test" + Guid.NewGuid().ToString("N");

        public string GetApplicationId() => appId;

        /// <summary>
        /// Log files carry the application id and a number counted from 1.
        /// </summary>
        string LogFile(int i) => Path.Combine(LogPath, $"{appId}_Requests{i}.log");

        public void Dispose()
        {
            foreach (var file in Directory.GetFiles(LogPath, appId + "*"))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Polls up to 200 times, 25 ms apart, for about five seconds in all, then asserts once
        /// more so that a timeout fails the test.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(25);
            }
            Assert.True(condition());
        }

        [Fact]
        public void AgentWritesLinesQueuedBeforeAndAfterStart()
        {
            using (var agent = new LoggingAgent(new SystemTaskFactory(), new RequestLogWriter(this, new FileSystem())))
            {
                agent.Log("before start");
                agent.Start();
                // The line queued before Start must still reach file one once the agent runs.
                WaitFor(() => File.Exists(LogFile(1)) && File.ReadAllText(LogFile(1)).Contains("before start"));
                agent.Log("after start");
                // Stop wakes the writer, which drains the queue before it ends.
                agent.Stop();
                WaitFor(() => File.ReadAllText(LogFile(1)).Contains("after start"));
            }
            var lines = File.ReadAllLines(LogFile(1));
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^\[.+ .+\] before start$", lines[0]);
        }

        [Fact]
        public void FullFileMovesToNextAndDeletesTheOneAfterAllFullKeepsFirst()
        {
            // Three files of at most ten characters each: the first write is longer than ten, so
            // file one is full at once.
            var writer = new RequestLogWriter(this, new FileSystem()) { MaxLogFileCount = 3, LogFileMaxSize = 10 };
            writer.Write("first line fills file one");
            // A leftover third file, to see whether the writer clears the file after the one it
            // moves to.
            File.WriteAllText(LogFile(3), "oldest");

            writer.Write("second");
            Assert.Contains("second", File.ReadAllText(LogFile(2)));
            // File one is full, so the line goes to file two, and file three, next in turn, is
            // deleted.
            Assert.False(File.Exists(LogFile(3)));

            File.WriteAllText(LogFile(2), "full file two");
            File.WriteAllText(LogFile(3), "full file three");
            writer.Write("all full");
            Assert.Contains("all full", File.ReadAllText(LogFile(1)));
        }

        class RecordingAgent : ILoggingAgent
        {
            /// <summary>
            /// Keeps logged lines in memory; Start, Stop and Dispose do nothing.
            /// </summary>
            public readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();
            public void Log(string data) => Lines.Add(data);
            public void Start() { }
            public void Stop() { }
            public void Dispose() { }
        }

        [Fact]
        public void FilterLogsOnlyRequestsThatCarryTheEndpoint()
        {
            var agent = new RecordingAgent();
            // The filter reaches its agent only through the resolver, so this one is registered
            // before any request is filtered.
            GlobalDependencyResolver.Instance.Register<ILoggingAgent>(agent);
            var filter = new RequestLogFilter();

            var withEndpoint = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/items");
            withEndpoint.Properties[RemoteEndpointMessageProperty.Name] = new RemoteEndpointMessageProperty("10.1.2.3", 4000);
            filter.OnActionExecuting(new HttpActionContext { ControllerContext = new HttpControllerContext { Request = withEndpoint } });
            // This request has no remote endpoint property and logs nothing.
            filter.OnActionExecuting(new HttpActionContext { ControllerContext = new HttpControllerContext { Request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/") } });

            // A line holds the client address, the method and the full URI, separated by spaces.
            Assert.Equal(new[] { "10.1.2.3 POST http://localhost/api/items" }, agent.Lines.ToArray());
        }
    }
}
