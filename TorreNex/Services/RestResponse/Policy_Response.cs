/*
 * Policy reply wrapping one Content record; data is null when the reply has no data.
 */
using TorreNex.Models;

namespace TorreNex.Services.RestResponse
{
    public class Policy_Response
    {
        public Content data { get; set; }
    }
}
