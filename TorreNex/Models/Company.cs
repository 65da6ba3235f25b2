/*
 * SQLite row with an id, a name and a CompanyStatus; CompanyTemplate shows the name.
 */
using SQLite;

namespace TorreNex.Models
{
    public class Company
    {
        [PrimaryKey]
        public int id { get; set; }

        public string name { get; set; }

        public CompanyStatus status { get; set; }
    }
}
