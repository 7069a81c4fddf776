// Starts the stand-ins named in the README and runs until stopped.
using System;
using System.Threading;

namespace Misadex.YokoEDI.Stubs
{
    class Program
    {
        /// <summary>
        /// Stubs.exe &lt;prefix&gt; &lt;username&gt; &lt;password&gt; &lt;customers&gt; &lt;EANs&gt;, the
        /// customers and EANs separated by commas.
        /// </summary>
        static void Main(string[] args)
        {
            new YokoWebservice(args[0], args[1], args[2], args[3].Split(','), args[4].Split(','));
            Console.WriteLine("Yoko webservice stand-in on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
