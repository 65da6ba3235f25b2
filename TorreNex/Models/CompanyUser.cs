/*
 * SQLite row tying a record to a company id, with an approval status.
 */
using SQLite;

namespace TorreNex.Models
{
    public class CompanyUser
    {
        [PrimaryKey]
        public int id { get; set; }

        public int companyid { get; set; }

        public CompanyUserApprovalStatus status { get; set; }
    }
}
