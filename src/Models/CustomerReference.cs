/*
 * Customer reference block of the response, holding one DocumentID element.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class CustomerReference
    {
        [XmlElement(ElementName = "DocumentID", Namespace = "")]
        public string DocumentID { get; set; }
    }
}
