/*
 * Article identifiers read from a response line, with a ToString that builds the short label used
 * in item-not-found messages.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class ArticleIdentification
    {
        [XmlElement(ElementName = "ManufacturersArticleID", Namespace = "")]
        public string ManufacturersArticleID { get; set; }
        [XmlElement(ElementName = "EANUCCArticleID", Namespace = "")]
        public string EANUCCArticleID { get; set; }
        [XmlElement(ElementName = "ArticleDescriptionText", Namespace = "")]
        public string ArticleDescriptionText { get; set; }

        public override string ToString()
        {
            var result = string.Empty;
            if (!string.IsNullOrWhiteSpace(ManufacturersArticleID))
            {
                result += "ManufacturersArticleID: " + ManufacturersArticleID + ", ";
            }
            if (!string.IsNullOrWhiteSpace(EANUCCArticleID))
            {
                result += "EANUCCArticleID: " + EANUCCArticleID + ", ";
            }
            if (!string.IsNullOrWhiteSpace(ArticleDescriptionText))
            {
                result += "ArticleDescriptionText: " + ArticleDescriptionText + ", ";
            }
            // Only non-blank fields are added, each followed by ", "; Trim and then TrimEnd(',')
            // remove the last separator. So a lone ManufacturersArticleID "M1" gives
            // "ManufacturersArticleID: M1", and all-blank fields give an empty string.
            return result.Trim().TrimEnd(',');
        }
    }
}
