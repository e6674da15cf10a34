/*
 * Async URL downloads to a string, a file path or a byte array; the file and byte variants report
 * integer progress.
 */
using System;
using System.Threading.Tasks;

namespace Quamerio.Nas.Crc.Io;

public interface IDownloader
{
    Task<string> DownloadStringAsync(string url);
    Task DownloadFileAsync(string url, string path, IProgress<int> progress);
    Task<byte[]> DownloadBytesAsync(string url, IProgress<int> progress);
}
