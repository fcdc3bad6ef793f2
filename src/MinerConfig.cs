using System;
using System.IO;

namespace BrimeVio
{
    public static class MinerConfig
    {
        public static readonly string BaseDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BrimeVio");
    }
}
