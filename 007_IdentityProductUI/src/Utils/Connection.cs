using System.Net.NetworkInformation;
using ObsaDex.Logging;
using NeverTranslateNS;

namespace Identity.Product.UI.Utils
{
    public static class Connection
    {
        /// <summary>
        /// Sends one ping to the vendor host with a 5 second timeout and maps the reply to a yes or
        /// no answer.
        /// </summary>
        public static bool Available()
        {
            using (var ping = new Ping())
            {
                PingReply reply = null;

                try
                {
                    reply = ping.Send(NeverTranslateClass.NeverTranslate("www.vendor.example"), 5000);
                }
                catch (PingException ex)
                {
                    // Connectivity issues are not critical, log and return false
                    Log.Exception(ex);
                }

                // Reply stays null only when Send threw a PingException, which counts as no
                // connection.
                if (reply == null)
                {
                    return false;
                }

                switch (reply.Status)
                {
                    case IPStatus.Success:
                        return true;

                    // A timeout is treated as connected so that slow links are left for later
                    // checks to judge.
                    case IPStatus.TimedOut:
                        // Connectivity issue not specific to an Internet connection, return true to assume the
                        // target lacks ICMP functionality thus allowing the rest of the flow to check slow connections.
                        Log.Warning(NeverTranslateClass.NeverTranslate("Ping timeout, may or may not be due to lack of an Internet connection. Assuming not."));
                        return true;

                    // Every other status, such as an unreachable host, counts as no connection.
                    default:
                        Log.Warning(NeverTranslateClass.NeverTranslate($"Failed to detect Internet connection: status={reply.Status}"));
                        return false;
                }
            }
        }
    }
}
