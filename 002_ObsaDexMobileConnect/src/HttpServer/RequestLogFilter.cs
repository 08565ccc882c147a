/*
 * Writes one log line per Web API action, giving the caller's remote address, the HTTP method and
 * the full request URI, through a shared logging agent. The line is handed over before the action
 * runs, and requests without a remote endpoint property are not logged.
 */
using System.Net.Http;
using System.ServiceModel.Channels;
using System.Web.Http.Filters;

namespace ObsaDex.MobileConnect.HttpServer
{
    public class RequestLogFilter : ActionFilterAttribute
    {
        private readonly ILoggingAgent _loggingAgent;

        /// <summary>
        /// Used when the filter is applied as an attribute; the agent then comes from the global
        /// resolver.
        /// </summary>
        public RequestLogFilter()
            : this(GlobalDependencyResolver.Instance.Resolve<ILoggingAgent>())
        {
        }

        internal RequestLogFilter(ILoggingAgent loggingAgent)
        {
            _loggingAgent = loggingAgent;
        }

        public override void OnActionExecuting(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            if (actionContext.Request.Properties.TryGetValue(RemoteEndpointMessageProperty.Name, out var requestPropertyObject))
            {
                var requestProperty = (RemoteEndpointMessageProperty) requestPropertyObject;
                var method = actionContext.Request.Method.ToString();
                var url = actionContext.Request.RequestUri.ToString();
                _loggingAgent.Log(string.Format("{0} {1} {2}", requestProperty.Address, method, url));
            }
        }
    }
}
