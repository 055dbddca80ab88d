/*
 * Switches hover-dependent panels according to the button's name. Open shows histories_bg and
 * hides putoutbg, save hides both, and PutOut shows only putoutbg. Five other buttons hide their
 * parent's formulabg, and Formula recognition shows it. Entering any other button clears
 * ImageManager.ListCanHide, and leaving any button sets it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnHoverListItemBtn : MonoBehaviour ,IPointerEnterHandler, IPointerExitHandler {

	// Use this for initialization
	void Start () {
		
	}
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (this.name == "Open" )
        {
            // Both panels are looked up two levels up, so the button must sit under a grandparent
            // that has these children.
            this.transform.parent.parent.Find("histories_bg").gameObject.SetActive(true);
            this.transform.parent.parent.Find("putoutbg").gameObject.SetActive(false);
        }

        if (this.name == "save")
        {
            this.transform.parent.parent.Find("histories_bg").gameObject.SetActive(false);
            this.transform.parent.parent.Find("putoutbg").gameObject.SetActive(false);
        }
        if (this.name == "PutOut")
        {
            this.transform.parent.parent.Find("histories_bg").gameObject.SetActive(false);
            this.transform.parent.parent.Find("putoutbg").gameObject.SetActive(true);
        }
           

        if (this.name == "ReRecognize"|| this.name == "Screenshot recognition" || this.name == "draw" || this.name == "find replace" || this.name== "proofreading")
        {
            this.transform.parent.Find("formulabg").gameObject.SetActive(false);
        }
            
        // Only this test has an else, so the ListCanHide reset runs for every other name,
        // including names that match none of the tests above.
        if (this.name == "Formula recognition")
            this.transform.parent.Find("formulabg").gameObject.SetActive(true);
        else
        {
            ImageManager._instance.ListCanHide = false;
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        ImageManager._instance.ListCanHide = true;
    }
    // Update is called once per frame
    void Update () {
		
	}
}
