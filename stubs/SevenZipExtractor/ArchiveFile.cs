/*
 * Stand-in for SevenZipExtractor's ArchiveFile (the SevenZipExtractor package is not served here).
 * Opens an archive (7z, zip, rar, tar...) and extracts it; the reading is handed on to SharpCompress,
 * so no 7z library file is loaded. Only the members this project calls are written.
 */
using System;
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Readers;

namespace SevenZipExtractor
{
    public class ArchiveFile : IDisposable
    {
        private readonly string archiveFilePath;
        private IArchive archive;

        public ArchiveFile(string archiveFilePath)
        {
            this.archiveFilePath = archiveFilePath;
        }

        /// <summary>
        /// Extracts every entry to the path the callback returns for it; a null path skips the entry.
        /// </summary>
        public void Extract(Func<Entry, string> getOutputPath)
        {
            foreach (var item in Open(null).Entries)
            {
                var outputPath = getOutputPath(new Entry(item.Key, item.IsDirectory));
                if (outputPath == null)
                {
                    continue;
                }

                if (item.IsDirectory)
                {
                    Directory.CreateDirectory(outputPath);
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(outputPath));
                item.WriteToFile(outputPath, new ExtractionOptions { Overwrite = true });
            }
        }

        /// <summary>
        /// Extracts every entry below outputFolder, keeping the archive's folders; existing files are
        /// kept unless overwrite is set.
        /// </summary>
        public void Extract(string outputFolder, bool overwrite = false, string password = null)
        {
            foreach (var item in Open(password).Entries)
            {
                if (item.IsDirectory)
                {
                    Directory.CreateDirectory(Path.Combine(outputFolder, item.Key));
                    continue;
                }

                if (!overwrite && File.Exists(Path.Combine(outputFolder, item.Key)))
                {
                    continue;
                }

                Directory.CreateDirectory(outputFolder);
                item.WriteToDirectory(outputFolder, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
            }
        }

        public void Dispose()
        {
            archive?.Dispose();
            archive = null;
        }

        private IArchive Open(string password)
        {
            archive?.Dispose();
            archive = ArchiveFactory.Open(archiveFilePath, new ReaderOptions { Password = password });
            return archive;
        }
    }
}
