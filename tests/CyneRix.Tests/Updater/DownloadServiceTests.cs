using System.Net;
using System.Net.Sockets;
using CyneRix.UpdaterApp.Services;
using Xunit;

namespace CyneRix.Tests.Updater;

public class DownloadServiceTests
{
    [Fact]
    public async Task FileIsDownloadedWithProgressUpTo100()
    {
        var body = Enumerable.Range(0, 300_000).Select(i => (byte)i).ToArray();
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe");
        var progress = new ProgressLog();
        using var server = Serve(body, out var url);

        var result = await new DownloadService().DownloadLatestVersionAsync(path, url + "client.exe", progress, CancellationToken.None);

        Assert.Equal(path, result);
        Assert.Equal(body, File.ReadAllBytes(path));
        Assert.Equal(100, progress.Values.Last());
        File.Delete(path);
    }

    [Fact]
    public async Task MissingFileThrows()
    {
        using var server = Serve([1, 2, 3], out var url);

        await Assert.ThrowsAsync<HttpRequestException>(() => new DownloadService().DownloadLatestVersionAsync(
            Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe"), url + "missing.exe", null, CancellationToken.None));
    }

    // Serves body at /client.exe and 404 elsewhere, for one request, on a free loopback port.
    static HttpListener Serve(byte[] body, out string url)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();

        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        _ = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            if (context.Request.Url!.AbsolutePath == "/client.exe")
            {
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        });
        return listener;
    }

    sealed class ProgressLog : IProgress<double?>
    {
        public List<double?> Values { get; } = [];

        public void Report(double? value) => Values.Add(value);
    }
}
