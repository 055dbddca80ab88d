// Stand-in for the TEXDraw formula-text add-on, written for this project so its scripts run on Mono
// with the Unity engine stand-in: the component keeps its text; nothing is rendered.
using UnityEngine.UI;

namespace TexDrawLib
{
    public interface ITEXDraw
    {
        string text { get; set; }
    }
}

public class TEXDraw : MaskableGraphic, TexDrawLib.ITEXDraw
{
    public string text { get; set; } = "";
}
