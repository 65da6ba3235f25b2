/*
 * Integer-backed codes for company state and for company-user approval state.
 */
namespace TorreNex.Models
{
    public enum CompanyStatus : int
    {
        Inactive = 0,
        Active = 1,
        InProgress = 2
    }

    

    public enum CompanyUserApprovalStatus : int
    {
        InProgress = 0,
        Approved = 1,
        Cancelled = 2
    }
}
