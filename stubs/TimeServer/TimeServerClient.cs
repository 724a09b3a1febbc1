// Stand-in for the network time service that the game asks for the current time before it lets an
// expedition start or finish. The service's address is the setting DOTRIKE_TIME_SERVER (a host name;
// "localhost" when unset). A service on this machine answers with this machine's clock; an address
// that is not this machine cannot be reached here, so it gives no answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TimeServer
{
    public static class TimeServerClient
    {
        public const string SettingName = "DOTRIKE_TIME_SERVER";

        /// <summary>
        /// The service's time, or null when the service cannot be reached.
        /// </summary>
        public static DateTimeOffset? GetTime()
        {
            var host = Environment.GetEnvironmentVariable(SettingName);
            if (string.IsNullOrWhiteSpace(host)) host = "localhost";
            return PointsAtThisMachine(host.Trim()) ? DateTimeOffset.UtcNow : (DateTimeOffset?)null;
        }

        static bool PointsAtThisMachine(string host)
        {
            if (string.Equals(host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)) return true;

            IPAddress[] addresses;
            try
            {
                addresses = Dns.GetHostAddresses(host);
            }
            catch (Exception e) when (e is SocketException || e is ArgumentException)
            {
                return false;
            }

            var own = new HashSet<IPAddress>(NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(x => x.GetIPProperties().UnicastAddresses)
                .Select(x => x.Address));
            return addresses.Any(x => IPAddress.IsLoopback(x) || own.Contains(x));
        }
    }
}
