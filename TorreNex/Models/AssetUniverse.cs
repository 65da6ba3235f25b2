/*
 * SQLite row linking an asset id to a store, retailer and region id.
 */
using SQLite;

namespace TorreNex.Models
{
    public class AssetUniverse
    {
        [PrimaryKey]
        public int id { get; set; }

        public int assetid { get; set; }

        public int storeid { get; set; }

        public int retailerid { get; set; }

        public int regionid { get; set; }
    }
}
