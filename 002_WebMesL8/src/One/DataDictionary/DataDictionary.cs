/*
 * Builds a data dictionary of the tables that entity types map to in chosen stores, and renders it
 * as Markdown or HTML. Service.Generate scans assemblies for concrete classes; Parse turns each
 * into a Table with Column rows from the Apewer Table mapping or, failing that, the SqlSugar
 * SugarTable mapping, and TypeName decides which property types count as columns. The resulting
 * Dictionary holds the tables sorted by store order and name, and its two writers emit one section
 * with a five-column grid per table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace One.DataDictionary
{
    /// <summary>
    /// 数据字典：程序集中映射到指定库（Table / SugarTable 的库名）的实体，及其列。
    /// </summary>
    public static class Service
    {
        public static Dictionary Generate(Assembly[] assemblies, string[] stores)
        {
            var tables = new List<Table>();
            // A null assembly list yields an empty dictionary, and dynamic assemblies are skipped.
            foreach (var assembly in assemblies ?? new Assembly[0])
            {
                if (assembly.IsDynamic) continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                foreach (var type in types)
                {
                    if (!type.IsClass || type.IsAbstract || type.IsGenericTypeDefinition) continue;
                    var table = Parse(type);
                    // A null stores array excludes every table, which also keeps the later
                    // Array.IndexOf from ever running on null.
                    if (table == null || stores == null || !stores.Contains(table.Store)) continue;
                    // The first type mapped to a given store and name wins; names compare
                    // case-insensitively, so Order and ORDER are one table.
                    if (tables.Any(x => x.Store == table.Store && string.Equals(x.Name, table.Name, StringComparison.OrdinalIgnoreCase))) continue;
                    tables.Add(table);
                }
            }
            // Tables follow the caller's store order: stores {"mes_main", "mes_auth"} lists every
            // mes_main table before any mes_auth one, each group sorted by name.
            return new Dictionary { Tables = tables.OrderBy(x => Array.IndexOf(stores, x.Store)).ThenBy(x => x.Name, StringComparer.OrdinalIgnoreCase).ToArray() };
        }

        /// <summary>
        /// A missing Caption attribute gives "", so captions are never null.
        /// </summary>
        static string Caption(MemberInfo member) => member.GetCustomAttribute<CaptionAttribute>(true)?.DisplayName ?? "";

        static Table Parse(Type type)
        {
            var apewer = TableAttribute.Parse(type);
            // A Table mapping takes precedence; SugarTable is read only for types without one.
            if (apewer)
            {
                var structure = TableStructure.Parse(type, false);
                // If the structure cannot be read the type is left out entirely, even when it also
                // carries SugarTable.
                if (structure == null) return null;
                // A column without an explicit ColumnType shows its property's type name instead,
                // and it counts as a key if either mapping marks it.
                return new Table
                {
                    Store = apewer.Store,
                    Name = apewer.Name,
                    Model = type.FullName,
                    Caption = Caption(type),
                    Columns = structure.Columns.Select(c => new Column
                    {
                        Name = c.Field,
                        Type = c.ColumnType == default(ColumnType) ? TypeName(c.Property.PropertyType) : c.ColumnType.ToString(),
                        Length = c.Length,
                        PrimaryKey = c.PrimaryKey || (c.Property.GetCustomAttribute<SugarColumn>(true)?.IsPrimaryKey ?? false),
                        Caption = Caption(c.Property),
                    }).ToArray(),
                };
            }

            var sugar = type.GetCustomAttribute<SugarTable>(true);
            if (sugar == null) return null;
            var columns = new List<Column>();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Only public, readable and writable, non-indexer properties become columns;
                // Length stays 0, which both writers print as blank.
                if (property.GetGetMethod() == null || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0) continue;
                var name = TypeName(property.PropertyType);
                if (name == null) continue;
                columns.Add(new Column
                {
                    Name = property.Name,
                    Type = name,
                    PrimaryKey = property.GetCustomAttribute<SugarColumn>(true)?.IsPrimaryKey ?? false,
                    Caption = Caption(property),
                });
            }
            // Store comes from TableDescription, the same slot ModelsInitializer.Initialize reads;
            // without TableName the class name is the table name.
            return new Table { Store = sugar.TableDescription, Name = sugar.TableName ?? type.Name, Model = type.FullName, Caption = Caption(type), Columns = columns.ToArray() };
        }

        /// <summary>简单类型的名称（可空类型加 ?）；其它类型不是列，返回 null。</summary>
        static string TypeName(Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            var t = underlying ?? type;
            var simple = t.IsEnum || t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid) || t == typeof(byte[]);
            if (!simple) return null;
            // For example int? gives "Int32?", string gives "String", and List<int> gives null, so
            // that property is skipped.
            return t.Name + (underlying == null ? "" : "?");
        }
    }

    public sealed class Dictionary
    {
        public Table[] Tables { get; set; }

        public string ToMarkdown(string newLine = "\n")
        {
            var sb = new StringBuilder();
            sb.Append("# 数据字典").Append(newLine);
            foreach (var table in Tables)
            {
                sb.Append(newLine).Append("## ").Append(table.Store).Append('.').Append(table.Name);
                if (table.Caption.NotEmpty()) sb.Append(' ').Append(table.Caption);
                sb.Append(newLine).Append(newLine);
                sb.Append("| 列 | 类型 | 长度 | 主键 | 说明 |").Append(newLine);
                sb.Append("| --- | --- | --- | --- | --- |").Append(newLine);
                // Only the caption has "|" escaped, keeping the Markdown cells aligned; a zero
                // Length prints as an empty cell.
                foreach (var c in table.Columns)
                    sb.Append("| ").Append(c.Name).Append(" | ").Append(c.Type).Append(" | ").Append(c.Length > 0 ? c.Length.ToString() : "")
                      .Append(" | ").Append(c.PrimaryKey ? "是" : "").Append(" | ").Append((c.Caption ?? "").Replace("|", "\\|")).Append(" |").Append(newLine);
            }
            return sb.ToString();
        }

        public string ToHtml()
        {
            // Every value passes through HtmlEncode with null as ""; the heading joins store, name
            // and caption, so an empty caption leaves a trailing space.
            string e(string s) => WebUtility.HtmlEncode(s ?? "");
            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>数据字典</title></head><body><h1>数据字典</h1>");
            foreach (var table in Tables)
            {
                sb.Append("<h2>").Append(e(table.Store + "." + table.Name + " " + table.Caption)).Append("</h2>");
                sb.Append("<table border=\"1\"><tr><th>列</th><th>类型</th><th>长度</th><th>主键</th><th>说明</th></tr>");
                foreach (var c in table.Columns)
                    sb.Append("<tr><td>").Append(e(c.Name)).Append("</td><td>").Append(e(c.Type)).Append("</td><td>").Append(c.Length > 0 ? c.Length.ToString() : "")
                      .Append("</td><td>").Append(c.PrimaryKey ? "是" : "").Append("</td><td>").Append(e(c.Caption)).Append("</td></tr>");
                sb.Append("</table>");
            }
            return sb.Append("</body></html>").ToString();
        }
    }

    public sealed class Table
    {
        public string Store { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string Caption { get; set; }
        public Column[] Columns { get; set; }
    }

    public sealed class Column
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public int Length { get; set; }
        public bool PrimaryKey { get; set; }
        public string Caption { get; set; }
    }
}
