// Stand-in for ModernHttpClient: the platform's own HTTP handler.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
