/*
 * Confirmed quantity for a schedule, kept as unparsed text rather than a number.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class ConfirmedQuantity
    {
        [XmlElement(ElementName = "QuantityValue", Namespace = "")]
        public string QuantityValue { get; set; }
    }
}
