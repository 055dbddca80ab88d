/*
 * Checks page editing by sending the Harness text commands (click, type, select, key, scroll,
 * toggle, wait) and reading back h.Text, component state and the ImageManager and
 * SecondPageManager singletons. The Pages helper writes and recognizes identical three-line pages
 * on the shared server, so tests built on it start from a known text. Tests that need no page use
 * a bare Harness. Each test traces one path, so every assertion depends on the state the commands
 * before it left.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Page editing on recognized pages: navigation, rotate, zoom, cut/copy/paste, undo and redo,
/// find and replace, proofreading, delete with the grid, and preview.
/// </summary>
public class EditingTests : IClassFixture<ServerFixture>
{
    const string Left = "Panel/MainPage/Middle/Tools_left/";

    const string PageNumber = "Panel/MainPage/Middle/LeftPanel/LeftPanel/PagePanel/pagePanel/";

    readonly ServerFixture server;

    public EditingTests(ServerFixture server)
    {
        this.server = server;
    }

    /// <summary>
    /// Creates a Harness on the server and writes count images into its data folder, each holding
    /// the same three lines, then recognizes them all in one call. With count 3 the files are
    /// page0.png to page2.png. The caller disposes the Harness, and picture goes on as the last
    /// argument of Harness.Page.
    /// </summary>
    Harness Pages(int count, bool picture = false)
    {
        Harness h = new Harness(server.Url);
        string[] files = new string[count];
        for (int i = 0; i < count; i++)
        {
            files[i] = Harness.Page(h.Data, "page" + i + ".png", new[] { "Alpha line one", "Beta line two", "Gamma line three" }, picture);
        }
        h.Recognize(files);
        return h;
    }

    /// <summary>
    /// Traced on three pages: LeftBtn starts disabled, and RightBtn goes to page 2. Typing 15 in
    /// the page field is clamped to 3, which disables RightBtn, and an empty entry keeps page 3.
    /// UpArrow selects 2, DownArrow then UpArrow end on 2 again, and LeftBtn selects 1, leaving 2
    /// as lastPageIndex.
    /// </summary>
    [Fact]
    public void ArrowsPageNumberKeysAndTheLastAndNextPageButtonsSelectPages()
    {
        using (Harness h = Pages(3))
        {
            Assert.Equal(1, ImageManager._instance.SelectPicNum);
            Assert.False(h.Get<Button>(PageNumber + "LeftBtn").interactable);
            h.Do("click " + PageNumber + "RightBtn");
            Assert.Equal(2, ImageManager._instance.SelectPicNum);
            h.Do("type " + PageNumber + "InputField 15");
            Assert.Equal("3", h.Get<InputField>(PageNumber + "InputField").text);
            Assert.Equal(3, ImageManager._instance.SelectPicNum);
            Assert.False(h.Get<Button>(PageNumber + "RightBtn").interactable);
            h.Do("type " + PageNumber + "InputField ");
            Assert.Equal(3, ImageManager._instance.SelectPicNum);
            h.Do("type " + PageNumber + "InputField 3");
            h.Do("key UpArrow");
            Assert.Equal(2, ImageManager._instance.SelectPicNum);
            h.Do("key DownArrow");
            h.Do("key UpArrow");
            h.Do("click " + PageNumber + "LeftBtn");
            Assert.Equal(1, ImageManager._instance.SelectPicNum);
            Assert.Equal(2, ImageManager._instance.lastPageIndex);

            // These buttons follow the visit history, not page order: from page 1 with
            // lastPageIndex 2, lastPage selects 2 and disables itself, and nextPage returns to 1
            // and writes 1 into the page field.
            h.Do("click " + Left + "lastPage");
            Assert.Equal(2, ImageManager._instance.SelectPicNum);
            Assert.False(h.Get<Button>(Left + "lastPage").interactable);
            h.Do("click " + Left + "nextPage");
            Assert.Equal(1, ImageManager._instance.SelectPicNum);
            Assert.Equal("1", h.Get<InputField>(PageNumber + "InputField").text);
        }
    }

    /// <summary>
    /// One right turn swaps the sizes, making the thumbnail 400 wide and the page 1200 high, and
    /// the edit menu's left turn undoes it. Four more left turns make a full circle, so the
    /// rotation state and every saved thumbnail pixel match the start.
    /// </summary>
    [Fact]
    public void RotateTurnsThumbnailAndPageAndFourTurnsBringItBack()
    {
        using (Harness h = Pages(1))
        {
            Image thumbnail = h.Get<Image>(Harness.Content + "/Item_1/Toggle/Image");
            Color[] before = thumbnail.sprite.texture.GetPixels();
            h.Do("click " + Left + "RotateRight");
            Assert.Equal(400, thumbnail.sprite.texture.width);
            Assert.Equal(1200, ImageManager._instance.smallImage.sprite.texture.height);
            h.Do("click Panel/MainPage/Top/editBtn");
            h.Do("click Panel/MainPage/List/EditList/leftRotate");
            Assert.Equal(1200, ImageManager._instance.smallImage.sprite.texture.width);
            for (int i = 0; i < 4; i++)
            {
                h.Do("click " + Left + "RotateLeft");
            }
            Assert.Equal(ImageRotateEnum.Rotate0, h.Get<ClickImageDown>(Harness.Content + "/Item_1/Toggle").imageRotate);
            Assert.Equal(before, thumbnail.sprite.texture.GetPixels());
        }
    }

    /// <summary>
    /// Checks FileManager.SpriteRotate on a 3 by 2 texture. With rows counted from the bottom,
    /// indices 0 to 2 form the bottom row and 3 to 5 the top row. A turn gives a 2 by 3 texture and
    /// swaps the RectTransform's size from 30 by 20 to 20 by 30.
    /// </summary>
    [Fact]
    public void SpriteRotateTurnsPixelsAQuarterAndSwapsTheRect()
    {
        using (Harness h = new Harness())
        {
            Texture2D texture = new Texture2D(3, 2);
            Color[] pixels = new Color[6];
            for (int i = 0; i < 6; i++)
            {
                // Red runs 0, 0.2, up to 1, each a whole number of 255ths, so the byte storage of
                // Texture2D gives back the same floats and Assert.Equal on Color holds.
                pixels[i] = new Color(i * 51 / 255f, 0f, 0f, 1f);
            }
            texture.SetPixels(pixels);
            RectTransform rect = new GameObject().GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(30f, 20f);
            Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, 3f, 2f), Vector2.zero);
            Texture2D right = FileManager.Instance().SpriteRotate(sprite, rect, true).texture;
            Assert.Equal(new Vector2(20f, 30f), rect.sizeDelta);
            Assert.Equal(2, right.width);
            // The top-left pixel (0, 1) goes to the top-right, the bottom-left (0, 0) to the top-left.
            Assert.Equal(pixels[3], right.GetPixel(1, 2));
            Assert.Equal(pixels[0], right.GetPixel(0, 2));
            // Turning left, the top-left pixel (0, 1), which is pixels[3], goes to the bottom-left
            // (0, 0). The bottom-right pixel (2, 0), which is pixels[2], goes to the top-right (1,
            // 2).
            Texture2D left = FileManager.Instance().SpriteRotate(sprite, rect, false).texture;
            Assert.Equal(pixels[3], left.GetPixel(0, 0));
            Assert.Equal(pixels[2], left.GetPixel(1, 2));
        }
    }

    /// <summary>
    /// The scale button starts disabled, and one amplify click gives an x scale of 1.1, compared to
    /// 3 decimals. Both loops stop once their button disables and are capped at 30 steps so they
    /// always end. Zooming in must stop between 2.9 and 3.01, wheel turns over the panel after
    /// leaving the picture must not pass that bound, and zooming out must stop between 0.99 and
    /// 1.1.
    /// </summary>
    [Fact]
    public void ZoomButtonsAndTheWheelOnThePageLockAtTheEnds()
    {
        using (Harness h = Pages(1))
        {
            RectTransform page = ImageManager._instance.smallImage_Content;
            Assert.False(h.Get<Button>(Left + "scale").interactable);
            h.Do("click " + Left + "amplify");
            Assert.Equal(1.1f, page.localScale.x, 3);
            for (int i = 0; i < 30 && h.Get<Button>(Left + "amplify").interactable; i++)
            {
                h.Do("scroll Panel/MainPage/Middle/SmallPanel/Scroll View/Viewport/Content/pic up");
            }
            Assert.True(page.localScale.x >= 2.9f && page.localScale.x < 3.01f);
            h.Do("leave Panel/MainPage/Middle/SmallPanel/Scroll View/Viewport/Content/pic");
            h.Run("scroll Panel/MainPage/Middle/SmallPanel up");
            Assert.True(page.localScale.x < 3.01f);
            h.Do("click " + Left + "scale");
            Assert.True(h.Get<Button>(Left + "amplify").interactable);
            for (int i = 0; i < 30 && h.Get<Button>(Left + "scale").interactable; i++)
            {
                h.Do("click " + Left + "scale");
            }
            Assert.True(page.localScale.x <= 1.1f && page.localScale.x > 0.99f);
        }
    }

    /// <summary>
    /// Cutting 0 to 6 of Hello world leaves world, puts Hello  in the clipboard and closes the edit
    /// list. A paste at 5, the end of world, appends it. Copying 0 to 3 puts wor in the clipboard
    /// and leaves the text as it was.
    /// </summary>
    [Fact]
    public void CutCopyAndPasteUseTheClipboard()
    {
        using (Harness h = new Harness())
        {
            h.Do("type " + Harness.TextField + " Hello world");
            h.Do("select " + Harness.TextField + " 0 6");
            h.Do("click Panel/MainPage/Top/editBtn");
            h.Do("click Panel/MainPage/List/EditList/cut");
            Assert.Equal("world", h.Text);
            Assert.Equal("Hello ", GUIUtility.systemCopyBuffer);
            Assert.False(h.Active("Panel/MainPage/List/EditList"));
            h.Do("select " + Harness.TextField + " 5 5");
            h.Do("click Panel/MainPage/Top/editBtn");
            h.Do("click Panel/MainPage/List/EditList/paste");
            Assert.Equal("worldHello ", h.Text);
            h.Do("select " + Harness.TextField + " 0 3");
            h.Do("click Panel/MainPage/Top/editBtn");
            h.Do("click Panel/MainPage/List/EditList/copy");
            Assert.Equal("wor", GUIUtility.systemCopyBuffer);
            Assert.Equal("worldHello ", h.Text);
        }
    }

    /// <summary>
    /// Each type command replaces the whole text as one edit. After typing A and then AB, revoke
    /// gives A, and Ctrl+Z gives the recognized text and disables revoke. Restore and Ctrl+Y redo
    /// to A and then AB, disabling restore. After the menu's Revoke, typing AC empties
    /// ReStoreStack, so a new edit drops what could be redone.
    /// </summary>
    [Fact]
    public void UndoAndRedoStepThroughTheEditsFromButtonsMenuAndKeys()
    {
        using (Harness h = Pages(1))
        {
            string recognized = h.Text;
            Button revoke = h.Get<Button>("Panel/MainPage/Tools/revoke");
            Button restore = h.Get<Button>("Panel/MainPage/Middle/RightPanel_NotChange/top/restore");
            Assert.False(revoke.interactable);
            h.Do("type " + Harness.TextField + " A");
            Assert.True(revoke.interactable);
            Assert.True(h.Get<Button>("Panel/MainPage/List/EditList/Revoke").interactable);
            h.Do("type " + Harness.TextField + " AB");
            h.Do("click Panel/MainPage/Tools/revoke");
            Assert.Equal("A", h.Text);
            Assert.True(restore.interactable);
            h.Do("key LeftControl Z");
            Assert.Equal(recognized, h.Text);
            Assert.False(revoke.interactable);
            h.Do("click Panel/MainPage/Middle/RightPanel_NotChange/top/restore");
            Assert.Equal("A", h.Text);
            h.Do("key LeftControl Y");
            Assert.Equal("AB", h.Text);
            Assert.False(restore.interactable);
            h.Do("click Panel/MainPage/Top/editBtn");
            h.Do("click Panel/MainPage/List/EditList/Revoke");
            Assert.Equal("A", h.Text);
            h.Do("type " + Harness.TextField + " AC");
            Assert.Empty(ImageManager._instance.ReStoreStack);
        }
    }

    /// <summary>
    /// On cat dog cat bird cat, findAll wraps every match in red color tags, and each findNext
    /// marks only the next match. A replace after findNext changes just the marked match. A
    /// findNext past the last match shows the finish toast. A replace after findAll changes every
    /// remaining match, and closing leaves the text without tags.
    /// </summary>
    [Fact]
    public void FindAllFindNextAndReplaceHighlightAndReplaceMatches()
    {
        using (Harness h = new Harness())
        {
            const string Search = "Panel/MainPage/search/searchPanel/";
            h.Do("type " + Harness.TextField + " cat dog cat bird cat");
            h.Do("click Panel/MainPage/Tools/Find");
            h.Do("type " + Search + "InputFind cat");
            h.Do("click " + Search + "findAll");
            Assert.Equal("<color=red>cat</color> dog <color=red>cat</color> bird <color=red>cat</color>", h.Text);
            h.Do("click " + Search + "findNext");
            Assert.Equal("<color=red>cat</color> dog cat bird cat", h.Text);
            h.Do("click " + Search + "findNext");
            Assert.Equal("cat dog <color=red>cat</color> bird cat", h.Text);
            h.Do("type " + Search + "InputReplace cow");
            h.Do("click " + Search + "replace");
            Assert.Equal("cat dog cow bird cat", h.Text);
            h.Do("click " + Search + "findNext");
            h.Do("click " + Search + "findNext");
            Assert.Equal("cat dog cow bird <color=red>cat</color>", h.Text);
            h.Do("click " + Search + "findNext");
            Assert.Equal("已完成对文本的查找", h.Get<Text>("Panel/FindFinishToast/msg").text);
            h.Do("click Panel/FindFinishToast/sure");
            h.Do("click " + Search + "findAll");
            h.Do("type " + Search + "InputReplace fox");
            h.Do("click " + Search + "replace");
            Assert.Equal("fox dog cow bird fox", h.Text);
            h.Do("click " + Search + "findAll");
            h.Do("type " + Search + "InputFind fox");
            h.Do("click " + Search + "findAll");
            h.Do("click " + Search + "close");
            Assert.Equal("fox dog cow bird fox", h.Text);
            Assert.False(h.Active("Panel/MainPage/search"));
        }
    }

    [Fact]
    public void ProofreadingShowsChunksOfLinesAndReplacesTheEditedChunk()
    {
        using (Harness h = Pages(1))
        {
            const string Proof = "Panel/proofreadingPanel/bg/";
            string[] lines = h.Text.Split('\n');
            h.Do("click Panel/MainPage/Tools/proofreading");
            Assert.True(h.Active("Panel/proofreadingPanel"));
            Assert.Equal(lines[0], h.Get<InputField>(Proof + "InputField").text);
            Assert.StartsWith("<color=red>" + lines[0] + "</color>", h.Text);
            Assert.True(h.Get<Image>(Proof + "Image_bg/Image").sprite.texture.height < 100);
            Assert.False(h.Get<Button>(Proof + "last").interactable);
            h.Do("click " + Proof + "next");
            Assert.Equal(lines[1], h.Get<InputField>(Proof + "InputField").text);
            h.Do("click " + Proof + "last");
            Assert.Equal(lines[0], h.Get<InputField>(Proof + "InputField").text);
            h.Do("type " + Proof + "inputLine 7");
            Assert.Equal("3", h.Get<InputField>(Proof + "inputLine").text);
            Assert.Equal(string.Join("\n", lines), h.Get<InputField>(Proof + "InputField").text);
            h.Do("type " + Proof + "inputLine 1");
            h.Do("type " + Proof + "InputField Fixed line");
            // replace writes the edited chunk into the page text, which stays marked red while the
            // panel is open.
            h.Do("click " + Proof + "replace");
            Assert.StartsWith("<color=red>Fixed line</color>\n" + lines[1], h.Text);
            h.Do("type " + Proof + "inputLine 2");
            // Closing removes the marks and stores the chunk size, 2, in the proofreadingLine
            // preference.
            h.Do("click " + Proof + "closeBtn");
            Assert.Equal("Fixed line\n" + lines[1] + "\n" + lines[2], h.Text);
            Assert.Equal(2, PlayerPrefs.GetInt("proofreadingLine"));
        }
    }

    [Fact]
    public void APageWithoutLinePositionsOpensNoProofreading()
    {
        using (Harness h = new Harness(server.Url))
        {
            // An empty line list gives a page with no lines, and the proofreading click then
            // leaves the panel closed.
            string blank = Harness.Page(h.Data, "blank.png", new string[0], false);
            h.Recognize(blank);
            h.Do("click Panel/MainPage/Tools/proofreading");
            Assert.False(h.Active("Panel/proofreadingPanel"));
        }
    }

    /// <summary>
    /// After Save writes PutOut/Item1.txt, Delete on the selected first page leaves three
    /// thumbnails, removes that file and the Item1 folder, selects Item_2 and renumbers its ID
    /// label to 1. The counts are read after a wait of 0.1.
    /// </summary>
    [Fact]
    public void DeleteRemovesPagesInTheStripAndInTheGridDownToTheEmptyState()
    {
        using (Harness h = Pages(4))
        {
            Transform content = h.Find(Harness.Content).transform;
            h.Do("click Panel/MainPage/Tools/Save");
            Assert.True(File.Exists(h.Data + "/PutOut/Item1.txt"));
            h.Do("click " + Left + "Delete");
            h.Do("wait 0.1");
            Assert.Equal(3, content.childCount);
            Assert.False(File.Exists(h.Data + "/PutOut/Item1.txt"));
            Assert.False(Directory.Exists(h.Data + "/Item1"));
            Assert.Equal("Item_2", ImageManager._instance.selectImageItemIndex);
            Assert.Equal("1", h.Get<Text>(Harness.Content + "/Item_2/Toggle/ID").text);

            // In the grid opened by Open, Delete turns on selection: allSelect marks all three
            // pages and Deselect clears them, a toggled page shows delete_select, and
            // deleteCloseBtn deletes nothing and leaves the grid open.
            const string Grid = "Panel/MainPage/Tools/OpenTools/";
            h.Do("click " + Left + "Open");
            Assert.True(h.Active(Grid));
            h.Do("click " + Left + "Delete");
            h.Do("click " + Grid + "deletePanel/Image/allSelect");
            Assert.Equal(3, SecondPageManager._instance.itemToDelete.Count);
            h.Do("click " + Grid + "deletePanel/Image/Deselect");
            Assert.Empty(SecondPageManager._instance.itemToDelete);
            h.Do("toggle " + Harness.Content + "/Item_3/Toggle on");
            Assert.True(h.Active(Harness.Content + "/Item_3/Toggle/delete_select"));
            h.Do("click " + Grid + "title/deleteCloseBtn");
            Assert.Equal(3, content.childCount);
            Assert.True(SecondPageManager._instance.IsOpen);

            h.Do("click " + Left + "Open");
            h.Do("click " + Left + "Delete");
            h.Do("toggle " + Harness.Content + "/Item_3/Toggle on");
            h.Do("toggle " + Harness.Content + "/Item_4/Toggle on");
            // Deleting the two selected pages leaves one. Deleting that last page gives the empty
            // state: the Add placeholder shows, the Add button is enabled, Save is disabled and
            // SelectPicNum is -1.
            h.Do("click " + Grid + "deletePanel/Image/delete");
            h.Do("wait 0.1");
            Assert.Equal(1, content.childCount);
            Assert.True(SecondPageManager._instance.IsOpen);

            h.Do("click " + Left + "Delete");
            Assert.Equal(0, content.childCount);
            Assert.True(h.Active("Panel/MainPage/Middle/SmallPanel/Add"));
            Assert.True(h.Get<Button>(Left + "Add").interactable);
            Assert.False(h.Get<Button>("Panel/MainPage/Tools/Save").interactable);
            Assert.Equal(-1, ImageManager._instance.SelectPicNum);
        }
    }

    /// <summary>
    /// The preview shows the page's own sprite on the left and the page text in the TEXDraw on the
    /// right, with one child at y = -3 * 31. Closing, checked after a wait of 0.1, removes that
    /// child and hides the panel.
    /// </summary>
    [Fact]
    public void PreviewShowsThePageTextAndPicturesAndCloseRemovesThePictures()
    {
        using (Harness h = Pages(1, true))
        {
            const string Preview = "Panel/MainPage/PreviewPanel/bg/";
            h.Do("click Panel/MainPage/Tools/Preview");
            Assert.True(h.Active("Panel/MainPage/PreviewPanel"));
            Assert.Same(ImageManager._instance.smallImage.sprite, h.Get<Image>(Preview + "left/Image").sprite);
            Transform text = h.Find(Preview + "right/Scroll View/Viewport/Content/TEXDraw").transform;
            Assert.Equal(h.Text, text.GetComponent<TexDrawLib.ITEXDraw>().text);
            Assert.Equal(1, text.childCount);
            Assert.Equal(-3 * 31f, text.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y);
            h.Do("click " + Preview + "CloseBtn");
            h.Do("wait 0.1");
            Assert.Equal(0, text.childCount);
            Assert.False(h.Active("Panel/MainPage/PreviewPanel"));
        }
    }
}
