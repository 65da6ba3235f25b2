/*
 * SQLite row linking a campaign id to a store, retailer and region id, under its own key.
 */
using SQLite;

namespace TorreNex.Models
{
    public class ElementReconUniverse
    {
        [PrimaryKey]
        public int id { get; set; }

        public int campaignid { get; set; }

        public int storeid { get; set; }

        public int retailerid { get; set; }

        public int regionid { get; set; }
    }
}
