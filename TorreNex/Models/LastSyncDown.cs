/*
 * SQLite row keyed by table name, holding a lastSync time and a hasInitial flag.
 */
using System;
using SQLite;

namespace TorreNex.Models
{
    public class LastSyncDown
    {
        [PrimaryKey]
        public string table { get; set; }

        public DateTime lastSync { get; set; }

        public bool hasInitial { get; set; }
    }
}
