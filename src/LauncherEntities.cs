/*
 * Declares the version, build-type, environment and settings contracts used by the launcher code.
 * The concrete AppVersion behind IAppVersion is built and compared with IsGreaterThan by Files,
 * LauncherUtility and mdlAutoUpdater. EnviromentUtil turns Enviroment values into short codes for
 * installer file names. ILauncherSettings extends ISettings with environment-specific values.
 */
using System;
using System.Windows;
using MeldeRen.Utility;

namespace MeldeRen
{
    #region AppVersion ****************************************************
    public interface IAppVersion
    {
        Int16 Major { get; set; }
        Int16 Minor { get; set; }
        Int16 Patch { get; set; }
        mdlBuildType BuildType { get; set; }
        Int16 Build { get; set; }
        /// <summary>
        /// Takes the concrete AppVersion rather than IAppVersion, so only that class can be passed
        /// as the other side.
        /// </summary>
        bool IsGreaterThan(AppVersion _otherVersion);
        string ToString();
    }

    /// <summary>
    /// Members take the default underlying values 0 to 4 in declared order, from Development to
    /// Release.
    /// </summary>
    public enum mdlBuildType
    {
        Development,
        Alpha,
        Beta,
        Release_Candidate,
        Release
    }
    #endregion
    /// <summary>
    /// Each value maps to a short code in EnviromentUtil, which appears in installer names such as
    /// LorneLiaSetup-dev.exe.
    /// </summary>
    public enum Enviroment
    {
        Production,
        UAT,
        Staging,
        Dev
    }
    #region Settings ******************************************************
    public interface ISettings
    {
        string APPNAME { get; set; }
        string FileNameExe { get; set; }
        string ReleaseNotesURL { get; set; }
        string UrlRepo { get; set; }
        string StartFileNameLauncherInstaller { get; set; }
        string FileNameLauncherInstaller { get; set; }
        string FileNameOnLineVersionLauncher { get; set; }
        /// <summary>Retorna la informacion de todos los campos.</summary>
        string ToDebugString();
    }
    public interface ILauncherSettings : ISettings
    {
        string Enviroment_suffix_fs { get; set; }
        Enviroment defaultEnviroment { get; set; }

        string LauncherReleaseNoteURL { get; set; }
    }
    #endregion
}
