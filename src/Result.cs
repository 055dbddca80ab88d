using UnityEngine;

/// <summary>
/// One page's recognition: its text, the layout list ("Character,"/"Pictures," entries), and the
/// row index, left edge and texture of each picture cut from the page.
/// </summary>
public class Result
{
    public string text = string.Empty;

    public int[] PicRealIndex = new int[0];

    public int[] PicRealPos_X = new int[0];

    public Texture2D[] textures = new Texture2D[0];

    public string imageDetail = string.Empty;
}
