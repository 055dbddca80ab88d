using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The user button, File &gt; Open's recent-file list and the list of files sent from a phone.
/// </summary>
public class CountManager : MonoBehaviour
{
    public static CountManager _instance;

    private Transform UIRoot;

    public Button userBtn;

    public GameObject phoneList;

    /// <summary>
    /// Entries of phoneList whose toggle is on.
    /// </summary>
    public List<GameObject> toDelete = new List<GameObject>();

    private Transform histories;

    void Awake()
    {
        _instance = this;
        UIRoot = GameObject.FindGameObjectWithTag("UI").transform;
        userBtn = UIRoot.Find("Panel/MainPage/Top/userBtn").GetComponent<Button>();
        phoneList = UIRoot.Find("Panel/phoneList").gameObject;
        phoneList.transform.Find("list");
        phoneList.SetActive(false);
        histories = UIRoot.Find("Panel/MainPage/List/FileList/histories_bg");
    }

    /// <summary>
    /// Puts the path at the top of the recent list, once.
    /// </summary>
    public void AddHistoryList(string path)
    {
        foreach (Transform entry in histories)
        {
            if (entry.GetComponent<OnClickHistoryItem>().path == path)
            {
                entry.SetAsFirstSibling();
                return;
            }
        }
        GameObject item = new GameObject(Path.GetFileName(path));
        item.transform.SetParent(histories, false);
        item.transform.SetAsFirstSibling();
        item.AddComponent<Button>();
        GameObject label = new GameObject("Text");
        label.transform.SetParent(item.transform, false);
        label.AddComponent<Text>().text = Path.GetFileName(path);
        item.AddComponent<OnClickHistoryItem>().path = path;
    }
}
