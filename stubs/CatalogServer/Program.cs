/*
 * Stands in for the online catalog and release-info server, which can't be reached from here.
 * Serves every file of the data folder (copied beside the program) on http://localhost:5080/:
 * catalog.json (the app catalog the client's ApplicationService reads), updater.json (the release
 * info the client's ReleaseInfoProvider reads) and the app files under apps/. Runs until stopped.
 */
using System.Net;

var root = Path.Combine(AppContext.BaseDirectory, "data") + Path.DirectorySeparatorChar;
using var listener = new HttpListener();
listener.Prefixes.Add("http://localhost:5080/");
listener.Start();
Console.WriteLine($"Serving {root} on http://localhost:5080/ (Ctrl+C stops).");

while (true)
{
    var context = await listener.GetContextAsync();
    _ = Task.Run(() => Serve(context));
}

void Serve(HttpListenerContext context)
{
    using var response = context.Response;
    var path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url!.AbsolutePath.TrimStart('/'))));
    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath}");
    if (!path.StartsWith(root) || !File.Exists(path))
    {
        response.StatusCode = 404;
        return;
    }

    response.ContentType = path.EndsWith(".json") ? "application/json" : "application/octet-stream";
    using var file = File.OpenRead(path);
    response.ContentLength64 = file.Length;
    file.CopyTo(response.OutputStream);
}
