/*
 * Provides simple multilingual text lookup backed by the language_string table. The static side
 * creates that table, imports LanguageString rows by inserting new Ids and updating changed ones,
 * and loads rows flagged 1 into a cache shared by all instances. Load has to run before lookups
 * can find any translation; until then only the Chinese defaults are returned. Each instance holds
 * an ordered list of language codes, and its formatting methods find a row by Id or by its zh
 * text, read one value per code, merge them and substitute {n} placeholders. SqlException carries
 * a database error message together with its statement.
 */
using Apewer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Apewer.Source;

namespace One
{
    /// <summary>
    /// 简易国际化。
    /// </summary>
    public sealed class OneLanguage
    {
        /// <summary>
        /// 语言串。
        /// </summary>
        static LanguageString[] _strings;
        /// <summary>
        /// Ordered language codes of this instance, earlier codes first; the instance Combine
        /// overloads pass them to the static lookup.
        /// </summary>
        string[] _codes = null;

        #region 静态方法

        /// <summary>
        /// 初始化语言数据表。
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Initialize(IDbClient source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            // Returns the result text of the ORM initialization of the LanguageString table.
            return source.Initialize<LanguageString>();
        }

        /// <summary>
        /// 从字典导入。
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static void ImportDict(LanguageString[] strings, IDbClient source)
        {
            if (strings == null) throw new ArgumentNullException(nameof(strings));
            if (source == null) throw new ArgumentNullException(nameof(source));

            // 通过 ORM 初始化。
            source.Initialize<LanguageString>();

            // Existing rows come from ListStrings, so only rows flagged 1 are compared;
            // ToDictionary throws when the input holds two rows with the same Id.
            var originals = ListStrings(source).ToDictionary(x => x.Id);
            var newers = strings.ToDictionary(x => x.Id);
            var inserts = new List<LanguageString>();
            var updates = new List<LanguageString>();
            foreach (var newer in newers.Values)
            {
                var id = newer.Id;
                // Rows with an Id below 1 are skipped entirely.
                if (id >= 1)
                {
                    if (originals.ContainsKey(id))
                    {
                        // GetHashCode covers only properties declared on LanguageString, so a
                        // different Key or Flag alone causes no update; the stored Key is copied
                        // over so the update targets the existing row.
                        if (originals[id].GetHashCode() != newer.GetHashCode())
                        {
                            newer.Key = originals[id].Key;
                            newer.Flag = 1;
                            updates.Add(newer);
                        }
                    }
                    else
                    {
                        // A new row gets a fresh key and flag 1 so that ListStrings will return it
                        // afterwards.
                        newer.ResetKey();
                        newer.Flag = 1;
                        inserts.Add(newer);
                    }
                }
            }

            // Inserts run before updates; a nonempty result from either call is thrown as an
            // exception and stops the remaining writes, while earlier writes are not undone here.
            foreach (LanguageString recond in inserts)
            {
                string insertOut = source.Insert(recond, null, true);
                if (insertOut.NotEmpty()) throw new Exception(insertOut);
            }

            foreach (LanguageString recond in updates)
            {
                string updateOut = source.Update(recond, null, true);
                if (updateOut.NotEmpty()) throw new Exception(updateOut);
            }
        }

        /// <summary>
        /// 从数据库表格中读取语言列表。
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static LanguageString[] ListStrings(IDbClient source)
        {
            var table = Apewer.Source.TableAttribute.Parse<LanguageString>(true).Name;
            // The table name comes from the Table attribute on LanguageString, and only rows
            // flagged 1 are read.
            var statement = "select * from " + table + " where _flag = 1";
            using (IQuery q = source.Query(statement))
            {
                if (!q.Success) throw new Exception(q.Message);
                return q.Fill<LanguageString>();
            }
        }

        /// <summary>
        /// <para>读取语言列表。</para>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="force"></param>
        public static void Load(IDbClient source, bool force = true)
        {
            // With force false, a nonempty cache is kept and the source is not touched, so a null
            // source is only rejected when a reload happens; the default true always reloads.
            if (!force && _strings != null && _strings.Length > 0) return;
            if (source == null) throw new ArgumentNullException("ArgumentNullException");
            // The loaded array replaces the static cache read by every instance.
            _strings = ListStrings(source);
        }

        /// <summary>
        /// <para>语言列表。</para>
        /// </summary>
        public static LanguageString[] Strings => _strings ?? new LanguageString[0];

        #endregion

        /// <summary>
        /// <para>语种代码集合。</para>
        /// </summary>
        public string[] Codes => _codes;

        /// <summary>
        /// <para>使用语言代码初始化实例。</para>
        /// <para>语言代码越靠前，优先级越高。当前面代码无法读取翻译时，依次使用后面代码读取翻译。</para>
        /// </summary>
        /// <param name="codes"></param>
        public OneLanguage(string[] codes)
        {
            // Trims the caller's array in place, then splits each element further.
            Trim(codes);
            _codes = SplitCodes(codes);
        }

