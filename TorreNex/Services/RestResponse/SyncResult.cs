/*
 * Upload outcome for one row, matched back to that row by sqliteid.
 */
namespace TorreNex.Services.RestResponse
{
    public class SyncResult
    {
        public int? sqliteid { get; set; }

        public SyncResultCode syncresultcode { get; set; }
    }
}
