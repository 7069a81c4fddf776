/*
 * Line-level order reference whose DocumentID SendOrder stores as the order number.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class OrderReference
    {
        [XmlElement(ElementName = "DocumentID", Namespace = "")]
        public string DocumentID { get; set; }
    }
}
