// Stand-in for part of the Unity engine, written for this project so its scripts run on Mono:
// Application, PlayerPrefs (a file in the PLAYER_DATA folder), Debug, Resources and WWW (real HTTP and files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The folder named by PLAYER_DATA (default ~/.local/share/scanner), created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("PLAYER_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "scanner");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// This only sets Engine.QuitRequested and returns, whereas in a built Unity player Quit
        /// shuts the application down.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>No browser here: prints the address.</summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    /// <summary>Kept in prefs.txt in persistentDataPath, one "key TAB type TAB value" a line; written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, (char type, string value)> prefs;
        static string file;

        static Dictionary<string, (char type, string value)> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, (char, string)>();
                file = Path.Combine(Application.persistentDataPath, "prefs.txt");
                if (File.Exists(file))
                    foreach (var line in File.ReadAllLines(file, Encoding.UTF8))
                    {
                        var p = line.Split('\t');
                        if (p.Length == 3 && p[1].Length == 1) prefs[Unescape(p[0])] = (p[1][0], Unescape(p[2]));
                    }
                return prefs;
            }
        }

        internal static void Unload() => prefs = null;

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static void Set(string key, char type, string value)
        {
            Prefs[key] = (type, value);
            Save();
        }
        static string Get(string key, char type) => Prefs.TryGetValue(key, out var v) && v.type == type ? v.value : null;

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static int GetInt(string key, int defaultValue = 0) =>
            Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void Save()
        {
            var lines = Prefs.Select(p => Escape(p.Key) + "\t" + p.Value.type + "\t" + Escape(p.Value.value)).ToArray();
            File.WriteAllLines(file, lines, new UTF8Encoding(false));
        }
    }

    /// <summary>Everything goes to standard error.</summary>
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Console.Error.WriteLine(Text(message));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class Resources
    {
        /// <summary>
        /// This unloads nothing and returns null, whereas Unity starts unloading unused assets and
        /// returns an AsyncOperation that can be yielded on.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => null;
    }

    /// <summary>GET (or POST of the bytes) over HTTP on a background thread, or the bytes of a local file
    /// (a plain path or a file:// address). error is null on success.</summary>
    public class WWW : CustomYieldInstruction
    {
        volatile bool done;
        volatile float m_progress;

        static WWW()
        {
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 16;
        }

        public WWW(string url) : this(url, null) { }
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            var t = new Thread(() => Run(postData)) { IsBackground = true };
            t.Start();
        }

        public string url { get; }
        public bool isDone => done;
        public float progress => done ? 1f : m_progress;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => !done;

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        void Run(byte[] postData)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !url.Contains("://"))
                    bytes = File.ReadAllBytes(url.Contains("://") ? new Uri(url).LocalPath : url);
                else
                    Fetch(postData);
            }
            catch (WebException e) when (e.Response is HttpWebResponse r)
            {
                error = (int)r.StatusCode + " " + r.StatusDescription;
                try { bytes = Read(r); } catch (Exception) { }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally { done = true; }
        }

        void Fetch(byte[] postData)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Proxy = null;
            req.Timeout = req.ReadWriteTimeout = 30000;
            if (postData != null)
            {
                req.Method = "POST";
                // Posted bytes go out as application/octet-stream, whereas Unity's WWW sends
                // application/x-www-form-urlencoded by default.
                req.ContentType = "application/octet-stream";
                req.ContentLength = postData.Length;
                using (var s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
            }
            using (var r = (HttpWebResponse)req.GetResponse()) bytes = Read(r);
        }

        byte[] Read(HttpWebResponse r)
        {
            using (r)
            using (var s = r.GetResponseStream())
            {
                var ms = new MemoryStream();
                var buf = new byte[65536];
                int n;
                while ((n = s.Read(buf, 0, buf.Length)) > 0)
                {
                    ms.Write(buf, 0, n);
                    if (r.ContentLength > 0) m_progress = Math.Min(0.99f, (float)ms.Length / r.ContentLength);
                }
                return ms.ToArray();
            }
        }
    }
}
