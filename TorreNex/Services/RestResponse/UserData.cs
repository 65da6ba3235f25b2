/*
 * User record and company links carried in InitialResponse.data after login.
 */
using System.Collections.Generic;
using TorreNex.Models;

namespace TorreNex.Services.RestResponse
{
    public class UserData
    {
        public Users userrs { get; set; }

        public List<CompanyUser> companyuserrs { get; set; }
    }
}
