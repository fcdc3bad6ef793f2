using Xunit;

namespace BrimeVio.Tests
{
    [Collection("server")]
    public class UpdaterTests
    {
        [Fact]
        public void IsNewerVersionComparesPartByPart()
        {
            Assert.True(MinerUpdater.IsNewerVersion("1.10.0", "1.9.9"));
            Assert.False(MinerUpdater.IsNewerVersion("1.2.0", "1.2.0"));
            Assert.False(MinerUpdater.IsNewerVersion("1.1.9", "1.2.0"));
            Assert.True(MinerUpdater.IsNewerVersion("1.2.0.1", "1.2"));
            Assert.False(MinerUpdater.IsNewerVersion("1.2", "1.2.0"));
            Assert.False(MinerUpdater.IsNewerVersion(" ", "1.2.0"));
        }
    }
}
