using System;
using System.IO;
using System.Net;

namespace MeldeRen.Utility
{
    public static class Files
    {
        /// <summary>
        /// Converts backslashes to forward slashes only; nothing else in the path changes.
        /// </summary>
        public static string SanitizePath(string path)
        {
            return path.Replace('\\', '/');
        }

        /// <summary>Obtiene la version local guardada.</summary>
        /// <param name="localVersionFile">Ruta del archivo de la version local.</param>
        public static AppVersion GetLocalVersion(string localVersionFile)
        {
            // A missing file gives AppVersion.zero rather than null. A file that cannot be
            // decrypted throws to the caller.
            AppVersion version = AppVersion.zero;
            if (File.Exists(localVersionFile))
                version = Load_Version_File(localVersionFile);
            return version;
        }

        /// <summary>Guarda la informacion de la version en el archivo de destino.</summary>
        /// <param name="fileNameFullPath">Ruta al archivo de la version local.</param>
        /// <param name="ver">Texto con la version</param>
        public static void Save_Version_File(string fileNameFullPath, string ver)
        {
            // Stored as Base64 ciphertext, which Load_Version_File reverses with Crypto.Decrypt.
            string encryptedVersion = Crypto.Encrypt(ver);
            File.WriteAllText(fileNameFullPath, encryptedVersion);
        }

        /// <summary>Lee el archivo que contiene la version y la retorna.</summary>
        /// <param name="filePathName">Ruta al archivo que contiene la version.</param>
        private static AppVersion Load_Version_File(string filePathName)
        {
            return new AppVersion(Crypto.Decrypt(File.ReadAllText(filePathName)));
        }
        /// <summary>
        /// Any exception reports false, including an HTTP error status that GetResponse raises as a
        /// WebException. The response is closed so its connection is released.
        /// </summary>
        public static bool HttpFileExist(string http_file_url)
        {
            WebResponse response = null;
            Boolean ret;
            try
            {
                response = WebRequest.Create(http_file_url).GetResponse();
                ret = response != null;
            }
            catch (Exception)
            {
                ret = false;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
            }
            return ret;
        }
        public static AppVersion GetOnlineVersion(string fileURL)
        {
            // Returns null, not AppVersion.zero, when the download or parsing fails, so callers
            // must check for null.
            AppVersion onlineVersion = null;
            try
            {
                using (var webClient = new WebClient())  
                {
                    onlineVersion = new AppVersion(webClient.DownloadString(fileURL));
                }
            }
            catch
            {
                // ignored
            }

            return onlineVersion;
        }
        public static string GetReleaseNotes(string fileURL)
        {
            // Returns an empty string on any failure, which cannot be told apart from an empty
            // notes file.
            string ret = string.Empty;
            try
            {
                using (var webClient = new WebClient())
                {
                    ret = webClient.DownloadString(fileURL);
                }
            }
            catch
            {
                // ignored
            }

            return ret;
        }
    }
}
