// Stand-in for the Unity engine's WWW and WWWForm: real HTTP requests with HttpClient, started in
// the constructor as Unity does. UNITY_WWW_REDIRECT ("from=to;from=to") sends a URL that starts
// with a listed prefix to another address, so a fixed server address can point at this machine.
// A frame waits for the requests under way, and every answer takes 0.1 s of game time, so runs
// repeat exactly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<(string name, string value)> fields = new List<(string, string)>();
        internal readonly List<(string name, byte[] contents, string fileName, string mimeType)> files =
            new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, value));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
            files.Add((fieldName, contents, fileName, mimeType));

        internal HttpContent Content()
        {
            if (files.Count == 0)
                return new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)));
            var multipart = new MultipartFormDataContent();
            foreach (var (name, value) in fields) multipart.Add(new StringContent(value), name);
            foreach (var (name, contents, fileName, mimeType) in files)
            {
                var part = new ByteArrayContent(contents);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
                multipart.Add(part, name, fileName);
            }
            return multipart;
        }
    }

    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private static readonly List<Task> UnderWay = new List<Task>();
        private const float Latency = 0.1f;
        private readonly Task _task;
        private readonly float _sent = Time.realtimeSinceStartup;
        private byte[] _bytes = new byte[0];
        private string _error;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
            if (form != null) request.Content = form.Content();
            _task = Send(request);
            lock (UnderWay) UnderWay.Add(_task);
        }

        private static string Redirect(string url)
        {
            var setting = Environment.GetEnvironmentVariable("UNITY_WWW_REDIRECT") ?? string.Empty;
            foreach (var pair in setting.Split(';').Select(p => p.Split('=', 2)).Where(p => p.Length == 2))
                if (url.StartsWith(pair[0], StringComparison.Ordinal))
                    return pair[1] + url.Substring(pair[0].Length);
            return url;
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using var response = await Client.SendAsync(request);
                _headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                foreach (var h in response.Headers.Concat(response.Content.Headers))
                    _headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                _bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                _error = e.InnerException?.Message ?? e.Message;
            }
        }

        /// <summary>Lets the requests under way finish before a frame runs.</summary>
        internal static void WaitForRequests()
        {
            Task[] tasks;
            lock (UnderWay)
            {
                tasks = UnderWay.ToArray();
                UnderWay.Clear();
            }
            Task.WaitAll(tasks, TimeSpan.FromSeconds(30));
        }

        public string url { get; }

        public bool isDone => _task.IsCompleted && Time.realtimeSinceStartup >= _sent + Latency - 1e-5f;

        public string error => isDone ? _error : null;

        public string text => isDone ? System.Text.Encoding.UTF8.GetString(_bytes) : string.Empty;

        public AssetBundle assetBundle => isDone && _error == null ? AssetBundle.FromBytes(_bytes) : null;

        public Dictionary<string, string> responseHeaders => isDone ? _headers : new Dictionary<string, string>();

        /// <summary>
        /// This does nothing here: the request keeps running and its result stays readable, whereas
        /// Unity's Dispose aborts a download still under way.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s);
    }

    public static class JsonUtility
    {
        private static readonly System.Text.Json.JsonSerializerOptions Options = new System.Text.Json.JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver
            {
                Modifiers = { UnityFields }
            }
        };

        /// <summary>Unity serializes public and [SerializeField] fields, never properties.</summary>
        private static void UnityFields(System.Text.Json.Serialization.Metadata.JsonTypeInfo info)
        {
            if (info.Kind != System.Text.Json.Serialization.Metadata.JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            foreach (var f in info.Type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                if (f.IsNotSerialized || !Serializer.IsSerialized(f)) continue;
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }

        public static T FromJson<T>(string json)
        {
            if (typeof(T).IsPrimitive || typeof(T) == typeof(string))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            // Any other type goes straight to System.Text.Json. A top-level JSON array therefore
            // deserializes here, where Unity's JsonUtility throws, and malformed JSON raises a
            // JsonException instead of Unity's ArgumentException.
            return System.Text.Json.JsonSerializer.Deserialize<T>(json, Options);
        }

        public static string ToJson(object obj) => System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), Options);
    }

    public static class SystemInfo
    {
        /// <summary>One id per machine, made once and kept under persistentDataPath.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = System.IO.Path.Combine(Application.persistentDataPath, "device-id");
                if (!System.IO.File.Exists(file)) System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return System.IO.File.ReadAllText(file);
            }
        }
    }
}
