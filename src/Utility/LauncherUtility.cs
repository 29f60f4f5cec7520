/*
 * Housekeeping on the launcher's root folder. One method migrates plain-text version files to the
 * encrypted .ver format that Files reads; the other removes leftover installer executables. Both
 * touch only files that exist and do nothing when none are present.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MeldeRen.Utility
{
    public static class LauncherUtility
    {
        public static void ReplaceOldVersionTXT(string rootPath)
        {
            var currentVersionFiles = new[] { "version.txt", "version-uat.txt", "version-dev.txt" };
            foreach(string txtVersionFileName in currentVersionFiles)
            {                
                var txtVersionFile = Path.Combine(rootPath, txtVersionFileName);
                if (File.Exists(txtVersionFile))
                {
                    var txtver = File.ReadAllText(txtVersionFile);
                    // A file whose version is not greater than zero, e.g. 0.0.0, stays as text.
                    // Otherwise version-uat.txt is saved encrypted as version-uat.ver and the text
                    // file is then removed.
                    if (new AppVersion(txtver).IsGreaterThan(AppVersion.zero))
                    {
                        //Save .ver file
                        Files.Save_Version_File(Path.Combine(rootPath, txtVersionFileName.Replace(".txt",".ver")), txtver);
                        File.Delete(txtVersionFile);
                    }
                }
            }
        }
        public static void DeleteLaunchInstallers(string rootPath)
        {
            // Covers the unsuffixed installer plus one per environment, e.g.
            // LorneLiaSetup-uat.exe.
            List<string> ExesToDelete = new List<string>() { "LorneLiaSetup.exe" };
            // With the four Enviroment values this adds the -prd, -uat, -stg and -dev names, five
            // files in all.
            foreach(Enviroment enviroment in Enum.GetValues(typeof(Enviroment)))
            {
                ExesToDelete.Add($"LorneLiaSetup-{EnviromentUtil.GetEnviroment(enviroment)}.exe");
            }
            foreach (string installerName in ExesToDelete)
            {
                var fName = Path.Combine(rootPath, installerName);
                if (File.Exists(fName))
                {
                    try
                    {
                        // A failed delete, e.g. a locked file, is ignored so the remaining names
                        // are still tried.
                        File.Delete(fName);
                    }
                    catch { }
                }
            }
        }
    }
}
