/*
 * Picture waiting for upload, kept in SQLite under its own autoincrement id, while sqliteid is a
 * plain value sent along with the file. GetClient.Put_Picture compares type with capture class
 * names to choose the upload address.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using TorreNex.Services.RestResponse;

namespace TorreNex.Models
{
    public class PictureCaptures : ISync
    {
        [PrimaryKey, AutoIncrement]
        public int? id { get; set; }

        public int? sqliteid { get; set; }

        public string type { get; set; }

        public string category { get; set; }

        public int categoryId { get; set; }

        public string picture { get; set; }

        public string picturepath { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public SyncResultCode status { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
