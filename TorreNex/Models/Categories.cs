/*
 * SQLite table row of categories, holding a primary key id and a name.
 */
using SQLite;

namespace TorreNex.Models
{
    public class Categories
    {
        [PrimaryKey]
        public int id { get; set; }

        public string name { get; set; }
    }
}
