/*
 * Drives the main page through a Harness built per test, sending text commands such as click,
 * hover, leave, drag, type and wait, and then reads back which scene paths are active, component
 * values, Engine.CursorTexture and Engine.QuitRequested. Each test builds its own Harness inside a
 * using block, so no scene state carries from one test to the next. The tests cover the start-up
 * layout, menu switching, the about text, panel resizing, tooltips, dragging, the not-found toast
 * and quitting.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start and the jobs of the main page that need no page: menus, about, panels, hover, drag,
/// the not-found toast and close.
/// </summary>
public class StartTests
{
    [Fact]
    public void StartLoadsTheMainPageWithItsPanelsHiddenAndNoError()
    {
        // Console.Error goes into a buffer for the whole start, so any exception text written
        // during start-up can be checked once the harness is gone.
        StringWriter errors = new StringWriter();
        TextWriter console = Console.Error;
        Console.SetError(errors);
        try
        {
            using (Harness h = new Harness())
            {
                // Gives start-up 0.1 seconds of run time before the first check.
                h.Run("wait 0.1");
                Assert.True(h.Active("Panel/MainPage"));
                foreach (string hidden in new[] { "Panel/aboutPanel", "Panel/MainPage/OCRPanel", "Panel/MainPage/search", "Panel/proofreadingPanel",
                    "Panel/MainPage/BottomPanel/Slider", "Panel/MaskToast", "Panel/NetWorkToast", "Panel/MainPage/List/FileList", "Panel/MainPage/PreviewPanel" })
                {
                    Assert.False(h.Active(hidden), hidden);
                }
                Assert.True(h.Active("Panel/MainPage/Middle/SmallPanel/Add"));
            }
        }
        finally
        {
            // The real error writer is restored in finally, so a failed assertion cannot leave
            // later tests writing into this buffer.
            Console.SetError(console);
        }
        // This check runs after the restore, so its failure message goes to the real console and
        // not into the captured text.
        Assert.DoesNotContain("Exception", errors.ToString());
    }

    [Fact]
    public void MenusOpenOneAtATimeAndALeftClickClosesThem()
    {
        using (Harness h = new Harness())
        {
            h.Do("click Panel/MainPage/Top/fileBtn");
            Assert.True(h.Active("Panel/MainPage/List/FileList"));
            // Opening the edit menu while the file menu is open closes the file menu, so only one
            // list is shown at a time.
            h.Do("click Panel/MainPage/Top/editBtn");
            Assert.False(h.Active("Panel/MainPage/List/FileList"));
            Assert.True(h.Active("Panel/MainPage/List/EditList"));
            h.Do("click Panel/MainPage/Middle");
            Assert.False(h.Active("Panel/MainPage/List/EditList"));

            h.Do("click Panel/MainPage/Top/fileBtn");
            // Hovering an entry of the open file menu shows its submenu, and hovering a sibling
            // entry swaps one submenu for the other.
            h.Do("hover Panel/MainPage/List/FileList/bg/Open");
            Assert.True(h.Active("Panel/MainPage/List/FileList/histories_bg"));
            h.Do("hover Panel/MainPage/List/FileList/bg/PutOut");
            Assert.False(h.Active("Panel/MainPage/List/FileList/histories_bg"));
            Assert.True(h.Active("Panel/MainPage/List/FileList/putoutbg"));

            h.Do("click Panel/MainPage/Top/toolBtn");
            h.Do("hover Panel/MainPage/List/ToolList/Formula recognition");
            Assert.True(h.Active("Panel/MainPage/List/ToolList/formulabg"));
            h.Do("hover Panel/MainPage/List/ToolList/draw");
            Assert.False(h.Active("Panel/MainPage/List/ToolList/formulabg"));
        }
    }

    [Fact]
    public void AboutShowsTheVersionFromThePrefs()
    {
        using (Harness h = new Harness())
        {
            h.Do("click Panel/MainPage/Top/helpBtn");
            h.Do("click Panel/MainPage/List/HelpList/About");
            Assert.True(h.Active("Panel/aboutPanel"));
            // The first open shows CommonData.Version after the fixed prefix.
            Assert.Equal("主程序版本：V" + CommonData.Version, h.Get<UnityEngine.UI.Text>("Panel/aboutPanel/about/version").text);
            h.Do("click Panel/aboutPanel/about/close");
            Assert.False(h.Active("Panel/aboutPanel"));
            // After oldVersion is set, reopening the panel shows 0.9.1, so the text is read from
            // the prefs each time the panel opens rather than once at start.
            PlayerPrefs.SetString("oldVersion", "0.9.1");
            h.Do("click Panel/MainPage/Top/helpBtn");
            h.Do("click Panel/MainPage/List/HelpList/About");
            Assert.Equal("主程序版本：V0.9.1", h.Get<UnityEngine.UI.Text>("Panel/aboutPanel/about/version").text);
        }
    }

    [Fact]
    public void PackWidensTheRightPanelAndRetractRestoresIt()
    {
        using (Harness h = new Harness())
        {
            h.Do("click Panel/MainPage/Middle/SmallPanel/top/pack");
            // The expected anchors are compared exactly as floats, so they must match the values
            // the code sets.
            Assert.Equal(0.1514f, h.Get<RectTransform>("Panel/MainPage/Middle/RightPanel").anchorMin.x);
            Assert.True(h.Active("Panel/MainPage/Middle/Retract"));
            h.Do("click Panel/MainPage/Middle/Retract");
            Assert.Equal(0.5757f, h.Get<RectTransform>("Panel/MainPage/Middle/RightPanel").anchorMin.x);
            Assert.False(h.Active("Panel/MainPage/Middle/Retract"));
        }
    }

    [Fact]
    public void HoverShowsTheTooltipAndCursorAndRestingOnScreenOpensTheFormulaList()
    {
        using (Harness h = new Harness())
        {
            OnHoverButton rotate = h.Get<OnHoverButton>("Panel/MainPage/Middle/Tools_left/RotateLeft");
            // Before any hover the cursor is the first texture of the button.
            Assert.Same(rotate.mouseTextures[0], Engine.CursorTexture);
            h.Do("hover Panel/MainPage/Middle/Tools_left/RotateLeft");
            Assert.True(h.Active("Panel/MainPage/Middle/Tools_left/RotateLeft/Image"));
            Assert.Same(rotate.mouseTextures[1], Engine.CursorTexture);
            h.Do("leave Panel/MainPage/Middle/Tools_left/RotateLeft");
            Assert.False(h.Active("Panel/MainPage/Middle/Tools_left/RotateLeft/Image"));
            Assert.Same(rotate.mouseTextures[0], Engine.CursorTexture);

            h.Do("hover Panel/MainPage/Tools/Screen");
            // After 0.5 s of resting the list is still closed and after 1.3 s in total it is open,
            // so the delay lies between those two times.
            h.Do("wait 0.5");
            Assert.False(h.Active("Panel/MainPage/List/formulaList"));
            h.Do("wait 0.8");
            Assert.True(h.Active("Panel/MainPage/List/formulaList"));
        }
    }

    [Fact]
    public void DragMovesTheFindPanelWithinItsBounds()
    {
        using (Harness h = new Harness())
        {
            RectTransform panel = h.Get<RectTransform>("Panel/MainPage/search/searchPanel");
            h.Do("click Panel/MainPage/Tools/Find");
            h.Do("drag Panel/MainPage/search/searchPanel 100 -50");
            // The first drag lands inside the bounds and is applied unchanged.
            Assert.Equal(new Vector2(100f, -50f), panel.anchoredPosition);
            h.Do("drag Panel/MainPage/search/searchPanel 5000 -5000");
            // The far drag of 5000, -5000 stops at 600, -300, which are the limits the panel is
            // held within.
            Assert.Equal(new Vector2(600f, -300f), panel.anchoredPosition);
        }
    }

    [Fact]
    public void FindingMissingTextShowsTheToastOverTheMaskUntilOk()
    {
        using (Harness h = new Harness())
        {
            h.Do("click Panel/MainPage/Tools/Find");
            // Types text that the page is expected not to contain, so the search finds nothing and
            // shows the toast.
            h.Do("type Panel/MainPage/search/searchPanel/InputFind zzz");
            h.Do("click Panel/MainPage/search/searchPanel/findAll");
            Assert.True(h.Active("Panel/FindFinishToast"));
            Assert.True(h.Active("Panel/MaskToast"));
            Assert.Equal("未找到指定文本", h.Get<UnityEngine.UI.Text>("Panel/FindFinishToast/msg").text);
            h.Do("click Panel/FindFinishToast/sure");
            Assert.False(h.Active("Panel/FindFinishToast"));
            // Pressing the button hides the mask together with the toast.
            Assert.False(h.Active("Panel/MaskToast"));
        }
    }

    [Fact]
    public void FileCloseEndsTheProgram()
    {
        using (Harness h = new Harness())
        {
            h.Do("click Panel/MainPage/Top/fileBtn");
            h.Do("click Panel/MainPage/List/FileList/bg/Close");
            Assert.True(Engine.QuitRequested);
        }
    }
}
