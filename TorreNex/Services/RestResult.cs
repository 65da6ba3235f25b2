/*
 * Shape of a server reply: token, success flag, message and user data.
 */
using TorreNex.Models;

namespace Torrenex.Services
{
	public class RestResult
	{
		public string token { get; set; }

		public Users data { get; set; }

		public bool success { get; set; }

		public string message { get; set; }
	}
}
