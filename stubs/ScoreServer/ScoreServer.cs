// Stand-in for the game's global score server: answers the two requests that GlobalDataManager
// makes, computed from what it was sent and kept in memory. Listens on 127.0.0.1 only.
//   POST /upload  form id, name, score, quality, mode (Timer|Moves) -> {"id":"N"} (-1 gets a new id)
//   GET  /scores?mode=Timer|Moves&period=all|week -> {"1":{"rank":"1","name":..,"id":..,"score":..},..}
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class ScoreServer
{
    class Upload
    {
        public int id;
        public int score;
        public string mode;
        public DateTime time;
    }

    readonly HttpListener listener = new HttpListener();
    readonly List<Upload> uploads = new List<Upload>();
    readonly Dictionary<int, string> names = new Dictionary<int, string>();
    int nextId = 1;

    // The clock that stamps uploads; a test may set it.
    public Func<DateTime> Clock = () => DateTime.UtcNow;

    public ScoreServer(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8095;
        new ScoreServer(port).Start();
        Console.WriteLine("Score server on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop()
    {
        listener.Close();
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            HttpListenerRequest request = context.Request;
            string form = new StreamReader(request.InputStream).ReadToEnd();
            int status;
            string body;
            lock (uploads)
            {
                status = Answer(request.HttpMethod, request.Url.AbsolutePath, HttpUtility.ParseQueryString(request.Url.Query), HttpUtility.ParseQueryString(form), out body);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    int Answer(string method, string path, NameValueCollection query, NameValueCollection form, out string body)
    {
        body = "{}";
        if (method == "POST" && path == "/upload")
        {
            if (!int.TryParse(form["id"], out int id) || !int.TryParse(form["score"], out int score) || !IsMode(form["mode"])) return 400;
            if (id == -1) id = nextId;
            nextId = Math.Max(nextId, id + 1);
            names[id] = form["name"] ?? "";
            uploads.Add(new Upload { id = id, score = score, mode = form["mode"], time = Clock() });
            body = JsonSerializer.Serialize(new Dictionary<string, string> { { "id", "" + id } });
            return 200;
        }
        if (method == "GET" && path == "/scores")
        {
            string period = query["period"];
            if (!IsMode(query["mode"]) || (period != "all" && period != "week")) return 400;
            DateTime since = period == "week" ? Clock().AddDays(-7) : DateTime.MinValue;
            var best = uploads.Where(u => u.mode == query["mode"] && u.time >= since)
                .GroupBy(u => u.id).Select(g => new { id = g.Key, score = g.Max(u => u.score) })
                .OrderByDescending(b => b.score).ToList();
            Dictionary<string, Dictionary<string, string>> board = new Dictionary<string, Dictionary<string, string>>();
            for (int i = 0; i < best.Count; i++)
            {
                string rank = "" + (i + 1);
                board[rank] = new Dictionary<string, string> { { "rank", rank }, { "name", names[best[i].id] }, { "id", "" + best[i].id }, { "score", "" + best[i].score } };
            }
            body = JsonSerializer.Serialize(board);
            return 200;
        }
        return 404;
    }

    static bool IsMode(string mode)
    {
        return mode == "Timer" || mode == "Moves";
    }
}
