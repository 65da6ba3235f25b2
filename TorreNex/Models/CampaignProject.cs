/*
 * SQLite row for a campaign project; ListItems.UpdateList treats it as active when today lies
 * between startdate and enddate.
 */
using System;
using SQLite;

namespace TorreNex.Models
{
    public class CampaignProject
    {
        [PrimaryKey]
        public int id { get; set; }

        public string name { get; set; }

        public int companyid { get; set; }

        public int categoryid { get; set; }

        public DateTime startdate { get; set; }

        public DateTime enddate { get; set; }
    }
}
