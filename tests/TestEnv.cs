using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrimeVio.Tests
{
    /// <summary>Test classes in this collection run with TestEnv set up; the stand-in server stops after them.</summary>
    [CollectionDefinition("server")]
    public sealed class ServerCollection : ICollectionFixture<ServerCollection>, IDisposable
    {
        public ServerCollection() { TestEnv.StartServer(); }
        public void Dispose() { TestEnv.StopServer(); }
    }

    /// <summary>
    /// Points the library's data folder at a fresh temp folder and its servers (BRIMEVIO_SERVER) at the
    /// stand-in server from stubs/, serving release JSON from that folder; drives controls' protected handlers.
    /// </summary>
    public static class TestEnv
    {
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "brimevio-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string InstallerRecord = Path.Combine(Path.GetTempPath(), "BrimeVio-Setup-ran.txt");
        static readonly int Port = FreePort();
        static Process _server;

        public static string KeyFile { get { return Path.Combine(MinerConfig.BaseDir, "license.key"); } }

        static TestEnv()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            Environment.SetEnvironmentVariable("APPDATA", Home);
            Environment.SetEnvironmentVariable("BRIMEVIO_SERVER", "http://127.0.0.1:" + Port);
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void StartServer()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "server.py"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            _server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "server.py") + "\" " + Port + " \"" + Home + "\"") { UseShellExecute = false });
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
            throw new Exception("Stand-in server did not start on port " + Port);
        }

        public static void StopServer()
        {
            if (_server == null || _server.HasExited) return;
            _server.Kill();
            _server.WaitForExit();
        }

        /// <summary>Writes (or, with version null, removes) a release JSON file that the server serves.</summary>
        public static void Release(string file, string version, string notes = "")
        {
            string path = Path.Combine(Home, file);
            if (version == null) File.Delete(path);
            else File.WriteAllText(path, "{\"version\":\"" + version + "\",\"downloadUrl\":\"http://{host}/assets/BrimeVio-Setup.exe\",\"notes\":\"" + notes + "\"}");
        }

        /// <summary>Pumps the UI thread's messages until the condition holds or 30 s pass.</summary>
        public static bool PumpUntil(Func<bool> done)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < 30000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return done();
        }

        public static void Fire(Control c, string handler, EventArgs e)
        {
            c.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        public static MouseEventArgs Mouse(MouseButtons button, int x, int delta = 0)
        {
            return new MouseEventArgs(button, 1, x, 10, delta);
        }

        public static void Paint(Control c)
        {
            using (var bmp = new Bitmap(c.Width, c.Height))
                c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
        }
    }
}
