/*
 * SQLite row for an element recon project of a campaign; ListItems.UpdateList filters it by
 * companyid, startdate and enddate.
 */
using System;
using SQLite;

namespace TorreNex.Models
{
    public class ElementReconProject
    {
        [PrimaryKey]
        public int id { get; set; }

        public int campaignid { get; set; }

        public string name { get; set; }

        public int companyid { get; set; }

        public DateTime startdate { get; set; }

        public DateTime enddate { get; set; }
    }
}
