/*
 * Exercises the local SQLite layer (DBMethods, SetPickerData and SyncData.UnScyncedUpData) against
 * a database created in a new temporary folder for each test. The constructor points HOME and
 * XDG_DOCUMENTS_DIR at that folder before it initialises Xamarin.Forms, registers the helper and
 * creates the database, so the database file lands there. Dispose restores both variables and
 * deletes the folder. These variables are process-wide, so the tests depend on the assembly-level
 * setting in ServerFixture that runs tests one at a time. The tests cover capture insertion and
 * the picture queue it feeds, asset-capture deduplication, picker lists drawn from a project's
 * universe, location search under two cultures and purging of ended projects.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using TorreNex.Droid.Interface;
using TorreNex.Helper;
using TorreNex.LocalDB;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Services.RestResponse;
using Xamarin.Forms;
using Xunit;

namespace TorreNex.Tests
{
    /// <summary>
    /// DBMethods on a fresh SQLite file in a temporary HOME, through the app's own IHelper.
    /// </summary>
    public class DbTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a GUID-named folder, so each test starts with no database file.
        /// </summary>
        readonly string home = Path.Combine(Path.GetTempPath(), "torrenex-db-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Both values are saved so Dispose can restore them. If a variable was unset, the saved
        /// value is null, and setting null removes the variable again.
        /// </summary>
        readonly string oldHome = Environment.GetEnvironmentVariable("HOME");
        readonly string oldDocuments = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");

        public DbTests()
        {
            Directory.CreateDirectory(home);
            // On Linux .NET maps SpecialFolder.Personal to XDG_DOCUMENTS_DIR (default $HOME/Documents).
            Environment.SetEnvironmentVariable("HOME", home);
            // Pointing XDG_DOCUMENTS_DIR at home itself makes Personal resolve to the temp folder
            // rather than to a Documents folder beneath it.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
            // The guard skips Forms.Init when an earlier test in the same process has already run
            // it.
            if (!Forms.IsInitialized)
                Forms.Init(null, null);
            // Code that resolves IHelper through DependencyService gets the app's Android
            // implementation.
            DependencyService.Register<IHelper, HelperInterface>();
            // This must run after the variables are redirected, or the database would be created
            // in the real Personal folder.
            SqliteDB.CreateDBIfNotExists();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", oldDocuments);
            // The recursive delete also removes the SQLite file that was created inside the
            // folder.
            Directory.Delete(home, true);
        }

        [Fact]
        public void InsertCapture_StoresCaptureAndQueuesItsPicture()
        {
            // The capture is passed in with sqliteid 0 and status Synced. The next two checks show
            // that InsertCapture assigns the id itself and resets the status to NotSynced.
            var capture = DBMethods.InsertCapture(new CampaignCapture { sqliteid = 0, campaignid = 7, campaignelementid = 3, storeid = 1, picturepath = "a.jpg", status = SyncResultCode.Synced });

            Assert.Equal(1, capture.sqliteid);
            Assert.Equal(SyncResultCode.NotSynced, DBMethods.GetCampaignCaptureById(1).status);
            var picture = Assert.Single(DBMethods.GetElementsWithStatus<PictureCaptures>(SyncResultCode.NotSynced));
            // The picture row records the capture's type name, the name of its id column, that
            // column's value (7), the capture's sqliteid and the photo path.
            Assert.Equal(("CampaignCapture", "campaignid", 7, (int?)1, "a.jpg"), (picture.type, picture.category, picture.categoryId, picture.sqliteid, picture.picturepath));
            // With an unsynced capture and its queued picture in place, UnScyncedUpData reports
            // that data is waiting to go up.
            Assert.True(SyncData.UnScyncedUpData());

            // Saving the capture again keeps the picture row and its path, and queues it again.
            picture.status = SyncResultCode.Synced;
            DBMethods.UpdateSingle(picture);
            capture.picturepath = "b.jpg";
            DBMethods.InsertCapture(capture);
            picture = Assert.Single(DBMethods.SelectAll<PictureCaptures>());
            Assert.Equal((SyncResultCode.NotSynced, "a.jpg"), (picture.status, picture.picturepath));

            // Another capture type with the same sqliteid gets its own picture row.
            DBMethods.InsertCapture(new SKUCapture { productid = 4, picturepath = "c.jpg" });
            // The SKU capture also gets sqliteid 1 in its own table, so only the type column tells
            // the two picture rows apart.
            Assert.Equal(new[] { "CampaignCapture", "SKUCapture" }, DBMethods.SelectAll<PictureCaptures>().Select(p => p.type).OrderBy(t => t));

            // Deleting the campaign capture's picture leaves the SKU capture's, which has the same key.
            Assert.Equal(1, DBMethods.DeletePictureAudits(picture));
            Assert.Equal("SKUCapture", Assert.Single(DBMethods.SelectAll<PictureCaptures>()).type);
        }

        [Fact]
        public void InsertCapture_AssetKeepsOneCapturePerCodeAndAsset()
        {
            DBMethods.InsertCapture(new AssetCapture { assetid = 5, assetelementid = 2, qrcode = "Q1", name = "first" });
            DBMethods.InsertCapture(new AssetCapture { assetid = 6, assetelementid = 2, qrcode = "Q1", name = "other asset" });
            DBMethods.InsertCapture(new AssetCapture { assetid = 5, assetelementid = 2, qrcode = "Q1", name = "second" });
            // Rows for the same code and asset collapse into one: "second" replaces "first". The
            // row for asset 6 with the same code Q1 is kept.
            Assert.Equal(new[] { "other asset", "second" }, DBMethods.SelectAll<AssetCapture>().Select(a => a.name).OrderBy(n => n));

            // With the extra true argument, a capture with the same code and asset is added as a
            // second row, so asset 5 ends up with two captures.
            DBMethods.InsertCapture(new AssetCapture { assetid = 5, assetelementid = 2, qrcode = "Q1", name = "third" }, true);
            Assert.Equal(2, DBMethods.GetAssetCaptures(5).Count);
            // For an element that has QR codes, the count is 2 here: both of asset 5's rows share
            // code Q1.
            Assert.Equal(2, DBMethods.CountDuplicateAssetCapture(new AssetElement { id = 2, hasqrcode = true }, DBMethods.GetAssetCaptures(5)[0]));
        }

        /// <summary>
        /// Campaign 10's universe covers stores 1 to 3 across both retailers and regions, and
        /// campaign 11's covers only store 4. Retailer 3 is in no universe. Stores 1 and 2 sit a
        /// few hundred metres apart, store 4 is about 11 km south of them, and store 3 is far away.
        /// </summary>
        void SeedUniverse()
        {
            DBMethods.InsertAll(new[] { new Retailers { id = 1, name = "Zeta" }, new Retailers { id = 2, name = "Alpha" }, new Retailers { id = 3, name = "Unused" } });
            DBMethods.InsertAll(new[] { new Regions { id = 1, name = "North" }, new Regions { id = 2, name = "South" } });
            DBMethods.InsertAll(new[] {
                new Stores { id = 1, name = "Z North", retailerid = 1, regionid = 1, gpslat = -26.10, gpslng = 28.05 },
                new Stores { id = 2, name = "A North", retailerid = 2, regionid = 1, gpslat = -26.105, gpslng = 28.055 },
                new Stores { id = 3, name = "A South", retailerid = 2, regionid = 2, gpslat = -33.90, gpslng = 18.40 },
                new Stores { id = 4, name = "Z far", retailerid = 1, regionid = 1, gpslat = -26.20, gpslng = 28.05 } });
            DBMethods.InsertAll(new[] {
                new CampaignUniverse { id = 1, campaignid = 10, storeid = 1, retailerid = 1, regionid = 1 },
                new CampaignUniverse { id = 2, campaignid = 10, storeid = 2, retailerid = 2, regionid = 1 },
                new CampaignUniverse { id = 3, campaignid = 10, storeid = 3, retailerid = 2, regionid = 2 },
                new CampaignUniverse { id = 4, campaignid = 11, storeid = 4, retailerid = 1, regionid = 1 } });
        }

        [Fact]
        public void PickerData_ListsTheProjectUniverse()
        {
            SeedUniverse();

            var retailers = new ObservableCollection<Retailers>();
            // The list is filled from campaign 10's retailers sorted by name, leaving out retailer
            // 3. The returned item is the one with id 2.
            Assert.Equal("Alpha", SetPickerData.Retailers<CampaignUniverse>(retailers, 2, 10).name);
            Assert.Equal(new[] { "Alpha", "Zeta" }, retailers.Select(r => r.name));

            var regions = new ObservableCollection<Regions>();
            // Id 5 is not in campaign 11's universe, so the returned item has id 0. The list still
            // shows only North.
            Assert.Equal(0, SetPickerData.Regions<CampaignUniverse>(regions, 5, 11).id);
            Assert.Equal(new[] { "North" }, regions.Select(r => r.name));

            var stores = new ObservableCollection<Stores>();
            // With retailer and region both 0, every store in campaign 10's universe is listed by
            // name, and the third argument selects store 2.
            Assert.Equal("A North", SetPickerData.Stores<CampaignUniverse>(stores, 0, 0, 2, 10).name);
            Assert.Equal(new[] { "A North", "A South", "Z North" }, stores.Select(s => s.name));
            // Retailer 2 and region 1 narrow the list to store 2. The collection is refilled, not
            // appended to.
            SetPickerData.Stores<CampaignUniverse>(stores, 2, 1, 0, 10);
            Assert.Equal(new[] { "A North" }, stores.Select(s => s.name));
            Assert.Equal(new[] { 2 }, DBMethods.GetStoresByRetailerAndRegion<CampaignUniverse>(2, 1, 10).Select(s => s.id));

            DBMethods.InsertAll(new[] { new SKUElement { id = 5, productid = 1, name = "500ml" }, new SKUElement { id = 9, productid = 1, name = "2L" } });
            // Of product 1's SKU elements, the one with id 9 is returned as selected.
            Assert.Equal("2L", SetPickerData.SKUElements(new ObservableCollection<SKUElement>(), 1, 9).name);
        }

        [Fact]
        public void GetStoresByLocation_FindsUniverseStoresNearby()
        {
            SeedUniverse();
            // The current culture is saved here and restored in finally, so later tests run under
            // the original culture.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, so running under both cultures shows the
                // search does not depend on the decimal separator.
                foreach (var name in new[] { "en-US", "de-DE" })
                {
                    CultureInfo.CurrentCulture = new CultureInfo(name);
                    // Stores 1 and 2 lie within about 0.5 km of the point. Store 3, also in
                    // campaign 10, is excluded by distance.
                    Assert.Equal(new[] { 1, 2 }, DBMethods.GetStoresByLocation<CampaignUniverse>(10, -26.101, 28.052).Select(s => s.id).OrderBy(i => i));
                    // Store 4 is campaign 11's only store, about 11 km away. So the search radius
                    // lies between roughly 0.5 km and 11 km.
                    Assert.Empty(DBMethods.GetStoresByLocation<CampaignUniverse>(11, -26.101, 28.052));
                    // No ElementReconUniverse rows are seeded, yet two stores still come back. For
                    // this type, the search is therefore not limited to universe rows.
                    Assert.Equal(2, DBMethods.GetStoresByLocation<ElementReconUniverse>(99, -26.101, 28.052).Count);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // Stores is not one of the accepted universe types, so the call throws.
            Assert.Throws<ArgumentException>(() => DBMethods.GetStoresByLocation<Stores>(10, 0, 0));
        }

        [Fact]
        public void DeleteStaleData_PurgesEndedProjectsWithTheirRows()
        {
            // The asset project that ended seven months ago is purged, while the one that ended
            // five months ago is kept. The campaign project that ended yesterday is purged. So
            // asset projects are kept for a period after their end date, and the cutoff falls
            // between five and seven months.
            DBMethods.InsertAll(new[] {
                new AssetProject { id = 1, enddate = DateTime.Now.AddMonths(-7) },
                new AssetProject { id = 2, enddate = DateTime.Now.AddMonths(-5) } });
            DBMethods.InsertAll(new[] { new AssetElement { id = 1, assetid = 1 }, new AssetElement { id = 2, assetid = 2 } });
            DBMethods.InsertCapture(new AssetCapture { assetid = 1, assetelementid = 1, qrcode = "A" });
            DBMethods.InsertCapture(new AssetCapture { assetid = 2, assetelementid = 2, qrcode = "B" });
            DBMethods.InsertAll(new[] {
                new CampaignProject { id = 1, enddate = DateTime.Now.AddDays(-1) },
                new CampaignProject { id = 2, enddate = DateTime.Now.AddDays(1) } });
            DBMethods.InsertAll(new[] { new CampaignElement { id = 1, campaignid = 1 }, new CampaignElement { id = 2, campaignid = 2 } });
            DBMethods.InsertAll(new[] { new CampaignUniverse { id = 1, campaignid = 1 }, new CampaignUniverse { id = 2, campaignid = 2 } });
            // This capture belongs to ended campaign 1, so it goes with the project.
            DBMethods.InsertCapture(new CampaignCapture { campaignid = 1, campaignelementid = 1 });
            DBMethods.InsertAll(new[] { new ElementReconProject { id = 1, enddate = DateTime.Now.AddDays(-1) } });
            // This recon capture has campaignid 1, matching the ended recon project, and is
            // removed with it.
            DBMethods.InsertCapture(new ElementReconCapture { campaignid = 1, elementid = 9 });
            DBMethods.InsertAll(new[] { new NPDProject { id = 1, enddate = DateTime.Now.AddDays(-1) } });

            DBMethods.DeleteStaleData();

            Assert.Equal(new[] { 2 }, DBMethods.SelectAll<AssetProject>().Select(p => p.id));
            Assert.Equal(new[] { 2 }, DBMethods.SelectAll<AssetElement>().Select(e => e.id));
            Assert.Equal(new[] { "B" }, DBMethods.SelectAll<AssetCapture>().Select(c => c.qrcode));
            Assert.Equal(new[] { 2 }, DBMethods.SelectAll<CampaignProject>().Select(p => p.id));
            Assert.Equal(new[] { 2 }, DBMethods.SelectAll<CampaignElement>().Select(e => e.id));
            Assert.Equal(new[] { 2 }, DBMethods.SelectAll<CampaignUniverse>().Select(u => u.id));
            Assert.Empty(DBMethods.SelectAll<CampaignCapture>());
            Assert.Empty(DBMethods.SelectAll<ElementReconProject>());
            Assert.Empty(DBMethods.SelectAll<ElementReconCapture>());
            Assert.Empty(DBMethods.SelectAll<NPDProject>());
        }
    }
}
