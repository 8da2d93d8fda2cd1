using System.Reflection;

namespace EmbeddedResources.Decoding
{
    /// <summary>
    /// Reads the strings of the embedded string table by their key.
    /// </summary>
    internal static class ResourceDecryptor
    {
        /// <summary>
        /// The table is loaded once, on the first lookup. The default Lazy mode lets only one
        /// thread run Load.
        /// </summary>
        private static readonly Lazy<Dictionary<int, string>> Strings = new Lazy<Dictionary<int, string>>(Load);

        internal static string LoadEmbeddedString(int key)
        {
            if (!Strings.Value.TryGetValue(key, out var value))
            {
                // A missing key throws instead of returning null.
                throw new KeyNotFoundException($"The string table has no entry {key}.");
            }
            return value;
        }

        private static Dictionary<int, string> Load()
        {
            var assembly = typeof(ResourceDecryptor).Assembly;
            // Single throws unless exactly one resource name ends with ".StringTable.txt".
            var name = assembly.GetManifestResourceNames().Single(n => n.EndsWith(".StringTable.txt", StringComparison.Ordinal));
            using var reader = new StreamReader(assembly.GetManifestResourceStream(name));
            var strings = new Dictionary<int, string>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var separator = line.IndexOf('=');
                // Lines without '=' or starting with '=' are skipped. The value keeps everything
                // after the first '='. A non-numeric key throws, and a repeated key overwrites the
                // earlier one.
                if (separator > 0)
                {
                    strings[int.Parse(line.Substring(0, separator))] = line.Substring(separator + 1);
                }
            }
            return strings;
        }
    }
}
