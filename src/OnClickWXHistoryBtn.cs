/*
 * Backs one row of a received-file list. Its button queues the row's file for recognition and
 * hides the phone list. Its toggle adds the row to, or removes it from, CountManager's toDelete
 * collection. The queueing steps match the history item click, but there is no file-existence
 * check and no history record.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnClickWXHistoryBtn : MonoBehaviour {

    public string info;
    public string filepath;
    public Text fileName;
    public Text time;
    public Button putIn;
    public Toggle Toggle;
    // Use this for initialization
    void Start() {
        putIn.onClick.AddListener(()=> {
            SecondPageManager._instance.stopRecognizeFile = false;
            SecondPageManager._instance.stopOrContinueRecognizeText.text = "暂停";
            FirstPageManager._instance.NotClickToOCR = true;
            ButtonManager.Instance().SetinteractableInOCRProgress(false);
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
                SecondPageManager._instance.sliderValuePage.text = "1/1";
            }
            // The path is queued as stored, without checking that the file exists.
            FirstPageManager._instance.selectFilePath.Enqueue(filepath);
            CountManager._instance.phoneList.SetActive(false);
        });
        Toggle.onValueChanged.AddListener((bool  isOn)=> {
            // Reads Toggle.isOn rather than the callback argument; both carry the new state.
            // Checking adds this row's GameObject and unchecking removes it.
            if (Toggle.isOn)
            {
                CountManager._instance.toDelete.Add(this.gameObject);
            }
            else
            {
                CountManager._instance.toDelete.Remove(this.gameObject);
            }
        });
    }
    
    // Update is called once per frame
    void Update() {
		
	}
}
