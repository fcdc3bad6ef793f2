using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BrimeVio.Tests
{
    /// <summary>The licence gate and the updater against the stand-in server from stubs/.</summary>
    [Collection("server")]
    public class ServerTests
    {
        const string GoodKey = "MZ-0123ABCD-4567EF89-DEADBEEF-00FF00FF";

        public ServerTests()
        {
            File.Delete(TestEnv.KeyFile);
        }

        [Fact]
        public void VerifyOnlineShowsServerRefusalAndSavesNoKey()
        {
            LicenseStatus s = MinerLicense.VerifyOnline(GoodKey.ToLowerInvariant());
            Assert.False(s.Valid);
            Assert.Equal(GoodKey, s.Key);
            Assert.StartsWith("Serwer licencji odrzucił klucz", s.Error);
            Assert.False(File.Exists(TestEnv.KeyFile));
        }

        [Fact]
        public void WithNothingListeningLicenceAndDownloadReportErrors()
        {
            TestEnv.StopServer();
            try
            {
                Assert.Equal("Nie udało się połączyć z serwerem licencji.", MinerLicense.VerifyOnline(GoodKey).Error);
                Assert.StartsWith("Nieprawidłowy format klucza", MinerLicense.VerifyOnline("MZ-0123ABCD").Error);

                var messages = new List<string>();
                MinerUpdater.DownloadAndRun(null, null, m => { lock (messages) messages.Add(m); });
                Assert.True(TestEnv.PumpUntil(() => { lock (messages) return messages.Any(m => m.StartsWith("Błąd pobierania: ")); }));
            }
            finally
            {
                TestEnv.StartServer();
            }
        }

        [Fact]
        public void EnsureLicensedShowsDialogForRefusedSavedKeyAndCancelEndsInvalid()
        {
            MinerLicense.SaveKey(GoodKey);
            string shownKey = null;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    var dlg = Application.OpenForms.OfType<LicenseDialog>().FirstOrDefault();
                    if (dlg == null) return;
                    timer.Stop();
                    shownKey = dlg.Controls.OfType<TextBox>().Single().Text;
                    TestEnv.Fire(dlg.Controls.OfType<StudioButton>().Last(), "OnClick", EventArgs.Empty);
                };
                timer.Start();
                LicenseStatus s = MinerLicense.EnsureLicensed();
                Assert.False(s.Valid);
            }
            Assert.Equal(GoodKey, shownKey);
        }

        [Fact]
        public void CheckNowPrefersReleaseAddressThenFallsBackThenGivesNull()
        {
            TestEnv.Release("miner-release.json", "9.0.0", "Nowości");
            TestEnv.Release("miner-version.json", "1.0.0");
            MinerUpdateInfo info = MinerUpdater.CheckNow();
            Assert.Equal("9.0.0", info.Version);
            Assert.Equal("Nowości", info.Notes);
            Assert.True(info.UpdateAvailable);
            Assert.EndsWith("/assets/BrimeVio-Setup.exe", info.DownloadUrl);

            TestEnv.Release("miner-release.json", null);
            info = MinerUpdater.CheckNow();
            Assert.Equal("1.0.0", info.Version);
            Assert.False(info.UpdateAvailable);

            TestEnv.Release("miner-version.json", null);
            Assert.Null(MinerUpdater.CheckNow());
        }

        [Fact]
        public void DownloadAndRunStartsInstallerAndClosesOwner()
        {
            File.Delete(TestEnv.InstallerRecord);
            var messages = new List<string>();
            using (var owner = new Form())
            {
                owner.Show();
                MinerUpdater.DownloadAndRun(owner, "https://127.0.0.1:1/elsewhere.exe", m => { lock (messages) messages.Add(m); });
                Assert.True(TestEnv.PumpUntil(() => owner.IsDisposed || !owner.Visible));
            }
            Assert.True(TestEnv.PumpUntil(() => File.Exists(TestEnv.InstallerRecord)));
            Assert.Equal(new[] { "Pobieranie nowej wersji BrimeVio…", "Uruchamianie instalatora aktualizacji…" }, messages);
        }
    }
}
