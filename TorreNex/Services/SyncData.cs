/*
 * Moves campaign data between the device's local SQLite database and a server. SyncCheck asks the
 * server whether new data exists and prompts the user. After repeated refusals it forces the
 * update, and either way it hands off to SyncDown. SyncDown refuses to run while UnScyncedUpData
 * finds local captures still marked NotSynced; otherwise it downloads a SQL script and applies it
 * in one transaction. SyncUp pushes those pending captures record by record, then hands pictures
 * to SyncPicture. All methods share the static Runtime log and error message, and the busy flags
 * are raised while work runs and cleared on each exit path.
 */
namespace TorreNex.Services
{
    using Acr.UserDialogs;
    using Helper;
    using LocalDB;
    using Models;
    using RestResponse;
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.NetworkInformation;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    /// <summary>
    /// Holds no state of its own; the methods coordinate only through the static Runtime and App
    /// members.
    /// </summary>
    public static class SyncData
    {   
        /// <summary>
        /// Returns true only when a download ran and succeeded; no updates, a declined prompt or a
        /// failed SyncDown all give false.
        /// </summary>
        public static async Task<Boolean> SyncCheck()
        {
            bool hasUpdates = await Client.GetClient.CheckForUpdates();
            if (hasUpdates)
            {
                // The user gets a choice while delayCount is 0 to 4, so after five "Not Now"
                // answers delayCount is 5 and the next check skips the prompt.
                if (App.delayCount > 4)
                {
                    await UserDialogs.Instance.AlertAsync("New campaign data available. This is a mandatory sync. Please wait...", "New Campaign Data", "Ok");
                    // The loading dialog stays up until SyncDown has been awaited, because it is
                    // disposed only when the using block ends.
                    using (UserDialogs.Instance.Loading("Synchronizing..."))
                    {
                        // The counter is reset before the download, so it restarts even if
                        // SyncDown then fails.
                        App.delayCount = 0;
                        return await SyncDown();
                    }
                }
                else
                {
                    // The remaining count is 5 minus delayCount; with delayCount 4 the prompt
                    // shows 1 delay remaining.
                    var answer = await UserDialogs.Instance.ConfirmAsync("New campaign data available. Would you like to update? This will return you to the main screen. (" + (5 - App.delayCount) + " delay(s) remaining.)", "New Campaign Data", "Update", "Not Now");
                    if (answer)
                    {
                        using (UserDialogs.Instance.Loading("Synchronizing..."))
                        {
                            App.delayCount = 0;
                            return await SyncDown();
                        }
                    }
                    else
                    {
                        // Declining only raises the counter and falls through to return false.
                        App.delayCount++;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false without downloading or touching the busy flag when local captures are
        /// still waiting to be uploaded.
        /// </summary>
        public static async Task<Boolean> SyncDown()
        {
            // Keeps the downloaded script from overwriting rows that have not reached the server.
            // UnScyncedUpData also reports true when its own check throws.
            if (UnScyncedUpData())
            {
                return false;
            }
            Runtime.SyncDownBusy = true;

            Runtime.SyncLog += "Entering SyncDown" + System.Environment.NewLine;            

            try
            {
                // The server base comes from the environment variable, or a built-in address when
                // it is unset, and the user's apitoken is appended. A null or empty result means
                // there is nothing to apply.
                var downloadSQL = await Client.GetClient.DownloadFile((System.Environment.GetEnvironmentVariable("TORRENEX_DB_SERVER") ?? "https://admin.fieldsync.example/") + "api/get_latest_db?token=" + DBMethods.GetUser().apitoken, "test.sql");
                if(String.IsNullOrEmpty(downloadSQL))
                {
                    Runtime.SyncDownBusy = false;
                    return false;
                }


                bool success = true;
                // Runs on a thread-pool thread, and all statements share one transaction on the
                // user database.
                await Task.Run(async () =>
                {
                    using (var conn = SqliteDB.UserDBConnection)
                    {
                        conn.BeginTransaction();
                        // The script is cut on the "#LB#" marker. StringSplitOptions.None keeps
                        // empty pieces, so each one is still passed to Execute.
                        foreach (string s in downloadSQL.Split(new string[] { "#LB#" }, StringSplitOptions.None))
                        {
                            try
                            {
                                string sql = s.Replace("#LB#", "");
                                conn.Execute(sql);
                            }
                            catch (Exception ex)
                            {
                                // A failing statement is logged and the loop goes on, so every
                                // failure is recorded, not just the first.
                                Runtime.LastErrorMessage = "Insert Sync Query: " + ex.Message;
                                Runtime.SyncLog += "Execute Query Failed: " + ex.Message + " - " + s + System.Environment.NewLine;
                                success = false;
                            }
                        }

                        // A single failed statement rolls back the whole batch, leaving the local
                        // database as it was before the download.
                        if (success)
                            conn.Commit();
                        else
                            conn.Rollback();
                    }
                }).ConfigureAwait(false);

                // The policy that came down is also kept in the file RegisteredCompanies reads.
                FileIO.WritePolicy("privacy-policy", DBMethods.GetPrivacyPolicy());
                // Returns false when any statement failed, even though the policy file has already
                // been written.
                Runtime.SyncDownBusy = false;
                return success;
            }
            catch (Exception ex)
            {
                // Covers failures from the download, from reading the user or from opening the
                // connection.
                Runtime.SyncDownBusy = false;
                Runtime.SyncLog += "Exception SyncDown: " + ex.Message + System.Environment.NewLine;
                Runtime.LastErrorMessage = "SyncDown: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// True means "there is unsynced local data". On an exception it also answers true, so
        /// SyncDown is blocked when the state cannot be read.
        /// </summary>
        public static Boolean UnScyncedUpData()
        {
            try
            {
                Runtime.SyncLog += "Entering UnScyncedUpData" + System.Environment.NewLine;
                // The four capture tables are loaded in full and filtered in memory, while
                // pictures are fetched by status; pictures are counted in the decision but not in
                // the log.
                var campaignCaptures = DBMethods.SelectAll<CampaignCapture>().FindAll(e => e.status == SyncResultCode.NotSynced);
                var elementCaptures = DBMethods.SelectAll<ElementReconCapture>().FindAll(e => e.status == SyncResultCode.NotSynced);
                var assetCaptures = DBMethods.SelectAll<AssetCapture>().FindAll(e => e.status == SyncResultCode.NotSynced);
                var skuCaptures = DBMethods.SelectAll<SKUCapture>().FindAll(e => e.status == SyncResultCode.NotSynced);
                var pictureCaptures = DBMethods.GetElementsWithStatus<PictureCaptures>(SyncResultCode.NotSynced);

                Runtime.SyncLog += "assetCaptures=" + assetCaptures.Count().ToString() + System.Environment.NewLine;
                Runtime.SyncLog += "campaignCaptures=" + campaignCaptures.Count().ToString() + System.Environment.NewLine;
                Runtime.SyncLog += "elementRecordCaptures=" + elementCaptures.Count().ToString() + System.Environment.NewLine;
                Runtime.SyncLog += "skuCaptures=" + skuCaptures.Count().ToString() + System.Environment.NewLine;
                Runtime.SyncLog += "Exiting UnScyncedUpData" + System.Environment.NewLine;

                // Any one pending item of any of the five kinds is enough to block a download.
                if (assetCaptures.Count() != 0
                    || campaignCaptures.Count() != 0
                    || elementCaptures.Count() != 0
                    || skuCaptures.Count() != 0
                    || pictureCaptures.Count()!=0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Runtime.SyncLog += "Exception UnScyncedUpData: " + ex.Message + System.Environment.NewLine;
                Runtime.LastErrorMessage = "Unsynchronised data. Cannot download new data.";
                return true;
            }
        }

        /// <summary>
        /// Returns true whenever it finishes without an exception, even if some records were
        /// rejected; rejections show up only in LastErrorMessage. The message is cleared at the
        /// start so an earlier error does not linger.
        /// </summary>
        public static async Task<Boolean> SyncUp()
        {
            try
            {
                Runtime.SyncUpBusy = true;
                Runtime.SyncLog += "Entering SyncUp " + System.Environment.NewLine;
                Runtime.LastErrorMessage = "";
                bool success = true;

                // Each record is sent on its own in a one-item list, so one rejection does not
                // stop the rest. The order is campaign, element, asset, SKU, then pictures.
                var campaignCaptures = DBMethods.SelectAll<CampaignCapture>().FindAll(e => e.status == SyncResultCode.NotSynced);
                foreach (CampaignCapture item in campaignCaptures)
                {
                    List<CampaignCapture> CampaignCaptures = new List<CampaignCapture>();
                    CampaignCaptures.Add(item);
                    List<SyncResult> syncResult = await Client.GetClient.Put_Elements<CampaignCapture>(CampaignCaptures);

                    foreach (SyncResult result in syncResult)
                    {
                        if (result.syncresultcode == SyncResultCode.Synced)
                        {
                            // A result whose sqliteid is null throws at Value, and the outer catch
                            // then ends the whole run.
                            Runtime.SyncLog += "Synched " + result.sqliteid.Value.ToString() + System.Environment.NewLine;
                            // The table is reloaded and matched on sqliteid to find the row to
                            // mark Synced.
                            CampaignCapture updateItem = DBMethods.SelectAll<CampaignCapture>().Find(e => e.sqliteid == result.sqliteid);
                            updateItem.status = SyncResultCode.Synced;
                            DBMethods.UpdateSingle<CampaignCapture>(updateItem);
                        }
                        else
                        {
                            // A rejected record keeps its NotSynced status, so the next SyncUp
                            // retries it and, until then, it blocks SyncDown.
                            Runtime.SyncLog += "Not Synched " + result.sqliteid.Value.ToString() + System.Environment.NewLine;
                            success = false;
                        }
                    }
                }

                // Same one-record-per-call pattern as the campaign captures above.
                var elementCaptures = DBMethods.SelectAll<ElementReconCapture>().FindAll(e => e.status == SyncResultCode.NotSynced);
                foreach (ElementReconCapture item in elementCaptures)
                {

                    List<ElementReconCapture> ElementReconCaptures = new List<ElementReconCapture>();
                    ElementReconCaptures.Add(item);
                    List<SyncResult> syncResult = await Client.GetClient.Put_Elements<ElementReconCapture>(ElementReconCaptures);

                    foreach (SyncResult result in syncResult)
                    {
                        if (result.syncresultcode == SyncResultCode.Synced)
                        {
                            Runtime.SyncLog += "Synched " + result.sqliteid.Value.ToString() + System.Environment.NewLine;
                            ElementReconCapture updateItem = DBMethods.SelectAll<ElementReconCapture>().Find(e => e.sqliteid == result.sqliteid);
                            updateItem.status = SyncResultCode.Synced;
                            DBMethods.UpdateSingle<ElementReconCapture>(updateItem);
                        }
                        else
                        {
                            Runtime.SyncLog += "Not Synched " + result.sqliteid.Value.ToString() + System.Environment.NewLine;
                            success = false;
                        }
                    }
                }

                // Same one-record-per-call pattern, applied to asset captures.
                var assetCaptures = DBMethods.SelectAll<AssetCapture>().FindAll(e => e.status == SyncResultCode.NotSynced);
                foreach (AssetCapture item in assetCaptures)
                {

                    List<AssetCapture> AssetCaptures = new List<AssetCapture>();
                    AssetCaptures.Add(item);
                    List<SyncResult> syncResult = await Client.GetClient.Put_Elements<AssetCapture>(AssetCaptures);

                    foreach (SyncResult result in syncResult)
                    {
                        if (result.syncresultcode == SyncResultCode.Synced)
                        {
                            Runtime.SyncLog += "Synched " + result.sqliteid.Value.ToString() + System.Environment.NewLine;
                            AssetCapture updateItem = DBMethods.SelectAll<AssetCapture>().Find(e => e.sqliteid == result.sqliteid);
                            updateItem.status = SyncResultCode.Synced;
                            DBMethods.UpdateSingle<AssetCapture>(updateItem);
                        }
                        else
                        {
                            Runtime.SyncLog += "Not Synched " + result.sqliteid.Value.ToString() + System.Environment.NewLine;
                            success = false;
                        }
                    }
                }

                // Same one-record-per-call pattern, applied to SKU captures.
                var skuCaptures = DBMethods.SelectAll<SKUCapture>().FindAll(e => e.status == SyncResultCode.NotSynced);
                foreach (SKUCapture item in skuCaptures)
                {

                    List<SKUCapture> SKUCaptures = new List<SKUCapture>();
                    SKUCaptures.Add(item);
                    List<SyncResult> syncResult = await Client.GetClient.Put_Elements<SKUCapture>(SKUCaptures);

                    foreach (SyncResult result in syncResult)
                    {
                        if (result.syncresultcode == SyncResultCode.Synced)
                        {
                            Runtime.SyncLog += "Synched " + result.sqliteid.Value.ToString() + System.Environment.NewLine;
                            SKUCapture updateItem = DBMethods.SelectAll<SKUCapture>().Find(e => e.sqliteid == result.sqliteid);
                            updateItem.status = SyncResultCode.Synced;
                            DBMethods.UpdateSingle<SKUCapture>(updateItem);
                        }
                        else
                        {
                            Runtime.SyncLog += "Not Synched " + result.sqliteid.Value.ToString() + System.Environment.NewLine;
                            success = false;
                        }
                    }
                }

                // Pictures are sent only after all capture records have been tried.
                var pictures = DBMethods.GetElementsWithStatus<PictureCaptures>(SyncResultCode.NotSynced);
                if (pictures != null && pictures.Count > 0)
                {
                    if (!await SyncPicture(pictures))
                        success = false;
                }
          

                Runtime.SyncLog += "Exiting SyncUp " + System.Environment.NewLine;
                if (!success)
                {
                    // Because the method still returns true, callers have to read LastErrorMessage
                    // to learn about partial failure.
                    Runtime.LastErrorMessage = "All data synced to the server, however some records contained problems. Please check the server log.";
                }

                Runtime.SyncUpBusy = false;
                // The log is uploaded after the busy flag is cleared. SyncLog is only ever
                // appended to here, so each upload carries everything logged so far.
                await Client.GetClient.Put_Log(Runtime.SyncLog);
                return true;
            }
            catch (Exception ex)
            {
                // The log is still sent on failure, and the method falls through to return false.
                Runtime.SyncLog += "Exception SyncUp: " + ex.Message + System.Environment.NewLine;
                Runtime.LastErrorMessage = "SyncUp: " + ex.Message ;
                Runtime.SyncUpBusy = false;
                await Client.GetClient.Put_Log(Runtime.SyncLog);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when every picture was either accepted or reported by the server as
        /// not existing.
        /// </summary>
        private static async Task<bool> SyncPicture(List<PictureCaptures> pictures)
        {
            try
            {
                if (pictures == null || pictures.Count == 0)
                { return true; }

                bool synced = true;

                foreach (PictureCaptures picture in pictures)
                {
                    Runtime.SyncLog += "SyncPicture " + picture.picturepath + System.Environment.NewLine;
                    var streamContent = await PictureUpload.GetPictureData(picture);
                    SyncResultCode syncResult = await Client.GetClient.Put_Picture(picture, streamContent);
                    // NotExist is handled like success: the audit rows and the image file are
                    // removed, so that picture is not tried again.
                    if (syncResult == SyncResultCode.Synced || syncResult == SyncResultCode.NotExist)
                    {
                        Runtime.SyncLog += "SyncPicture Success";
                        DBMethods.DeletePictureAudits(picture);
                        // The platform-specific delete implementation is resolved through
                        // DependencyService.
                        DependencyService.Get<IDeleteImage>().Delete(picture.picturepath);
                    }
                    else { Runtime.SyncLog += "SyncPicture Failed"; synced = false; }
                }
                // Failed pictures keep their status and files, so the next SyncUp picks them up
                // again.
                return synced;
            }
            catch (Exception ex)
            {
                // An exception stops the loop partway through. Pictures already handled stay
                // deleted, and nothing is added to SyncLog here.
                Runtime.LastErrorMessage = "SyncPicture Exception: " + ex.Message;
                return false;
            }
        }
    }
}
