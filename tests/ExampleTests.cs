using System;
using System.IO;
using System.Linq;
using BrimeVio.Example;
using Xunit;

namespace BrimeVio.Tests
{
    [Collection("server")]
    public class ExampleTests
    {
        [Fact]
        public void MainWindowHoldsHotbarAndStepperAndItsUpdateButtonRunsInstaller()
        {
            File.Delete(TestEnv.InstallerRecord);
            TestEnv.Release("miner-release.json", "9.9.9", "Nowości");
            using (var window = new MainWindow(new LicenseStatus { Valid = true, ExpiresUnix = 0 }))
            {
                var chips = window.Controls.OfType<SlotChip>().ToList();
                Assert.Equal(Enumerable.Range(27, 9), chips.Select(c => c.SlotIndex));
                Assert.Single(chips, c => c.IsPickaxe);
                Assert.Single(chips, c => c.IsFood);
                Assert.Single(window.Controls.OfType<StudioStepper>());

                window.Show();
                TestEnv.Fire(window.Controls.OfType<StudioButton>().Single(), "OnClick", EventArgs.Empty);
                Assert.True(TestEnv.PumpUntil(() => window.IsDisposed || !window.Visible));
            }
            Assert.True(TestEnv.PumpUntil(() => File.Exists(TestEnv.InstallerRecord)));
        }
    }
}
