/*
 * Tests for updating: the launcher feed check in mdlAutoUpdater, reading online and local versions
 * and release notes through Files, zip extraction with progress reports, overwrite rules and path
 * containment, and the reachability check in NetworkChecker. Most tests use a FileServer on a
 * loopback port and a fresh temporary folder, so no outside network is needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using com.melroria.AutoUpdater;
using MeldeRen.Network;
using MeldeRen.Utility;
using Xunit;

namespace MeldeRen.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// The changelog URL is the download URL plus "/notes", which lets the tests check both
        /// fields from one value.
        /// </summary>
        private static string Feed(string version, string url) =>
            $"<item><version>{version}</version><url>{url}</url><changelog>{url}/notes</changelog></item>";

        [Fact]
        public void LauncherUpdateCheckReadsTheFeedOnce()
        {
            var launcher = typeof(AppVersion).Assembly;
            // A feed on a port with no listener refuses the connection, and no update is reported.
            mdlAutoUpdater.Start($"http://127.0.0.1:{FileServer.FreePort()}/launcher/launcher.xml", launcher);
            Assert.False(mdlAutoUpdater.IsUpdateAvailable);

            using (var server = new FileServer())
            {
                string feedUrl = server.Url + "/launcher-uat/launcher.xml";
                server.Put("/launcher-uat/launcher.xml", Feed("99.1.0.0", server.Url + "/LorneLiaSetup-uat.exe"));
                mdlAutoUpdater.Start(feedUrl, launcher);

                Assert.True(mdlAutoUpdater.IsUpdateAvailable);
                Assert.Equal(server.Url + "/LorneLiaSetup-uat.exe", mdlAutoUpdater.DownloadURL);
                Assert.Equal(server.Url + "/LorneLiaSetup-uat.exe/notes", mdlAutoUpdater.ReleaseNotesURL);
                // A four-part feed version becomes Release with its fourth part as the build
                // number.
                Assert.Equal("99.1.0.Release.0", mdlAutoUpdater.onLineVersion.ToString());

                // The second feed offers an older version and a different URL, yet the earlier
                // result stays: once a feed has been read, later Start calls leave the values
                // unchanged.
                server.Put("/launcher-uat/launcher.xml", Feed("0.0.1.0", server.Url + "/other.exe"));
                mdlAutoUpdater.Start(feedUrl, launcher);
                Assert.True(mdlAutoUpdater.IsUpdateAvailable);
                Assert.Equal(server.Url + "/LorneLiaSetup-uat.exe", mdlAutoUpdater.DownloadURL);
            }
        }

        [Fact]
        public void FilesReadTheRepositoryAndTheLocalVersion()
        {
            using (var server = new FileServer())
            {
                server.Put("/installer-uat/version-uat.txt", "1.4.0.Beta.2");
                server.Put("/installer-uat/ReleaseNotes-uat.txt", "one\r\ntwo");

                Assert.Equal("1.4.0.Beta.2", Files.GetOnlineVersion(server.Url + "/installer-uat/version-uat.txt").ToString());
                // A missing version file gives null, while missing release notes give an empty
                // string.
                Assert.Null(Files.GetOnlineVersion(server.Url + "/installer/version.txt"));
                Assert.Equal("one\r\ntwo", Files.GetReleaseNotes(server.Url + "/installer-uat/ReleaseNotes-uat.txt"));
                Assert.Equal("", Files.GetReleaseNotes(server.Url + "/installer/ReleaseNotes.txt"));
                Assert.True(Files.HttpFileExist(server.Url + "/installer-uat/version-uat.txt"));
                Assert.False(Files.HttpFileExist(server.Url + "/installer/version.txt"));
            }

            // The file does not exist yet, so the local version reads as 0.0.0.Release.0.
            string file = Path.Combine(FileServer.TempDir(), "version-uat.ver");
            Assert.Equal("0.0.0.Release.0", Files.GetLocalVersion(file).ToString());
            Files.Save_Version_File(file, "2.1.0.Beta.3");
            // The saved file must not hold the version as plain text, yet reading it back restores
            // it exactly.
            Assert.DoesNotContain("2.1.0", File.ReadAllText(file));
            Assert.Equal("2.1.0.Beta.3", Files.GetLocalVersion(file).ToString());
        }

        /// <summary>
        /// Report adds each value straight to the list, so reports can be checked in order right
        /// after extraction returns.
        /// </summary>
        private class Recorder : IProgress<UpdateProgress>
        {
            public readonly List<UpdateProgress> Reports = new List<UpdateProgress>();
            public void Report(UpdateProgress value) => Reports.Add(value);
        }

        /// <summary>
        /// Arguments come in pairs of entry name and text. leaveOpen keeps the stream alive after
        /// the writing archive is disposed, and the rewound stream is opened again for reading.
        /// </summary>
        private static ZipArchive Zip(params string[] namesAndTexts)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                for (int i = 0; i < namesAndTexts.Length; i += 2)
                    using (var writer = new StreamWriter(zip.CreateEntry(namesAndTexts[i]).Open()))
                        writer.Write(namesAndTexts[i + 1]);
            stream.Position = 0;
            return new ZipArchive(stream);
        }

        [Fact]
        public void ExtractionReportsProgressAndMakesFolders()
        {
            string build = Path.Combine(FileServer.TempDir(), "Build-uat");
            var progress = new Recorder();
            // The third argument allows overwriting; "data/levels/1.txt" needs two nested folders
            // created.
            Zip("LorneLia.exe", "app", "data/levels/1.txt", "level").ExtractToDirectory(build, progress, true);

            // One report per entry: Processed counts 1 then 2 against a Total of 2, and
            // CurrentItem names the entry.
            Assert.Equal(new[] { 1, 2 }, progress.Reports.Select(p => p.Processed));
            Assert.All(progress.Reports, p => Assert.Equal(2, p.Total));
            Assert.Equal("data/levels/1.txt", progress.Reports[1].CurrentItem);
            Assert.Equal("level", File.ReadAllText(Path.Combine(build, "data", "levels", "1.txt")));
        }

        [Fact]
        public void ExtractionOverwritesOnlyWhenAskedAndKeepsInsideTheFolder()
        {
            string root = FileServer.TempDir();
            string build = Path.Combine(root, "Build");
            Zip("LorneLia.exe", "old").ExtractToDirectory(build, new Recorder(), true);
            Zip("LorneLia.exe", "new").ExtractToDirectory(build, new Recorder(), true);
            Assert.Equal("new", File.ReadAllText(Path.Combine(build, "LorneLia.exe")));

            // Without the overwrite flag, an existing file throws IOException and keeps its old
            // content.
            Assert.Throws<IOException>(() => Zip("LorneLia.exe", "newer").ExtractToDirectory(build, new Recorder()));
            Assert.Equal("new", File.ReadAllText(Path.Combine(build, "LorneLia.exe")));

            var progress = new Recorder();
            // An entry that climbs out of the target folder throws before anything is written.
            Assert.Throws<IOException>(() => Zip("../evil.txt", "x").ExtractToDirectory(build, progress, true));
            Assert.False(File.Exists(Path.Combine(root, "evil.txt")));
            // "../Build2" shares the prefix "Build", yet is still rejected.
            Assert.Throws<IOException>(() => Zip("../Build2/evil.txt", "x").ExtractToDirectory(build, progress, true));
            Assert.False(File.Exists(Path.Combine(root, "Build2", "evil.txt")));
            // Neither rejected archive extracted anything, so no progress was reported.
            Assert.Empty(progress.Reports);
        }

        [Fact]
        public void RemoteServiceIsAvailableOnlyOnStatus200()
        {
            var checker = new NetworkChecker();
            Exception error;
            using (var server = new FileServer())
            {
                server.Put("/launcher/launcher.xml", "<item/>");
                // Status 200 means available, with no error.
                Assert.True(checker.IsRemoteServiceAvailable(server.Url + "/launcher/launcher.xml", out error));
                Assert.Null(error);
                // A 404 is unavailable yet still gives no error, because the server did answer.
                Assert.False(checker.IsRemoteServiceAvailable(server.Url + "/missing.xml", out error));
                Assert.Null(error);
            }
            // A refused connection is unavailable and hands back the exception.
            Assert.False(checker.IsRemoteServiceAvailable($"http://127.0.0.1:{FileServer.FreePort()}/", out error));
            Assert.NotNull(error);
        }
    }
}
