/*
 * Formats System.Version and AppVersion values as display strings.
 */
using System;

namespace MeldeRen
{
    public static class AppVersionExtensions
    {
        public static string CastToAppVersion(this System.Version version)
        {
            return
                new AppVersion(version.Major,
                    version.Minor,
                    version.Build,
                    mdlBuildType.Release,
                    version.Revision)
                    .ToString();
        }

        public static string GetLauncherVersion_str(this AppVersion version)
        {
            // BuildType is left out, so 1.2.3 Beta 4 reads "1.2.3 Build 4".
            return $"{version.Major}.{version.Minor}.{version.Patch} Build {version.Build}";
        }
    }
}
