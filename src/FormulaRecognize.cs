/*
 * Finds the formula recognition panels under the object tagged UI when the component wakes, hides
 * both, and keeps the formula's ITEXDraw and the LaTeX Text through the static _instance.
 */
using TexDrawLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The formula panels: the capture panel, and the formula with its LaTeX text.
/// </summary>
public class FormulaRecognize : MonoBehaviour
{
    public static FormulaRecognize _instance;

    private Transform UIRoot;

    public GameObject capturePanel;

    public GameObject FormulaPanel;

    public ITEXDraw formulaText;

    public Text latexText;

    void Awake()
    {
        _instance = this;
        // If no active object carries the UI tag, the lookup gives null and reading its transform
        // throws, so Awake stops before any panel is found.
        UIRoot = GameObject.FindGameObjectWithTag("UI").transform;
        capturePanel = UIRoot.Find("Panel/FormulaRecognize/capturePanel").gameObject;
        capturePanel.SetActive(false);
        FormulaPanel = UIRoot.Find("Panel/FormulaRecognize/FormulaPanel").gameObject;
        FormulaPanel.SetActive(false);
        // Transform.Find also finds inactive children, so both lookups still work after
        // FormulaPanel was deactivated above.
        formulaText = FormulaPanel.transform.Find("formula").GetComponent<ITEXDraw>();
        latexText = FormulaPanel.transform.Find("latex").GetComponent<Text>();
    }
}
