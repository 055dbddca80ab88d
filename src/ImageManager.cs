using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the selected page: its text field, image and recognized data, the undo and redo stacks,
/// and the flags the other scripts share. Each change of TextField while ReportOperation is set
/// is recorded on RevokeStack; a change made while it is cleared (undo's and redo's own, or a page
/// being shown) only sets it again.
/// </summary>
public class ImageManager : MonoBehaviour
{
    public static ImageManager _instance;

    private Transform UIRoot;

    public GameObject MaskToast;

    public InputField TextField;

    public Image smallImage;

    public RectTransform smallImage_Content;

    public GameObject fileImage;

    /// <summary>
    /// Picture objects shown with the selected page's text, one a sub-picture.
    /// </summary>
    public Queue<GameObject> fileImages = new Queue<GameObject>();

    public Stack<string> RevokeStack = new Stack<string>();

    public Stack<string> ReStoreStack = new Stack<string>();

    public bool ReportOperation = true;

    public bool ListCanHide;

    public bool ToScale;

    public bool StopButOCR;

    public bool ImageToTextFinish;

    /// <summary>
    /// Id of the selected page, -1 while none is selected.
    /// </summary>
    public int SelectPicNum = -1;

    public string selectImageItemIndex = string.Empty;

    public string selectImagePath = string.Empty;

    public string SelectText = string.Empty;

    public int lastPageIndex = -1;

    public int nextPageIndex = -1;

    public bool isPDF;

    /// <summary>
    /// The selected page's layout, "Character" or "Pictures" an entry, in reading order.
    /// </summary>
    public List<string> ImageDetail = new List<string>();

    public List<byte[]> SubPic = new List<byte[]>();

    public Texture2D[] subTexture = new Texture2D[0];

    public int subPicCount;

    public int[] PicRealIndex = new int[0];

    public int[] PicRealPos_X = new int[0];

    /// <summary>
    /// Each page's Result by page id, holding its edited text while another page is shown.
    /// </summary>
    public Dictionary<int, Result> OCRIdentifyEditDic = new Dictionary<int, Result>();

    void Awake()
    {
        _instance = this;
        UIRoot = GameObject.FindGameObjectWithTag("UI").transform;
        MaskToast = UIRoot.Find("Panel/MaskToast").gameObject;
        MaskToast.SetActive(false);
        TextField = UIRoot.Find("Panel/MainPage/Middle/RightPanel/Scroll View/Viewport/Content/InputField").GetComponent<InputField>();
        smallImage_Content = UIRoot.Find("Panel/MainPage/Middle/SmallPanel/Scroll View/Viewport/Content").GetComponent<RectTransform>();
        smallImage = smallImage_Content.Find("pic").GetComponent<Image>();
        fileImage = UIRoot.Find("Panel/MainPage/Middle/SmallPanel/fileImage").gameObject;
        fileImage.GetComponent<Image>();
        TextField.onValueChanged.AddListener(delegate(string text)
        {
            if (!ReportOperation)
            {
                ReportOperation = true;
                return;
            }
            RevokeStack.Push(text);
            ReStoreStack.Clear();
            if (RevokeStack.Count >= 2)
            {
                ButtonManager.Instance().Setinteractable(SecondPageManager._instance.editList_RevokeBtn, true);
                SecondPageManager._instance.RevokeBtn.interactable = true;
            }
        });
    }

    /// <summary>
    /// Shows a page's text without recording it, and starts the undo history from it.
    /// </summary>
    public void ShowText(string text)
    {
        ReportOperation = false;
        TextField.text = text;
        ReportOperation = true;
        RevokeStack.Clear();
        ReStoreStack.Clear();
        RevokeStack.Push(text);
        ButtonManager.Instance().Setinteractable(SecondPageManager._instance.editList_RevokeBtn, false);
        ButtonManager.Instance().Setinteractable(SecondPageManager._instance.editList_RestoreBtn, false);
        SecondPageManager._instance.RevokeBtn.interactable = false;
        SecondPageManager._instance.RestoreBtn.interactable = false;
    }
}
