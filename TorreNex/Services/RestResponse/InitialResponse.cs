/*
 * Login reply carrying success, message, token and user data; GetClient.Login puts the raw text in
 * message on failure.
 */
namespace TorreNex.Services.RestResponse
{
    public class InitialResponse
    {
        public bool success { get; set; }

        public string message { get; set; }

        public string token { get; set; }

        public UserData data { get; set; }
    }
}
