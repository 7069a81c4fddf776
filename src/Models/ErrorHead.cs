/*
 * Error code holder, used both for the response head and per article.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class ErrorHead
    {
        [XmlElement(ElementName = "ErrorCode", Namespace = "", IsNullable = true)]
        public string ErrorCode { get; set; }
    }
}
