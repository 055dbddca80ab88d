/// <summary>
/// Quarter turns to the right of a page image, 0 to 3.
/// </summary>
public enum ImageRotateEnum
{
    Rotate0 = 0,
    Rotate90 = 1,
    Rotate180 = 2,
    Rotate270 = 3
}
