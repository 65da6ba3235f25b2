/*
 * Pairs a company with the user's link record to that company.
 */
namespace TorreNex.Models
{
    public class UserCompanyWrapper
    {
        public Company Company { get; set; }

        public CompanyUser CompanyUser { get; set; }
    }
}
