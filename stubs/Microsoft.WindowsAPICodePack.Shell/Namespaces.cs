// Stand-in for the Windows API Code Pack's shell objects and taskbar. MapControl imports these namespaces
// but calls none of their members, so each holds one empty class.
namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellObject
    {
    }
}

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class TaskbarManager
    {
    }
}