        /// <summary>
        /// <para>使用语言代码初始化实例（用逗号隔开多个）。</para>
        /// <para>语言代码越靠前，优先级越高。当前面代码无法读取翻译时，依次使用后面代码读取翻译。</para>
        /// </summary>
        /// <param name="codes">语言代码，用逗号隔开多个。</param>
        public OneLanguage(string codes)
        {
            // A null or empty string falls back to Chinese only.
            if (codes.IsEmpty()) { _codes = new string[] { "zh" }; return; }
            _codes = SplitCodes(codes);
        }

        /// <summary>
        /// 把逗号分隔的字符串按逗号拆分为数组。
        /// </summary>
        /// <param name="codes"></param>
        /// <returns></returns>
        public static string[] SplitCodes(string codes)
        {
            // Empty pieces are dropped, e.g. "en, zh" splits into "en", "zh".
            string[] a = codes.Split(new[] { ' ', ',', ';', '，' }, StringSplitOptions.RemoveEmptyEntries).Distinct();
            Trim(a);
            return a;
        }

        /// <summary>
        /// 把逗号分隔的字符串按逗号拆分为数组。
        /// </summary>
        /// <param name="codes"></param>
        /// <returns></returns>
        public static string[] SplitCodes(string[] codes)
        {
            // Each element may hold several separated codes, e.g. {"en,zh", "km"} yields en, zh,
            // km; duplicates are removed only within one element, not across elements.
            if (codes.IsEmpty()) return new string[0];
            List<string> allCodes = new List<string>();
            foreach (string item in codes)
            {
                allCodes.AddRange(SplitCodes(item));
            }
            string[] a = allCodes.ToArray();
            Trim(a);
            return a;
        }

        /// <summary>
        /// 清理点字符串首位空格。
        /// </summary>
        /// <param name="strings"></param>
        static void Trim(string[] strings)
        {
            // Each element is replaced by its trimmed form in place; a null array is left alone.
            if (strings == null) return;
            for (int i = 0, c = strings.Length; i < c; i++)
            {
                strings[i] = strings[i].ToTrim();
            }
        }

        /// <summary>
        /// 转换。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="chinese"></param>
        /// <param name="variables">变量。变量替换 {0}、{1}...</param>
        /// <param name="codes"></param>
        static string Combine(long id, string chinese, string[] variables, string[] codes, Func<string[], string> merger)
        {
            // Ids below 1 give the literal text "invalid id"; with no codes the lookup uses zh
            // only.
            if (id < 1) return "invalid id";
            if (codes.IsEmpty()) codes = new string[] { "zh" };
            LanguageString record = null;
            // The record is searched in the static cache filled by Load; an empty cache leaves it
            // null.
            if (_strings != null && _strings.Length > 0) record = _strings.Where(x => x.Id == id).FirstOrDefault();
            // When the cast of record to bool is false and no default text is given, the literal
            // "untranslated" is returned.
            if ((bool)record == false && chinese.IsEmpty()) return "untranslated";
            // With a record, the merger receives one value per code in code order, missing
            // translations as empty strings; otherwise the chinese default is used as is.
            var value = (bool)record ? merger.Invoke(codes.Select(x => record.GetString(x) ?? "").ToArray()) : chinese;
            var varsCount = variables == null ? 0 : variables.Length;
            if (value.NotEmpty())
            {
                var index = 0;
                var fails = 0;
                // Placeholders are replaced by rising index until ten indexes in a row bring no
                // replacement. E.g. "{0} of {2}" with three variables: {0} is replaced, {1}
                // misses, {2} is replaced, then indexes 3 to 12 miss and the loop ends. A
                // placeholder without a matching variable stays in the text.
                while (fails < 10)
                {
                    string param = "{" + index + "}";
                    if (value.Contains(param) && varsCount > index)
                    {
                        var replacement = variables[index] ?? "";
                        value = value.Replace(param, replacement);
                        fails = 0;
                    }
                    else fails++;
                    index++;
                }
            }
            return value;
        }

