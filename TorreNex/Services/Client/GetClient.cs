/*
 * Wraps each server call. Form builds the form fields, RestBase.Request sends them along with an
 * optional body, and Read turns the returned text into a typed reply. Read falls back to a given
 * value when the text fails as JSON or is JSON null. Calls made for the user read the token from
 * the stored user at call time. Uploads check connectivity first, and on failure they return
 * results that mirror the sent elements by sqliteid. Pictures and plain downloads skip RestBase
 * and use their own HttpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Globalization;
using System.Threading.Tasks;
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Torrenex.Services;
using TorreNex.Helper;
using TorreNex.Models;
using TorreNex.Services.RestResponse;
using Xamarin.Forms;

namespace TorreNex.Services.Client
{
    /// <summary>
    /// Calls the server at the Constants addresses. Calls made on behalf of the stored user send
    /// its apitoken as "token"; a reply that is not the expected JSON gives the fallback value.
    /// </summary>
    public static class GetClient
    {
        public static async Task<InitialResponse> Login(string email, string password)
        {
            // When the reply is not an InitialResponse, the raw text is kept as the message and
            // success is false.
            var result = await RestBase.Request(Constants.GET_TOKEN_REQUEST, Form("email", email, "password", password), null);
            return Read(result, new InitialResponse { success = false, message = result });
        }

        /// <summary>
        /// Also keeps the policy in the "privacy-policy" file that RegisteredCompanies reads.
        /// </summary>
        public static async Task<Policy_Response> GetPolicy()
        {
            // A reply without data gives an empty Policy_Response, so data may be null here; the
            // file is written only when there is content.
            var policy = Read(await RestBase.Request(Constants.GET_POLICY, null, null), new Policy_Response());
            if (policy.data != null && policy.data.content != null)
                FileIO.WritePolicy("privacy-policy", policy.data.content);
            return policy;
        }

        public static async Task<RegistrationResponse> Register_User(NewUser _newUser)
        {
            // The NewUser goes as the body with an empty form; no token is sent.
            var result = await RestBase.Request(Constants.REGISTER_USER, new List<KeyValuePair<string, string>>(), _newUser);
            return Read(result, new RegistrationResponse { success = false, message = result });
        }

        public static async Task<AddCompanyResponse> AddUserCompany(string _companyCode)
        {
            // Token reads the stored user, so a user must be stored before this call.
            var result = await RestBase.Request(Constants.ADD_USER_COMPANY, Form("token", Token, "registrationverificationcode", _companyCode), null);
            return Read(result, new AddCompanyResponse { success = false, message = result });
        }

        public static async Task<RestResult> PasswordReset(string email)
        {
            var result = await RestBase.Request(Constants.RESET_PASSWORD, Form("email", email), null);
            return Read(result, new RestResult { success = false, message = result });
        }

        /// <summary>
        /// True when the server has new campaign data for the user; false offline or on failure.
        /// </summary>
        public static async Task<Boolean> CheckForUpdates()
        {
            if (!CrossConnectivity.Current.IsConnected)
                return false;
            var result = await RestBase.Request(Constants.GET_NEW_CAMPAIGN_STATUS, Form("token", Token), null);
            // Example: {"data": true} gives true. A reply that is not a JSON object, or whose data
            // is missing or null, gives false.
            return (bool?)Read<JObject>(result, null)?["data"] ?? false;
        }

        /// <summary>
        /// Uploads to the address of the capture type; without an answer every element gets
        /// ConnectionError (offline) or Error.
        /// </summary>
        public static async Task<List<SyncResult>> Put_Elements<T>(List<T> elements) where T : ISync
        {
            if (!CrossConnectivity.Current.IsConnected)
                return Results(elements, SyncResultCode.ConnectionError);

            // The address is picked from T; every ISync type other than the first three goes to
            // PUT_ELEMENTRECON.
            string url = typeof(T) == typeof(AssetCapture) ? Constants.PUT_ASSET
                : typeof(T) == typeof(CampaignCapture) ? Constants.PUT_CAMPAIGN
                : typeof(T) == typeof(SKUCapture) ? Constants.PUT_SKU
                : Constants.PUT_ELEMENTRECON;
            // The whole list goes in one request. The fallback results carry each element's
            // sqliteid, so the caller can still match them to rows.
            var result = await RestBase.Request(url, Form("token", Token), elements);
            return Read(result, Results(elements, SyncResultCode.Error));
        }

        public static async Task<List<SyncResult>> Put_Log(string log)
        {
            if (!CrossConnectivity.Current.IsConnected)
                return new List<SyncResult>();
            // Offline, the log is not sent and an empty list comes back; the log text travels as a
            // form field.
            return Read(await RestBase.Request(Constants.PUT_LOG, Form("token", Token, "log", log), null), new List<SyncResult>());
        }

        /// <summary>
        /// Sends the image with the picture's fields as multipart form data to the picture address
        /// of its capture type.
        /// </summary>
        public static async Task<SyncResultCode> Put_Picture(PictureCaptures picture, StreamContent image)
        {
            if (!CrossConnectivity.Current.IsConnected)
                return SyncResultCode.ConnectionError;

            // picture.type holds a capture class name, such as "AssetCapture"; any other value
            // goes to PUT_RECON_PICTURE.
            string url = picture.type == typeof(AssetCapture).Name ? Constants.PUT_ASSET_PICTURE
                : picture.type == typeof(CampaignCapture).Name ? Constants.PUT_CAMPAIGN_PICTURE
                : picture.type == typeof(SKUCapture).Name ? Constants.PUT_PRODUCT_PICTURE
                : Constants.PUT_RECON_PICTURE;
            try
            {
                using (var client = new HttpClient(new NativeMessageHandler()))
                using (var content = new MultipartFormDataContent())
                {
                    // Null values become "" because StringContent does not accept null; a null
                    // sqliteid already gives "" through Nullable.ToString.
                    foreach (var field in Form("token", Token, "sqliteid", picture.sqliteid.ToString(), "type", picture.type,
                        "category", picture.category, "categoryId", picture.categoryId.ToString(), "picture", picture.picture))
                        content.Add(new StringContent(field.Value ?? ""), field.Key);
                    // Once added, the image is disposed with content by the using block, so the
                    // caller cannot reuse its StreamContent afterwards. The part name is the file
                    // name of picturepath; for example, a path ending in img1.jpg sends img1.jpg.
                    content.Add(image, "file", Path.GetFileName(picture.picturepath));

                    using (var response = await client.PostAsync(url, content))
                    {
                        // Every status other than 200 counts as Error, other 2xx codes included. A
                        // 200 reply is read as one SyncResult, and as Error if that fails.
                        if (response.StatusCode != System.Net.HttpStatusCode.OK)
                            return SyncResultCode.Error;
                        return Read(await response.Content.ReadAsStringAsync(), new SyncResult { syncresultcode = SyncResultCode.Error }).syncresultcode;
                    }
                }
            }
            catch (Exception)
            {
                // Network and other exceptions become Error here instead of reaching the caller.
                return SyncResultCode.Error;
            }
        }

        /// <summary>
        /// The store of the project's universe closest to the position, or null when there is none
        /// or no answer.
        /// </summary>
        public static async Task<Stores> GetClosestStoreM(double lat, double lng, Type universe, int projectId)
        {
            if (!CrossConnectivity.Current.IsConnected)
                return null;
            // Invariant culture makes a device with a comma locale still send 51.5, not 51,5;
            // universe is sent as the type name, such as "CampaignUniverse".
            var result = await RestBase.Request(Constants.GET_CLOSEST_STORE, Form("token", Token, "universe", universe.Name, "projectid", projectId.ToString(),
                "lat", lat.ToString(CultureInfo.InvariantCulture), "lng", lng.ToString(CultureInfo.InvariantCulture)), null);
            return Read<Stores>(result, null);
        }

        /// <summary>
        /// Saves the picture of the asset capture to a local file and returns its path; empty when
        /// the server has none.
        /// </summary>
        public static async Task<string> Get_Asset_Picture(string elementId, string qrCode = "")
        {
            // There is no connectivity check here; the result rests only on what RestBase.Request
            // returns.
            var result = Read<JObject>(await RestBase.Request(Constants.GET_ASSET_CAPTURES, Form("token", Token, "elementid", elementId, "qrcode", qrCode), null), null);
            // The result stays empty unless success is exactly true and data is a non-empty
            // string.
            if (result == null || (bool?)result["success"] != true || string.IsNullOrEmpty((string)result["data"]))
                return "";
            // The file name depends only on elementId, so a later download for the same element
            // overwrites the file, whatever its qrCode.
            var path = DependencyService.Get<IHelper>().FilePath("asset-picture-" + elementId + ".jpg");
            // data is read as base64 bytes; malformed base64 makes Convert throw FormatException
            // to the caller.
            File.WriteAllBytes(path, Convert.FromBase64String((string)result["data"]));
            return path;
        }

        /// <summary>
        /// GETs the url and keeps the text in the named file; null offline or on failure.
        /// </summary>
        public static async Task<string> DownloadFile(string url, string filename)
        {
            if (!CrossConnectivity.Current.IsConnected)
                return null;
            try
            {
                using (var client = new HttpClient(new NativeMessageHandler()))
                using (var response = await client.GetAsync(url))
                {
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                        return null;
                    var text = await response.Content.ReadAsStringAsync();
                    // Any earlier text in the file is replaced, and the same text is returned.
                    File.WriteAllText(DependencyService.Get<IHelper>().FilePath(filename), text);
                    return text;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Read from the database on each access, so a call always sends the token of the user
        /// stored at that moment.
        /// </summary>
        private static string Token => DBMethods.GetUser().apitoken;

        private static List<KeyValuePair<string, string>> Form(params string[] namesAndValues)
        {
            var form = new List<KeyValuePair<string, string>>();
            // The arguments pair up as name and value, so the count must be even; for example,
            // Form("email", e, "password", p) gives two fields.
            for (int i = 0; i < namesAndValues.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(namesAndValues[i], namesAndValues[i + 1]));
            return form;
        }

        private static List<SyncResult> Results<T>(List<T> elements, SyncResultCode code) where T : ISync
        {
            // One result per element, in the same order, each keeping that element's sqliteid.
            return elements.Select(e => new SyncResult { sqliteid = e.sqliteid, syncresultcode = code }).ToList();
        }

        private static T Read<T>(string json, T fallback)
        {
            try
            {
                // The text "null" deserializes to null, which also gives the fallback. Only
                // JsonException is caught, so other exceptions pass to the caller.
                return JsonConvert.DeserializeObject<T>(json) ?? fallback;
            }
            catch (JsonException)
            {
                return fallback;
            }
        }
    }
}
