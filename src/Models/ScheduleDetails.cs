/*
 * Delivery schedule for a line; DeliveryDate is kept as raw text rather than parsed into a date.
 */
using System.Xml.Serialization;

namespace Misadex.YokoEDI.Models
{
    public class ScheduleDetails
    {
        [XmlElement(ElementName = "DeliveryDate", Namespace = "")]
        public string DeliveryDate { get; set; }
        [XmlElement(ElementName = "ConfirmedQuantity", Namespace = "")]
        public ConfirmedQuantity ConfirmedQuantity { get; set; }
    }
}
