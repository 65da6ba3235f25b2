/*
 * Registration data that GetClient.Register_User sends as the request body; it has no SQLite
 * attributes.
 */
namespace TorreNex.Models
{
    public class NewUser
    {
        public string name { get; set; }

        public string surname { get; set; }

        public string email { get; set; }

        public string password { get; set; }

        public string registrationverificationcode { get; set; }
    }
}
