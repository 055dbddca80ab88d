/*
 * Gives buttons hover feedback chosen by the GameObject's name. Ten named buttons show their first
 * child, which Start hides, only while hovered. "pic" sets ImageManager.ToScale while hovered.
 * "Screen" raises SecondPageManager.formulaListActive, and Update opens the formula list once the
 * pointer has stayed on it for over a second. Every enter and exit also swaps the cursor between
 * mouseTextures[0] and [1], so the array needs at least two textures.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnHoverButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,IPointerUpHandler {

    /// <summary>
    /// The hover child of the ten named buttons. It stays null for other names, which is why every
    /// use sits behind the same name test.
    /// </summary>
    GameObject obj;
    /// <summary>
    /// Index 0 is the normal cursor and index 1 the hover cursor. Start already applies index 0.
    /// </summary>
    public Texture2D[] mouseTextures;
    private GameObject formulaList;
   
    // Use this for initialization
    void Start() {
        if (this.name == "RotateRight"
                 || this.name == "RotateLeft"
                 || this.name == "lastPage"
                 || this.name == "nextPage"
                 || this.name == "Delete"
                 || this.name == "amplify"
                 || this.name == "scale" ||
                this.name=="loadImageFromWX" ||
                this.name == "Add"||
                this.name=="Open")
        {
            obj = this.transform.GetChild(0).gameObject;
            obj.SetActive(false);
        }
        if (this.name == "Screen")
        {
            // Goes up two parents to the sibling List/formulaList. The hierarchy must match, or
            // Start throws here.
            formulaList  = this.transform.parent.parent.Find("List/formulaList").gameObject;
            formulaList.SetActive(false);
        }
        Cursor.SetCursor(mouseTextures[0], Vector2.zero, CursorMode.Auto);
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (this.name == "RotateRight"
                || this.name == "RotateLeft"
                || this.name == "lastPage"
                || this.name == "nextPage"
                || this.name == "Delete"
                || this.name == "amplify"
                || this.name == "scale" ||
                this.name == "loadImageFromWX" ||
                this.name=="Add"||
                this.name=="Open")
        {
            obj.SetActive(true);
        }
        if (this.name == "pic")
        {
            ImageManager._instance.ToScale = true;
        }
        if (this.name == "Screen")
        {
            SecondPageManager._instance.formulaListActive = true;
            // The timer restarts on both enter and exit, so only a continuous hover counts toward
            // the delay.
            timer = 0;
        }

        Cursor.SetCursor(mouseTextures[1], Vector2.zero, CursorMode.Auto);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (this.name == "RotateRight"
              || this.name == "RotateLeft"
              || this.name == "lastPage"
              || this.name == "nextPage"
              || this.name == "Delete"
              || this.name == "amplify"
              || this.name == "scale" ||
              this.name == "loadImageFromWX" ||
              this.name == "Add"||
              this.name=="Open")
        {
            obj.SetActive(false);
        }
        if (this.name == "pic")
        {
            ImageManager._instance.ToScale = false;
        }
        if (this.name == "Screen")
        {
            SecondPageManager._instance.formulaListActive = false;
            timer = 0;
        }

        Cursor.SetCursor(mouseTextures[0], Vector2.zero, CursorMode.Auto);
    }

    // Update is called once per frame
    public  float timer = 0;
    void Update() {
        // Only the Screen button counts. Exit clears the shared flag and stops the count. Example:
        // at 60 fps, deltaTime is about 0.0167, so the timer passes 1 on about the 61st frame
        // after entry.
        if (SecondPageManager._instance.formulaListActive && this.name == "Screen")
        {
            timer += Time.deltaTime;
            if (timer > 1)
            {
                // Clearing the flag makes the list open once per hover. ListCanHide is set on
                // ImageManager as the list appears.
                timer = 0;
                formulaList.SetActive(true);
                ImageManager._instance.ListCanHide = true;
                SecondPageManager._instance.formulaListActive = false;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
