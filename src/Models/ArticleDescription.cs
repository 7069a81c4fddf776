/*
 * XML shape for an article description holding one free-text element.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class ArticleDescription
    {
        [XmlElement]
        public string ArticleDescriptionText { get; set; }
    }
}
