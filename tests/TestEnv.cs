using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrimeVio.Tests
{
    /// <summary>Points the library's data folder at a fresh temp folder and drives controls' protected handlers.</summary>
    public static class TestEnv
    {
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "brimevio-tests-" + Guid.NewGuid().ToString("N"));

        public static string KeyFile { get { return Path.Combine(MinerConfig.BaseDir, "license.key"); } }

        static TestEnv()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            Environment.SetEnvironmentVariable("APPDATA", Home);
        }

        public static void Init() { }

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
