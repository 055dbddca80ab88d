// Stand-in for the Windows Script Host shortcut library, written for this project so its scripts run on
// Mono with the Unity engine stand-in: Save() writes a small text file at the shortcut's path naming its target.
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public class WshShellClass : WshShell
    {
        /// <summary>An IWshShortcut for that path; nothing is written until Save.</summary>
        public object CreateShortcut(string PathLink) => new WshShortcut(PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }

    class WshShortcut : IWshShortcut
    {
        public WshShortcut(string path) { FullName = path; }
        public string FullName { get; }
        public string TargetPath { get; set; } = "";
        public string WorkingDirectory { get; set; } = "";
        public string Description { get; set; } = "";
        public string IconLocation { get; set; } = "";
        public int WindowStyle { get; set; } = 1;

        public void Save() => File.WriteAllText(FullName,
            "[Shortcut]\nTarget=" + TargetPath + "\nWorkingDirectory=" + WorkingDirectory + "\nDescription=" + Description +
            "\nIconLocation=" + IconLocation + "\nWindowStyle=" + WindowStyle + "\n", new UTF8Encoding(false));
    }
}
