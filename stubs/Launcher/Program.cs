// Stand-in for the Android launcher: gives the app its files folder, starts MainActivity on the phone and passes typed commands to its screen.
using System;
using System.IO;
using Android.Screen;

namespace Launcher
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = Path.GetFullPath(Environment.GetEnvironmentVariable("TORRENEX_DATA") ?? ".torrenex-data");
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("HOME", data);
            // .NET on Linux takes SpecialFolder.Personal from XDG_DOCUMENTS_DIR (else $HOME/Documents).
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", data);

            Phone.Start(typeof(TorreNex.Droid.MainActivity));
            Console.Write(Phone.Text);
            string command;
            while ((command = Console.ReadLine()) != null && command.Trim() != "quit")
                Console.Write(Phone.Do(command));
        }
    }
}
