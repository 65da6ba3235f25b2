/*
 * SKU capture row that stays in SQLite until it is uploaded, with a captured float price; status
 * goes to JSON as the enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using TorreNex.Services.RestResponse;

namespace TorreNex.Models
{
    public class SKUCapture : ISync
    {
        /// <summary>
        /// SQLite assigns this on insert, and upload results are matched back to the row through
        /// it.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? sqliteid { get; set; }

        public int productid { get; set; }

        public int productelementid { get; set; }

        public int storeid { get; set; }

        public string qrcode { get; set; }

        public float price { get; set; }

        public string picture { get; set; }

        public string picturepath { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public SyncResultCode status { get; set; }

        /// <summary>
        /// Shallow copy; the string fields are shared, which does no harm because strings cannot
        /// change.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
