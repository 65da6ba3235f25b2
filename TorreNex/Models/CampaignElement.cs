/*
 * SQLite row for one element of a campaign, with its QR flag, image file name and placement
 * guidelines text.
 */
using SQLite;

namespace TorreNex.Models
{
    public class CampaignElement
    {
        [PrimaryKey]
        public int id { get; set; }

        public int campaignid { get; set; }

        public string name { get; set; }

        public bool hasqrcode { get; set; }

        public string imagefilename { get; set; }

        public string placementguidelines { get; set; }
    }
}
