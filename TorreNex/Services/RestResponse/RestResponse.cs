/*
 * Generic reply type that declares no members of its own.
 */
namespace TorreNex.Services.RestResponse
{
    public class RestResponse<T>
    {
    }
}
