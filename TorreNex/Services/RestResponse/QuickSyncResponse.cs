/*
 * Reply type with no members, so Json.NET ignores every JSON field it reads.
 */
namespace TorreNex.Services.RestResponse
{
    public class QuickSyncResponse
    {
    }
}
