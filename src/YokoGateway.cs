/*
 * Sends one purchase order from the database to a web service and records the outcome. SendOrder
 * reads the order's item lines with sqlGetPurchLines, fills the orderBody and orderLine templates
 * through generateBody, posts the XML with ApiClient.SendOrder, and then deserializes the reply
 * into OrderResponseA2. Each problem found along the way is appended to emailMessages and usually
 * clears isOk. When isOk is false, the collected messages are mailed as one plain-text email.
 * Otherwise the order header row gets fixed flags and the order ID the service returned.
 */
using Misadex.SyslogClient;
using Misadex.YokoEDI.Models;
using Navision;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
namespace Misadex.YokoEDI
{
    public class YokoGateway
    {
        /// <summary>
        /// Row shape for ExecuteQuery, which maps columns by name, so these property names must
        /// match the aliases in sqlGetPurchLines. generateBody reads only EAN and Qty.
        /// </summary>
        class purchLineRow
        {
            public int LineNo { get; set; }
            public string ItemNo { get; set; }
            public string Description { get; set; }
            public int Qty { get; set; }
            public decimal PurchPrice { get; set; }
            public string EAN { get; set; }
            public string SupplierItemNo { get; set; }
            public string ManufacturerItemNo { get; set; }
        }
        /// <summary>
        /// Request skeleton: [[REF]] takes the order number and [[LINES]] takes the joined line
        /// fragments, while the buyer party values are fixed.
        /// </summary>
        readonly string orderBody = @"<?xml version=""1.0"" encoding=""utf-8""?>
<ew:order_A2 xmlns:ew=""http://www.reifen.net"">
     <DocumentID>A2</DocumentID>
     <Variant>5</Variant>
     <CustomerReference>
          <DocumentID>[[REF]]</DocumentID>
     </CustomerReference>
     <BuyerParty>
          <PartyID>37608</PartyID>
          <AgencyCode>91</AgencyCode>
     </BuyerParty>
     [[LINES]]
</ew:order_A2>
";
        /// <summary>
        /// One fragment per purchase line: [[LINENO]] gets a running count from 1, [[EAN]] and
        /// [[QTY]] come from the row, and the buyer and manufacturer article IDs stay empty.
        /// </summary>
        readonly string orderLine = @"
    <OrderLine>
          <LineID>[[LINENO]]</LineID>
          <OrderedArticle>
               <ArticleIdentification>
                    <BuyersArticleID />
                    <ManufacturersArticleID />
                    <EANUCCArticleID>[[EAN]]</EANUCCArticleID>
               </ArticleIdentification>
               <RequestedQuantity>
                    <QuantityValue>[[QTY]]</QuantityValue>
               </RequestedQuantity>
          </OrderedArticle>
     </OrderLine>";

