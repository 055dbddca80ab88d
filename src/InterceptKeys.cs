/// <summary>
/// Guard shared by recognition and the capture modes: while it is set, no capture starts.
/// </summary>
public class InterceptKeys
{
    public static bool GetQuickKeyDown;
}
