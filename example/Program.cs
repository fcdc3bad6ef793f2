using System;
using System.Windows.Forms;

namespace BrimeVio.Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            LicenseStatus status = MinerLicense.EnsureLicensed();
            if (!status.Valid) return; // bez ważnej licencji program kończy się tutaj
            Application.Run(new MainWindow(status));
        }
    }
}
