/*
 * Buyer party block of the response; its PartyID is quoted when the customer is reported missing.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class BuyerParty
    {
        [XmlElement(ElementName = "PartyID", Namespace = "")]
        public string PartyID { get; set; }
        [XmlElement(ElementName = "AgencyCode", Namespace = "")]
        public string AgencyCode { get; set; }
    }
}
