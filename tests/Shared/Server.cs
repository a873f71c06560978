// Compiled into the app-level test projects that upload: the server stand-in they talk to.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace SmartMeasure.Tests
{
    /// <summary>The server stand-in (its built binary) on a free port with a fresh data folder.</summary>
    public sealed class Server : IDisposable
    {
        readonly Process process;

        public Server()
        {
            // Binds port 0 so the system picks a free port, then releases it for the server
            // process to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Data = Path.Combine(Path.GetTempPath(), "smartmeasure-server-" + Guid.NewGuid().ToString("N"));
            // Walks up from the test output until a folder holds the solution file, because the
            // server binary's path is relative to that folder.
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "SmartMeasure.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            // The port and data folder are passed as the two arguments.
            process = Process.Start(new ProcessStartInfo(Path.Combine(root, "stubs/SmartMeasureServer/bin/Debug/net10.0/SmartMeasureServer"), Port + " " + Data)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            process.OutputDataReceived += (s, e) => { };
            // Output is read asynchronously and discarded.
            process.BeginOutputReadLine();
            // Polls every 100 ms until a connection succeeds; after 30 seconds the last
            // SocketException is rethrown.
            for (var end = DateTime.UtcNow.AddSeconds(30); ; System.Threading.Thread.Sleep(100))
            {
                try { using (new TcpClient("127.0.0.1", Port)) break; }
                catch (SocketException) { if (DateTime.UtcNow > end) throw; }
            }
        }

        public int Port { get; private set; }
        public string Data { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port + "/v4/AppWebservice/AppWebservice.asmx"; } }

        /// <summary>
        /// PathOf("pending", "1.zip") gives the data folder's pending/1.zip.
        /// </summary>
        public string PathOf(params string[] names) { return Path.Combine(new[] { Data }.Concat(names).ToArray()); }

        public void Put(string raw, params string[] names)
        {
            // Creates the parent folders first. File.Copy without overwrite throws if the target
            // already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(names)));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "raw", raw + ".zip"), PathOf(names));
        }

        public void Dispose()
        {
            // Kills the process and waits for it to exit.
            process.Kill();
            process.WaitForExit();
        }
    }
}
