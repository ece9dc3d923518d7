namespace VeldaVia.IO;

/// <summary>
/// String extensions of the readers.
/// </summary>
internal static class CustomExtensions
{
    /// <summary>
    /// Text hook of version 3.8.0 messages: the given text with the tip number; no other text is
    /// looked up in this build, so the given text is returned as it is.
    /// </summary>
    internal static string Tips3_8_0(this string text, int tipNumber)
    {
        return text;
    }
}
