/*
 * Sends usage events and fetches files sent from a phone from the server at CommonData.ServerUrl,
 * each as a coroutine started on this component. DownLoadWXList reads a JSON array of name, time
 * and url and downloads each url in turn. It saves each file to the persistent data folder and
 * builds a list row holding an OnClickWXHistoryBtn with the saved path. A failed list request only
 * sets UpdateManager.NotNetWork, and a failed single file is logged and skipped.
 */
using System.Collections;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Talks to the online services: usage events, and the pictures a user sent from a phone.
/// </summary>
public class LoadManager : MonoBehaviour
{
    public static LoadManager _instance;

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Sends one usage event; a failure is only logged.
    /// </summary>
    public void AddBuryingPoint(string name)
    {
        StartCoroutine(SendPoint(name));
    }

    private IEnumerator SendPoint(string name)
    {
        // EscapeURL keeps spaces, ampersands and other reserved characters in the event name from
        // breaking the query string.
        WWW www = new WWW(CommonData.ServerUrl + "point?name=" + WWW.EscapeURL(name));
        yield return www;
        if (www.error != null)
        {
            CommonData.WriteIntoTxt("AddBuryingPoint " + name + ": " + www.error);
        }
    }

    /// <summary>
    /// Downloads the files sent from a phone into the persistent data folder and lists each one in
    /// CountManager's phoneList; with nothing sent the notice panel shows.
    /// </summary>
    public IEnumerator DownLoadWXList()
    {
        WWW www = new WWW(CommonData.ServerUrl + "wx/list");
        yield return www;
        if (www.error != null)
        {
            // Returning here leaves the rows and toDelete from an earlier call untouched.
            UpdateManager.NotNetWork = true;
            yield break;
        }
        JsonData files = JsonMapper.ToObject(www.text);
        // An empty array shows the wxPanel notice and also returns before the old rows are
        // cleared.
        if (files.Count == 0)
        {
            SecondPageManager._instance.ShowToast(SecondPageManager._instance.wxPanel);
            yield break;
        }
        Transform list = CountManager._instance.phoneList.transform.Find("list");
        // Destroy takes effect only at the end of the frame, so removing children while iterating
        // the parent's transform does not disturb the loop.
        foreach (Transform entry in list)
        {
            Destroy(entry.gameObject);
        }
        CountManager._instance.toDelete.Clear();
        for (int i = 0; i < files.Count; i++)
        {
            // The server's name becomes the file name as it stands, so two entries with the same
            // name write to one file and the later one wins.
            string name = (string)files[i]["name"];
            WWW file = new WWW((string)files[i]["url"]);
            yield return file;
            if (file.error != null)
            {
                CommonData.WriteIntoTxt("DownLoadWXList " + name + ": " + file.error);
                continue;
            }
            string filepath = Application.persistentDataPath + "/" + name;
            File.WriteAllBytes(filepath, file.bytes);
            GameObject item = new GameObject(name);
            item.transform.SetParent(list, false);
            OnClickWXHistoryBtn entry = item.AddComponent<OnClickWXHistoryBtn>();
            entry.filepath = filepath;
            entry.fileName = Child(item, "fileName").AddComponent<Text>();
            entry.fileName.text = name;
            entry.time = Child(item, "time").AddComponent<Text>();
            entry.time.text = (string)files[i]["time"];
            entry.putIn = Child(item, "putIn").AddComponent<Button>();
            entry.Toggle = Child(item, "Toggle").AddComponent<Toggle>();
        }
        // The list is shown even when every download failed and no row was added.
        CountManager._instance.phoneList.SetActive(true);
    }

    private GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
