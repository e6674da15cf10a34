/*
 * Fetches strings, bytes or files through one shared HttpClient, which sends the client name and
 * assembly version as its User-Agent. Byte downloads stream the body into memory in 80 KB chunks.
 * After a chunk, progress is reported only when the whole percent has changed. File downloads hold
 * the whole body in memory first, then create the folder and write the file.
 */
using System.Reflection;

namespace Quamerio.Nas.Crc.Io;

/// <summary>
/// Downloads over HTTP. Progress is reported in whole percent (0-100), only when the server gives
/// the content length.
/// </summary>
public class Downloader : IDownloader
{
    private const int BUFFER_SIZE = 81920;

    private static readonly HttpClient sHttpClient = CreateHttpClient();

    public async Task<string> DownloadStringAsync(string url)
    {
        return await sHttpClient.GetStringAsync(url);
    }

    public async Task DownloadFileAsync(string url, string path, IProgress<int> progress)
    {
        var bytes = await DownloadBytesAsync(url, progress);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        await File.WriteAllBytesAsync(path, bytes);
    }

    public async Task<byte[]> DownloadBytesAsync(string url, IProgress<int> progress)
    {
        using var response = await sHttpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        // A non-success status code throws before any of the body is read.
        response.EnsureSuccessStatusCode();

        var total = response.Content.Headers.ContentLength;
        await using var stream = await response.Content.ReadAsStreamAsync();
        using var memory = new MemoryStream();
        var buffer = new byte[BUFFER_SIZE];
        // Starts at -1 so that the first chunk always reports, even when it rounds down to 0
        // percent.
        var lastPercent = -1;
        int read;
        while ((read = await stream.ReadAsync(buffer)) > 0)
        {
            memory.Write(buffer, 0, read);
            if (total > 0)
            {
                // For example, 40,960 of 204,800 bytes gives 4,096,000 / 204,800 = 20 percent.
                var percent = (int)(memory.Length * 100 / total.Value);
                if (percent != lastPercent)
                {
                    lastPercent = percent;
                    progress?.Report(percent);
                }
            }
        }

        return memory.ToArray();
    }

    private static HttpClient CreateHttpClient()
    {
        var client = new HttpClient();
        var version = Assembly.GetExecutingAssembly().GetName().Version;
        client.DefaultRequestHeaders.UserAgent.ParseAdd($"{Constants.CLIENT_NAME}/{version}");
        return client;
    }
}
