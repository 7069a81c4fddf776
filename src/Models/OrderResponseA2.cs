/*
 * Root of the service's reply, matching an un-namespaced order_response_A2 element. Each repeated
 * OrderLine element is collected into OrderLines, and ErrorHead carries the head-level code that
 * SendOrder compares with 914. Elements missing from the reply leave their properties unset.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    [XmlRoot(ElementName = "order_response_A2", Namespace = "")]
    public class OrderResponseA2
    {
        [XmlElement(ElementName = "DocumentID", Namespace = "")]
        public string DocumentID { get; set; }
        [XmlElement(ElementName = "Variant", Namespace = "")]
        public string Variant { get; set; }
        [XmlElement(ElementName = "ErrorHead", Namespace = "", IsNullable = true)]
        public ErrorHead ErrorHead { get; set; }
        [XmlElement(ElementName = "CustomerReference", Namespace = "")]
        public CustomerReference CustomerReference { get; set; }
        [XmlElement(ElementName = "BuyerParty", Namespace = "")]
        public BuyerParty BuyerParty { get; set; }
        [XmlElement(ElementName = "OrderLine", Namespace = "")]
        public List<OrderLine> OrderLines { get; set; }
    }
}
