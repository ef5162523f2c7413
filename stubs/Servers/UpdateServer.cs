// Stands in for the application update server (the es_update.asmx service that 007
// UpdateServerClientLibrary posts verCheck and fileUpdate to) and for the installer download
// the fileUpdate Path names. Answers from UpdateServer/latest.txt; wire format: gaps/libs.md §4.2.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace Servers
{
    /// <summary>Update server on http://127.0.0.1:{free port}/.</summary>
    public sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener _listener = new();
        private readonly string _dataDir;

        /// <summary>Starts the server; dataDir holds latest.txt and the installers.</summary>
        public UpdateServer(string dataDir = null)
        {
            _dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "UpdateServer");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseAddress = new Uri($"http://127.0.0.1:{port}/");
            _listener.Prefixes.Add(BaseAddress.ToString());
            _listener.Start();
            _ = Task.Run(ServeAsync);
        }

        /// <summary>Address of the server, to set as the client's BaseAddress.</summary>
        public Uri BaseAddress { get; }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(ctx));
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                string[][] rows = File.ReadAllLines(Path.Combine(_dataDir, "latest.txt"))
                    .Where(l => l.Trim().Length > 0 && !l.StartsWith('#')).Select(l => l.Split('\t')).ToArray();
                if (ctx.Request.HttpMethod == "POST" && (path.EndsWith("/verCheck") || path.EndsWith("/fileUpdate")))
                {
                    XElement req = XDocument.Load(ctx.Request.InputStream).Root;
                    XElement body = path.EndsWith("/verCheck") ? VerCheck(req, rows) : FileUpdate(req, rows, ctx.Request.Url);
                    if (body == null) { res.StatusCode = 404; return; }
                    Write(res, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(body.ToString()));
                }
                else if (ctx.Request.HttpMethod == "GET" && path.StartsWith("/download/"))
                {
                    // File names match without regard to case, as on the real (Windows) server.
                    string name = Uri.UnescapeDataString(path["/download/".Length..]);
                    string[] row = rows.FirstOrDefault(r => string.Equals(r[3], name, StringComparison.OrdinalIgnoreCase));
                    if (row == null) { res.StatusCode = 404; return; }
                    Write(res, "application/octet-stream", File.ReadAllBytes(Path.Combine(_dataDir, row[3])));
                }
                else res.StatusCode = 404;
            }
            catch (Exception)
            {
                res.StatusCode = 500;
            }
            finally
            {
                res.Close();
            }
        }

        // Lists the firm ids registered for the model; an unknown model gets an empty ModelInfo.
        private static XElement VerCheck(XElement req, string[][] rows)
        {
            string model = (string)req.Element("ModelInfo")?.Element("Model")?.Element("Name");
            var firms = rows.Where(r => r[0] == model).ToArray();
            var modelInfo = new XElement("ModelInfo");
            if (firms.Length > 0)
            {
                modelInfo.Add(new XElement("Model", new XElement("Name", model),
                    new XElement("Spec", (string)req.Element("ModelInfo").Element("Model").Element("Spec")),
                    new XElement("FirmInfo", firms.Select(r => new XElement("Firm", new XElement("Category"), new XElement("Id", r[1]), new XElement("ExtraInfo"))))));
            }
            return new XElement("ResponseInfo",
                new XElement("FirmUpdateToolInfo", new XElement("Version"), new XElement("Password")),
                new XElement("RegistInfo", modelInfo));
        }

        // VersionCheck 0 with the installer's Path when the latest version is newer than the
        // sent one, else 1; null (404) for a model and id not registered.
        private static XElement FileUpdate(XElement req, string[][] rows, Uri url)
        {
            XElement model = req.Element("FirmUpdateInfo")?.Element("Model");
            string name = (string)model?.Element("Name"), id = (string)model?.Element("Firm")?.Element("Id");
            string[] row = rows.FirstOrDefault(r => r[0] == name && r[1] == id);
            if (row == null) return null;
            bool newer = Version.Parse(row[2]) > Version.Parse((string)model.Element("Firm").Element("Version"));
            var info = new XElement("FirmUpdateInfo", new XElement("VersionCheck", newer ? 0 : 1));
            if (newer)
            {
                info.Add(new XElement("Firm", new XElement("ExtraInfo"), new XElement("Category"), new XElement("Id", id),
                    new XElement("Path", $"{url.GetLeftPart(UriPartial.Authority)}/download/{row[3]}"), new XElement("DLTime", 1)));
            }
            return new XElement("ResponseInfo", info);
        }

        private static void Write(HttpListenerResponse res, string contentType, byte[] bytes)
        {
            res.StatusCode = 200;
            res.ContentType = contentType;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes);
        }

        /// <summary>Stops the server.</summary>
        public void Dispose() => _listener.Close();
    }
}
