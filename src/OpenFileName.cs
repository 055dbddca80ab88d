using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Windows OPENFILENAME structure handed to the open and save dialogs; the dialog writes the
/// chosen path into the file buffer.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public struct OpenFileName
{
    public int structSize;
    public IntPtr dlgOwner;
    public string filter;
    public string file;
    public int maxFile;
    public string fileTitle;
    public int maxFileTitle;
    public string initialDir;
    public string title;
    public int flags;
    public string defExt;
}
