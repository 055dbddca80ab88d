/*
 * Tests recognition against the ServerFixture. Files picked through the queued open dialog, joined
 * with |, become pages in the left list. A progress slider shows while the batch runs, and
 * FirstPageManager._instance.NotClickToOCR stays true until the batch ends. Pause and continue,
 * the recent-files list, re-recognize and the error paths for no network and an unreadable image
 * are checked through the visible panels and the managers' fields.
 */
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Recognition against the server stand-in: opening files, the batch with pause and continue,
/// recent files, re-recognize, no network and an unreadable image.
/// </summary>
public class RecognitionTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture server;

    public RecognitionTests(ServerFixture server)
    {
        this.server = server;
    }

    /// <summary>
    /// Draws a page of text lines with no picture in this test's data folder.
    /// </summary>
    string Page(Harness h, string name, params string[] lines)
    {
        return Harness.Page(h.Data, name, lines, false);
    }

    [Fact]
    public void OpeningFilesMakesRecognizedPagesAndACancelChangesNothing()
    {
        using (Harness h = new Harness(server.Url))
        {
            string one = Page(h, "one.png", "Hello scanner one", "second line here");
            string two = Harness.Page(h.Data, "two.png", new[] { "Another page two" }, true);
            // An empty answer cancels the open dialog, so no page is made.
            h.Answer(string.Empty);
            h.Do("click Panel/MainPage/Middle/SmallPanel/Add");
            h.Do("wait 0.2");
            Assert.Equal(0, h.Find(Harness.Content).transform.childCount);

            h.Answer(one + "|" + two);
            h.Do("click Panel/MainPage/Top/fileBtn");
            h.Do("click Panel/MainPage/List/FileList/bg/Open");
            h.Do("wait 0.2");
            // Right after the start, the slider shows that none of the two pages is done.
            Assert.True(h.Active("Panel/MainPage/BottomPanel/Slider"));
            Assert.Equal("0/2", h.Get<Text>("Panel/MainPage/BottomPanel/Slider/Text").text);
            Assert.True(h.Until(() => !FirstPageManager._instance.NotClickToOCR));
            Assert.False(h.Active("Panel/MainPage/BottomPanel/Slider"));
            Assert.Equal("2/2", h.Get<Text>("Panel/MainPage/BottomPanel/Slider/Text").text);
            Assert.Contains("Hello scanner one", h.Text);
            // The label shows the first file's path followed by the page count.
            Assert.Equal(one + "     一共 2 页", h.Get<Text>("Panel/MainPage/Middle/LeftPanel/LeftPanel/PagePanel/pagePanel/fileName").text);
            // The first page has no mark because it was recognized without error.
            Assert.False(h.Active(Harness.Content + "/Item_1/Toggle/mark"));

            h.Do("toggle " + Harness.Content + "/Item_2/Toggle on");
            Assert.Contains("Another page two", h.Text);
            // The second page is one text line followed by one picture, which sits on row 1.
            Assert.Equal(new[] { "Character", "Pictures" }, ImageManager._instance.ImageDetail);
            Assert.Equal(1, ImageManager._instance.subPicCount);
            Assert.Equal(1, ImageManager._instance.PicRealIndex[0]);
            Assert.True(File.Exists(h.Data + "/Item2/Item2.json"));
            Assert.StartsWith("Character,Pictures,textByte" + h.Text + "SubTexture1,", Encoding.Default.GetString(File.ReadAllBytes(h.Data + "/PutOut/Item2.txt")));

            // Adding the same file again makes a third page rather than replacing the first.
            h.Answer(one);
            h.Do("click Panel/MainPage/Middle/Tools_left/Add");
            Assert.True(h.Until(() => !FirstPageManager._instance.NotClickToOCR));
            Assert.Equal(3, h.Find(Harness.Content).transform.childCount);
        }
    }

    [Fact]
    public void PauseDropsTheQueueAndContinuePicksUpThePendingPages()
    {
        using (Harness h = new Harness(server.Url))
        {
            string[] files = new string[4];
            for (int i = 0; i < files.Length; i++)
            {
                files[i] = Page(h, "p" + i + ".png", "Page number " + i);
            }
            h.Answer(string.Join("|", files));
            h.Do("click Panel/MainPage/Middle/SmallPanel/Add");
            // Pauses once two pages are in the list, leaving two files still queued.
            Assert.True(h.Until(() => h.Find(Harness.Content).transform.childCount == 2));
            h.Do("click Panel/MainPage/BottomPanel/Slider/stop");
            Assert.Equal("继续", h.Get<Text>("Panel/MainPage/BottomPanel/Slider/stop/Text").text);
            // While paused, no page is added, the slider stays and Save stays usable.
            h.Do("wait 3");
            Assert.Equal(2, h.Find(Harness.Content).transform.childCount);
            Assert.True(h.Active("Panel/MainPage/BottomPanel/Slider"));
            Assert.True(h.Get<Button>("Panel/MainPage/Tools/Save").interactable);

            h.Do("click Panel/MainPage/BottomPanel/Slider/stop");
            // Save is disabled while recognition runs again.
            Assert.False(h.Get<Button>("Panel/MainPage/Tools/Save").interactable);
            Assert.True(h.Until(() => !h.Active("Panel/MainPage/BottomPanel/Slider")));
            // The counter and the label's total end at 2, not 4, so the two files still queued at
            // the pause are not counted.
            Assert.Equal(2, FirstPageManager._instance.hasIdentifyCount);
            Assert.Equal("2/2", h.Get<Text>("Panel/MainPage/BottomPanel/Slider/Text").text);
            Assert.True(h.Get<Button>("Panel/MainPage/Tools/Save").interactable);
        }
    }

    [Fact]
    public void ARecentFileIsRecognizedAgainAndAMissingOneSaysSo()
    {
        using (Harness h = new Harness(server.Url))
        {
            string one = Page(h, "recent.png", "Recent file text");
            string gone = Page(h, "gone.png", "Gone file text");
            h.Recognize(one, gone);
            Transform histories = h.Find("Panel/MainPage/List/FileList/histories_bg").transform;
            // There is one entry per recognized file.
            Assert.Equal(2, histories.childCount);
            // Deleting the file after it was listed leaves its entry pointing at nothing.
            File.Delete(gone);
            h.Do("click Panel/MainPage/Top/fileBtn");
            h.Do("hover Panel/MainPage/List/FileList/bg/Open");
            h.Do("click Panel/MainPage/List/FileList/histories_bg/recent.png");
            Assert.True(h.Until(() => !FirstPageManager._instance.NotClickToOCR));
            // The recent file is recognized again as a new third page.
            Assert.Equal(3, h.Find(Harness.Content).transform.childCount);
            h.Do("toggle " + Harness.Content + "/Item_3/Toggle on");
            Assert.Contains("Recent file text", h.Text);
            // Reopening a listed file adds no second entry.
            Assert.Equal(2, histories.childCount);

            h.Do("click Panel/MainPage/Top/fileBtn");
            h.Do("hover Panel/MainPage/List/FileList/bg/Open");
            h.Do("click Panel/MainPage/List/FileList/histories_bg/gone.png");
            Assert.True(h.Active("Panel/successToast"));
            Assert.Equal("文件不存在！", h.Get<Text>("Panel/successToast/Text").text);
            // The missing file shows a toast and adds no page.
            Assert.Equal(3, h.Find(Harness.Content).transform.childCount);
        }
    }

    [Fact]
    public void ReRecognizeReplacesThePageTextAlsoWhileAPausedBatchShows()
    {
        using (Harness h = new Harness(server.Url))
        {
            string one = Page(h, "again.png", "Recognize me again");
            h.Recognize(one);
            // Editing the text first proves that re-recognize replaces it with the recognized
            // text.
            h.Get<InputField>(Harness.TextField).text = "edited";
            h.Do("click Panel/MainPage/Tools/ReRecognize");
            // With no batch running, re-recognize uses the bottom slider.
            Assert.True(h.Active("Panel/MainPage/BottomPanel/Slider"));
            Assert.True(h.Until(() => !FirstPageManager._instance.NotClickToOCR));
            Assert.Contains("Recognize me again", h.Text);
            Assert.False(h.Active("Panel/MainPage/BottomPanel/Slider"));

            string[] more = { Page(h, "m1.png", "More one"), Page(h, "m2.png", "More two"), Page(h, "m3.png", "More three") };
            h.Answer(string.Join("|", more));
            h.Do("click Panel/MainPage/Middle/Tools_left/Add");
            // Pauses with the first page and two new ones in the list, leaving one file queued.
            Assert.True(h.Until(() => h.Find(Harness.Content).transform.childCount == 3));
            h.Do("click Panel/MainPage/BottomPanel/Slider/stop");
            h.Do("wait 3");
            h.Do("toggle " + Harness.Content + "/Item_1/Toggle on");
            h.Get<InputField>(Harness.TextField).text = "edited";
            int done = FirstPageManager._instance.hasIdentifyCount;
            h.Do("click Panel/MainPage/Top/toolBtn");
            h.Do("click Panel/MainPage/List/ToolList/ReRecognize");
            // During a paused batch, re-recognize shows the progress panel instead and leaves the
            // batch paused: the slider stays and the counter is unchanged.
            Assert.True(h.Active("Panel/ProgressPanel/drawLoad"));
            Assert.True(h.Until(() => !h.Active("Panel/ProgressPanel")));
            Assert.Contains("Recognize me again", h.Text);
            Assert.False(ImageManager._instance.StopButOCR);
            Assert.True(h.Active("Panel/MainPage/BottomPanel/Slider"));
            Assert.Equal(done, FirstPageManager._instance.hasIdentifyCount);
            Assert.True(h.Get<Button>("Panel/MainPage/Tools/Save").interactable);
        }
    }

    [Fact]
    public void WithTheServiceUnreachableTheNetworkToastShowsAndItsOkClearsTheBatch()
    {
        // The default Harness address points at a loopback port where no service is expected.
        using (Harness h = new Harness())
        {
            h.Answer(Page(h, "a.png", "No network") + "|" + Page(h, "b.png", "No network"));
            h.Do("click Panel/MainPage/Middle/SmallPanel/Add");
            Assert.True(h.Until(() => h.Active("Panel/NetWorkToast")));
            Assert.True(h.Active("Panel/MaskToast"));
            // OK on the toast clears the queue, hides the slider and enables Add again.
            h.Do("click Panel/NetWorkToast/sure");
            Assert.False(h.Active("Panel/NetWorkToast"));
            Assert.False(h.Active("Panel/MainPage/BottomPanel/Slider"));
            Assert.Empty(FirstPageManager._instance.ToIdentifyItem);
            Assert.True(h.Get<Button>("Panel/MainPage/Middle/Tools_left/Add").interactable);
        }
    }

    [Fact]
    public void AnImageTheServiceCannotReadShowsTheRecognitionErrorPanel()
    {
        using (Harness h = new Harness(server.Url))
        {
            string broken = Path.Combine(h.Data, "broken.png");
            // A text file given a .png name, which the service cannot read.
            File.WriteAllText(broken, "not an image");
            h.Recognize(broken);
            Assert.True(h.Active("Panel/MainPage/BottomPanel/OCRWrong"));
            // The mark flags the page whose recognition failed.
            Assert.True(h.Active(Harness.Content + "/Item_1/Toggle/mark"));
        }
    }
}
