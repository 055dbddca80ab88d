/*
 * Drives the main editing page. In Awake it finds every control by hierarchy path under the object
 * tagged "UI", hides the panels and wires each button to a handler, and Update then polls mouse,
 * keyboard and layout state every frame. The recognized text lives in ImageManager's TextField,
 * and proofreading, find-and-replace and undo/redo all edit that one string; red color tags serve
 * as a temporary highlight that each handler strips before it works. Pages are child items of the
 * thumbnail list named "Item_<id>", and deleting or re-recognizing one also removes its cached
 * folder and export text under the persistent data path. SaveFile writes the current page as a
 * record of text plus pictures, and the export routines rebuild Word documents with NPOI from that
 * same record layout, either for every saved page or for the selected one.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using TexDrawLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SecondPageManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake before Init runs, so the listeners wired there and other components can reach
	/// this page through it.
	/// </summary>
	public static SecondPageManager _instance;

	/// <summary>
	/// Save-dialog descriptor that InitSaveFileName builds once in Start and both export routines
	/// reuse; the dialog writes the chosen path into its file buffer.
	/// </summary>
	private OpenFileName Saveofn;

	private GameObject UIRoot;

	private GameObject secondPage;

	public GameObject slider;

	public GameObject drawToast;

	public Slider sliderValue;

	public Text sliderValuePage;

	private Button stopRecognizeBtn;

	public Text stopOrContinueRecognizeText;

	/// <summary>
	/// True while batch recognition is paused. The stop button's listener flips it, and the draw
	/// and re-recognize handlers check it together with the visible progress slider to tell that a
	/// paused batch is waiting.
	/// </summary>
	public bool stopRecognizeFile;

	/// <summary>
	/// Gates the up and down arrow keys that step through pages in Update; this class never sets
	/// it.
	/// </summary>
	public bool UpAndDownArrow;

	public Text selectFileName;

	public GameObject RightMouseButtonList;

	public GameObject OCRWrongPanel;

	/// <summary>
	/// Path picked in the last save dialog, already normalized to forward slashes; AfterPutOut
	/// reads it to open the containing folder.
	/// </summary>
	private string SavePath = string.Empty;

	[HideInInspector]
	public Transform Top;

	[HideInInspector]
	public Transform Tools;

	[HideInInspector]
	public Transform Tools_left;

	[HideInInspector]
	public Transform SmallPanel_Top;

	[HideInInspector]
	public Transform RightPanel_Top;

	[HideInInspector]
	public GameObject OCRPanel;

	/// <summary>
	/// The one dropdown currently shown. Every menu button hides the previous list before it swaps
	/// in its own, and a left click in Update hides it again, so at most one list stays open.
	/// </summary>
	public GameObject lastList;

	private Button fileBtn;

	private Button editBtn;

	private Button toolBtn;

	private Button helpBtn;

	private GameObject List;

	private GameObject fileList;

	private Button fileList_OpenBtn;

	private GameObject historys;

	[HideInInspector]
	public Button fileList_SaveBtn;

	[HideInInspector]
	public Button fileList_PutOutBtn;

	private GameObject putOutList;

	private Button list_putAll;

	private Button list_putSingle;

	private Button list_Close;

	private GameObject editList;

	[HideInInspector]
	public Button editList_leftRotateBtn;

	[HideInInspector]
	public Button editList_rightRotateBtn;

	[HideInInspector]
	public Button editList_RevokeBtn;

	[HideInInspector]
	public Button editList_RestoreBtn;

	private Button editList_cutBtn;

	private Button editList_copyBtn;

	private Button editList_pasteBtn;

	private GameObject toolList;

	[HideInInspector]
	public Button toolList_ReRecognizeBtn;

	private Button toolList_FormulaRecognizeBtn;

	private GameObject tool_formulaList;

	/// <summary>
	/// Countdown that works with Keybool to throttle Ctrl+Z in Update; the trace there shows how
	/// long it lasts.
	/// </summary>
	private float KeyTime = 0.01f;

	/// <summary>
	/// Cleared when Ctrl+Z fires; Update sets it back to true once KeyTime reaches zero, and until
	/// then Ctrl+Z is ignored.
	/// </summary>
	private bool Keybool = true;

	[HideInInspector]
	public Button list_InnerBtn;

	private Button list_DesktopBtn;

	private Button toolList_ScreenshotRecognizeBtn;

	[HideInInspector]
	public Button toolList_drawBtn;

	[HideInInspector]
	public Button toolList_findAndReplaceBtn;

	[HideInInspector]
	public Button toolList_proofreadingBtn;

	private GameObject helpList;

	private Button helpList_UpdateBtn;

	private Button helpList_HelpBtn;

	private Button helpList_AboutBtn;

	private Button helpList_SendFeedbackBtn;

	private GameObject aboutPanel;

	private Button aboutPanel_CloseBtn;

	private Text aboutPanel_version;

	[HideInInspector]
	public Button addBtn;

	public Button MiddleAdd;

	private Button S_putOutBtn;

	private GameObject outPutList;

	private Button allPutOut;

	private Button singlePutOut;

	[HideInInspector]
	public Button minimizeBtn;

	private CutImage CutMgr;

	[HideInInspector]
	public Button CaptureBtn;

	[HideInInspector]
	public GameObject CapturePanel;

	/// <summary>
	/// Set when a formula capture starts inside the window, together with the in-window capture
	/// panel being shown.
	/// </summary>
	public bool ToFormulaRecognizeInside = false;

	/// <summary>
	/// Set when a formula capture starts on the desktop with the taskbar hidden.
	/// </summary>
	public bool ToFormulaRecognizeOutside = false;

	public GameObject OCRProgressPanel;

	private int toTutorial;

	private GameObject TutorialPanel;

	private Image TutorialPanel_Image;

	public Sprite[] TutorialPanel_Images;

	private Button TutorialPanelCloseBtn;

	private GameObject formulaList;

	/// <summary>
	/// Cleared by the capture button before it hides the formula dropdown.
	/// </summary>
	public bool formulaListActive = false;

	private Button screenOCRBtn;

	[HideInInspector]
	public Button innerOCRBtn;

	[HideInInspector]
	public Button ExcelBtn;

	public bool ExcelToFormulaRecognizeInside = false;

	public Button loadImageFromWXBtn;

	public GameObject wxPanel;

	private Button wx_sureBtn;

	private GameObject wxQRCodePanel;

	private Button QR_closeBtn;

	private Button QR_sureBtn;

	[HideInInspector]
	public Button drawBtn;

	public bool toDraw;

	private GameObject drawPanel;

	private GameObject drawTutorialPanel;

	public Sprite[] DrawTutorialPanel_Images;

	private Image DrawTutorialImage;

	private Button draw_SureBtn;

	private Button draw_CancelBtn;

	private Button reDrawBtn;

	private Button closeDrawBtn;

	private GameObject wrongPanel;

	private Button wrongPanel_sureBtn;

	[HideInInspector]
	public GameObject drawLoadImage;

	/// <summary>
	/// Zoom level mapped onto 0..1. ToSmall and ToLarge set it to (scale - 1) / 2, so a scale of
	/// 2.0 gives 0.5, and the two end stops pin it to exactly 0 or 1.
	/// </summary>
	[HideInInspector]
	public float scaleValue;

	[HideInInspector]
	public Button smaller;

	[HideInInspector]
	public Button larger;

	private Button pack;

	private RectTransform rightPanel;

	private Button retractBtn;

	private Button PreviewBtn;

	private GameObject PreviewPanel;

	private Image PreviewLeft_Image;

	/// <summary>
	/// Picture objects the preview adds over its text. The close button dequeues and destroys every
	/// one, so the next preview starts empty.
	/// </summary>
	private Queue<GameObject> PreviewRight_Images = new Queue<GameObject>();

	private ITEXDraw PreviewRight_Text;

	private RectTransform PreviewRight_TextRect;

	private Button PreviewPanel_CloseBtn;

	private Button saveBtn;

	private Button InsertFormulaBtn;

	private Button RecognizeBtn;

	private Button proofreadingBtn;

	private GameObject proofreadingPanel;

	private Button proofreadingCloseBtn;

	private Image proofreadingImage;

	private InputField proofreadingInputField;

	private Button proofreadingReplaceBtn;

	private Button proofreadingLastBtn;

	private Button proofreadingNextBtn;

	/// <summary>
	/// Zero-based index of the proofreading chunk on screen. The last and next buttons move it, and
	/// OnProofreading highlights the chunk at this index.
	/// </summary>
	private int proofreadingIndex;

	/// <summary>
	/// Lines per proofreading chunk. The line input listener keeps it between 1 and 3, and closing
	/// the panel stores it in PlayerPrefs.
	/// </summary>
	private int line = 1;

	private InputField lineInput;

	private Button FindAndReplaceBtn;

	private GameObject FindAndReplacePanel;

	private Button FindAndReplacePanel_Close;

	private Button FindAndReplacePanel_FindAll;

	private Button FindAndReplacePanel_FindNext;

	private Button FindAndReplacePanel_Replace;

	private InputField InputFind;

	private InputField InputReplace;

	private GameObject FindFinishToast;

	private Text FindFinishToastText;

	private Button FindFinishOK;

	/// <summary>
	/// True after Find All and false after Find Next. Replace uses it to choose between replacing
	/// every match and only the highlighted one.
	/// </summary>
	private bool findAll;

	/// <summary>
	/// Which occurrence Find Next highlights next, counted from zero. It wraps to 0 after the last
	/// match and drops by one when a replace removes the current match.
	/// </summary>
	private int findNextIndex;

	/// <summary>
	/// Character offset of the match Find Next last highlighted, measured in the tag-free text.
	/// Replace removes the tagged span that starts at this offset.
	/// </summary>
	private int Nextindex;

	[HideInInspector]
	public Button RevokeBtn;

	[HideInInspector]
	public Button RestoreBtn;

	/// <summary>
	/// Text that undo last applied. ReRecognize, ToDraw and deleting the last page reset it to
	/// empty, together with both stacks.
	/// </summary>
	[HideInInspector]
	public string lastStr = string.Empty;

	[HideInInspector]
	public Button lastPage;

	[HideInInspector]
	public Button nextPage;

	public RectTransform content;

	public Scrollbar ImageItemBar;

	public Button deleteCloseBtn;

	private Button deleteBtn;

	/// <summary>
	/// Number in the item name that the single-delete button removes while the thumbnail strip is
	/// shown; assigned from outside this class.
	/// </summary>
	public int deleteID = 0;

	/// <summary>
	/// Item names of the form "Item_&lt;id&gt;" waiting to be deleted. SureToDelete consumes the
	/// list and clears it.
	/// </summary>
	public List<string> itemToDelete = new List<string>();

	private GameObject PagePanel;

	private GameObject DeletePanel;

	public Button delete_SureBtn;

	private Button delete_CancelBtn;

	private GameObject deleteToast;

	public Button delect_allSelect;

	public Button Deselect;

	private Text delete_Text;

	private Button delete_Sure;

	private Button delete_cancel;

	/// <summary>
	/// True while multi-select delete mode is on; Delete sets it and SureToDelete and the delete
	/// close button clear it.
	/// </summary>
	public bool ToDelete;

	/// <summary>
	/// Name of the thumbnail the last right click hit, stored for the context menu.
	/// </summary>
	public string rightMouseBtnToDelete = string.Empty;

	private Button leftArrow;

	private int ArrowValue;

	public InputField pageInputField;

	private Button rightArrow;

	/// <summary>
	/// When another component sets this, Update starts RefreshIDCount once and clears the flag,
	/// which renumbers the page labels.
	/// </summary>
	public bool deleteIDCtrl;

	private Button RotateBtn_Left;

	private Button RotateBtn_Right;

	public Button OpenBtn;

	public Image OpenBack;

	public Image LeftPanel;

	public Image OpenTools;

	/// <summary>
	/// True while the thumbnails show as a single horizontal strip. The Open button sets it false
	/// for the expanded grid, and OpenEnter, OpenClose and OpenCloseE set it back.
	/// </summary>
	public bool IsOpen = true;

	/// <summary>
	/// While true, Update hides the left panel. It is set when an in-window formula capture starts
	/// and cleared by the draw panel's close button.
	/// </summary>
	public bool CaptureTure = false;

	/// <summary>
	/// Copies of IsOpen and CaptureTure that Update refreshes every frame.
	/// </summary>
	public bool IsOpenBuffer = false;

	public bool CaptureTureBuffer = true;

	public GameObject OpenPanel;

	public bool toReRecognize;

	public GameObject RightMouseButtonlist;

	/// <summary>
	/// Rebuilt by SaveFile from the current text and picture data before it is handed to
	/// FileManager.
	/// </summary>
	public Result result;

	/// <summary>
	/// Copies of the current page's sub-picture textures that SortPic reorders, together with the
	/// row and horizontal arrays below, so that pictures sharing a row run left to right.
	/// </summary>
	public Texture2D[] picTexture;

	/// <summary>
	/// Row index of each picture in picTexture, kept in the same order by SortPic.
	/// </summary>
	[HideInInspector]
	public int[] picRealIndex_Y;

	[HideInInspector]
	public int[] PicRealPos_X;

	/// <summary>
	/// Encoded sub-picture bytes keyed by position. SortPic reorders them together with picTexture,
	/// and SaveFile and SinglePutOut read them after sorting.
	/// </summary>
	private Dictionary<int, byte[]> SubPicToSort = new Dictionary<int, byte[]>();

	/// <summary>
	/// Lets other components turn off the right-click context menu.
	/// </summary>
	public bool RightDownCanInstantiate = true;

	private static UnityAction ft;

	private static UnityAction fu;

	/// <summary>
	/// Finds every control by a fixed path under the "UI" root and MainPage, so renaming a node in
	/// the scene breaks the lookup at start. Lambdas can use fields assigned further down because
	/// they only run on click. The method-group listeners bound to FirstPageManager._instance,
	/// however, need that instance to exist already when Awake runs.
	/// </summary>
	private void Init()
	{
		UIRoot = GameObject.FindGameObjectWithTag("UI");
		secondPage = UIRoot.transform.Find("Panel/MainPage").gameObject;
		secondPage.SetActive(true);
		slider = UIRoot.transform.Find("Panel/MainPage/BottomPanel/Slider").gameObject;
		slider.SetActive(false);
		drawToast = UIRoot.transform.Find("Panel/MainPage/drawToast").gameObject;
		drawToast.SetActive(false);
		sliderValue = slider.transform.Find("Slider").GetComponent<Slider>();
		sliderValuePage = slider.transform.Find("Text").GetComponent<Text>();
		sliderValuePage.text = string.Empty;
		stopRecognizeBtn = slider.transform.Find("stop").GetComponent<Button>();
		stopOrContinueRecognizeText = stopRecognizeBtn.transform.Find("Text").GetComponent<Text>();
		// The pause branch clears FirstPageManager's file queue and PDF counters and calls
		// StopAllCoroutines, which ends every coroutine on this component, including a running
		// export, a tutorial animation or a download. The continue branch only restores the flags
		// that let FirstPageManager pick the next item; nothing is restarted here.
		stopRecognizeBtn.onClick.AddListener(delegate
		{
			LoadManager._instance.AddBuryingPoint("StopRecognize");
			if (!stopRecognizeFile)
			{
				UnityEngine.Debug.Log("暂停");
				stopOrContinueRecognizeText.text = "继续";
				stopRecognizeFile = true;
				FirstPageManager._instance.selectFilePath.Clear();
				FirstPageManager._instance.CanIdentifyNext = false;
				FirstPageManager._instance.NotClickToOCR = false;
				ButtonManager.Instance().SetInteractableAfterOCR();
				FirstPageManager._instance.pdfIndex = 0;
				FirstPageManager._instance.pdfPage = 0f;
				FirstPageManager._instance.document = null;
				StopAllCoroutines();
				FirstPageManager._instance.loadNext = true;
			}
			else
			{
				UnityEngine.Debug.Log("继续");
				stopOrContinueRecognizeText.text = "暂停";
				stopRecognizeFile = false;
				FirstPageManager._instance.NotClickToOCR = true;
				FirstPageManager._instance.CanIdentifyNext = true;
				ButtonManager.Instance().SetinteractableInOCRProgress(false);
			}
		});
		selectFileName = secondPage.transform.Find("Middle/LeftPanel/LeftPanel/PagePanel/pagePanel/fileName").GetComponent<Text>();
		OCRWrongPanel = UIRoot.transform.Find("Panel/MainPage/BottomPanel/OCRWrong").gameObject;
		OCRWrongPanel.SetActive(false);
		Top = secondPage.transform.Find("Top");
		Tools = secondPage.transform.Find("Tools");
		Tools_left = secondPage.transform.Find("Middle/Tools_left");
		SmallPanel_Top = secondPage.transform.Find("Middle/SmallPanel/top");
		RightPanel_Top = secondPage.transform.Find("Middle/RightPanel_NotChange/top");
		OCRPanel = secondPage.transform.Find("OCRPanel").gameObject;
		OCRPanel.SetActive(false);
		fileBtn = secondPage.transform.Find("Top/fileBtn").GetComponent<Button>();
		editBtn = secondPage.transform.Find("Top/editBtn").GetComponent<Button>();
		toolBtn = secondPage.transform.Find("Top/toolBtn").GetComponent<Button>();
		helpBtn = secondPage.transform.Find("Top/helpBtn").GetComponent<Button>();
		// The four menu buttons share one pattern: hide whatever list is open, record the new one
		// in lastList and show it, then set ListCanHide so the next left click in Update can close
		// it. The file menu also collapses its history sub-list.
		fileBtn.onClick.AddListener(delegate
		{
			if (lastList != null)
			{
				lastList.SetActive(false);
			}
			lastList = fileList;
			lastList.SetActive(true);
			historys.SetActive(false);
			ImageManager._instance.ListCanHide = true;
		});
		editBtn.onClick.AddListener(delegate
		{
			if (lastList != null)
			{
				lastList.SetActive(false);
			}
			lastList = editList;
			lastList.SetActive(true);
			ImageManager._instance.ListCanHide = true;
		});
		toolBtn.onClick.AddListener(delegate
		{
			if (lastList != null)
			{
				lastList.SetActive(false);
			}
			lastList = toolList;
			lastList.SetActive(true);
			ImageManager._instance.ListCanHide = true;
		});
		helpBtn.onClick.AddListener(delegate
		{
			if (lastList != null)
			{
				lastList.SetActive(false);
			}
			lastList = helpList;
			lastList.SetActive(true);
			ImageManager._instance.ListCanHide = true;
		});
		List = secondPage.transform.Find("List").gameObject;
		List.SetActive(true);
		fileList = secondPage.transform.Find("List/FileList").gameObject;
		fileList.SetActive(false);
		fileList_OpenBtn = fileList.transform.Find("bg/Open").GetComponent<Button>();
		// Each menu entry runs its action and then hides lastList, which at this point is the list
		// the entry belongs to.
		fileList_OpenBtn.onClick.AddListener(delegate
		{
			FirstPageManager._instance.OnClickFileIconButton();
			lastList.SetActive(false);
		});
		historys = fileList.transform.Find("histories_bg").gameObject;
		historys.SetActive(false);
		fileList_SaveBtn = fileList.transform.Find("bg/save").GetComponent<Button>();
		fileList_SaveBtn.onClick.AddListener(delegate
		{
			SaveFile();
			lastList.SetActive(false);
		});
		fileList_PutOutBtn = fileList.transform.Find("bg/PutOut").GetComponent<Button>();
		putOutList = fileList.transform.Find("putoutbg").gameObject;
		putOutList.SetActive(false);
		list_putAll = putOutList.transform.Find("all").GetComponent<Button>();
		// SaveFile runs first so the selected page's latest edits are on disk before AllPutOut
		// reads every saved record back. The export runs as a coroutine because it yields once per
		// file.
		list_putAll.onClick.AddListener(delegate
		{
			SaveFile();
			putOutList.SetActive(false);
			StartCoroutine(AllPutOut());
			lastList.SetActive(false);
		});
		list_putSingle = putOutList.transform.Find("single").GetComponent<Button>();
		// Also saves first, because SinglePutOut reads ImageManager.SelectText, which SaveFile
		// refreshes from the text field.
		list_putSingle.onClick.AddListener(delegate
		{
			SaveFile();
			putOutList.SetActive(false);
			SinglePutOut();
			lastList.SetActive(false);
		});
		list_Close = fileList.transform.Find("bg/Close").GetComponent<Button>();
		list_Close.onClick.AddListener(delegate
		{
			UnityEngine.Debug.Log("111111111111111111111111");
			LayoutManager._instance.Close();
			lastList.SetActive(false);
		});
		editList = secondPage.transform.Find("List/EditList").gameObject;
		editList.SetActive(false);
		editList_leftRotateBtn = editList.transform.Find("leftRotate").GetComponent<Button>();
		// Menu versions of the rotate buttons. They rotate the selected page without the tracking
		// call the toolbar buttons make.
		editList_leftRotateBtn.onClick.AddListener(delegate
		{
			ImageRotate(ToRight: false);
			lastList.SetActive(false);
		});
		editList_rightRotateBtn = editList.transform.Find("rightRotate").GetComponent<Button>();
		editList_rightRotateBtn.onClick.AddListener(delegate
		{
			ImageRotate(ToRight: true);
			lastList.SetActive(false);
		});
		// Both undo menu entries start disabled. RevokeBtnDown and ReStoreDown enable and disable
		// them, together with the toolbar buttons, as the stacks change.
		editList_RevokeBtn = editList.transform.Find("Revoke").GetComponent<Button>();
		ButtonManager.Instance().Setinteractable(editList_RevokeBtn, interactable: false);
		editList_RevokeBtn.onClick.AddListener(delegate
		{
			RevokeBtnDown();
			lastList.SetActive(false);
		});
		editList_RestoreBtn = editList.transform.Find("Restore").GetComponent<Button>();
		ButtonManager.Instance().Setinteractable(editList_RestoreBtn, interactable: false);
		editList_RestoreBtn.onClick.AddListener(delegate
		{
			ReStoreDown();
			lastList.SetActive(false);
		});
		editList_cutBtn = editList.transform.Find("cut").GetComponent<Button>();
		editList_cutBtn.onClick.AddListener(delegate
		{
			string text = ImageManager._instance.TextField.text.Substring(ImageManager._instance.TextField.selectionAnchorPosition, ImageManager._instance.TextField.caretPosition - ImageManager._instance.TextField.selectionAnchorPosition);
			UnityEngine.Debug.Log(ImageManager._instance.TextField.selectionAnchorPosition);
			GUIUtility.systemCopyBuffer = text;
			ImageManager._instance.TextField.text = ImageManager._instance.TextField.text.Remove(ImageManager._instance.TextField.selectionAnchorPosition, text.Length);
			lastList.SetActive(false);
		});
		editList_copyBtn = editList.transform.Find("copy").GetComponent<Button>();
		editList_copyBtn.onClick.AddListener(delegate
		{
			GUIUtility.systemCopyBuffer = ImageManager._instance.TextField.text.Substring(ImageManager._instance.TextField.selectionAnchorPosition, ImageManager._instance.TextField.caretPosition - ImageManager._instance.TextField.selectionAnchorPosition);
			lastList.SetActive(false);
		});
		editList_pasteBtn = editList.transform.Find("paste").GetComponent<Button>();
		editList_pasteBtn.onClick.AddListener(delegate
		{
			ImageManager._instance.TextField.text = ImageManager._instance.TextField.text.Insert(ImageManager._instance.TextField.caretPosition, GUIUtility.systemCopyBuffer);
			lastList.SetActive(false);
		});
		toolList = secondPage.transform.Find("List/ToolList").gameObject;
		toolList.SetActive(false);
		toolList_ReRecognizeBtn = toolList.transform.Find("ReRecognize").GetComponent<Button>();
		toolList_ReRecognizeBtn.onClick.AddListener(delegate
		{
			ReRecognize();
			lastList.SetActive(false);
		});
		tool_formulaList = toolList.transform.Find("formulabg").gameObject;
		tool_formulaList.SetActive(false);
		toolList_FormulaRecognizeBtn = toolList.transform.Find("Formula recognition").GetComponent<Button>();
		list_InnerBtn = tool_formulaList.transform.Find("InnerBtn").GetComponent<Button>();
		// Both formula entries hide the sub-list and then start a capture, one inside the window
		// and one on the desktop.
		list_InnerBtn.onClick.AddListener(delegate
		{
			tool_formulaList.SetActive(false);
			OnFormulaRecognizeInside();
			lastList.SetActive(false);
		});
		list_DesktopBtn = tool_formulaList.transform.Find("desktopBtn").GetComponent<Button>();
		list_DesktopBtn.onClick.AddListener(delegate
		{
			tool_formulaList.SetActive(false);
			OnFormulaRecognizeOutside();
			lastList.SetActive(false);
		});
		toolList_ScreenshotRecognizeBtn = toolList.transform.Find("Screenshot recognition").GetComponent<Button>();
		// InterceptKeys.GetQuickKeyDown acts as a guard: a capture starts only while it is false,
		// and setting it true blocks another capture until something clears it.
		toolList_ScreenshotRecognizeBtn.onClick.AddListener(delegate
		{
			if (!InterceptKeys.GetQuickKeyDown)
			{
				InterceptKeys.GetQuickKeyDown = true;
				LayoutManager._instance.HideTaskBar();
				lastList.SetActive(false);
			}
		});
		toolList_drawBtn = toolList.transform.Find("draw").GetComponent<Button>();
		toolList_drawBtn.onClick.AddListener(delegate
		{
			DrawFieldBtnDown();
			lastList.SetActive(false);
		});
		toolList_findAndReplaceBtn = toolList.transform.Find("find replace").GetComponent<Button>();
		toolList_findAndReplaceBtn.onClick.AddListener(delegate
		{
			lastList.SetActive(false);
			SearchAndReplace();
		});
		toolList_proofreadingBtn = toolList.transform.Find("proofreading").GetComponent<Button>();
		toolList_proofreadingBtn.onClick.AddListener(delegate
		{
			OnClickProofreadingBtnDown();
			lastList.SetActive(false);
		});
		helpList = secondPage.transform.Find("List/HelpList").gameObject;
		helpList.SetActive(false);
		helpList_UpdateBtn = helpList.transform.Find("Update").GetComponent<Button>();
		helpList_UpdateBtn.onClick.AddListener(delegate
		{
			FirstPageManager._instance.OnUpdateBtnClickDown();
			lastList.SetActive(false);
		});
		helpList_HelpBtn = helpList.transform.Find("Help").GetComponent<Button>();
		helpList_HelpBtn.onClick.AddListener(delegate
		{
			lastList.SetActive(false);
			FirstPageManager._instance.HelpBtnDown();
		});
		helpList_AboutBtn = helpList.transform.Find("About").GetComponent<Button>();
		helpList_AboutBtn.onClick.AddListener(delegate
		{
			lastList.SetActive(false);
			aboutPanel.SetActive(true);
			// The version text comes from the PlayerPrefs key "oldVersion", falling back to
			// CommonData.Version, and is refreshed each time the panel opens.
			aboutPanel_version.text = "主程序版本：V" + PlayerPrefs.GetString("oldVersion", CommonData.Version);
		});
		aboutPanel = UIRoot.transform.Find("Panel/aboutPanel").gameObject;
		aboutPanel.SetActive(false);
		aboutPanel_CloseBtn = aboutPanel.transform.Find("about/close").GetComponent<Button>();
		aboutPanel_CloseBtn.onClick.AddListener(delegate
		{
			aboutPanel.SetActive(false);
		});
		aboutPanel_version = aboutPanel.transform.Find("about/version").GetComponent<Text>();
		aboutPanel_version.text = "主程序版本：V" + PlayerPrefs.GetString("oldVersion", CommonData.Version);
		helpList_SendFeedbackBtn = helpList.transform.Find("FeedBack").GetComponent<Button>();
		helpList_SendFeedbackBtn.onClick.AddListener(delegate
		{
			lastList.SetActive(false);
			FirstPageManager._instance.FeedbackBtnDown();
		});
		leftArrow = secondPage.transform.Find("Middle/LeftPanel/LeftPanel/PagePanel/pagePanel/LeftBtn").GetComponent<Button>();
		leftArrow.onClick.AddListener(delegate
		{
			// Steps back one page, clamped to 1..page count. Assigning the text fires the input
			// field's listener, which selects that thumbnail. The scrollbar value is (page - 1) /
			// count in the first half and (page + 1) / count in the second half: with 10 pages,
			// page 3 gives 0.2 and page 8 gives 0.9.
			pageInputField.text = Mathf.Clamp(int.Parse(pageInputField.text) - 1, 1, content.childCount).ToString();
			float pageCount = _instance.content.childCount;
			_instance.ImageItemBar.value = (int.Parse(pageInputField.text) < pageCount / 2f) ? ((int.Parse(pageInputField.text) - 1) / pageCount) : ((int.Parse(pageInputField.text) + 1) / pageCount);
		});
		pageInputField = UIRoot.transform.Find("Panel/MainPage/Middle/LeftPanel/LeftPanel/PagePanel/pagePanel/InputField").GetComponent<InputField>();
		// Set before the listener is attached, so this initial value selects nothing.
		pageInputField.text = 0.ToString();
		pageInputField.onValueChanged.AddListener(delegate
		{
			// Empty text is skipped, so clearing the field selects nothing. Clamping rewrites the
			// text, which fires this listener once more with the clamped value; the second pass
			// produces the same string and stops. Example: typing 15 with 10 pages sets "10" and
			// selects the tenth thumbnail.
			if (pageInputField.text != string.Empty)
			{
				UnityEngine.Debug.Log("ValueChanged");
				pageInputField.text = Mathf.Clamp(int.Parse(pageInputField.text), 1, content.childCount).ToString();
				// Selection goes by sibling position in content, not by item name, so after
				// deletions page n is simply the n-th remaining thumbnail.
				content.GetChild(int.Parse(pageInputField.text) - 1).Find("Toggle").GetComponent<Toggle>().isOn = true;
				float pageCount = _instance.content.childCount;
				_instance.ImageItemBar.value = (int.Parse(pageInputField.text) < pageCount / 2f) ? ((int.Parse(pageInputField.text) - 1) / pageCount) : ((int.Parse(pageInputField.text) + 1) / pageCount);
			}
		});
		rightArrow = secondPage.transform.Find("Middle/LeftPanel/LeftPanel/PagePanel/pagePanel/RightBtn").GetComponent<Button>();
		rightArrow.onClick.AddListener(delegate
		{
			// Same as the left arrow, one page forward; the clamp keeps the last page from
			// overflowing.
			pageInputField.text = Mathf.Clamp(int.Parse(pageInputField.text) + 1, 1, content.childCount).ToString();
			float pageCount = _instance.content.childCount;
			_instance.ImageItemBar.value = (int.Parse(pageInputField.text) < pageCount / 2f) ? ((int.Parse(pageInputField.text) - 1) / pageCount) : ((int.Parse(pageInputField.text) + 1) / pageCount);
		});
		addBtn = secondPage.transform.Find("Middle/Tools_left/Add").GetComponent<Button>();
		MiddleAdd = secondPage.transform.Find("Middle/SmallPanel/Add").GetComponent<Button>();
		// Both add buttons open FirstPageManager's file picker.
		addBtn.onClick.AddListener(FirstPageManager._instance.OnClickFileIconButton);
		MiddleAdd.onClick.AddListener(FirstPageManager._instance.OnClickFileIconButton);
		S_putOutBtn = secondPage.transform.Find("Tools/PutOut").GetComponent<Button>();
		// Opens the export dropdown and saves the current page before the user picks all or
		// single.
		S_putOutBtn.onClick.AddListener(PutOutFile);
		outPutList = secondPage.transform.Find("List/putoutList").gameObject;
		outPutList.SetActive(false);
		allPutOut = outPutList.transform.Find("all").GetComponent<Button>();
		allPutOut.onClick.AddListener(delegate
		{
			// These dropdown entries make no SaveFile call of their own; PutOutFile already saved
			// when the list opened.
			StartCoroutine(AllPutOut());
		});
		singlePutOut = outPutList.transform.Find("single").GetComponent<Button>();
		singlePutOut.onClick.AddListener(SinglePutOut);
		minimizeBtn = secondPage.transform.Find("Tools/minimize").GetComponent<Button>();
		CutMgr = new CutImage();
		// Starts screenshot recognition with the same guard as the tool-menu entry, after a
		// tracking call.
		minimizeBtn.onClick.AddListener(delegate
		{
			if (!InterceptKeys.GetQuickKeyDown)
			{
				LoadManager._instance.AddBuryingPoint("Screenshot recognition");
				InterceptKeys.GetQuickKeyDown = true;
				LayoutManager._instance.HideTaskBar();
			}
		});
		CaptureBtn = secondPage.transform.Find("Tools/Screen").GetComponent<Button>();
		CaptureBtn.onClick.AddListener(delegate
		{
			// Clears the formula dropdown flag, hides the dropdown if it is showing, then starts a
			// desktop formula capture.
			formulaListActive = false;
			if (formulaList.activeInHierarchy)
			{
				formulaList.SetActive(false);
			}
			LoadManager._instance.AddBuryingPoint("FormulaRecognition_DesktopBtn");
			OnFormulaRecognizeOutside();
		});
		CapturePanel = UIRoot.transform.Find("Panel/CapturePanel/CapturePanel").gameObject;
		CapturePanel.SetActive(false);
		// The capture panel's parent stays hidden until a capture or the formula tutorial turns it
		// on.
		CapturePanel.transform.parent.gameObject.SetActive(false);
		OCRProgressPanel = UIRoot.transform.Find("Panel/ProgressPanel").gameObject;
		OCRProgressPanel.SetActive(false);
		OCRProgressPanel.transform.Find("drawLoad").gameObject.SetActive(false);
		TutorialPanel = CapturePanel.transform.parent.Find("TutorialPanel").gameObject;
		TutorialPanel.SetActive(false);
		TutorialPanel_Image = TutorialPanel.transform.Find("bg/Image").GetComponent<Image>();
		TutorialPanelCloseBtn = TutorialPanel.transform.Find("bg/sure").GetComponent<Button>();
		// Closing the tutorial starts a desktop capture right away, with the same steps
		// OnFormulaRecognizeOutside takes once the tutorial has been seen. The tutorial coroutine
		// also ends on its own, because its loop stops once the panel is inactive.
		TutorialPanelCloseBtn.onClick.AddListener(delegate
		{
			StopCoroutine(ToTutorial_formula());
			TutorialPanel.SetActive(false);
			if (!InterceptKeys.GetQuickKeyDown)
			{
				InterceptKeys.GetQuickKeyDown = true;
				LayoutManager._instance.HideTaskBar();
				ToFormulaRecognizeOutside = true;
				CapturePanel.transform.parent.gameObject.SetActive(true);
			}
		});
		formulaList = secondPage.transform.Find("List/formulaList").gameObject;
		screenOCRBtn = formulaList.transform.Find("screen1").GetComponent<Button>();
		screenOCRBtn.onClick.AddListener(delegate
		{
			UnityEngine.Debug.Log("桌面公式识别");
			formulaList.SetActive(false);
			LoadManager._instance.AddBuryingPoint("FormulaRecognition_DesktopBtn");
			OnFormulaRecognizeOutside();
		});
		innerOCRBtn = formulaList.transform.Find("screen2").GetComponent<Button>();
		innerOCRBtn.onClick.AddListener(delegate
		{
			UnityEngine.Debug.Log("窗口内公式截图");
			formulaList.SetActive(false);
			OnFormulaRecognizeInside();
		});
		loadImageFromWXBtn = secondPage.transform.Find("Middle/Tools_left/loadImageFromWX").GetComponent<Button>();
		// The very first click stores a flag in PlayerPrefs and shows the QR-code panel, whose
		// confirm button then starts the download. Later clicks download through LoadManager
		// directly.
		loadImageFromWXBtn.onClick.AddListener(delegate
		{
			LoadManager._instance.AddBuryingPoint("LoadImageFromWX");
			int hasLoaded = PlayerPrefs.GetInt("loadImageFromWX", 0);
			if (hasLoaded == 0)
			{
				PlayerPrefs.SetInt("loadImageFromWX", 1);
				ShowToast(wxQRCodePanel);
			}
			else
			{
				GetImageFromWX();
			}
		});
		wxPanel = UIRoot.transform.Find("Panel/WXPanel").gameObject;
		wxPanel.SetActive(false);
		wx_sureBtn = wxPanel.transform.Find("sure").GetComponent<Button>();
		wx_sureBtn.onClick.AddListener(delegate
		{
			HideToast(wxPanel);
		});
		wxQRCodePanel = UIRoot.transform.Find("Panel/WXQRcode").gameObject;
		wxQRCodePanel.SetActive(false);
		QR_closeBtn = wxQRCodePanel.transform.Find("close").GetComponent<Button>();
		QR_closeBtn.onClick.AddListener(delegate
		{
			HideToast(wxQRCodePanel);
		});
		QR_sureBtn = wxQRCodePanel.transform.Find("sure").GetComponent<Button>();
		QR_sureBtn.onClick.AddListener(delegate
		{
			HideToast(wxQRCodePanel);
			GetImageFromWX();
		});
		drawBtn = secondPage.transform.Find("Tools/Draw").GetComponent<Button>();
		drawPanel = secondPage.transform.Find("Middle/SmallPanel/DrawPanelMask").gameObject;
		drawPanel.SetActive(false);
		drawTutorialPanel = secondPage.transform.Find("DrawTutorial").gameObject;
		drawTutorialPanel.SetActive(false);
		DrawTutorialImage = drawTutorialPanel.transform.Find("bg/Image").GetComponent<Image>();
		draw_SureBtn = drawTutorialPanel.transform.Find("bg/sure").GetComponent<Button>();
		draw_CancelBtn = drawTutorialPanel.transform.Find("bg/cancel").GetComponent<Button>();
		reDrawBtn = drawPanel.transform.Find("DrawPanelbg/redraw").GetComponent<Button>();
		closeDrawBtn = drawPanel.transform.Find("DrawPanelbg/close").GetComponent<Button>();
		wrongPanel = UIRoot.transform.Find("Panel/DrawWrongPanel").gameObject;
		wrongPanel.SetActive(false);
		wrongPanel_sureBtn = wrongPanel.transform.Find("bg/sure").GetComponent<Button>();
		// Dismissing the drawing error turns drawing mode back on.
		wrongPanel_sureBtn.onClick.AddListener(delegate
		{
			wrongPanel.SetActive(false);
			toDraw = true;
		});
		// Only the progress image's parent is turned on here, while its grandparent is hidden.
		// Showing the grandparent later therefore reveals the container with the image itself
		// still off.
		drawLoadImage = secondPage.transform.Find("Middle/OnDraw/RightPanel_DrawProgress/drawLoadImage").gameObject;
		drawLoadImage.SetActive(false);
		drawLoadImage.transform.parent.gameObject.SetActive(true);
		drawLoadImage.transform.parent.parent.gameObject.SetActive(false);
		drawBtn.onClick.AddListener(delegate
		{
			DrawFieldBtnDown();
		});
		draw_SureBtn.onClick.AddListener(delegate
		{
			ToDraw();
			StopCoroutine(ToTutorial_Draw());
		});
		draw_CancelBtn.onClick.AddListener(delegate
		{
			drawTutorialPanel.SetActive(false);
			StopCoroutine(ToTutorial_Draw());
		});
		// Discards the text and picture objects produced from the current drawing and resets the
		// selected item's drawn regions, while drawing mode stays on.
		reDrawBtn.onClick.AddListener(delegate
		{
			UnityEngine.Debug.Log("重新绘制");
			ImageManager._instance.TextField.text = string.Empty;
			while (ImageManager._instance.fileImages.Count > 0)
			{
				GameObject obj = ImageManager._instance.fileImages.Dequeue();
				UnityEngine.Object.Destroy(obj);
			}
			content.Find(ImageManager._instance.selectImageItemIndex + "/Toggle").GetComponent<ClickImageDown>().DrawData_Reset();
		});
		// Undoes ToDraw. If a paused batch is showing, it clears StopButOCR and re-enables the
		// stop button that ToDraw disabled. It then restores the buttons, marks text recognition
		// as finished and hides the draw panel and hint.
		closeDrawBtn.onClick.AddListener(delegate
		{
			UnityEngine.Debug.Log("关闭");
			if (slider.activeInHierarchy && stopRecognizeFile)
			{
				UnityEngine.Debug.LogError("暂停识别->绘制区域完毕");
				ImageManager._instance.StopButOCR = false;
				stopRecognizeBtn.interactable = true;
			}
			ButtonManager.Instance().SetInteractableOnDraw(interactable: true);
			ImageManager._instance.ImageToTextFinish = true;
			toDraw = false;
			Capture._instance.drawFlag = false;
			drawPanel.SetActive(false);
			drawToast.SetActive(false);
			toDraw = false;
			CaptureTure = false;
		});
		smaller = secondPage.transform.Find("Middle/Tools_left/scale").GetComponent<Button>();
		smaller.onClick.AddListener(delegate
		{
			ToSmall();
		});
		larger = secondPage.transform.Find("Middle/Tools_left/amplify").GetComponent<Button>();
		larger.onClick.AddListener(delegate
		{
			ToLarge();
		});
		pack = secondPage.transform.Find("Middle/SmallPanel/top/pack").GetComponent<Button>();
		pack.onClick.AddListener(delegate
		{
			OnPackBtnDown();
		});
		rightPanel = UIRoot.transform.Find("Panel/MainPage/Middle/RightPanel").GetComponent<RectTransform>();
		retractBtn = UIRoot.transform.Find("Panel/MainPage/Middle/Retract").GetComponent<Button>();
		retractBtn.gameObject.SetActive(false);
		retractBtn.onClick.AddListener(delegate
		{
			OnRetractBtnDown();
		});
		InsertFormulaBtn = secondPage.transform.Find("Middle/RightPanel_NotChange/top/InsertFormulaBtn").GetComponent<Button>();
		// Opens FormulaRecognize's capture and formula panels with both text fields cleared.
		InsertFormulaBtn.onClick.AddListener(delegate
		{
			LoadManager._instance.AddBuryingPoint("Insertformula");
			FormulaRecognize._instance.capturePanel.SetActive(true);
			FormulaRecognize._instance.FormulaPanel.SetActive(true);
			FormulaRecognize._instance.formulaText.text = string.Empty;
			FormulaRecognize._instance.latexText.text = string.Empty;
		});
		RecognizeBtn = secondPage.transform.Find("Tools/ReRecognize").GetComponent<Button>();
		// Toolbar re-recognize; the tool-menu entry calls the same method without the tracking
		// call.
		RecognizeBtn.onClick.AddListener(delegate
		{
			LoadManager._instance.AddBuryingPoint("ReRecognize");
			ReRecognize();
		});
		proofreadingBtn = secondPage.transform.Find("Tools/proofreading").GetComponent<Button>();
		proofreadingBtn.onClick.AddListener(delegate
		{
			OnClickProofreadingBtnDown();
		});
		proofreadingPanel = UIRoot.transform.Find("Panel/proofreadingPanel").gameObject;
		proofreadingPanel.SetActive(false);
		lineInput = proofreadingPanel.transform.Find("bg/inputLine").GetComponent<InputField>();
		// Values above 3 or below 1 are rewritten, and the rewrite fires this listener again. The
		// rest of the body therefore runs with the clamped value, once in the nested call and once
		// more when the outer call resumes. A new line count regroups the text, so the view
		// restarts at the first chunk, and the tags are stripped before splitting.
		lineInput.onValueChanged.AddListener(delegate
		{
			int count;
			if (!int.TryParse(lineInput.text, out count))
			{
				return;
			}
			if (int.Parse(lineInput.text) > 3)
			{
				lineInput.text = 3 + string.Empty;
			}
			else if (int.Parse(lineInput.text) < 1)
			{
				lineInput.text = 1 + string.Empty;
			}
			line = int.Parse(lineInput.text);
			string text = ImageManager._instance.TextField.text.Replace("<color=red>", string.Empty);
			ImageManager._instance.TextField.text = text.Replace("</color>", string.Empty);
			proofreadingIndex = 0;
			proofreadingLastBtn.interactable = false;
			proofreadingNextBtn.interactable = true;
			List<string> picPosProofreading = content.Find(ImageManager._instance.selectImageItemIndex + "/Toggle").GetComponent<ClickImageDown>().picPosProofreading;
			char[] separator = new char[1]
			{
				'\n'
			};
			string[] contents = ImageManager._instance.TextField.text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			OnProofreading(ImageManager._instance.smallImage.sprite, picPosProofreading, contents, proofreadingIndex, line);
		});
		proofreadingCloseBtn = proofreadingPanel.transform.Find("bg/closeBtn").GetComponent<Button>();
		// Restores the other buttons, strips the highlight and stores the line count that
		// OnClickProofreadingBtnDown reads the next time.
		proofreadingCloseBtn.onClick.AddListener(delegate
		{
			ButtonManager.Instance().SetInteractableOnProofreadingOrSearchOrDelete(interactable: true);
			string text = ImageManager._instance.TextField.text.Replace("<color=red>", string.Empty);
			ImageManager._instance.TextField.text = text.Replace("</color>", string.Empty);
			proofreadingPanel.SetActive(false);
			PlayerPrefs.SetInt("proofreadingLine", int.Parse(lineInput.text));
		});
		proofreadingImage = proofreadingPanel.transform.Find("bg/Image_bg/Image").GetComponent<Image>();
		proofreadingInputField = proofreadingPanel.transform.Find("bg/InputField").GetComponent<InputField>();
		proofreadingReplaceBtn = proofreadingPanel.transform.Find("bg/replace").GetComponent<Button>();
		proofreadingReplaceBtn.onClick.AddListener(delegate
		{
			OnProofreadingReplaceBtnDown();
		});
		proofreadingLastBtn = proofreadingPanel.transform.Find("bg/last").GetComponent<Button>();
		// Tags are stripped before the split so the chunks match the plain lines. The bound check
		// protects OnProofreading's chunk index, and the button disables itself once the index
		// reaches 0.
		proofreadingLastBtn.onClick.AddListener(delegate
		{
			string text = ImageManager._instance.TextField.text.Replace("<color=red>", string.Empty);
			ImageManager._instance.TextField.text = text.Replace("</color>", string.Empty);
			proofreadingIndex--;
			proofreadingNextBtn.interactable = true;
			List<string> picPosProofreading = content.Find(ImageManager._instance.selectImageItemIndex + "/Toggle").GetComponent<ClickImageDown>().picPosProofreading;
			char[] separator = new char[1]
			{
				'\n'
			};
			string[] contents = ImageManager._instance.TextField.text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			UnityEngine.Debug.Log(contents.Length);
			if (proofreadingIndex < Mathf.CeilToInt((float)picPosProofreading.Count / (float)line))
			{
				OnProofreading(ImageManager._instance.smallImage.sprite, picPosProofreading, contents, proofreadingIndex, line);
			}
			if (proofreadingIndex - 1 < 0)
			{
				proofreadingLastBtn.interactable = false;
			}
		});
		proofreadingNextBtn = proofreadingPanel.transform.Find("bg/next").GetComponent<Button>();
		// The chunk count is ceil(positions / line). With 7 positions and 3 lines per chunk there
		// are 3 chunks, so reaching index 2 disables this button.
		proofreadingNextBtn.onClick.AddListener(delegate
		{
			string text = ImageManager._instance.TextField.text.Replace("<color=red>", string.Empty);
			ImageManager._instance.TextField.text = text.Replace("</color>", string.Empty);
			proofreadingIndex++;
			proofreadingLastBtn.interactable = true;
			List<string> picPosProofreading = content.Find(ImageManager._instance.selectImageItemIndex + "/Toggle").GetComponent<ClickImageDown>().picPosProofreading;
			char[] separator = new char[1]
			{
				'\n'
			};
			string[] contents = ImageManager._instance.TextField.text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			if (proofreadingIndex < Mathf.CeilToInt((float)picPosProofreading.Count / (float)line))
			{
				OnProofreading(ImageManager._instance.smallImage.sprite, picPosProofreading, contents, proofreadingIndex, line);
			}
			if (proofreadingIndex + 1 >= Mathf.CeilToInt((float)picPosProofreading.Count / (float)line))
			{
				proofreadingNextBtn.interactable = false;
			}
		});
		FindAndReplaceBtn = secondPage.transform.Find("Tools/Find").GetComponent<Button>();
		FindAndReplaceBtn.onClick.AddListener(delegate
		{
			LoadManager._instance.AddBuryingPoint("SearchAndReplace");
			SearchAndReplace();
		});
		FindAndReplacePanel = secondPage.transform.Find("search").gameObject;
		FindAndReplacePanel.SetActive(false);
		FindAndReplacePanel_Close = FindAndReplacePanel.transform.Find("searchPanel/close").GetComponent<Button>();
		FindAndReplacePanel_Close.onClick.AddListener(delegate
		{
			ButtonManager.Instance().SetInteractableOnProofreadingOrSearchOrDelete(interactable: true);
			FindAndReplacePanel.SetActive(false);
			InputReplace.text = string.Empty;
			InputFind.text = string.Empty;
			string text = ImageManager._instance.TextField.text;
			text = text.Replace("<color=red>", string.Empty);
			text = text.Replace("</color>", string.Empty);
			ImageManager._instance.TextField.text = text;
		});
		FindAndReplacePanel_FindAll = FindAndReplacePanel.transform.Find("searchPanel/findAll").GetComponent<Button>();
		// When the text contains the search string, old tags are removed and every occurrence is
		// wrapped in red tags, and Replace then works in replace-all mode. Otherwise a toast
		// reports no match and the text is left as it was.
		FindAndReplacePanel_FindAll.onClick.AddListener(delegate
		{
			findAll = true;
			string findText = InputFind.text;
			string fieldText = ImageManager._instance.TextField.text;
			if (findText != string.Empty && fieldText.Contains(findText))
			{
				fieldText = fieldText.Replace("<color=red>", string.Empty);
				fieldText = fieldText.Replace("</color>", string.Empty);
				fieldText = fieldText.Replace(findText, "<color=red>" + findText + "</color>");
				ImageManager._instance.TextField.text = fieldText;
			}
			else
			{
				FindFinishToastText.text = "未找到指定文本";
				ShowToast(FindFinishToast);
			}
		});
		FindAndReplacePanel_FindNext = FindAndReplacePanel.transform.Find("searchPanel/findNext").GetComponent<Button>();
		// The number of occurrences comes from how much shorter the text gets when all matches are
		// removed: in "abcab", searching "ab" removes 4 characters, so 4 / 2 = 2. Once
		// findNextIndex reaches that count, the finished toast shows and the cursor wraps to 0.
		// Otherwise GetIndex locates that occurrence in the tag-free text, it is wrapped in tags,
		// and the cursor moves on.
		FindAndReplacePanel_FindNext.onClick.AddListener(delegate
		{
			findAll = false;
			string findText = InputFind.text;
			string fieldText = ImageManager._instance.TextField.text;
			if (findText == string.Empty || !fieldText.Contains(findText))
			{
				FindFinishToastText.text = "未找到指定文本";
				ShowToast(FindFinishToast);
			}
			else
			{
				fieldText = fieldText.Replace("<color=red>", string.Empty);
				fieldText = fieldText.Replace("</color>", string.Empty);
				int count = (fieldText.Length - fieldText.Replace(findText, string.Empty).Length) / findText.Length;
				UnityEngine.Debug.Log("一共有:" + count);
				if (findNextIndex >= count)
				{
					UnityEngine.Debug.Log("查找结束");
					FindFinishToastText.text = "已完成对文本的查找";
					ShowToast(FindFinishToast);
					findNextIndex = 0;
				}
				else
				{
					Nextindex = GetIndex(fieldText, findText, findNextIndex);
					UnityEngine.Debug.Log("第" + findNextIndex + "个所查找的元素索引：" + Nextindex);
					fieldText = fieldText.Remove(Nextindex, findText.Length);
					fieldText = fieldText.Insert(Nextindex, "<color=red>" + findText + "</color>");
					ImageManager._instance.TextField.text = fieldText;
					findNextIndex++;
				}
			}
		});
		FindAndReplacePanel_Replace = FindAndReplacePanel.transform.Find("searchPanel/replace").GetComponent<Button>();
		// In replace-all mode every match in the tag-free text is replaced. Otherwise the tagged
		// span at Nextindex, which is as long as the tags plus the search text, is swapped for the
		// replacement. If the replacement does not contain the search text, one occurrence is
		// gone, so findNextIndex steps back: in "ab ab", replacing the first match with "x"
		// returns the cursor to 0, and the next search finds the former second "ab".
		FindAndReplacePanel_Replace.onClick.AddListener(delegate
		{
			if (findAll)
			{
				string findText = InputFind.text;
				string fieldText = ImageManager._instance.TextField.text;
				fieldText = fieldText.Replace("<color=red>", string.Empty);
				fieldText = fieldText.Replace("</color>", string.Empty);
				string replaced = (findText == string.Empty) ? fieldText : fieldText.Replace(findText, InputReplace.text);
				ImageManager._instance.TextField.text = replaced;
			}
			else
			{
				string fieldText = ImageManager._instance.TextField.text;
				// Without a highlight there is no match positioned to replace, so nothing happens.
				if (fieldText.Contains("<color=red>"))
				{
					fieldText = fieldText.Remove(Nextindex, ("<color=red>" + InputFind.text + "</color>").Length);
					fieldText = fieldText.Insert(Nextindex, InputReplace.text);
					ImageManager._instance.TextField.text = fieldText;
					if (!InputReplace.text.Contains(InputFind.text))
					{
						findNextIndex--;
					}
				}
			}
		});
		InputFind = FindAndReplacePanel.transform.Find("searchPanel/InputFind").GetComponent<InputField>();
		InputReplace = FindAndReplacePanel.transform.Find("searchPanel/InputReplace").GetComponent<InputField>();
		FindFinishToast = UIRoot.transform.Find("Panel/FindFinishToast").gameObject;
		FindFinishToast.SetActive(false);
		FindFinishToastText = FindFinishToast.transform.Find("msg").GetComponent<Text>();
		FindFinishToastText.text = string.Empty;
		FindFinishOK = FindFinishToast.transform.Find("sure").GetComponent<Button>();
		FindFinishOK.onClick.AddListener(delegate
		{
			HideToast(FindFinishToast);
		});
		RevokeBtn = secondPage.transform.Find("Tools/revoke").GetComponent<Button>();
		// Both undo buttons start disabled; the undo and redo handlers enable them as the stacks
		// fill.
		RevokeBtn.interactable = false;
		RevokeBtn.onClick.AddListener(RevokeBtnDown);
		RestoreBtn = secondPage.transform.Find("Middle/RightPanel_NotChange/top/restore").GetComponent<Button>();
		RestoreBtn.interactable = false;
		RestoreBtn.onClick.AddListener(ReStoreDown);
		lastPage = secondPage.transform.Find("Middle/Tools_left/lastPage").GetComponent<Button>();
		// Jumps to the page ImageManager recorded as the previous one and stores the current page
		// as the next-page target. The two buttons toggle so that only the opposite jump stays
		// available. Turning the toggle on performs the page switch.
		lastPage.onClick.AddListener(delegate
		{
			LoadManager._instance.AddBuryingPoint("LastPage");
			lastPage.interactable = false;
			nextPage.interactable = true;
			int lastPageIndex = ImageManager._instance.lastPageIndex;
			if (ImageManager._instance.SelectPicNum != -1)
			{
				ImageManager._instance.nextPageIndex = ImageManager._instance.SelectPicNum;
			}
			UnityEngine.Debug.Log("上一操作页" + lastPageIndex);
			content.transform.Find("Item_" + lastPageIndex + "/Toggle").GetComponent<Toggle>().isOn = true;
		});
		nextPage = secondPage.transform.Find("Middle/Tools_left/nextPage").GetComponent<Button>();
		// Returns to the page the last-page button stored.
		nextPage.onClick.AddListener(delegate
		{
			LoadManager._instance.AddBuryingPoint("NextPage");
			lastPage.interactable = true;
			nextPage.interactable = false;
			int nextPageIndex = ImageManager._instance.nextPageIndex;
			UnityEngine.Debug.Log("下一操作页" + nextPageIndex);
			content.transform.Find("Item_" + nextPageIndex + "/Toggle").GetComponent<Toggle>().isOn = true;
		});
		// Assigned near the end of Init; the listeners above read it only when they are clicked.
		content = secondPage.transform.Find("Middle/LeftPanel/LeftPanel/Scroll View/Viewport/Content").GetComponent<RectTransform>();
		ImageItemBar = content.parent.parent.transform.Find("Scrollbar Horizontal").GetComponent<Scrollbar>();
		deleteCloseBtn = secondPage.transform.Find("Tools/OpenTools/title/deleteCloseBtn").GetComponent<Button>();
		deleteBtn = secondPage.transform.Find("Middle/Tools_left/Delete").GetComponent<Button>();
		PagePanel = secondPage.transform.Find("Middle/LeftPanel/LeftPanel/PagePanel/pagePanel").gameObject;
		PagePanel.SetActive(true);
		DeletePanel = secondPage.transform.Find("Tools/OpenTools/deletePanel").gameObject;
		// In the strip layout the button removes the single item Item_<deleteID> at once and
		// renumbers the labels. In the expanded grid it enters multi-select mode instead and
		// enables the select-all and confirm buttons.
		deleteBtn.onClick.AddListener(delegate
		{
			if (IsOpen)
			{
				UnityEngine.Debug.Log("delete");
				string item = "Item_" + deleteID;
				itemToDelete.Add(item);
				SureToDelete();
				StartCoroutine(RefreshIDCount());
			}
			else
			{
				LoadManager._instance.AddBuryingPoint("Delete");
				Delete();
				delect_allSelect.interactable = true;
				delete_SureBtn.interactable = true;
				OpenTools.gameObject.transform.Find("deletePanel/Image").gameObject.SetActive(value: true);
			}
		});
		delect_allSelect = DeletePanel.transform.Find("Image/allSelect").GetComponent<Button>();
		Deselect = DeletePanel.transform.Find("Image/Deselect").GetComponent<Button>();
		Deselect.gameObject.SetActive(false);
		// Checks every thumbnail. This allows several to be on because Delete removed their toggle
		// group. It then swaps this button for the deselect button.
		delect_allSelect.onClick.AddListener(delegate
		{
			foreach (Transform item in content)
			{
				item.Find("Toggle").GetComponent<Toggle>().isOn = true;
			}
			delect_allSelect.gameObject.SetActive(false);
			Deselect.gameObject.SetActive(true);
		});
		Deselect.onClick.AddListener(delegate
		{
			foreach (Transform item in content.transform)
			{
				Toggle toggle = item.Find("Toggle").GetComponent<Toggle>();
				if (toggle.isOn)
				{
					item.Find("Toggle").GetComponent<Toggle>().isOn = false;
				}
			}
			delect_allSelect.gameObject.SetActive(true);
			Deselect.gameObject.SetActive(false);
		});
		delete_SureBtn = DeletePanel.transform.Find("Image/delete").GetComponent<Button>();
		// Runs only when at least one item is marked. It deletes them, returns to the strip layout
		// and renumbers the page labels at the end of the frame.
		delete_SureBtn.onClick.AddListener(delegate
		{
			if (itemToDelete.Count > 0)
			{
				SureToDelete();
				OpenEnter();
				StartCoroutine(RefreshIDCount());
			}
		});
		// Leaves delete mode without deleting anything. It clears the marks, unchecks every toggle
		// and restores the shared toggle group so single selection works again, then reselects the
		// page that was open.
		deleteCloseBtn.onClick.AddListener(delegate
		{
			UnityEngine.Debug.Log("关闭");
			ButtonManager.Instance().SetInteractableOnProofreadingOrSearchOrDelete(interactable: true);
			deleteToast.SetActive(value: false);
			itemToDelete.Clear();
			foreach (Transform item in content.transform)
			{
				Toggle toggle = item.Find("Toggle").GetComponent<Toggle>();
				if (toggle.isOn)
				{
					toggle.isOn = false;
				}
				toggle.group = content.GetComponent<ToggleGroup>();
				item.Find("Toggle/delete_select").gameObject.SetActive(value: false);
				item.Find("Toggle/delete_bg").gameObject.SetActive(value: false);
			}
			ToDelete = false;
			if (ImageManager._instance.selectImageItemIndex != string.Empty)
			{
				content.transform.Find(ImageManager._instance.selectImageItemIndex).Find("Toggle").GetComponent<Toggle>().isOn = true;
			}
			itemToDelete.Clear();
			PagePanel.SetActive(value: true);
			OpenEnter();
		});
		deleteToast = UIRoot.transform.Find("Panel/MainPage/DeleteToast").gameObject;
		deleteToast.SetActive(false);
		RotateBtn_Left = secondPage.transform.Find("Middle/Tools_left/RotateLeft").GetComponent<Button>();
		// Toolbar rotate buttons, each with its own tracking call.
		RotateBtn_Left.onClick.AddListener(delegate
		{
			LoadManager._instance.AddBuryingPoint("LeftRotate");
			ImageRotate(ToRight: false);
		});
		RotateBtn_Right = secondPage.transform.Find("Middle/Tools_left/RotateRight").GetComponent<Button>();
		RotateBtn_Right.onClick.AddListener(delegate
		{
			LoadManager._instance.AddBuryingPoint("RightRotate");
			ImageRotate(ToRight: true);
		});
		PreviewBtn = secondPage.transform.Find("Tools/Preview").GetComponent<Button>();
		PreviewBtn.onClick.AddListener(delegate
		{
			// The left copy of the page takes the editor image's size, clamped to at most 815 by
			// 1154, and the right side copies the text and its layout sizes. Each sub-picture goes
			// at its stored horizontal position and at a vertical offset from its row index. PDF
			// pages use 30 units per row with the picture at a third of its pixel size; other
			// pages use 31 per row at 1/1.25. A picture on row 4 of an image page sits at y =
			// -124.
			PreviewPanel.SetActive(value: true);
			PreviewLeft_Image.sprite = ImageManager._instance.smallImage.sprite;
			PreviewLeft_Image.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Clamp(ImageManager._instance.smallImage.GetComponent<RectTransform>().sizeDelta.x, 0f, 815f), Mathf.Clamp(ImageManager._instance.smallImage.GetComponent<RectTransform>().sizeDelta.y, 0f, 1154f));
			PreviewRight_Text.text = ImageManager._instance.TextField.text;
			PreviewRight_TextRect.sizeDelta = ImageManager._instance.TextField.GetComponent<RectTransform>().sizeDelta;
			PreviewRight_TextRect.parent.GetComponent<RectTransform>().sizeDelta = ImageManager._instance.TextField.transform.parent.GetComponent<RectTransform>().sizeDelta;
			Result result = ImageManager._instance.OCRIdentifyEditDic[ImageManager._instance.SelectPicNum];
			if (ImageManager._instance.subPicCount > 0)
			{
				for (int i = 0; i < ImageManager._instance.subTexture.Length; i++)
				{
					GameObject gameObject = new GameObject();
					gameObject.AddComponent<RectTransform>();
					gameObject.AddComponent<Image>();
					gameObject.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, 0f);
					gameObject.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0f, 0f);
					gameObject.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
					gameObject.transform.parent = PreviewRight_TextRect.transform;
					if (ImageManager._instance.isPDF)
					{
						gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2((float)ImageManager._instance.subTexture[i].width / 3f, (float)ImageManager._instance.subTexture[i].height / 3f);
						gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
						gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(ImageManager._instance.PicRealPos_X[i], (float)(-ImageManager._instance.PicRealIndex[i]) * 30f, 0f);
						gameObject.GetComponent<Image>().sprite = Sprite.Create(ImageManager._instance.subTexture[i], new Rect(0f, 0f, ImageManager._instance.subTexture[i].width, ImageManager._instance.subTexture[i].height), new Vector2(0.5f, 1f));
					}
					else
					{
						gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2((float)ImageManager._instance.subTexture[i].width / 1.25f, (float)ImageManager._instance.subTexture[i].height / 1.25f);
						gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
						gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(ImageManager._instance.PicRealPos_X[i], (float)(-ImageManager._instance.PicRealIndex[i]) * 31f, 0f);
						gameObject.GetComponent<Image>().sprite = Sprite.Create(ImageManager._instance.subTexture[i], new Rect(0f, 0f, ImageManager._instance.subTexture[i].width, ImageManager._instance.subTexture[i].height), new Vector2(0.5f, 1f));
					}
					PreviewRight_Images.Enqueue(gameObject);
				}
			}
		});
		PreviewPanel = secondPage.transform.Find("PreviewPanel").gameObject;
		PreviewPanel.SetActive(false);
		PreviewLeft_Image = PreviewPanel.transform.Find("bg/left/Image").GetComponent<Image>();
		PreviewRight_Text = PreviewPanel.transform.Find("bg/right/Scroll View/Viewport/Content/TEXDraw").GetComponent<ITEXDraw>();
		PreviewRight_TextRect = PreviewPanel.transform.Find("bg/right/Scroll View/Viewport/Content/TEXDraw").GetComponent<RectTransform>();
		PreviewPanel_CloseBtn = PreviewPanel.transform.Find("bg/CloseBtn").GetComponent<Button>();
		// Destroys every picture the preview added before hiding it.
		PreviewPanel_CloseBtn.onClick.AddListener(delegate
		{
			while (PreviewRight_Images.Count > 0)
			{
				GameObject obj = PreviewRight_Images.Dequeue();
				UnityEngine.Object.Destroy(obj);
			}
			PreviewPanel.SetActive(value: false);
		});
		saveBtn = secondPage.transform.Find("Tools/Save").GetComponent<Button>();
		// Toolbar save, also bound to Ctrl+S in Update.
		saveBtn.onClick.AddListener(SaveFile);
		OpenBtn = secondPage.transform.Find("Middle/Tools_left/Open").GetComponent<Button>();
		OpenBack = secondPage.transform.Find("Middle/Image").GetComponent<Image>();
		LeftPanel = secondPage.transform.Find("Middle/LeftPanel/LeftPanel").GetComponent<Image>();
		OpenTools = secondPage.transform.Find("Tools/OpenTools").GetComponent<Image>();
		OpenPanel = secondPage.transform.Find("OpenPanel").gameObject;
		OpenPanel.SetActive(false);
		// Switches the thumbnails to a vertical grid that fills OpenBack. Columns are floor(width
		// / 130) and rows are floor(count / columns) + 1, at 197 each. A 650-wide area gives 5
		// columns, and 12 pages give 2 + 1 = 3 rows, so content becomes 591 high. IsOpen goes
		// false, which makes the delete button use multi-select mode, and ToolsState then limits
		// the left tools to open and delete.
		OpenBtn.onClick.AddListener(delegate
		{
			LeftPanel.transform.Find("PagePanel").GetComponent<Image>().gameObject.SetActive(value: false);
			OpenPanel.SetActive(value: true);
			LeftPanel.transform.Find("PagePanel/pagePanel/fileName").GetComponent<Text>().gameObject.SetActive(value: false);
			ScrollRect scrollRect = LeftPanel.transform.Find("Scroll View").GetComponent<ScrollRect>();
			scrollRect.horizontal = false;
			scrollRect.vertical = true;
			OpenTools.gameObject.SetActive(value: true);
			OpenBack.gameObject.SetActive(value: true);
			OpenTools.gameObject.transform.Find("deletePanel/Image").gameObject.SetActive(value: false);
			delect_allSelect.interactable = false;
			delete_SureBtn.interactable = false;
			deleteCloseBtn.interactable = true;
			IsOpen = false;
			float x = OpenBack.GetComponent<RectTransform>().rect.size.x;
			float y = OpenBack.GetComponent<RectTransform>().rect.size.y;
			float widthCount = float.Parse(Math.Floor((double)(x / FirstPageManager._instance.imageItemWidth)).ToString());
			int rowCount = (int)Math.Floor((double)((float)content.childCount / widthCount)) + 1;
			float contentheight = rowCount * 197;
			content.parent.parent.parent.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, x);
			content.parent.parent.parent.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0f, y);
			content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0f, contentheight);
			content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, x);
			ToolsState();
		});
	}

	/// <summary>
	/// Assigns _instance before Init, so listeners and other components can reach this page from
	/// the first frame.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		Init();
	}

	/// <summary>
	/// Builds the save-dialog descriptor after Awake, taking the window in the foreground at that
	/// moment as the dialog owner.
	/// </summary>
	private void Start()
	{
		InitSaveFileName();
	}

	/// <summary>
	/// Runs LoadManager's download coroutine on this component, so pausing recognition, which calls
	/// StopAllCoroutines here, also ends it.
	/// </summary>
	private void GetImageFromWX()
	{
		StartCoroutine(LoadManager._instance.DownLoadWXList());
	}

	/// <summary>
	/// Rotates a thumbnail's sprite through FileManager and records the quarter-turn count on its
	/// ClickImageDown. An empty name means the selected item, and nothing happens while no page is
	/// selected (SelectPicNum is -1).
	/// </summary>
	public void ImageRotate(bool ToRight, string imageName = "")
	{
		if (imageName == string.Empty)
		{
			imageName = ImageManager._instance.selectImageItemIndex;
		}
		if (ImageManager._instance.SelectPicNum != -1)
		{
			GameObject gameObject = content.transform.Find(imageName).Find("Toggle/Image").gameObject;
			Sprite sprite = gameObject.GetComponent<Image>().sprite;
			Sprite rotated = FileManager.Instance().SpriteRotate(sprite, gameObject.GetComponent<RectTransform>(), ToRight);
			gameObject.GetComponent<Image>().sprite = rotated;
			ClickImageDown component = content.transform.Find(imageName).Find("Toggle").GetComponent<ClickImageDown>();
			// The rotation state is an index from 0 to 3 that wraps around: right turns go from 3
			// to 0 and left turns from 0 to 3, so four turns in either direction return to the
			// start.
			if (ToRight)
			{
				int rotation = (int)component.imageRotate;
				if (rotation < 3)
				{
					rotation++;
				}
				else if (rotation == 3)
				{
					rotation = 0;
				}
				component.imageRotate = (ImageRotateEnum)rotation;
			}
			else
			{
				int rotation = (int)component.imageRotate;
				if (rotation > 0)
				{
					rotation--;
				}
				else if (rotation == 0)
				{
					rotation = 3;
				}
				component.imageRotate = (ImageRotateEnum)rotation;
			}
			// ToShow redraws the item with its new rotation.
			component.ToShow();
			UnityEngine.Debug.Log("------");
		}
	}

	/// <summary>
	/// Clears the undo history and the page's text and picture objects. It deletes the page's
	/// cached Item&lt;id&gt; folder and PutOut export file so the new result replaces them, and
	/// resets the drawn regions. It then selects the item and calls ToOCR on it.
	/// </summary>
	private void ReRecognize()
	{
		toReRecognize = true;
		_instance.OCRWrongPanel.SetActive(false);
		ImageManager._instance.RevokeStack.Clear();
		ImageManager._instance.ReStoreStack.Clear();
		ImageManager._instance.lastPageIndex = -1;
		ImageManager._instance.nextPageIndex = -1;
		lastStr = string.Empty;
		ButtonManager.Instance().Setinteractable(editList_RestoreBtn, interactable: false);
		ButtonManager.Instance().Setinteractable(editList_RevokeBtn, interactable: false);
		RevokeBtn.interactable = false;
		RestoreBtn.interactable = false;
		ImageManager._instance.ImageToTextFinish = false;
		ImageManager._instance.TextField.text = string.Empty;
		while (ImageManager._instance.fileImages.Count > 0)
		{
			GameObject obj = ImageManager._instance.fileImages.Dequeue();
			UnityEngine.Object.Destroy(obj);
		}
		ClickImageDown component = content.transform.Find(ImageManager._instance.selectImageItemIndex).Find("Toggle").GetComponent<ClickImageDown>();
		DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath + "/Item" + component.id);
		if (directoryInfo.Exists)
		{
			UpdateManager._instance.deleteDirs(directoryInfo);
		}
		FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/PutOut/Item" + component.id + ".txt");
		if (fileInfo.Exists)
		{
			fileInfo.Delete();
		}
		component.mark.SetActive(true);
		component.DrawData_Reset();
		// With no progress bar showing, a one-page run is set up: counters reset, the label reads
		// 1/1, and the bar gets a random value between 0.4 and 0.8. If a batch is already shown,
		// the page is recognized on its own instead, with StopButOCR set and the progress panel
		// visible.
		if (!slider.activeInHierarchy)
		{
			UnityEngine.Debug.Log("识别jindu出现=====");
			UnityEngine.Debug.LogError("去重新识别");
			stopOrContinueRecognizeText.text = "暂停";
			stopRecognizeFile = false;
			slider.SetActive(value: true);
			sliderValue.value = UnityEngine.Random.Range(0.4f, 0.8f);
			FirstPageManager._instance.hasIdentifyCount = 0;
			FirstPageManager._instance.hasIdentifyItem.Clear();
			FirstPageManager._instance.toIdentifyCount = 1;
			sliderValuePage.text = "1/1";
		}
		else
		{
			UnityEngine.Debug.LogError("暂停识别->去重新识别");
			ImageManager._instance.StopButOCR = true;
			_instance.OCRProgressPanel.SetActive(value: true);
			_instance.OCRProgressPanel.transform.Find("drawLoad").gameObject.SetActive(value: true);
		}
		FirstPageManager._instance.NotClickToOCR = true;
		ButtonManager.Instance().SetinteractableInOCRProgress(interactable: false);
		// Selecting the item before ToOCR makes it the current page.
		component.GetComponent<ClickImageDown>().OnClickImageDown(ChangeImage: true);
		component.GetComponent<ClickImageDown>().ToOCR();
	}

	/// <summary>
	/// The right panel is retracted first. Both capture modes share the "hasTutorial" key, so the
	/// animated tutorial appears only once in total, and its close button then starts a desktop
	/// capture. After that, the guard lets only one capture start. This one shows the in-window
	/// capture panel and hides the left panel through CaptureTure.
	/// </summary>
	private void OnFormulaRecognizeInside()
	{
		OnRetractBtnDown();
		LoadManager._instance.AddBuryingPoint("Formula recognition");
		toTutorial = PlayerPrefs.GetInt("hasTutorial", 0);
		if (toTutorial == 0)
		{
			PlayerPrefs.SetInt("hasTutorial", 1);
			StartCoroutine(ToTutorial_formula());
		}
		else
		{
			UnityEngine.Debug.Log(InterceptKeys.GetQuickKeyDown);
			if (!InterceptKeys.GetQuickKeyDown)
			{
				UnityEngine.Debug.Log(InterceptKeys.GetQuickKeyDown);
				InterceptKeys.GetQuickKeyDown = true;
				ToFormulaRecognizeInside = true;
				CapturePanel.transform.parent.gameObject.SetActive(true);
				CapturePanel.SetActive(true);
				CaptureTure = true;
			}
		}
	}

	/// <summary>
	/// Follows the same tutorial rule. A desktop capture hides the taskbar and turns on only the
	/// capture container, leaving the in-window panel off.
	/// </summary>
	public void OnFormulaRecognizeOutside()
	{
		toTutorial = PlayerPrefs.GetInt("hasTutorial", 0);
		UnityEngine.Debug.Log("演示吗？" + toTutorial);
		if (toTutorial == 0)
		{
			PlayerPrefs.SetInt("hasTutorial", 1);
			StartCoroutine(ToTutorial_formula());
		}
		else
		{
			UnityEngine.Debug.Log(InterceptKeys.GetQuickKeyDown);
			if (!InterceptKeys.GetQuickKeyDown)
			{
				UnityEngine.Debug.Log(InterceptKeys.GetQuickKeyDown);
				InterceptKeys.GetQuickKeyDown = true;
				LayoutManager._instance.HideTaskBar();
				ToFormulaRecognizeOutside = true;
				CapturePanel.transform.parent.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The "firstToDraw" key defaults to 1. The first use therefore shows the drawing tutorial and
	/// stores 0, and the tutorial's confirm button calls ToDraw; later uses skip the tutorial and
	/// call ToDraw directly.
	/// </summary>
	private void DrawFieldBtnDown()
	{
		OnRetractBtnDown();
		int firstDraw = PlayerPrefs.GetInt("firstToDraw", 1);
		if (firstDraw == 1)
		{
			PlayerPrefs.SetInt("firstToDraw", 0);
			drawTutorialPanel.SetActive(value: true);
			StartCoroutine(ToTutorial_Draw());
		}
		else
		{
			ToDraw();
		}
	}

	/// <summary>
	/// Enters drawing mode. When a paused batch is showing, StopButOCR is set and the stop button
	/// stays disabled until the draw panel's close button restores it. The undo history, text,
	/// picture objects and the item's drawn regions are cleared, and text recognition is marked
	/// unfinished.
	/// </summary>
	private void ToDraw()
	{
		if (_instance.slider.activeInHierarchy && _instance.stopRecognizeFile)
		{
			UnityEngine.Debug.LogError("暂停识别->去绘制区域");
			ImageManager._instance.StopButOCR = true;
			stopRecognizeBtn.interactable = false;
		}
		LoadManager._instance.AddBuryingPoint("DrawingArea");
		ButtonManager.Instance().SetInteractableOnDraw(interactable: false);
		toDraw = true;
		ImageManager._instance.RevokeStack.Clear();
		ImageManager._instance.ReStoreStack.Clear();
		lastStr = string.Empty;
		ButtonManager.Instance().Setinteractable(editList_RestoreBtn, interactable: false);
		ButtonManager.Instance().Setinteractable(editList_RevokeBtn, interactable: false);
		RevokeBtn.interactable = false;
		RestoreBtn.interactable = false;
		ImageManager._instance.ImageToTextFinish = false;
		drawTutorialPanel.SetActive(value: false);
		drawToast.SetActive(value: true);
		drawPanel.SetActive(value: true);
		ImageManager._instance.TextField.text = string.Empty;
		while (ImageManager._instance.fileImages.Count > 0)
		{
			GameObject obj = ImageManager._instance.fileImages.Dequeue();
			UnityEngine.Object.Destroy(obj);
		}
		content.Find(ImageManager._instance.selectImageItemIndex + "/Toggle").GetComponent<ClickImageDown>().DrawData_Reset();
	}

	/// <summary>
	/// Needs line positions on the selected item; with none it only writes a log line. The saved
	/// line count is put into the input field. If that changes the text, the field's listener
	/// already runs the first OnProofreading, so this method returns to avoid a second run.
	/// </summary>
	private void OnClickProofreadingBtnDown()
	{
		List<string> picPosProofreading = content.Find(ImageManager._instance.selectImageItemIndex + "/Toggle").GetComponent<ClickImageDown>().picPosProofreading;
		if (picPosProofreading.Count > 0)
		{
			ButtonManager.Instance().SetInteractableOnProofreadingOrSearchOrDelete(interactable: false);
			proofreadingIndex = 0;
			proofreadingLastBtn.interactable = false;
			proofreadingNextBtn.interactable = true;
			LoadManager._instance.AddBuryingPoint("proofreading");
			proofreadingPanel.SetActive(value: true);
			line = PlayerPrefs.GetInt("proofreadingLine", 1);
			if (lineInput.text != line.ToString())
			{
				lineInput.text = line.ToString();
				return;
			}
			char[] separator = new char[1]
			{
				'\n'
			};
			string[] content = ImageManager._instance.TextField.text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			OnProofreading(ImageManager._instance.smallImage.sprite, picPosProofreading, content, proofreadingIndex, line);
		}
		else
		{
			CommonData.WriteIntoTxt("逐行校对数据有问题");
		}
	}

	/// <summary>
	/// Shows one chunk of `line` lines. It crops the page image to the union of the chunk's boxes,
	/// puts the chunk's text into the edit field and highlights that text in red in the main text
	/// field. Each picPos entry holds comma-separated numbers, read in groups of four as left, top,
	/// right, bottom, with y measured from the top.
	/// </summary>
	private void OnProofreading(Sprite sourceSprite, List<string> picPos, string[] content, int index, int line = 1)
	{
		UnityEngine.Debug.Log("当前处理：" + index);
		char[] separator = new char[1]
		{
			','
		};
		// Grouping example: 5 positions with 2 lines per chunk give ceil(5/2) = 3 chunks, {0,1},
		// {2,3} and {4}. The remainder branch puts the last 5 % 2 = 1 entry into the final chunk.
		string[] posChunks = new string[Mathf.CeilToInt((float)picPos.Count / (float)line)];
		int posRest = picPos.Count % line;
		if (posRest == 0)
		{
			for (int i = 0; i < posChunks.Length; i++)
			{
				for (int j = 0; j < line; j++)
				{
					posChunks[i] += picPos[i * line + j] + ",";
				}
			}
		}
		else
		{
			for (int k = 0; k < posChunks.Length - 1; k++)
			{
				for (int l = 0; l < line; l++)
				{
					posChunks[k] += picPos[k * line + l] + ",";
				}
			}
			for (int left = posRest; left > 0; left--)
			{
				posChunks[posChunks.Length - 1] += picPos[picPos.Count - left] + ",";
			}
		}
		UnityEngine.Debug.Log("当前处理" + posChunks[index]);
		string[] numbers = posChunks[index].Split(separator, StringSplitOptions.RemoveEmptyEntries);
		// The box starts as the first four numbers and then widens to the smallest lefts and tops
		// and the largest rights and bottoms across every group in the chunk.
		int[] box = new int[4];
		for (int m = 0; m < 4; m++)
		{
			box[m] = int.Parse(numbers[m]);
		}
		int boxCount = numbers.Length / 4;
		for (int n = 0; n < boxCount; n++)
		{
			if (int.Parse(numbers[4 * n]) < box[0])
			{
				box[0] = int.Parse(numbers[4 * n]);
			}
			if (int.Parse(numbers[4 * n + 1]) < box[1])
			{
				box[1] = int.Parse(numbers[4 * n + 1]);
			}
			if (int.Parse(numbers[4 * n + 2]) > box[2])
			{
				box[2] = int.Parse(numbers[4 * n + 2]);
			}
			if (int.Parse(numbers[4 * n + 3]) > box[3])
			{
				box[3] = int.Parse(numbers[4 * n + 3]);
			}
		}
		// Clamping keeps the crop inside the texture.
		box[0] = Mathf.Clamp(box[0], 0, sourceSprite.texture.width);
		box[1] = Mathf.Clamp(box[1], 0, sourceSprite.texture.height);
		box[2] = Mathf.Clamp(box[2], 0, sourceSprite.texture.width);
		box[3] = Mathf.Clamp(box[3], 0, sourceSprite.texture.height);
		Texture2D texture2D = new Texture2D(box[2] - box[0], box[3] - box[1]);
		// GetPixels counts rows from the bottom, so the top edge is flipped. A box from (10,20) to
		// (110,60) on a 500-high texture reads 100 by 40 pixels starting at (10, 440).
		Color[] pixels = sourceSprite.texture.GetPixels(box[0], sourceSprite.texture.height - box[3], box[2] - box[0], box[3] - box[1]);
		texture2D.SetPixels(pixels);
		texture2D.Apply();
		// Wide crops are capped at 624 wide and at most 118 high; tall crops are capped at 118
		// high with the width following the aspect ratio. A 1000 by 100 crop shows at 624 by 62.4,
		// and a 300 by 50 crop stays 300 by 50.
		float aspect = (float)texture2D.width / (float)texture2D.height;
		if (aspect >= 1f)
		{
			float width = Mathf.Clamp(texture2D.width, 0, 624);
			proofreadingImage.GetComponent<RectTransform>().sizeDelta = new Vector2(width, Mathf.Clamp(width / aspect, 0f, 118f));
		}
		else
		{
			float height = Mathf.Clamp(texture2D.height, 0, 118);
			proofreadingImage.GetComponent<RectTransform>().sizeDelta = new Vector2(height * aspect, height);
		}
		proofreadingImage.GetComponent<Image>().sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), new Vector2(0.5f, 1f));
		// The text lines are grouped the same way as the positions, and each chunk is joined with
		// newlines with the trailing newline cut off.
		string[] textChunks = new string[Mathf.CeilToInt((float)content.Length / (float)line)];
		int textRest = content.Length % line;
		if (textRest == 0)
		{
			for (int i = 0; i < textChunks.Length; i++)
			{
				for (int j = 0; j < line; j++)
				{
					textChunks[i] += content[i * line + j] + "\n";
				}
				textChunks[i] = textChunks[i].Substring(0, textChunks[i].Length - 1);
			}
		}
		else
		{
			for (int k = 0; k < textChunks.Length - 1; k++)
			{
				for (int l = 0; l < line; l++)
				{
					textChunks[k] += content[k * line + l] + "\n";
				}
				textChunks[k] = textChunks[k].Substring(0, textChunks[k].Length - 1);
			}
			for (int left = textRest; left > 0; left--)
			{
				textChunks[textChunks.Length - 1] += content[content.Length - left] + "\n";
			}
			textChunks[textChunks.Length - 1] = textChunks[textChunks.Length - 1].Substring(0, textChunks[textChunks.Length - 1].Length - 1);
		}
		// An index beyond the text's chunks leaves the edit field empty and highlights nothing.
		if (textChunks.Length > index)
		{
			proofreadingInputField.text = textChunks[index];
			int sameCount = 0;
			string upToChunk = string.Empty;
			for (int i = 0; i < index + 1; i++)
			{
				upToChunk = upToChunk + textChunks[i] + "\n";
			}
			UnityEngine.Debug.Log("原文本：" + upToChunk);
			string[] chunkSeparator = new string[1]
			{
				textChunks[index]
			};
			string[] pieces = upToChunk.Split(chunkSeparator, StringSplitOptions.None);
			for (int i = 0; i < pieces.Length; i++)
			{
				UnityEngine.Debug.Log(pieces[i]);
			}
			// The text up to this chunk splits around each occurrence of it, so the number of
			// pieces minus two counts the earlier occurrences and selects which one GetIndex
			// locates in the text.
			sameCount = pieces.Length - 2;
			UnityEngine.Debug.Log("相同文本个数:" + sameCount);
			string fieldText = ImageManager._instance.TextField.text;
			// For multi-line chunks, runs of blank lines are collapsed so the text matches the
			// chunk, which was built from non-empty lines. The collapsed text is what gets written
			// back to the field.
			if (line != 1)
			{
				while (fieldText.Contains("\n\n"))
				{
					fieldText = fieldText.Replace("\n\n", "\n");
				}
			}
			int start = GetIndex(fieldText, textChunks[index], sameCount);
			string highlighted = fieldText.Remove(start, textChunks[index].Length);
			highlighted = highlighted.Insert(start, "<color=red>" + textChunks[index] + "</color>");
			ImageManager._instance.TextField.text = highlighted;
		}
		else
		{
			proofreadingInputField.text = string.Empty;
		}
	}

	/// <summary>
	/// Regroups the current text, which still carries the highlight tags, in the same way. The tags
	/// sit on the first and last line of the highlighted chunk, so the chunk at proofreadingIndex
	/// includes them. Replacing it with the edited text wrapped in new tags therefore leaves one
	/// highlighted span. Every identical occurrence of that chunk is replaced.
	/// </summary>
	private void OnProofreadingReplaceBtnDown()
	{
		char[] separator = new char[1]
		{
			'\n'
		};
		string[] lines = ImageManager._instance.TextField.text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
		string[] chunks = new string[Mathf.CeilToInt((float)lines.Length / (float)line)];
		int rest = lines.Length % line;
		if (rest == 0)
		{
			for (int i = 0; i < chunks.Length; i++)
			{
				for (int j = 0; j < line; j++)
				{
					chunks[i] += lines[i * line + j] + "\n";
				}
				chunks[i] = chunks[i].Substring(0, chunks[i].Length - 1);
				UnityEngine.Debug.Log(chunks[i]);
			}
		}
		else
		{
			for (int k = 0; k < chunks.Length - 1; k++)
			{
				for (int l = 0; l < line; l++)
				{
					chunks[k] += lines[k * line + l] + "\n";
				}
				chunks[k] = chunks[k].Substring(0, chunks[k].Length - 1);
			}
			for (int left = rest; left > 0; left--)
			{
				chunks[chunks.Length - 1] += lines[lines.Length - left] + "\n";
			}
			chunks[chunks.Length - 1] = chunks[chunks.Length - 1].Substring(0, chunks[chunks.Length - 1].Length - 1);
		}
		ImageManager._instance.TextField.text = ImageManager._instance.TextField.text.Replace(chunks[proofreadingIndex], "<color=red>" + proofreadingInputField.text + "</color>");
	}

	/// <summary>
	/// Locks the other tools and resets both search cursors so Find Next starts at the first match.
	/// </summary>
	private void SearchAndReplace()
	{
		ButtonManager.Instance().SetInteractableOnProofreadingOrSearchOrDelete(interactable: false);
		findNextIndex = 0;
		Nextindex = 0;
		FindAndReplacePanel.SetActive(value: true);
	}

	/// <summary>
	/// Removes every item listed in itemToDelete: the scene object, its Item&lt;id&gt; cache folder
	/// and export file, and its place in FirstPageManager's recognized and pending lists. It then
	/// repairs the selection, clears all page state when no pages remain, and empties the list.
	/// </summary>
	public void SureToDelete()
	{
		ButtonManager.Instance().SetInteractableOnProofreadingOrSearchOrDelete(interactable: true);
		deleteToast.SetActive(value: false);
		for (int i = 0; i < itemToDelete.Count; i++)
		{
			// GameObject.Find searches the whole scene by name, so item names must be unique.
			GameObject gameObject = GameObject.Find(itemToDelete[i]);
			// Detaching first makes content.childCount drop at once, because Destroy only takes
			// effect at the end of the frame; the sizes and page counts below depend on it.
			gameObject.transform.parent = null;
			UnityEngine.Object.Destroy(gameObject);
			UnityEngine.Debug.Log("销毁：" + gameObject.name);
			// The id is the text after the first underscore: "Item_12" gives 12.
			int id = int.Parse(itemToDelete[i].Substring(itemToDelete[i].IndexOf("_") + 1));
			DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath + "/Item" + id);
			if (directoryInfo.Exists)
			{
				UpdateManager._instance.deleteDirs(directoryInfo);
			}
			FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/PutOut/Item" + id + ".txt");
			if (fileInfo.Exists)
			{
				fileInfo.Delete();
			}
			if (FirstPageManager._instance.hasIdentifyItem.Contains(itemToDelete[i]))
			{
				FirstPageManager._instance.hasIdentifyItem.Remove(itemToDelete[i]);
				// Keeps the progress counters consistent. An already recognized item lowers the
				// done count, and the total becomes pending plus done. When nothing is pending,
				// the progress bar is hidden and recognition is marked finished.
				FirstPageManager._instance.hasIdentifyCount--;
			}
			FirstPageManager._instance.ToIdentifyItem = FileManager.Instance().RemoveItem(FirstPageManager._instance.ToIdentifyItem, itemToDelete[i]);
			if (slider.activeInHierarchy)
			{
				if (FirstPageManager._instance.ToIdentifyItem.Count > 0)
				{
					FirstPageManager._instance.toIdentifyCount = FirstPageManager._instance.ToIdentifyItem.Count + FirstPageManager._instance.hasIdentifyCount;
					sliderValuePage.text = FirstPageManager._instance.hasIdentifyCount + "/" + FirstPageManager._instance.toIdentifyCount;
					UnityEngine.Debug.Log(sliderValuePage.text);
				}
				else
				{
					slider.SetActive(value: false);
					FirstPageManager._instance.NotClickToOCR = false;
					ButtonManager.Instance().SetInteractableOnDeleteAll();
					_instance.slider.SetActive(value: false);
				}
			}
			// Content is sized one slot larger than the remaining items, at FirstPageManager's
			// item width.
			float contentSize = (content.childCount + 1) * FirstPageManager._instance.imageItemWidth;
			content.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0f, contentSize);
		}
		PagePanel.SetActive(value: true);
		foreach (Transform item in content.transform)
		{
			// Restoring the toggle group brings back single selection after multi-select delete
			// mode.
			item.Find("Toggle").GetComponent<Toggle>().group = content.GetComponent<ToggleGroup>();
			item.Find("Toggle/delete_bg").gameObject.SetActive(value: false);
		}
		ToDelete = false;
		// If the open page survived, the page number and the name line with the page total are
		// refreshed and the page is reselected.
		if (!itemToDelete.Contains(ImageManager._instance.selectImageItemIndex) && ImageManager._instance.selectImageItemIndex != string.Empty)
		{
			for (int j = 0; j < content.childCount; j++)
			{
				if (content.GetChild(j).name == ImageManager._instance.selectImageItemIndex)
				{
					pageInputField.text = (j + 1).ToString();
				}
			}
			selectFileName.text = content.Find(ImageManager._instance.selectImageItemIndex).Find("Toggle").GetComponent<ClickImageDown>().path + "     一共 " + content.childCount + " 页";
			content.transform.Find(ImageManager._instance.selectImageItemIndex).Find("Toggle").GetComponent<Toggle>().isOn = true;
		}
		else
		{
			UnityEngine.Debug.Log("包括");
			// With no pages left, every piece of ImageManager's page state is reset and the empty
			// image gets the default 400 by 536 size.
			if (content.childCount == 0)
			{
				pageInputField.text = string.Empty;
				ImageManager._instance.selectImageItemIndex = string.Empty;
				ImageManager._instance.selectImagePath = string.Empty;
				ImageManager._instance.TextField.text = string.Empty;
				ImageManager._instance.fileImage.GetComponent<Image>().sprite = null;
				ImageManager._instance.smallImage.sprite = null;
				ImageManager._instance.smallImage.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 536f);
				ImageManager._instance.SelectText = string.Empty;
				ImageManager._instance.PicRealIndex = new int[0];
				ImageManager._instance.subTexture = null;
				ImageManager._instance.SubPic = null;
				ImageManager._instance.subPicCount = 0;
				ImageManager._instance.ImageDetail.Clear();
				while (ImageManager._instance.fileImages.Count > 0)
				{
					GameObject obj = ImageManager._instance.fileImages.Dequeue();
					UnityEngine.Object.Destroy(obj);
				}
				ImageManager._instance.SelectPicNum = -1;
				selectFileName.text = string.Empty;
				ButtonManager.Instance().SetInteractableOnDeleteAll();
				ImageManager._instance.RevokeStack.Clear();
				ImageManager._instance.ReStoreStack.Clear();
				ImageManager._instance.ImageToTextFinish = false;
				lastStr = string.Empty;
				itemToDelete.Clear();
				return;
			}
			// Otherwise the page after the deleted one is tried first, then the one before it,
			// then the first remaining item. With Item_4 deleted, Item_5 is chosen if it exists,
			// else Item_3.
			int selectedId = int.Parse(ImageManager._instance.selectImageItemIndex.Substring(ImageManager._instance.selectImageItemIndex.IndexOf("_") + 1));
			UnityEngine.Debug.Log(selectedId);
			ImageManager._instance.selectImageItemIndex = "Item_" + (selectedId + 1);
			ImageManager._instance.SelectPicNum = -1;
			Transform transform = content.transform.Find(ImageManager._instance.selectImageItemIndex);
			if (transform == null)
			{
				ImageManager._instance.selectImageItemIndex = "Item_" + (selectedId - 1);
				transform = content.transform.Find(ImageManager._instance.selectImageItemIndex);
			}
			if (transform == null)
			{
				ImageManager._instance.selectImageItemIndex = content.GetChild(0).name;
				transform = content.transform.Find(ImageManager._instance.selectImageItemIndex);
			}
			transform.Find("Toggle").GetComponent<Toggle>().isOn = true;
		}
		itemToDelete.Clear();
		UnityEngine.Debug.Log(itemToDelete.Count);
	}

	/// <summary>
	/// Undo. ReportOperation is cleared before the text is set. Popped states move onto the redo
	/// stack, and states equal to the text on screen are skipped so a click changes something when
	/// it can. With the stack A, B, B (top last) and B showing, both Bs are popped and A is
	/// applied, leaving B, B, A on the redo stack.
	/// </summary>
	private void RevokeBtnDown()
	{
		ImageManager._instance.ReportOperation = false;
		if (ImageManager._instance.RevokeStack.Count > 0)
		{
			lastStr = ImageManager._instance.RevokeStack.Pop();
			ImageManager._instance.ReStoreStack.Push(lastStr);
			UnityEngine.Debug.Log(lastStr + "," + ImageManager._instance.RevokeStack.Count);
			while (ImageManager._instance.TextField.text == lastStr && ImageManager._instance.RevokeStack.Count > 0)
			{
				UnityEngine.Debug.Log("while");
				lastStr = ImageManager._instance.RevokeStack.Pop();
				ImageManager._instance.ReStoreStack.Push(lastStr);
				UnityEngine.Debug.Log(lastStr + "," + ImageManager._instance.RevokeStack.Count);
			}
			ImageManager._instance.TextField.text = lastStr;
			ButtonManager.Instance().Setinteractable(_instance.editList_RestoreBtn, interactable: true);
			RestoreBtn.interactable = true;
			// The undo buttons disable once the stack is empty.
			if (ImageManager._instance.RevokeStack.Count <= 0)
			{
				ButtonManager.Instance().Setinteractable(_instance.editList_RevokeBtn, interactable: false);
				RevokeBtn.interactable = false;
			}
		}
	}

	/// <summary>
	/// Redo, mirroring RevokeBtnDown: states move back onto the undo stack, states equal to the
	/// current text are skipped, and the redo buttons disable when the stack empties. Continuing
	/// the undo example, redo pops A, skips it because it matches the text, and applies B.
	/// </summary>
	private void ReStoreDown()
	{
		ImageManager._instance.ReportOperation = false;
		lastStr = string.Empty;
		if (ImageManager._instance.ReStoreStack.Count > 0)
		{
			ButtonManager.Instance().Setinteractable(editList_RevokeBtn, interactable: true);
			RevokeBtn.interactable = true;
			string text = ImageManager._instance.ReStoreStack.Pop();
			ImageManager._instance.RevokeStack.Push(text);
			while (text == ImageManager._instance.TextField.text && ImageManager._instance.ReStoreStack.Count > 0)
			{
				UnityEngine.Debug.Log("while");
				text = ImageManager._instance.ReStoreStack.Pop();
				ImageManager._instance.RevokeStack.Push(text);
			}
			ImageManager._instance.TextField.text = text;
			if (ImageManager._instance.ReStoreStack.Count <= 0)
			{
				ButtonManager.Instance().Setinteractable(_instance.editList_RestoreBtn, interactable: false);
				RestoreBtn.interactable = false;
			}
		}
	}

	/// <summary>
	/// Returns the absolute offset of the zero-based count-th occurrence of findStr in oldStr. It
	/// keeps the original string in text, adds each relative hit to a running offset and re-slices
	/// the original after each hit. For "abXabYab", "ab", count 1: the first hit is at 0, the rest
	/// is "XabYab", and the next hit adds 1 + 2, giving 3. count must be below the number of
	/// occurrences.
	/// </summary>
	private int GetIndex(string oldStr, string findStr, int count)
	{
		int found = 0;
		int index = 0;
		string original = oldStr;
		for (; found <= count; found++)
		{
			index = ((found != 0) ? (index + (oldStr.IndexOf(findStr) + findStr.Length)) : (index + oldStr.IndexOf(findStr)));
			oldStr = original.Substring(index + findStr.Length);
		}
		return index;
	}

	/// <summary>
	/// Fills the OpenFileName structure for DllScript.GetSaveFileName. It sets the structure's
	/// marshaled size, the owner window, a filter whose name and pattern pairs are separated by
	/// null characters, and fixed buffers of 1024 and 64 characters whose lengths are passed as the
	/// maxima. The dialog writes the chosen path into file, which the exports split at the first
	/// null.
	/// </summary>
	private void InitSaveFileName()
	{
		Saveofn = default(OpenFileName);
		Saveofn.structSize = Marshal.SizeOf(Saveofn);
		Saveofn.dlgOwner = DllScript.GetForegroundWindow();
		Saveofn.filter = "word文件(*.doc;*.docx)\0*.doc;*.docx\0";
		Saveofn.file = new string(new char[1024]);
		Saveofn.maxFile = Saveofn.file.Length;
		Saveofn.fileTitle = new string(new char[64]);
		Saveofn.maxFileTitle = Saveofn.fileTitle.Length;
		Saveofn.initialDir = "C:\\";
		Saveofn.title = "保存word文件";
		Saveofn.defExt = "WORD";
		Saveofn.flags = 530440;
	}

	/// <summary>
	/// Handles all per-frame input: the right-click context menu, closing dropdowns on a left
	/// click, paging with the arrow keys, Ctrl+S, Ctrl+Z and Ctrl+Y, wheel zoom, and the strip and
	/// arrow states that follow the page count.
	/// </summary>
	private void Update()
	{
		// Ctrl+Z sets KeyTime to 0.5 and Keybool to false. The clamp here cuts the countdown to at
		// most 0.01 on its first pass, so undo is re-armed after one or two frames.
		if (KeyTime > 0f && !Keybool)
		{
			KeyTime -= Time.deltaTime;
			KeyTime = Mathf.Clamp(KeyTime, 0f, 0.01f);
			if (KeyTime == 0f)
			{
				Keybool = true;
			}
		}
		// The old context menu is removed first. A physics ray then finds the thumbnail under the
		// cursor by matching the collider's name against the item names, so thumbnails need
		// colliders named like their items. The new menu is parented to the page at the hit point.
		if (Input.GetMouseButtonDown(1) && RightDownCanInstantiate)
		{
			if (RightMouseButtonlist != null)
			{
				UnityEngine.Object.Destroy(RightMouseButtonlist);
			}
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo))
			{
				UnityEngine.Debug.Log(hitInfo.collider.name);
				foreach (Transform item in content.transform)
				{
					if (hitInfo.collider.name == item.name)
					{
						rightMouseBtnToDelete = hitInfo.collider.name;
						UnityEngine.Debug.Log(hitInfo.point);
						RightMouseButtonlist = UnityEngine.Object.Instantiate(RightMouseButtonList, hitInfo.point, Quaternion.Euler(0f, 0f, 0f), secondPage.transform);
					}
				}
				ImageManager._instance.ListCanHide = true;
			}
		}
		else if (Input.GetMouseButtonDown(0) && RightMouseButtonlist != null && ImageManager._instance.ListCanHide)
		{
			UnityEngine.Debug.Log("Destroy");
			UnityEngine.Object.Destroy(RightMouseButtonlist);
		}
		// Any left click while ListCanHide is set closes every open dropdown.
		if (Input.GetMouseButtonDown(0) && ImageManager._instance.ListCanHide)
		{
			if (putOutList.activeInHierarchy)
			{
				putOutList.SetActive(false);
			}
			if (historys.activeInHierarchy)
			{
				historys.SetActive(false);
			}
			if (lastList != null && lastList.activeInHierarchy)
			{
				lastList.SetActive(false);
			}
			if (formulaList.activeInHierarchy)
			{
				formulaList.SetActive(false);
			}
		}
		// Paging by keys steps the page like the arrow buttons, but the scrollbar gets 1 minus the
		// same ratio: with 10 pages, page 3 gives 1 - 0.2 = 0.8.
		if (Input.GetKeyDown(KeyCode.DownArrow) && UpAndDownArrow)
		{
			pageInputField.text = Mathf.Clamp(int.Parse(pageInputField.text) + 1, 1, content.childCount).ToString();
			float pageCount = _instance.content.childCount;
			_instance.ImageItemBar.value = 1f - ((int.Parse(pageInputField.text) < pageCount / 2f) ? ((int.Parse(pageInputField.text) - 1) / pageCount) : ((int.Parse(pageInputField.text) + 1) / pageCount));
		}
		if (Input.GetKeyDown(KeyCode.UpArrow) && UpAndDownArrow)
		{
			pageInputField.text = Mathf.Clamp(int.Parse(pageInputField.text) - 1, 1, content.childCount).ToString();
			float pageCount = _instance.content.childCount;
			_instance.ImageItemBar.value = 1f - ((int.Parse(pageInputField.text) < pageCount / 2f) ? ((int.Parse(pageInputField.text) - 1) / pageCount) : ((int.Parse(pageInputField.text) + 1) / pageCount));
		}
		// Ctrl+S saves at any time. Undo and redo keys are ignored while the proofreading or find
		// panel is open.
		if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.S))
		{
			SaveFile();
		}
		if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z) && !proofreadingPanel.activeInHierarchy && !FindAndReplacePanel.activeInHierarchy && Keybool)
		{
			Keybool = false;
			KeyTime = 0.5f;
			RevokeBtnDown();
		}
		// Redo has no key throttle.
		if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Y) && !proofreadingPanel.activeInHierarchy && !FindAndReplacePanel.activeInHierarchy)
		{
			ReStoreDown();
		}
		// Wheel zoom only works while ImageManager.ToScale is set.
		if (Input.GetAxis("Mouse ScrollWheel") < 0f && ImageManager._instance.ToScale)
		{
			ToSmall();
		}
		else if (Input.GetAxis("Mouse ScrollWheel") > 0f && ImageManager._instance.ToScale)
		{
			ToLarge();
		}
		// With at least one page, the middle add button is hidden and the left panel is shown
		// except during an in-window capture. The Open button appears only with more than one page
		// and while the strip layout is active.
		if (content.childCount >= 1)
		{
			if (deleteIDCtrl)
			{
				StartCoroutine(RefreshIDCount());
				deleteIDCtrl = false;
			}
			MiddleAdd.gameObject.SetActive(value: false);
			if (CaptureTure)
			{
				LeftPanel.gameObject.SetActive(value: false);
				CaptureTureBuffer = CaptureTure;
			}
			else
			{
				LeftPanel.gameObject.SetActive(value: true);
				CaptureTureBuffer = CaptureTure;
			}
			if (content.childCount > 1)
			{
				OpenBtn.gameObject.SetActive(value: true);
				if (IsOpen && OpenBtn.gameObject.activeInHierarchy)
				{
					IsOpenBuffer = IsOpen;
					OpenBtn.gameObject.SetActive(value: true);
				}
				else
				{
					IsOpenBuffer = IsOpen;
					OpenBtn.transform.Find("Image").gameObject.SetActive(value: false);
					OpenBtn.gameObject.SetActive(value: false);
				}
			}
		}
		// The arrow buttons follow the page number: both off with one page or none, only the right
		// one on page 1, only the left one on the last page, otherwise both on. Each write happens
		// only when the state differs.
		if (content.childCount <= 1)
		{
			if (leftArrow.interactable || rightArrow.interactable)
			{
				leftArrow.interactable = false;
				rightArrow.interactable = false;
			}
			if (lastPage.interactable || nextPage.interactable)
			{
				lastPage.interactable = false;
				nextPage.interactable = false;
			}
		}
		else if (pageInputField.text == "1")
		{
			if (leftArrow.interactable || !rightArrow.interactable)
			{
				leftArrow.interactable = false;
				rightArrow.interactable = true;
			}
		}
		else if (pageInputField.text == content.childCount.ToString())
		{
			if (!leftArrow.interactable || rightArrow.interactable)
			{
				leftArrow.interactable = true;
				rightArrow.interactable = false;
			}
		}
		else if (!leftArrow.interactable || !rightArrow.interactable)
		{
			leftArrow.interactable = true;
			rightArrow.interactable = true;
		}
	}

	/// <summary>
	/// Zooms out by 0.1 while a page image is shown and the scale is at least 1.1. Reaching 1.1 or
	/// below pins scaleValue to 0 and disables the button; otherwise both buttons are enabled and
	/// scaleValue follows the scale, so 1.5 gives 0.25.
	/// </summary>
	private void ToSmall()
	{
		if (!(ImageManager._instance.smallImage.sprite != null) || !(ImageManager._instance.smallImage_Content.localScale.x >= 1.1f))
		{
			return;
		}
		RectTransform smallImage_Content = ImageManager._instance.smallImage_Content;
		smallImage_Content.localScale -= new Vector3(0.1f, 0.1f, 0.1f);
		if (ImageManager._instance.smallImage_Content.localScale.x <= 1.1f)
		{
			scaleValue = 0f;
			smaller.interactable = false;
			return;
		}
		if (!smaller.interactable)
		{
			smaller.interactable = true;
		}
		if (!larger.interactable)
		{
			larger.interactable = true;
		}
		scaleValue = (ImageManager._instance.smallImage_Content.localScale.x - 1f) / 2f;
	}

	/// <summary>
	/// Zooms in by 0.1. At 2.9 or above scaleValue is pinned to 1 and the button disabled, so the
	/// usable range runs from about 1.0 to 3.0.
	/// </summary>
	private void ToLarge()
	{
		if (!(ImageManager._instance.smallImage.sprite != null) || !(ImageManager._instance.smallImage_Content.localScale.x <= 2.9f))
		{
			return;
		}
		RectTransform smallImage_Content = ImageManager._instance.smallImage_Content;
		smallImage_Content.localScale += new Vector3(0.1f, 0.1f, 0.1f);
		if (ImageManager._instance.smallImage_Content.localScale.x >= 2.9f)
		{
			scaleValue = 1f;
			larger.interactable = false;
			return;
		}
		if (!smaller.interactable)
		{
			smaller.interactable = true;
		}
		if (!larger.interactable)
		{
			larger.interactable = true;
		}
		scaleValue = (ImageManager._instance.smallImage_Content.localScale.x - 1f) / 2f;
	}

	/// <summary>
	/// Moves the right panel's left anchor further left so the panel takes more of the width, and
	/// shows the retract button.
	/// </summary>
	private void OnPackBtnDown()
	{
		rightPanel.anchorMin = new Vector2(0.1514f, 0f);
		retractBtn.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Restores the anchor and hides the retract button. In-window formula capture and drawing call
	/// it before they start.
	/// </summary>
	private void OnRetractBtnDown()
	{
		rightPanel.anchorMin = new Vector2(0.5757f, 0f);
		retractBtn.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Shows the capture container and the tutorial, then steps frames every 0.1 s. After the last
	/// frame it shows the first frame again and resets the counter, so the loop condition stays
	/// true and the animation repeats until the panel goes inactive. With a single frame the loop
	/// never runs.
	/// </summary>
	private IEnumerator ToTutorial_formula()
	{
		CapturePanel.transform.parent.gameObject.SetActive(value: true);
		TutorialPanel.SetActive(value: true);
		int count = 0;
		TutorialPanel_Image.sprite = TutorialPanel_Images[count];
		while (count < TutorialPanel_Images.Length - 1 && TutorialPanel.activeInHierarchy)
		{
			yield return new WaitForSeconds(0.1f);
			count++;
			TutorialPanel_Image.sprite = TutorialPanel_Images[count];
			if (count >= TutorialPanel_Images.Length - 1)
			{
				yield return new WaitForSeconds(0.1f);
				count = 0;
				TutorialPanel_Image.sprite = TutorialPanel_Images[count];
			}
		}
		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// Same frame loop for the drawing tutorial; its caller has already shown the panel.
	/// </summary>
	private IEnumerator ToTutorial_Draw()
	{
		int count = 0;
		DrawTutorialImage.sprite = DrawTutorialPanel_Images[count];
		while (count < DrawTutorialPanel_Images.Length - 1 && drawTutorialPanel.activeInHierarchy)
		{
			yield return new WaitForSeconds(0.1f);
			count++;
			DrawTutorialImage.sprite = DrawTutorialPanel_Images[count];
			if (count >= DrawTutorialPanel_Images.Length - 1)
			{
				yield return new WaitForSeconds(0.1f);
				count = 0;
				DrawTutorialImage.sprite = DrawTutorialPanel_Images[count];
			}
		}
		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// Writes the selected page in two forms: a byte record for export and a Result object with the
	/// text, picture rows, positions and textures. Nothing happens while no page is selected.
	/// SortPic runs first so the picture bytes and textures are in row order.
	/// </summary>
	public void SaveFile()
	{
		SortPic();
		if (ImageManager._instance.SelectPicNum != -1)
		{
			// The item is found by name from SelectPicNum, so the name and the number must agree;
			// its layout list is cleared before it is rebuilt.
			ClickImageDown component = content.transform.Find("Item_" + ImageManager._instance.SelectPicNum + "/Toggle").GetComponent<ClickImageDown>();
			component.result.imageDetail = string.Empty;
			result = new Result();
			ImageManager._instance.SelectText = ImageManager._instance.TextField.text;
			string layout = string.Empty;
			// Each ImageDetail entry becomes "Pictures," or "Character,", mirrored into the item's
			// result so both hold the same layout list.
			for (int i = 0; i < ImageManager._instance.ImageDetail.Count; i++)
			{
				if (ImageManager._instance.ImageDetail[i] != "Pictures")
				{
					layout += "Character,";
					component.result.imageDetail += "Character,";
				}
				else
				{
					layout += "Pictures,";
					component.result.imageDetail += "Pictures,";
				}
			}
			// The record is the layout list, the marker "textByte", the text, then for each
			// sub-picture "SubTexture" followed by its row index, width, height, byte length and
			// Base64 data, comma-separated. Example: a page with one text line and one 200 by 100
			// picture on row 1 gives
			// "Character,Pictures,textByte<text>SubTexture1,200,100,<length>,<base64>". AllPutOut
			// splits on the same markers, so changing them on one side alone breaks the export.
			byte[] textBytes = Encoding.Default.GetBytes(layout + "textByte" + ImageManager._instance.TextField.text);
			byte[] record;
			// With pictures, the text bytes and the picture bytes are copied into one buffer;
			// without them, the buffer holds only the text bytes.
			if (ImageManager._instance.subPicCount > 0)
			{
				string pictures = string.Empty;
				for (int j = 0; j < ImageManager._instance.subPicCount; j++)
				{
					pictures = pictures + "SubTexture" + picRealIndex_Y[j] + "," + picTexture[j].width + "," + picTexture[j].height + "," + SubPicToSort[j].Length + "," + Convert.ToBase64String(SubPicToSort[j]);
				}
				byte[] pictureBytes = Encoding.Default.GetBytes(pictures);
				record = new byte[textBytes.Length + pictureBytes.Length];
				for (int k = 0; k < textBytes.Length; k++)
				{
					record[k] = textBytes[k];
				}
				for (int l = 0; l < pictureBytes.Length; l++)
				{
					record[textBytes.Length + l] = pictureBytes[l];
				}
			}
			else
			{
				record = new byte[textBytes.Length];
				for (int m = 0; m < textBytes.Length; m++)
				{
					record[m] = textBytes[m];
				}
			}
			// The byte record is written on every save.
			FileManager.Instance().WriteOCRDataToFile(ImageManager._instance.SelectPicNum, record);
			result.text = ImageManager._instance.TextField.text;
			result.PicRealIndex = ImageManager._instance.PicRealIndex;
			result.PicRealPos_X = ImageManager._instance.PicRealPos_X;
			result.textures = ImageManager._instance.subTexture;
			// The Result is written only when its JSON file already exists or when the layout list
			// is non-empty.
			FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/Item" + ImageManager._instance.SelectPicNum + "/Item" + ImageManager._instance.SelectPicNum + ".json");
			if (fileInfo.Exists)
			{
				UnityEngine.Debug.Log("覆盖" + ImageManager._instance.SelectPicNum);
				FileManager.Instance().WriteOCRDataToFile(ImageManager._instance.SelectPicNum, result);
			}
			else if (layout != string.Empty)
			{
				UnityEngine.Debug.Log("增加" + ImageManager._instance.SelectPicNum);
				FileManager.Instance().WriteOCRDataToFile(ImageManager._instance.SelectPicNum, result);
			}
		}
	}

	/// <summary>
	/// Shows the export dropdown as the current list and saves the page, so either export sees the
	/// latest text.
	/// </summary>
	private void PutOutFile()
	{
		LoadManager._instance.AddBuryingPoint("ExportFile");
		if (lastList != null)
		{
			lastList.SetActive(false);
		}
		lastList = outPutList;
		lastList.SetActive(true);
		ImageManager._instance.ListCanHide = true;
		SaveFile();
	}

	/// <summary>
	/// Copies the sub-pictures with their row and horizontal positions into this class's arrays and
	/// reorders them pairwise. A later picture whose row index is at most 3 greater than the
	/// earlier one's, and which sits further left, is swapped ahead: rows 5 and 5 at x 300 and 100
	/// become x 100 then 300. With one picture or none the sorting is skipped.
	/// </summary>
	public void SortPic()
	{
		SubPicToSort.Clear();
		if (ImageManager._instance.subPicCount > 0)
		{
			for (int i = 0; i < ImageManager._instance.SubPic.Count; i++)
			{
				SubPicToSort.Add(i, ImageManager._instance.SubPic[i]);
			}
			picTexture = new Texture2D[ImageManager._instance.subPicCount];
			picRealIndex_Y = new int[ImageManager._instance.subPicCount];
			PicRealPos_X = new int[ImageManager._instance.subPicCount];
			for (int j = 0; j < picTexture.Length; j++)
			{
				picTexture[j] = ImageManager._instance.subTexture[j];
				picRealIndex_Y[j] = ImageManager._instance.PicRealIndex[j];
				PicRealPos_X[j] = ImageManager._instance.PicRealPos_X[j];
			}
			if (ImageManager._instance.subPicCount <= 1)
			{
				return;
			}
			for (int k = 0; k < picRealIndex_Y.Length - 1; k++)
			{
				for (int l = k + 1; l < picRealIndex_Y.Length; l++)
				{
					if (picRealIndex_Y[l] <= picRealIndex_Y[k] + 3 && PicRealPos_X[k] > PicRealPos_X[l])
					{
						UnityEngine.Debug.Log("排序----------------");
						byte[] swapBytes = SubPicToSort[k];
						SubPicToSort[k] = SubPicToSort[l];
						SubPicToSort[l] = swapBytes;
						Texture2D swapTexture = picTexture[k];
						picTexture[k] = picTexture[l];
						picTexture[l] = swapTexture;
						int swapRow = picRealIndex_Y[k];
						picRealIndex_Y[k] = picRealIndex_Y[l];
						picRealIndex_Y[l] = swapRow;
						int swapX = PicRealPos_X[k];
						PicRealPos_X[k] = PicRealPos_X[l];
						PicRealPos_X[l] = swapX;
					}
				}
			}
		}
	}

	/// <summary>
	/// Does nothing if the toast is already visible. Otherwise it shows the shared mask and slides
	/// the toast in from y = -944 over half a second with iTween.
	/// </summary>
	public void ShowToast(GameObject obj)
	{
		if (!obj.activeInHierarchy)
		{
			ImageManager._instance.MaskToast.SetActive(value: true);
			obj.SetActive(value: true);
			iTween.MoveFrom(obj, iTween.Hash("y", -944, "time", 0.5f));
		}
	}

	/// <summary>
	/// Hides the shared mask and the toast together.
	/// </summary>
	public void HideToast(GameObject obj)
	{
		ImageManager._instance.MaskToast.SetActive(value: false);
		obj.SetActive(value: false);
	}

	/// <summary>
	/// Builds one Word document from every record file in the PutOut folder, in page order (the
	/// files are sorted by name length, then name), loading each through WWW and yielding once per
	/// file. Each record splits at "textByte" into the layout list and the rest. The rest splits at "SubTexture" into the text,
	/// whose lines become paragraphs, and picture records of row, width, height, length and Base64
	/// data. Once every file is read, the save dialog picks the target file.
	/// </summary>
	private IEnumerator AllPutOut()
	{
		UnityEngine.Debug.Log("AllPutOut");
		lastList.SetActive(value: false);
		NPOI.XWPF.UserModel.XWPFDocument doc = new NPOI.XWPF.UserModel.XWPFDocument();
		DirectoryInfo folder = new DirectoryInfo(Application.persistentDataPath + "/PutOut");
		FileInfo[] files = folder.GetFiles();
		Array.Sort(files, (FileInfo a, FileInfo b) => (a.Name.Length != b.Name.Length) ? (a.Name.Length - b.Name.Length) : string.CompareOrdinal(a.Name, b.Name));
		int i = 0;
		while (i < files.Length)
		{
			WWW www = new WWW(files[i].FullName);
			yield return www;
			if (www.isDone && www.error == null)
			{
				string fileText = Encoding.Default.GetString(www.bytes);
				string[] parts = fileText.Split(new string[1]
				{
					"textByte"
				}, StringSplitOptions.RemoveEmptyEntries);
				// A record with nothing after "textByte", a page whose text was cleared, adds nothing.
				if (parts.Length > 1)
				{
					List<string> layout = new List<string>();
					Dictionary<int, byte[]> pictures = new Dictionary<int, byte[]>();
					string[] layoutParts = parts[0].Split(',');
					foreach (string text in layoutParts)
					{
						if (text != string.Empty)
						{
							layout.Add(text);
							UnityEngine.Debug.Log(text);
						}
					}
					string[] chunks = parts[1].Split(new string[1]
					{
						"SubTexture"
					}, StringSplitOptions.RemoveEmptyEntries);
					UnityEngine.Debug.Log(chunks.Length + chunks[0]);
					string[] lines = chunks[0].Split(new string[1]
					{
						"\n"
					}, StringSplitOptions.None);
					UnityEngine.Debug.Log(lines.Length);
					int[] rows = new int[chunks.Length - 1];
					int[] widths = new int[chunks.Length - 1];
					int[] heights = new int[chunks.Length - 1];
					// With picture records, a single picture goes after as many text lines as its
					// row index, followed by the remaining lines. With more pictures the layout
					// list is walked: text entries take the next line, and consecutive pictures on
					// the same row share one centered run.
					if (chunks.Length > 1)
					{
						UnityEngine.Debug.Log("有图片");
						for (int k = 1; k < chunks.Length; k++)
						{
							string[] fields = chunks[k].Split(',');
							byte[] buffer = Convert.FromBase64String(fields[4]);
							rows[k - 1] = int.Parse(fields[0]);
							widths[k - 1] = int.Parse(fields[1]);
							heights[k - 1] = int.Parse(fields[2]);
							pictures.Add(k - 1, buffer);
						}
						if (chunks.Length == 2)
						{
							for (int row = 0; row < rows[0]; row++)
							{
								NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph = doc.CreateParagraph();
								xWPFParagraph.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.LEFT;
								NPOI.XWPF.UserModel.XWPFRun xWPFRun = xWPFParagraph.CreateRun();
								xWPFRun.FontFamily = "宋体";
								xWPFRun.FontSize = 9;
								if (row < lines.Length && lines[row].Length != 0)
								{
									xWPFRun.SetText(lines[row]);
								}
							}
							NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph2 = doc.CreateParagraph();
							xWPFParagraph2.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.CENTER;
							NPOI.XWPF.UserModel.XWPFRun xWPFRun2 = xWPFParagraph2.CreateRun();
							// Pictures wider than 986 pixels get the fixed width 4930000 with the
							// height kept in proportion; narrower ones use width and height times
							// 5000. A 1972 by 400 picture gives 4930000 by (400 / 4) * 5000 =
							// 500000, and a 400 by 300 picture gives 2000000 by 1500000.
							if (widths[0] * 5000 > 4930000)
							{
								float scale = (float)widths[0] / 493f;
								float height = (float)heights[0] / scale;
								xWPFRun2.AddPicture(byte2stream(pictures[0]), 5, "1.png", 4930000, (int)(height * 5000f));
							}
							else
							{
								xWPFRun2.AddPicture(byte2stream(pictures[0]), 5, "1.png", Mathf.Clamp(widths[0] * 5000, 0, 4930000), heights[0] * 5000);
							}
							for (int row = rows[0]; row < lines.Length; row++)
							{
								NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph3 = doc.CreateParagraph();
								xWPFParagraph3.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.LEFT;
								NPOI.XWPF.UserModel.XWPFRun xWPFRun3 = xWPFParagraph3.CreateRun();
								xWPFRun3.FontFamily = "宋体";
								xWPFRun3.FontSize = 9;
								if (row < lines.Length && lines[row].Length != 0)
								{
									UnityEngine.Debug.Log(lines[row]);
									xWPFRun3.SetText(lines[row]);
								}
							}
						}
						else
						{
							int lineIndex = -1;
							int pictureIndex = -1;
							int j;
							for (j = 0; j < layout.Count; j++)
							{
								UnityEngine.Debug.Log(j);
								if (layout[j] != "Pictures")
								{
									lineIndex++;
									UnityEngine.Debug.Log("文字" + lineIndex);
									NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph4 = doc.CreateParagraph();
									xWPFParagraph4.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.LEFT;
									NPOI.XWPF.UserModel.XWPFRun xWPFRun4 = xWPFParagraph4.CreateRun();
									xWPFRun4.FontFamily = "宋体";
									xWPFRun4.FontSize = 9;
									if (lineIndex < lines.Length)
									{
										if (lines[lineIndex].Length != 0)
										{
											xWPFRun4.SetText(lines[lineIndex]);
										}
									}
									else
									{
										xWPFRun4.SetText(string.Empty);
									}
									continue;
								}
								pictureIndex++;
								UnityEngine.Debug.Log("图片：：" + pictureIndex);
								NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph5 = doc.CreateParagraph();
								xWPFParagraph5.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.CENTER;
								NPOI.XWPF.UserModel.XWPFRun xWPFRun5 = xWPFParagraph5.CreateRun();
								if (widths[pictureIndex] * 5000 > 4930000)
								{
									float scale = (float)widths[pictureIndex] / 493f;
									float height = (float)heights[pictureIndex] / scale;
									xWPFRun5.AddPicture(byte2stream(pictures[pictureIndex]), 5, "1.png", 4930000, (int)(height * 5000f));
								}
								else
								{
									xWPFRun5.AddPicture(byte2stream(pictures[pictureIndex]), 5, "1.png", Mathf.Clamp(widths[pictureIndex] * 5000, 0, 4930000), heights[pictureIndex] * 5000);
								}
								while (j < layout.Count - 1)
								{
									j++;
									UnityEngine.Debug.Log(j);
									if (!(layout[j] == "Pictures"))
									{
										j--;
										UnityEngine.Debug.Log("break");
										break;
									}
									pictureIndex++;
									UnityEngine.Debug.Log("图片：" + pictureIndex);
									if (rows[pictureIndex - 1] == rows[pictureIndex])
									{
										if (widths[pictureIndex] * 5000 > 4930000)
										{
											float scale = (float)widths[pictureIndex] / 493f;
											float height = (float)heights[pictureIndex] / scale;
											xWPFRun5.AddPicture(byte2stream(pictures[pictureIndex]), 5, "1.png", 4930000, (int)(height * 5000f));
										}
										else
										{
											xWPFRun5.AddPicture(byte2stream(pictures[pictureIndex]), 5, "1.png", Mathf.Clamp(widths[pictureIndex] * 5000, 0, 4930000), heights[pictureIndex] * 5000);
										}
									}
									else
									{
										pictureIndex--;
										j--;
										UnityEngine.Debug.Log("break");
										break;
									}
								}
							}
						}
					}
					else if (parts[1].StartsWith("SubTexture"))
					{
						// A page with a picture and no text: the text after "textByte" is one
						// picture record, and the split leaves it without its marker.
						UnityEngine.Debug.Log("有1张图片没文字");
						string[] fields = lines[0].Split(',');
						byte[] buffer = Convert.FromBase64String(fields[4]);
						NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph6 = doc.CreateParagraph();
						xWPFParagraph6.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.CENTER;
						NPOI.XWPF.UserModel.XWPFRun xWPFRun6 = xWPFParagraph6.CreateRun();
						if (int.Parse(fields[1]) * 5000 > 4930000)
						{
							float scale = (float)int.Parse(fields[1]) / 493f;
							float height = (float)int.Parse(fields[2]) / scale;
							xWPFRun6.AddPicture(byte2stream(buffer), 5, "1.png", 4930000, (int)(height * 5000f));
						}
						else
						{
							xWPFRun6.AddPicture(byte2stream(buffer), 5, "1.png", Mathf.Clamp(int.Parse(fields[1]) * 5000, 0, 4930000), int.Parse(fields[2]) * 5000);
						}
					}
					else
					{
						// Text only: each line becomes a left-aligned 9-point paragraph, and empty
						// lines stay as empty paragraphs.
						UnityEngine.Debug.Log("没图片有文字");
						for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
						{
							NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph7 = doc.CreateParagraph();
							xWPFParagraph7.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.LEFT;
							NPOI.XWPF.UserModel.XWPFRun xWPFRun7 = xWPFParagraph7.CreateRun();
							xWPFRun7.FontFamily = "宋体";
							xWPFRun7.FontSize = 9;
							if (lineIndex < lines.Length && lines[lineIndex].Length != 0)
							{
								xWPFRun7.SetText(lines[lineIndex]);
							}
						}
					}
				}
			}
			// Unused assets are released after each file.
			Resources.UnloadUnusedAssets();
			i++;
		}
		if (DllScript.GetSaveFileName(Saveofn))
		{
			string[] fileParts = Saveofn.file.Split(new string[1]
			{
				"\0"
			}, StringSplitOptions.RemoveEmptyEntries);
			int startIndex = fileParts[0].IndexOf("\\");
			SavePath = fileParts[0].Insert(startIndex, "/");
			SavePath = SavePath.Replace("\\", "/");
			FileInfo fileInfo = new FileInfo(SavePath);
			// An existing file is overwritten only when the message box returns 1; otherwise
			// nothing is written. After a write, AfterPutOut opens the folder 1.5 s later.
			if (fileInfo.Exists)
			{
				int answer = DllScript.MessageBox(IntPtr.Zero, SavePath.Substring(SavePath.LastIndexOf("/") + 1) + " 已存在， \n确认要覆盖文件吗", "确认导出为", 1);
				UnityEngine.Debug.Log(answer);
				if (answer == 1)
				{
					FileStream fileStream = new FileStream(SavePath, FileMode.Create);
					doc.Write(fileStream);
					fileStream.Close();
					Invoke("AfterPutOut", 1.5f);
				}
			}
			else
			{
				FileStream fileStream = new FileStream(SavePath, FileMode.Create);
				doc.Write(fileStream);
				fileStream.Close();
				Invoke("AfterPutOut", 1.5f);
			}
		}
	}

	/// <summary>
	/// Exports the selected page to a Word file chosen in the save dialog, using
	/// ImageManager.SelectText, which SaveFile refreshes. The text is split keeping empty entries,
	/// so blank lines become empty paragraphs. Without a selected page it only logs.
	/// </summary>
	private void SinglePutOut()
	{
		if (ImageManager._instance.SelectPicNum != -1)
		{
			CommonData.WriteIntoTxt("SinglePutOut");
			lastList.SetActive(value: false);
			NPOI.XWPF.UserModel.XWPFDocument xWPFDocument = new NPOI.XWPF.UserModel.XWPFDocument();
			string selectText = ImageManager._instance.SelectText;
			string[] separator = new string[1]
			{
				"\n"
			};
			string[] lines = selectText.Split(separator, StringSplitOptions.None);
			UnityEngine.Debug.Log(lines.Length);
			// No pictures: one paragraph per line.
			if (ImageManager._instance.subPicCount == 0)
			{
				for (int i = 0; i < lines.Length; i++)
				{
					NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph = xWPFDocument.CreateParagraph();
					xWPFParagraph.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.LEFT;
					NPOI.XWPF.UserModel.XWPFRun xWPFRun = xWPFParagraph.CreateRun();
					xWPFRun.FontFamily = "宋体";
					xWPFRun.FontSize = 9;
					if (i < lines.Length && lines[i].Length != 0)
					{
						xWPFRun.SetText(lines[i]);
					}
				}
			}
			else if (ImageManager._instance.subPicCount == 1)
			{
				// One picture: the lines before its row index, then the picture centered, then the
				// remaining lines, all from ImageManager's own data.
				for (int j = 0; j < ImageManager._instance.PicRealIndex[0]; j++)
				{
					NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph2 = xWPFDocument.CreateParagraph();
					xWPFParagraph2.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.LEFT;
					NPOI.XWPF.UserModel.XWPFRun xWPFRun2 = xWPFParagraph2.CreateRun();
					xWPFRun2.FontFamily = "宋体";
					xWPFRun2.FontSize = 9;
					if (j < lines.Length && lines[j].Length != 0)
					{
						xWPFRun2.SetText(lines[j]);
					}
				}
				if (ImageManager._instance.SubPic[0].Length > 0)
				{
					NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph3 = xWPFDocument.CreateParagraph();
					xWPFParagraph3.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.CENTER;
					NPOI.XWPF.UserModel.XWPFRun xWPFRun3 = xWPFParagraph3.CreateRun();
					if (ImageManager._instance.SubPic != null)
					{
						if (ImageManager._instance.subTexture[0].width * 5000 > 4930000)
						{
							UnityEngine.Debug.LogError("太宽了");
							float scale = (float)ImageManager._instance.subTexture[0].width / 493f;
							float height = (float)ImageManager._instance.subTexture[0].height / scale;
							xWPFRun3.AddPicture(byte2stream(ImageManager._instance.SubPic[0]), 5, "1.png", 4930000, (int)(height * 5000f));
						}
						else
						{
							xWPFRun3.AddPicture(byte2stream(ImageManager._instance.SubPic[0]), 5, "1.png", Mathf.Clamp(ImageManager._instance.subTexture[0].width * 5000, 0, 4930000), ImageManager._instance.subTexture[0].height * 5000);
						}
					}
				}
				for (int k = ImageManager._instance.PicRealIndex[0]; k < lines.Length; k++)
				{
					NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph4 = xWPFDocument.CreateParagraph();
					xWPFParagraph4.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.LEFT;
					NPOI.XWPF.UserModel.XWPFRun xWPFRun4 = xWPFParagraph4.CreateRun();
					xWPFRun4.FontFamily = "宋体";
					xWPFRun4.FontSize = 9;
					if (k < lines.Length && lines[k].Length != 0)
					{
						xWPFRun4.SetText(lines[k]);
					}
				}
			}
			else if (ImageManager._instance.subPicCount >= 2)
			{
				// Two or more pictures: ImageManager.ImageDetail is walked. Each text entry takes
				// the next line, each picture entry adds a centered picture in SortPic's order,
				// and following picture entries on the same row index join the same run so they
				// sit side by side. On a row change or a text entry, both counters step back one
				// so the outer loop handles that entry.
				int lineIndex = -1;
				int pictureIndex = -1;
				int l;
				for (l = 0; l < ImageManager._instance.ImageDetail.Count; l++)
				{
					if (!(ImageManager._instance.ImageDetail[l] == "Pictures"))
					{
						lineIndex++;
						NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph5 = xWPFDocument.CreateParagraph();
						xWPFParagraph5.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.LEFT;
						NPOI.XWPF.UserModel.XWPFRun xWPFRun5 = xWPFParagraph5.CreateRun();
						xWPFRun5.FontFamily = "宋体";
						xWPFRun5.FontSize = 9;
						if (lineIndex < lines.Length)
						{
							if (lines[lineIndex].Length != 0)
							{
								xWPFRun5.SetText(lines[lineIndex]);
							}
						}
						else
						{
							xWPFRun5.SetText(string.Empty);
						}
						continue;
					}
					pictureIndex++;
					NPOI.XWPF.UserModel.XWPFParagraph xWPFParagraph6 = xWPFDocument.CreateParagraph();
					xWPFParagraph6.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.CENTER;
					NPOI.XWPF.UserModel.XWPFRun xWPFRun6 = xWPFParagraph6.CreateRun();
					if (picTexture[pictureIndex].width * 5000 > 4930000)
					{
						float scale = (float)picTexture[pictureIndex].width / 493f;
						float height = (float)picTexture[pictureIndex].height / scale;
						xWPFRun6.AddPicture(byte2stream(SubPicToSort[pictureIndex]), 5, "1.png", 4930000, (int)(height * 5000f));
					}
					else
					{
						xWPFRun6.AddPicture(byte2stream(SubPicToSort[pictureIndex]), 5, "1.png", Mathf.Clamp(picTexture[pictureIndex].width * 5000, 0, 4930000), picTexture[pictureIndex].height * 5000);
					}
					while (l < ImageManager._instance.ImageDetail.Count - 1)
					{
						l++;
						UnityEngine.Debug.Log(l);
						if (!(ImageManager._instance.ImageDetail[l] == "Pictures"))
						{
							l--;
							UnityEngine.Debug.Log("break");
							break;
						}
						pictureIndex++;
						if (picRealIndex_Y[pictureIndex - 1] == picRealIndex_Y[pictureIndex])
						{
							if (picTexture[pictureIndex].width * 5000 > 4930000)
							{
								float scale = (float)picTexture[pictureIndex].width / 493f;
								float height = (float)picTexture[pictureIndex].height / scale;
								xWPFRun6.AddPicture(byte2stream(SubPicToSort[pictureIndex]), 5, "1.png", 4930000, (int)(height * 5000f));
							}
							else
							{
								xWPFRun6.AddPicture(byte2stream(SubPicToSort[pictureIndex]), 5, "1.png", Mathf.Clamp(picTexture[pictureIndex].width * 5000, 0, 4930000), picTexture[pictureIndex].height * 5000);
							}
						}
						else
						{
							pictureIndex--;
							l--;
							UnityEngine.Debug.Log("break");
							break;
						}
					}
				}
			}
			// Saving uses the same path handling and overwrite prompt as AllPutOut, with the
			// foreground window owning the message box.
			if (DllScript.GetSaveFileName(Saveofn))
			{
				string[] fileParts = Saveofn.file.Split(new string[1]
				{
					"\0"
				}, StringSplitOptions.RemoveEmptyEntries);
				int startIndex = fileParts[0].IndexOf("\\");
				SavePath = fileParts[0].Insert(startIndex, "/");
				SavePath = SavePath.Replace("\\", "/");
				FileInfo fileInfo = new FileInfo(SavePath);
				IntPtr foregroundWindow = DllScript.GetForegroundWindow();
				if (fileInfo.Exists)
				{
					int answer = DllScript.MessageBox(foregroundWindow, SavePath.Substring(SavePath.LastIndexOf("/") + 1) + " 已存在， \n确认要覆盖文件吗", "确认导出为", 1);
					UnityEngine.Debug.Log(answer);
					if (answer == 1)
					{
						FileStream fileStream = new FileStream(SavePath, FileMode.Create);
						xWPFDocument.Write(fileStream);
						fileStream.Close();
						Invoke("AfterPutOut", 1.5f);
					}
				}
				else
				{
					FileStream fileStream = new FileStream(SavePath, FileMode.Create);
					xWPFDocument.Write(fileStream);
					fileStream.Close();
					Invoke("AfterPutOut", 1.5f);
				}
			}
		}
		else
		{
			UnityEngine.Debug.Log("请选择要导出的文件");
		}
	}

	/// <summary>
	/// Enters multi-select delete mode. It hides the page panel and shows the delete panel and
	/// hint, clears each thumbnail's toggle group so several can be checked, shows their delete
	/// backgrounds and unchecks the open page.
	/// </summary>
	private void Delete()
	{
		PagePanel.SetActive(value: false);
		DeletePanel.SetActive(value: true);
		deleteToast.SetActive(value: true);
		ToDelete = true;
		foreach (Transform item in content.transform)
		{
			item.Find("Toggle").GetComponent<Toggle>().group = null;
			item.Find("Toggle/delete_bg").gameObject.SetActive(value: true);
		}
		if (ImageManager._instance.SelectPicNum != -1)
		{
			GameObject gameObject = GameObject.Find("Item_" + ImageManager._instance.SelectPicNum);
			if (gameObject != null)
			{
				gameObject.transform.Find("Toggle").GetComponent<Toggle>().isOn = false;
			}
		}
	}

	private void AfterPutOut()
	{
		ProcessStartInfo startInfo = new ProcessStartInfo
		{
			FileName = SavePath.Substring(0, SavePath.LastIndexOf("/"))
		};
		Process.Start(startInfo);
	}

	/// <summary>
	/// Wraps the bytes in a MemoryStream at position zero for NPOI's AddPicture calls.
	/// </summary>
	public Stream byte2stream(byte[] buffer)
	{
		Stream stream = new MemoryStream(buffer);
		stream.Seek(0L, SeekOrigin.Begin);
		return stream;
	}

	/// <summary>
	/// Disables every left tool through ButtonManager, then re-enables only Open and Delete, the
	/// two that the grid layout uses.
	/// </summary>
	public void ToolsState()
	{
		ButtonManager.Instance().Setinteractable(Tools_left, interactable: false);
		OpenBtn.interactable = true;
		deleteBtn.interactable = true;
	}

	/// <summary>
	/// Applies ToolsState and waits for a fixed update. If the strip layout is back by then, it
	/// re-enables the tools and keeps the zoom-out button off at minimum zoom.
	/// </summary>
	public IEnumerator ToolsStateE()
	{
		ToolsState();
		UnityEngine.Debug.Log("-------------------------------------------");
		yield return new WaitForFixedUpdate();
		if (IsOpen)
		{
			UnityEngine.Debug.Log("???????????????????????????????????");
			ButtonManager.Instance().SetInteractableOnProofreadingOrSearchOrDelete(interactable: true);
			if (ImageManager._instance.smallImage_Content.localScale.x <= 1.1f)
			{
				_instance.smaller.interactable = false;
			}
		}
	}

	/// <summary>
	/// Returns to the horizontal strip: scrolling becomes horizontal, the delete controls and
	/// backdrop hide, and IsOpen becomes true. The panel takes the drawToast rect's size, and the
	/// content width is 130 per page, so 7 pages give 910.
	/// </summary>
	public void OpenEnter()
	{
		ScrollRect scrollRect = LeftPanel.transform.Find("Scroll View").GetComponent<ScrollRect>();
		scrollRect.horizontal = true;
		scrollRect.vertical = false;
		delect_allSelect.gameObject.SetActive(value: true);
		Deselect.gameObject.SetActive(value: false);
		deleteCloseBtn.gameObject.transform.parent.parent.gameObject.SetActive(value: false);
		OpenBack.gameObject.SetActive(value: false);
		IsOpen = true;
		float x = drawToast.GetComponent<RectTransform>().rect.size.x;
		float y = drawToast.GetComponent<RectTransform>().rect.size.y;
		int childCount = content.childCount;
		float contentWidth = childCount * FirstPageManager._instance.imageItemWidth;
		content.parent.parent.parent.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, x);
		content.parent.parent.parent.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0f, y);
		content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0f, y);
		content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, contentWidth);
		LeftPanel.transform.Find("PagePanel").GetComponent<Image>().gameObject.SetActive(value: true);
		LeftPanel.transform.Find("PagePanel/pagePanel/fileName").GetComponent<Text>().gameObject.SetActive(value: true);
		OpenPanel.SetActive(value: false);
	}

	/// <summary>
	/// Applies the same layout as OpenEnter after the frame ends, so rect sizes are current, but
	/// leaves the scroll directions and OpenPanel as they are.
	/// </summary>
	public IEnumerator OpenCloseE()
	{
		yield return new WaitForEndOfFrame();
		UnityEngine.Debug.Log("+++++++++++++++++++++++++++++++++++++++++++");
		deleteCloseBtn.gameObject.transform.parent.parent.gameObject.SetActive(value: false);
		OpenBack.gameObject.SetActive(value: false);
		IsOpen = true;
		float width = drawToast.GetComponent<RectTransform>().rect.size.x;
		float height = drawToast.GetComponent<RectTransform>().rect.size.y;
		int count = content.childCount;
		float Contentwidth = count * FirstPageManager._instance.imageItemWidth;
		content.parent.parent.parent.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, width);
		content.parent.parent.parent.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0f, height);
		content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0f, height);
		content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, Contentwidth);
		LeftPanel.transform.Find("PagePanel").GetComponent<Image>().gameObject.SetActive(value: true);
		LeftPanel.transform.Find("PagePanel/pagePanel/fileName").GetComponent<Text>().gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Recomputes the grid after the frame ends, using the same column and row math as the Open
	/// button.
	/// </summary>
	public IEnumerator OpenEnterE()
	{
		yield return new WaitForEndOfFrame();
		UnityEngine.Debug.Log("-----------------------------------------------");
		float width = OpenBack.GetComponent<RectTransform>().rect.size.x;
		float height = OpenBack.GetComponent<RectTransform>().rect.size.y;
		float WidthCount = float.Parse(Math.Floor((double)(width / FirstPageManager._instance.imageItemWidth)).ToString());
		int count = (int)Math.Floor((double)((float)content.childCount / WidthCount)) + 1;
		float Contentheight = count * 197;
		content.parent.parent.parent.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, width);
		content.parent.parent.parent.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0f, height);
		content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0f, Contentheight);
		content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, width);
	}

	/// <summary>
	/// Strip layout like OpenEnter, but the content width is 197 per page and the drawToast width
	/// sets the top-edge size; it also hides the select-all image instead of swapping the buttons.
	/// </summary>
	public void OpenClose()
	{
		ScrollRect scrollRect = LeftPanel.transform.Find("Scroll View").GetComponent<ScrollRect>();
		scrollRect.horizontal = true;
		scrollRect.vertical = false;
		delect_allSelect.transform.Find("Image").GetComponent<Image>().gameObject.SetActive(value: false);
		deleteCloseBtn.gameObject.transform.parent.parent.gameObject.SetActive(value: false);
		OpenBack.gameObject.SetActive(value: false);
		IsOpen = true;
		float x = drawToast.GetComponent<RectTransform>().rect.size.x;
		float y = drawToast.GetComponent<RectTransform>().rect.size.y;
		int childCount = content.childCount;
		float contentWidth = childCount * 197;
		content.parent.parent.parent.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, x);
		content.parent.parent.parent.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0f, y);
		content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0f, x);
		content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, contentWidth);
		LeftPanel.transform.Find("PagePanel").GetComponent<Image>().gameObject.SetActive(value: true);
		LeftPanel.transform.Find("PagePanel/pagePanel/fileName").GetComponent<Text>().gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Waits for the frame to end so destroyed items are gone, then numbers each thumbnail's ID
	/// label 1, 2, 3 and so on in sibling order.
	/// </summary>
	public IEnumerator RefreshIDCount()
	{
		yield return new WaitForEndOfFrame();
		int count = 1;
		foreach (Transform item in content)
		{
			item.Find("Toggle/ID").GetComponent<Text>().text = count++.ToString();
		}
	}
}
