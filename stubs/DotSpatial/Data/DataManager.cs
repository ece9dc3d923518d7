// Stand-in for DotSpatial.Data's DataManager and IProgressHandler: the shared place where data
// loading reports its progress.
namespace DotSpatial.Data
{
    /// <summary>
    /// Receives progress: a key naming the work, a percentage and a message.
    /// </summary>
    public interface IProgressHandler
    {
        void Progress(string key, int percent, string message);
    }

    public class DataManager
    {
        public static DataManager DefaultDataManager { get; } = new DataManager();

        public IProgressHandler ProgressHandler { get; set; }
    }
}

// DotSpatial.Data.Forms, which the region map imports and uses nothing of: a namespace is seen
// from another assembly only through a type in it.
namespace DotSpatial.Data.Forms
{
    internal static class NamespaceMarker
    {
    }
}
