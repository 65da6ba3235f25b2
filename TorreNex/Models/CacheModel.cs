/*
 * SQLite row holding region, retailer and store ids under a primary key.
 */
using SQLite;

namespace TorreNex.Models
{
    public class CacheModel
    {
        [PrimaryKey]
        public int id { get; set; }

        public int regionid { get; set; }

        public int retailerid { get; set; }

        public int storeid { get; set; }
    }
}
