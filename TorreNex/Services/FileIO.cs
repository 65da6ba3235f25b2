/*
 * Thin static wrappers that hand policy file reads and writes to the platform IHelper service,
 * resolved through the Xamarin.Forms DependencyService.
 */
using System.Net.Http;
using TorreNex.Services;
using Xamarin.Forms;
using PCLStorage;
using TorreNex.Models;
using Plugin.Media;
using TorreNex.Helper;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace TorreNex.Services
{
    public static class FileIO
    {
        public static string ReadPolicy(string filename)
        {
            // Resolves the service again on each call and returns its ReadFile result unchanged.
            return DependencyService.Get<IHelper>().ReadFile(filename);
        }
        public static void WritePolicy(string filename, string contents)
        {
            DependencyService.Get<IHelper>().WriteFile(filename, contents);
        }
    }
}
