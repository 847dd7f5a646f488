/*
 * Unpacks downloaded archives in two ways. Installer archives (.zip or .tar) are expanded into a
 * per-app folder under the temp path, and the first top-level .msi or .exe found there is returned
 * with that folder. Portable-app archives are expanded into a given directory by an uncompressor
 * chosen by extension, after which the archive is deleted. The .tar reader walks 512-byte headers
 * by hand, while .zip uses System.IO.Compression. IsInstallerPacked matches the extensions
 * UnpackInstaller accepts, and IsCompressed matches the keys of the uncompressor table.
 */
using CyneRix.Core.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Text;
using Unity;

namespace CyneRix.ClientApp.Helper
{
    public static class Unpacker
    {
        /// <summary>
        /// Resolved once from the application container when the class is first used, so the
        /// container must be set up before any member here is reached.
        /// </summary>
        private static ILogger logger = App.UnityContainer.Resolve<ILogger>();
        /// <summary>
        /// Keys compare case-insensitively. .rar and .zip share the default uncompressor, and
        /// Uncompress also falls back to it for any extension not listed.
        /// </summary>
        private static readonly Dictionary<string, IUncompressor> Unpackers = new(StringComparer.OrdinalIgnoreCase)
        {
            [".7z"] = new _7zUncompressor(),
            [".rar"] = new DefaultUncompressor(),
            [".zip"] = new DefaultUncompressor()
        };

        public static bool IsInstallerPacked(string filePath)
        {
            return filePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)
                || filePath.EndsWith(".tar", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Dispatches on the lower-cased extension. Anything other than .zip or .tar throws
        /// NotSupportedException, and IsInstallerPacked accepts exactly those two.
        /// </summary>
        public static (string targetFileName, string baseDirectory) UnpackInstaller(string appKey, string filePath)
        {
            string extension = Path.GetExtension(filePath);
            switch (extension.ToLowerInvariant())
            {
                case ".zip":
                    return InnerInstallerUnZip(appKey, filePath);
                case ".tar":
                    return InnerInstallerUnTar(appKey, filePath);
                default:
                    throw new NotSupportedException("Unsupported commpression type - " + extension);
            }
        }

        private static (string targetFileName, string baseDirectory) InnerInstallerUnZip(string appKey, string filePath)
        {
            string tempFolder = Path.Combine(Path.GetTempPath(), appKey);
            // Overwrite is on, so files left in the same temp folder by an earlier run are
            // replaced rather than raising an error.
            ZipFile.ExtractToDirectory(filePath, tempFolder, true);
            // Only the top level of the folder is searched, and names are matched on their ending
            // without a dot. The result is null when no such file exists.
            return (Directory.GetFiles(tempFolder).FirstOrDefault((file) => file.EndsWith("msi", StringComparison.OrdinalIgnoreCase) || file.EndsWith("exe", StringComparison.OrdinalIgnoreCase)), tempFolder);
        }
        private static (string targetFileName, string baseDirectory) InnerInstallerUnTar(string appKey, string filePath)
        {
            using (var file = File.OpenRead(filePath))
            {
                string tempFolder = Path.Combine(Path.GetTempPath(), appKey);
                // The trailing separator makes the prefix check below reject sibling folders that
                // merely share the name, e.g. Temp\app2 when the root is Temp\app.
                string rootPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(tempFolder)) + Path.DirectorySeparatorChar;
                byte[] buffer = new byte[100];
                // Each entry is a 512-byte header: 100 bytes of name, 24 skipped, 12 bytes of
                // size, then 376 skipped (100+24+12+376 = 512). The data follows, padded to a
                // 512-byte boundary.
                while (true)
                {
                    file.Read(buffer, 0, 100);
                    var name = Encoding.ASCII.GetString(buffer).Trim('\0');
                    // An empty name marks a zero-filled block, which ends the loop.
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        break;
                    }
                    file.Seek(24, SeekOrigin.Current);
                    file.Read(buffer, 0, 12);
                    // The size field is octal text, e.g. "00000001750" gives 1000 bytes.
                    var size = Convert.ToInt64(Encoding.UTF8.GetString(buffer, 0, 12).Trim('\0').Trim(), 8);
                    file.Seek(376L, SeekOrigin.Current);

                    string targetPath = Path.GetFullPath(Path.Combine(tempFolder, name));
                    // An entry whose resolved path leaves the extraction folder, such as ../x,
                    // stops the extraction with an IOException.
                    if (!targetPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("Archive entry '" + name + "' is outside of the extraction directory.");
                    if (!Directory.Exists(Path.GetDirectoryName(targetPath)))
                        Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                    // Names ending in '/' are directory entries. Only the folder above is created,
                    // and no data is read for them.
                    if (!name.EndsWith('/'))
                    {
                        using (var output = File.Open(targetPath, FileMode.Create, FileAccess.Write))
                        {
                            byte[] buf = new byte[size];
                            file.Read(buf, 0, buf.Length);
                            output.Write(buf, 0, buf.Length);
                        }
                    }

                    var pos = file.Position;

                    // Skips padding to the next header. At position 1000, 1000 % 512 = 488, so 24
                    // bytes are skipped to reach 1024. A position already on a boundary gives 512,
                    // which is reset to 0.
                    var offset = 512 - (pos % 512);
                    if (offset == 512)
                    {
                        offset = 0;
                    }

                    file.Seek(offset, SeekOrigin.Current);
                }
                return (Directory.GetFiles(tempFolder).FirstOrDefault((file) => file.EndsWith("msi", StringComparison.OrdinalIgnoreCase) || file.EndsWith("exe", StringComparison.OrdinalIgnoreCase)), tempFolder);
            }
        }

        public static bool IsCompressed(string filePath)
        {
            return filePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)
                || filePath.EndsWith(".7z", StringComparison.OrdinalIgnoreCase)
                || filePath.EndsWith(".rar", StringComparison.OrdinalIgnoreCase);
        }
        public static void Uncompress(string appKey, string filepath, string directory)
        {
            try
            {
                logger.LogDebug($"[{appKey}]: Extracting {filepath}...");
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                var extension = Path.GetExtension(filepath).ToLower();
                // For unknown extensions TryGetValue leaves unpacker null, and the next line
                // replaces it with the default.
                Unpackers.TryGetValue(extension, out var unpacker);
                unpacker ??= new DefaultUncompressor();
                unpacker.Uncompress(filepath, directory);
                try
                {
                    // The archive is removed once extracted. A failure to remove it is only logged
                    // as a warning and does not fail the extraction.
                    File.Delete(filepath);
                }
                catch (Exception ex) { logger.LogWarning($"Unable to remove '{filepath}' due to an error " + ex.Message); }
                logger.LogDebug($"[{appKey}]: File {filepath} has been extracted succesfully.");
            }
            catch (Exception ex)
            {
                // Extraction errors are logged with the app key and rethrown unchanged to the
                // caller.
                logger.LogError($"[{appKey}]: Failed to extract file '{filepath}' due to an error {ex.Message}.");
                throw;
            }
        }
    }
}
