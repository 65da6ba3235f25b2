/*
 * SQLite row naming an element, tied to a campaign by campaignid.
 */
using SQLite;

namespace TorreNex.Models
{
    public class ElementReconElement
    {
        [PrimaryKey]
        public int id { get; set; }

        public int campaignid { get; set; }

        public string name { get; set; }
    }
}
