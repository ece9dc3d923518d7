/*
 * Holds an internal class that has no members or behavior.
 */
namespace VeldaVia.IO._3D
{
    class I3SConverter
    {
        //无开发
    }
}
