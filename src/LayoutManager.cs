using System;
using UnityEngine;

/// <summary>
/// Window-level actions: closing the program and hiding the Windows taskbar for a desktop capture.
/// </summary>
public class LayoutManager : MonoBehaviour
{
    public static LayoutManager _instance;

    void Awake()
    {
        _instance = this;
    }

    public void Close()
    {
        Application.Quit();
    }

    public void HideTaskBar()
    {
        IntPtr taskBar = DllScript.FindWindow("Shell_TrayWnd", null);
        DllScript.ShowWindow(taskBar, 0);
    }
}