        /// <summary>
        /// Send a purchase order to the Yoko webservice
        /// </summary>
        /// <param name="username">Yoko webservice username</param>
        /// <param name="password">Yoko webservice password</param>
        /// <param name="endpoint">Yoko webservice endpoint URL</param>
        /// <param name="navOrderNo">The purchase order number in NAV</param>
        public bool SendOrder(string username, string password, string endpoint, string navOrderNo)
        {
            // SyslogSender is set through static members on every call, and the address falls back
            // to a fixed value when the SysLogIpAddress app setting is missing.
            SyslogSender.Hostname = "Misadex.YokoEDI";
            SyslogSender.SysLogIpAddress = ConfigurationManager.AppSettings["SysLogIpAddress"] ?? "192.168.100.7";
            List<string> emailMessages = new List<string>();
            // Holds the raw response body at first and later the order ID taken from it.
            string webserviceOrderNo = string.Empty;
            bool isOk = true;
            string orderBodyXml = string.Empty;

            try
            {
                using (HanseEdiDataContext dataContext = new HanseEdiDataContext())
                {
                    // The first argument fills {0} in the query (the supplier reference type
                    // number) and navOrderNo fills {1}; ExecuteQuery passes both as parameters. An
                    // order with no matching lines produces a body with no OrderLine elements.
                    var purchLines = dataContext.ExecuteQuery<purchLineRow>(sqlGetPurchLines, "84457888", navOrderNo).ToList();
                    orderBodyXml = generateBody(navOrderNo, purchLines);
                }
                // A non-success status throws HttpRequestException, which the outer catch-all
                // handles.
                webserviceOrderNo = ApiClient.SendOrder(orderBodyXml, endpoint, username, password, Encoding.UTF8);
                try
                {
                    // Deserialize throws InvalidOperationException when the reply is not
                    // well-formed or its root is not an un-namespaced order_response_A2; the inner
                    // catch reports that case.
                    var serializer = new XmlSerializer(typeof(OrderResponseA2));
                    using (TextReader reader = new StringReader(webserviceOrderNo))
                    {
                        OrderResponseA2 result = (OrderResponseA2)serializer.Deserialize(reader);
                        // ErrorHead may be absent, so the null-conditional makes this test false
                        // instead of throwing.
                        if (result.ErrorHead?.ErrorCode == "914")
                        {
                            emailMessages.Add("Customer does not exist: " + result.BuyerParty.PartyID);
                            isOk = false;
                        }
                        // Line error codes are trimmed before the comparison, so a padded code
                        // still matches, and each matching line adds its own message.
                        foreach (OrderLine invalidLine in result.OrderLines.Where(p => p.OrderedArticle.Error?.ErrorCode?.Trim() == "903"))
                        {
                            emailMessages.Add("Item does not exist: " + invalidLine.OrderedArticle.ArticleIdentification?.ToString());
                            isOk = false;
                        }
                        if (isOk)
                        {
                            var documentIds = result.OrderLines.Select(p => p.OrderedArticle.OrderReference.DocumentID).Distinct().ToList();
                            if (documentIds.Count > 1)
                            {
                                var orderNosString = string.Join(", ", documentIds);
                                emailMessages.Add("Multiple order IDs received: " + orderNosString);
                                // Long lists are cut to 20 characters: "A1, B2, C3, D4, E5, F6" is
                                // 22 long, so it becomes its first 17 characters plus "...",
                                // giving "A1, B2, C3, D4, E...". isOk stays true, so this value is
                                // still written to the header.
                                webserviceOrderNo = string.IsNullOrEmpty(orderNosString) || orderNosString.Length <= 20 ? orderNosString : orderNosString.Substring(0, 17) + "...";
                            }
                            else
                            {
                                // Single throws InvalidOperationException when the list is empty,
                                // and the catch below handles it.
                                webserviceOrderNo = documentIds.Single();
                            }
                        }
                    }
                }
                catch (InvalidOperationException e)
                {
                    // webserviceOrderNo still holds the raw response at this point, so the email
                    // shows the text that could not be read.
                    emailMessages.Add("Invalid response from webservice: " + webserviceOrderNo + ". Error was: " + e);
                    isOk = false;
                    SyslogSender.Send(SyslogPriorityType.Error, "Invalid response from webservice: " + webserviceOrderNo);
                }
            }
			catch (SoapException e)
            {
                isOk = false;
                // Unlike the other catches, this one puts the request XML in the email.
                emailMessages.Add("Webservice returned error: " + e.Message + ", XML: " + orderBodyXml);
                SyslogSender.Send(SyslogPriorityType.Error, "Webservice returned error: " + e.Message);
            }
            catch (Exception e)
            {
                // Catches everything else, including the HttpRequestException rethrown by
                // ApiClient.SendOrder and database errors. Only the message text goes into the
                // email, while syslog gets the full exception.
                isOk = false;
                emailMessages.Add(e.Message);
                SyslogSender.Send(SyslogPriorityType.Error, "Error calling webservice: " + e);
            }
            if (!isOk)
            {
                using (MailMessage email = new MailMessage())
                {
                    email.From = new MailAddress("sales@tyreshop.example", "Yoko-EDI");
                    email.To.Add(new MailAddress("purchasing@tyreshop.example", "Purchasing"));
                    email.IsBodyHtml = false;
                    email.Subject = @"Yoko-EDI fejl - ordre " + navOrderNo;
                    // The body starts with a line naming the order, followed by every collected
                    // message, one per line.
                    email.Body = "Fejl under afsendelse af ordre " + navOrderNo + "\r\n\r\n";
                    email.Body += string.Join("\r\n", emailMessages);
                    // The SMTP host comes from the SmtpHost app setting, with a fixed fallback.
                    using (SmtpClient smtp = new SmtpClient(ConfigurationManager.AppSettings["SmtpHost"] ?? @"pasmtp.tele.dk"))
                    {
                        smtp.Send(email);
                    }
                }
            }
            else
            {
                // This update runs outside the try blocks, so any failure here, such as Single
                // finding no header or more than one, propagates to the caller.
                using (HanseEdiDataContext dc = new HanseEdiDataContext())
                {
                    var purchHeader = dc.EW_Købshoveds.Single(p => p.Nummer == navOrderNo && p.Bilagstype == 1);
                    purchHeader.OrdreBekræftet = 1;
                    purchHeader.Afsendt = 1;
                    purchHeader.FaktureringsKlar = 1;
                    purchHeader.ForvModtPlacering = 1;
                    purchHeader.OrdreEjAfgivet = 0;
                    purchHeader.OrdreModtager = "EDI";
                    purchHeader.Kreditors_ordrenr_ = webserviceOrderNo.ToUpper();
                    dc.SubmitChanges();
                }
            }
            return isOk;
        }
        /// <summary>
        /// Builds the request text by plain string replacement. Values go in as given, so an empty
        /// EAN (the query's default) yields an empty EANUCCArticleID element.
        /// </summary>
        string generateBody(string navOrderNo, List<purchLineRow> lines)
        {
            var s = orderBody.Replace("[[REF]]", navOrderNo);
            var linesForXml = new List<string>();
            int lineNo = 0;
            foreach (var line in lines)
            {
                lineNo++;
                linesForXml.Add(orderLine.Replace("[[LINENO]]", lineNo.ToString())
                                       .Replace("[[EAN]]", line.EAN)
                                       .Replace("[[QTY]]", line.Qty.ToString()));
            }

            // Fragments are joined with CRLF, and Trim drops the template's trailing line break.
            return s.Replace("[[LINES]]", string.Join("\r\n", linesForXml)).Trim();
        }
        /// <summary>
        /// Selects the order's item lines (Type 2, Bilagstype 1) and looks up one reference of each
        /// kind per item. The EAN comes from type 3 references marked EAN13 and not cancelled, the
        /// supplier item number from type 2 references under {0}, and the manufacturer number from
        /// type 4 references whose type number equals the item's Producent. isnull turns missing
        /// references into empty strings, and Antal is cast to int for Qty.
        /// </summary>
        const string sqlGetPurchLines = @"
;with cteEan as (
	select distinct ref.Varenr_, ref.Varereferencenr_
	from EW$Varereference ref
	where ref.Varereferencetypenr_ = 'EAN13'
	and ref.Varereferencetype = 3
	and ref.[Annuller stregkode] = 0
)
, cteLevVarenr as (
	select distinct ref.Varenr_, ref.Varereferencenr_
	from EW$Varereference ref
	where ref.Varereferencetypenr_ = {0}
	and ref.Varereferencetype = 2
)
, cteProdVarenr as (
	select distinct ref.Varenr_, ref.Varereferencetypenr_, ref.Varereferencenr_
	from EW$Varereference ref
	where ref.Varereferencetype = 4
)
select
 k.Linjenr_ [LineNo],
 k.Nummer [ItemNo],
 k.Beskrivelse [Description],
 cast(k.Antal as int) [Qty],
 cast(k.Købspris as money) [PurchPrice],
 isnull((select top 1 ean.Varereferencenr_ from cteEan ean where ean.Varenr_ = k.Nummer and k.[Type] = 2),'') [EAN],
 isnull((select top 1 levVarenr.Varereferencenr_ from cteLevVarenr levVarenr where levVarenr.Varenr_ = k.Nummer and k.[Type] = 2),'') [SupplierItemNo],
 isnull((select top 1 prodVarenr.Varereferencenr_ from cteProdVarenr prodVarenr where prodVarenr.Varenr_ = k.Nummer and prodVarenr.Varereferencetypenr_ = v.Producent and k.[Type] = 2),'') [ManufacturerItemNo]
from EW$Købslinje k
left outer join EW$Vare v
	on v.Nummer = k.Nummer
where k.Bilagsnr_ = {1}
and k.Bilagstype = 1
and k.[Type] = 2";
    }
}
