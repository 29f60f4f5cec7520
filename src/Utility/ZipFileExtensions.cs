using System;
using System.IO;
using System.IO.Compression;

namespace MeldeRen.Utility
{
    public static class ZipFileExtensions
    {
        /// <summary>
        /// Keeps existing files: ExtractToFile throws IOException when a destination file already
        /// exists.
        /// </summary>
        public static void ExtractToDirectory(this ZipArchive source, string destinationDirectoryName, IProgress<UpdateProgress> progress)
        {
            ExtractToDirectory(source, destinationDirectoryName, progress, false);
        }
        //
        // Summary:
        //     Extracts the contents of a zip archive to a directory, optionally
        //     overwriting files that already exist, on the file system.
        //
        // Parameters:
        //   source:
        //     The System.IO.Compression.ZipArchive to extract files from.
        //
        //   destinationDirectoryName:
        //     The path to the directory on the file system. The path is permitted
        //     to specify relative or absolute path information. Relative path
        //     information is interpreted as relative to the current working directory.
        public static void ExtractToDirectory(this ZipArchive source, string destinationDirectoryName, IProgress<UpdateProgress> progress, bool overwrite)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            if (destinationDirectoryName == null)
                throw new ArgumentNullException("destinationDirectoryName");

            // Creates the root if needed. FullName gives the absolute path used in the containment
            // check below; it ends in a separator, so a sibling folder such as Build2 beside Build
            // does not pass it.
            DirectoryInfo di = Directory.CreateDirectory(destinationDirectoryName);
            string destinationFullPath = di.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            int processed = 0;
            foreach (ZipArchiveEntry entry in source.Entries)
            {
                processed++;
                // GetFullPath resolves ".." segments, so an entry such as "../x.dll" resolves
                // outside the root and is rejected before anything is written.
                string fileDestinationPath = Path.GetFullPath(Path.Combine(destinationFullPath, entry.FullName));
                if (!fileDestinationPath.StartsWith(destinationFullPath, StringComparison.OrdinalIgnoreCase))
                    throw new IOException("File is extracting to outside of the folder specified.");

                // Reported before the entry is written, so Processed counts the current entry;
                // with 10 entries the first report is 1 of 10. progress must not be null.
                progress.Report(new UpdateProgress(source.Entries.Count, processed, entry.FullName));

                // An entry whose name ends in a slash is a directory and must carry no data.
                if (Path.GetFileName(fileDestinationPath).Length == 0)
                {
                    if (entry.Length != 0L)
                    {
                        throw new IOException("Directory entry with data.");
                    }

                    Directory.CreateDirectory(fileDestinationPath);
                }
                else
                {
                    // Parent folders are created because an archive need not contain explicit
                    // directory entries.
                    Directory.CreateDirectory(Path.GetDirectoryName(fileDestinationPath));
                    entry.ExtractToFile(fileDestinationPath, overwrite);
                }
            }
        }
    }
    /// <summary>
    /// Immutable progress snapshot: Total entries in the archive and the 1-based position of
    /// CurrentItem.
    /// </summary>
    public class UpdateProgress
    {
        public UpdateProgress(int total, int processed, string currentItem)
        {
            this.Total = total;
            this.Processed = processed;
            this.CurrentItem = currentItem;
        }
        public int Total { get; }
        public int Processed { get; }
        public string CurrentItem { get; }
    }
}
