/*
 * Pairs a campaign element with a list of region and quantity entries.
 */
using System.Collections.Generic;

namespace TorreNex.Models
{
    public class CampaignViewWrapper
    {
        public CampaignElement Element { get; set; }

        public List<ElementSplit> Regiondetails { get; set; }
    }
}
