/*
 * SQLite table row of regions, holding a primary key id and a name.
 */
using SQLite;

namespace TorreNex.Models
{
    public class Regions
    {
        [PrimaryKey]
        public int id { get; set; }

        public string name { get; set; }
    }
}
