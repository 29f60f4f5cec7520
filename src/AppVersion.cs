using System;
using System.Linq;

namespace MeldeRen
{
    /// <summary>
    /// A five-part version: major.minor.patch.buildtype.build.
    /// </summary>
    public class AppVersion : IAppVersion
    {
        /// <summary>
        /// version used if cannot read and parse app version
        /// </summary>
        internal static AppVersion zero = new AppVersion(0, 0, 0, mdlBuildType.Release, 0);

        public AppVersion() { }

        /// <summary>
        /// The casts do not check range, so values outside short wrap: 40000 becomes -25536.
        /// </summary>
        public AppVersion(int major, int minor, int patch, mdlBuildType buildType, int build) : this()
        {
            this.Major = (short)major;
            this.Minor = (short)minor;
            this.Patch = (short)patch;
            this.BuildType = buildType;
            this.Build = (short)build;
        }

        public AppVersion(short major, short minor, short patch, mdlBuildType buildType, short build) : this()
        {
            this.Major = major;
            this.Minor = minor;
            this.Patch = patch;
            this.BuildType = buildType;
            this.Build = build;
        }
        /// <summary>
        /// A null string throws at Split. Non-numeric parts throw from short.Parse, and an unknown
        /// build-type name throws from Enum.Parse.
        /// </summary>
        public AppVersion(String _version)
        {
            string[] version_pieces = _version.Split('.');
            // Three parts, such as "1.2.3", mean a Release build with build number 0.
            if (version_pieces.Length == 3)
            {
                this.Major = short.Parse(version_pieces[0]);
                this.Minor = short.Parse(version_pieces[1]);
                this.Patch = short.Parse(version_pieces[2]);
                this.BuildType = mdlBuildType.Release;
                this.Build = 0;
            }
            // Four parts, such as "1.2.3.Beta", mean build number 0.
            else if (version_pieces.Length > 3)
            {
                this.Major = short.Parse(version_pieces[0]);
                this.Minor = short.Parse(version_pieces[1]);
                this.Patch = short.Parse(version_pieces[2]);
                this.BuildType = (mdlBuildType)Enum.Parse(typeof(mdlBuildType), version_pieces[3], true);
                this.Build = version_pieces.Length > 4 ? short.Parse(version_pieces[4]) : (short)0;
            }
            else
            {
                this.Major = 0;
                this.Minor = 0;
                this.Patch = 0;
                this.BuildType = mdlBuildType.Release;
                this.Build = 0;
            }
        }

        /// <summary>
        /// Compares major, minor, patch, the build type's enum value and build, in that order.
        /// Equal versions return false. Parts are compared as numbers, so 1.10.0 beats 1.9.5.
        /// </summary>
        public bool IsGreaterThan(AppVersion _otherVersion)
        {
            string firstVersion = $"{this.Major}.{this.Minor}.{this.Patch}.{(int)this.BuildType}.{this.Build}";
            string otherVersion = $"{_otherVersion.Major}.{_otherVersion.Minor}.{_otherVersion.Patch}.{(int)_otherVersion.BuildType}.{_otherVersion.Build}";


            int[] firstVersionParts = firstVersion.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s)).ToArray();
            int[] otherVersionParts = otherVersion.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s)).ToArray();

            for (int i = 0; i < firstVersionParts.Length; i++)
            {
                if (firstVersionParts[i] > otherVersionParts[i])
                {
                    return true;
                }
                else if (firstVersionParts[i] < otherVersionParts[i])
                {
                    return false;
                }
            }

            // Every part is equal at this point.
            return false;
        }

        /// <summary>
        /// returns short version
        /// </summary>
        /// <returns>
        /// short version (string with just version number)
        /// </returns>
        /// <remarks>
        /// the representation of version is SemVer 2.0 so: 1.0.0.beta.1
        /// </remarks>
        public override string ToString()
        {
            // The build type is written by name, and the string constructor parses this form back.
            return $"{this.Major}.{this.Minor}.{this.Patch}.{this.BuildType}.{this.Build}";
        }

        /// <summary>
        /// Gets the major version number
        /// </summary>
        public short Major { get; set; }

        /// <summary>
        /// Gets the minor version number
        /// </summary>     
        public short Minor { get; set; }

        /// <summary>
        /// Gets the patch number
        /// </summary>     
        public short Patch { get; set; }

        /// <summary>
        /// Gets the build type (normal, pre-release, beta, rc, etc)
        /// </summary>        
        public mdlBuildType BuildType { get; set; }

        /// <summary>
        /// Gets the build flag, for example, if you have a beta1, beta2., this flag will return 1 and 2 respectively.
        /// </summary>        
        public short Build { get; set; }
    }
}
