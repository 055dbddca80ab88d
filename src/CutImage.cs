/// <summary>
/// Cuts the captured region out of the screen; SecondPageManager creates one.
/// </summary>
public class CutImage
{
}
