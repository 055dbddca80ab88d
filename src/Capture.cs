using UnityEngine;

/// <summary>
/// The screen capture and region drawing. The scripts only read and clear drawFlag.
/// </summary>
public class Capture : MonoBehaviour
{
    public static Capture _instance;

    public bool drawFlag;

    void Awake()
    {
        _instance = this;
    }
}
