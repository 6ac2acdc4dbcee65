/*
 * Extension helpers for grouping collections into dictionaries, bulk-inserting model objects into
 * SQL Server, and running work inside a database transaction. BulkCopy reads the destination
 * table's columns with an empty query and passes them to DataTable. DataTable fills one row per
 * non-null record, matching model properties to column names without regard to case, and BulkCopy
 * streams that table through SqlBulkCopy on the client's connection. The InTran overloads call
 * Begin, run the work, then Commit or Rollback. The string form reports failure through returned
 * messages and log lines; the generic and Action forms report it through exceptions.
 */
using Apewer;
using Apewer.Source;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace One
{
    /// <summary>扩展方法。</summary>
    public static class Extensions
    {
        /// <summary>
        /// Keys each non-null item by the selector; items whose key is null are skipped, and for a
        /// repeated key the first item is kept. A null input or selector gives an empty dictionary.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<TValue> items, Func<TValue, TKey> key)
        {
            if (items is null || key is null) return new Dictionary<TKey, TValue>();
            var dic = new Dictionary<TKey, TValue>();
            foreach (var item in items)
            {
                if (item != null)
                {
                    var k = key(item);
                    if (!k.IsNull() && !dic.ContainsKey(k))
                        dic.Add(k, item);
                }
            }
            return dic;
        }

        /// <summary>将集合按键分组。</summary>
        public static Dictionary<TKey, TValue[]> Group<TKey, TValue>(this IEnumerable<TValue> items, Func<TValue, TKey> key)
        {
            // Same grouping as GroupList, with each group's list copied into an array.
            var dic = items.GroupList(key);
            var result = new Dictionary<TKey, TValue[]>();
            foreach (var g in dic)
                result.Add(g.Key, g.Value.ToArray());
            return result;

        }

        /// <summary>将集合按键分组。</summary>
        public static Dictionary<TKey, List<TValue>> GroupList<TKey, TValue>(this IEnumerable<TValue> items, Func<TValue, TKey> key)
        {
            if (items is null || key is null) return new Dictionary<TKey, List<TValue>>();
            var dic = new Dictionary<TKey, List<TValue>>();
            foreach (var item in items)
            {
                if (!item.IsNull())
                {
                    var k = key(item);
                    if (!k.IsNull())
                    {
                        if (dic.TryGetValue(k, out List<TValue> list))
                        {
                            list.Add(item);
                        }
                        else
                        {
                            list = new List<TValue>();
                            list.Add(item);
                            dic.Add(k, list);
                        }
                    }
                }
            }
            return dic;
        }



        /// <summary>执行批量插入。</summary>
        /// <typeparam name="T">数据模型</typeparam>
        /// <param name="records">要插入的项集合</param>
        /// <param name="tableName">表名</param>
        public static void BulkCopy<T>(this IDbClient source, IEnumerable<T> records, string tableName = null) where T : class
        {
            if (source is null) throw new ArgumentNullException(nameof(source));
            if (records is null) throw new ArgumentNullException(nameof(records));
            SqlClient db = source as SqlClient;
            if (db is null) throw new ArgumentException("参数 source 无法转换为类型 SqlClient 的实例。");

            // 解析模型。
            Type type = typeof(T);
            TableStructure ts = TableStructure.Parse(type);
            if (ts is null) throw new ModelException("模型 <" + type.Name + "> 无效。", type);

            // 获取数据表字段。
            List<Tuple<string, Type>> fields = new List<Tuple<string, Type>>();
            // With top 0 the query returns only the column set, giving the destination's column
            // names and types in table order.
            using (var query = source.Query("select top 0 * from " + (tableName.IsEmpty() ? ts.Table.Name : tableName)))
            {
                if (!query.Success) throw new SqlException(query, null);
                for (int i = 0; i < query.Table.Columns.Count; i++)
                {
                    var column = query.Table.Columns[i];
                    Tuple<string, Type> field = new Tuple<string, Type>(column.ColumnName, column.DataType);
                    fields.Add(field);
                }
            }

            // 获取数据表。
            using (DataTable table = DataTable(records, tableName, fields.ToArray()))
            {

                // 创建 SqlBulkCopy。
                SqlConnection connection = db.Connection as SqlConnection;
                SqlBulkCopyOptions options = 0;
                SqlTransaction tran = db.Transaction as SqlTransaction;
                // When the client already has a transaction, the copy joins it; otherwise
                // SqlBulkCopy wraps the copy in its own transaction, since UseInternalTransaction
                // cannot be combined with an external one.
                if (tran is null)
                    options = options | SqlBulkCopyOptions.UseInternalTransaction;
                SqlBulkCopy bulkCopy = null;

                // 批量插入。
                try
                {
                    bulkCopy = new SqlBulkCopy(connection, options, tran);
                    // An explicit tableName overrides the model's table. The schema query above
                    // reads the same table.
                    bulkCopy.DestinationTableName = tableName.IsEmpty() ? table.TableName : tableName;
                    // A BatchSize equal to the row count sends all rows as one batch.
                    bulkCopy.BatchSize = table.Rows.Count;
                    bulkCopy.WriteToServer(table);
                    try
                    {
                        bulkCopy.Close();
                    }
                    catch
                    {
                    }
                }
                catch (Exception e)
                {
                    // If the SqlBulkCopy constructor threw, bulkCopy is null and the error from
                    // Close is swallowed, so the original exception is the one that propagates.
                    try
                    {
                        bulkCopy.Close();
                    }
                    catch
                    {
                    }
                    throw e;
                }
            }
        }

        /// <summary>
        /// Builds an in-memory table named after the model or after tableName. It has one column
        /// per entry in fields, in the same order, and one row per non-null item; without fields,
        /// the model's own columns are used.
        /// </summary>
        static DataTable DataTable<T>(IEnumerable<T> items, string tableName = null, Tuple<string, Type>[] fields = null) where T : class
        {
            if (items is null) throw new ArgumentNullException(nameof(items));

            // 解析模型。
            Type type = typeof(T);
            TableStructure ts = TableStructure.Parse(typeof(T), throwException: false, distinctFieldName: true);
            if (ts is null) throw new ModelException("模型 <" + type.Name + "> 无效。", type);

            // 是否具有字段。
            if (ts.Columns is null || ts.Columns.Length < 1) throw new ModelException("模型 <" + type.Name + "> 没有任何字段。", type);
            if (tableName.IsEmpty())
            {
                if (ts.Table is null) throw new ModelException("模型 <" + type.Name + "> 的表特性无效。", type);
                tableName = ts.Table.Name;
                if (tableName.IsEmpty()) throw new ModelException("模型 <" + type.Name + "> 的表名无效。", type);
            }

            // 构建字段映射表。
            var columns = ts.Columns.ToDictionary(x => x.Field.Lower());

            // 设置字段。
            if (fields.IsEmpty())
            {
                fields = columns.Select(x => new Tuple<string, Type>(x.Key.Lower(), x.Value.Property.PropertyType)).ToArray();
                if (fields.IsEmpty()) throw new ModelException("模型 <" + type.Name + "> 没有任何字段。", type);
            }

            // 创建表。
            DataTable table = new DataTable();
            table.TableName = tableName;
            try
            {

                // 构建表结构。
                foreach (var field in fields)
                {
                    // The lookup uses the field name as given against lowercased keys. A name with
                    // capitals therefore takes the else branch, and its column type comes from the
                    // table rather than from the property.
                    if (columns.TryGetValue(field.Item1, out ColumnAttribute definition))
                    {
                        Type dt = definition.Property.PropertyType;
                        Type pt = dt;
                        // DataColumn does not accept Nullable<T>, so int? becomes int; nulls still
                        // fit because AllowDBNull is set.
                        if (dt.IsGenericType && dt.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            pt = Nullable.GetUnderlyingType(dt);
                        }
                        DataColumn column = new DataColumn(definition.Field, pt);
                        column.AllowDBNull = true;
                        table.Columns.Add(column);
                    }
                    else
                    {
                        DataColumn column = new DataColumn(field.Item1, field.Item2);
                        column.AllowDBNull = true;
                        table.Columns.Add(column);
                    }
                }

                // 写入数据表。
                int eachFieldCount = columns.Count;
                foreach (var item in items)
                {
                    if (item is not null)
                    {
                        ArrayBuilder<object> values = new ArrayBuilder<object>(eachFieldCount);
                        foreach (var field in fields)
                        {
                            bool assigned = false;
                            // Names are compared case-insensitively here, so the value is found
                            // even when the type lookup above missed.
                            foreach (var column in columns)
                            {
                                if (column.Key.Lower() != field.Item1.Lower()) continue;
                                object o = column.Value.Property.GetValue(item);
                                if (o.IsNull())
                                {
                                    values.Add(DBNull.Value);
                                    assigned = true;
                                    break;
                                }
                                if (o is DateTime)
                                {
                                    // Dates before 1753 are stored as DBNull because the SQL
                                    // Server datetime type starts in that year; for example,
                                    // default(DateTime), year 1, becomes DBNull.
                                    if (((DateTime)o).Year < 1753)
                                    {
                                        values.Add((DBNull.Value));
                                        assigned = true;
                                        break;
                                    }
                                }
                                values.Add(o);
                                assigned = true;
                                break;
                            }
                            // A field with no matching property gets DBNull, so every row has one
                            // value per table column.
                            if (!assigned) values.Add(DBNull.Value);
                        }
                        table.Rows.Add(values.Export());
                    }
                }
                return table;
            }
            catch (Exception ex)
            {
                // The partly built table is disposed before the error propagates.
                RuntimeUtility.Dispose(table);
                throw ex;
            }
        }


        /// <summary>在事务中执行逻辑。</summary>
        /// <param name="logSender">指定日志的发送者。</param>
        public static string InTran(this IDbClient source, Func<string> func, string logSender)
        {
            if (source is null) throw new ArgumentNullException(nameof(source));
            if (func is null) throw new ArgumentNullException(nameof(func));

            // 开启。
            string sender = logSender.NotEmpty() ? logSender : source.GetType().Name;
            // A random number from a new Guid's hash, tying this transaction's start and end log
            // lines together.
            int tag = Guid.NewGuid().GetHashCode();
            string begin = source.Begin();
            if (begin.NotEmpty()) return begin;
            //   开启事务。
            Logger.Write(sender, $"已启动事务 {tag}。", "Level=" + source.Transaction.IsolationLevel.ToString());

            // 执行并回滚。
            string error = null;
            try { error = func(); }
            catch (Exception e)
            {
                string rollback = source.Rollback();
                Logger.Write(sender, $"已回滚事务 {tag}。", e.GetType().FullName, e.Message(), rollback);
                throw e;
            }
            if (error.NotEmpty())
            {
                string rollback = source.Rollback();
                // A failed rollback is logged with its own message, but the func error is what is
                // returned.
                if (rollback.IsEmpty()) Logger.Write(sender, $"已回滚事务 {tag}。", error);
                else Logger.Write(sender, $"回滚事务 {tag} 失败。", error, rollback);
                return error;
            }

            // 提交。
            string commit = source.Commit();
            if (commit.NotEmpty())
            {
                Logger.Write(sender, $"提交事务 {tag} 失败。", commit);
                return commit;
            }
            Logger.Write(sender, $"已提交事务 {tag}。");
            return null;
        }

        /// <summary>在事务中执行逻辑。</summary>
        public static T InTran<T>(this IDbClient source, Func<T> func)
        {
            if (source is null) throw new ArgumentNullException(nameof(source), "数据源无效。");
            if (func is null) throw new ArgumentNullException(nameof(func), "没有指定要执行的过程。");

            var begin = source.Begin();
            if (begin.NotEmpty()) throw new SqlException("无法启动事务：" + begin, null);
            try
            {
                T result = func();
                // A failed commit throws, so no result is returned for unsaved work.
                var commit = source.Commit();
                if (commit.NotEmpty()) throw new SqlException("无法提交事务：" + commit, null);
                return result;
            }
            catch (Exception e)
            {
                source.Rollback();
                throw e;
            }
        }

        /// <summary>在事务中执行逻辑。</summary>
        public static void InTran(this IDbClient source, Action action)
        {
            if (source is null) throw new ArgumentNullException(nameof(source), "数据源无效。");
            if (action is null) throw new ArgumentNullException(nameof(action), "没有指定要执行的过程。");
            // The action is wrapped as a Func<object> returning null, so the generic overload
            // handles begin, commit and rollback.
            source.InTran(() => { action(); return default(object); });
        }
    }
}
