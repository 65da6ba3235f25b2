/*
 * Integer outcome codes for a sync attempt, including duplicate and connection-error cases.
 */
namespace TorreNex.Services.RestResponse
{
    public enum SyncResultCode : int
    {
        NotSynced = 0,

        Synced = 1,

        Duplicate = 2,

        Error = 3,

        ConnectionError = 4,

        NotExist = 5,

        AllowDuplicate = 6
    }
}
