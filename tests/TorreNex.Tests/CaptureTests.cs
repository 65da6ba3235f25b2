/*
 * Drives the app through its text screens as a signed-in field user, one capture flow per test,
 * and checks each result twice: in the phone's local tables through DBMethods and in the test
 * server's state.json, read straight from disk. The constructor logs in and waits for Main, so
 * every test starts there, and each flow ends by going back to Main and calling RefreshUploads,
 * which taps Refresh and compares both sides. OpenList, Scan and TakePhoto wrap the steps the
 * flows share. Tests in the "server" collection share one server state file, so each instance gets
 * its own random code suffix to keep its captures apart from earlier ones.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Android.Screen;
using Plugin.Connectivity;
using SkiaSharp;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Services.RestResponse;
using Xunit;
using static TorreNex.Tests.TestPhone;

namespace TorreNex.Tests
{
    /// <summary>
    /// The four captures through the app's pages on the phone stand-in, standing beside the seed's
    /// FreshMart Rosebank, then Main's Refresh uploading them with their pictures.
    /// </summary>
    [Collection("server")]
    public class CaptureTests : IDisposable
    {
        /// <summary>
        /// Per-test folder for the photos this class draws; Dispose deletes it with everything in
        /// it.
        /// </summary>
        readonly string home;
        /// <summary>
        /// Eight hex characters of a fresh GUID, new for each test because xUnit builds a new
        /// instance per test; codes such as "FS-" + code then match no row an earlier test left in
        /// state.json, which the lookups by code rely on.
        /// </summary>
        readonly string code = Guid.NewGuid().ToString("N").Substring(0, 8);

        public CaptureTests()
        {
            home = TestPhone.NewFolder("capture");
            CrossConnectivity.Current.IsConnected = true;
            Phone.Start(typeof(TorreNex.Droid.MainActivity));
            // The position is set before login, so the capture pages can preselect the store
            // nearest to it.
            Phone.Do("gps -26.1458 28.0436");
            Do("Email Address:", "thandi@acme.example");
            Do("Password:", "field123");
            Do("(Login)");
            // Blocks until Main's title shows, so each test begins on Main with the login
            // finished.
            Phone.WaitFor("== TorreNex ==");
        }

        public void Dispose()
        {
            Directory.Delete(home, true);
        }

        /// <summary>
        /// Opens a tile on Main, then the company Acme Beverages within it, and returns the screen
        /// text of that company's list.
        /// </summary>
        static string OpenList(string tile)
        {
            Do(tile);
            return Do("Acme Beverages");
        }

        /// <summary>
        /// Taps the button that opens the scanner page, types the code into its Code entry and taps
        /// Scan; the scanner page passes the text on only while it is shown, and the screen that
        /// follows is returned.
        /// </summary>
        static string Scan(string button, string scanned)
        {
            Do(button);
            Do("Code:", scanned);
            return Do("(Scan)");
        }

        /// <summary>
        /// Draws a 64 by 48 teal bitmap and writes it as a JPEG at quality 80 under home, with a
        /// GUID name so two photos never share a file; the recon test also uses it for a capture it
        /// inserts itself.
        /// </summary>
        string Photo()
        {
            string file = Path.Combine(home, Guid.NewGuid().ToString("N") + ".jpg");
            using (var bitmap = new SKBitmap(64, 48))
            {
                bitmap.Erase(SKColors.Teal);
                using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 80))
                    File.WriteAllBytes(file, data.ToArray());
            }
            return file;
        }

        // The camera asks for an image file; photos are taken a second apart, as the app names its
        // photos to the second.
        string TakePhoto()
        {
            Thread.Sleep(1100);
            Assert.Contains("Image file to photograph", Do("(Take Photo)"));
            // Answers the file prompt with a new photo's path and returns the screen that follows.
            return Phone.Do(Photo());
        }

        // Refresh on Main uploads every capture and its picture; the server keeps both.
        static void RefreshUploads<T>(int count, string kind) where T : ISync, new()
        {
            Do("(Refresh)");
            var captures = DBMethods.SelectAll<T>();
            Assert.Equal(count, captures.Count);
            Assert.All(captures, c => Assert.Equal(SyncResultCode.Synced, c.status));
            Assert.Empty(DBMethods.SelectAll<PictureCaptures>());
            // Store saves state.json at the end of every locked call, so the file holds each
            // upload.
            var state = JsonNode.Parse(File.ReadAllText(Path.Combine(ServerFixture.DataFolder, "state.json")));
            // Rows are matched by picture name, and picturefile is set only by PutPicture, which
            // answers 5 unless the capture row was stored first; a match with picturefile shows
            // that both the row and its file arrived.
            foreach (var capture in captures)
                Assert.Contains(state["captures"][kind].AsArray(), r => (string)r["picture"] == capture.picture && r["picturefile"] != null);
        }

        [Fact]
        public void CaptureCampaign_ConfirmContinueReturnsToCapture_DoneReturnsToList_RefreshUploads()
        {
            OpenList("Trade Campaigns");
            string screen = Do("Capture");
            Assert.Contains("== Capture Campaign ==", screen);
            Assert.Contains("Store: FreshMart Rosebank", screen);

            Do("(Select Element)");
            Do("Floor Stand");
            Assert.Contains("QR Code: FS-" + code, Scan("(Scan QR Code)", "FS-" + code));
            TakePhoto();
            screen = Do("(Next)");
            Assert.Contains("== Confirm Capture ==", screen);
            Assert.Contains("FS-" + code, screen);
            Assert.Contains("Placement Captured", Do("(Confirm)"));
            // Continue leaves the capture page ready for another element, with none selected.
            screen = Do("(Continue)");
            Assert.Contains("== Capture Campaign ==", screen);
            Assert.Contains("(Select Element)", screen);

            // The confirm page shows the region of the store chosen here, not of the closest one.
            Do("Region:", "2");
            Do("Store:", "1");
            Do("(Select Element)");
            Do("Shelf Wobbler");
            TakePhoto();
            screen = Do("(Next)");
            Assert.Contains("Pretoria", screen);
            Assert.Contains("FreshMart Menlyn", screen);
            Do("(Confirm)");
            // Done, unlike Continue, goes back to the campaign list, which names the campaign.
            screen = Do("(Done)");
            Assert.Contains("Summer Cola Campaign", screen);
            Assert.DoesNotContain("== Capture Campaign ==", screen);

            Phone.Do("back");
            RefreshUploads<CampaignCapture>(2, "CampaignCapture");
        }

        [Fact]
        public void CaptureNPD_ScannedBarcodeAndChangedPrice_RefreshUploads()
        {
            OpenList("New Products");
            Assert.Contains("Store: FreshMart Rosebank", Do("Capture"));

            string screen = Scan("(Scan Barcode)", "6001234500012");
            Assert.Contains("Cola Zero 500ml", screen);
            Assert.Contains("Price: R12.99", screen);
            Do("(Change Price)");
            // The price entry is in cents: 1499 shows as R14.99, and the stored SKUCapture keeps
            // 14.99.
            Do("Price:", "1499");
            Assert.Contains("Price: R14.99", Do("(OK)"));
            TakePhoto();
            Assert.Contains("The product has been captured.", Do("(Capture)"));
            Phone.Do("1");

            Phone.Do("back");
            RefreshUploads<SKUCapture>(1, "SKUCapture");
            var capture = DBMethods.SelectAll<SKUCapture>().Single();
            Assert.Equal("6001234500012", capture.qrcode);
            Assert.Equal(14.99f, capture.price);
        }

        [Fact]
        public void CaptureAsset_QRCode_SecondCaptureOfTheCodeRefused_RefreshUploads()
        {
            OpenList("Asset Tracking");
            // The same asset and QR code are captured twice; the app stores the first and refuses
            // the second, so Refresh finds a single row.
            for (int i = 0; i < 2; i++)
            {
                Assert.Contains("Store: FreshMart Rosebank", Do("Capture"));
                Do("(Select Asset)");
                Do("Branded Fridge");
                Scan("(Scan QR Code)", "FR-" + code);
                TakePhoto();
                string screen = Do("(Capture)");
                Assert.Contains(i == 0 ? "The asset has been captured." : "This asset has already been captured.", screen);
                Phone.Do("1");
            }
            Phone.Do("back");
            Phone.Do("back");
            RefreshUploads<AssetCapture>(1, "AssetCapture");
        }

        [Fact]
        public void EditAsset_CancelKeepsTheCapture_SaveShowsAndUploadsTheChange()
        {
            OpenList("Asset Tracking");
            Do("Capture");
            Do("(Select Asset)");
            Do("Branded Fridge");
            Scan("(Scan QR Code)", "FR-" + code);
            TakePhoto();
            Do("(Capture)");
            Phone.Do("1");
            Phone.Do("back");
            // The first capture is uploaded before the edits, so the later Refresh sends an edit
            // of a row the server already holds.
            RefreshUploads<AssetCapture>(1, "AssetCapture");

            OpenList("Asset Tracking");
            Do("Edit");
            Do("(Edit Asset)");
            Do("Name:", "Junk");
            // Cancel drops the typed name; the list line still shows the first name and code.
            Assert.Contains("Branded Fridge | Barcode:FR-" + code, Do("(Cancel)"));
            Do("(Edit Asset)");
            Do("Name:", "Branded Fridge Left");
            Do("QR Code:", "FL-" + code);
            Assert.Contains("Branded Fridge Left | Barcode:FL-" + code, Do("(Save)"));
            Phone.Do("back");
            Assert.Contains("Branded Fridge Left | QRCode : FL-" + code, Do("View"));

            Phone.Do("back");
            Phone.Do("back");
            // The edited capture goes up with the same sqliteid and picture, which PutCapture
            // treats as an edit: it overwrites the stored row's fields in place and keeps its
            // picturefile, so no second row appears.
            Do("(Refresh)");
            var capture = DBMethods.SelectAll<AssetCapture>().Single();
            Assert.Equal(SyncResultCode.Synced, capture.status);
            var state = JsonNode.Parse(File.ReadAllText(Path.Combine(ServerFixture.DataFolder, "state.json")));
            Assert.Contains(state["captures"]["AssetCapture"].AsArray(), r => (string)r["name"] == "Branded Fridge Left" && (string)r["qrcode"] == "FL-" + code);
            // The server keeps the edited capture's picture, which View fetches by the new code.
            OpenList("Asset Tracking");
            Do("View");
            Assert.Contains("== Captured Picture ==", Do("Branded Fridge Left"));

            // Saved again unchanged, the re-sent capture is stored already: Synced, still one row, and Log Out goes on.
            Phone.Do("back");
            Phone.Do("back");
            Do("Edit");
            Do("(Edit Asset)");
            Do("(Save)");
            Phone.Do("back");
            Phone.Do("back");
            Do("(Refresh)");
            Assert.Equal(SyncResultCode.Synced, DBMethods.SelectAll<AssetCapture>().Single().status);
            state = JsonNode.Parse(File.ReadAllText(Path.Combine(ServerFixture.DataFolder, "state.json")));
            // An unchanged re-send matches the stored row on userid, sqliteid and picture, so
            // PutCapture adds no row with this code.
            Assert.Single(state["captures"]["AssetCapture"].AsArray(), r => (string)r["qrcode"] == "FL-" + code);
            Do("Log Out");
            Assert.Contains("== Login ==", Do("(Yes)"));
        }

        [Fact]
        public void CaptureRecon_ScannedPlacement_ReconCapturedDoneReturnsToList_RefreshUploads()
        {
            // The placement the recon finds: a floor stand captured in the recon's campaign.
            string photo = Photo();
            // Inserted straight into the local database, with its picture path pointing at a real
            // file under home, so the recon's scan of the same code finds it without a campaign
            // flow first.
            DBMethods.InsertCapture(new CampaignCapture { campaignid = 1, campaignelementid = 2, storeid = 1, qrcode = "FS-" + code, picture = Path.GetFileName(photo), picturepath = photo });

            OpenList("Element Recon");
            // On this list Capture opens the scanner at once, so Scan taps it and the recon page
            // follows the scan.
            string screen = Scan("Capture", "FS-" + code);
            Assert.Contains("== Capture Recon ==", screen);
            Assert.Contains("Element: FS-" + code, screen);
            Assert.Contains("Store: FreshMart Rosebank", screen);
            TakePhoto();
            Assert.Contains("Placement Captured", Do("(Capture)"));
            Assert.Contains("Cola Stand Recon", Do("(Done)"));

            Phone.Do("back");
            // Only the recon capture is counted; the inserted campaign capture is not checked
            // here.
            RefreshUploads<ElementReconCapture>(1, "ElementReconCapture");
            Assert.Equal("FS-" + code, DBMethods.SelectAll<ElementReconCapture>().Single().qrcode);
        }
    }
}
