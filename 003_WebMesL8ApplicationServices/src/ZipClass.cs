using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace WebMes_L8.Application.Services
{
    /// <summary>
    /// 把下载下来的 EL 图片目录压成 zip（SharpZipLib）。
    /// </summary>
    public class ZipClass
    {
        /// <summary>把目录（含子目录）压缩到 zipPath，level 为 0-9 的压缩级别；目录不存在时生成空的 zip。</summary>
        public void ZipFileFromDirectory(string directory, string zipPath, int level)
        {
            var folder = Path.GetDirectoryName(zipPath);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            using (var zip = new ZipOutputStream(File.Create(zipPath)))
            {
                zip.SetLevel(level);
                if (!Directory.Exists(directory)) return;
                foreach (var file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
                {
                    var name = Path.GetRelativePath(directory, file).Replace('\\', '/');
                    zip.PutNextEntry(new ZipEntry(ZipEntry.CleanName(name)) { DateTime = File.GetLastWriteTime(file) });
                    using (var input = File.OpenRead(file)) input.CopyTo(zip);
                    zip.CloseEntry();
                }
            }
        }
    }
}
