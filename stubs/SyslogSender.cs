// Stand-in for the syslog client library Misadex.SyslogClient, which can't be had here: it sends
// each message as one syslog (RFC 3164) datagram over UDP to port 514 of SysLogIpAddress.
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;

namespace Misadex.SyslogClient
{
    /// <summary>
    /// The syslog severities, in the order of their codes.
    /// </summary>
    public enum SyslogPriorityType
    {
        Emergency,
        Alert,
        Critical,
        Error,
        Warning,
        Notice,
        Informational,
        Debug
    }

    public static class SyslogSender
    {
        public static string Hostname { get; set; }
        public static string SysLogIpAddress { get; set; }

        /// <summary>
        /// Sends the message with the user-level facility and the given severity.
        /// </summary>
        public static void Send(SyslogPriorityType priority, string message)
        {
            var now = DateTime.Now;
            // RFC 3164: <PRI>Mmm dd hh:mm:ss HOSTNAME MSG, the day padded with a space.
            var packet = Encoding.UTF8.GetBytes("<" + (8 + (int)priority) + ">"
                + now.ToString("MMM", CultureInfo.InvariantCulture) + " " + now.Day.ToString().PadLeft(2) + " "
                + now.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + " " + Hostname + " " + message);
            using (var client = new UdpClient())
            {
                client.Send(packet, packet.Length, SysLogIpAddress, 514);
            }
        }
    }
}
