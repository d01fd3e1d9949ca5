using evlaLio.Logic;
using Xunit;

namespace Tests
{
    // The decoded firmware configuration of an aid is compared to decide whether a fitting fits it.
    public class FirmwareConfigurationVersionTests
    {
        [Fact]
        public void ParsedVersionsCompareFieldByFieldOnlyWithinOnePlatform()
        {
            var older = FirmwareConfigurationVersion.Parse("fw/8.2.10.3.1.bin");
            var newer = FirmwareConfigurationVersion.Parse("8.2.10.4.0");

            Assert.Equal("8.2.10.3.1", older.ToString());
            Assert.Equal(FirmwarePlatform.Tesla, older.FirmwarePlatform);
            Assert.True(older.CompareTo(newer) < 0);
            Assert.Null(older.CompareTo(FirmwareConfigurationVersion.Parse("9.2.10.3.1")));
            Assert.False(FirmwareConfigurationVersion.TryParse("8.2.10", out _));
        }
    }
}
