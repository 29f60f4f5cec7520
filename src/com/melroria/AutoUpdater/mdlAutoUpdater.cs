/*
 * Checks a remote XML feed for a newer version of the entry assembly and publishes the result in
 * static fields. Start enables TLS, then, unless Running, stores the URL and calls CheckUpdate.
 * CheckUpdate reads the installed version, downloads the feed uncached, compares versions and sets
 * onLineVersion, DownloadURL, ReleaseNotesURL and IsUpdateAvailable. Callers read those fields
 * after Start returns; a failed check is swallowed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using MeldeRen;
using MeldeRen.Utility;

namespace com.melroria.AutoUpdater
{
    public class mdlAutoUpdater
    {
        public static Uri BaseUri;
        public static AppVersion onLineVersion;
        public static AppVersion InstalledVersion = AppVersion.zero;
        public static string AppTitle;
        internal static bool Running;
        private static string AppCastURL;

        public static string DownloadURL;
        public static string ReleaseNotesURL;
        public static bool IsUpdateAvailable;

        public static void Start(string url, Assembly myAssembly = null)
        {
            try
            {
                // The |= keeps protocols already enabled and adds TLS 1.0 to 1.2.
                ServicePointManager.SecurityProtocol |=
                       SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
            catch (NotSupportedException)
            {
            }

            // StartUpdate returns true, so after one check without an exception later calls skip
            // the check. If the check throws, Running stays false and a later call retries.
            if (!Running)
            {
                Assembly currentAssembly = myAssembly ?? Assembly.GetEntryAssembly();
                AppCastURL = url;
                try
                {
                    Running = StartUpdate(CheckUpdate(currentAssembly));
                }
                catch (Exception) { }
            }
        }
        private static bool StartUpdate(object result)
        {
            return true;
        }

        private static bool CheckUpdate(Assembly mainAssembly)
        {
            // With no assembly the installed version is zero, so any online version above zero
            // counts as an update.
            if (mainAssembly == null)
                InstalledVersion = AppVersion.zero;
            else
                InstalledVersion = new AppVersion(mainAssembly.GetName().Version.CastToAppVersion());

            BaseUri = new Uri(AppCastURL);
            UpdateInfoEventArgs args;
            using (var webClient = GetWebClient(BaseUri))
            {
                string xml = webClient.DownloadString(BaseUri);
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(UpdateInfoEventArgs));
                // A null XmlResolver stops the reader from resolving external entities or DTDs
                // named in the feed.
                XmlTextReader xmlTextReader = new XmlTextReader(new StringReader(xml)) {XmlResolver = null};
                args = (UpdateInfoEventArgs) xmlSerializer.Deserialize(xmlTextReader);
            }

            // Version needs two to four numeric parts, so a feed value like "2" throws here, and
            // Start swallows it.
            onLineVersion = new AppVersion(new Version(args.OnLineVersion).CastToAppVersion());
            args.IsUpdateAvailable = onLineVersion.IsGreaterThan(InstalledVersion);

            DownloadURL = args.DownloadURL;            
            IsUpdateAvailable = args.IsUpdateAvailable;
            ReleaseNotesURL = args.ChangelogURL;

            return args.IsUpdateAvailable;
        }

        private static Attribute GetAttribute(Assembly assembly, Type attributeType)
        {
            object[] attributes = assembly.GetCustomAttributes(attributeType, false);
            if (attributes.Length == 0)
            {
                return null;
            }
            return (Attribute) attributes[0];
        }
        internal static mdlWebClient GetWebClient(Uri uri)
        {
            return new mdlWebClient
            {
                CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore),
                
            };
        }
    }

    public class mdlWebClient : WebClient
    {
        public Uri ResponseUri;

        /// <summary>
        /// Keeps the final URI of the response, which differs from the request URI after a
        /// redirect.
        /// </summary>
        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            WebResponse webResponse = base.GetWebResponse(request, result);
            ResponseUri = webResponse.ResponseUri;
            return webResponse;
        }
    }
}
