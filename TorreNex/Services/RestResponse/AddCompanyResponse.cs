/*
 * Reply to adding a company: a success flag and the server message that AddCompany shows.
 */
namespace TorreNex.Services.RestResponse
{
    public class AddCompanyResponse
    {
        public bool success { get; set; }

        public string message { get; set; }
    }
}
