/*
 * Drives the app's screens through Phone's text interface. Each test gets a new folder, starts
 * MainActivity, logs in as the seed user and waits for the home screen. Tap finds the "[N] text"
 * label in the current screen text, sends N and returns the next screen. Open chains a tile, the
 * Acme Beverages entry and an optional view button. The tests check which projects each tile
 * lists, that refreshing picks up rows stored after opening, the campaign, product, asset and
 * recon view pages, and the recon scan alert, using the server's seed data plus rows inserted
 * through DBMethods.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Android.Screen;
using TorreNex.Models;
using TorreNex.Services;
using Xunit;

namespace TorreNex.Tests
{
    /// <summary>
    /// The project lists and view pages, through the phone's screen, each test on a fresh phone
    /// folder with the seed's active user logged in.
    /// </summary>
    [Collection("server")]
    public class ListTests
    {
        /// <summary>
        /// This field initializer runs before the constructor, so the folder exists before the
        /// phone starts. The tests also write photos into it.
        /// </summary>
        readonly string home = TestPhone.NewFolder("lists");

        public ListTests()
        {
            Phone.Start(typeof(TorreNex.Droid.MainActivity));
            // These calls fill in the email and password items, tap item 3, then block until the
            // home screen's Asset Tracking tile appears.
            Phone.Do("1 thandi@acme.example");
            Phone.Do("2 field123");
            Phone.Do("3");
            Phone.WaitFor("Asset Tracking");
        }

        // Taps the numbered item shown right before the text.
        static string Tap(string text)
        {
            // Regex.Escape makes the text literal, so labels such as "<wobbler.png>" match. The
            // optional "(" allows labels shown in brackets. For example, "[4] Acme Beverages | 1"
            // matches Tap("Acme Beverages") and sends "4". The first match on the screen wins.
            var match = Regex.Match(Phone.Text, @"\[(\d+)\] \(?" + Regex.Escape(text));
            // On failure, the whole screen text goes into the message to show what was there
            // instead.
            Assert.True(match.Success, "No [N] " + text + " on the screen:\n" + Phone.Text);
            return Phone.Do(match.Groups[1].Value);
        }

        static string Open(string tile, string view = null)
        {
            Tap(tile);
            var list = Tap("Acme Beverages");
            // Without a view, the project list screen itself is returned.
            return view == null ? list : Tap(view);
        }

        [Fact]
        public void Tiles_OpenTheCompanysActiveProjectsOnly()
        {
            // A company with no user link on the phone is listed with no projects.
            DBMethods.InsertSingle(new Company { id = 3, name = "Cobalt Snacks" });
            // Each tuple names a tile, an active project the list must show and an ended project
            // it must not show.
            foreach (var (tile, active, ended) in new[] { ("Trade Campaigns", "Summer Cola Campaign", "Winter Tea Campaign"),
                ("Element Recon", "Cola Stand Recon", "Tea Poster Recon"), ("New Products", "Cola Zero Listing", "Lemon Soda Listing"),
                ("Asset Tracking", "Cooler Audit", "Old Cooler Audit") })
            {
                var popup = Tap(tile);
                // The popup lists each company with its number of active projects for that tile.
                // Companies with no link to the user show 0.
                Assert.Contains("Acme Beverages | 1", popup);
                Assert.Contains("Bright Foods | 0", popup);
                Assert.Contains("Cobalt Snacks | 0", popup);
                var list = Tap("Acme Beverages");
                Assert.Contains(active, list);
                Assert.DoesNotContain(ended, list);
                // Going back returns to the home screen, so the next tile can be tapped.
                Phone.Do("back");
            }
        }

        [Fact]
        public void PullToRefresh_ShowsTheCompanysProjectsStoredSinceOpening()
        {
            Assert.DoesNotContain("Autumn Juice Campaign", Open("Trade Campaigns"));
            // Project 10 belongs to the opened company (id 1). Project 11 belongs to company 2.
            // Both are active and are stored after the list was opened.
            DBMethods.InsertSingle(new CampaignProject { id = 10, companyid = 1, categoryid = 1, name = "Autumn Juice Campaign", startdate = DateTime.Now.AddDays(-1), enddate = DateTime.Now.AddDays(30) });
            DBMethods.InsertSingle(new CampaignProject { id = 11, companyid = 2, categoryid = 2, name = "Bright Dip Campaign", startdate = DateTime.Now.AddDays(-1), enddate = DateTime.Now.AddDays(30) });

            // The refreshed list reloads only the opened company's projects, so project 11 stays
            // out.
            var list = Phone.Do("refresh");

            Assert.Contains("Summer Cola Campaign", list);
            Assert.Contains("Autumn Juice Campaign", list);
            Assert.DoesNotContain("Bright Dip Campaign", list);
        }

        [Fact]
        public void ViewCampaign_ShowsElementsQuantitiesPictureStoresAndRetailers()
        {
            var page = Open("Trade Campaigns", "View");
            // Rows such as "Johannesburg | 20" pair a region with the element's quantity there.
            foreach (var text in new[] { "Shelf Wobbler", "At eye level beside the cola shelf", "Johannesburg | 20", "Pretoria | 10", "Floor Stand", "Johannesburg | 5" })
                Assert.Contains(text, page);

            var stores = Tap("Associated Stores");
            Assert.Contains("FreshMart Rosebank", stores);
            Assert.Contains("QuickShop Sandton", stores);
            Assert.Contains("FreshMart Menlyn", stores);
            // Item 1 leaves the popup, so the page's next button can be tapped.
            Phone.Do("1");
            var retailers = Tap("Associated Retailers");
            Assert.Contains("FreshMart", retailers);
            Assert.Contains("QuickShop", retailers);
            Phone.Do("1");

            // Images appear in the screen text as <source>.
            var picture = Tap("<wobbler.png>");
            Assert.Contains("Element Picture", picture);
            Assert.Contains("<wobbler.png>", picture);
        }

        [Fact]
        public void ViewProduct_ShowsSkuRowsAndTheirPicture()
        {
            // Only the path is stored; no file is written there. The page is expected to show the
            // path as given.
            var sku = DBMethods.SelectAll<SKUElement>().Find(s => s.id == 2);
            sku.picture = Path.Combine(home, "cola-2l.jpg");
            DBMethods.UpdateSingle(sku);

            var page = Open("New Products", "View");
            Assert.Contains("Cola Zero 500ml | Barcode : 6001234500012 | R12.99", page);
            Assert.Contains("Cola Zero 2L | Barcode : 6001234500029 | R27.50", page);

            // The 500ml SKU has no picture, so its row opens the no-picture message instead of an
            // image.
            Assert.Contains("There is no picture for this element.", Tap("Cola Zero 500ml"));
            Phone.Do("1");
            Assert.Contains("<" + sku.picture + ">", Tap("Cola Zero 2L"));
        }

        [Fact]
        public void ViewAsset_FiltersTheCapturedAssetsAndShowsAPictureFromTheServer()
        {
            // Stored as the capture page stores them: the photo's full path, then a sync up.
            var photo = new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
            // The two captures differ in store, element, name and QR code, which the filter and
            // the list rows below tell apart.
            foreach (var (store, element, name) in new[] { (1, 1, "Branded Fridge"), (2, 2, "Display Rack") })
            {
                var file = Path.Combine(home, "photo-" + store + ".jpg");
                File.WriteAllBytes(file, photo);
                DBMethods.InsertCapture(new AssetCapture { assetid = 1, assetelementid = element, storeid = store, name = name, qrcode = "QR-" + store, picturepath = file });
            }
            // Refresh is tapped on the home screen before any list is opened.
            Tap("Refresh");

            var page = Open("Asset Tracking", "View");
            Assert.Contains("Branded Fridge | QRCode : QR-1 | Retailer : FreshMart | Region : Johannesburg | Store : FreshMart Rosebank", page);
            Assert.Contains("Display Rack | QRCode : QR-2 | Retailer : QuickShop", page);

            Tap("Filter");
            // This enters 2 in the filter's item 2; the next Filter tap applies it.
            Phone.Do("2 2");
            var filtered = Tap("Filter");
            Assert.Contains("Display Rack", filtered);
            Assert.DoesNotContain("Branded Fridge", filtered);

            var picture = Tap("Display Rack");
            Assert.Contains("Captured Picture", picture);
            // The file path shown on the picture page is read back and must hold the same bytes as
            // the captured photo.
            Assert.Equal(photo, File.ReadAllBytes(Regex.Match(picture, "<(.*)>").Groups[1].Value));
        }

        [Fact]
        public void ViewRecon_ShowsTheReconsElements()
        {
            var page = Open("Element Recon", "View");
            Assert.Contains("Cola Stand Recon", page);
            Assert.Contains("Floor Stand", page);
            Assert.Contains("Shelf Wobbler", page);
            // Tea Poster belongs to the ended recon, so it does not appear on the active recon's
            // page.
            Assert.DoesNotContain("Tea Poster", page);
        }

        [Fact]
        public void ReconScan_OfAnUnknownCodeAlerts()
        {
            Open("Element Recon", "Capture");
            // The code goes into item 1 as a scanned value; tapping Scan then checks it against
            // the project.
            Phone.Do("1 NO-SUCH-CODE");
            Assert.Contains("The barcode you scanned does not exist for the current project", Tap("Scan"));
        }
    }
}
