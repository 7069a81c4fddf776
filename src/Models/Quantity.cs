/*
 * Quantity element whose QuantityValue is parsed as a decimal.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class Quantity
    {
        [XmlElement]
        public decimal QuantityValue { get; set; }
    }
}
