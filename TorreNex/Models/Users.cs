/*
 * Stored user; GetClient sends the apitoken of DBMethods.GetUser with every call it makes on the
 * user's behalf.
 */
using SQLite;

namespace TorreNex.Models
{
    public class Users
    {
        [PrimaryKey]
        public int id { get; set; }

        public string email { get; set; }

        public string apitoken { get; set; }

        public UserStatus status { get; set; }

        public string passwordhash { get; set; }
    }
}
