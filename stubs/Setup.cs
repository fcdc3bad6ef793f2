// Stand-in for the BrimeVio installer: it installs nothing, it only records that it ran
// (a line in BrimeVio-Setup-ran.txt in the temp folder and on standard output).
using System;
using System.IO;

static class Setup
{
    static void Main()
    {
        string line = "BrimeVio-Setup (zastępczy instalator) uruchomiony: " + DateTime.Now.ToString("s");
        File.AppendAllText(Path.Combine(Path.GetTempPath(), "BrimeVio-Setup-ran.txt"), line + Environment.NewLine);
        Console.WriteLine(line);
    }
}
