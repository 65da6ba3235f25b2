/*
 * Holds the server endpoint addresses as public static strings, all built by joining one base
 * address with an "api/..." path. It also has two properties that build fresh capture settings on
 * every read. One gives camera options that name each photo after the stored user and the current
 * time. The other gives a barcode scanner page that accepts a fixed set of formats. Callers read a
 * property just before use rather than caching it, so each capture gets its own object.
 */
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Media.Abstractions;
using TorreNex.Views.PopUpPage;
using System;
using System.Collections.Generic;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;


namespace TorreNex.Services
{
    /// <summary>
    /// Web call addresses and per-use capture settings shared across the app.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Every address below is built from this base at type initialisation; it must end with "/"
        /// since the paths are appended without one.
        /// </summary>
        private static string serverAddress = Environment.GetEnvironmentVariable("TORRENEX_SERVER") ?? "https://admin.trackserver.example/";

        public static string GET_TOKEN_REQUEST = serverAddress + "api/get_authtoken";
        public static string GET_COMPANIES = serverAddress + "api/get_user_companies";
        public static string UPDATE_SYNC = serverAddress + "api/put_synced_timestamp";
        public static string DELETE_TIMESTAMP = serverAddress + "api/delete_synced_timestamp";
        public static string QUICK_SYNC = serverAddress + "api/get_change_status";
        public static string GET_POLICY = serverAddress + "api/get_privacy_policy";
        public static string GET_NEW_CAMPAIGN_STATUS = serverAddress + "api/get_new_campaign_status";

        /// <summary>
        /// Capture uploads send the record itself to these paths; the photo files for the same
        /// kinds of capture go to the separate "_file" paths further down.
        /// </summary>
        public static string PUT_CAMPAIGN = serverAddress + "api/put_campaign_capture";
        public static string PUT_ASSET = serverAddress + "api/put_asset_capture";
        public static string PUT_SKU = serverAddress + "api/put_product_capture";
        public static string PUT_ELEMENTRECON = serverAddress + "api/put_elementrecon_capture";
        public static string RESET_PASSWORD = serverAddress + "api/get_new_user_password";
        public static string REGISTER_USER = serverAddress + "api/put_company_user";
        public static string ADD_USER_COMPANY = serverAddress + "api/put_company_user_company";
        public static string GET_COMPANY_USERS = serverAddress + "api/get_company_users";

        /// <summary>
        /// File uploads for photos, one path per capture kind, kept apart from the record paths
        /// above.
        /// </summary>
        public static string PUT_CAMPAIGN_PICTURE = serverAddress + "api/put_campaign_capture_file";
        public static string PUT_ASSET_PICTURE = serverAddress + "api/put_asset_capture_file";
        public static string PUT_PRODUCT_PICTURE = serverAddress + "api/put_product_capture_file";
        public static string PUT_RECON_PICTURE = serverAddress + "api/put_elementrecon_capture_file";

        /// <summary>
        /// Read back captures already stored on the server, one path per capture kind.
        /// </summary>
        public static string GET_CAMPAIGN_CAPTURES = serverAddress + "api/get_campaign_captures";
        public static string GET_ASSET_CAPTURES = serverAddress + "api/get_asset_captures";
        public static string GET_PRODUCT_CAPTURES = serverAddress + "api/get_product_captures";
        public static string GET_RECON_CAPTURES = serverAddress + "api/get_elementrecon_captures";

        /// <summary>
        /// Each project kind has its own group of element, project and store-universe paths, and
        /// the field names do not follow one pattern, so match them by path.
        /// </summary>
        public static string GET_ASSETELEMENTQUANTITIES = serverAddress + "api/get_assetelementquantities";
        public static string GET_ASSETELEMENTS = serverAddress + "api/get_assetelements";
        public static string GET_AssetProject = serverAddress + "api/get_assets";
        public static string GET_ASSETUNIVERSE = serverAddress + "api/get_assets_store_universes";

        public static string GET_CAMPAIGNELEMENTQUANTITIES = serverAddress + "api/get_campaignelementquantities";
        public static string GET_CAMPAIGNELEMENTS = serverAddress + "api/get_campaignelements";
        public static string GET_CAMPAIGNPROJECTS = serverAddress + "api/get_campaigns";
        public static string GET_CAMPAIGNUNIVERSE = serverAddress + "api/get_campaigns_store_universes";

