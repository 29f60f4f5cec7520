/*
 * Tests for launcher start-up: command-line parsing of the environment and URL options,
 * housekeeping of installer and version files in a folder, the two-way mapping between environment
 * names and values, the file-name suffix that follows the chosen environment, and the debug dump
 * of settings.
 */
using System.IO;
using System.Linq;
using CommandLine;
using MeldeRen.Utility;
using Xunit;

namespace MeldeRen.Tests
{
    public class StartTests
    {
        [Fact]
        public void CommandLineGivesDefaultsAndReadsEnvAndUrl()
        {
            ArgsOptions none = null, given = null;
            // With no arguments, WithParsed still runs and receives the option defaults.
            Parser.Default.ParseArguments<ArgsOptions>(new string[0]).WithParsed(o => none = o);
            Parser.Default.ParseArguments<ArgsOptions>(new[] { "--env", "UAT", "--url", "http://127.0.0.1:8080" }).WithParsed(o => given = o);

            // The environment defaults to "PROD" and the URL to null when neither is given.
            Assert.Equal("PROD", none.enviroment);
            Assert.Null(none.url);
            Assert.Equal("UAT", given.enviroment);
            Assert.Equal("http://127.0.0.1:8080", given.url);
        }

        [Fact]
        public void UnknownOptionDoesNotParse()
        {
            bool parsed = false;
            // An unknown option fails parsing, so the WithParsed callback never runs.
            Parser.Default.ParseArguments<ArgsOptions>(new[] { "--nope" }).WithParsed(o => parsed = true);
            Assert.False(parsed);
        }

        [Fact]
        public void HousekeepingDeletesInstallersAndEncryptsOldVersionFiles()
        {
            string root = FileServer.TempDir();
            // The plain installer name plus one name for each environment suffix; all of these
            // must be deleted.
            string[] installers = { "LorneLiaSetup.exe", "LorneLiaSetup-prd.exe", "LorneLiaSetup-uat.exe", "LorneLiaSetup-stg.exe", "LorneLiaSetup-dev.exe" };
            // LorneLia.exe and LorneLiaSetup-old.exe are written too and must survive, so deletion
            // is checked to match only the listed names.
            foreach (string name in installers.Concat(new[] { "LorneLia.exe", "LorneLiaSetup-old.exe" }))
                File.WriteAllText(Path.Combine(root, name), "x");
            // A UAT version in plain text; housekeeping must turn it into a .ver file and remove
            // the .txt.
            File.WriteAllText(Path.Combine(root, "version-uat.txt"), "1.2.3");
            // The dev .txt is expected to stay, with no .ver made from it.
            File.WriteAllText(Path.Combine(root, "version-dev.txt"), "0.0.0");

            LauncherUtility.DeleteLaunchInstallers(root);
            LauncherUtility.ReplaceOldVersionTXT(root);

            Assert.All(installers, name => Assert.False(File.Exists(Path.Combine(root, name)), name));
            Assert.True(File.Exists(Path.Combine(root, "LorneLia.exe")));
            Assert.True(File.Exists(Path.Combine(root, "LorneLiaSetup-old.exe")));
            Assert.False(File.Exists(Path.Combine(root, "version-uat.txt")));
            // Reading the new .ver back gives the full five-part form of "1.2.3".
            Assert.Equal("1.2.3.Release.0", Files.GetLocalVersion(Path.Combine(root, "version-uat.ver")).ToString());
            Assert.True(File.Exists(Path.Combine(root, "version-dev.txt")));
            Assert.False(File.Exists(Path.Combine(root, "version-dev.ver")));
        }

        [Fact]
        public void EnviromentNamesMapBothWaysAndSuffixFollowsEnviroment()
        {
            // Name lookup ignores case, "uAt" gives UAT, and an unrecognised name falls back to
            // Production.
            Assert.Equal(Enviroment.UAT, EnviromentUtil.GetEnviroment("uAt"));
            Assert.Equal(Enviroment.Staging, EnviromentUtil.GetEnviroment("STG"));
            Assert.Equal(Enviroment.Dev, EnviromentUtil.GetEnviroment("dev"));
            Assert.Equal(Enviroment.Production, EnviromentUtil.GetEnviroment("unknown"));
            // The reverse mapping gives short lower-case names, such as "stg" and "prd".
            Assert.Equal("stg", EnviromentUtil.GetEnviroment(Enviroment.Staging));
            Assert.Equal("prd", EnviromentUtil.GetEnviroment(Enviroment.Production));

            var settings = new LauncherSettings();
            // A fresh LauncherSettings defaults to Production, whose suffix is empty; other
            // environments add a hyphen and the short name, such as "-dev".
            Assert.Equal("", settings.Enviroment_suffix_fs);
            settings.defaultEnviroment = Enviroment.Dev;
            Assert.Equal("-dev", settings.Enviroment_suffix_fs);
            settings.defaultEnviroment = Enviroment.Production;
            Assert.Equal("", settings.Enviroment_suffix_fs);
        }

        [Fact]
        public void DebugStringHoldsEverySettingWithItsName()
        {
            // Two Settings that differ in UrlRepo, so their debug strings must differ.
            ISettings first = new Settings { UrlRepo = "http://127.0.0.1:8080", FileNameLauncherInstaller = "LorneLiaSetup-uat.exe" };
            ISettings second = new Settings { UrlRepo = "http://127.0.0.1:9090" };

            string debug = first.ToDebugString();

            // Each setting appears as a quoted name-value pair, which suggests JSON-style output.
            Assert.Contains("\"UrlRepo\":\"http://127.0.0.1:8080\"", debug);
            Assert.Contains("\"FileNameLauncherInstaller\":\"LorneLiaSetup-uat.exe\"", debug);
            // APPNAME is present although it is never set here, so it comes from a default or
            // constant.
            Assert.Contains("\"APPNAME\":\"LorneLia\"", debug);
            Assert.NotEqual(debug, second.ToDebugString());
        }
    }
}
