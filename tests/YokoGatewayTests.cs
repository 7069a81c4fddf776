using Misadex.YokoEDI.Stubs;
using Navision;
using netDumbster.smtp;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Configuration;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Misadex.YokoEDI.Tests
{
    public class YokoGatewayTests
    {
        /// <summary>
        /// Every test binds this same prefix, so each listener has to be disposed before the next
        /// test starts one.
        /// </summary>
        const string endpoint = "http://localhost:18080/";
        static readonly string navPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.ConnectionStrings["Navision"].ConnectionString);
        /// <summary>
        /// A line of order IK104712 sits between the two lines of IK104711, so the results show
        /// whether the query filters by order number. Header fields left out deserialize to 0 or
        /// null.
        /// </summary>
        const string navData = @"<NavData><EW_Købshoveds><EW_Købshoved><Nummer>IK104711</Nummer><Bilagstype>1</Bilagstype></EW_Købshoved></EW_Købshoveds><PurchLines>
<PurchLine><OrderNo>IK104711</OrderNo><LineNo>10000</LineNo><Qty>4</Qty><EAN>5701234000011</EAN></PurchLine>
<PurchLine><OrderNo>IK104712</OrderNo><LineNo>10000</LineNo><Qty>9</Qty><EAN>5701234000035</EAN></PurchLine>
<PurchLine><OrderNo>IK104711</OrderNo><LineNo>20000</LineNo><Qty>2</Qty><EAN>5701234000028</EAN></PurchLine></PurchLines></NavData>";

        public YokoGatewayTests()
        {
            // xUnit builds a new instance for each test, so each test starts from this text even
            // after an earlier test stamped the header.
            File.WriteAllText(navPath, navData);
        }

        static EW_Købshoved header()
        {
            using (var dataContext = new HanseEdiDataContext())
            {
                // Single fails unless the data still holds exactly one header.
                return dataContext.EW_Købshoveds.Single();
            }
        }

        /// <summary>
        /// Answers the first request with the fixed reply.
        /// </summary>
        static HttpListener serve(string reply)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(endpoint);
            listener.Start();
            // Only one request is taken. No status code is set, so the reply goes out as 200 with
            // the given body.
            listener.BeginGetContext(result =>
            {
                using (var response = listener.EndGetContext(result).Response)
                {
                    var body = Encoding.UTF8.GetBytes(reply);
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }, null);
            return listener;
        }

        /// <summary>
        /// Sends the order with the mail relay stand-in listening, checks that it failed, left the
        /// header unchanged and mailed purchasing once, and returns the mail's body.
        /// </summary>
        static string sendFailing(string password)
        {
            using (var relay = SimpleSmtpServer.Start(((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).Network.Port))
            {
                Assert.False(new YokoGateway().SendOrder("yoko", password, endpoint, "IK104711"));
                // An exact text match shows SubmitChanges never ran, because the serializer's
                // output would add an XML declaration and namespace attributes.
                Assert.Equal(navData, File.ReadAllText(navPath));
                var mail = Assert.Single(relay.ReceivedEmail);
                Assert.Equal("purchasing@tyreshop.example", Assert.Single(mail.ToAddresses).Address);
                Assert.Equal("Yoko-EDI fejl - ordre IK104711", mail.Subject);
                return mail.MessageParts[0].BodyData;
            }
        }

        [Fact]
        public void SendOrder_PostsTheOrderAndStampsTheHeader()
        {
            var console = new StringWriter();
            Console.SetOut(console);
            using (new YokoWebservice(endpoint, "yoko", "secret", new[] { "37608" }, new[] { "5701234000011", "5701234000028" }))
            {
                Assert.True(new YokoGateway().SendOrder("yoko", "secret", endpoint, "IK104711"));
            }
            var order = XElement.Parse(Regex.Match(console.ToString(), "<ew:order_A2.*</ew:order_A2>", RegexOptions.Singleline).Value);
            // LineIDs run 1, 2 over IK104711's lines in file order, each carrying its EAN and
            // quantity.
            Assert.Equal(new[] { "1 5701234000011 4", "2 5701234000028 2" },
                order.Elements("OrderLine").Select(p => p.Element("LineID").Value + " " + p.Descendants("EANUCCArticleID").Single().Value + " " + p.Descendants("QuantityValue").Single().Value));
            var stamped = header();
            Assert.Equal(new[] { 1, 1, 1, 1, 0 }, new[] { stamped.OrdreBekræftet, stamped.Afsendt, stamped.FaktureringsKlar, stamped.ForvModtPlacering, stamped.OrdreEjAfgivet });
            Assert.Equal("EDI", stamped.OrdreModtager);
            Assert.Equal("700001", stamped.Kreditors_ordrenr_);
        }

        [Fact]
        public void SendOrder_JoinsSeveralOrderNumbersAndCutsThemAt20Characters()
        {
            var line = "<OrderLine><OrderedArticle><OrderReference><DocumentID>{0}</DocumentID></OrderReference></OrderedArticle></OrderLine>";
            using (serve("<order_response_A2>" + string.Format(line, "ab-101") + string.Format(line, "ab-102") + string.Format(line, "ab-103") + "</order_response_A2>"))
            {
                Assert.True(new YokoGateway().SendOrder("yoko", "secret", endpoint, "IK104711"));
            }
            // The order numbers are uppercased and joined with ", ". That gives "AB-101, AB-102,
            // AB-103", which is 22 characters. It is cut to its first 17 characters plus "...",
            // for 20 in all.
            Assert.Equal("AB-101, AB-102, A...", header().Kreditors_ordrenr_);
        }

        [Theory]
        [InlineData("5701234000011", "Item does not exist: EANUCCArticleID: 5701234000028")]
        [InlineData("", "Item does not exist: EANUCCArticleID: 5701234000011\nItem does not exist: EANUCCArticleID: 5701234000028")]
        public void SendOrder_MailsPurchasingTheItemsNotStocked(string stocked, string expected)
        {
            using (new YokoWebservice(endpoint, "yoko", "secret", new[] { "37608" }, new[] { stocked }))
            {
                Assert.Contains(expected, sendFailing("secret"));
            }
        }

        [Theory]
        [InlineData("", "secret", "Customer does not exist: 37608")]
        [InlineData("37608", "wrong", "401 (Unauthorized)")]
        public void SendOrder_MailsPurchasingWhenTheWebserviceRefuses(string customer, string password, string expected)
        {
            using (new YokoWebservice(endpoint, "yoko", "secret", new[] { customer }, new[] { "5701234000011", "5701234000028" }))
            {
                Assert.Contains(expected, sendFailing(password));
            }
        }

        [Fact]
        public void SendOrder_MailsPurchasingAReplyThatIsNoOrderResponse()
        {
            // The reply parses as XML, but its root is not order_response_A2.
            using (serve("<error>Service unavailable</error>"))
            {
                Assert.Contains("Invalid response from webservice: <error>Service unavailable</error>", sendFailing("secret"));
            }
        }
    }
}
