/*
 * Drives the player through Harness against the shared ServerFixture process. Pages drawn by
 * Harness.Page are recognized, then saved as PutOut/ItemN.txt records with ItemN/ItemN.json, or
 * exported to .docx files that are read back with NPOI. Each file dialog and prompt reads the
 * lines queued by h.Answer, so the answer must be queued before the click that opens the dialog.
 * Exports are checked by their paragraph texts, by the paragraph that holds a picture and by the
 * picture's extents.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using NPOI.XWPF.UserModel;
using UnityEngine;
using Xunit;

/// <summary>
/// Save and the Word export: the page record and JSON, export of every recognized page and of the
/// current one, the overwrite prompt and a cancelled dialog, read back from the documents.
/// </summary>
public class ExportTests : IClassFixture<ServerFixture>
{
    /// <summary>
    /// The three lines drawn on the main test page; their order is the paragraph order the exports
    /// are expected to keep.
    /// </summary>
    static readonly string[] Lines = { "Alpha line one", "Beta line two", "Gamma line three" };

    readonly ServerFixture server;

    public ExportTests(ServerFixture server)
    {
        this.server = server;
    }

    /// <summary>
    /// Loads an exported .docx for inspection; the file stream lives only for the constructor call.
    /// </summary>
    static XWPFDocument Open(string path)
    {
        using (FileStream stream = File.OpenRead(path))
        {
            return new XWPFDocument(stream);
        }
    }

    /// <summary>
    /// Gives the non-empty paragraph texts in document order. Empty paragraphs, such as one holding
    /// only a picture, are dropped, so a page of three lines plus a picture gives three entries.
    /// </summary>
    static string[] Texts(XWPFDocument document)
    {
        return document.Paragraphs.Select(p => p.ParagraphText).Where(t => t.Length > 0).ToArray();
    }

    [Fact]
    public void SaveWritesTheSelectedPageFromToolbarMenuAndKeysAndNothingWithoutAPage()
    {
        using (Harness h = new Harness(server.Url))
        {
            // With no recognized page, Save writes nothing, and not even the PutOut folder is
            // created.
            h.Do("click Panel/MainPage/Tools/Save");
            Assert.False(Directory.Exists(h.Data + "/PutOut"));
            h.Recognize(Harness.Page(h.Data, "page.png", Lines, true));
            h.Do("click Panel/MainPage/Tools/Save");
            string record = Encoding.Default.GetString(File.ReadAllBytes(h.Data + "/PutOut/Item1.txt"));
            // The record lists the kinds of the page's parts in order (three Character lines, then
            // one Pictures), then textByte, the page text and the picture's entry, whose first
            // field is its row, here 3.
            Assert.StartsWith("Character,Character,Character,Pictures,textByte" + h.Text + "SubTexture3,", record);
            Assert.True(File.Exists(h.Data + "/Item1/Item1.json"));
            // Deleting the record before each route proves that the toolbar, the file menu and
            // Ctrl+S each write it again on their own.
            File.Delete(h.Data + "/PutOut/Item1.txt");
            h.Do("click Panel/MainPage/Top/fileBtn");
            h.Do("click Panel/MainPage/List/FileList/bg/save");
            Assert.True(File.Exists(h.Data + "/PutOut/Item1.txt"));
            File.Delete(h.Data + "/PutOut/Item1.txt");
            h.Do("key LeftControl S");
            Assert.True(File.Exists(h.Data + "/PutOut/Item1.txt"));
        }
    }

    [Fact]
    public void TheRecordCarriesEachPictureAsRowSizeLengthAndPng()
    {
        using (Harness h = new Harness(server.Url))
        {
            h.Recognize(Harness.Page(h.Data, "page.png", Lines, true));
            h.Do("key LeftControl S");
            string record = Encoding.Default.GetString(File.ReadAllBytes(h.Data + "/PutOut/Item1.txt"));
            // After the SubTexture marker the fields are row, width, height, byte length and the
            // Base64 PNG; Base64 holds no commas, so index 4 is the whole image.
            string[] picture = record.Substring(record.IndexOf("SubTexture") + "SubTexture".Length).Split(',');
            byte[] png = Convert.FromBase64String(picture[4]);
            Assert.Equal(png.Length, int.Parse(picture[3]));
            // The 2 by 2 size is only a starting size; LoadImage resizes the texture to the
            // decoded PNG.
            Texture2D texture = new Texture2D(2, 2);
            Assert.True(texture.LoadImage(png));
            Assert.Equal(int.Parse(picture[1]), texture.width);
            Assert.Equal(int.Parse(picture[2]), texture.height);
            // The drawn picture is a 560 by 410 rectangle, so a crop over 500 by 350 shows it was
            // cut out nearly whole.
            Assert.True(texture.width > 500 && texture.height > 350);
        }
    }

    [Fact]
    public void ExportAllWritesEveryRecognizedPageInOrderWithoutASaveAndOverwritesOnlyAfterOk()
    {
        using (Harness h = new Harness(server.Url))
        {
            // Two pages: the first with three lines and a picture, the second with one line and no
            // picture.
            h.Recognize(Harness.Page(h.Data, "one.png", Lines, true), Harness.Page(h.Data, "two.png", new[] { "Second page only" }, false));
            // Selecting the second page shows that exporting all does not start from the current
            // page.
            h.Do("toggle " + Harness.Content + "/Item_2/Toggle on");
            // A record with no recognized page behind it sits in PutOut during the export; the
            // expected output still holds only the two pages' texts.
            File.WriteAllText(h.Data + "/PutOut/Item3.txt", "Character,textByte");
            string target = Path.Combine(h.Data, "all.docx");
            h.Answer(target);
            h.Do("click Panel/MainPage/Top/fileBtn");
            // Hovering the export entry opens the submenu that holds the all button.
            h.Do("hover Panel/MainPage/List/FileList/bg/PutOut");
            h.Do("click Panel/MainPage/List/FileList/putoutbg/all");
            // The file may appear only after the click returns, so it is polled for up to 10
            // seconds.
            Assert.True(h.Until(() => File.Exists(target), 10));
            XWPFDocument document = Open(target);
            Assert.Equal(Lines.Concat(new[] { "Second page only" }).ToArray(), Texts(document));
            XWPFParagraph picture = document.Paragraphs.Single(p => p.Runs.Any(r => r.GetEmbeddedPictures().Count > 0));
            Assert.Equal(ParagraphAlignment.CENTER, picture.Alignment);
            // Index 3 counts every paragraph: the picture directly follows the first page's three
            // lines, with no empty paragraph between them.
            Assert.Equal(3, document.Paragraphs.IndexOf(picture));
            h.Do("wait 2");

            // Because the target exists again, the next export asks before overwriting; the
            // answers are the path, then the prompt's choice.
            File.WriteAllText(target, "old");
            h.Answer(target, "2");
            h.Do("click Panel/MainPage/Tools/PutOut");
            h.Do("click Panel/MainPage/List/putoutList/all");
            h.Do("wait 0.5");
            // Choice 2 declines the overwrite, so the old content stays.
            Assert.Equal("old", File.ReadAllText(target));
            h.Answer(target, "1");
            h.Do("click Panel/MainPage/Tools/PutOut");
            h.Do("click Panel/MainPage/List/putoutList/all");
            // Choice 1 overwrites, and the file grows past the 3 bytes of "old" once the new
            // document is written.
            Assert.True(h.Until(() => File.ReadAllBytes(target).Length > 3, 10));
            Assert.Equal(4, Texts(Open(target)).Length);
            // An empty answer cancels the dialog, so only all.docx remains among the .docx files
            // in the data folder.
            h.Answer(string.Empty);
            h.Do("click Panel/MainPage/Tools/PutOut");
            h.Do("click Panel/MainPage/List/putoutList/all");
            h.Do("wait 0.5");
            Assert.Single(Directory.GetFiles(h.Data, "*.docx"));
        }
    }

    [Fact]
    public void AWidePictureIsScaledDownToThePageWidth()
    {
        using (Harness h = new Harness(server.Url))
        {
            // No recognition runs here: the export reads a record written by hand into PutOut,
            // with one text line and a 1972 by 400 picture on row 1.
            Texture2D wide = new Texture2D(1972, 400);
            Directory.CreateDirectory(h.Data + "/PutOut");
            byte[] png = wide.EncodeToPNG();
            File.WriteAllBytes(h.Data + "/PutOut/Item1.txt", Encoding.Default.GetBytes("Character,Pictures,textByteTop lineSubTexture1,1972,400," + png.Length + "," + Convert.ToBase64String(png)));
            string target = Path.Combine(h.Data, "wide.docx");
            h.Answer(target);
            h.Do("click Panel/MainPage/Tools/PutOut");
            h.Do("click Panel/MainPage/List/putoutList/all");
            Assert.True(h.Until(() => File.Exists(target), 10));
            XWPFPicture picture = Open(target).Paragraphs.SelectMany(p => p.Runs).SelectMany(r => r.GetEmbeddedPictures()).Single();
            // The extents are in EMUs, the expected size of the wide picture once it is scaled
            // down to the page width.
            Assert.Equal(4930000, picture.GetCTPicture().spPr.xfrm.ext.cx);
            Assert.Equal(500000, picture.GetCTPicture().spPr.xfrm.ext.cy);
        }
    }

    [Fact]
    public void PicturesSortedLeftToRightKeepTheirOwnRowsInTheRecordAndTheSingleExport()
    {
        using (Harness h = new Harness(server.Url))
        {
            h.Recognize(Harness.Page(h.Data, "page.png", Lines, false));
            // The page's toggle component holds the page result; it is replaced below with a
            // crafted one, and OnClickImageDown(true) is then called on it.
            ClickImageDown page = h.Find(Harness.Content + "/Item_1/Toggle").GetComponent<ClickImageDown>();
            // A 40 by 20 picture at the right of row 1, then 30 by 30 and 35 by 25 ones on row 2:
            // sorted by their left edges they run 30, 35, 40.
            page.result = new Result
            {
                text = string.Join("\n", Lines),
                imageDetail = "Character,Pictures,Character,Pictures,Pictures,Character,",
                PicRealIndex = new[] { 1, 2, 2 },
                PicRealPos_X = new[] { 700, 80, 600 },
                textures = new[] { new Texture2D(40, 20), new Texture2D(30, 30), new Texture2D(35, 25) }
            };
            page.OnClickImageDown(true);
            h.Do("key LeftControl S");
            string record = Encoding.Default.GetString(File.ReadAllBytes(h.Data + "/PutOut/Item1.txt"));
            // Splitting on SubTexture and skipping the text part leaves one chunk per picture,
            // each cut to its row, width and height.
            string[] pictures = record.Split(new[] { "SubTexture" }, StringSplitOptions.None).Skip(1).Select(p => string.Join(",", p.Split(',').Take(3))).ToArray();
            // Each picture keeps its own row from PicRealIndex, so the 40 by 20 one on row 1 comes
            // last even though its row is earlier.
            Assert.Equal(new[] { "2,30,30", "2,35,25", "1,40,20" }, pictures);
            string target = Path.Combine(h.Data, "sorted.docx");
            h.Answer(target);
            h.Do("click Panel/MainPage/Tools/PutOut");
            h.Do("click Panel/MainPage/List/putoutList/single");
            // Counts the pictures in each paragraph that has any; three ones mean each picture got
            // a paragraph of its own. The file is opened without polling, so the single export
            // must have written it by the time the click command returns.
            int[] runs = Open(target).Paragraphs.Select(p => p.Runs.Sum(r => r.GetEmbeddedPictures().Count)).Where(n => n > 0).ToArray();
            Assert.Equal(new[] { 1, 1, 1 }, runs);
        }
    }

    [Fact]
    public void ExportSingleWritesTheCurrentPageFromMenuAndToolbar()
    {
        using (Harness h = new Harness(server.Url))
        {
            // After the batch, the first page is the current one.
            h.Recognize(Harness.Page(h.Data, "one.png", Lines, true), Harness.Page(h.Data, "two.png", new[] { "Second page first", "Second page last" }, false));
            string target = Path.Combine(h.Data, "single.docx");
            h.Answer(target);
            h.Do("click Panel/MainPage/Top/fileBtn");
            h.Do("hover Panel/MainPage/List/FileList/bg/PutOut");
            h.Do("click Panel/MainPage/List/FileList/putoutbg/single");
            XWPFDocument document = Open(target);
            Assert.Equal(Lines, Texts(document));
            // Only the first page's picture is exported; the second page has none.
            Assert.Single(document.AllPictures);
            // Switching the current page changes what the single export writes.
            h.Do("toggle " + Harness.Content + "/Item_2/Toggle on");
            string second = Path.Combine(h.Data, "second.docx");
            h.Answer(second);
            h.Do("click Panel/MainPage/Tools/PutOut");
            h.Do("click Panel/MainPage/List/putoutList/single");
            Assert.Equal(new[] { "Second page first", "Second page last" }, Texts(Open(second)));
        }
    }
}
