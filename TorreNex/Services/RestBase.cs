/*
 * Sends one HTTP request to a given URL and returns the response body as a string. The URL decides
 * the method: status-check URLs become GET requests with a token in the query string, and all
 * other URLs are sent as POST with form-encoded parameters. A NewUser object or a list of capture
 * records can add more form fields. A 200 response returns its body, any other status returns
 * "Error", and an exception returns its message.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreNex.Models;
using Xamarin.Forms;

namespace Torrenex.Services
{
	public class RestBase
	{

		public const string REQUEST_HEADER_ACCEPT = "application/json";
		public const string MSG_ERROR_PREFIX = "Error:";

		public static async Task<string> Request(string URL, List<KeyValuePair<string, string>> Parameters, Object ParamObject)
		{
			try
			{
				using (var client = new HttpClient(new NativeMessageHandler()))
				{
					client.DefaultRequestHeaders.Accept.Clear();
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(REQUEST_HEADER_ACCEPT));

					// For the status URL, Parameters must hold at least one entry, and its first
					// value is added unencoded, e.g. "…get_new_campaign_status" with value "abc"
					// becomes "…get_new_campaign_status?token=abc".
					URL = URL.Contains("get_new_campaign_status") ? URL + "?token=" + Parameters[0].Value : URL;
					var hreq = URL.Contains("get_new_campaign_status") ? new HttpRequestMessage(HttpMethod.Get, URL) : new HttpRequestMessage(HttpMethod.Post, URL);
					if (Parameters != null && !URL.Contains("get_new_campaign_status"))
					{
						hreq.Content = new FormUrlEncodedContent(Parameters);
					}

					var ParamToMerge = "";
					// The type must match exactly, so a subclass goes to the else branch.
					// Parameters must be non-null, and the caller's own list gets these entries
					// added.
					if (ParamObject != null && ParamObject.GetType() == typeof(NewUser))
					{
						var user = ParamObject as NewUser;
						Parameters.Add(new KeyValuePair<string, string>("name", user.name));
						Parameters.Add(new KeyValuePair<string, string>("surname", user.surname));
						Parameters.Add(new KeyValuePair<string, string>("password", user.password));
						Parameters.Add(new KeyValuePair<string, string>("registrationverificationcode", user.registrationverificationcode));
						Parameters.Add(new KeyValuePair<string, string>("email", user.email));

						hreq.Content = new FormUrlEncodedContent(Parameters);
					}
					else if (ParamObject != null)
					{
						var ParamType = ParamObject.GetType();

						// Any other type leaves ParamToMerge empty, so JArray.Parse throws and the
						// catch returns that exception's message.
						if (ParamType.Equals(typeof(List<AssetCapture>)))
						{
							ParamToMerge = JsonConvert.SerializeObject((ParamObject as List<AssetCapture>));
						}

						if (ParamType.Equals(typeof(List<CampaignCapture>)))
						{
							ParamToMerge = JsonConvert.SerializeObject((ParamObject as List<CampaignCapture>));
						}

						if (ParamType.Equals(typeof(List<ElementReconCapture>)))
						{
							ParamToMerge = JsonConvert.SerializeObject((ParamObject as List<ElementReconCapture>));
						}

						if (ParamType.Equals(typeof(List<SKUCapture>)))
						{
							ParamToMerge = JsonConvert.SerializeObject((ParamObject as List<SKUCapture>));
						}

						var json = JArray.Parse(ParamToMerge);
						// The serialized array is sent as a single form field named "elements",
						// next to the caller's parameters.
						Parameters.Add(new KeyValuePair<string, string>("elements", json.ToString()));

						hreq.Content = new FormUrlEncodedContent(Parameters);
					}


					using (var response = await client.SendAsync(hreq))
					{

						// Only an exact 200 counts as success; other 2xx codes fall through to
						// "Error".
						if (response.StatusCode ==
							System.Net.HttpStatusCode.OK)
						{
							using (var content = response.Content)
							{
								var body = await content.ReadAsStringAsync();

								if (body != null)
								{
									return body;
								}
							}
						}

						return "Error";
					}
				}
			}
			catch (Exception ex)
			{
				// The exception text comes back in the same string slot as a body, so callers can
				// tell failure only from its content.
				return ex.Message;
			}
		}
	}
}
