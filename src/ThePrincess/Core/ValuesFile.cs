using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ThePrincess.Core
{
    /// <summary>
    /// Plain text files of name=value lines, the form settings and level statistics are kept in.
    /// </summary>
    internal static class ValuesFile
    {
        /// <summary>
        /// The values of the file; lines without '=' are passed over.
        /// </summary>
        public static Dictionary<string, string> Read(string path)
        {
            var values = new Dictionary<string, string>();
            foreach (var pair in File.ReadAllLines(path).Select(line => line.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2))
            {
                values[pair[0]] = pair[1];
            }

            return values;
        }
    }
}