       /// <summary>
       /// Works like the Id overload but finds the record by its zh text, so the Chinese string
       /// itself is the key; the first cached row with that text is used, and an empty id gives
       /// "invalid id".
       /// </summary>
       static string Combine2(string id, string chinese, string[] variables, string[] codes, Func<string[], string> merger)
        {
            if (id.IsEmpty()) return "invalid id";
            if (codes.IsEmpty()) codes = new string[] { "zh" };
            LanguageString record = null;
            if (_strings != null && _strings.Length > 0) record = _strings.Where(x => x.Zh == id).FirstOrDefault();
            if ((bool)record == false && chinese.IsEmpty()) return "untranslated";
            var value = (bool)record ? merger.Invoke(codes.Select(x => record.GetString(x) ?? "").ToArray()) : chinese;
            var varsCount = variables == null ? 0 : variables.Length;
            if (value.NotEmpty())
            {
                var index = 0;
                var fails = 0;
                while (fails < 10)
                {
                    string param = "{" + index + "}";
                    if (value.Contains(param) && varsCount > index)
                    {
                        var replacement = variables[index] ?? "";
                        value = value.Replace(param, replacement);
                        fails = 0;
                    }
                    else fails++;
                    index++;
                }
            }
            return value;
        }

        /// <summary>
        /// These overloads supply this instance's codes to the static lookups.
        /// </summary>
        string Combine(long id, string chinese, string[] variables, Func<string[], string> merger) => Combine(id, chinese, variables, _codes, merger);
        string Combine2(string id, string chinese, string[] variables, Func<string[], string> merger) => Combine2(id, chinese, variables, _codes, merger);

        /// <summary>
        /// <para>找出第一个匹配的翻译文本。</para>
        /// </summary>
        /// <param name="id">唯一标识符。</param>
        /// <param name="chinese">汉字默认文本。当未找到指定的翻译时使用。</param>
        /// <param name="variables">变量表。为文本替换变量。如 {0}、{1}...</param>
        public string First(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, values => values.First());

        /// <summary>
        /// <para>换行符连接所有语言的翻译文本。</para>
        /// </summary>
        /// <param name="id">唯一标识符。</param>
        /// <param name="chinese">汉字默认文本。当未找到指定的翻译时使用。</param>
        /// <param name="variables">变量表。为文本替换变量。如 {0}、{1}...</param>
        public string Line(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, values => string.Join("\r\n", values));

        /// <summary>
        /// <para>换行符连接所有语言的翻译文本。</para>
        /// </summary>
        /// <param name="id">唯一标识符。</param>
        /// <param name="chinese">汉字默认文本。当未找到指定的翻译时使用。</param>
        /// <param name="variables">变量表。为文本替换变量。如 {0}、{1}...</param>
        public string Line2(string id, string chinese, params string[] variables) => Combine2(id, chinese, variables, values => string.Join("\r\n", values));


        /// <summary>
        /// <para>使用 &lt;br&gt; 连接所有语言的翻译文本。</para>
        /// </summary>
        /// <param name="id">唯一标识符。</param>
        /// <param name="chinese">汉字默认文本。当未找到指定的翻译时使用。</param>
        /// <param name="variables">变量表。为文本替换变量。如 {0}、{1}...</param>
        public string Br(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, values => string.Join("<br>", values));

        /// <summary>
        /// <para>使用 &lt;span&gt; 包裹所有语言的翻译文本。</para>
        /// </summary>
        /// <param name="id">唯一标识符。</param>
        /// <param name="chinese">汉字默认文本。当未找到指定的翻译时使用。</param>
        /// <param name="variables">变量表。为文本替换变量。如 {0}、{1}...</param>
        public string Span(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, values => "<span>" + string.Join("</span><span>", values) + "</span>");

        /// <summary>
        /// <para>使用 &lt;div&gt; 包裹所有语言的翻译文本。</para>
        /// </summary>
        /// <param name="id">唯一标识符。</param>
        /// <param name="chinese">汉字默认文本。当未找到指定的翻译时使用。</param>
        /// <param name="variables">变量表。为文本替换变量。如 {0}、{1}...</param>
        public string Div(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, values => "<div>" + string.Join("</div><div>", values) + "</div>");


        /// <summary>
        /// 用括号隔开多个。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="chinese"></param>
        /// <param name="variables"></param>
        /// <returns></returns>
        public string KH(long id, string chinese, params string[] variables) => Combine(id, chinese, variables, KH);

        /// <summary>
        /// 用括号隔开多个。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="chinese"></param>
        /// <param name="variables"></param>
        /// <returns></returns>
        public string KH2(string id, string chinese, params string[] variables) => Combine2(id, chinese, variables, KH);

        /// <summary>
        /// Shows the first value followed by the second in parentheses, e.g. {"Start", "Begin"}
        /// becomes "Start (Begin)"; values after the second are dropped, a single value is returned
        /// alone and none gives an empty string.
        /// </summary>
        static string KH(string[] values)
        {
            if (values == null || values.Length < 1) return "";
            if (values.Length < 2) return values[0] ?? "";
            return values[0] + " (" + values[1] + ")";
        }

