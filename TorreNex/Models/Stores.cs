/*
 * SQLite row for a store, with retailer and region ids and its GPS position in degrees;
 * GetClosestStoreM returns one.
 */
using SQLite;

namespace TorreNex.Models
{
    public class Stores
    {
        [PrimaryKey]
        public int id { get; set; }

        public string name { get; set; }

        public int retailerid { get; set; }

        public int regionid { get; set; }

        public double gpslat { get; set; }

        public double gpslng { get; set; }
    }
}
