// Server stand-in: a small HTTP program that stands in for the document scanner's online
// services (OCR, usage events, files sent from a phone, program updates). It runs on this
// machine and listens on loopback only. OCR is handed on to the local `tesseract` command.
//
//   mono Server.exe [--port 8765] [--inbox DIR] [--updates DIR]
//
//   POST /ocr            body = page image -> {"regions":[...]} (400 {"error":..} if unreadable)
//   GET  /point?name=N   prints "point: N", answers ok
//   GET  /wx/list        files in the inbox folder as [{"name","time","url"}]
//   GET  /wx/file/NAME   one inbox file
//   GET  /version        newest <version>.zip in the updates folder -> {"version","url"}
//   GET  /update/NAME    one updates file
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LitJson;

namespace Server
{
    class HttpError : Exception
    {
        public readonly int Status;
        public HttpError(int status, string message) : base(message) { Status = status; }
    }

    static class Program
    {
        static int port = 8765;
        static string inbox = Path.GetFullPath("inbox");
        static string updates = Path.GetFullPath("updates");
        static readonly Encoding Utf8 = new UTF8Encoding(false);

        static int Main(string[] args)
        {
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput(), Utf8) { AutoFlush = true });
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port": port = int.Parse(value); i++; break;
                    case "--inbox": inbox = Path.GetFullPath(value); i++; break;
                    case "--updates": updates = Path.GetFullPath(value); i++; break;
                    default: Console.Error.WriteLine("unknown option: " + args[i]); return 2;
                }
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on http://localhost:" + port + "/");
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (HttpListenerException e) { Console.Error.WriteLine("accept failed: " + e.Message); continue; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            try
            {
                string path = req.RawUrl.Split('?')[0];
                Console.WriteLine(req.HttpMethod + " " + path);
                string method = req.HttpMethod;
                if (method == "POST" && path == "/ocr") Ocr(ctx);
                else if (method == "GET" && path == "/point")
                {
                    Console.WriteLine("point: " + (req.QueryString["name"] ?? ""));
                    Send(ctx, 200, "text/plain; charset=utf-8", Utf8.GetBytes("ok"));
                }
                else if (method == "GET" && path == "/wx/list") WxList(ctx);
                else if (method == "GET" && path.StartsWith("/wx/file/")) SendFile(ctx, inbox, path.Substring(9));
                else if (method == "GET" && path == "/version") Version(ctx);
                else if (method == "GET" && path.StartsWith("/update/")) SendFile(ctx, updates, path.Substring(8));
                else throw new HttpError(404, "not found: " + method + " " + path);
            }
            catch (Exception e)
            {
                int status = e is HttpError h ? h.Status : 500;
                if (status == 500) Console.WriteLine("error: " + e);
                try { SendJson(ctx, status, new JsonData { ["error"] = e.Message }); } catch { }
            }
            finally
            {
                try { ctx.Response.Close(); } catch { }
            }
        }

        static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }

        static void SendJson(HttpListenerContext ctx, int status, JsonData data)
        {
            // LitJson writes non-ASCII characters as \uXXXX; put them back as plain UTF-8 text.
            string json = Regex.Replace(data.ToJson(), @"\\(u([0-9A-Fa-f]{4})|.)", m =>
            {
                int code = m.Groups[2].Success ? Convert.ToInt32(m.Groups[2].Value, 16) : 0;
                return code >= 0x80 ? ((char)code).ToString() : m.Value;
            });
            Send(ctx, status, "application/json; charset=utf-8", Utf8.GetBytes(json));
        }

        static string BaseUrl(HttpListenerContext ctx)
        {
            string host = ctx.Request.Headers["Host"];
            return "http://" + (string.IsNullOrEmpty(host) ? "localhost:" + port : host) + "/";
        }

        // A file name from the URL, refused (404) when it could leave the folder.
        static string FileIn(string folder, string encodedName)
        {
            string name = Uri.UnescapeDataString(encodedName);
            if (name.Length == 0 || name.Contains("/") || name.Contains("\\") || name.Contains(".."))
                throw new HttpError(404, "not found: " + name);
            string file = Path.Combine(folder, name);
            if (!File.Exists(file)) throw new HttpError(404, "not found: " + name);
            return file;
        }

        static void SendFile(HttpListenerContext ctx, string folder, string encodedName)
        {
            Send(ctx, 200, "application/octet-stream", File.ReadAllBytes(FileIn(folder, encodedName)));
        }

        static void WxList(HttpListenerContext ctx)
        {
            var list = new JsonData();
            list.SetJsonType(JsonType.Array);
            if (Directory.Exists(inbox))
            {
                foreach (string file in Directory.GetFiles(inbox).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal))
                {
                    string name = Path.GetFileName(file);
                    list.Add(new JsonData
                    {
                        ["name"] = name,
                        ["time"] = File.GetLastWriteTime(file).ToString("yyyy-MM-dd HH:mm:ss"),
                        ["url"] = BaseUrl(ctx) + "wx/file/" + Uri.EscapeDataString(name),
                    });
                }
            }
            SendJson(ctx, 200, list);
        }

        static void Version(HttpListenerContext ctx)
        {
            string best = null;
            int[] bestParts = null;
            if (Directory.Exists(updates))
            {
                foreach (string file in Directory.GetFiles(updates, "*.zip"))
                {
                    string version = Path.GetFileNameWithoutExtension(file);
                    if (!Regex.IsMatch(version, @"^\d+(\.\d+){1,3}$")) continue;
                    int[] parts = version.Split('.').Select(int.Parse).ToArray();
                    if (bestParts == null || Compare(parts, bestParts) > 0) { best = version; bestParts = parts; }
                }
            }
            SendJson(ctx, 200, new JsonData
            {
                ["version"] = best ?? "0.0",
                ["url"] = best == null ? "" : BaseUrl(ctx) + "update/" + best + ".zip",
            });
        }

        static int Compare(int[] a, int[] b)
        {
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? a[i] : 0, y = i < b.Length ? b[i] : 0;
                if (x != y) return x.CompareTo(y);
            }
            return 0;
        }

        static void Ocr(HttpListenerContext ctx)
        {
            var body = new MemoryStream();
            ctx.Request.InputStream.CopyTo(body);
            if (body.Length == 0) throw new HttpError(400, "empty image");
            string tmp = Path.GetTempFileName();
            string tsv;
            try
            {
                File.WriteAllBytes(tmp, body.ToArray());
                tsv = RunTesseract(tmp);
            }
            finally { File.Delete(tmp); }
            var regions = new JsonData();
            regions.SetJsonType(JsonType.Array);
            foreach (JsonData region in ParseTsv(tsv)) regions.Add(region);
            SendJson(ctx, 200, new JsonData { ["regions"] = regions });
        }

        static string RunTesseract(string file)
        {
            var info = new ProcessStartInfo("tesseract", "\"" + file + "\" stdout -l chi_sim+eng tsv")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Utf8,
                StandardErrorEncoding = Utf8,
            };
            using (Process p = Process.Start(info))
            {
                var stdout = p.StandardOutput.ReadToEndAsync();
                var stderr = p.StandardError.ReadToEndAsync();
                if (!p.WaitForExit(120000))
                {
                    try { p.Kill(); } catch { }
                    throw new HttpError(500, "tesseract timed out");
                }
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new HttpError(400, "tesseract failed (exit code " + p.ExitCode + "): " + stderr.Result.Trim());
                return stdout.Result;
            }
        }

        class Box { public int Left, Top, Right, Bottom, BlankWords; public bool HasText; public List<string> Words = new List<string>(); }

        // TSV columns: level page_num block_num par_num line_num word_num left top width height conf text
        static List<JsonData> ParseTsv(string tsv)
        {
            var order = new List<(bool isBlock, Box box)>();
            var blocks = new Dictionary<string, Box>();
            var lines = new Dictionary<string, Box>();
            foreach (string row in tsv.Split('\n').Skip(1))
            {
                string[] f = row.TrimEnd('\r').Split('\t');
                if (f.Length < 11 || !int.TryParse(f[0], out int level)) continue;
                string text = f.Length > 11 ? f[11] : "";
                int left = int.Parse(f[6]), top = int.Parse(f[7]);
                var box = new Box { Left = left, Top = top, Right = left + int.Parse(f[8]), Bottom = top + int.Parse(f[9]) };
                string blockKey = f[1] + "/" + f[2], lineKey = blockKey + "/" + f[3] + "/" + f[4];
                if (level == 2) { blocks[blockKey] = box; order.Add((true, box)); }
                else if (level == 4) { lines[lineKey] = box; order.Add((false, box)); }
                else if (level == 5 && text.Trim().Length > 0)
                {
                    if (lines.TryGetValue(lineKey, out Box line)) { line.Words.Add(text.Trim()); line.HasText = true; }
                    if (blocks.TryGetValue(blockKey, out Box block)) block.HasText = true;
                }
                else if (level == 5 && blocks.TryGetValue(blockKey, out Box blank)) blank.BlankWords++;
            }
            var regions = new List<JsonData>();
            foreach (var (isBlock, box) in order)
            {
                if (isBlock && (box.HasText || box.BlankWords == 0)) continue;
                if (!isBlock && !box.HasText) continue;
                var region = new JsonData { ["type"] = isBlock ? "Pictures" : "Character" };
                if (!isBlock) region["text"] = Join(box.Words);
                region["left"] = box.Left; region["top"] = box.Top;
                region["right"] = box.Right; region["bottom"] = box.Bottom;
                regions.Add(region);
            }
            return regions;
        }

        // Words joined with a space between two Latin words, without one next to Chinese text.
        static string Join(List<string> words)
        {
            var sb = new StringBuilder();
            foreach (string w in words)
            {
                if (sb.Length > 0 && !IsCjk(sb[sb.Length - 1]) && !IsCjk(w[0])) sb.Append(' ');
                sb.Append(w);
            }
            return sb.ToString();
        }

        static bool IsCjk(char c) => c >= 0x2E80; // CJK scripts, their punctuation and full-width forms
    }
}