        /// <summary>
        /// 语言数据表。
        /// </summary>
        [Apewer.Source.Table("language_string")]
        public sealed class LanguageString : Record
        {
            /// <summary>
            /// Id is the primary key and the lookup key of Combine; ImportDict ignores values below
            /// 1.
            /// </summary>
            [Apewer.Source.PrimaryKey]
            [Apewer.Source.Column("id", ColumnType.BigInt)]
            public long Id { get; set; }

            [Apewer.Source.Column("description", ColumnType.NText)]
            public string Description { get; set; }

            [Apewer.Source.Column("variables", ColumnType.NText)]
            public string Variables { get; set; }

            /// <summary>
            /// The language columns Zh, En, Km and Gsw are found by GetString through their
            /// property names.
            /// </summary>
            [Apewer.Source.Column("zh", ColumnType.NText)]
            public string Zh { get; set; }

            [Apewer.Source.Column("en", ColumnType.NText)]
            public string En { get; set; }

            [Apewer.Source.Column("km", ColumnType.NText)]
            public string Km { get; set; }

            [Apewer.Source.Column("gsw", ColumnType.NText)]
            public string Gsw { get; set; }


            #region 哈希

            /// <summary>
            /// Joins the text of every property from GetProperties with CRLF, null as empty, and
            /// hashes that string, so rows with equal column text hash alike; ImportDict relies on
            /// this to spot changed rows.
            /// </summary>
            public override int GetHashCode()
            {
                static string ToText(PropertyInfo property, object value) => value?.ToString() ?? "";

                var props = GetProperties();
                var list = new List<string>(props.Length);
                foreach (PropertyInfo prop in props)
                {
                    var value = prop.GetValue(this, null);
                    var piece = ToText(prop, value);
                    list.Add(piece);
                }
                string code = list.Join("\r\n");
                return code.GetHashCode();
            }

            static PropertyInfo[] _properties;
            /// <summary>
            /// Keeps only public instance properties declared on LanguageString itself with both
            /// getter and setter, so members inherited from Record are left out; the array is
            /// cached in _properties after the first call.
            /// </summary>
            public static PropertyInfo[] GetProperties()
            {
                if (_properties != null) return _properties;
                Type type = typeof(LanguageString);
                PropertyInfo[] props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                var list = new List<PropertyInfo>(props.Length);
                foreach (PropertyInfo prop in props)
                {
                    if (prop.DeclaringType.Equals(type))
                    {
                        MethodInfo get = prop.GetGetMethod();
                        MethodInfo set = prop.GetSetMethod();
                        if (get == null || set == null) continue;
                        list.Add(prop);
                    }
                }
                return _properties = list.ToArray();
            }
            #endregion

            /// <summary>
            /// 获取指定语种的翻译。
            /// </summary>
            /// <param name="name"></param>
            /// <returns></returns>
            public string GetString(string name)
            {
                // Codes match property names case-insensitively, e.g. "EN" reads En; an unknown
                // code, or a non-string property such as id, gives an empty string.
                name = name.Lower();
                if (name.IsEmpty()) return "";
                var prop = GetProperties().Where(x => x.Name.Lower() == name).ToArray().FirstOrDefault();
                if (prop == null) return "";
                return prop.GetValue(this, null) as string ?? "";
            }
        }
    }


    /// <summary>
    /// <para>数据库异常。包含原始的语句和错误消息。</para>
    /// </summary>
    public sealed class SqlException : Exception
    {
        string _msg;
        string _sql;

        /// <summary>
        /// <para>获取异常的错误消息。</para>
        /// </summary>
        public override string Message => _msg;

        /// <summary>
        /// <para>获取导致该异常的 SQL 代码。</para>
        /// </summary>
        public string Statement => _sql;


        /// <summary>
        /// The message passes through SetMessage; the statement is stored as given.
        /// </summary>
        public SqlException(string message, string statement = null) { SetMessage(message); _sql = statement; }

        /// <summary>
        /// <para>通过 Query 实例初始化。</para>
        /// </summary>
        /// <param name="query"></param>
        /// <param name="statement">原始的语句。</param>
        public SqlException(IQuery query, string statement = null)
        {
            // A null query yields a fixed message while the statement is still kept.
            if (query == null) { _msg = "Query 实例无效。"; _sql = statement; return; }
            SetMessage(query.Message);
            _sql = statement;
        }
        
        /// <summary>
        /// <para>通过 Execute 实例初始化。</para>
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="statement">原始的语句。</param>
        public SqlException(IExecute execute, string statement = null)
        {
            // A null execute yields a fixed message.
            if (execute == null) { _msg = "Execute 实例无效。"; return; }
            SetMessage(execute.Message);
            _sql = statement;
        }


        private void SetMessage(string msg)
        {
            // An empty message is replaced by a fixed fallback text so Message never comes back
            // empty.
            if (msg.IsEmpty()) { _msg = "发生了异常，但没有消息。"; return; }
            _msg = msg;
        }
    }
}
