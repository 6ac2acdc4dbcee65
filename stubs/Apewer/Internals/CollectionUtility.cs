// Stand-in for the Apewer library (no registry serves it), written from the project's calls.
using System;
using System.Collections.Generic;

namespace Apewer.Internals
{

    /// <summary>Collection utilities.</summary>
    public static class CollectionUtility
    {

        /// <summary>The result of a function for each item, as an array; empty for null.</summary>
        public static TResult[] Map<T, TResult>(IEnumerable<T> items, Func<T, TResult> selector)
        {
            if (selector == null) throw new ArgumentNullException(nameof(selector));
            var list = new List<TResult>();
            if (items != null)
            {
                foreach (var item in items) list.Add(selector(item));
            }
            return list.ToArray();
        }

    }

}
