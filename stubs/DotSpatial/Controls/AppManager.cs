// Stand-in for DotSpatial's application manager and extensions: AppManager (the component that
// ties the map to its plug-ins), IExtension and the Extension base of the plug-ins.
using System.ComponentModel;

namespace DotSpatial.Controls
{
    public interface IExtension
    {
        void Activate();
        void Deactivate();
    }

    /// <summary>
    /// A plug-in; it reaches the map through App.
    /// </summary>
    public abstract class Extension : IExtension
    {
        public AppManager App { get; set; }

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }
    }

    public class AppManager : Component
    {
        /// <summary>
        /// The map the extensions work on.
        /// </summary>
        public IMap Map { get; set; }

        /// <summary>
        /// The stand-in has no catalogue of plug-in assemblies to load: extensions are created and
        /// given this manager by the code that uses them.
        /// </summary>
        public void LoadExtensions()
        {
        }
    }
}
