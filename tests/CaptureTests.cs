/*
 * Drives the capture, formula and drawing screens through one Harness per test, sending it text
 * commands such as click, hover, rightclick and type with hierarchy paths, then checks active
 * objects, component state and the app's static singletons. While InterceptKeys.GetQuickKeyDown is
 * true, a further capture click starts nothing, as the guard test shows, so tests clear it by hand
 * before a click that must start a capture. A hasTutorial preference of 1 starts a test past the
 * capture tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Capture, formula and drawing modes with their tutorials and guard, and the context menu.
/// </summary>
public class CaptureTests : IClassFixture<ServerFixture>
{
    const string Tutorial = "Panel/CapturePanel/TutorialPanel";

    /// <summary>
    /// Shared by every test in the class through xUnit's IClassFixture; only the tests that pass
    /// its Url to the Harness use it.
    /// </summary>
    readonly ServerFixture server;

    public CaptureTests(ServerFixture server)
    {
        this.server = server;
    }

    /// <summary>
    /// This test sets no hasTutorial preference, so the first capture opens the tutorial and leaves
    /// the flag false, and the frame's sprite must change within the limit of 2 given to Until. The
    /// sure button then sets the flag, prints hidden, and shows the outer capture panel without the
    /// inner one.
    /// </summary>
    [Fact]
    public void TheFirstCaptureOfEitherKindPlaysTheTutorialWhoseCloseStartsADesktopCapture()
    {
        using (Harness h = new Harness())
        {
            h.Do("click Panel/MainPage/Top/toolBtn");
            h.Do("hover Panel/MainPage/List/ToolList/Formula recognition");
            h.Do("click Panel/MainPage/List/ToolList/formulabg/InnerBtn");
            Assert.True(h.Active(Tutorial));
            Assert.False(InterceptKeys.GetQuickKeyDown);
            Image frame = h.Get<Image>(Tutorial + "/bg/Image");
            Sprite first = frame.sprite;
            Assert.True(h.Until(() => frame.sprite != first, 2));
            string printed = Harness.Printed(() => h.Do("click " + Tutorial + "/bg/sure"));
            Assert.False(h.Active(Tutorial));
            Assert.True(InterceptKeys.GetQuickKeyDown);
            Assert.Contains("hidden", printed);
            Assert.True(h.Active("Panel/CapturePanel"));
            Assert.False(h.Active("Panel/CapturePanel/CapturePanel"));

            // The tutorial is not shown again, for either kind.
            InterceptKeys.GetQuickKeyDown = false;
            // The flag is cleared just above because a click made while it is true starts nothing,
            // and ToFormulaRecognizeOutside would then stay false.
            h.Do("click Panel/MainPage/Tools/Screen");
            Assert.False(h.Active(Tutorial));
            Assert.True(SecondPageManager._instance.ToFormulaRecognizeOutside);
        }
    }

    /// <summary>
    /// With the tutorial marked as seen, clicking screen2 sets the flag and CaptureTure and opens
    /// the inner panel. With the flag still true, the screenshot entry and Tools/Screen print no
    /// hidden and leave ToFormulaRecognizeOutside false.
    /// </summary>
    [Fact]
    public void TheGuardLetsOneCaptureStartAtATime()
    {
        using (Harness h = new Harness())
        {
            PlayerPrefs.SetInt("hasTutorial", 1);
            h.Find("Panel/MainPage/List/formulaList").SetActive(true);
            h.Do("click Panel/MainPage/List/formulaList/screen2");
            Assert.True(InterceptKeys.GetQuickKeyDown);
            Assert.True(h.Active("Panel/CapturePanel/CapturePanel"));
            Assert.True(SecondPageManager._instance.CaptureTure);
            string printed = Harness.Printed(() =>
            {
                h.Do("click Panel/MainPage/Top/toolBtn");
                h.Do("click Panel/MainPage/List/ToolList/Screenshot recognition");
                h.Do("click Panel/MainPage/Tools/Screen");
            });
            Assert.DoesNotContain("hidden", printed);
            Assert.False(SecondPageManager._instance.ToFormulaRecognizeOutside);
        }
    }

    /// <summary>
    /// Uses the server's Url because the last step waits, with a limit of 10, for the server to
    /// print the screenshot-recognition point. The desktop button prints hidden, and so does the
    /// minimize tool after the flag is cleared; the minimize click also sets the flag again.
    /// </summary>
    [Fact]
    public void DesktopFormulaAndScreenshotCapturesHideTheTaskbarUnderTheGuard()
    {
        using (Harness h = new Harness(server.Url))
        {
            PlayerPrefs.SetInt("hasTutorial", 1);
            h.Do("click Panel/MainPage/Top/toolBtn");
            h.Do("hover Panel/MainPage/List/ToolList/Formula recognition");
            string printed = Harness.Printed(() => h.Do("click Panel/MainPage/List/ToolList/formulabg/desktopBtn"));
            Assert.Contains("hidden", printed);
            Assert.True(h.Active("Panel/CapturePanel"));
            Assert.False(h.Active("Panel/CapturePanel/CapturePanel"));

            InterceptKeys.GetQuickKeyDown = false;
            printed = Harness.Printed(() => h.Do("click Panel/MainPage/Tools/minimize"));
            Assert.Contains("hidden", printed);
            Assert.True(InterceptKeys.GetQuickKeyDown);
            Assert.True(h.Until(() => server.Printed.Contains("point: Screenshot recognition"), 10));
        }
    }

    /// <summary>
    /// latexText is set to x^2 beforehand, so its empty value after the click shows that the click
    /// cleared it.
    /// </summary>
    [Fact]
    public void InsertFormulaShowsTheFormulaPanelsWithEmptyTexts()
    {
        using (Harness h = new Harness())
        {
            FormulaRecognize._instance.latexText.text = "x^2";
            h.Do("click Panel/MainPage/Middle/RightPanel_NotChange/top/InsertFormulaBtn");
            Assert.True(h.Active("Panel/FormulaRecognize/capturePanel"));
            Assert.True(h.Active("Panel/FormulaRecognize/FormulaPanel"));
            Assert.Equal(string.Empty, FormulaRecognize._instance.latexText.text);
            Assert.Equal(string.Empty, FormulaRecognize._instance.formulaText.text);
        }
    }

    /// <summary>
    /// The first Draw click shows the tutorial, and cancel closes it without showing the drawing
    /// mask. Entering again from the tool menu skips the tutorial and opens drawing mode with empty
    /// text, no file images and Save disabled.
    /// </summary>
    [Fact]
    public void DrawingPlaysItsTutorialOnceAndLocksTheEditorUntilClosed()
    {
        using (Harness h = new Harness(server.Url))
        {
            h.Recognize(Harness.Page(h.Data, "page.png", new[] { "Drawing page text" }, true));
            h.Do("click Panel/MainPage/Tools/Draw");
            Assert.True(h.Active("Panel/MainPage/DrawTutorial"));
            h.Do("click Panel/MainPage/DrawTutorial/bg/cancel");
            Assert.False(h.Active("Panel/MainPage/DrawTutorial"));
            Assert.False(h.Active("Panel/MainPage/Middle/SmallPanel/DrawPanelMask"));

            h.Do("click Panel/MainPage/Top/toolBtn");
            h.Do("click Panel/MainPage/List/ToolList/draw");
            Assert.False(h.Active("Panel/MainPage/DrawTutorial"));
            Assert.True(h.Active("Panel/MainPage/Middle/SmallPanel/DrawPanelMask"));
            Assert.True(h.Active("Panel/MainPage/drawToast"));
            Assert.Equal(string.Empty, h.Text);
            Assert.Empty(ImageManager._instance.fileImages);
            Assert.False(h.Get<Button>("Panel/MainPage/Tools/Save").interactable);
            h.Do("type " + Harness.TextField + " drawn text");
            // redraw wipes the text typed while drawing.
            h.Do("click Panel/MainPage/Middle/SmallPanel/DrawPanelMask/DrawPanelbg/redraw");
            Assert.Equal(string.Empty, h.Text);
            // Closing drawing mode hides the mask, enables Save again and leaves ImageToTextFinish
            // true.
            h.Do("click Panel/MainPage/Middle/SmallPanel/DrawPanelMask/DrawPanelbg/close");
            Assert.False(h.Active("Panel/MainPage/Middle/SmallPanel/DrawPanelMask"));
            Assert.True(h.Get<Button>("Panel/MainPage/Tools/Save").interactable);
            Assert.True(ImageManager._instance.ImageToTextFinish);
        }
    }

    /// <summary>
    /// Unlike cancel in the test above, the tutorial's sure button enters drawing mode at once and
    /// sets toDraw.
    /// </summary>
    [Fact]
    public void TheDrawingTutorialOkEntersDrawingMode()
    {
        using (Harness h = new Harness(server.Url))
        {
            h.Recognize(Harness.Page(h.Data, "page.png", new[] { "Drawing page text" }, false));
            h.Do("click Panel/MainPage/Tools/Draw");
            h.Do("click Panel/MainPage/DrawTutorial/bg/sure");
            Assert.False(h.Active("Panel/MainPage/DrawTutorial"));
            Assert.True(h.Active("Panel/MainPage/Middle/SmallPanel/DrawPanelMask"));
            Assert.True(SecondPageManager._instance.toDraw);
        }
    }

    /// <summary>
    /// A right click on the first thumbnail records Item_1 in rightMouseBtnToDelete and builds the
    /// menu under Panel/MainPage; a later left click on Middle must remove it.
    /// </summary>
    [Fact]
    public void ARightClickOnAThumbnailOpensTheContextMenuUntilTheNextLeftClick()
    {
        using (Harness h = new Harness(server.Url))
        {
            h.Recognize(Harness.Page(h.Data, "page.png", new[] { "Context page" }, false));
            h.Do("rightclick " + Harness.Content + "/Item_1/Toggle/Image");
            Assert.Equal("Item_1", SecondPageManager._instance.rightMouseBtnToDelete);
            GameObject menu = SecondPageManager._instance.RightMouseButtonlist;
            Assert.True(menu != null);
            Assert.Same(h.Find("Panel/MainPage").transform, menu.transform.parent);
            h.Do("click Panel/MainPage/Middle");
            // The local still holds its reference, so this check passes only through
            // UnityEngine.Object's == operator, which in Unity counts a destroyed object as null.
            Assert.True(menu == null);
        }
    }
}
