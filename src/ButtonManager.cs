/*
 * Switches whole groups of editor buttons between clickable and locked for each editor state:
 * recognition running, drawing, proofreading, searching or deleting, everything deleted, and
 * recognition finished. Every state method reaches the scene through the shared SecondPageManager,
 * CountManager and ImageManager instances and routes each change through the two Setinteractable
 * overloads. SetinteractableInOCRProgress and SetInteractableAfterOCR are a pair: the first sets
 * InterceptKeys.GetQuickKeyDown, shows OCRPanel and locks the panels, and the second clears the
 * flag, hides the panel and unlocks them. The draw method also records the current text on
 * ImageManager's RevokeStack, and the proofreading method reads that stack and ReStoreStack to
 * decide whether the undo and redo buttons may come back.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ButtonManager
{
    static ButtonManager _instance;
    ButtonManager()
    {
    }
    /// <summary>
    ///Singleton instace
    /// </summary>
    /// <returns>ButtonManager.Instance</returns>
    public static ButtonManager Instance()
    {
        if (_instance == null)
        {
            _instance = new ButtonManager();
        }
        return _instance;
    }

    /// <summary>
    /// Applies one state to every Button under the transform, including one on the transform
    /// itself. GetComponentsInChildren called without includeInactive skips buttons on inactive
    /// objects, so those keep their old state.
    /// </summary>
    public void Setinteractable(Transform transform, bool interactable)
    {
        var button = transform.GetComponentsInChildren<UnityEngine.UI.Button>();
        foreach (var item in button)
        {

            item.interactable = interactable;
        }

    }

    /// <summary>
    /// Also turns any OnHoverListItemBtn component on or off with the button, so that component
    /// does not run while the button is locked. A null button throws.
    /// </summary>
    public void Setinteractable(UnityEngine.UI.Button button, bool interactable)
    {
        button.interactable = interactable;
        if (button.GetComponent<OnHoverListItemBtn>())
        {
            button.GetComponent<OnHoverListItemBtn>().enabled = (interactable);
        }

    }
    /// <summary>
    /// The interactable argument is not read. Every group here is always locked. The previous and
    /// next page buttons are locked only when their index is -1; otherwise they keep whatever state
    /// they had.
    /// </summary>
    public void SetinteractableInOCRProgress(bool interactable = false)
    {
        InterceptKeys.GetQuickKeyDown = true;
        SecondPageManager._instance.UpAndDownArrow = false;
        SecondPageManager._instance.OCRPanel.SetActive(true);
        Setinteractable(SecondPageManager._instance.Top, false);
        Setinteractable(SecondPageManager._instance.Tools, false);
        Setinteractable(SecondPageManager._instance.Tools_left, false);
        Setinteractable(CountManager._instance.userBtn, false);
        Setinteractable(SecondPageManager._instance.RightPanel_Top, false);
        Setinteractable(SecondPageManager._instance.SmallPanel_Top, false);
        if (ImageManager._instance.lastPageIndex == -1)
        {
            Setinteractable(SecondPageManager._instance.lastPage, false);

        }
        if (ImageManager._instance.nextPageIndex == -1)
        {
            Setinteractable(SecondPageManager._instance.nextPage, false);
        }
        Setinteractable(SecondPageManager._instance.RevokeBtn, false);
        Setinteractable(SecondPageManager._instance.RestoreBtn, false);
    }

    /// <summary>
    /// Passing false locks the panels and shows OCRPanel, and passing true reverses both, so one
    /// method serves both the start and the end of drawing. Revoke and Restore stay locked in both
    /// cases.
    /// </summary>
    public void SetInteractableOnDraw(bool interactable)
    {
        SecondPageManager._instance.RightDownCanInstantiate = interactable;
        SecondPageManager._instance.UpAndDownArrow = interactable;
        SecondPageManager._instance.OCRPanel.SetActive(!interactable);
        Setinteractable(SecondPageManager._instance.Top, interactable);
        Setinteractable(SecondPageManager._instance.Tools, interactable);
        Setinteractable(SecondPageManager._instance.Tools_left, interactable);
        Setinteractable(SecondPageManager._instance.SmallPanel_Top, interactable);
        Setinteractable(SecondPageManager._instance.RightPanel_Top, interactable);
        Setinteractable(CountManager._instance.userBtn, interactable);
        Setinteractable(SecondPageManager._instance.RevokeBtn, false);
        Setinteractable(SecondPageManager._instance.RestoreBtn, false);
       
        // Every call with non-empty text pushes it onto RevokeStack, so calling with false and
        // then true on the text "abc" leaves two "abc" entries.
        if(ImageManager._instance.TextField.text != string.Empty)
        ImageManager._instance.RevokeStack.Push(ImageManager._instance.TextField.text);
    }

    /// <summary>
    /// Unlike the OCR and draw methods, this leaves OCRPanel, the page buttons and InterceptKeys
    /// untouched.
    /// </summary>
    public void SetInteractableOnProofreadingOrSearchOrDelete(bool interactable)
    {
        SecondPageManager._instance.UpAndDownArrow = interactable;
        Setinteractable(SecondPageManager._instance.Top, interactable);
        Setinteractable(SecondPageManager._instance.Tools, interactable);
        Setinteractable(SecondPageManager._instance.Tools_left, interactable);
        Setinteractable(SecondPageManager._instance.SmallPanel_Top, interactable);
        Setinteractable(SecondPageManager._instance.RightPanel_Top, interactable);
        Setinteractable(CountManager._instance.userBtn, interactable);


        Debug.Log(ImageManager._instance.RevokeStack.Count);

        // These checks only run when unlocking. With RevokeStack.Count of 1 both undo buttons are
        // locked, while a count of 2 leaves them as the group calls set them. RevokeBtn is set
        // directly, so any OnHoverListItemBtn on it is not switched, unlike editList_RevokeBtn.
        if (ImageManager._instance.RevokeStack.Count <= 1 && interactable)
        {
            Setinteractable(SecondPageManager._instance.editList_RevokeBtn, false);
            SecondPageManager._instance.RevokeBtn.interactable = (false);
        }
        // A ReStoreStack that is still empty locks both restore buttons, but only when unlocking.
        if (ImageManager._instance.ReStoreStack.Count < 1 && interactable)
        {
            Setinteractable(SecondPageManager._instance.editList_RestoreBtn, false);
            SecondPageManager._instance.RestoreBtn.interactable = (false);
        }
    }
    /// <summary>
    /// Top is not touched here. CountManager's userBtn is locked and then unlocked further down, so
    /// the later call decides: it ends up clickable.
    /// </summary>
    public void SetInteractableOnDeleteAll()
    {
        SecondPageManager._instance.UpAndDownArrow = false;
        Setinteractable(SecondPageManager._instance.Tools, false);
        Setinteractable(SecondPageManager._instance.Tools_left, false);
        Setinteractable(SecondPageManager._instance.SmallPanel_Top, false);
        Setinteractable(SecondPageManager._instance.RightPanel_Top, false);
        Setinteractable(CountManager._instance.userBtn, false);
        Setinteractable(SecondPageManager._instance.fileList_SaveBtn, false);
        Setinteractable(SecondPageManager._instance.fileList_PutOutBtn, false);
        Setinteractable(SecondPageManager._instance.editList_leftRotateBtn, (false));
        Setinteractable(SecondPageManager._instance.editList_rightRotateBtn, (false));
        Setinteractable(SecondPageManager._instance.editList_RestoreBtn, false);
        Setinteractable(SecondPageManager._instance.editList_RevokeBtn, false);
        Setinteractable(SecondPageManager._instance.toolList_drawBtn, false);
        Setinteractable(SecondPageManager._instance.toolList_findAndReplaceBtn, false);
        Setinteractable(SecondPageManager._instance.list_InnerBtn, false);
        Setinteractable(SecondPageManager._instance.toolList_proofreadingBtn, false);
        Setinteractable(SecondPageManager._instance.toolList_ReRecognizeBtn, false);
        // Only the buttons for adding, capturing, loading and minimizing, plus the user button,
        // stay usable. The editing, file and tool buttons stay locked.
        Setinteractable(SecondPageManager._instance.addBtn, true);
        Setinteractable(CountManager._instance.userBtn, true);
        Setinteractable(SecondPageManager._instance.CaptureBtn, true);
        Setinteractable(SecondPageManager._instance.innerOCRBtn, false);
        Setinteractable(SecondPageManager._instance.minimizeBtn, true);
        Setinteractable(SecondPageManager._instance.loadImageFromWXBtn, true);
        // Hides the left panel and the Open button and shows MiddleAdd, while keeping the delete
        // dialog's buttons clickable.
        SecondPageManager._instance.LeftPanel.gameObject.SetActive(false);
        SecondPageManager._instance.MiddleAdd.gameObject.SetActive(true);
        SecondPageManager._instance.delect_allSelect.interactable = (true);
        SecondPageManager._instance.delete_SureBtn.interactable = (true);
        SecondPageManager._instance.deleteCloseBtn.interactable = (true);
        SecondPageManager._instance.OpenBtn.gameObject.SetActive(false);

    }

    /// <summary>
    /// Reverses SetinteractableInOCRProgress. The group calls run before the page checks, so a page
    /// button with index -1 is locked again even if a group call had enabled it.
    /// </summary>
    public void SetInteractableAfterOCR()
    {
        InterceptKeys.GetQuickKeyDown = false;
        SecondPageManager._instance.OCRPanel.SetActive(false);
        SecondPageManager._instance.UpAndDownArrow = true;
        Setinteractable(SecondPageManager._instance.Top, true);
        Setinteractable(SecondPageManager._instance.Tools, true);
        Setinteractable(SecondPageManager._instance.Tools_left, true);
        Setinteractable(SecondPageManager._instance.SmallPanel_Top, true);
        Setinteractable(SecondPageManager._instance.RightPanel_Top, true);
        Setinteractable(CountManager._instance.userBtn, true);
        if (ImageManager._instance.lastPageIndex == -1)
        {
            Setinteractable(SecondPageManager._instance.lastPage, false);

        }
        if (ImageManager._instance.nextPageIndex == -1)
        {
            Setinteractable(SecondPageManager._instance.nextPage, false);
        }
        // Revoke and Restore stay locked after recognition, while the file, edit and tool list
        // buttons are unlocked one by one.
        Setinteractable(SecondPageManager._instance.RevokeBtn, false);
        Setinteractable(SecondPageManager._instance.RestoreBtn, false);
        Setinteractable(SecondPageManager._instance.fileList_SaveBtn, true);
        Setinteractable(SecondPageManager._instance.fileList_PutOutBtn, true);
        Setinteractable(SecondPageManager._instance.editList_leftRotateBtn, true);
        Setinteractable(SecondPageManager._instance.editList_rightRotateBtn, true);
        Setinteractable(SecondPageManager._instance.toolList_drawBtn, true);
        Setinteractable(SecondPageManager._instance.toolList_findAndReplaceBtn, true);
        Setinteractable(SecondPageManager._instance.list_InnerBtn, true);
        Setinteractable(SecondPageManager._instance.toolList_proofreadingBtn, true);
        Setinteractable(SecondPageManager._instance.toolList_ReRecognizeBtn, true);
        Setinteractable(SecondPageManager._instance.innerOCRBtn, true);
        // When the image's x scale is 1.1 or less, the zoom-out button is locked: a scale of 1.0
        // locks it, and 1.5 leaves it unchanged.
        if (ImageManager._instance.smallImage_Content.localScale.x <= 1.1f)
        {
            SecondPageManager._instance.smaller.interactable = (false);
        }
    }

    /// <summary>
    /// Same as the transform overload, but it also recolors the first Text under each button that
    /// has children. The second color is the lighter one, used for locked buttons. Buttons without
    /// children keep their label color.
    /// </summary>
    private void SetInteractable_ButtonAndText(Transform transform, bool interactable)
    {
        var button = transform.GetComponentsInChildren<UnityEngine.UI.Button>();
        foreach (var item in button)
        {
            if (item.transform.childCount>0)
            {
                if (interactable)
                {
                    item.transform.GetComponentInChildren<Text>().color = new Color(0.176f, 0.247f, 0.318f, 1f);
                }
                else
                {
                    item.transform.GetComponentInChildren<Text>().color = new Color(0.597f, 0.632f, 0.67f, 1f);
                }
            }
            item.interactable = interactable;
            if (item.GetComponent<OnHoverListItemBtn>())
            {
                item.GetComponent<OnHoverListItemBtn>().enabled = (interactable);
            }
        }
    }

   
}
