/*
 * Makes a history entry button queue its stored file path for recognition again. Clicks are
 * ignored while the toast is visible. A missing file shows the toast with a message. An existing
 * file resets the pause state, disables buttons for the OCR run, enqueues the path and records it
 * in the history list. When the progress slider is inactive, the counters and the page label are
 * also reset, so a fresh batch starts; otherwise the path joins the running queue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Events;

public class OnClickHistoryItem : MonoBehaviour {

    public Button button;
    /// <summary>
    /// Must hold a real path before a click. An empty path makes the FileInfo constructor throw.
    /// </summary>
    public string path = string.Empty;
    
    

    // Use this for initialization
    void Start() {
        button = this.transform.GetComponent<Button>();
        button.onClick.AddListener(()=> {
            // A visible toast blocks clicks, which also stops repeated taps while the missing-file
            // message is showing.
            if (!FirstPageManager._instance.successToast.activeInHierarchy)
            {
                FileInfo file = new FileInfo(path);
                if (file.Exists)
                {
                    SecondPageManager._instance.stopRecognizeFile = false;
                    SecondPageManager._instance.stopOrContinueRecognizeText.text = "暂停";
                    FirstPageManager._instance.NotClickToOCR = true;
                    ButtonManager.Instance().SetinteractableInOCRProgress(false);
                    SecondPageManager._instance.lastList.SetActive(false);
                    if (SecondPageManager._instance.slider.activeInHierarchy)
                    {
                    }
                    else
                    {
                        FirstPageManager._instance.first = true;
                        FirstPageManager._instance.GetFile = true;
                        FirstPageManager._instance.hasIdentifyCount = 0;
                        FirstPageManager._instance.hasIdentifyItem.Clear();
                        FirstPageManager._instance.toIdentifyCount = 0;
                        // These resets run only when no batch is in progress, so an active batch
                        // keeps its counts and page label.
                        SecondPageManager._instance.sliderValuePage.text = "1/1";
                    }
                    FirstPageManager._instance.selectFilePath.Enqueue(path);
                    CountManager._instance.AddHistoryList(path);

                }
                else
                {
                    Debug.Log("文件不存在");
                    FirstPageManager._instance.successToast.transform.Find("Text").GetComponent<Text>().text = "文件不存在！";
                    StartCoroutine(FirstPageManager._instance.ShowCodeToast(FirstPageManager._instance.successToast));
                }
                
            }
            
        });
    }
    

    // Update is called once per frame
    void Update() {
		
	}


}
