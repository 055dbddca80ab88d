using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Works the recognition batch in two stages. Loading: each path queued in selectFilePath becomes
/// a page thumbnail "Item_&lt;id&gt;" under SecondPageManager's content and joins ToIdentifyItem.
/// Recognizing: while CanIdentifyNext is set and no page is in flight, the next pending page's
/// ToOCR runs; when it ends the page moves to hasIdentifyItem, and once nothing is queued or
/// pending the progress bar hides and the buttons come back. Also opens files, checks for updates
/// and opens the help and feedback pages.
/// </summary>
public class FirstPageManager : MonoBehaviour
{
    public static FirstPageManager _instance;

    private Transform UIRoot;

    public Queue<string> selectFilePath = new Queue<string>();

    public List<string> ToIdentifyItem = new List<string>();

    public List<string> hasIdentifyItem = new List<string>();

    public int hasIdentifyCount;

    public int toIdentifyCount;

    public int imageItemWidth = 130;

    /// <summary>
    /// Set when a batch starts: the first page loaded is selected.
    /// </summary>
    public bool first;

    /// <summary>
    /// Set when a batch starts: the progress bar is shown on the next frame.
    /// </summary>
    public bool GetFile;

    public bool NotClickToOCR;

    /// <summary>
    /// Cleared while a file is loading.
    /// </summary>
    public bool loadNext = true;

    /// <summary>
    /// Cleared by the pause button: no further page is picked for recognition.
    /// </summary>
    public bool CanIdentifyNext = true;

    public int pdfIndex;

    public float pdfPage;

    public object document;

    public GameObject successToast;

    /// <summary>
    /// The page whose recognition is in flight.
    /// </summary>
    internal ClickImageDown identifying;

    /// <summary>
    /// Page ids, unique for the run.
    /// </summary>
    private int itemId;

    void Awake()
    {
        _instance = this;
        UIRoot = GameObject.FindGameObjectWithTag("UI").transform;
        successToast = UIRoot.Find("Panel/successToast").gameObject;
        successToast.transform.Find("Text").GetComponent<Text>();
        successToast.SetActive(false);
        UIRoot.Find("Panel/MainPage/Middle/LeftPanel/LeftPanel/Scroll View/Viewport/Content").GetComponent<ToggleGroup>();
    }

    void Update()
    {
        SecondPageManager page = SecondPageManager._instance;
        if (GetFile)
        {
            GetFile = false;
            page.slider.SetActive(true);
        }
        if (loadNext && selectFilePath.Count > 0)
        {
            StartCoroutine(LoadFile(selectFilePath.Dequeue()));
        }
        if (CanIdentifyNext && identifying == null && ToIdentifyItem.Count > 0)
        {
            page.content.Find(ToIdentifyItem[0] + "/Toggle").GetComponent<ClickImageDown>().ToOCR();
        }
        if (NotClickToOCR && identifying == null && loadNext && selectFilePath.Count == 0 && ToIdentifyItem.Count == 0)
        {
            page.slider.SetActive(false);
            NotClickToOCR = false;
            ButtonManager.Instance().SetInteractableAfterOCR();
        }
    }

    /// <summary>
    /// Loads one queued file into a new page thumbnail.
    /// </summary>
    private IEnumerator LoadFile(string path)
    {
        loadNext = false;
        WWW www = new WWW(path);
        yield return www;
        if (www.error == null)
        {
            AddItem(path, www.bytes);
        }
        else
        {
            CommonData.WriteIntoTxt("LoadFile " + path + ": " + www.error);
        }
        loadNext = true;
    }