        public static string GET_SKUELEMENTS = serverAddress + "api/get_productelements";
        public static string GET_NPDPROJECTS = serverAddress + "api/get_products";
        public static string GET_NPDUNIVERSE = serverAddress + "api/get_products_store_universes";

        public static string GET_ELEMENTRECONELEMENTS = serverAddress + "api/get_elementrecon_elements";
        public static string GET_ELEMENTRECONPROJECTS = serverAddress + "api/get_elementrecons";
        public static string GET_ELEMENTERECONUNIVERSE = serverAddress + "api/get_elementrecon_store_universes";

        /// <summary>
        /// Reference data shared by all capture kinds; GET_CLOSEST_STORE is the only address here
        /// whose path names a location lookup.
        /// </summary>
        public static string GET_CATEGORIES = serverAddress + "api/get_categories";
        public static string GET_COUNTRIES = serverAddress + "api/get_countries";
        public static string GET_LOOKUPS = serverAddress + "api/get_lookups";
        public static string GET_REGIONS = serverAddress + "api/get_regions";
        public static string GET_RETAILERS = serverAddress + "api/get_retailers";
        public static string GET_STORES = serverAddress + "api/get_stores";
        public static string GET_CLOSEST_STORE = serverAddress + "api/get_closest_store";


        /// <summary>
        /// Single address for sending log entries to the server.
        /// </summary>
        public static string PUT_LOG = serverAddress + "api/put_log";

        /// <summary>
        /// A new options object is built on each read, so each photo gets a name stamped at that
        /// moment.
        /// </summary>
        public static StoreCameraMediaOptions StoreCameraMediaOptions
        {
            get
            {
                StoreCameraMediaOptions storeCameraMediaOptions = new StoreCameraMediaOptions();
                // Directory is a folder name the Media plugin saves photos into, not a full path.
                storeCameraMediaOptions.Directory = "TorrenexImages";
                // A small photo size with CompressionQuality 50, on the plugin's 0 to 100 scale,
                // gives smaller files before upload.
                storeCameraMediaOptions.PhotoSize = PhotoSize.Small;
                storeCameraMediaOptions.CompressionQuality = 50;
                // Needs a stored user; the name prefix is the user id.
                int id = DBMethods.GetUser().id;
                // Name is the user id and local time to the second, e.g. user 42 at 2024-03-05
                // 14:07:09 gives "42-20240305140709"; two shots by one user in the same second
                // share a name.
                storeCameraMediaOptions.Name = id + "-" + DateTime.Now.ToString("yyyyMMddHHmmss");
                // Each read queries the stored user again through DBMethods.GetUser, so the
                // property should be read once per shot and the result reused for that shot.
                return storeCameraMediaOptions;
            }
        }

        

        /// <summary>
        /// Returns a fresh scanner page on each read, since a page can only be pushed once.
        /// </summary>
        public static ZXingScannerPage ZXingScannerPage
        {
            get
            {
                // Initialize ZXing scanner
                var options = new ZXing.Mobile.MobileBarcodeScanningOptions();
                // PossibleFormats limits which formats the scanner reports; a code in a format not
                // added here is not returned as a result.
                var formats = new List<BarcodeFormat>();
                // All_1D is a combined value of ZXing.Net's BarcodeFormat enum, and the lines
                // after it add further formats one by one.
                formats.Add(BarcodeFormat.All_1D);
                formats.Add(BarcodeFormat.QR_CODE);
                formats.Add(BarcodeFormat.IMB);
                formats.Add(BarcodeFormat.ITF);
                formats.Add(BarcodeFormat.MSI); 
                formats.Add(BarcodeFormat.AZTEC);
                formats.Add(BarcodeFormat.DATA_MATRIX);
                formats.Add(BarcodeFormat.CODABAR);
                formats.Add(BarcodeFormat.PDF_417); 
                formats.Add(BarcodeFormat.PLESSEY);
                formats.Add(BarcodeFormat.MAXICODE);
                // Assigning the list after all the adds means the options carry the full set when
                // the page is built.
                options.PossibleFormats = formats;
                // The options go into this page's constructor, so they apply to this page only;
                // the caller pushes the page and handles its scan result.
                return new ZXingScannerPage(options);
            }
        }

    }
}
