/*
 * One response order line; SendOrder checks its OrderedArticle for a line error code and reads the
 * order reference from it.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class OrderLine
    {
        [XmlElement(ElementName = "LineID", Namespace = "")]
        public string LineID { get; set; }
        [XmlElement(ElementName = "SuppliersOrderLineID", Namespace = "")]
        public string SuppliersOrderLineID { get; set; }
        [XmlElement(ElementName = "OrderedArticle", Namespace = "")]
        public OrderedArticle OrderedArticle { get; set; }
    }
}
