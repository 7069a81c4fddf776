// Stand-in for the Yoko order webservice, which can't be had here: an HttpListener that takes the
// POST of an order_A2 and answers an order_response_A2 for the customers and EANs it was given.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Misadex.YokoEDI.Stubs
{
    public class YokoWebservice : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string authorization;
        readonly ICollection<string> customers;
        readonly ICollection<string> eans;
        int orderCounter = 700000;

        /// <summary>
        /// Starts listening on the prefix, e.g. http://localhost:8080/, for orders sent with the
        /// given Basic credentials.
        /// </summary>
        public YokoWebservice(string prefix, string username, string password, ICollection<string> customers, ICollection<string> eans)
        {
            authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));
            this.customers = customers;
            this.eans = eans;
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                using (var response = context.Response)
                {
                    if (context.Request.Headers["Authorization"] != authorization)
                    {
                        response.StatusCode = 401;
                        continue;
                    }
                    var order = XDocument.Load(context.Request.InputStream);
                    Console.WriteLine("Order received:\n" + order);
                    var body = Encoding.UTF8.GetBytes(answer(order.Root).ToString());
                    response.ContentType = "text/xml; charset=utf-8";
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }

        /// <summary>
        /// ErrorCode 914 for an unknown customer; else one order number for the order, and for
        /// each line either that number and the confirmed quantity, or ErrorCode 903 for an EAN
        /// not stocked.
        /// </summary>
        XElement answer(XElement order)
        {
            var partyId = (string)order.Element("BuyerParty").Element("PartyID");
            var known = customers.Contains(partyId);
            var reply = new XElement("order_response_A2",
                new XElement("DocumentID", "A2"),
                known ? null : new XElement("ErrorHead", new XElement("ErrorCode", "914")),
                new XElement("CustomerReference", order.Element("CustomerReference").Element("DocumentID")),
                new XElement("BuyerParty", new XElement("PartyID", partyId)));
            if (known)
            {
                var orderNo = Interlocked.Increment(ref orderCounter).ToString();
                foreach (var line in order.Elements("OrderLine"))
                {
                    var ean = (string)line.Descendants("EANUCCArticleID").First();
                    var stocked = eans.Contains(ean);
                    reply.Add(new XElement("OrderLine", line.Element("LineID"),
                        new XElement("OrderedArticle",
                            new XElement("ArticleIdentification", new XElement("EANUCCArticleID", ean)),
                            stocked
                                ? new XElement("OrderReference", new XElement("DocumentID", orderNo))
                                : new XElement("Error", new XElement("ErrorCode", "903")),
                            stocked
                                ? new XElement("ScheduleDetails", new XElement("ConfirmedQuantity", line.Descendants("QuantityValue").First()))
                                : null)));
                }
            }
            return reply;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
