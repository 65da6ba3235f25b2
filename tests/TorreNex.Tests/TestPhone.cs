using System;
using System.IO;
using System.Text.RegularExpressions;
using Android.Screen;
using Xunit;

namespace TorreNex.Tests
{
    /// <summary>
    /// What the tests on the phone share: a fresh phone folder, and a tap by the text an item shows.
    /// </summary>
    static class TestPhone
    {
        /// <summary>
        /// A new empty folder made the app's files folder. On Linux .NET maps SpecialFolder.Personal
        /// to XDG_DOCUMENTS_DIR (default $HOME/Documents), so both point at it.
        /// </summary>
        public static string NewFolder(string name)
        {
            string home = Path.Combine(Path.GetTempPath(), "torrenex-" + name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
            return home;
        }

        // Taps the numbered item whose line shows the text, or types into it.
        public static string Do(string text, string typed = null)
        {
            string screen = Phone.Text;
            Match item = Regex.Match(screen, @"\[(\d+)\] [^\[\n]*?" + Regex.Escape(text));
            Assert.True(item.Success, "No item \"" + text + "\" on the screen:\n" + screen);
            return Phone.Do(item.Groups[1].Value + (typed == null ? "" : " " + typed));
        }
    }
}
