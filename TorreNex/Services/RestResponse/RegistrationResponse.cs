/*
 * Registration reply: a success flag and the server's message.
 */
namespace TorreNex.Services.RestResponse
{
    public class RegistrationResponse
    {
        public bool success { get; set; }

        public string message { get; set; }
    }
}
