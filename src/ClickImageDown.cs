/*
 * Handles one page of the batch. Awake wires the toggle: switching it on selects the page through
 * OnClickImageDown, and in delete mode it lists the page's item in SecondPageManager.itemToDelete
 * instead. OnClickImageDown saves the edited text of the page being left, updates ImageManager's
 * selection and, when asked, rebuilds the page view from result. ToOCR runs recognition as a
 * coroutine on FirstPageManager; it turns the service's regions into a Result, stores it under id,
 * writes two files and reports OCRFinished or OCRFailed so the batch can move on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One page thumbnail, on the item's "Toggle" child. Its toggle turned on makes it the current
/// page, or in delete mode marks it for deletion. ToOCR sends the page to the OCR service and
/// keeps what comes back: the text, the layout, the line positions for proofreading and the
/// pictures cut from the page.
/// </summary>
public class ClickImageDown : MonoBehaviour
{
    /// <summary>
    /// Set once by FirstPageManager from its run-wide counter; it is the key into
    /// OCRIdentifyEditDic and the number in both file names.
    /// </summary>
    public int id;

    public string path = string.Empty;

    /// <summary>
    /// The "not recognized yet" overlay.
    /// </summary>
    public GameObject mark;

    public Result result;

    /// <summary>
    /// "left,top,right,bottom" of each text line, y from the top.
    /// </summary>
    public List<string> picPosProofreading = new List<string>();

    public ImageRotateEnum imageRotate;

    internal byte[] bytes;

    /// <summary>
    /// The decoded image before any turn; ToShow always turns from it, so turns never pile up on a
    /// sprite that is already turned.
    /// </summary>
    internal Texture2D texture;

    private Toggle toggle;

    private Image image;

    private GameObject delete_select;

    void Awake()
    {
        toggle = GetComponent<Toggle>();
        image = transform.Find("Image").GetComponent<Image>();
        transform.Find("ID").GetComponent<Text>();
        mark = transform.Find("mark").gameObject;
        transform.Find("delete_bg").gameObject.SetActive(false);
        delete_select = transform.Find("delete_select").gameObject;
        delete_select.SetActive(false);
        // In delete mode the item's name, such as Item_3, is removed and then added back only when
        // on, so it is listed at most once. Otherwise only switching on selects, and the off the
        // toggle group sends to the old page is ignored.
        toggle.onValueChanged.AddListener(delegate(bool isOn)
        {
            if (SecondPageManager._instance.ToDelete)
            {
                string item = transform.parent.name;
                SecondPageManager._instance.itemToDelete.Remove(item);
                if (isOn)
                {
                    SecondPageManager._instance.itemToDelete.Add(item);
                }
                delete_select.SetActive(isOn);
            }
            else if (isOn)
            {
                OnClickImageDown(true);
            }
        });
    }

    /// <summary>
    /// Makes this the current page. The page left behind keeps its edited text and becomes the
    /// last page; with ChangeImage its image and recognized data are shown.
    /// </summary>
    public void OnClickImageDown(bool ChangeImage)
    {
        ImageManager manager = ImageManager._instance;
        SecondPageManager page = SecondPageManager._instance;
        // Bookkeeping happens only when moving to another page: with page 2 selected, choosing
        // page 5 saves the field's text into page 2's entry, makes 2 the last page and enables the
        // last-page button.
        if (manager.SelectPicNum != id)
        {
            if (manager.OCRIdentifyEditDic.ContainsKey(manager.SelectPicNum))
            {
                manager.OCRIdentifyEditDic[manager.SelectPicNum].text = manager.TextField.text;
            }
            // -1 means no page was selected yet, so there is no last page to record.
            if (manager.SelectPicNum != -1)
            {
                // The last-page button stays as it is when it brought us here.
                if (id != manager.lastPageIndex && !FirstPageManager._instance.NotClickToOCR)
                {
                    page.lastPage.interactable = true;
                }
                manager.lastPageIndex = manager.SelectPicNum;
            }
        }
        manager.SelectPicNum = id;
        manager.selectImageItemIndex = transform.parent.name;
        manager.selectImagePath = path;
        page.deleteID = id;
        // The page number is the item's 1-based position among its siblings, not id, so after a
        // deletion id 7 can show as page 3.
        page.pageInputField.text = (transform.parent.GetSiblingIndex() + 1).ToString();
        page.selectFileName.text = path + "     一共 " + page.content.childCount + " 页";
        if (!ChangeImage)
        {
            return;
        }
        manager.smallImage.sprite = image.sprite;
        manager.smallImage.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.texture.width, image.sprite.texture.height);
        Result shown = result ?? new Result();
        // The layout list ends with a comma, so empty entries are dropped: Character,Pictures,
        // gives two entries.
        manager.ImageDetail = new List<string>(shown.imageDetail.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        manager.subTexture = shown.textures;
        manager.subPicCount = shown.textures.Length;
        manager.PicRealIndex = shown.PicRealIndex;
        manager.PicRealPos_X = shown.PicRealPos_X;
        manager.SubPic = new List<byte[]>();
        // The previous page's pictures are destroyed before the queue is refilled with the objects
        // made below.
        while (manager.fileImages.Count > 0)
        {
            Destroy(manager.fileImages.Dequeue());
        }
        for (int i = 0; i < shown.textures.Length; i++)
        {
            Texture2D subTexture = shown.textures[i];
            manager.SubPic.Add(subTexture.EncodeToPNG());
            GameObject picture = new GameObject("SubPic" + i);
            picture.transform.SetParent(manager.TextField.transform.parent, false);
            picture.AddComponent<Image>().sprite = Sprite.Create(subTexture, new Rect(0f, 0f, subTexture.width, subTexture.height), new Vector2(0.5f, 1f));
            picture.GetComponent<RectTransform>().sizeDelta = new Vector2(subTexture.width, subTexture.height);
            manager.fileImages.Enqueue(picture);
        }
        manager.ShowText(shown.text);
    }

    /// <summary>
    /// Shows the page image at its rotation in the thumbnail and, for the selected page, in the
    /// page view.
    /// </summary>
    public void ToShow()
    {
        RectTransform rect = image.GetComponent<RectTransform>();
        // Fits the unturned image inside 110 by 150 and keeps its shape: 1100 by 1000 gives
        // min(0.1, 0.15) = 0.1, so 110 by 100. Each turn below then swaps the rect's width and
        // height.
        float scale = Mathf.Min(110f / texture.width, 150f / texture.height);
        rect.sizeDelta = new Vector2(texture.width * scale, texture.height * scale);
        Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        for (int i = 0; i < (int)imageRotate; i++)
        {
            sprite = FileManager.Instance().SpriteRotate(sprite, rect, true);
        }
        image.sprite = sprite;
        if (ImageManager._instance.SelectPicNum == id)
        {
            ImageManager._instance.smallImage.sprite = sprite;
            ImageManager._instance.smallImage.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        }
    }

    /// <summary>
    /// Forgets the last recognition, so that the next one replaces it.
    /// </summary>
    public void DrawData_Reset()
    {
        picPosProofreading.Clear();
        result = null;
        ImageManager._instance.OCRIdentifyEditDic.Remove(id);
    }

    public void ToOCR()
    {
        // The page is marked in flight before its coroutine starts, so FirstPageManager.Update
        // starts no second page in the meantime.
        FirstPageManager._instance.identifying = this;
        FirstPageManager._instance.StartCoroutine(OCR());
    }

    private IEnumerator OCR()
    {
        Texture2D pageTexture = image.sprite.texture;
        WWW www = new WWW(CommonData.ServerUrl + "ocr", imageRotate == ImageRotateEnum.Rotate0 ? bytes : pageTexture.EncodeToPNG());
        yield return www;
        // Only an error with no body counts as a network failure, which pauses the batch; an error
        // that comes with a body falls through to the wrong-answer check below.
        if (www.error != null && string.IsNullOrEmpty(www.text))
        {
            CommonData.WriteIntoTxt("OCR: " + www.error);
            FirstPageManager._instance.OCRFailed(this);
            yield break;
        }
        JsonData answer = null;
        try
        {
            answer = JsonMapper.ToObject(www.text);
        }
        catch (Exception ex)
        {
            CommonData.WriteIntoTxt("OCR answer: " + ex.Message);
        }
        // An error, an answer that is not an object or one without regions shows the wrong-answer
        // panel. The page keeps its previous result but still counts as finished, so the batch
        // moves on.
        if (www.error != null || answer == null || !answer.IsObject || !answer.ContainsKey("regions"))
        {
            SecondPageManager._instance.OCRWrongPanel.SetActive(true);
            FirstPageManager._instance.OCRFinished(this);
            yield break;
        }
        List<string> lines = new List<string>();
        List<int> picRealIndex = new List<int>();
        List<int> picRealPosX = new List<int>();
        List<Texture2D> textures = new List<Texture2D>();
        string imageDetail = string.Empty;
        picPosProofreading.Clear();
        JsonData regions = answer["regions"];
        for (int i = 0; i < regions.Count; i++)
        {
            JsonData region = regions[i];
            int left = (int)region["left"];
            int top = (int)region["top"];
            int right = (int)region["right"];
            int bottom = (int)region["bottom"];
            if ((string)region["type"] == "Pictures")
            {
                imageDetail += "Pictures,";
                // Clamped so the cut stays inside the page and is at least one pixel each way: a
                // right edge at or left of left becomes left + 1.
                left = Mathf.Clamp(left, 0, pageTexture.width - 1);
                top = Mathf.Clamp(top, 0, pageTexture.height - 1);
                right = Mathf.Clamp(right, left + 1, pageTexture.width);
                bottom = Mathf.Clamp(bottom, top + 1, pageTexture.height);
                Texture2D subTexture = new Texture2D(right - left, bottom - top);
                // The service counts y from the top and texture rows count from the bottom, so the
                // cut starts at height - bottom: on an 800-high page, top 100 and bottom 300 read
                // rows 500 to 699.
                subTexture.SetPixels(pageTexture.GetPixels(left, pageTexture.height - bottom, right - left, bottom - top));
                subTexture.Apply();
                textures.Add(subTexture);
                // The number of text lines before the picture marks where it sits in the text; its
                // left edge is kept alongside.
                picRealIndex.Add(lines.Count);
                picRealPosX.Add(left);
            }
            else
            {
                imageDetail += "Character,";
                lines.Add((string)region["text"]);
                picPosProofreading.Add(left + "," + top + "," + right + "," + bottom);
            }
        }
        result = new Result();
        result.text = string.Join("\n", lines.ToArray());
        result.imageDetail = imageDetail;
        result.PicRealIndex = picRealIndex.ToArray();
        result.PicRealPos_X = picRealPosX.ToArray();
        result.textures = textures.ToArray();
        ImageManager._instance.OCRIdentifyEditDic[id] = result;
        FileManager.Instance().WriteOCRDataToFile(id, result);
        FileManager.Instance().WriteOCRDataToFile(id, Record(result));
        mark.SetActive(false);
        if (ImageManager._instance.SelectPicNum == id)
        {
            OnClickImageDown(true);
        }
        ImageManager._instance.ImageToTextFinish = true;
        // Reported last, once the result is stored and written, so the next page starts only after
        // this one's data is complete.
        FirstPageManager._instance.OCRFinished(this);
    }

    /// <summary>
    /// The export record in the form SaveFile writes: the layout list, "textByte", the text, then
    /// for each picture "SubTexture" and its row index, width, height, byte length and Base64 PNG.
    /// </summary>
    private static byte[] Record(Result result)
    {
        // The layout list, textByte and the text run together with no separator. A 120 by 80
        // picture at row 1 then adds SubTexture1,120,80, followed by its byte count and its Base64
        // PNG.
        StringBuilder record = new StringBuilder(result.imageDetail + "textByte" + result.text);
        for (int i = 0; i < result.textures.Length; i++)
        {
            byte[] png = result.textures[i].EncodeToPNG();
            record.Append("SubTexture" + result.PicRealIndex[i] + "," + result.textures[i].width + "," + result.textures[i].height + "," + png.Length + "," + Convert.ToBase64String(png));
        }
        return Encoding.Default.GetBytes(record.ToString());
    }
}
