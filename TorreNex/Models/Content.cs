/*
 * SQLite row of typed text; GetClient.GetPolicy reads the privacy policy into one.
 */
using SQLite;

namespace TorreNex.Models
{
    public class Content
    {
        [PrimaryKey]
        public int id { get; set; }

        public string type { get; set; }

        public string content { get; set; }
    }
}
