/*
 * Translates text by numeric id or by its Chinese text, using rows of the language_string table
 * that Load has cached in a static array. Each instance holds a list of language codes; for a
 * matched row it takes one value per code in that order, merges them with a formatter, then fills
 * {0}, {1}… placeholders from the caller's arguments. If no row matches, the Chinese argument
 * passed by the caller is used instead. ImportDict writes a supplied set of rows to the database,
 * inserting unknown ids and updating known ones whose content changed.
 */
using Apewer.Source;
using System;
using System.Collections.Generic;
using System.Linq;


namespace One {
    public sealed class OneLanguage {


        /// <summary>
        /// Profiles whose default language is English rather than Chinese.
        /// </summary>
        private static string[] EnglishProfiles = new string[] { "seg", "bila" };

        

        private string[] _codes = null;


        /// <summary>
        /// Resolution order: a non-empty configured code wins, then "en" for a profile in
        /// EnglishProfiles, otherwise "zh".
        /// </summary>
        public static string DefaultLanguageCode {
            get {
                var configured = WebMes_L8.Config.DefaultLanguageCode;
                if (configured.NotEmpty()) {
                    return configured;
                }
                if (EnglishProfiles.Contains(WebMes_L8.Config.Profile)) {
                    return "en";
                }
                return "zh";
            }
        }


        /// <summary>
        /// Passes the result of source.Initialize straight back to the caller.
        /// </summary>
        public static string Initialize(IDbClient source) {
            if (source == null) {
                throw new ArgumentNullException("source");
            }
            return source.Initialize<LanguageString>();
        }


        public static void ImportDict(LanguageString[] strings, IDbClient source) {
            if (strings == null) {
                throw new ArgumentNullException("strings");
            }
            if (source == null) {
                throw new ArgumentNullException("source");
            }
            // The table is initialized before existing rows are read, so the read below has a
            // table to query.
            source.Initialize<LanguageString>();
            // ToDictionary throws ArgumentException on a duplicate Id, both for stored rows here
            // and for the supplied strings on the next line.
            var old = ListStrings(source).ToDictionary(x => x.Id);
            var dict = strings.ToDictionary(x => x.Id);
            var inserts = new List<LanguageString>();
            var updates = new List<LanguageString>();
            foreach (var item in dict.Values) {
                long id = item.Id;
                // Ids below 1 are skipped silently.
                if (id >= 1) {
                    if (old.ContainsKey(id)) {
                        // A known id is updated only when the stored priority is not higher and
                        // the content hash differs; e.g. stored priority 2 with incoming priority
                        // 1 is left alone, while an equal priority with changed text is updated.
                        if (old[id].Priority <= item.Priority && old[id].GetHashCode() != item.GetHashCode()) {
                            // Copying the stored Key makes the update target the existing row
                            // instead of a new one.
                            item.Key = old[id].Key;
                            // Flag 1 is what ListStrings filters on, so imported rows become
                            // visible to Load.
                            item.Flag = 1;
                            updates.Add(item);
                        }
                    } else {
                        item.ResetKey();
                        item.Flag = 1;
                        inserts.Add(item);
                    }
                }
            }
            // All inserts run before any update; the first error string stops the loop with an
            // exception, and rows already written are not rolled back here.
            foreach (var language_string in inserts) {
                var error = source.Insert(language_string);
                if (error.NotEmpty()) {
                    throw new Exception(error);
                }
            }
            foreach (var language_string in updates) {
                var error = source.Update(language_string);
                if (error.NotEmpty()) {
                    throw new Exception(error);
                }
            }
        }


        public static LanguageString[] ListStrings(IDbClient source) {
            var tableName = TableAttribute.Parse<LanguageString>().Name;
            // Only rows with _flag = 1 are loaded.
            var sql = "select * from " + tableName + " where _flag = 1";
            using (var q = source.Query(sql)) {
                if (!q.Success) {
                    throw new Exception(q.Message);
                }
                return q.Fill<LanguageString>();
            }
        }


        /// <summary>
        /// With force false the reload is skipped while a non-empty cache exists; the default
        /// reloads every time.
        /// </summary>
        public static void Load(IDbClient source, bool force = true) {
            if (!force && _strings != null && _strings.Length > 0) {
                return;
            }
            if (source == null) {
                throw new ArgumentNullException("ArgumentNullException");
            }
            // The cache is replaced by a whole new array, so Combine, which copies the reference
            // first, never sees a half-filled list.
            _strings = ListStrings(source);
        }


        private static LanguageString[] _strings = null;

        /// <summary>
        /// Returns an empty array before the first Load rather than null.
        /// </summary>
        public static LanguageString[] Strings => _strings ?? new LanguageString[0];


        public string[] Codes => _codes;


