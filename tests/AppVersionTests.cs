/*
 * Tests for the version type: how it parses three-, four- and five-part strings, the text it
 * formats back, the launcher display form, conversion from System.Version, and ordering through
 * IsGreaterThan.
 */
using System;
using Xunit;

namespace MeldeRen.Tests
{
    public class AppVersionTests
    {
        [Fact]
        public void ParsesThreeAndFivePartsAndFormatsBack()
        {
            // A three-part string gets build type Release and build number 0.
            Assert.Equal("1.2.3.Release.0", new AppVersion("1.2.3").ToString());
            // The lower-case "beta" parses to the Beta build type, and ToString writes it
            // capitalised.
            var beta = new AppVersion("1.4.0.beta.2");
            Assert.Equal(mdlBuildType.Beta, beta.BuildType);
            Assert.Equal("1.4.0.Beta.2", new AppVersion(beta.ToString()).ToString());
            Assert.Equal("1.4.0 Build 2", beta.GetLauncherVersion_str());
            Assert.Equal("1.2.3.Beta.0", new AppVersion("1.2.3.Beta").ToString());
            Assert.Equal("1.2.3.Release.4", new Version(1, 2, 3, 4).CastToAppVersion());
        }

        [Fact]
        public void ComparesPartByPartAsNumbers()
        {
            // 10 beats 9 as a number, though "1.10" sorts before "1.9" as text.
            Assert.True(new AppVersion("1.10.0").IsGreaterThan(new AppVersion("1.9.5")));
            Assert.False(new AppVersion("1.9.5").IsGreaterThan(new AppVersion("1.10.0")));
            Assert.False(new AppVersion("1.2.3").IsGreaterThan(new AppVersion("1.2.3")));
            // At equal numbers, Release beats Release_Candidate even with a lower build number, 0
            // against 9.
            Assert.True(new AppVersion("1.0.0.Release.0").IsGreaterThan(new AppVersion("1.0.0.Release_Candidate.9")));
            Assert.True(new AppVersion("1.0.0.Beta.1").IsGreaterThan(new AppVersion("1.0.0.Alpha.1")));
        }
    }
}
