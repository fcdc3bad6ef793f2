using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace BrimeVio.Tests
{
    [Collection("server")]
    public class LicenseTests
    {
        const string GoodKey = "MZ-0123ABCD-4567EF89-DEADBEEF-00FF00FF";

        [Fact]
        public void KeyFormatAcceptsOnlyFourHexGroupsAfterPrefix()
        {
            Assert.True(MinerLicense.IsValidKeyFormat(GoodKey.ToLowerInvariant()));
            Assert.False(MinerLicense.IsValidKeyFormat("XZ-0123ABCD-4567EF89-DEADBEEF-00FF00FF"));
            Assert.False(MinerLicense.IsValidKeyFormat("MZ-0123ABCD-4567EF89-DEADBEEF-00FF00F"));
            Assert.False(MinerLicense.IsValidKeyFormat("MZ-0123ABCD-4567EF89-DEADBEEG-00FF00FF"));
            Assert.False(MinerLicense.IsValidKeyFormat(""));
        }

        [Fact]
        public void SavedKeyLoadsUpperCaseAndMalformedFileLoadsEmpty()
        {
            MinerLicense.SaveKey(" " + GoodKey.ToLowerInvariant() + " ");
            Assert.Equal(GoodKey, MinerLicense.LoadSavedKey());

            File.WriteAllText(TestEnv.KeyFile, "MZ-nie-klucz");
            Assert.Equal("", MinerLicense.LoadSavedKey());
            File.Delete(TestEnv.KeyFile);
        }

        [Fact]
        public void DeviceIdIsStableVersionedSha256()
        {
            string id = MinerLicense.GetDeviceId();
            Assert.Matches(new Regex("^v1-[0-9a-f]{64}$"), id);
            Assert.Equal(id, MinerLicense.GetDeviceId());
        }

        [Fact]
        public void SummaryTextCoversInvalidLifetimeDaysAndHours()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Assert.Equal("Brak aktywnej licencji", new LicenseStatus { Valid = false, ExpiresUnix = now + 86400 }.SummaryText);
            Assert.Equal("Licencja: Lifetime ✓", new LicenseStatus { Valid = true, ExpiresUnix = 0 }.SummaryText);
            Assert.Equal("Aktywna · 3d pozostało", new LicenseStatus { Valid = true, ExpiresUnix = now + 2 * 86400 + 3600 }.SummaryText);
            Assert.Matches("^Aktywna · 0[45]h [0-5][0-9]m$", new LicenseStatus { Valid = true, ExpiresUnix = now + 5 * 3600 - 60 }.SummaryText);
        }

        [Fact]
        public void DialogShowsFormatErrorForBadKeysAndCancelCloses()
        {
            using (var dlg = new LicenseDialog(""))
            {
                dlg.Show();
                var box = dlg.Controls.OfType<TextBox>().Single();
                var buttons = dlg.Controls.OfType<StudioButton>().ToArray();
                var status = dlg.Controls.OfType<Label>().Last();

                foreach (string key in new[] { "MZ-1234", "" })
                {
                    box.Text = key;
                    TestEnv.Fire(buttons[0], "OnClick", EventArgs.Empty);
                    Assert.StartsWith("❌ Nieprawidłowy format klucza", status.Text);
                    Assert.True(dlg.Visible);
                    Assert.True(buttons[0].Enabled);
                }

                TestEnv.Fire(buttons[1], "OnClick", EventArgs.Empty);
                Assert.Equal(DialogResult.Cancel, dlg.DialogResult);
                Assert.False(dlg.Visible);
            }
        }
    }
}