        public OneLanguage(string[] codes) {
            // Trim works in place, so the caller's array is modified. An empty array leaves _codes
            // empty, and Combine then falls back to DefaultLanguageCode.
            Trim(codes);
            _codes = SplitCodes(codes);
        }


        public OneLanguage(string codes) {
            if (codes.IsEmpty()) {
                _codes = new string[] { DefaultLanguageCode };
            } else {
                _codes = SplitCodes(codes);
            }
        }


        public static string[] SplitCodes(string codes) {
            // Separators are space, comma, semicolon and the full-width comma. Split keeps empty
            // pieces, so "en, zh" yields "en", "" and "zh" before Distinct(true); an empty code
            // later reads as "".
            var source_array = codes.Split(new char[] { ' ', ',', ';', '，' }).Distinct(true).ToArray();
            Trim(source_array);
            return source_array;
        }


        /// <summary>
        /// Each element is split with the string overload and the pieces are flattened in order.
        /// </summary>
        public static string[] SplitCodes(string[] codes) {
            if (codes.IsEmpty()) {
                return new string[0];
            }
            var list = new List<string>();
            foreach (var item in codes) {
                list.AddRange(SplitCodes(item));
            }
            var source_array = list.ToArray();
            Trim(source_array);
            return source_array;
        }


        static void Trim(string[] strings) {
            if (strings == null) {
                return;
            }
            var length = strings.Length;
            for (int i = 0; i < length; i += 1) {
                strings[i] = strings[i].ToTrim();
            }
        }

        
        /// <summary>
        /// Resolves a string by Id, merging per-code values with merger and substituting
        /// placeholders.
        /// </summary>
        static string Combine(long id, string chinese, string[] variables, string[] codes, Func<string[], string> merger) {
            if (id < 1) {
                return "invalid id";
            }
            if (codes.IsEmpty()) {
                codes = new string[] { DefaultLanguageCode };
            }

            var string_record = (LanguageString)null;
            // The static reference is copied once so a concurrent Load cannot swap the array
            // during the lookup.
            var strings = _strings;
            if (strings != null) {
                if (strings.Length > 0) {
                    string_record = strings.Where(x => x.Id == id).First((LanguageString)null);
                }
            }
            // Without a matching row and without a fallback text the literal "untranslated" is
            // returned.
            if (string_record == null && chinese.IsEmpty()) {
                return "untranslated";
            }

            // The fallback text ignores the codes; a matched row gives one value per code, with
            // missing or unknown languages as "".
            var combined = string_record == null
                ? chinese
                : merger(codes.Select(x => string_record.GetString(x) ?? "").ToArray());
            var variables_count = variables == null ? 0 : variables.Length;

            if (combined.NotEmpty()) {
                // t is the placeholder index and s counts consecutive indices without a
                // replacement; the loop ends after 10 misses in a row. For "{0} of {12}" with 13
                // variables, {0} is replaced, t 1 to 10 miss, and the loop stops, leaving {12} in
                // place. A placeholder beyond the variable count also counts as a miss, and a null
                // variable becomes "".
                int t = 0, s = 0;
                while (s < 10) {
                    var old = "{" + t + "}";
                    if (combined.Contains(old) && variables_count > t) {
                        var value = variables[t] ?? "";
                        combined = combined.Replace(old, value);
                        s = 0;
                    } else {
                        s += 1;
                    }
                    t += 1;
                }
            }

            return combined;
        }


        /// <summary>
        /// Same as Combine, but the row is found by comparing id with its Zh text instead of its
        /// numeric Id.
        /// </summary>
        static string Combine2(string id, string chinese, string[] variables, string[] codes, Func<string[], string> merger) {
            if (id.IsEmpty()) {
                return "invalid id";
            }
            if (codes.IsEmpty()) {
                codes = new string[] { DefaultLanguageCode };
            }

            var string_record = (LanguageString)null;
            var strings = _strings;
            if (strings != null) {
                if (strings.Length > 0) {
                    string_record = strings.Where(x => x.Zh == id).First((LanguageString)null);
                }
            }
            if (string_record == null && chinese.IsEmpty()) {
                return "untranslated";
            }

            var combined = string_record == null
                ? chinese
                : merger(codes.Select(x => string_record.GetString(x) ?? "").ToArray());
            var variables_count = variables == null ? 0 : variables.Length;

            if (combined.NotEmpty()) {
                int t = 0, s = 0;
                while (s < 10) {
                    var old = "{" + t + "}";
                    if (combined.Contains(old) && variables_count > t) {
                        var value = variables[t] ?? "";
                        combined = combined.Replace(old, value);
                        s = 0;
                    } else {
                        s += 1;
                    }
                    t += 1;
                }
            }

            return combined;
        }


