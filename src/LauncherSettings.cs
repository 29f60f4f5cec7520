/*
 * Launcher settings that extend the shared Settings with an environment and a filesystem suffix
 * derived from it.
 */
using MeldeRen.Utility;

namespace MeldeRen
{
    public class LauncherSettings : Settings, ILauncherSettings
    {
        private Enviroment _enviroment;

        public Enviroment defaultEnviroment
        {
            get { return _enviroment; }
            set
            {
                _enviroment = value;
                // Recomputed on every assignment so the suffix always matches the current
                // environment.
                setEnviromentSuffix();
            }
        }
        /// <summary>
        /// Can be set directly, but any later assignment to defaultEnviroment overwrites it.
        /// </summary>
        public string Enviroment_suffix_fs { get; set; } = string.Empty;

        public string LauncherReleaseNoteURL { get; set; } = string.Empty;

        public LauncherSettings()
        {
            // Computes the suffix for the enum's default value before any environment is assigned.
            setEnviromentSuffix();
        }
        private void setEnviromentSuffix()
        {
            // Production gets no suffix. Every other environment gets "-" plus its name from
            // EnviromentUtil.
            this.Enviroment_suffix_fs = (_enviroment == Enviroment.Production)
                                        ? string.Empty
                                        : "-" + EnviromentUtil.GetEnviroment(_enviroment);
        }
    }


}
