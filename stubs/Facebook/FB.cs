// Stand-in for the Facebook SDK 6 for Unity (FB, FBResult, the delegates, Facebook.HttpMethod) and
// for the sign-in service and graph behind it: nothing leaves the machine. Login signs in the one
// player of FacebookGraph; FB.API, Feed and AppRequest are answered from that in-memory graph, and
// callbacks run before the call returns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Facebook;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public FBResult(string text, string error) { Text = text; Error = error; }
    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        IsInitialized = true;
        onInitComplete();
    }

    // Grants public_profile and each permission that the scope names, but those the player declines.
    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        IsLoggedIn = true;
        UserId = FacebookGraph.PlayerId;
        FacebookGraph.granted = new List<string> { "public_profile" };
        foreach (string p in scope.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            if (!FacebookGraph.Declined.Contains(p)) FacebookGraph.granted.Add(p);
        Answer(callback, new { user_id = UserId, granted_scopes = string.Join(",", FacebookGraph.granted) });
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = "";
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        string[] path = query.Split('?')[0].Trim('/').Split('/');
        bool me = path[0] == "me";
        if (path.Length != 2 || (me && !IsLoggedIn) || FacebookGraph.Unreachable)
            Fail(callback);
        else if (me && path[1] == "permissions" && method == HttpMethod.GET)
            Answer(callback, new { data = FacebookGraph.granted.Select(p => new { permission = p, status = "granted" }) });
        else if (me && path[1] == "scores" && method == HttpMethod.GET)
            Answer(callback, FacebookGraph.Page(FacebookGraph.Scores(UserId)));
        else if (me && path[1] == "scores" && method == HttpMethod.POST && formData != null && int.TryParse(formData["score"], out int score))
        {
            FacebookGraph.scores[UserId] = score;
            Answer(callback, new { success = true });
        }
        else if (!me && path[1] == "scores" && method == HttpMethod.GET)
            Answer(callback, FacebookGraph.Page(FacebookGraph.Scores(null)));
        else
            Fail(callback);
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
        string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
        Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
    {
        if (!IsLoggedIn) { Fail(callback); return; }
        FacebookGraph.Posts.Add(linkDescription);
        Answer(callback, new { id = UserId + "_" + FacebookGraph.Posts.Count });
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        if (!IsLoggedIn) { Fail(callback); return; }
        FacebookGraph.requests++;
        Answer(callback, new { request = "" + FacebookGraph.requests, to = FacebookGraph.Friends });
    }

    static void Answer(FacebookDelegate callback, object body)
    {
        if (callback != null) callback(new FBResult(JsonSerializer.Serialize(body), null));
    }

    static void Fail(FacebookDelegate callback)
    {
        if (callback != null) callback(new FBResult("", "Unsupported request"));
    }
}

// The in-memory graph behind the stand-in: its one player, the scores stored, the posts made.
// Friends, other players' scores, declined permissions and a dropped connection (every graph
// request then fails) are set only by a test's own call.
internal static class FacebookGraph
{
    internal static bool Unreachable;
    internal const string PlayerId = "1000001";
    internal const string PlayerName = "Sam Player";
    internal static readonly Dictionary<string, string> names = new Dictionary<string, string> { { PlayerId, PlayerName } };
    internal static readonly Dictionary<string, int> scores = new Dictionary<string, int>();
    internal static List<string> granted = new List<string>();
    internal static int requests;
    internal static readonly List<string> Posts = new List<string>();
    internal static readonly List<string> Friends = new List<string>();
    internal static readonly HashSet<string> Declined = new HashSet<string>();

    internal static void AddPlayer(string id, string name, int score)
    {
        names[id] = name;
        scores[id] = score;
    }

    internal static void Clear()
    {
        FB.Logout();
        scores.Clear();
        Posts.Clear();
        Friends.Clear();
        Declined.Clear();
        Unreachable = false;
    }

    // A list answer as the graph sends it: the rows, and the cursors of the page, which holds them all.
    internal static object Page(IEnumerable<object> rows)
    {
        return new { data = rows, paging = new { cursors = new { before = "0", after = "" + rows.Count() } } };
    }

    // The stored scores of one player, or of all, highest first.
    internal static IEnumerable<object> Scores(string id)
    {
        return scores.Where(s => id == null || s.Key == id).OrderByDescending(s => s.Value)
            .Select(s => new { score = s.Value, user = new { id = s.Key, name = names[s.Key] } }).ToList();
    }
}

namespace Facebook
{
    public enum HttpMethod { GET, POST }
}
