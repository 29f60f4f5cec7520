using Newtonsoft.Json;
using System.IO;
using System.Xml.Serialization;
using MeldeRen;
using MeldeRen.Utility;


namespace MeldeRen
{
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
        /// Returns every setting with its name, as JSON.
        /// </summary>
        public string ToDebugString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