    private void AddItem(string path, byte[] bytes)
    {
        RectTransform content = SecondPageManager._instance.content;
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(bytes);
        itemId++;
        GameObject item = new GameObject("Item_" + itemId);
        item.transform.SetParent(content, false);
        item.AddComponent<BoxCollider>();
        GameObject toggleObject = new GameObject("Toggle");
        toggleObject.transform.SetParent(item.transform, false);
        Toggle toggle = toggleObject.AddComponent<Toggle>();
        toggle.group = content.GetComponent<ToggleGroup>();
        ClickImageDown clickImage = toggleObject.AddComponent<ClickImageDown>();
        clickImage.id = itemId;
        clickImage.path = path;
        clickImage.bytes = bytes;
        clickImage.texture = texture;
        toggleObject.transform.Find("ID").GetComponent<Text>().text = content.childCount.ToString();
        clickImage.ToShow();
        content.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, (content.childCount + 1) * imageItemWidth);
        ToIdentifyItem.Add(item.name);
        toIdentifyCount++;
        ShowProgress();
        if (first)
        {
            first = false;
            toggle.isOn = true;
        }
    }

    private void ShowProgress()
    {
        SecondPageManager._instance.sliderValuePage.text = hasIdentifyCount + "/" + toIdentifyCount;
        SecondPageManager._instance.sliderValue.value = toIdentifyCount == 0 ? 0f : (float)hasIdentifyCount / toIdentifyCount;
    }

    /// <summary>
    /// A page's recognition ended, with a result or with the service's error. A page recognized
    /// again while a paused batch shows leaves the batch counters alone.
    /// </summary>
    internal void OCRFinished(ClickImageDown page)
    {
        if (page == identifying)
        {
            identifying = null;
        }
        if (ImageManager._instance.StopButOCR && identifying == null)
        {
            EndStopButOCR();
            return;
        }
        string name = page.transform.parent.name;
        ToIdentifyItem.Remove(name);
        if (!hasIdentifyItem.Contains(name))
        {
            hasIdentifyItem.Add(name);
        }
        hasIdentifyCount++;
        ShowProgress();
    }

    /// <summary>
    /// The service could not be reached: the batch waits for the network toast's OK.
    /// </summary>
    internal void OCRFailed(ClickImageDown page)
    {
        if (page == identifying)
        {
            identifying = null;
        }
        CanIdentifyNext = false;
        UpdateManager.NotNetWork = true;
        if (ImageManager._instance.StopButOCR && identifying == null)
        {
            EndStopButOCR();
            return;
        }
        ButtonManager.Instance().SetInteractableAfterOCR();
    }

    private void EndStopButOCR()
    {
        ImageManager._instance.StopButOCR = false;
        SecondPageManager._instance.OCRProgressPanel.transform.Find("drawLoad").gameObject.SetActive(false);
        SecondPageManager._instance.OCRProgressPanel.SetActive(false);
        NotClickToOCR = false;
        ButtonManager.Instance().SetInteractableAfterOCR();
    }

    /// <summary>
    /// The open-file dialog (image files, several at once). A cancel does nothing; otherwise the
    /// files start a batch, or join the one that shows.
    /// </summary>
    public void OnClickFileIconButton()
    {
        OpenFileName ofn = default(OpenFileName);
        ofn.structSize = System.Runtime.InteropServices.Marshal.SizeOf(ofn);
        ofn.dlgOwner = DllScript.GetForegroundWindow();
        ofn.filter = "图片文件(*.jpg;*.jpeg;*.png;*.bmp)\0*.jpg;*.jpeg;*.png;*.bmp\0";
        ofn.file = new string(new char[4096]);
        ofn.maxFile = ofn.file.Length;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;
        ofn.initialDir = "C:\\";
        ofn.title = "打开图片文件";
        ofn.flags = 0x00080000 | 0x00000200 | 0x00001000 | 0x00000800 | 0x00000008;
        if (!DllScript.GetOpenFileName(ofn))
        {
            return;
        }
        string[] files = ofn.file.Substring(0, ofn.file.IndexOf("\0\0")).Split('\0');
        SecondPageManager page = SecondPageManager._instance;
        page.stopRecognizeFile = false;
        page.stopOrContinueRecognizeText.text = "暂停";
        NotClickToOCR = true;
        ButtonManager.Instance().SetinteractableInOCRProgress(false);
        if (!page.slider.activeInHierarchy)
        {
            first = true;
            GetFile = true;
            hasIdentifyCount = 0;
            hasIdentifyItem.Clear();
            toIdentifyCount = 0;
            page.sliderValuePage.text = "1/1";
        }
        // Several files come as their folder, then each file's name.
        string folder = files.Length > 1 ? files[0].TrimEnd('\\') + "\\" : string.Empty;
        for (int i = folder.Length > 0 ? 1 : 0; i < files.Length; i++)
        {
            string path = (folder + files[i]).Replace('\\', '/');
            selectFilePath.Enqueue(path);
            CountManager._instance.AddHistoryList(path);
        }
    }

    public IEnumerator ShowCodeToast(GameObject toast)
    {
        toast.SetActive(true);
        yield return new WaitForSeconds(2f);
        toast.SetActive(false);
    }

    /// <summary>
    /// Asks the server for the newest version and downloads it when it is newer than this one.
    /// </summary>
    public void OnUpdateBtnClickDown()
    {
        StartCoroutine(CheckVersion());
    }

    private IEnumerator CheckVersion()
    {
        WWW www = new WWW(CommonData.ServerUrl + "version");
        yield return www;
        if (www.error != null)
        {
            UpdateManager.NotNetWork = true;
            yield break;
        }
        JsonData answer = JsonMapper.ToObject(www.text);
        string version = (string)answer["version"];
        if (new System.Version(version) > new System.Version(CommonData.Version))
        {
            UpdateManager.nowVersion = version;
            StartCoroutine(UpdateManager._instance.UpdateVersion((string)answer["url"]));
        }
        else
        {
            successToast.transform.Find("Text").GetComponent<Text>().text = "当前已是最新版本";
            StartCoroutine(ShowCodeToast(successToast));
        }
    }

    public void HelpBtnDown()
    {
        Application.OpenURL(CommonData.HelpUrl);
    }

    public void FeedbackBtnDown()
    {
        Application.OpenURL(CommonData.FeedbackUrl);
    }
}
