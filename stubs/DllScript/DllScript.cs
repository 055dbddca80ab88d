/*
 * Stand-in for the program's Windows calls (comdlg32 and user32): Windows and its dialogs can't
 * run here. A file dialog prints its title and reads the answer, one line, as a user types a name
 * into it ("a.png|b.png" for several files of one folder; an empty line cancels), and writes it
 * in Windows form, with backslashes, into the file buffer of the OpenFileName it was handed, as
 * the Windows dialog does: one file's full path, or for several the folder and then each file's
 * name, each ended by a NUL. MessageBox prints its caption and text and reads one line: 1 is OK,
 * anything else Cancel. An answer handed ahead of time (Answers, the player's answer command) is
 * read before standard input. The window calls only report.
 * Compiled into the program's assembly, since OpenFileName is the program's own type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

public class DllScript
{
    /// <summary>
    /// Answers for the next dialogs and message boxes, read before standard input.
    /// </summary>
    public static readonly Queue<string> Answers = new Queue<string>();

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
        string answer = ReadAnswer();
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
        string answer = ReadAnswer();
        if (string.IsNullOrEmpty(answer) || answer.Trim() == string.Empty)
        {
            return false;
        }
        string[] names = answer.Split('|').Select(name => Path.GetFullPath(name.Trim())).ToArray();
        if (names.Length > 1)
        {
            names = new[] { Path.GetDirectoryName(names[0]) }.Concat(names.Select(Path.GetFileName)).ToArray();
        }
        string value = string.Join("\0", names).Replace('/', '\\') + "\0\0";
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

    private static string ReadAnswer()
    {
        if (Answers.Count == 0)
        {
            return Console.In.ReadLine();
        }
        string answer = Answers.Dequeue();
        Console.WriteLine(answer);
        return answer;
    }
}
