/*
 * SQLite row naming one element of an asset, with a QR code flag.
 */
using SQLite;

namespace TorreNex.Models
{
    public class AssetElement
    {
        [PrimaryKey]
        public int id { get; set; }

        public int assetid { get; set; }

        public string name { get; set; }

        public bool hasqrcode { get; set; }
    }
}
