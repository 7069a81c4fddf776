using System;

namespace Misadex.YokoEDI.Example
{
    class Program
    {
        /// <summary>
        /// Example.exe &lt;username&gt; &lt;password&gt; &lt;endpoint&gt; &lt;NAV order number&gt;: sends
        /// the order and prints what SendOrder returned.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine(new YokoGateway().SendOrder(args[0], args[1], args[2], args[3]));
        }
    }
}
