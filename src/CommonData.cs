using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Values shared by every script: the program's version, the addresses of the online services
/// and the log file that WriteIntoTxt appends to.
/// </summary>
public class CommonData
{
    /// <summary>
    /// Digits and dots only: UpdateManager compares versions part by part with System.Version.
    /// </summary>
    public static string Version = "1.0.0";

    /// <summary>
    /// Base address of the online services (OCR, usage events, phone files, updates).
    /// </summary>
    public static string ServerUrl = "http://localhost:8765/";

    public static string HelpUrl { get { return ServerUrl + "help"; } }

    public static string FeedbackUrl { get { return ServerUrl + "feedback"; } }

    /// <summary>
    /// Appends one line to log.txt in the persistent data folder.
    /// </summary>
    public static void WriteIntoTxt(string message)
    {
        File.AppendAllText(Path.Combine(Application.persistentDataPath, "log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + Environment.NewLine);
    }
}
