/*
 * Integer-backed user state codes, numbered the same as CompanyStatus.
 */
namespace TorreNex.Models
{
    public enum UserStatus : int
    {
        Inactive = 0,
        Active = 1,
        InProgress = 2
    }
}
