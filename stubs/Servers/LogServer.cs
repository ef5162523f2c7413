// Stand-in for the usage-log server that 001 (BfPlatformLib) sends to: `GET {base}ping/` answers the
// caller's address, `POST {base}file/` takes a multipart/form-data upload (text part "clientId", file part
// "file") and stores the file under {storeDir}/{clientId}/{file name}. Listens on http://127.0.0.1:{free port}/.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Servers;

public sealed class LogServer : IDisposable
{
    private HttpListener _listener;

    public string BaseUrl { get; }

    public string StoreDir { get; }

    public LogServer(string storeDir)
    {
        StoreDir = storeDir;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        BaseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        Start();
    }

    /// <summary>Starts listening again on the same address after Stop.</summary>
    public void Start()
    {
        _listener = new HttpListener();
        _listener.Prefixes.Add(BaseUrl);
        _listener.Start();
        var listener = _listener;
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                }
                finally
                {
                    context.Response.Close();
                }
            }
        });
    }

    /// <summary>Stops listening; callers then find the server unreachable.</summary>
    public void Stop() => _listener.Close();

    public void Dispose() => Stop();

    private void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/ping/")
        {
            response.OutputStream.Write(Encoding.UTF8.GetBytes(request.RemoteEndPoint.Address.ToString()));
        }
        else if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/file/")
        {
            response.StatusCode = (int)(StoreUpload(request) ? HttpStatusCode.OK : HttpStatusCode.BadRequest);
        }
        else
        {
            response.StatusCode = (int)HttpStatusCode.NotFound;
        }
    }

    private bool StoreUpload(HttpListenerRequest request)
    {
        var boundary = Regex.Match(request.ContentType ?? "", "^multipart/form-data;.*boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
        if (!boundary.Success)
        {
            return false;
        }

        using var body = new MemoryStream();
        request.InputStream.CopyTo(body);
        var parts = ReadParts(body.ToArray(), boundary.Groups[1].Value);
        // Every part of a form-data body must name its field (RFC 7578, 4.2).
        if (parts == null || parts.Any(p => p.Name == null))
        {
            return false;
        }

        var clientId = parts.FirstOrDefault(p => p.Name == "clientId");
        var file = parts.FirstOrDefault(p => p.Name == "file" && !string.IsNullOrEmpty(p.FileName));
        if (clientId.Name == null || file.Name == null)
        {
            return false;
        }

        var dir = Path.Combine(StoreDir, Path.GetFileName(Encoding.UTF8.GetString(clientId.Body)));
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(file.FileName)), file.Body);
        return true;
    }

    /// <summary>Splits a multipart body into its parts; null when it is not well formed.</summary>
    private static List<(string Name, string FileName, byte[] Body)> ReadParts(byte[] body, string boundary)
    {
        var data = new byte[] { 13, 10 }.Concat(body).ToArray();
        var delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
        var parts = new List<(string, string, byte[])>();
        var at = data.AsSpan().IndexOf(delimiter);
        while (at >= 0)
        {
            var start = at + delimiter.Length;
            if (data.AsSpan(start).StartsWith("--"u8))
            {
                return parts;
            }

            var length = data.AsSpan(start).IndexOf(delimiter);
            var headerEnd = length < 0 ? -1 : data.AsSpan(start, length).IndexOf("\r\n\r\n"u8);
            if (headerEnd < 0)
            {
                return null;
            }

            var headers = Encoding.UTF8.GetString(data, start, headerEnd);
            var disposition = Regex.Match(headers, "^Content-Disposition:\\s*form-data(;.*)$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var name = Regex.Match(disposition.Groups[1].Value, "(?<![\\w*])name=(?:\"([^\"]*)\"|([^;\\s]+))");
            var fileName = Regex.Match(disposition.Groups[1].Value, "(?<![\\w*])filename=(?:\"([^\"]*)\"|([^;\\s]+))");
            parts.Add((name.Success ? name.Groups[1].Value + name.Groups[2].Value : null,
                fileName.Success ? fileName.Groups[1].Value + fileName.Groups[2].Value : null,
                data.AsSpan(start + headerEnd + 4, length - headerEnd - 4).ToArray()));
            at = start + length;
        }

        return null;
    }
}
