/*
 * Lets a UI element be dragged with the pointer, but only within a box marked by four marker
 * transforms. On pointer down it stores the vector from the pointer's canvas-local position to the
 * element's anchored position. Each drag event adds that offset to the new pointer position, then
 * clamps the result between the markers' local x and y. The cursor is confined to the window from
 * pointer down until pointer up, and both pointer up and end drag reset the offset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MyDrag : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IEndDragHandler {

    public RectTransform canvas;

    private RectTransform imgRect;
    private RectTransform searchAndFormulaPanelToGetPos;

    /// <summary>
    /// Keeps the grab point under the cursor instead of snapping the element's anchor to the
    /// pointer. If the conversion on pointer down fails, the offset stays zero.
    /// </summary>
    private Vector2 offset = Vector3.zero;
    /// <summary>
    /// Clamp bounds, truncated to whole units and re-read on every drag, so moving a marker takes
    /// effect on the next drag event.
    /// </summary>
    private int x_pos1;
    private int x_pos2;
    private int y_pos1;
    private int y_pos2;
    

    private RectTransform minX;
    private RectTransform maxX;
    private RectTransform minY;
    private RectTransform maxY;

    private float minWidth;
    private float maxWidth;

    private float minHeight;
    private float maxHeight;

    void Awake()
    {
        Transform UIRoot = GameObject.FindGameObjectWithTag("UI").transform;
        canvas = UIRoot.GetComponent<RectTransform>();
        imgRect = GetComponent<RectTransform>();
        // Awake needs a UI-tagged root with this child path and the four named marker children; if
        // any is missing, the chained GetComponent call throws here.
        searchAndFormulaPanelToGetPos = UIRoot.Find("Panel/searchAndFormulaPanelToGetPos").GetComponent<RectTransform>();
        minX = searchAndFormulaPanelToGetPos.transform.Find("minX").GetComponent<RectTransform>();
        maxX = searchAndFormulaPanelToGetPos.transform.Find("maxX").GetComponent<RectTransform>();
        minY = searchAndFormulaPanelToGetPos.transform.Find("minY").GetComponent<RectTransform>();
        maxY = searchAndFormulaPanelToGetPos.transform.Find("maxY").GetComponent<RectTransform>();
    }
    // Use this for initialization
    void Start() {

    }
    public void OnPointerDown(PointerEventData eventData)
    {
        Cursor.lockState = CursorLockMode.Confined;
        Vector2 localEvent = eventData.position;
        Vector2 locaMouse = new Vector2();
        bool success = RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, localEvent, eventData.enterEventCamera, out locaMouse);
        if (success)
        {
            // Example: an element at (100, 50) and a pointer at (120, 40) give an offset of (-20,
            // 10).
            offset = imgRect.anchoredPosition - locaMouse;
        }


    }
    public void OnDrag(PointerEventData eventData)
    {
       
        Vector2 localEvent = eventData.position;
        Vector2 locaMouse = new Vector2();
        bool success = RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, localEvent, eventData.enterEventCamera, out locaMouse);

        if (success) {
            x_pos1 = (int)minX.transform.localPosition.x;
            x_pos2 = (int)maxX.transform.localPosition.x;
            y_pos1 = (int)minY.transform.localPosition.y;
            y_pos2 = (int)maxY.transform.localPosition.y;

            // The element moves first and is then clamped. For example, with markers at x -300 and
            // 300, a raw x of 350 becomes 300.
            imgRect.anchoredPosition = (offset + locaMouse) ;
            Vector2 targetizedFormulaBgRectPos = new Vector2(Mathf.Clamp(imgRect.anchoredPosition.x, x_pos1, x_pos2), Mathf.Clamp(imgRect.anchoredPosition.y, y_pos1, y_pos2));
            Debug.Log(targetizedFormulaBgRectPos + " vertor " + x_pos1 + " x_pos1 " + x_pos2 + " x_pos2 " + y_pos1 + " y_pos1 " + y_pos2 + " y_pos2");
            imgRect.anchoredPosition = targetizedFormulaBgRectPos;
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        Cursor.lockState = CursorLockMode.None;
        offset = Vector2.zero;
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        offset = Vector2.zero;
    }

}
