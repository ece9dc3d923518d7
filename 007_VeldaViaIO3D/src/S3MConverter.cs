/*
 * Holds an internal class that has no members or behavior.
 */
namespace VeldaVia.IO._3D
{
    class S3MConverter
    {
        //无开发
    }
}
