/*
 * One region name with its quantity, both kept as strings.
 */
namespace TorreNex.Models
{
    public class ElementSplit
    {
        public string region { get; set; }

        public string quantity { get; set; }
    }
}
