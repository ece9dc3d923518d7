// Plain stand-in for the Windows Script Host COM interop (IWshRuntimeLibrary): the shell and shortcut
// interfaces that desktop-shortcut code casts the COM object to. Nothing implements them here, so the
// cast fails and the caller reports that no shortcut was made.
namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string Arguments { get; set; }
        string Description { get; set; }
        string TargetPath { get; set; }
        int WindowStyle { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }
}
