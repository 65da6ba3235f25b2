/*
 * Runs the test server as a separate dotnet process for the "server" collection. The static
 * constructor picks a free loopback port. The module initializer publishes that address in two
 * environment variables before any test runs. The fixture constructor starts Server.dll on that
 * address with its own data folder, then polls until the server answers. Stop kills the process
 * and deletes the folder, on Dispose or at process exit. The assembly attribute runs every test
 * one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorreNex.Tests
{
    /// <summary>
    /// Starts the built server stand-in once per test run on a free loopback port with a fresh data
    /// folder, and stops it when the run ends.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public static readonly string Address;
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "torrenex-server-" + Guid.NewGuid().ToString("N"));
        static Process server;

        static ServerFixture()
        {
            // Port 0 asks the OS for a free port; the listener then closes so the server can bind
            // that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
        }

        /// <summary>
        /// Runs when the test assembly loads, so the app's Constants read these addresses whichever
        /// test touches them first.
        /// </summary>
        [ModuleInitializer]
        internal static void PointAppAtServer()
        {
            // Reading Address runs the static constructor first, so the port is already chosen
            // here.
            Environment.SetEnvironmentVariable("TORRENEX_SERVER", Address);
            Environment.SetEnvironmentVariable("TORRENEX_DB_SERVER", Address);
        }

        public ServerFixture()
        {
            // The process field is static, so a later fixture instance reuses the server that is
            // already running.
            if (server != null)
                return;
            // The tests project builds the server; its output sits beside the server project.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // Five levels up from tests/TorreNex.Tests/bin/<configuration>/<framework> is the
            // repository root. The same configuration and framework names then locate the server's
            // build output.
            var dll = Path.Combine(output.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "Server", "bin", output.Parent.Name, output.Name, "Server.dll");
            var start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(dll);
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add(Address.TrimEnd('/'));
            start.Environment["TORRENEX_SERVER_DATA"] = DataFolder;
            start.WorkingDirectory = Path.GetDirectoryName(dll);
            server = Process.Start(start);
            // Both output streams are drained with empty handlers, so the server's output is
            // discarded.
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();

            using (var client = new HttpClient())
            {
                // Up to 100 tries 200 ms apart, about 20 seconds in all. The catch filter retries
                // only while the server process is still running.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        client.PostAsync(Address + "api/get_privacy_policy", null).Result.EnsureSuccessStatusCode();
                        return;
                    }
                    catch (Exception) when (!server.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
            throw new InvalidOperationException("The server stand-in did not start: " + dll);
        }

        static void Stop()
        {
            // Kill(true) ends the whole process tree. Setting the field to null makes a second
            // Stop, from Dispose and then ProcessExit, do nothing.
            if (server != null && !server.HasExited)
                server.Kill(true);
            server = null;
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }

        public void Dispose() => Stop();
    }

    /// <summary>
    /// Test classes marked [Collection("server")] share one ServerFixture instance through this
    /// definition.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
