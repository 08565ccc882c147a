/*
 * Runs a Web API server entirely in memory, with no socket, and logs each request through a
 * registered logging agent. The agent is started and registered globally before any request is
 * sent. A message handler adds a fixed remote endpoint to every request, so the address the log
 * needs is present even without a network connection. After two GET requests and a short pause the
 * agent is stopped, and the log file, whose name begins with the application id, is printed.
 */
using System;
using System.IO;
using System.Net.Http;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using ObsaDex.MobileConnect;
using ObsaDex.MobileConnect.HttpServer;

namespace Examples
{
    /// <summary>
    /// Does the Web API server's part: registers the request log, serves two requests in memory,
    /// and prints the log file.
    /// </summary>
    internal static class MobileConnectExample
    {
        class ServerInfo : IServerInfoProvider
        {
            /// <summary>
            /// This id also begins the log file name read at the end,
            /// MobileConnectExample_Requests1.log.
            /// </summary>
            public string GetApplicationId() => "MobileConnectExample";
        }

        /// <summary>Adds the caller's address as a self-host does.</summary>
        class RemoteEndpointHandler : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // An in-memory HttpServer has no connection to take a caller address from, so this
                // handler sets the property itself before passing each request on.
                request.Properties[RemoteEndpointMessageProperty.Name] = new RemoteEndpointMessageProperty("127.0.0.1", 50123);
                return base.SendAsync(request, cancellationToken);
            }
        }

        public static void Run()
        {
            var serverInfo = new ServerInfo();
            var agent = new LoggingAgent(new SystemTaskFactory(), new RequestLogWriter(serverInfo, new FileSystem()));
            // The agent is registered under ILoggingAgent in the global resolver and started
            // before any request, so it is in place when requests pass through the log filter.
            GlobalDependencyResolver.Instance.Register<ILoggingAgent>(agent);
            agent.Start();

            var config = new HttpConfiguration();
            // With id optional, "/api/devices" maps to Get() and "/api/devices/7" maps to
            // Get(int), which returns "device 7".
            config.Routes.MapHttpRoute("default", "api/{controller}/{id}", new { id = RouteParameter.Optional });
            config.MessageHandlers.Add(new RemoteEndpointHandler());
            using (var client = new HttpClient(new HttpServer(config)))
            {
                Console.WriteLine(client.GetStringAsync("http://localhost/api/devices").Result);
                Console.WriteLine(client.GetStringAsync("http://localhost/api/devices/7").Result);
            }

            // The half-second pause comes before Stop and before the log file is read.
            Thread.Sleep(500);
            agent.Stop();
            var logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ObsaDex\\SOLVOFENConnect\\Logs", "MobileConnectExample_Requests1.log");
            Console.WriteLine("Log " + logFile + ":");
            Console.Write(File.ReadAllText(logFile));
        }
    }

    /// <summary>
    /// RequestLogFilter on the controller applies to both of its actions, so both requests are
    /// logged.
    /// </summary>
    [RequestLogFilter]
    public class DevicesController : ApiController
    {
        public string Get() => "all devices";

        public string Get(int id) => "device " + id;
    }
}
