// Stand-in for the Apewer library (no registry serves it), written from the project's calls:
// small collections and the Caption attribute.
using System;
using System.Collections.Generic;

namespace Apewer
{

    /// <summary>Title and description of a type or member, for display.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class CaptionAttribute : Attribute
    {
        public CaptionAttribute(string displayName = null, string description = null, string remark = null)
        {
            DisplayName = displayName;
            Description = description;
            Remark = remark;
        }

        public string DisplayName { get; }

        public string Description { get; }

        public string Remark { get; }
    }

    /// <summary>A list of text pairs (names may repeat, as HTTP headers).</summary>
    public class StringPairs : List<KeyValuePair<string, string>>
    {

        /// <summary>Adds a pair.</summary>
        public void Add(string key, string value) => Add(new KeyValuePair<string, string>(key, value));

        /// <summary>The value of the first pair with the name; null when there is none.</summary>
        public string GetValue(string name, bool ignoreCase = false)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (var pair in this)
            {
                if (string.Equals(pair.Key, name, comparison)) return pair.Value;
            }
            return null;
        }

    }

    /// <summary>A set of texts by name; a missing name reads as null.</summary>
    public class TextSet
    {

        Dictionary<string, string> _origin;

        /// <summary>An empty set.</summary>
        public TextSet()
        {
            _origin = new Dictionary<string, string>();
        }

        /// <summary>A set over a dictionary: its copy with clone, else the dictionary itself.</summary>
        public TextSet(Dictionary<string, string> origin, bool clone = false)
        {
            if (origin == null) _origin = new Dictionary<string, string>();
            else _origin = clone ? new Dictionary<string, string>(origin, origin.Comparer) : origin;
        }

        /// <summary>Reads or writes a text.</summary>
        public string this[string name]
        {
            get
            {
                if (name == null) return null;
                return _origin.TryGetValue(name, out string value) ? value : null;
            }
            set
            {
                if (name == null) return;
                _origin[name] = value;
            }
        }

        /// <summary>The dictionary that holds the texts.</summary>
        public Dictionary<string, string> Origin() => _origin;

    }

    /// <summary>An array that grows as items are added.</summary>
    public class ArrayBuilder<T>
    {

        T[] _items;
        int _length;

        public ArrayBuilder(int capacity = 0)
        {
            _items = new T[capacity > 0 ? capacity : 4];
        }

        /// <summary>Number of items.</summary>
        public int Length { get { return _length; } }

        /// <summary>The item at an index.</summary>
        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= _length) throw new ArgumentOutOfRangeException(nameof(index));
                return _items[index];
            }
        }

        /// <summary>Adds an item.</summary>
        public void Add(T item)
        {
            if (_length == _items.Length) Array.Resize(ref _items, _items.Length * 2);
            _items[_length++] = item;
        }

        /// <summary>The items as an array; with clear, the builder is emptied.</summary>
        public T[] Export(bool clear = false)
        {
            var result = new T[_length];
            Array.Copy(_items, result, _length);
            if (clear)
            {
                _items = new T[4];
                _length = 0;
            }
            return result;
        }

    }

}
