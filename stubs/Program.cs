// Starts the stand-ins named in the README and runs until stopped.
using netDumbster.smtp;
using System;
using System.Configuration;
using System.Net.Configuration;
using System.Threading;

namespace Misadex.YokoEDI.Stubs
{
    class Program
    {
        /// <summary>
        /// Stubs.exe &lt;prefix&gt; &lt;username&gt; &lt;password&gt; &lt;customers&gt; &lt;EANs&gt;, the
        /// customers and EANs separated by commas. The mail relay takes the port of the config's
        /// smtp network setting.
        /// </summary>
        static void Main(string[] args)
        {
            new YokoWebservice(args[0], args[1], args[2], args[3].Split(','), args[4].Split(','));
            Console.WriteLine("Yoko webservice stand-in on " + args[0]);
            var port = ((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).Network.Port;
            using (var relay = SimpleSmtpServer.Start(port))
            {
                relay.MessageReceived += (sender, e) => Console.WriteLine("Mail received:\n" + e.Message.Data);
                Console.WriteLine("Mail relay stand-in on port " + port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
