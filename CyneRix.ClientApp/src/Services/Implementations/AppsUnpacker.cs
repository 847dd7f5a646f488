using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using SevenZipExtractor;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Readers;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CyneRix.ClientApp.Services.Implementations
{
    public class AppsUnpacker : IAppsUnpacker
    {
        private readonly ISettingsManager settingsManager;
        private readonly ILogger logger;

        public static readonly List<string> UncompressBlacklistApps = new()
        {
            "Chk_EmsisoftEmergencyKit",
            "Chk_PortableRogueKillerx64",
        };

        private static readonly List<string> ArchiveExtensions = new()
        {
            ".7z",
            ".rar",
            ".zip"
        };

        private static readonly Dictionary<string, string> ZipPasswords = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Chk_Nirlauncher"] = "<NIRLAUNCHER_ARCHIVE_PASSWORD>"
        };

        private interface IUncompressor
        {
            void Uncompress(string filepath, string baseDirectory, string password = null);
        }

        private static readonly Dictionary<string, IUncompressor> Unpackers = new(StringComparer.OrdinalIgnoreCase)
        {
            [".7z"] = new _7zUncompressor(),
            [".rar"] = new DefaultUncompressor(),
            [".zip"] = new DefaultUncompressor()
        };

        // SFX executable file signatures.
        private static readonly byte[] Signature7z = new byte[] { 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C };   // 7-Zip SFX
        private static readonly byte[] SignatureRar = new byte[] { 0x52, 0x61, 0x72, 0x21 };               // WinRAR SFX
        private static readonly byte[] SignatureZip = new byte[] { 0x50, 0x4B, 0x03, 0x04 };               // ZIP container inside SFX

        public AppsUnpacker(ISettingsManager settingsManager, ILogger logger)
        {
            this.settingsManager = settingsManager;
            this.logger = logger;
        }
        public bool IsInstallerPacked(string filePath)
            => filePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) || 
               filePath.EndsWith(".tar", StringComparison.OrdinalIgnoreCase);

        public UnpackResult UnpackInstaller(string velverenName, string appName, string filePath)
        {
            string compressionType = Path.GetExtension(filePath);

            return compressionType.ToLowerInvariant() switch
            {
                ".zip" => InnerInstallerUnZip(velverenName, appName, filePath),
                ".tar" => InnerInstallerUnTar(velverenName, appName, filePath),
                _ => throw new NotSupportedException("Unsupported commpression type - " + compressionType),
            };
        }

        private UnpackResult InnerInstallerUnZip(string velverenName, string appName, string filePath)
        {
            string tempDir = Path.Combine(Path.GetTempPath(), appName);
            logger.LogDebug($"Extracting the installer for {appName}, {filePath}");
            ZipFile.ExtractToDirectory(filePath, tempDir, true);
            return new UnpackResult(Directory.GetFiles(tempDir)
                                             .FirstOrDefault(file => file.EndsWith("msi", StringComparison.OrdinalIgnoreCase) || file.EndsWith("exe", StringComparison.OrdinalIgnoreCase)),
                                    tempDir);
        }

        private UnpackResult InnerInstallerUnTar(string velverenName, string appName, string filePath)
        {
            logger.LogDebug($"Extracting the installer for {appName}, {filePath}");
            using var tarFile = File.OpenRead(filePath);
            string tempDir = Path.Combine(Path.GetTempPath(), appName);
            string rootDir = Path.GetFullPath(tempDir);
            if (!rootDir.EndsWith(Path.DirectorySeparatorChar))
                rootDir += Path.DirectorySeparatorChar;
            Byte[] buffer = new Byte[100];
            while (true)
            {
                tarFile.Read(buffer, 0, 100);
                string name = Encoding.ASCII.GetString(buffer).Trim('\0');
                if (String.IsNullOrWhiteSpace(name))
                    break;
                tarFile.Seek(24, SeekOrigin.Current);
                tarFile.Read(buffer, 0, 12);
                long size = Convert.ToInt64(Encoding.UTF8.GetString(buffer, 0, 12).Trim('\0').Trim(), 8);
                tarFile.Seek(376L, SeekOrigin.Current);
                string outPath = Path.GetFullPath(Path.Combine(tempDir, name));
                if (!outPath.StartsWith(rootDir, StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogDebug($"Skipping tar entry '{name}' outside of {tempDir}");
                    tarFile.Seek(size, SeekOrigin.Current);
                }
                else
                {
                    if (!Directory.Exists(Path.GetDirectoryName(outPath)))
                        Directory.CreateDirectory(Path.GetDirectoryName(outPath));
                    if (!name.EndsWith('/'))
                    {
                        using var outStream = File.Open(outPath, FileMode.Create, FileAccess.Write);
                        Byte[] buf = new Byte[size];
                        tarFile.Read(buf, 0, buf.Length);
                        outStream.Write(buf, 0, buf.Length);
                    }
                }
                long pos = tarFile.Position;
                long offset = 512 - (pos % 512);
                if (offset == 512)
                    offset = 0;
                tarFile.Seek(offset, SeekOrigin.Current);
            }
            return new UnpackResult(Directory.GetFiles(tempDir)
                                             .FirstOrDefault(file => file.EndsWith("msi", StringComparison.OrdinalIgnoreCase) || file.EndsWith("exe", StringComparison.OrdinalIgnoreCase)),
                                    tempDir);
        }

        public bool CanUncompress(string velverenName, string filePath)
        {
            bool allowsUncompressing = settingsManager.GetDownloadSettings()?.UncompressPortableApps ?? false;

            bool canUncompressAnyway = !UncompressBlacklistApps.Contains(velverenName, StringComparer.OrdinalIgnoreCase);
            bool isCompressed = ArchiveExtensions.Contains(Path.GetExtension(filePath), StringComparer.OrdinalIgnoreCase) || IsSfx(filePath);
            return allowsUncompressing && canUncompressAnyway && isCompressed;
        }

        public void Uncompress(string velverenName, string appName, string filepath, string directory)
        {
            try
            {
                logger.LogDebug($"[{appName}]: Extracting {filepath}...");

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                string? password;
                ZipPasswords.TryGetValue(velverenName, out password);

                if (IsSfx(filepath))
                {
                    UncompressSfx(filepath, directory, password);
                }
                else
                {
                    var extension = Path.GetExtension(filepath).ToLower();
                    Unpackers.TryGetValue(extension, out var unpacker);
                    unpacker ??= new DefaultUncompressor();
                    unpacker.Uncompress(filepath, directory, password);
                }

                logger.LogDebug($"[{appName}]: File {filepath} has been extracted succesfully.");
            }
            catch (Exception ex)
            {
                logger.LogError($"[{appName}]: Failed to extract file '{filepath}' due to an error {ex.Message}.");
                SafeRemoveDirectory(directory);
                throw;
            }
        }

        private class DefaultUncompressor : IUncompressor
        {
            public void Uncompress(string filepath, string baseDirectory, string password = null)
            {
                var readerOptions = new ReaderOptions
                {
                    Password = password
                };

                using var archive = ArchiveFactory.Open(filepath, readerOptions);
                var entries = archive.Entries.Where(e => !e.IsDirectory);
                foreach (var entry in entries)
                {
                    var options = new ExtractionOptions()
                    {
                        ExtractFullPath = true,
                        Overwrite = true
                    };
                    entry.WriteToDirectory(baseDirectory, options);
                }
            }
        }
        private class _7zUncompressor : IUncompressor
        {
            public void Uncompress(string filepath, string baseDirectory, string password = null)
            {
                using ArchiveFile archiveFile = new ArchiveFile(filepath);
                archiveFile.Extract(baseDirectory, overwrite: false, password: password);
            }
        }

        private static bool IsSfx(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                    return true;

                var ext = Path.GetExtension(filePath);
                var bytes = File.ReadAllBytes(filePath);

                return !ArchiveExtensions.Contains(ext, StringComparer.OrdinalIgnoreCase)
                       && (ContainsSfxSignature(bytes, Signature7z)
                           || ContainsSfxSignature(bytes, SignatureRar)
                           || ContainsSfxSignature(bytes, SignatureZip));
            }
            catch
            {
                return false;
            }
        }

        private static bool ContainsSfxSignature(byte[] data, byte[] signature)
        {
            for (int i = 0; i <= data.Length - signature.Length; i++)
            {
                bool match = true;
                for (int j = 0; j < signature.Length; j++)
                {
                    if (data[i + j] != signature[j])
                    {
                        match = false;
                        break;
                    }
                }
                if (match) return true;
            }
            return false;
        }

        private static void SafeRemoveDirectory(string dir)
        {
            try
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
            catch { }
        }

        private static void UncompressSfx(string filePath, string outDir, string? password = null)
        {
            var psi = new ProcessStartInfo
            {
                FileName = SystemHelper.Get7zLibraryPath(),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            psi.ArgumentList.Add("x");
            psi.ArgumentList.Add(filePath);
            psi.ArgumentList.Add($"-p{password}");
            psi.ArgumentList.Add($"-o{outDir}");
            psi.ArgumentList.Add("-y");

            using var proc = Process.Start(psi);
            proc.WaitForExit();
        }
    }
}
