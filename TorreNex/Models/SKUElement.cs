/*
 * SQLite row for one product SKU, with its barcode, recommended selling price as a float, and
 * picture.
 */
using SQLite;

namespace TorreNex.Models
{
    public class SKUElement
    {
        [PrimaryKey]
        public int id { get; set; }

        public int productid { get; set; }

        public string name { get; set; }

        public string barcode { get; set; }

        public float recsellingprice { get; set; }

        public string picture { get; set; }
    }
}
