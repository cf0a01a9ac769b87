// A stand-in for the launcher's web back end and sign-in service (a game's server that is not rebuilt).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public class BackEnd
{
    private const string IssuedRefreshToken = "refresh-1";
    private const int ChunkSize = 64 * 1024;

    private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>
    {
        { ".json", "application/json" }, { ".txt", "text/plain" }, { ".html", "text/html" }, { ".png", "image/png" }
    };

    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    public string BaseUrl;

    private readonly HttpListener listener = new HttpListener();
    private readonly string dataDir;
    private readonly bool expiredTokens;
    private readonly object gate = new object();
    private readonly ConcurrentDictionary<string, bool> approvedSessions = new ConcurrentDictionary<string, bool>();
    private int accessTokenNumber = 1;
    private bool refreshed;

    private BackEnd(int port, string dataDir, bool expiredTokens)
    {
        BaseUrl = "http://127.0.0.1:" + port;
        this.dataDir = dataDir;
        this.expiredTokens = expiredTokens;
    }

    public static BackEnd Start(int port, string dataDir, bool expiredTokens = false)
    {
        BackEnd backEnd = new BackEnd(port, dataDir, expiredTokens);
        backEnd.listener.Prefixes.Add(backEnd.BaseUrl + "/");
        backEnd.listener.Start();
        Task.Run(backEnd.AcceptLoop);
        return backEnd;
    }

    public void Stop()
    {
        listener.Close();
    }

    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private async Task AcceptLoop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Handle(context));
        }
    }

    private async Task Handle(HttpListenerContext context)
    {
        try
        {
            string path = context.Request.Url.AbsolutePath.TrimStart('/');
            string sessionToken = context.Request.QueryString["sessionToken"];
            switch (path)
            {
                case "":
                    await Send(context, 200, "text/plain", "OK");
                    break;
                case "download":
                    await Download(context, context.Request.QueryString["version"]);
                    break;
                case "patreon":
                    if (!string.IsNullOrEmpty(sessionToken))
                    {
                        approvedSessions[sessionToken] = true;
                    }
                    await Send(context, 200, "text/html",
                        "<!DOCTYPE html>\n<html><body><p>Access approved. You can return to the launcher.</p></body></html>\n");
                    break;
                case "checkLoggedIn":
                    bool approved = sessionToken != null && approvedSessions.ContainsKey(sessionToken);
                    await Send(context, 200, approved ? "application/json" : "text/plain", approved ? Credentials(false) : "Not found");
                    break;
                case "refreshToken":
                    bool known = context.Request.QueryString["refreshToken"] == IssuedRefreshToken;
                    await Send(context, 200, known ? "application/json" : "text/plain", known ? Credentials(true) : "");
                    break;
                default:
                    await ServeFile(context, path);
                    break;
            }
            context.Response.Close();
        }
        catch (Exception)
        {
            context.Response.Abort();
        }
    }

    private async Task ServeFile(HttpListenerContext context, string name)
    {
        string file = Path.Combine(dataDir, name);
        if (Path.GetFileName(name) != name || !File.Exists(file)
            || !ContentTypes.TryGetValue(Path.GetExtension(name).ToLowerInvariant(), out string contentType))
        {
            await NotFound(context);
        }
        else if (contentType == "image/png")
        {
            await Send(context, 200, contentType, File.ReadAllBytes(file));
        }
        else
        {
            await Send(context, 200, contentType, ReadText(name));
        }
    }

    private string ReadText(string name)
    {
        return File.ReadAllText(Path.Combine(dataDir, name)).Replace("{base}", BaseUrl);
    }

    private async Task Download(HttpListenerContext context, string version)
    {
        string[] versions = JsonSerializer.Deserialize<string[]>(ReadText("Downloads.json"));
        if (version == null || Array.IndexOf(versions, version) < 0)
        {
            await NotFound(context);
            return;
        }
        byte[] zip = BuildGameZip();
        HttpListenerResponse response = context.Response;
        response.StatusCode = 200;
        response.ContentType = "application/zip";
        response.ContentLength64 = zip.Length;
        for (int offset = 0; offset < zip.Length; offset += ChunkSize)
        {
            await response.OutputStream.WriteAsync(zip, offset, Math.Min(ChunkSize, zip.Length - offset));
            await Task.Delay(40);
        }
    }

    private static byte[] BuildGameZip()
    {
        MemoryStream memory = new MemoryStream();
        using (ZipArchive archive = new ZipArchive(memory, ZipArchiveMode.Create, true))
        {
            ZipArchiveEntry game = archive.CreateEntry("LoK-Rebirth.exe");
            game.ExternalAttributes = 0x81ED << 16;
            using (Stream stream = game.Open())
            {
                stream.Write(Encoding.ASCII.GetBytes("#!/bin/sh\necho \"LoK-Rebirth stand-in game ran\"\n"));
            }
            byte[] pak = new byte[1536 * 1024];
            Random.Shared.NextBytes(pak);
            using (Stream stream = archive.CreateEntry("data.pak", CompressionLevel.NoCompression).Open())
            {
                stream.Write(pak);
            }
        }
        return memory.ToArray();
    }

    private string Credentials(bool refresh)
    {
        JsonObject credentials = JsonNode.Parse(ReadText("Account.json")).AsObject();
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        lock (gate)
        {
            if (refresh)
            {
                accessTokenNumber++;
                refreshed = true;
            }
            credentials["AccessToken"] = "access-" + accessTokenNumber;
            credentials["RefreshToken"] = IssuedRefreshToken;
            credentials["Expiration"] = (int)(expiredTokens && !refreshed ? now - 60 : now + 3600);
        }
        return credentials.ToJsonString(JsonOptions);
    }

    private static Task NotFound(HttpListenerContext context)
    {
        return Send(context, 404, "text/plain", "Not found");
    }

    private static Task Send(HttpListenerContext context, int status, string contentType, string text)
    {
        return Send(context, status, contentType, Encoding.UTF8.GetBytes(text));
    }

    private static async Task Send(HttpListenerContext context, int status, string contentType, byte[] body)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = contentType;
        context.Response.ContentLength64 = body.Length;
        await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
    }
}

internal static class Program
{
    public static void Main(string[] args)
    {
        string portText = args.Length > 0 && args[0] != "--expired" ? args[0] : Environment.GetEnvironmentVariable("PORT");
        int port = int.TryParse(portText, out int parsed) ? parsed : 5080;
        bool expired = Array.IndexOf(args, "--expired") >= 0 || Environment.GetEnvironmentVariable("EXPIRED_TOKENS") == "1";

        BackEnd backEnd = BackEnd.Start(port, Path.Combine(AppContext.BaseDirectory, "data"), expired);
        Console.WriteLine(backEnd.BaseUrl);

        ManualResetEvent stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            stop.Set();
        };
        stop.WaitOne();
        backEnd.Stop();
    }
}
