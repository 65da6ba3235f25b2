/*
 * SQLite row linking a product id to a store, retailer and region id.
 */
using SQLite;

namespace TorreNex.Models
{
    public class NPDUniverse
    {
        [PrimaryKey]
        public int id { get; set; }

        public int productid { get; set; }

        public int storeid { get; set; }

        public int retailerid { get; set; }

        public int regionid { get; set; }
    }
}
