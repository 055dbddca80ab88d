using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One scene for one test: a fresh data folder, the scene loaded by the player's own loader, and
/// the player's commands; dialog answers are typed on a standard input of their own.
/// </summary>
public class Harness : IDisposable
{
    public readonly string Data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scanner-test-" + Guid.NewGuid().ToString("N"))).FullName;

    public Harness(string serverUrl = "http://127.0.0.1:9/")
    {
        Environment.SetEnvironmentVariable("PLAYER_DATA", Data);
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(Data, "Desktop"));
        CommonData.ServerUrl = serverUrl;
        InterceptKeys.GetQuickKeyDown = false;
        UpdateManager.NotNetWork = false;
        Answer();
        Player.Start();
    }

    public string Run(string command)
    {
        return Player.Run(command);
    }

    /// <summary>
    /// Runs a command that must not be refused.
    /// </summary>
    public void Do(string command)
    {
        Assert.Null(Player.Run(command));
    }

    /// <summary>
    /// What the dialogs and message boxes read next, one line each.
    /// </summary>
    public void Answer(params string[] lines)
    {
        Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
    }

    public GameObject Find(string path)
    {
        return Player.Find(path);
    }

    public T Get<T>(string path) where T : Component
    {
        return Player.Find(path).GetComponent<T>();
    }

    public bool Active(string path)
    {
        return Player.Find(path).activeInHierarchy;
    }

    /// <summary>
    /// Runs frames until the condition holds; false after the timeout.
    /// </summary>
    public bool Until(Func<bool> condition, double seconds = 90)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            Thread.Sleep(10);
            Engine.Frame();
        }
        return true;
    }

    public const string Content = "Panel/MainPage/Middle/LeftPanel/LeftPanel/Scroll View/Viewport/Content";

    public const string TextField = "Panel/MainPage/Middle/RightPanel/Scroll View/Viewport/Content/InputField";

    public string Text
    {
        get { return Get<UnityEngine.UI.InputField>(TextField).text; }
    }

    /// <summary>
    /// Opens the files with the middle Add button and waits until the batch has ended.
    /// </summary>
    public void Recognize(params string[] files)
    {
        Answer(string.Join("|", files));
        Do("click Panel/MainPage/Middle/SmallPanel/Add");
        Assert.True(Until(() => !FirstPageManager._instance.NotClickToOCR));
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(Data, true);
    }

    /// <summary>
    /// What the action prints on standard output.
    /// </summary>
    public static string Printed(Action action)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static string Root
    {
        get
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Directory.Build.props")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }

    /// <summary>
    /// A white page with dark text lines and, when asked, a picture under them; returns its path.
    /// </summary>
    public static string Page(string dir, string name, string[] lines, bool picture)
    {
        using (Bitmap bitmap = new Bitmap(1200, picture ? 900 : 400))
        using (Graphics graphics = Graphics.FromImage(bitmap))
        using (Font font = new Font("DejaVu Sans", 28))
        {
            graphics.Clear(System.Drawing.Color.White);
            for (int i = 0; i < lines.Length; i++)
            {
                graphics.DrawString(lines[i], font, Brushes.Black, 80, 60 + i * 60);
            }
            if (picture)
            {
                graphics.FillRectangle(Brushes.DarkSlateGray, 150, 350, 560, 410);
                graphics.FillEllipse(Brushes.LightGray, 300, 420, 260, 260);
            }
            string path = Path.Combine(dir, name);
            bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            return path;
        }
    }
}

/// <summary>
/// The server stand-in on a free loopback port, with inbox and updates folders of its own.
/// </summary>
public class ServerFixture : IDisposable
{
    public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scanner-server-" + Guid.NewGuid().ToString("N"))).FullName;

    public readonly string Url;

    public readonly StringWriter Output = new StringWriter();

    readonly Process process;

    public ServerFixture()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Directory.CreateDirectory(Inbox);
        Directory.CreateDirectory(Updates);
        process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Harness.Root, "build", "Server.exe") + "\" --port " + port + " --inbox \"" + Inbox + "\" --updates \"" + Updates + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        });
        ManualResetEvent listening = new ManualResetEvent(false);
        process.OutputDataReceived += (sender, e) =>
        {
            lock (Output)
            {
                Output.WriteLine(e.Data);
            }
            if (e.Data != null && e.Data.StartsWith("listening"))
            {
                listening.Set();
            }
        };
        process.BeginOutputReadLine();
        listening.WaitOne(30000);
        Url = "http://localhost:" + port + "/";
    }

    public string Inbox { get { return Path.Combine(Folder, "inbox"); } }

    public string Updates { get { return Path.Combine(Folder, "updates"); } }

    public string Printed
    {
        get
        {
            lock (Output)
            {
                return Output.ToString();
            }
        }
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        Directory.Delete(Folder, true);
    }
}
