// Stand-in for the NAV database's LINQ to SQL context, which can't be had here: NAV runs on SQL
// Server. It keeps the purchase headers and lines in an XML file whose path, relative to the
// program's folder, is the connection string named Navision; the SQL text is not run.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Navision
{
    /// <summary>
    /// The NAV data file: the purchase headers, and the purchase lines as the gateway's query
    /// returns them.
    /// </summary>
    public class NavData
    {
        public List<EW_Købshoved> EW_Købshoveds { get; set; }
        public List<PurchLine> PurchLines { get; set; }
    }

    public class EW_Købshoved
    {
        public string Nummer { get; set; }
        public int Bilagstype { get; set; }
        public int OrdreBekræftet { get; set; }
        public int Afsendt { get; set; }
        public int FaktureringsKlar { get; set; }
        public int ForvModtPlacering { get; set; }
        public int OrdreEjAfgivet { get; set; }
        public string OrdreModtager { get; set; }
        public string Kreditors_ordrenr_ { get; set; }
    }

    public class PurchLine
    {
        public string OrderNo { get; set; }
        public int LineNo { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public int Qty { get; set; }
        public decimal PurchPrice { get; set; }
        public string EAN { get; set; }
        public string SupplierItemNo { get; set; }
        public string ManufacturerItemNo { get; set; }
    }

    public class HanseEdiDataContext : IDisposable
    {
        static readonly XmlSerializer serializer = new XmlSerializer(typeof(NavData));
        readonly string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.ConnectionStrings["Navision"].ConnectionString);
        readonly NavData data;

        public HanseEdiDataContext()
        {
            using (var reader = File.OpenText(path))
            {
                data = (NavData)serializer.Deserialize(reader);
            }
        }

        public List<EW_Købshoved> EW_Købshoveds => data.EW_Købshoveds;

        /// <summary>
        /// Returns the lines of the order whose number is the last parameter, each filled into T
        /// by property name.
        /// </summary>
        public IEnumerable<T> ExecuteQuery<T>(string query, params object[] parameters)
        {
            var orderNo = parameters.Last().ToString();
            return data.PurchLines.Where(line => line.OrderNo == orderNo).Select(line =>
            {
                var row = (T)Activator.CreateInstance(typeof(T), true);
                foreach (var property in typeof(PurchLine).GetProperties())
                {
                    typeof(T).GetProperty(property.Name)?.SetValue(row, property.GetValue(line));
                }
                return row;
            }).ToList();
        }

        /// <summary>
        /// Writes the data back to the file.
        /// </summary>
        public void SubmitChanges()
        {
            using (var writer = File.CreateText(path))
            {
                serializer.Serialize(writer, data);
            }
        }

        public void Dispose()
        {
        }
    }
}
