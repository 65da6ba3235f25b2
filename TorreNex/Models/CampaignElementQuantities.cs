/*
 * SQLite row giving the quantity of one campaign element for one region, keyed by its own id.
 */
using SQLite;

namespace TorreNex.Models
{
    public class CampaignElementQuantities
    {
        [PrimaryKey]
        public int id { get; set; }

        public int campaignid { get; set; }

        public int campaignelementid { get; set; }

        public int regionid { get; set; }

        public int quantity { get; set; }
    }
}
