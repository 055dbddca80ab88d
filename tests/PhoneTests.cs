/*
 * Tests the phone button against the ServerFixture inbox. The first use shows a QR code panel,
 * later uses fetch the inbox list, and each listed photo can be put in for recognition or marked
 * for deletion. The constructor empties the shared inbox, so each test sees only the photos it
 * draws with Fill. The last test checks that button clicks reach the server as named usage events.
 */
using System.IO;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Photos sent from a phone (the server stand-in's inbox) and the usage events.
/// </summary>
public class PhoneTests : IClassFixture<ServerFixture>
{
    const string Button = "Panel/MainPage/Middle/Tools_left/loadImageFromWX";

    readonly ServerFixture server;

    public PhoneTests(ServerFixture server)
    {
        this.server = server;
        // The fixture, and with it the inbox, is shared by all tests of this class.
        foreach (string file in Directory.GetFiles(server.Inbox))
        {
            File.Delete(file);
        }
    }

    void Fill(params string[] names)
    {
        foreach (string name in names)
        {
            // Each photo's line ends with the first letter of its file name, so the recognized
            // text shows which photo it came from.
            Harness.Page(server.Inbox, name, new[] { "Sent from a phone " + name.Substring(0, 1) }, false);
        }
    }

    [Fact]
    public void TheFirstUseShowsTheQrCodeThenTheListIsFetchedAndAnEntryPutInIsRecognized()
    {
        Fill("a.png", "b.png");
        using (Harness h = new Harness(server.Url))
        {
            // The first click shows the QR code, and closing it opens no list.
            h.Do("click " + Button);
            Assert.True(h.Active("Panel/WXQRcode"));
            h.Do("click Panel/WXQRcode/close");
            Assert.False(h.Active("Panel/WXQRcode"));
            Assert.False(h.Active("Panel/phoneList"));
            // A second click skips the QR code and fetches the list.
            h.Do("click " + Button);
            Assert.False(h.Active("Panel/WXQRcode"));
            Assert.True(h.Until(() => h.Active("Panel/phoneList"), 10));
            // The list entries are filled in after the panel shows.
            h.Do("wait 0.1");
            Assert.Equal(2, h.Find("Panel/phoneList/list").transform.childCount);
            Assert.Equal("b.png", h.Get<Text>("Panel/phoneList/list/b.png/fileName").text);
            // Listing downloads each photo into the data folder.
            Assert.True(File.Exists(h.Data + "/b.png"));

            // Putting an entry in closes the list and recognizes that photo as a page.
            h.Do("click Panel/phoneList/list/b.png/putIn");
            Assert.False(h.Active("Panel/phoneList"));
            Assert.True(h.Until(() => !FirstPageManager._instance.NotClickToOCR));
            Assert.Contains("Sent from a phone b", h.Text);
        }
    }

    [Fact]
    public void TheQrCodeOkFetchesTheListAndTogglesMarkEntriesForDeletion()
    {
        Fill("a.png", "b.png");
        using (Harness h = new Harness(server.Url))
        {
            h.Do("click " + Button);
            h.Do("click Panel/WXQRcode/sure");
            Assert.True(h.Until(() => h.Active("Panel/phoneList"), 10));
            h.Do("wait 0.1");
            h.Do("toggle Panel/phoneList/list/a.png/Toggle on");
            h.Do("toggle Panel/phoneList/list/b.png/Toggle on");
            // Each toggle turned on adds its entry to toDelete, and turning one off removes just
            // that entry.
            Assert.Equal(2, CountManager._instance.toDelete.Count);
            h.Do("toggle Panel/phoneList/list/a.png/Toggle off");
            Assert.Equal(new[] { h.Find("Panel/phoneList/list/b.png") }, CountManager._instance.toDelete);
        }
    }

    [Fact]
    public void AnEmptyInboxShowsTheNoticeAndAStoppedServerTheNetworkToast()
    {
        using (Harness h = new Harness(server.Url))
        {
            // With this key set the click skips the QR code; the inbox is empty, so WXPanel is
            // expected.
            UnityEngine.PlayerPrefs.SetInt("loadImageFromWX", 1);
            h.Do("click " + Button);
            Assert.True(h.Until(() => h.Active("Panel/WXPanel"), 10));
            h.Do("click Panel/WXPanel/sure");
            Assert.False(h.Active("Panel/WXPanel"));
            // This is the same unreachable address the Harness uses by default.
            CommonData.ServerUrl = "http://127.0.0.1:9/";
            h.Do("click " + Button);
            Assert.True(h.Until(() => h.Active("Panel/NetWorkToast"), 10));
        }
    }

    [Fact]
    public void UsageEventsReachTheServerWithTheirNames()
    {
        using (Harness h = new Harness(server.Url))
        {
            h.Do("click Panel/MainPage/Middle/Tools_left/RotateLeft");
            h.Do("click Panel/MainPage/Tools/Find");
            h.Do("click Panel/MainPage/search/searchPanel/close");
            h.Do("click Panel/MainPage/Tools/PutOut");
            // Each event is its own request, so they may arrive in any order.
            Assert.True(h.Until(() => server.Printed.Contains("point: ExportFile") && server.Printed.Contains("point: LeftRotate") && server.Printed.Contains("point: SearchAndReplace"), 10), server.Printed);
        }
    }
}
