/*
 * Shape of a syncable record: picture fields, a nullable sqliteid, a status serialized by enum
 * name, and Clone.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TorreNex.Services.RestResponse;

namespace TorreNex.Models
{
    public interface ISync
    {
        string picture { get; set; }

        string picturepath { get; set; }

        int? sqliteid { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        SyncResultCode status { get; set; }

        object Clone();
    }
}
