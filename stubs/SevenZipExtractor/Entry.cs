/*
 * Stand-in for SevenZipExtractor's Entry (the SevenZipExtractor package is not served here).
 * One item of an ArchiveFile as handed to the output-path callback of ArchiveFile.Extract;
 * only the members this project reads are written.
 */
namespace SevenZipExtractor
{
    public class Entry
    {
        internal Entry(string fileName, bool isFolder)
        {
            FileName = fileName;
            IsFolder = isFolder;
        }

        /// <summary>Path of the item inside the archive.</summary>
        public string FileName { get; }

        public bool IsFolder { get; }
    }
}
