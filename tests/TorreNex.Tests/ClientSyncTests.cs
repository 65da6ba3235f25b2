using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TorreNex.LocalDB;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Services.Client;
using TorreNex.Services.RestResponse;
using Xunit;

namespace TorreNex.Tests
{
    /// <summary>
    /// The app's client and sync against the server stand-in, each test on a fresh phone folder.
    /// </summary>
    [Collection("server")]
    public class ClientSyncTests
    {
        static readonly Lazy<bool> started = new Lazy<bool>(() =>
        {
            Android.Screen.Phone.Start(typeof(TorreNex.Droid.MainActivity));
            return true;
        });

        public ClientSyncTests()
        {
            TestPhone.NewFolder("sync");
            _ = started.Value;
            SqliteDB.CreateDBIfNotExists();
        }

        // Logs in and stores the user as the Login view model does.
        static async Task LogIn(string email, string password)
        {
            var response = await GetClient.Login(email, password);
            Assert.True(response.success, response.message);
            DBMethods.SetUser(response.data.userrs);
            DBMethods.SetCompanyUsers(response.data.companyuserrs);
        }

        // An asset capture with its photo saved in the phone's folder, as the capture page stores it.
        AssetCapture Capture(byte[] photo)
        {
            var name = "1-" + Guid.NewGuid().ToString("N") + ".jpg";
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "TorrenexImages");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, name), photo);
            return DBMethods.InsertCapture(new AssetCapture { assetid = 1, assetelementid = 1, storeid = 1, name = "Branded Fridge",
                qrcode = "QR-" + Guid.NewGuid().ToString("N"), picture = name, picturepath = Path.Combine("TorrenexImages", name) });
        }

        [Fact]
        public async Task Login_AcceptsOnlyTheRightPassword()
        {
            Assert.False((await GetClient.Login("thandi@acme.example", "wrong")).success);

            var response = await GetClient.Login("thandi@acme.example", "field123");
            Assert.True(response.success);
            Assert.False(string.IsNullOrEmpty(response.token));
            // The app keeps only the user, so the user must carry the token the later calls send.
            Assert.Equal(response.token, response.data.userrs.apitoken);
            Assert.Equal(UserStatus.Active, response.data.userrs.status);
            Assert.Contains(response.data.companyuserrs, cu => cu.companyid == 1 && cu.status == CompanyUserApprovalStatus.Approved);
        }

        [Fact]
        public async Task Registration_NeedsAKnownCompanyCode()
        {
            var email = "sipho-" + Guid.NewGuid().ToString("N") + "@cobalt.example";
            var user = new NewUser { name = "Sipho", surname = "Dlamini", email = email, password = "pass1234", registrationverificationcode = "NOPE" };
            Assert.False((await GetClient.Register_User(user)).success);

            user.registrationverificationcode = "COBALT2024";
            Assert.True((await GetClient.Register_User(user)).success);
            Assert.True((await GetClient.Login(email, "pass1234")).success);
        }

        [Fact]
        public async Task SyncUp_MarksCapturesSyncedAndSendsTheirPictures()
        {
            await LogIn("thandi@acme.example", "field123");
            var photo = new byte[] { 0xFF, 0xD8, 7, 7, 7, 0xFF, 0xD9 };
            var capture = Capture(photo);

            Assert.True(await SyncData.SyncUp());

            Assert.Equal(SyncResultCode.Synced, DBMethods.GetAssetCaptureById(capture.sqliteid.Value).status);
            Assert.Empty(DBMethods.SelectAll<PictureCaptures>());
            var path = await GetClient.Get_Asset_Picture(capture.assetelementid.ToString(), capture.qrcode);
            Assert.Equal(photo, File.ReadAllBytes(path));
        }

        [Fact]
        public async Task SyncDown_FillsTheTablesWithTheUsersCompanies()
        {
            await LogIn("thandi@acme.example", "field123");

            // Nothing comes down while the captures can't be counted, and a download that can't be
            // applied whole is rolled back: here an older database lacking a table.
            using (var conn = SqliteDB.UserDBConnection)
                conn.DropTable<PictureCaptures>();
            Assert.False(await SyncData.SyncDown());
            using (var conn = SqliteDB.UserDBConnection)
            {
                conn.CreateTable<PictureCaptures>();
                conn.DropTable<Lookups>();
            }
            Assert.False(await SyncData.SyncDown());
            Assert.Empty(DBMethods.SelectAll<CampaignProject>());
            DBMethods.CreateTable<Lookups>();

            Assert.True(await SyncData.SyncDown());

            // Acme's active and ended campaigns; Bright Foods has not approved the user yet.
            Assert.Equal(new[] { 1, 2 }, DBMethods.SelectAll<CampaignProject>().Select(p => p.id).OrderBy(i => i));
            Assert.Equal(new[] { 1, 2 }, DBMethods.GetCompany().Select(c => c.id).OrderBy(i => i));
            Assert.Equal(3, DBMethods.GetAllStores().Count);
            Assert.Equal(2, DBMethods.GetCampaignElements(1).Count);
            Assert.Equal("privacy-policy", DBMethods.SelectAll<Content>().Single().type);
            var main = new TorreNex.ViewModels.Main();
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { main.CampaignCount, main.ReconCount, main.ProductCount, main.AssetCount });
            Assert.False(await GetClient.CheckForUpdates());
        }
    }
}
