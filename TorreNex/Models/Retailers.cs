/*
 * SQLite table row of retailers, holding a primary key id and a name.
 */
using SQLite;

namespace TorreNex.Models
{
    public class Retailers
    {
        [PrimaryKey]
        public int id { get; set; }

        public string name { get; set; }
    }
}
