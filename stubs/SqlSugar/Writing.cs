// Stand-in for SqlSugar, written from the project's calls: Insertable, Updateable, Deleteable and Saveable.
// Rows are written by their primary key (SugarColumn IsPrimaryKey). Conditions given as expressions are
// evaluated in memory over the table's rows (SqlExpression); each matching row is then written by its key,
// or by all its values when the entity has no key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SqlSugar
{
    public interface IInsertable<T>
    {
        IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columns);

        int ExecuteCommand();

        int ExecuteReturnIdentity();
    }

    public interface IUpdateable<T>
    {
        IUpdateable<T> SetColumns(Expression<Func<T, T>> columns);

        IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columns);

        IUpdateable<T> WhereColumns(Expression<Func<T, object>> columns);

        IUpdateable<T> Where(Expression<Func<T, bool>> expression);

        int ExecuteCommand();
    }

    public interface IDeleteable<T>
    {
        IDeleteable<T> Where(Expression<Func<T, bool>> expression);

        IDeleteable<T> In<TKey>(TKey[] primaryKeyValues);

        int ExecuteCommand();
    }

    public interface ISaveable<T>
    {
        int ExecuteCommand();
    }

    /// <summary>What the writers share: the table, its columns, and the WHERE of one row.</summary>
    internal abstract class Writer<T> where T : class, new()
    {
        protected readonly SqlSugarClient Client;
        protected readonly EntityInfo Info;
        protected readonly string Table;

        protected Writer(SqlSugarClient client)
        {
            Client = client;
            Info = EntityInfo.Of(typeof(T));
            Table = client.TableName(Info);
        }

        protected static string Quote(string name) => "[" + name + "]";

        protected EntityColumn ColumnOf(string name)
        {
            var column = Info.Column(name);
            if (column == null) throw new ArgumentException(typeof(T).Name + " has no column " + name + ".");
            return column;
        }

        /// <summary>WHERE of a row by the given columns; NULL matches NULL.</summary>
        protected string WhereOf(T row, IEnumerable<EntityColumn> columns, List<SugarParameter> parameters, string prefix)
        {
            var parts = new List<string>();
            foreach (var column in columns)
            {
                var value = column.Get(row);
                if (value == null)
                {
                    parts.Add(Quote(column.Name) + " IS NULL");
                    continue;
                }
                var name = "@" + prefix + parameters.Count;
                parameters.Add(new SugarParameter(name, value));
                parts.Add(Quote(column.Name) + " = " + name);
            }
            return string.Join(" AND ", parts);
        }

        /// <summary>The columns that pick out one row: the primary key, else every column.</summary>
        protected List<EntityColumn> RowKey()
        {
            var keys = Info.Keys.ToList();
            return keys.Count > 0 ? keys : Info.Columns;
        }

        /// <summary>The rows of the table that pass every condition.</summary>
        protected List<T> Matching(List<Func<T, bool>> wheres)
        {
            var rows = Client.AdoProvider.Query<T>("SELECT * FROM " + Table, null);
            return rows.Where(r => wheres.All(w => w(r))).ToList();
        }

        protected int Update(T keyRow, IEnumerable<KeyValuePair<EntityColumn, object>> values, List<EntityColumn> where)
        {
            var parameters = new List<SugarParameter>();
            var sets = new List<string>();
            foreach (var pair in values)
            {
                var name = "@s" + parameters.Count;
                parameters.Add(new SugarParameter(name, pair.Value));
                sets.Add(Quote(pair.Key.Name) + " = " + name);
            }
            if (sets.Count == 0) return 0;
            var sql = "UPDATE " + Table + " SET " + string.Join(", ", sets) + " WHERE " + WhereOf(keyRow, where, parameters, "w");
            return Client.AdoProvider.Execute(sql, parameters);
        }
    }

    internal class InsertableProvider<T> : Writer<T>, IInsertable<T> where T : class, new()
    {
        private readonly List<T> _rows;
        private readonly HashSet<string> _ignored = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public InsertableProvider(SqlSugarClient client, List<T> rows) : base(client)
        {
            _rows = rows.Where(r => r != null).ToList();
        }

        public IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columns)
        {
            foreach (var name in SqlExpression.MemberNames(columns)) _ignored.Add(name);
            return this;
        }

        /// <summary>Every mapped column but the identity and the ignored ones.</summary>
        private List<EntityColumn> Columns() => Info.Columns.Where(c => !c.IsIdentity && !_ignored.Contains(c.Name)).ToList();

        public int ExecuteCommand()
        {
            var columns = Columns();
            if (_rows.Count == 0) return 0;
            var count = 0;
            if (columns.Count == 0)
            {
                foreach (var row in _rows) count += Client.AdoProvider.Execute(InsertInto(columns), null);
                return count;
            }
            // Several rows go in one statement, as many as keep the parameters below SQL Server's limit.
            var perStatement = Math.Max(1, Math.Min(1000, 2000 / Math.Max(1, columns.Count)));
            for (int start = 0; start < _rows.Count; start += perStatement)
            {
                var parameters = new List<SugarParameter>();
                var rows = new List<string>();
                foreach (var row in _rows.Skip(start).Take(perStatement))
                {
                    var names = new List<string>();
                    foreach (var column in columns)
                    {
                        var name = "@p" + parameters.Count;
                        parameters.Add(new SugarParameter(name, column.Get(row)));
                        names.Add(name);
                    }
                    rows.Add("(" + string.Join(", ", names) + ")");
                }
                count += Client.AdoProvider.Execute(InsertInto(columns) + string.Join(", ", rows), parameters);
            }
            return count;
        }

        private string InsertInto(List<EntityColumn> columns)
        {
            if (columns.Count == 0) return "INSERT INTO " + Table + " DEFAULT VALUES";
            return "INSERT INTO " + Table + " (" + string.Join(", ", columns.Select(c => Quote(c.Name))) + ") VALUES ";
        }

        /// <summary>Inserts the rows one by one and gives the identity of the last.</summary>
        public int ExecuteReturnIdentity()
        {
            var columns = Columns();
            object identity = null;
            foreach (var row in _rows)
            {
                var parameters = new List<SugarParameter>();
                var names = new List<string>();
                foreach (var column in columns)
                {
                    var name = "@p" + parameters.Count;
                    parameters.Add(new SugarParameter(name, column.Get(row)));
                    names.Add(name);
                }
                var sql = columns.Count == 0 ? InsertInto(columns) : InsertInto(columns) + "(" + string.Join(", ", names) + ")";
                Client.AdoProvider.Execute(sql, parameters);
                identity = Client.AdoProvider.Scalar("SELECT SCOPE_IDENTITY()", null);
            }
            return identity == null || identity is DBNull ? 0 : Convert.ToInt32(identity);
        }
    }

    internal class UpdateableProvider<T> : Writer<T>, IUpdateable<T> where T : class, new()
    {
        private readonly List<T> _rows;
        private readonly List<Func<T, bool>> _wheres = new List<Func<T, bool>>();
        private List<string> _only;
        private List<string> _whereColumns;
        private List<KeyValuePair<EntityColumn, Func<T, object>>> _sets;

        public UpdateableProvider(SqlSugarClient client, List<T> rows) : base(client)
        {
            _rows = rows.Where(r => r != null).ToList();
        }

        /// <summary>it => new T { a = ..., b = ... }: the values to set, worked out on each row.</summary>
        public IUpdateable<T> SetColumns(Expression<Func<T, T>> columns)
        {
            if (!(columns.Body is MemberInitExpression init)) throw new NotSupportedException("SetColumns needs it => new T { ... }.");
            _sets = _sets ?? new List<KeyValuePair<EntityColumn, Func<T, object>>>();
            foreach (var binding in init.Bindings.OfType<MemberAssignment>())
            {
                var value = Expression.Lambda<Func<T, object>>(Expression.Convert(binding.Expression, typeof(object)), columns.Parameters);
                _sets.Add(new KeyValuePair<EntityColumn, Func<T, object>>(ColumnOf(binding.Member.Name), SqlExpression.Projection(value)));
            }
            return this;
        }

        public IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columns)
        {
            _only = SqlExpression.MemberNames(columns);
            return this;
        }

        public IUpdateable<T> WhereColumns(Expression<Func<T, object>> columns)
        {
            _whereColumns = SqlExpression.MemberNames(columns);
            return this;
        }

        public IUpdateable<T> Where(Expression<Func<T, bool>> expression)
        {
            _wheres.Add(SqlExpression.Predicate(expression));
            return this;
        }

        /// <summary>The columns written from an entity: UpdateColumns's, else all but the key, the identity and
        /// the WhereColumns.</summary>
        private List<EntityColumn> Written(List<EntityColumn> where)
        {
            if (_only != null) return _only.Select(ColumnOf).ToList();
            return Info.Columns.Where(c => !c.IsPrimaryKey && !c.IsIdentity && !where.Contains(c)).ToList();
        }

        public int ExecuteCommand()
        {
            var count = 0;
            if (_sets != null || _wheres.Count > 0)
            {
                // Rows picked by the conditions; each gets the SetColumns values, or those of the given entity.
                var entity = _rows.FirstOrDefault();
                var key = RowKey();
                foreach (var row in Matching(_wheres))
                {
                    IEnumerable<KeyValuePair<EntityColumn, object>> values;
                    if (_sets != null)
                        values = _sets.Select(s => new KeyValuePair<EntityColumn, object>(s.Key, s.Value(row))).ToList();
                    else if (entity != null)
                        values = Written(new List<EntityColumn>()).Select(c => new KeyValuePair<EntityColumn, object>(c, c.Get(entity))).ToList();
                    else
                        throw new InvalidOperationException("Updateable has nothing to set.");
                    count += Update(row, values, key);
                }
                return count;
            }
            // Entities written by their key (or by WhereColumns).
            var where = _whereColumns != null ? _whereColumns.Select(ColumnOf).ToList() : Info.Keys.ToList();
            if (where.Count == 0) throw new InvalidOperationException(typeof(T).Name + " has no primary key to update by.");
            var columns = Written(where);
            foreach (var row in _rows)
                count += Update(row, columns.Select(c => new KeyValuePair<EntityColumn, object>(c, c.Get(row))), where);
            return count;
        }
    }

    internal class DeleteableProvider<T> : Writer<T>, IDeleteable<T> where T : class, new()
    {
        private readonly List<Func<T, bool>> _wheres = new List<Func<T, bool>>();
        private List<object> _keys;

        public DeleteableProvider(SqlSugarClient client) : base(client)
        {
        }

        public IDeleteable<T> Where(Expression<Func<T, bool>> expression)
        {
            _wheres.Add(SqlExpression.Predicate(expression));
            return this;
        }

        /// <summary>Rows whose (single) primary key is one of the values.</summary>
        public IDeleteable<T> In<TKey>(TKey[] primaryKeyValues)
        {
            _keys = _keys ?? new List<object>();
            if (primaryKeyValues != null) _keys.AddRange(primaryKeyValues.Cast<object>());
            return this;
        }

        public int ExecuteCommand()
        {
            if (_keys != null)
            {
                var key = Info.Keys.ToList();
                if (key.Count != 1) throw new InvalidOperationException(typeof(T).Name + " needs one primary key column for In.");
                if (_keys.Count == 0) return 0;
                var parameters = new List<SugarParameter> { new SugarParameter("@keys", _keys) };
                var sql = "DELETE FROM " + Table + " WHERE " + Quote(key[0].Name) + " IN (@keys)";
                if (_wheres.Count == 0) return Client.AdoProvider.Execute(sql, parameters);
                var wanted = new HashSet<object>(_keys.Select(k => Values.To(k, key[0].Property.PropertyType)));
                _wheres.Add(r => wanted.Contains(key[0].Get(r)));
            }
            if (_wheres.Count == 0) throw new InvalidOperationException("Deleteable has no condition.");
            var count = 0;
            var columns = RowKey();
            foreach (var row in Matching(_wheres))
            {
                var parameters = new List<SugarParameter>();
                count += Client.AdoProvider.Execute("DELETE FROM " + Table + " WHERE " + WhereOf(row, columns, parameters, "w"), parameters);
            }
            return count;
        }
    }

    internal class SaveableProvider<T> : Writer<T>, ISaveable<T> where T : class, new()
    {
        private readonly List<T> _rows;

        public SaveableProvider(SqlSugarClient client, List<T> rows) : base(client)
        {
            _rows = rows.Where(r => r != null).ToList();
        }

        /// <summary>Updates each entity whose primary key is in the table, inserts the others.</summary>
        public int ExecuteCommand()
        {
            var key = Info.Keys.ToList();
            if (key.Count == 0) throw new InvalidOperationException(typeof(T).Name + " has no primary key to save by.");
            var count = 0;
            foreach (var row in _rows)
            {
                var parameters = new List<SugarParameter>();
                var exists = Convert.ToInt32(Client.AdoProvider.Scalar("SELECT COUNT(*) FROM " + Table + " WHERE " + WhereOf(row, key, parameters, "w"), parameters)) > 0;
                if (exists)
                    count += new UpdateableProvider<T>(Client, new List<T> { row }).ExecuteCommand();
                else
                    count += new InsertableProvider<T>(Client, new List<T> { row }).ExecuteCommand();
            }
            return count;
        }
    }
}
