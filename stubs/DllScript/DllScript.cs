/*
 * Stand-in for the program's Windows calls (comdlg32 and user32): Windows and its dialogs can't
 * run here. A file dialog prints its title and reads the answer from standard input, one line, as
 * a user types a name into it ("a.png|b.png" for several files; an empty line cancels), and
 * writes the paths in Windows form, with backslashes, into the file buffer of the OpenFileName it
 * was handed, separated by NULs, as the Windows dialog does. MessageBox prints its caption and
 * text and reads one line: 1 is OK, anything else Cancel. The window calls only report.
 * Compiled into the program's assembly, since OpenFileName is the program's own type.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

public class DllScript
{
    public static IntPtr GetForegroundWindow()
    {
        return new IntPtr(1);
    }

    public static bool GetOpenFileName([In, Out] OpenFileName ofn)
    {
        return FileDialog(ofn);
    }

    public static bool GetSaveFileName([In, Out] OpenFileName ofn)
    {
        return FileDialog(ofn);
    }

    public static int MessageBox(IntPtr hWnd, string text, string caption, int type)
    {
        Console.WriteLine("[" + caption + "] " + text + " (1 = OK)");
        string answer = Console.In.ReadLine();
        return answer != null && answer.Trim() == "1" ? 1 : 2;
    }

    public static IntPtr FindWindow(string className, string windowName)
    {
        return new IntPtr(2);
    }

    public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
    {
        Console.WriteLine("ShowWindow " + hWnd + " " + (nCmdShow == 0 ? "hidden" : "shown"));
        return true;
    }

    private static unsafe bool FileDialog(OpenFileName ofn)
    {
        Console.WriteLine("[" + ofn.title + "] file name:");
        string answer = Console.In.ReadLine();
        if (string.IsNullOrEmpty(answer) || answer.Trim() == string.Empty)
        {
            return false;
        }
        string[] names = answer.Split('|');
        for (int i = 0; i < names.Length; i++)
        {
            names[i] = Path.GetFullPath(names[i].Trim()).Replace('/', '\\');
        }
        string value = string.Join("\0", names) + "\0\0";
        fixed (char* buffer = ofn.file)
        {
            int length = Math.Min(value.Length, ofn.file.Length);
            for (int i = 0; i < length; i++)
            {
                buffer[i] = value[i];
            }
        }
        return true;
    }
}
