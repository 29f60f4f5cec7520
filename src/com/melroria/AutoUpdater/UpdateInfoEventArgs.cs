/*
 * Types mapped by XmlSerializer onto the update feed's XML. mdlAutoUpdater deserializes an item
 * root into UpdateInfoEventArgs, reading the version, url and changelog elements.
 */
using System.Xml.Serialization;
using MeldeRen;

namespace com.melroria.AutoUpdater
{
    [XmlRoot("item")]
    public class UpdateInfoEventArgs
    {
        /// <summary>
        /// CheckUpdate overwrites this after deserializing, so any value supplied by the feed is
        /// discarded.
        /// </summary>
        public bool IsUpdateAvailable;        
        public AppVersion InstalledVersion;
        [XmlElement("version")]
        public string OnLineVersion { get; set; }        
        [XmlElement("url")]
        public string DownloadURL { get; set; }        
        [XmlElement("changelog")]
        public string ChangelogURL { get; set; }
    }

    public class Mandatory
    {
        [XmlText]
        public bool Value { get; set; }

        [XmlAttribute("minVersion")]
        public string MinimumVersion { get; set; }

        [XmlAttribute("mode")]
        public Mode UpdateMode { get; set; }
    }

    /// <summary>
    /// How a mandatory update is applied, read from the mode attribute.
    /// </summary>
    public enum Mode
    {
        Normal,
        Forced
    }

    public class CheckSum
    {
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("algorithm")]
        public string HashingAlgorithm { get; set; }
    }
}
