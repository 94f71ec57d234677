// Stand-in for the YZL.Compress UPK unpacker: a .upk is a zip, unpacked on a worker thread with progress in bytes.
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace YZL.Compress.Info
{
    public delegate void ProgressDelegate(long all, long now);
}

namespace YZL.Compress.UPK
{
    using YZL.Compress.Info;

    public static class UPKFolder
    {
        // Reports (total uncompressed bytes, bytes written) while writing; the last report, after every
        // file is closed, has now == all. An archive with no bytes reports (1, 1) so that callers that
        // wait for all != 0 && all == now still finish. A failure is logged and ends the reports.
        public static Task UnPackFolderAsync(string upkFile, string outDir, ProgressDelegate progress)
        {
            return Task.Run(() =>
            {
                try
                {
                    UnPack(upkFile, outDir, progress);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("UPK unpack failed: " + upkFile + ": " + e.Message);
                }
            });
        }

        static void UnPack(string upkFile, string outDir, ProgressDelegate progress)
        {
            string root = Path.GetFullPath(outDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar))
            {
                root += Path.DirectorySeparatorChar;
            }
            using (ZipArchive zip = ZipFile.OpenRead(upkFile))
            {
                long all = 0;
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    all += e.Length;
                }
                long now = 0;
                byte[] buffer = new byte[64 * 1024];
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    string target = Path.GetFullPath(Path.Combine(root, e.FullName));
                    if (!target.StartsWith(root, StringComparison.Ordinal))
                    {
                        throw new IOException("entry outside the target folder: " + e.FullName);
                    }
                    if (e.FullName.EndsWith("/") || e.FullName.EndsWith("\\"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream input = e.Open())
                    using (FileStream output = File.Create(target))
                    {
                        int n;
                        while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, n);
                            now += n;
                            if (now < all && progress != null)
                            {
                                progress(all, now);
                            }
                        }
                    }
                }
                if (progress != null)
                {
                    progress(all == 0 ? 1 : all, all == 0 ? 1 : all);
                }
            }
        }
    }
}
