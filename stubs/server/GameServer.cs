// Stand-in for the game's server (the app portal the launcher calls): serves on 127.0.0.1 what
// ServerAPI asks, in Json<T> answers with meta and data. The episode list comes from episodes.json
// and the episode bundles from bundles/. It stands in for a licence server too, so it always
// refuses: no key is valid, nothing is deactivated, no licences are listed. Free-user registrations
// are appended to a file. Anything else is 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

public sealed class GameServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly string _dataDir;
    private readonly string _registrations;

    /// <summary>Every request received, as "METHOD url" and the body's text, for the log.</summary>
    public List<string> Requests { get; } = new List<string>();

    public int Port { get; }

    public string Url => "http://127.0.0.1:" + Port;

    private GameServer(int port, string dataDir, string registrations)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        _dataDir = dataDir;
        _registrations = registrations;
        _listener.Prefixes.Add(Url + "/");
        _listener.Start();
        Task.Run(Serve);
    }

    /// <summary>Starts serving; port 0 picks a free one.</summary>
    public static GameServer Start(int port, string registrationsFile, string dataDir = null) =>
        new GameServer(port, dataDir ?? AppContext.BaseDirectory, registrationsFile);

    public void Dispose() => _listener.Close();

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            body = reader.ReadToEnd();
        lock (Requests) Requests.Add(request.HttpMethod + " " + request.RawUrl + (body.Length > 0 ? "\n" + body : string.Empty));

        var args = HttpUtility.ParseQueryString(request.Url.Query);
        if (request.ContentType != null && request.ContentType.StartsWith("application/x-www-form-urlencoded"))
            args.Add(HttpUtility.ParseQueryString(body));
        var path = request.Url.AbsolutePath;
        var method = args["method"];

        if (method != null)
        {
            object data;
            switch (method)
            {
                case "Profiles.episodeList":
                    data = JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(Path.Combine(_dataDir, "episodes.json")),
                        new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
                    break;
                case "Profiles.checkKey":
                    data = new { valid = false, id = args["id"] ?? string.Empty, key = args["key"] ?? string.Empty };
                    break;
                case "Profiles.activateKey":
                    data = new { valid = false, episodes = new object[0], key = args["key"] ?? string.Empty, message = "Invalid key", uid = string.Empty };
                    break;
                case "Profiles.deactivateDevice":
                    data = new { deactivated = false };
                    break;
                case "Profiles.requestLicenses":
                    data = new { licenses = new object[0] };
                    break;
                default:
                    context.Response.StatusCode = 404;
                    return;
            }
            Json(context, method, data);
        }
        else if (path.EndsWith("/AddFreeUser.php"))
        {
            var registration = args.AllKeys.Where(k => k != null).ToDictionary(k => k, k => args[k]);
            File.AppendAllText(_registrations, JsonSerializer.Serialize(registration) + Environment.NewLine);
            Json(context, "AddFreeUser", "OK");
        }
        else if (path.Contains("/bundles/") && File.Exists(Path.Combine(_dataDir, "bundles", Path.GetFileName(path))))
        {
            var bytes = File.ReadAllBytes(Path.Combine(_dataDir, "bundles", Path.GetFileName(path)));
            context.Response.ContentType = "application/octet-stream";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        else
        {
            context.Response.StatusCode = 404;
        }
    }

    private static void Json(HttpListenerContext context, string endpoint, object data)
    {
        var meta = new { status_code = 200, status = "OK", version = "1", endpoint };
        var bytes = JsonSerializer.SerializeToUtf8Bytes(new { meta, data });
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 0;
        var registrations = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "game-server-registrations.txt");
        using var server = Start(port, registrations);
        Console.WriteLine("Game server stand-in listening on " + server.Url + " (registrations: " + registrations + ")");
        Console.WriteLine("Ctrl+C stops it.");
        var stop = new System.Threading.ManualResetEventSlim();
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            stop.Set();
        };
        stop.Wait();
    }
}
