namespace VeldaVia.IO;

/// <summary>
/// Holds no members; this file adds no extension methods.
/// </summary>
internal class CustomExtensions
{
}
