/*
 * Parts compare as numbers, not text, so 39 > 4, and missing trailing parts count as zero.
 */
using Xunit;

namespace Pangolin.Tests.Core
{
    public class VersionCompareTests
    {
        [Fact]
        public void VersionsCompareByNumberPartByPart()
        {
            Assert.True(VersionCompare.Compare("1.39.1.5667", "1.4") > 0);
            Assert.True(VersionCompare.Compare("1.39.1.5667", "1.39.2") < 0);
            Assert.Equal(0, VersionCompare.Compare("1.39", "1.39.0.0"));
        }
    }
}
