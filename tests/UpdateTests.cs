/*
 * Runs the update, start-up and help paths against a ServerFixture that the whole class shares.
 * The update test puts a zip named after the new version into the server's update folder. A
 * Harness given the server URL then downloads it, and the test checks the unpacked files, the
 * shortcut and the prefs. Other tests count the install events printed by the server, launch a
 * separate player process to see old version folders removed, and capture the printed OpenURL
 * calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

/// <summary>
/// Updates from the server stand-in, the start-up bookkeeping, help and feedback.
/// </summary>
public class UpdateTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture server;

    /// <summary>
    /// xUnit creates one ServerFixture for this class and passes the same instance to every test,
    /// so server state such as Printed is shared across tests.
    /// </summary>
    public UpdateTests(ServerFixture server)
    {
        this.server = server;
    }

    /// <summary>
    /// The name the program gives its version folders, taken from its own shortcut name.
    /// </summary>
    static string Product
    {
        // Reads UpdateManager's private static ShortcutName field by reflection, with null as the
        // target because the field is static, and drops the extension. If the field held
        // "App.lnk", this would return "App".
        get { return Path.GetFileNameWithoutExtension((string)typeof(UpdateManager).GetField("ShortcutName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)); }
    }

    [Fact]
    public void UpdateDownloadsAndUnpacksANewerVersionWritesTheShortcutAndOffersARestart()
    {
        string folder = Product + "1.0.1";
        // The zip has a single entry, a three-byte exe inside a folder named after the product and
        // version.
        using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(server.Updates, "1.0.1.zip"))))
        {
            zip.PutNextEntry(new ZipEntry(folder + "/" + folder + ".exe"));
            zip.Write(new byte[] { 1, 2, 3 }, 0, 3);
        }
        try
        {
            using (Harness h = new Harness(server.Url))
            {
                string install = Directory.CreateDirectory(Path.Combine(h.Data, "install")).FullName;
                // Unpacking goes into a fresh folder under the harness data folder.
                UpdateManager._instance.runDirectory = install;
                h.Do("click Panel/MainPage/Top/helpBtn");
                h.Do("click Panel/MainPage/List/HelpList/Update");
                Assert.True(h.Until(() => h.Active("Panel/ReStartToast"), 30));
                Assert.Equal(3, File.ReadAllBytes(Path.Combine(install, folder, folder + ".exe")).Length);
                // No zip is left in the install folder after unpacking.
                Assert.Empty(Directory.GetFiles(install, "*.zip"));
                Assert.Contains(folder + ".exe", File.ReadAllText(Path.Combine(h.Data, "Desktop", Product + ".lnk")));
                Assert.Equal("1.0.1", PlayerPrefs.GetString("nowVersion"));
                h.Do("click Panel/ReStartToast/ReStartToast/cancel");
                Assert.False(h.Active("Panel/ReStartToast"));
                Assert.False(Engine.QuitRequested);
                // Cancel hid the toast, so it is shown again by hand to press the other button.
                h.Find("Panel/ReStartToast").SetActive(true);
                h.Do("click Panel/ReStartToast/ReStartToast/sure");
                Assert.True(Engine.QuitRequested);
            }
        }
        finally
        {
            // The zip is deleted even on failure, because the up-to-date test expects the server
            // to offer no newer version.
            File.Delete(Path.Combine(server.Updates, "1.0.1.zip"));
        }
    }

    [Fact]
    public void WithNoNewerVersionTheUpToDateToastShowsAndWithoutTheServerTheNetworkToast()
    {
        using (Harness h = new Harness(server.Url))
        {
            h.Do("click Panel/MainPage/Top/helpBtn");
            h.Do("click Panel/MainPage/List/HelpList/Update");
            Assert.True(h.Until(() => h.Active("Panel/successToast"), 10));
            Assert.Equal("当前已是最新版本", h.Get<UnityEngine.UI.Text>("Panel/successToast/Text").text);
            Assert.False(h.Active("Panel/MainPage/UpdateSlider"));
            // Points the next update check at an address where the test expects the network toast
            // instead of a reply.
            CommonData.ServerUrl = "http://127.0.0.1:9/";
            h.Do("click Panel/MainPage/Top/helpBtn");
            h.Do("click Panel/MainPage/List/HelpList/Update");
            Assert.True(h.Until(() => h.Active("Panel/NetWorkToast"), 10));
        }
    }

    [Fact]
    public void TheFirstStartSendsTheInstallEventOnce()
    {
        // Counts the occurrences of the install marker in the server output. Splitting text with n
        // occurrences gives n + 1 pieces, so two occurrences give three pieces and a count of 2.
        Func<int> installs = () => server.Printed.Split(new[] { "point: install" }, StringSplitOptions.None).Length - 1;
        int before = installs();
        using (Harness h = new Harness(server.Url))
        {
            Assert.True(h.Until(() => installs() > before, 10));
            h.Do("wait 1");
            int sent = installs();
            // A second start must not send the event again, so the count stays at its value after
            // the first send.
            Player.Start();
            h.Do("wait 1");
            Assert.Equal(sent, installs());
        }
    }

    [Fact]
    public void AnInstalledCopyDeletesTheOlderVersionFolderAfterAVersionChange()
    {
        using (Harness h = new Harness())
        {
            string install = Path.Combine(h.Data, "install");
            string old = Directory.CreateDirectory(Path.Combine(install, Product + "0.9.0")).FullName;
            Directory.CreateDirectory(Path.Combine(install, "scanner"));
            // The running host executable is copied to install/scanner and started with the player
            // build path as its argument, so the player process runs from inside the install
            // folder next to the older version folder.
            File.Copy("/proc/self/exe", Path.Combine(install, "scanner", "scanner"));
            PlayerPrefs.SetString("oldVersion", "0.9.0");
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(install, "scanner", "scanner"), "\"" + Path.Combine(Harness.Root, "build", "Player.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["PLAYER_DATA"] = h.Data;
            using (Process player = Process.Start(start))
            {
                // The output is read to its end before waiting, so a full output pipe cannot keep
                // the child blocked while the test waits for it to exit.
                player.StandardInput.WriteLine("quit");
                player.StandardOutput.ReadToEnd();
                player.WaitForExit();
            }
            Assert.False(Directory.Exists(old));
            // The log must name the install folder.
            Assert.Contains(install, File.ReadAllText(Path.Combine(h.Data, "log.txt")));
        }
    }

    [Fact]
    public void HelpAndFeedbackOpenTheirPages()
    {
        string output = Harness.Printed(() =>
        {
            using (Harness h = new Harness(server.Url))
            {
                h.Do("click Panel/MainPage/Top/helpBtn");
                h.Do("click Panel/MainPage/List/HelpList/Help");
                h.Do("click Panel/MainPage/Top/helpBtn");
                h.Do("click Panel/MainPage/List/HelpList/FeedBack");
            }
        });
        // Harness.Printed returns what was printed inside the block, and each page opening must
        // appear there as an OpenURL line.
        Assert.Contains("OpenURL: " + CommonData.HelpUrl, output);
        Assert.Contains("OpenURL: " + CommonData.FeedbackUrl, output);
    }
}