        /// <summary>
        /// Instance overloads supply the codes parsed in the constructor.
        /// </summary>
        string Combine(long id, string chinese, string[] variables, Func<string[], string> merger) => Combine(id, chinese, variables, _codes, merger);


        string Combine2(string id, string chinese, string[] variables, Func<string[], string> merger) => Combine2(id, chinese, variables, _codes, merger);
      

        /// <summary>
        /// Returns only the value for the first code.
        /// </summary>
        public string First(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, (values) => values.First((string)null));


        /// <summary>
        /// Joins the values for all codes with CRLF.
        /// </summary>
        public string Line(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, (values) => string.Join("\r\n", values));


        public string Line2(string id, string chinese, params string[] variables) => Combine2(id, chinese, variables, (values) => string.Join("\r\n", values));


        public string Br(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, (values) => string.Join("<br>", values));


        /// <summary>
        /// Wraps each value in its own span element, with no separator.
        /// </summary>
        public string Span(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, (values) => string.Join("", values.Map(x => "<span>" + x + "</span>")));


        public string Div(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, (values) => string.Join("", values.Map(x => "<div>" + x + "</div>")));


        public string KH(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, KH);


        public string KH2(string id, string chinese, params string[] variables) => Combine2(id, chinese, variables, KH);


        /// <summary>
        /// Formats "first (second)"; with codes "zh,en" this gives "中文 (English)", and values after
        /// the second are dropped. A single value is returned alone, and an empty second value
        /// still yields empty parentheses.
        /// </summary>
        static string KH(string[] values) {
            if (values == null || values.Length < 1) {
                return "";
            }
            if (values.Length < 2) {
                return values[0] ?? "";
            }
            return values[0] + " (" + values[1] + ")";
        }


        [Table("language_string")]
        public sealed class LanguageString : Record {


            /// <summary>
            /// Cache for GetProperties; it is filled on first use and then shared.
            /// </summary>
            static System.Reflection.PropertyInfo[] _properties = null;


            [PrimaryKey]
            [Column("id", ColumnType.NVarChar, 191)]
            public long Id { get; set; }


            [Column("priority", ColumnType.NVarChar, 191)]
            public int Priority { get; set; }


            [Column("description", ColumnType.NVarChar, 191)]
            public string Description { get; set; }


            [Column("variables", ColumnType.NVarCharMax, 191)]
            public string Variables { get; set; }


            [Column("zh", ColumnType.NVarCharMax, 191)]
            public string Zh { get; set; }


            [Column("en", ColumnType.NVarCharMax, 191)]
            public string En { get; set; }


            [Column("km", ColumnType.NVarCharMax, 191)]
            public string Km { get; set; }


            [Column("gsw", ColumnType.NVarCharMax, 191)]
            public string Gsw { get; set; }


            /// <summary>
            /// Hashes the string forms of all properties declared here, joined by CRLF. ImportDict
            /// uses the hash to detect changed content, so Id and Priority also count toward it.
            /// </summary>
            public override int GetHashCode() {
                var properties = GetProperties();
                var list = new List<string>(properties.Length);
                foreach (var item in properties) {
                    var value = item.GetValue(this, null);
                    var string_value = value.IsNull() ? "" : (value.ToString() ?? "");
                    list.Add(string_value);
                }
                return list.Join("\r\n").GetHashCode();
            }


            /// <summary>
            /// Keeps only public instance properties declared on LanguageString itself that have
            /// both a getter and a setter, so inherited members such as Key and Flag are left out.
            /// Two racing first calls compute the same array.
            /// </summary>
            public static System.Reflection.PropertyInfo[] GetProperties() {
                if (_properties != null) {
                    return _properties;
                }
                var type = typeof(LanguageString);
                var properties = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                var list = new List<System.Reflection.PropertyInfo>(properties.Length);
                foreach (var item in properties) {
                    if (item.DeclaringType.Equals(type)) {
                        var m_get = item.GetGetMethod();
                        var m_set = item.GetSetMethod();
                        if (m_get != null && m_set != null) {
                            list.Add(item);
                        }
                    }
                }
                return _properties = list.ToArray();
            }


            /// <summary>
            /// Matches a code to a property name case-insensitively, so "EN" reads En. Any declared
            /// property can match, but non-string ones such as Id return "", because the value is
            /// read with as string.
            /// </summary>
            public string GetString(string name) {
                name = name.Lower();
                if (name.IsEmpty()) {
                    return "";
                }
                var m = GetProperties().Where(x => x.Name.Lower() == name).ToArray().First((System.Reflection.PropertyInfo)null);
                if (m == null) {
                    return "";
                }
                return m.GetValue(this, null) as string ?? "";
            }


        }


    }

}
