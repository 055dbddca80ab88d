/*
 * Runs the self-update flow and the no-network toast. Awake finds the UI, takes the install root
 * two levels above the running executable, and wires up the toast and restart buttons. Start
 * records version numbers in PlayerPrefs and deletes the older version's folder after an upgrade.
 * UpdateVersion downloads a zip with a progress bar, saves it to the install root and unzips it on
 * a worker thread. The callback only sets unZipOk; Update polls it on the main thread to start
 * StartProgress, which removes the zip, recreates the desktop shortcut and shows the restart
 * prompt.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;

public class UpdateManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake. The nested unzip callback reaches the live instance through it, so only one
    /// instance should exist.
    /// </summary>
    public static UpdateManager _instance;

    private Transform UIRoot;
    #region 无网络提示框
    /// <summary>
    /// Static, so code without a reference can raise it. Update shows the toast while it is set,
    /// and the toast's OK button clears it.
    /// </summary>
    public static bool NotNetWork ;
    public GameObject NetWorkToast;
    private Button NetWorkToast_OKBtn;
    #endregion
    #region 解压进度条
    private GameObject updateSlider;
    private Slider sliderValue;

    #endregion

    #region 解压更新包
    private Thread unzipThread;

    public static string oldversion ;
    public static string nowVersion;
    public string runFile;
    string exeDirectory;
    public string runDirectory;
    /// <summary>
    /// Written on the unzip worker thread and read by Update on the main thread. Unity objects may
    /// only be touched from the main thread, so the worker only sets this flag.
    /// </summary>
    public bool unZipOk;
    #endregion


    #region 解压成功框
    private GameObject reStartPanel;
    private Button quitBtn;
    private Button cancelBtn;


    #endregion
    public bool isUpdate;
    private string targetPath;


    void Awake()
    {
        _instance = this;
        // Example: for root\ver\app.exe, exeDirectory is root\ver and runDirectory is root, where
        // update zips and version folders go.
        runFile = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;//获取当前文件的运行目录
        desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\";
        // Each Substring cut drops the last path segment, so the path needs at least two
        // separators.
        exeDirectory = runFile.Substring(0, runFile.LastIndexOf(Path.DirectorySeparatorChar));
        runDirectory = exeDirectory.Substring(0, exeDirectory.LastIndexOf(Path.DirectorySeparatorChar)); //打包后的文件路径
        CommonData.WriteIntoTxt(runDirectory);
        UIRoot = GameObject.FindGameObjectWithTag("UI").transform;
        NetWorkToast = UIRoot.Find("Panel/NetWorkToast").gameObject;
        NetWorkToast.SetActive(false);
        NetWorkToast_OKBtn = NetWorkToast.transform.Find("sure").GetComponent<Button>();
        NetWorkToast_OKBtn.onClick.AddListener(OnNetWorkToast_BtnDown);
        updateSlider = UIRoot.transform.Find("Panel/MainPage/UpdateSlider").gameObject;
        updateSlider.SetActive(false);
        sliderValue = updateSlider.transform.Find("Image/Slider").GetComponent<Slider>();
        //reStartPanel 
        reStartPanel = UIRoot.transform.Find("Panel/ReStartToast").gameObject;
        reStartPanel.SetActive(false);
        // Confirm only quits the app. The shortcut made in StartProgress already points at the new
        // executable.
        quitBtn = reStartPanel.transform.Find("ReStartToast/sure").GetComponent<Button>();
        quitBtn.onClick.AddListener(() =>
        {
            Application.Quit();
        });
        cancelBtn = reStartPanel.transform.Find("ReStartToast/cancel").GetComponent<Button>();
        cancelBtn.onClick.AddListener(() =>
        {
            this.isUpdate = true;
            reStartPanel.SetActive(false);
        });

    }
    void Start()
    {
        //避免网络还没访问接口 导致下载了近几个版本之前的文件 
        PlayerPrefs.SetString("nowVersion", CommonData.Version);
        // The install event is sent once; afterwards the flag stays 1 in PlayerPrefs.
        int install = PlayerPrefs.GetInt("install", 0);
        if (install == 0)
        {
            LoadManager._instance.AddBuryingPoint("install");
            PlayerPrefs.SetInt("install", 1);
        }

        // nowVersion was just overwritten with the built-in version, so it always equals
        // CommonData.Version here. oldversion holds the previous run's version, or the current one
        // on the first run.
        oldversion = PlayerPrefs.GetString("oldVersion", CommonData.Version);
        nowVersion = PlayerPrefs.GetString("nowVersion", CommonData.Version);

        // The dots are stripped before parsing, so 1.2.3 logs as 123.
        CommonData.WriteIntoTxt("old:" + oldversion + ",now:" + nowVersion + ",," + int.Parse(oldversion.Replace(".", string.Empty)));

        // System.Version compares field by field, so 1.10 counts as newer than 1.9, unlike a
        // string comparison. Only an upgrade removes the previous version's folder, recursively.
        if (oldversion != nowVersion && new System.Version(oldversion) < new System.Version(nowVersion))
        {
            if (Directory.Exists(runDirectory + "/" + "海马扫描" + oldversion))
            {
                CommonData.WriteIntoTxt("旧版本存在，正在删除");
                Directory.Delete(runDirectory + "/" + "海马扫描" + oldversion + "/", true);
            }
         }
        //保存当前版本号
        PlayerPrefs.SetString("oldVersion", CommonData.Version);
    }
    /// <summary>
    /// 下载更新zip文件
    /// </summary>
    /// <returns></returns>
    public IEnumerator UpdateVersion(string updateURL)
    {
        // Progress is sampled every 0.2 s while downloading, and the bar is forced to full once
        // the loop ends.
        updateSlider.SetActive(true);
        WWW www = new WWW(updateURL);

        while (!www.isDone)
        {
            sliderValue.value = www.progress;
            yield return new WaitForSeconds(0.2f);
        }
        sliderValue.value = 1;
        yield return www;
        if (www.isDone)
        {
            // On error the bar hides and NotNetWork is set, so the next Update shows the toast.
            if (www.error == null)
            {
                //下载成功
                DownLoadOK(www.bytes);
            }
            else
            {

                CommonData.WriteIntoTxt("下载失败" + www.error);
                updateSlider.SetActive(false);
                NotNetWork = true;
            }
        }
    }

    private void DownLoadOK(byte[] bytes)
    {
        CommonData.WriteIntoTxt("DownLoadOK:" + runDirectory + "/HMScannerDOWNLODE.zip");

        try
        {
            // Overwrites any earlier zip at the same path. If the write fails, the bar hides and
            // no unzip starts.
            File.WriteAllBytes(runDirectory + "/HMScannerDOWNLODE.zip", bytes);

        }

        catch (Exception ex)
        {
            CommonData.WriteIntoTxt(ex.ToString());
            updateSlider.SetActive(false);
            return;
        }

        // Unzipping runs off the main thread so frames keep updating. Completion comes back
        // through UpdateUnzipCallback and unZipOk.
        unzipThread = new Thread(UnzipUpdate);
        unzipThread.Start();

        
    }
    //解压收到的zip文件
    void UnzipUpdate()
    {
        UpdateUnzipCallback callback = new UpdateUnzipCallback();

        // The body runs at most once. Unzip errors are only logged, so unZipOk stays false and no
        // restart prompt appears.
        while (true)
        {
            try
            {
                // Extracts into runDirectory. StartProgress later builds the new version's folder
                // and executable path under the same root.
                ZipUtility.UnzipFile(runDirectory + "/HMScannerDOWNLODE.zip", runDirectory + "/", string.Empty, callback);
            }
            catch (Exception ex)
            {
                CommonData.WriteIntoTxt(ex.ToString());
            }

            unzipThread.Abort();
            break;
        }
    }
    private class UpdateUnzipCallback : ZipUtility.UnzipCallback
    {

        public override void OnPostUnzip(ZipEntry _entry)
        {
            CommonData.WriteIntoTxt("UnZip OnPostUnzip：" + _entry.Name);
        }

        public override void OnFinished(bool _result)
        {
            CommonData.WriteIntoTxt("UnZip OnFinished：" + _result.ToString());

            // Only a successful result sets the flag. This runs on the worker thread, so it just
            // writes a field.
            if (_result)
            {
                CommonData.WriteIntoTxt("解压完成");
                UpdateManager._instance.unZipOk = true;
            }
        }
    }

    public void Update()
    {


        // The activeInHierarchy test keeps the slide-in from y -944 from restarting every frame
        // while the toast is open.
        if (NotNetWork && !NetWorkToast.activeInHierarchy)
        {
            ImageManager._instance.MaskToast.SetActive(true);
            NetWorkToast.SetActive(true);
            iTween.MoveFrom(NetWorkToast, iTween.Hash("y", -944, "time", 0.5f));
        }

        if (unZipOk)
        {
            // The flag is cleared first so the coroutine starts once per completed unzip.
            unZipOk = false;
            StartCoroutine(StartProgress());
        }
    }
    private string desktop = string.Empty;//获取桌面路径
    private static string ShortcutName = "海马扫描.lnk";
    public IEnumerator StartProgress()
    {

        updateSlider.SetActive(false);
        sliderValue.value = 0;


        ///删除tmp 更新包
        FileInfo file = new FileInfo(runDirectory + "/HMScannerDOWNLODE.zip");

        // The zip is needed only until extraction, so it is removed before the prompt appears.
        if (file.Exists)
        {
            file.Delete();
        }

        CommonData.WriteIntoTxt("删除压缩包完成");

        yield return new WaitForSeconds(0.1f);
        PlayerPrefs.SetString("nowVersion", UpdateManager.nowVersion);

        //提示框是否重启 提示框

        isStartup(runDirectory + "\\" + "海马扫描" + UpdateManager.nowVersion + "\\" + "海马扫描" + UpdateManager.nowVersion + ".exe");
        // The prompt appears only after the old shortcuts are removed and a new one is created.
        reStartPanel.SetActive(true);
    }
    //添加到桌面快捷键
    void isStartup(string targetPath)
    {
        this.targetPath = targetPath;//需要启动的文件
        // Any existing shortcut of this name is removed from both the public desktop and the
        // user's desktop. The new shortcut is created on the user's desktop only.
        if (File.Exists("C:\\Users\\"+ "Public" + "\\Desktop\\" + ShortcutName))
        {
            CommonData.WriteIntoTxt("快捷键存在1");
            File.Delete("C:\\Users\\" + "Public" + "\\Desktop\\" + ShortcutName);
        }

        if (File.Exists(desktop + ShortcutName))
        {
            CommonData.WriteIntoTxt("快捷键存在2");
            //判断应用在桌面上的快捷键是否存在
            File.Delete(desktop + ShortcutName);
        }
        CreateShort();
     
    }

    void CreateShort()
    {
        CreateShortcut(desktop, ShortcutName, targetPath, null, null);
    }
    #region 创建快捷键

    /// <summary>
    /// 创建快捷键
    /// </summary>
    /// <param name="direstory">快捷键存放路径[不含名称]</param>
    /// <param name="shortcurName">快捷键名称[含后缀:.lnk]</param>
    /// <param name="targetPath">快捷键指向路径</param>
    /// <param name="description">快捷键说明</param>
    /// <param name="iconLocation">快捷键图标路径</param>
    /// <returns></returns>
    public static bool CreateShortcut(string direstory, string shortcurName, string targetPath, string description = null, string iconLocation = null)
    {
        try
        {
            // Creates the folder if it is missing. Any exception, including COM errors, is logged
            // and yields false.
            if (!Directory.Exists(direstory))
                Directory.CreateDirectory(direstory);

            string shortcutFile = Path.Combine(direstory, string.Format("{0}", shortcurName));

            // Uses Windows Script Host COM interop to write the .lnk file.
            IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();//表示Windows外壳程序并提供对常用外壳功能的访问，例如快捷方式等
            IWshRuntimeLibrary.IWshShortcut shortCut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutFile);//超链接对象（共3种）：.lnk超链接、快捷方式URL（.url文件）、IShellLink内部对象
            shortCut.TargetPath = targetPath;//快捷指向路径
            // The working directory is the target's own folder, so the launched program resolves
            // relative files next to itself.
            shortCut.WorkingDirectory = Path.GetDirectoryName(targetPath);
            shortCut.WindowStyle = 1;//快捷方式运行的窗口模式[0：隐藏，1：用最近的大小和位置显示，激活，2：最小化显示，激活，3：最大化显示，激活，4：用最近的大小和位置显示，不激活，7：最小化显示，不激活，9：用原来的大小和位置显示，激活]
            shortCut.Description = description;
            // Without an icon path, the shortcut shows the target executable's own icon.
            shortCut.IconLocation = string.IsNullOrEmpty(iconLocation) ? targetPath : iconLocation;//快捷方式的描述、图标路径
            shortCut.Save();//保存

            CommonData.WriteIntoTxt("CreateShortcut");
            return true;
        }

        catch (Exception ex)
        {
            CommonData.WriteIntoTxt("CreateShortcut error" + ex.ToString());
        }
        return false;
    }
    #endregion
    void OnNetWorkToast_BtnDown()
    {
        // If recognition is running, OK also stops it: the slider hides, both queues are cleared,
        // and the flags let the next file load.
        if (SecondPageManager._instance.slider.activeInHierarchy)
        {
            SecondPageManager._instance.slider.SetActive(false);
            FirstPageManager._instance.NotClickToOCR = false;
            FirstPageManager._instance.ToIdentifyItem.Clear();
            FirstPageManager._instance.selectFilePath.Clear();
            FirstPageManager._instance.loadNext = true;
            FirstPageManager._instance.CanIdentifyNext = true;
            UnityEngine.Debug.LogError("下一文件进行识别"+FirstPageManager._instance.CanIdentifyNext);
        }
        NotNetWork = false;
        ImageManager._instance.MaskToast.SetActive(false);
        NetWorkToast.SetActive(false);
    }

    /// <summary>
    /// Recursive copy: each level's files are copied first, then each subfolder. Subfolder names
    /// are mapped by stripping srcPath and its separator, so src\a becomes tar\a.
    /// </summary>
    void CopyFolder(string srcPath, string tarPath)
    {
        // A missing source is created empty, so the copy then does nothing rather than throwing.
        if (!Directory.Exists(srcPath))
        {
            Directory.CreateDirectory(srcPath);
        }
        if (!Directory.Exists(tarPath))
        {
            Directory.CreateDirectory(tarPath);
        }
        try
        {
            //拷贝当前目录下的所有文件
            CopyFile(srcPath, tarPath);
            //获取该目录下的所有文件夹内容
            string[] dirs = Directory.GetDirectories(srcPath);
            foreach (string dir in dirs)
            {
                string newDir = tarPath + "\\" + dir.Substring(srcPath.Length + 1);
                //继续遍历拷贝文件
                CopyFolder(dir, newDir);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e.ToString());
        }
    }

    /// <summary>
    /// 拷贝文件夹中的文件
    /// </summary>
    /// <param name="srcPath"></param>
    /// <param name="tarPath"></param>
    private void CopyFile(string srcPath, string tarPath)
    {
        string[] files = Directory.GetFiles(srcPath);

        foreach (string file in files)
        {
            // Existing targets are overwritten. The two branches differ only in the overwrite
            // flag.
            string newFile = tarPath + "\\" + file.Substring(srcPath.Length + 1);
            if (File.Exists(newFile))
            {

                File.Copy(file, newFile, true);
            }
            else
            {
                File.Copy(file, newFile);
            }
        }
    }

    /// <summary>
    /// 删除文件夹中的文件及文件夹
    /// </summary>
    /// <param name="dirs"></param>
    public void deleteDirs(DirectoryInfo dirs)
    {
        // Depth-first: subfolders are emptied and deleted before this folder's files, then the
        // folder itself, because a non-recursive Delete needs an empty folder. A file that fails
        // to delete is logged and left in place, so the final Delete then throws.
        if (dirs == null || !dirs.Exists)
        {
            return;
        }

        DirectoryInfo[] dirInfos = dirs.GetDirectories();
        if (dirInfos != null)
        {
            for (int i = 0; i < dirInfos.Length; i++)
            {
                if (dirInfos[i] != null)
                {
                    deleteDirs(dirInfos[i]);
                }
            }
            dirInfos = null;
        }

        FileInfo[] fileInfos = dirs.GetFiles();
        if (fileInfos != null)
        {
            for (int i = 0; i < fileInfos.Length; i++)
            {
                if (fileInfos[i] != null)
                {
                    try
                    {
                        fileInfos[i].Delete();
                        fileInfos[i] = null;
                    }
                    catch (Exception ex)
                    {
                        UnityEngine.Debug.Log(ex);
                    }
                }
            }
            fileInfos = null;
        }
        dirs.Delete();
    }








}
