using System;
using System.IO;

namespace BrimeVio
{
    public static class MinerConfig
    {
        public static readonly string BaseDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BrimeVio");

        /// <summary>Setting BRIMEVIO_SERVER (e.g. http://127.0.0.1:8765): when set, replaces the scheme and host of a server address and keeps its path.</summary>
        public static string ServerUrl(string url)
        {
            string server = Environment.GetEnvironmentVariable("BRIMEVIO_SERVER");
            if (string.IsNullOrWhiteSpace(server)) return url;
            var u = new Uri(url);
            return server.Trim().TrimEnd('/') + u.PathAndQuery + u.Fragment;
        }
    }
}
