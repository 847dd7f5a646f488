/*
 * Extracts an archive with SevenZipExtractor, resolving each entry against the target directory,
 * rejecting entries that would land outside it and skipping files that already exist.
 */
namespace CyneRix.ClientApp.Helper
{
    using System.IO;
    using SevenZipExtractor;

    public class _7zUncompressor : IUncompressor
    {
        public void Uncompress(string filepath, string baseDirectory)
        {
            using var archiveFile = new ArchiveFile(filepath);
            // A null or empty base directory means the current directory.
            var rootPath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            archiveFile.Extract(entry =>
            {
                var outputPath = Path.GetFullPath(Path.Combine(rootPath, entry.FileName));
                if (!IsWithinDirectory(rootPath, outputPath))
                {
                    throw new IOException($"Archive entry '{entry.FileName}' resolves outside the target directory.");
                }

                // A null return leaves the entry unextracted, so existing files are kept.
                if (entry.IsFolder || !File.Exists(outputPath))
                {
                    return outputPath;
                }

                return null;
            });
            archiveFile?.Dispose();
        }

        private static bool IsWithinDirectory(string rootPath, string fullPath)
        {
            // Example: root C:\out and entry ..\x.txt give relative ..\x.txt, which is rejected;
            // another drive gives a rooted path, also rejected.
            var relative = Path.GetRelativePath(rootPath, fullPath);
            return !Path.IsPathRooted(relative)
                && relative != ".."
                && !relative.StartsWith(".." + Path.DirectorySeparatorChar)
                && !relative.StartsWith(".." + Path.AltDirectorySeparatorChar);
        }
    }
}
