/*
 * Extracts a zip with SharpZipLib's ZipFile into a folder, entry by entry in archive order. The
 * optional callback's OnPostUnzip runs after each entry is written, and OnFinished runs once at
 * the end with the overall result. Any exception stops the loop, is logged through
 * CommonData.WriteIntoTxt and makes the result false. Entries already written stay on disk.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Unpacks an update zip, reporting each entry and the end to a callback.
/// </summary>
public class ZipUtility
{
    /// <summary>
    /// Both methods do nothing here; a caller subclasses this and overrides the ones it needs.
    /// </summary>
    public class UnzipCallback
    {
        public virtual void OnPostUnzip(ZipEntry _entry)
        {
        }

        public virtual void OnFinished(bool _result)
        {
        }
    }

    /// <summary>
    /// Extracts every entry under outputDirectory, making its folders. False, and OnFinished(false),
    /// when the zip can't be read.
    /// </summary>
    public static bool UnzipFile(string zipFile, string outputDirectory, string password, UnzipCallback callback)
    {
        bool result = true;
        try
        {
            using (ZipFile zip = new ZipFile(zipFile))
            {
                // A null or empty password leaves Password unset, so only unencrypted entries can
                // be read.
                if (!string.IsNullOrEmpty(password))
                {
                    zip.Password = password;
                }
                foreach (ZipEntry entry in zip)
                {
                    string target = Path.Combine(outputDirectory, entry.Name);
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                    }
                    else
                    {
                        // The parent folder is created here because an archive may list a file
                        // without a separate directory entry for its folder.
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (Stream input = zip.GetInputStream(entry))
                        using (FileStream output = File.Create(target))
                        {
                            input.CopyTo(output);
                        }
                    }
                    if (callback != null)
                    {
                        callback.OnPostUnzip(entry);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            CommonData.WriteIntoTxt("UnzipFile: " + ex.Message);
            result = false;
        }
        // OnFinished sits after the try, so it runs for success and failure alike; an exception
        // thrown inside OnPostUnzip also lands in the catch and yields false.
        if (callback != null)
        {
            callback.OnFinished(result);
        }
        return result;
    }
}
