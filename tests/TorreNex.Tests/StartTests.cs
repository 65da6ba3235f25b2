/*
 * Drives the app end to end through its start, login, registration, company and logout screens.
 * Each step taps a numbered item through the shared Do helper and checks the screen text that
 * comes back. Every test gets its own class instance. The constructor points HOME and
 * XDG_DOCUMENTS_DIR at a new folder, marks the device connected and starts MainActivity, and
 * Dispose deletes that folder with everything the app wrote there. The Collection attribute puts
 * these tests in the "server" collection, so xUnit runs them one after another with the other
 * tests of that collection.
 */
using System;
using System.IO;
using System.Linq;
using Android.Screen;
using Plugin.Connectivity;
using TorreNex.Models;
using TorreNex.Services;
using Xunit;
using static TorreNex.Tests.TestPhone;

namespace TorreNex.Tests
{
    /// <summary>
    /// Start, login, registration, companies and logout, through the app as MainActivity starts it
    /// on the phone stand-in, each test on a fresh phone folder.
    /// </summary>
    [Collection("server")]
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Only needs to appear somewhere on a policy screen, because every check on it uses
        /// Contains.
        /// </summary>
        const string Policy = "TorreNex privacy policy";
        /// <summary>
        /// Kept so Dispose can remove the folder and the registration test can delete the
        /// downloaded policy file inside it.
        /// </summary>
        readonly string home;

        public StartTests()
        {
            // Runs before Phone.Start, so the app starts with the environment variables already
            // pointing at this test's empty folder.
            home = TestPhone.NewFolder("start");
            // Every test starts online, whatever connectivity an earlier test left behind.
            CrossConnectivity.Current.IsConnected = true;
            Phone.Start(typeof(TorreNex.Droid.MainActivity));
        }

        public void Dispose()
        {
            Directory.Delete(home, true);
        }

        /// <summary>
        /// Returns the screen after the login tap, which may be the main screen or a message such
        /// as a wrong-password dialog.
        /// </summary>
        static string LogIn(string email, string password)
        {
            Do("Email Address:", email);
            Do("Password:", password);
            return Do("(Login)");
        }

        static string Line(string screen, string text)
        {
            // First throws when no line holds the text, which fails the test; TrimEnd drops
            // trailing spaces or '\r' so that EndsWith sees the count as the last characters.
            return screen.Split('\n').First(line => line.Contains(text)).TrimEnd();
        }

        static void AssertCounts(string screen, int count)
        {
            // For count 1, the line "Trade Campaigns | 1" passes, while "| 11" and "| 0" fail.
            foreach (string tile in new[] { "Trade Campaigns", "Element Recon", "New Products", "Asset Tracking" })
                Assert.EndsWith("| " + count, Line(screen, tile));
        }

        [Fact]
        public void LogIn_OffersRegisterOnAWrongPassword_RefusesAnInactiveUser_SyncsAnActiveOneToMain()
        {
            // The policy link works before anyone has logged in.
            string screen = Do("Privacy Policy");
            Assert.Contains("== Privacy Policy ==", screen);
            Assert.Contains(Policy, screen);
            Phone.Do("back");

            screen = LogIn("thandi@acme.example", "wrong");
            Assert.Contains("Unknown username or password", screen);
            // The wrong-password message offers registration as well.
            Assert.Contains("== New Registration ==", Do("(Register)"));
            Phone.Do("back");

            screen = LogIn("peter@acme.example", "locked123");
            Assert.Contains("Your user profile status is inactive", screen);
            // Dismisses the inactive-user message through its item 1 so the login form can be used
            // again.
            Phone.Do("1");

            // Only the projects running today count: each kind has one of two.
            screen = LogIn("thandi@acme.example", "field123");
            Assert.Contains("== TorreNex ==", screen);
            AssertCounts(screen, 1);
            // A refresh leaves every count at 1, so a second sync does not add the same projects
            // twice.
            AssertCounts(Do("(Refresh)"), 1);
            Assert.Contains(Policy, Do("Privacy Policy"));
            Phone.Do("back");

            Assert.Contains("Are you sure that you want to log out?", Do("Log Out"));
            Assert.Contains("== Login ==", Do("(Yes)"));
            screen = Do("Version");
            Assert.Contains("Exiting UnScyncedUpData", screen);
            Assert.Contains("== Login ==", Do("Close"));
        }

        [Fact]
        public void StoredUser_RestartGoesToMain_LogsInOffline_CannotLogOutOfflineWithUnsyncedCaptures()
        {
            LogIn("thandi@acme.example", "field123");
            // Restarting without logging out takes the stored user straight to the main screen;
            // WaitFor blocks until that screen shows.
            Phone.Start(typeof(TorreNex.Droid.MainActivity));
            AssertCounts(Phone.WaitFor("== TorreNex =="), 1);

            // Logging out while offline still returns to the login screen.
            Phone.Do("offline");
            Do("Log Out");
            Assert.Contains("== Login ==", Do("(Yes)"));

            // Offline the stored user's email and password are checked, and nothing is synced.
            Assert.Contains("Unknown username or password", LogIn("peter@acme.example", "locked123"));
            Do("(Cancel)");
            Assert.Contains("Unknown username or password", LogIn("thandi@acme.example", "anything"));
            Do("(Cancel)");
            AssertCounts(LogIn("thandi@acme.example", "field123"), 1);

            // Written straight into the local database, so the capture counts as unsynced and the
            // next logout is refused.
            DBMethods.InsertCapture(new CampaignCapture { campaignid = 1, campaignelementid = 1, storeid = 1 });
            Do("Log Out");
            Assert.Contains("not all captures have synced", Do("(Yes)"));
            Phone.Do("1");
            // Dismissing the refusal leaves the user on the main screen.
            Assert.Contains("== TorreNex ==", Phone.Text);
        }

