// Stand-in for Unity's WWW and WWWForm: real HTTP through .NET's HttpClient, a GET or a POST of
// form fields; isDone turns true when the answer is in.
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        string body, failure;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            task = Fetch(url, form);
        }

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null
                    ? await client.GetAsync(url)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (System.Exception e)
            {
                failure = e.Message;
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string text { get { return isDone ? body ?? "" : ""; } }
        public string error { get { return isDone ? failure : null; } }

        // Spaces become '+', as in Unity.
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
