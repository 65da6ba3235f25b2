/*
 * Groups an asset capture with a store, retailer and region object; it has no SQLite attributes.
 */
namespace TorreNex.Models
{
    public class AssetWrapper
    {
        public AssetCapture capturedAsset { get; set; }

        public Stores store { get; set; }

        public Retailers retailer { get; set; }

        public Regions region { get; set; }
    }
}
