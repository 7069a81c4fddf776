/*
 * Article block of a response line, grouping identification, order reference, line error and
 * schedule. OrderedQuantity must parse as a decimal, or deserialization fails.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class OrderedArticle
    {
        [XmlElement]
        public ArticleIdentification ArticleIdentification { get; set; }
        [XmlElement]
        public ArticleDescription ArticleDescription { get; set; }
        [XmlElement]
        public OrderReference OrderReference { get; set; }
        [XmlElement("Error")]
        public ErrorHead Error { get; set; }
        [XmlElement]
        public ScheduleDetails ScheduleDetails { get; set; }
        [XmlElement]
        public Quantity OrderedQuantity { get; set; }

    }
}
