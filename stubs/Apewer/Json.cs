// Stand-in for the Apewer library (no registry serves it), written from the project's calls:
// a JSON value (object, array, property or primitive), handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Apewer
{

    /// <summary>An object that gives its own JSON form.</summary>
    public interface IToJson
    {
        Json ToJson();
    }

    /// <summary>A key and its value; as JSON it is an object with the single property key: value.</summary>
    public class KeyValue<TKey, TValue>
    {
        public KeyValue(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }

    /// <summary>
    /// A JSON value. A Json converts to true when it holds a value (not null), and to its JSON text as a string.
    /// <para>The indexer reads a property as text: a string as it is, another value as its JSON text; null when
    /// the property is missing.</para>
    /// </summary>
    public class Json
    {

        JToken _token;
        JProperty _property;

        /// <summary>A new empty object.</summary>
        public Json()
        {
            _token = new JObject();
        }

        Json(JToken token, JProperty property = null)
        {
            _token = token;
            _property = property;
        }

        static Json Wrap(JToken token) => token == null ? null : new Json(token);

        /// <summary>Serializes objects of any type; otherwise only [Serializable] types, anonymous types,
        /// collections and dictionaries are written and other objects become null.</summary>
        public static bool ForceAll { get; set; }

        #region Make

        /// <summary>A new empty object.</summary>
        public static Json NewObject() => new Json(new JObject());

        static JsonSerializerSettings ParseSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal };

        /// <summary>Parses JSON text; null when the text is empty or not valid JSON.</summary>
        public static Json From(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            try
            {
                using (var reader = new JsonTextReader(new System.IO.StringReader(text)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Decimal;
                    var token = JToken.ReadFrom(reader);
                    if (reader.Read() && reader.TokenType != JsonToken.Comment) return null;
                    return Wrap(token);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>The JSON form of an object; null for null.</summary>
        /// <param name="entity">The object. An IToJson gives its own JSON; a Json is copied; a string is a JSON string.</param>
        /// <param name="lowerCase">Property names in lower case.</param>
        /// <param name="depth">Levels of objects and arrays to write (-1: all); deeper ones become null.</param>
        /// <param name="force">Serialize objects of any type (see <see cref="ForceAll"/>).</param>
        public static Json From(object entity, bool lowerCase = false, int depth = -1, bool force = false)
        {
            if (entity == null) return null;
            var token = ToToken(entity, lowerCase, depth < 0 ? int.MaxValue : depth, force || ForceAll, new HashSet<object>(ReferenceComparer.Instance));
            return Wrap(token);
        }

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }

        static JToken ToToken(object value, bool lowerCase, int depth, bool force, HashSet<object> path)
        {
            if (value == null || value is DBNull) return JValue.CreateNull();
            if (value is Json json) return json._token == null ? JValue.CreateNull() : json._token.DeepClone();
            if (value is JToken jt) return jt.DeepClone();
            if (value is string s) return new JValue(s);
            if (value is DateTime dt) return new JValue(dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            if (value is DateTimeOffset dto) return new JValue(dto.ToString("yyyy-MM-dd HH:mm:ss.fffzzz", CultureInfo.InvariantCulture));
            if (value is Guid || value is TimeSpan || value is char) return new JValue(value.ToString());
            if (value is byte[] bytes) return new JValue(Convert.ToBase64String(bytes));
            var type = value.GetType();
            if (type.IsEnum) return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (type.IsPrimitive || value is decimal) return new JValue(value);
            if (value is IToJson tj) return ToToken(tj.ToJson(), lowerCase, depth, force, path);

            if (depth < 1) return JValue.CreateNull();
            if (!type.IsValueType)
            {
                if (path.Contains(value)) return JValue.CreateNull();
                path.Add(value);
            }
            try
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValue<,>))
                {
                    var key = type.GetProperty("Key").GetValue(value);
                    var obj = new JObject();
                    obj[PropertyName(Convert.ToString(key, CultureInfo.InvariantCulture) ?? "", lowerCase)] = ToToken(type.GetProperty("Value").GetValue(value), lowerCase, depth - 1, force, path);
                    return obj;
                }
                if (value is IEnumerable<KeyValuePair<string, object>> pairs)
                {
                    var obj = new JObject();
                    foreach (var pair in pairs)
                    {
                        obj[PropertyName(pair.Key ?? "", lowerCase)] = ToToken(pair.Value, lowerCase, depth - 1, force, path);
                    }
                    return obj;
                }
                if (value is IDictionary dictionary)
                {
                    var obj = new JObject();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        obj[PropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture) ?? "", lowerCase)] = ToToken(entry.Value, lowerCase, depth - 1, force, path);
                    }
                    return obj;
                }
                if (value is IEnumerable enumerable)
                {
                    var array = new JArray();
                    foreach (var item in enumerable) array.Add(ToToken(item, lowerCase, depth - 1, force, path));
                    return array;
                }
                if (!force && !type.IsDefined(typeof(SerializableAttribute), false) && !IsAnonymous(type)) return JValue.CreateNull();
                var result = new JObject();
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length > 0 || property.GetGetMethod() == null) continue;
                    object v;
                    try { v = property.GetValue(value); } catch { continue; }
                    result[PropertyName(property.Name, lowerCase)] = ToToken(v, lowerCase, depth - 1, force, path);
                }
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    result[PropertyName(field.Name, lowerCase)] = ToToken(field.GetValue(value), lowerCase, depth - 1, force, path);
                }
                return result;
            }
            finally
            {
                if (!type.IsValueType) path.Remove(value);
            }
        }

        static string PropertyName(string name, bool lowerCase) => lowerCase ? name.ToLowerInvariant() : name;

        static bool IsAnonymous(Type type) => type.Name.Contains("AnonymousType") && type.IsDefined(typeof(CompilerGeneratedAttribute), false);

        #endregion

        #region Read

        /// <summary>This value is an object.</summary>
        public bool IsObject { get { return _token is JObject; } }

        /// <summary>The name of a property item (see <see cref="GetProperties"/>); null otherwise.</summary>
        public string Name { get { return _property?.Name; } }

        /// <summary>The value: a string, number or bool as such, an object or array as Json, null for null.</summary>
        public object Value { get { return Plain(_token); } }

        static object Plain(JToken token)
        {
            if (token == null) return null;
            switch (token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Object:
                case JTokenType.Array:
                    return new Json(token);
                case JTokenType.Property:
                    return Plain(((JProperty)token).Value);
                default:
                    return ((JValue)token).Value;
            }
        }

        static string TextOf(JToken token)
        {
            if (token == null) return null;
            switch (token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.String:
                    return (string)((JValue)token).Value;
                default:
                    return token.ToString(Formatting.None);
            }
        }

        /// <summary>The property of an object; null when it is missing or this is not an object.</summary>
        public Json GetProperty(string name)
        {
            if (!(_token is JObject obj) || name == null) return null;
            var token = obj[name];
            return token == null ? null : new Json(token);
        }

        /// <summary>The properties of an object, each with Name and Value; empty when this is not an object.</summary>
        public Json[] GetProperties()
        {
            var list = new List<Json>();
            if (_token is JObject obj)
            {
                foreach (var property in obj.Properties()) list.Add(new Json(property.Value, property));
            }
            return list.ToArray();
        }

        /// <summary>The items of an array; empty when this is not an array.</summary>
        public Json[] GetItems()
        {
            var list = new List<Json>();
            if (_token is JArray array)
            {
                foreach (var item in array) list.Add(new Json(item));
            }
            return list.ToArray();
        }

        /// <summary>Reads or writes a property as text (see the class remarks).</summary>
        public string this[string name]
        {
            get
            {
                if (!(_token is JObject obj) || name == null) return null;
                return TextOf(obj[name]);
            }
            set
            {
                SetProperty(name, value);
            }
        }

        #endregion

        #region Write

        /// <summary>Sets a property of an object to a value (converted as by <see cref="From(object, bool, int, bool)"/>).</summary>
        public void SetProperty(string name, object value = null)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (!(_token is JObject obj)) throw new InvalidOperationException("Json 不是对象，无法设置属性。");
            obj[name] = ToToken(value, false, int.MaxValue, true, new HashSet<object>(ReferenceComparer.Instance));
        }

        /// <summary>A copy whose property names start with a lower-case letter.</summary>
        public Json Camel()
        {
            if (_token == null) return this;
            return new Json(Camel(_token.DeepClone()));
        }

        static JToken Camel(JToken token)
        {
            if (token is JObject obj)
            {
                var result = new JObject();
                foreach (var property in obj.Properties())
                {
                    var name = property.Name;
                    if (name.Length > 0 && char.IsUpper(name[0])) name = char.ToLowerInvariant(name[0]) + name.Substring(1);
                    result[name] = Camel(property.Value);
                }
                return result;
            }
            if (token is JArray array)
            {
                var result = new JArray();
                foreach (var item in array) result.Add(Camel(item));
                return result;
            }
            return token;
        }

        #endregion

        #region Convert

        /// <summary>This value as an object of T; default when it does not fit (or an exception with throwException).</summary>
        public T Object<T>(bool throwException = false)
        {
            try
            {
                if (_token == null) return default(T);
                return _token.ToObject<T>(JsonSerializer.Create(ParseSettings));
            }
            catch
            {
                if (throwException) throw;
                return default(T);
            }
        }

        /// <summary>The items of an array as objects of T; empty when this is not an array.</summary>
        public T[] Array<T>(bool throwException = false)
        {
            if (!(_token is JArray)) return new T[0];
            return Object<T[]>(throwException) ?? new T[0];
        }

        /// <summary>The value of a Json as an object of T; default for null.</summary>
        public static T DeserializeObject<T>(Json json)
        {
            if (ReferenceEquals(json, null)) return default(T);
            return json.Object<T>(true);
        }

        /// <summary>The JSON text of an object, by Newtonsoft.Json.</summary>
        /// <param name="value">The object.</param>
        /// <param name="type">The type to write the object as; null for its own type.</param>
        /// <param name="indented">Indent the text.</param>
        /// <param name="settings">Serializer settings; null for the defaults.</param>
        public static string SerializeObject(object value, Type type = null, bool indented = false, JsonSerializerSettings settings = null)
        {
            return JsonConvert.SerializeObject(value, type, indented ? Formatting.Indented : Formatting.None, settings);
        }

        /// <summary>Compact JSON text.</summary>
        public string Text { get { return ToString(false); } }

        /// <summary>Compact JSON text.</summary>
        public override string ToString() => ToString(false);

        /// <summary>JSON text, indented or compact.</summary>
        public string ToString(bool indented)
        {
            if (_token == null) return "null";
            return _token.ToString(indented ? Formatting.Indented : Formatting.None);
        }

        /// <summary>True when the Json holds a value (not null).</summary>
        public static implicit operator bool(Json json) => !ReferenceEquals(json, null) && json._token != null && json._token.Type != JTokenType.Null;

        /// <summary>The JSON text; null for null.</summary>
        public static implicit operator string(Json json) => ReferenceEquals(json, null) ? null : json.ToString();

        #endregion

    }

}