        [Fact]
        public void SyncTimer_AfterAnAddedCompany_PromptsCountsADelayAndUpdatesBackToMain()
        {
            // A new user, so the seed users' companies stay as the other tests expect them.
            string email = "timer" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@acme.example";
            // Registers through the service client directly; Result blocks until the call
            // completes.
            Assert.True(Services.Client.GetClient.Register_User(new NewUser { name = "Lerato", surname = "Mokoena", email = email, password = "pass123", registrationverificationcode = "ACME2024" }).Result.success);
            LogIn(email, "pass123");
            Do("(Registered Companies)");
            Do("(Register on a new company)");
            Do("Company Registration Code:", "COBALT2024");
            Assert.Contains("Company Cobalt Snacks added", Do("(Add Company)"));
            Phone.Do("1");
            Do("(Cancel)");
            Do("Trade Campaigns");
            Do("Acme Beverages");

            // The timer checks every 30 seconds.
            Phone.WaitFor("(5 delay(s) remaining.)", 65);
            // Choosing Not Now returns to the screen that was open, and the next prompt shows one
            // delay fewer.
            Assert.Contains("== Acme Beverages ==", Do("(Not Now)"));
            Phone.WaitFor("(4 delay(s) remaining.)", 65);
            Assert.Contains("== TorreNex ==", Do("(Update)"));
            // After the update, the added company is listed with no campaigns.
            Assert.Contains("Cobalt Snacks | 0", Do("Trade Campaigns"));
        }

        [Fact]
        public void Register_AddCompany_ResetPassword()
        {
            // A random suffix keeps each run's email new, so registration cannot fail as a
            // duplicate.
            string email = "new" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@acme.example";
            Do("Register");
            Assert.Contains(Policy, Do("Privacy Policy"));
            Phone.Do("back");
            Do("Password:", "secret1");
            Do("Retype Password:", "secret2");
            // The mismatch is reported even though name, surname and email are still blank, so it
            // is checked first.
            Assert.Contains("Password mismatch.", Do("(Register)"));
            Phone.Do("1");
            Do("Retype Password:", "secret1");
            // Once the passwords match, the blank fields are reported.
            Assert.Contains("Please make sure that all information is entered.", Do("(Register)"));
            Phone.Do("1");
            Do("Name:", "Nomsa");
            Do("Surname:", "Dube");
            Do("Email Address:", email);
            Do("Company Registration Code:", "ACME2024");
            Assert.Contains("You are registered with Acme Beverages", Do("(Register)"));
            Assert.Contains("== Login ==", Phone.Do("1"));

            // The policy file comes down with the login's sync too, not only from a policy link.
            File.Delete(Path.Combine(home, "privacy-policy.txt"));
            // The new user awaits the company's approval, so no projects come down.
            AssertCounts(LogIn(email, "secret1"), 0);
            string screen = Do("(Registered Companies)");
            Assert.Contains("Acme Beverages | Active | In Progress", screen);
            // A refresh of the companies screen shows the same status.
            Assert.Contains("Acme Beverages | Active | In Progress", Phone.Do("refresh"));
            Assert.Contains(Policy, Do("Privacy Policy"));
            Phone.Do("back");

            Do("(Register on a new company)");
            Assert.Contains(Policy, Do("Privacy Policy"));
            Phone.Do("back");
            Do("Company Registration Code:", "BRIGHT2024");
            Assert.Contains("Company Bright Foods added", Do("(Add Company)"));
            Assert.Contains("== Registered Companies ==", Phone.Do("1"));
            Do("(Register on a new company)");
            Do("Company Registration Code:", "BRIGHT2024");
            // The same registration code a second time is refused.
            Assert.Contains("You are already registered with Bright Foods", Do("(Add Company)"));
            Phone.Do("1");
            Do("(Cancel)");
            Do("(Cancel)");

            // The added company's link to the user comes down with the next sync.
            Do("(Refresh)");
            screen = Do("Trade Campaigns");
            Assert.Contains("Bright Foods | 0", screen);
            // The new company resolves after the refresh, with no lookup error.
            Assert.DoesNotContain("could not be found", screen);
            Phone.Do("back");
            Assert.Contains("Bright Foods | Active | In Progress", Do("(Registered Companies)"));
            Do("(Cancel)");

            Do("Log Out");
            Do("(Yes)");
            Do("Forgot Password");
            Assert.Contains(Policy, Do("Privacy Policy"));
            Phone.Do("back");
            Do("Email Address:", "nobody@acme.example");
            Assert.Contains("The email address is not known.", Do("(Resend Password)"));
            Phone.Do("1");
            Do("Email Address:", email);
            Assert.Contains("A new password has been sent to " + email, Do("(Resend Password)"));
            Assert.Contains("== Login ==", Phone.Do("1"));
            // After the reset, the old password no longer logs in.
            Assert.Contains("Unknown username or password", LogIn(email, "secret1"));
        }
    }
}
