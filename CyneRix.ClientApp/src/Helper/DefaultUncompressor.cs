/*
 * Extracts every file entry of an archive into a base directory with SharpCompress, recreating
 * each entry's relative path and overwriting existing files.
 */
namespace CyneRix.ClientApp.Helper
{
    using System.Linq;
    using SharpCompress.Archives;
    using SharpCompress.Common;

    public class DefaultUncompressor : IUncompressor
    {
        public void Uncompress(string filepath, string baseDirectory)
        {
            using var archive = ArchiveFactory.Open(filepath);
            // Directory entries are skipped because writing files with full paths creates their
            // folders.
            foreach (var entry in archive.Entries.Where(e => !e.IsDirectory))
            {
                entry.WriteToDirectory(baseDirectory, new ExtractionOptions() { ExtractFullPath = true, Overwrite = true });
            }
        }
    }
}
