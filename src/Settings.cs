using Newtonsoft.Json;
using System.IO;
using System.Xml.Serialization;
using MeldeRen;
using MeldeRen.Utility;


namespace MeldeRen
{
    /// <summary>
    /// Read-only view of launcher settings that adds the environment to the shared settings.
    /// </summary>
    public interface ILauncherSettings : ISettings
    {
        /// <summary>
        /// Default enviroment
        /// </summary>
        Enviroment defaultEnviroment { get; }

        /// <summary>
        /// Enviroment suffix (for services)
        /// </summary>
        string Enviroment_suffix_fs { get; }

        string LauncherReleaseNoteURL { get; }

    }

    /// <summary>
    /// Read-only view of the settings every consumer needs.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Application Name
        /// </summary>
        string APPNAME { get; }

        /// <summary>
        /// Filename of executable
        /// </summary>
        string FileNameExe { get; }

        /// <summary>
        /// Url of repository (contains versions)
        /// </summary>
        string UrlRepo { get; }

        /// <summary>
        /// Launchers installer file name
        /// </summary>
        string FileNameLauncherInstaller { get; }

        /// <summary>
        /// Launcher setup intaller .exe file name (just setup, the start point of
        /// launcher installer)
        /// </summary>
        string StartFileNameLauncherInstaller { get; }

        /// <summary>
        /// File of last launcher version named for file extension (like 'launcher')
        /// </summary>
        string FileNameOnLineVersionLauncher { get; }
        string ReleaseNotesURL { get; }

        string ToDebugString();
    }

    /// <summary>
    /// Default settings. The public setters let each value be replaced after construction.
    /// </summary>
    public class Settings : ISettings
    {
        public string APPNAME { get; set; } = "LorneLia";
        public string FileNameExe { get; set; } = "LorneLia.exe";
        public string ReleaseNotesURL { get; set; } = "http://releases.example/ReleaseNotes";
        public string UrlRepo { get; set; } = "http://localhost:8080";

        //the file name of launcher installer
        public string FileNameLauncherInstaller { get; set; } = "LorneLiaSetup";

        //the file name of launcher setup (the exe startpoint of launcher installer)
        public string StartFileNameLauncherInstaller { get; set; } = "LorneLiaSetup";

        //the file name of file if launcher version
        public string FileNameOnLineVersionLauncher { get; set; } = "launcher";

        /// <summary>
        /// Returns a fixed string whatever the property values are.
        /// </summary>
        public string ToDebugString()
        {
            return "ToDebugString";
        }
    }
}
