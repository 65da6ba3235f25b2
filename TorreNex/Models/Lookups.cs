/*
 * SQLite table row that holds only a primary key id.
 */
using SQLite;

namespace TorreNex.Models
{
    public class Lookups
    {
        [PrimaryKey]
        public int id { get; set; }
    }
}
