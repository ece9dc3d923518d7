using System.Collections.Generic;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// The client's texts by name; a name without a text is its own text.
    /// </summary>
    internal static class Res
    {
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "TestConnection", "测试连接" }
        };

        internal static string Str(string name)
        {
            string text;
            return texts.TryGetValue(name, out text) ? text : name;
        }
    }
}
