// Stand-in for the Apewer library (no registry serves it), written from the project's calls.
using System;

namespace Apewer.Web
{

    /// <summary>Web API utilities.</summary>
    public static class ApiUtility
    {

        /// <summary>The name/value pairs of a URL query ("?a=1&amp;b=2" or "a=1&amp;b=2"), in order.</summary>
        /// <param name="query">The query text.</param>
        /// <param name="decode">Decode %XX and '+' in names and values.</param>
        public static StringPairs Parameters(string query, bool decode = true)
        {
            var pairs = new StringPairs();
            if (string.IsNullOrEmpty(query)) return pairs;
            if (query.StartsWith("?")) query = query.Substring(1);
            foreach (var part in query.Split('&'))
            {
                if (part.Length < 1) continue;
                var index = part.IndexOf('=');
                var name = index < 0 ? part : part.Substring(0, index);
                var value = index < 0 ? "" : part.Substring(index + 1);
                if (decode)
                {
                    name = Uri.UnescapeDataString(name.Replace('+', ' '));
                    value = Uri.UnescapeDataString(value.Replace('+', ' '));
                }
                pairs.Add(name, value);
            }
            return pairs;
        }

    }

}
