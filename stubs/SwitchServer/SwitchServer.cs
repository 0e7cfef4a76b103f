// Plain stand-in for the game's switching-state server (the URL in AdsManagerInfo.RequestServer), listening on
// 127.0.0.1 only: a form POST to /s/SwitchingState.aspx gets the switches of switches.json (read for each request)
// when its gameid is the file's, else status "0"; the body is a JSON string that holds the JSON object.
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

/// <summary>
/// Requests are answered one at a time on the loop the constructor starts, and Dispose closes the
/// listener, which makes the waiting GetContextAsync throw and ends that loop. Other methods or
/// paths get 404 with an empty body, and a switches file that cannot be read or parsed gives 500
/// with the exception's message as the body.
/// </summary>
public sealed class SwitchServer : IDisposable
{
    public const string UrlPath = "/s/SwitchingState.aspx";
    static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly HttpListener _listener = new HttpListener();
    readonly string _switchesFile;

    // dotnet run --project stubs/SwitchServer -- [port, 8085] [switches file, the switches.json beside this file]
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
        string file = args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(SourceFolder(), "switches.json");
        using var server = new SwitchServer(port, file);
        Console.WriteLine("Switching-state server on http://127.0.0.1:" + port + UrlPath + ", switches from " + file);
        Thread.Sleep(Timeout.Infinite);
    }

    static string SourceFolder([CallerFilePath] string source = "") => Path.GetDirectoryName(source);

    public SwitchServer(int port, string switchesFile)
    {
        _switchesFile = switchesFile;
        _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        _listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        string body = "", gameid = null;
        if (request.HttpMethod != "POST" || request.Url.AbsolutePath != UrlPath) response.StatusCode = 404;
        else
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
                gameid = HttpUtility.ParseQueryString(reader.ReadToEnd())["gameid"];
            try
            {
                var switches = JsonNode.Parse(File.ReadAllText(_switchesFile));
                var answer = (string)switches["gameid"] == gameid ? switches : new JsonObject { ["gameid"] = gameid, ["status"] = "0" };
                body = JsonSerializer.Serialize(answer.ToJsonString(Options), Options);
            }
            catch (Exception e) { response.StatusCode = 500; body = e.Message; }
        }
        Console.WriteLine("SwitchServer: " + request.HttpMethod + " " + request.Url.AbsolutePath + " gameid=" + gameid + " -> " + response.StatusCode + " " + body);
        var bytes = Encoding.UTF8.GetBytes(body);
        response.ContentType = "text/plain; charset=utf-8";
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }

    public void Dispose() => _listener.Close();
}
