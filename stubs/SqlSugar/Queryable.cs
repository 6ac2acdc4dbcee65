// Stand-in for SqlSugar, written from the project's calls: queries. A query reads the rows of its SQL
// (SELECT * FROM the entity's table, or the caller's SQL for SqlQueryable) and runs the rest of the chain
// in memory: conditions, ordering, projection, paging, aggregates, with SQL Server's meaning (SqlExpression).
// As in SqlSugar, Where, OrderBy and the like add to the query they are called on and return it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    public interface ISugarQueryable<T>
    {
        ISugarQueryable<T> Where(Expression<Func<T, bool>> expression);

        ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);

        ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);

        ISugarQueryable<T> OrderBy(string orderFields);

        ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression);

        ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression);

        ISugarQueryable<T> Distinct();

        ISugarQueryable<T> Take(int num);

        ISugarQueryable<T> Skip(int num);

        /// <summary>A table hint such as WITH(NOLOCK); it changes no result.</summary>
        ISugarQueryable<T> With(string withString);

        ISugarQueryable<T> AddParameters(object parameters);

        ISugarQueryable<T> AddParameters(SugarParameter[] parameters);

        ISugarQueryable<T> AddParameters(List<SugarParameter> parameters);

        ISugarQueryable<T> Clone();

        T First();

        T First(Expression<Func<T, bool>> expression);

        T Single();

        T Single(Expression<Func<T, bool>> expression);

        bool Any();

        bool Any(Expression<Func<T, bool>> expression);

        int Count();

        int Count(Expression<Func<T, bool>> expression);

        TResult Max<TResult>(Expression<Func<T, TResult>> expression);

        TResult Min<TResult>(Expression<Func<T, TResult>> expression);

        TResult Sum<TResult>(Expression<Func<T, TResult>> expression);

        List<T> ToList();

        T[] ToArray();

        List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber);

        DataTable ToDataTable();
    }

    internal class SugarQueryable<T> : ISugarQueryable<T>
    {
        private readonly SqlSugarClient _client;
        private readonly Func<List<T>> _rows;
        private readonly string _sql;
        private List<SugarParameter> _parameters = new List<SugarParameter>();
        private List<Func<T, bool>> _wheres = new List<Func<T, bool>>();
        private List<KeyValuePair<Func<T, object>, bool>> _orders = new List<KeyValuePair<Func<T, object>, bool>>();
        private bool _distinct;
        private int? _skip;
        private int? _take;

        /// <summary>A query over rows that a function reads.</summary>
        public SugarQueryable(SqlSugarClient client, Func<List<T>> rows)
        {
            _client = client;
            _rows = rows;
        }

        /// <summary>A query over the rows of the caller's SQL and the parameters added to it.</summary>
        public SugarQueryable(SqlSugarClient client, string sql)
        {
            _client = client;
            _sql = sql;
        }

        private SugarQueryable(SugarQueryable<T> other)
        {
            _client = other._client;
            _rows = other._rows;
            _sql = other._sql;
            _parameters = new List<SugarParameter>(other._parameters);
            _wheres = new List<Func<T, bool>>(other._wheres);
            _orders = new List<KeyValuePair<Func<T, object>, bool>>(other._orders);
            _distinct = other._distinct;
            _skip = other._skip;
            _take = other._take;
        }

        public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            if (expression != null) _wheres.Add(SqlExpression.Predicate(expression));
            return this;
        }

        public ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression)
        {
            return isWhere ? Where(expression) : this;
        }

        public ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc)
        {
            _orders.Add(new KeyValuePair<Func<T, object>, bool>(SqlExpression.Projection(expression), type == OrderByType.Desc));
            return this;
        }

        public ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression)
        {
            return OrderBy(expression, OrderByType.Desc);
        }

        /// <summary>Fields as in an ORDER BY clause: "a.create_date desc, name". A table alias before the
        /// field is dropped, as the rows carry the field under its own name.</summary>
        public ISugarQueryable<T> OrderBy(string orderFields)
        {
            if (string.IsNullOrWhiteSpace(orderFields)) return this;
            // Each field is looked up as a property or dictionary key of the row, and only a
            // second word of "desc" reverses the order; SqlSugar puts this text into its ORDER BY
            // clause as it stands, so a function or expression that SqlSugar would accept is taken
            // here as a field name and fails when the rows are read.
            foreach (var part in orderFields.Split(','))
            {
                var words = part.Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                var field = words[0];
                var dot = field.LastIndexOf('.');
                if (dot >= 0) field = field.Substring(dot + 1);
                field = field.Trim('[', ']');
                var desc = words.Length > 1 && words[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                _orders.Add(new KeyValuePair<Func<T, object>, bool>(row => Field(row, field), desc));
            }
            return this;
        }

        private static object Field(T row, string name)
        {
            if (row is IDictionary<string, object> values)
            {
                foreach (var pair in values)
                    if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase)) return pair.Value;
                throw new ArgumentException("Invalid column name '" + name + "'.");
            }
            var property = row == null ? null : Values.Property(row.GetType(), name);
            if (property == null) throw new ArgumentException("Invalid column name '" + name + "'.");
            return property.GetValue(row);
        }

        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression)
        {
            var select = SqlExpression.Projection(expression);
            var source = Clone();
            // The projection runs in memory over the rows of a copy of this query, so conditions
            // added to this query after Select don't reach it; SqlSugar turns the projection into
            // the SELECT list of its SQL.
            return new SugarQueryable<TResult>(_client, () => source.ToList().Select(select).ToList());
        }

        public ISugarQueryable<T> Distinct()
        {
            _distinct = true;
            return this;
        }

        public ISugarQueryable<T> Take(int num)
        {
            _take = num;
            return this;
        }

        public ISugarQueryable<T> Skip(int num)
        {
            _skip = num;
            return this;
        }

        public ISugarQueryable<T> With(string withString)
        {
            // The hint is dropped, while SqlSugar writes it after the table name in the SQL it
            // sends.
            return this;
        }

        public ISugarQueryable<T> AddParameters(object parameters)
        {
            _parameters.AddRange(_client.AdoProvider.GetParameters(parameters));
            return this;
        }

        public ISugarQueryable<T> AddParameters(SugarParameter[] parameters)
        {
            if (parameters != null) _parameters.AddRange(parameters);
            return this;
        }

        public ISugarQueryable<T> AddParameters(List<SugarParameter> parameters)
        {
            if (parameters != null) _parameters.AddRange(parameters);
            return this;
        }

        public ISugarQueryable<T> Clone()
        {
            return new SugarQueryable<T>(this);
        }

        /// <summary>The rows that pass the conditions, in order, before Skip/Take.</summary>
        private IEnumerable<T> Rows()
        {
            // Parameters added to a query over an entity's table are kept but never used here,
            // since only the caller's SQL is run with them; SqlSugar sends them along with the SQL
            // it builds.
            IEnumerable<T> rows = _sql != null ? _client.AdoProvider.Query<T>(_sql, _parameters) : _rows();
            foreach (var where in _wheres)
            {
                var w = where;
                rows = rows.Where(w);
            }
            if (_distinct) rows = rows.Distinct(RowComparer.Instance);
            if (_orders.Count > 0)
            {
                IOrderedEnumerable<T> ordered = null;
                foreach (var order in _orders)
                {
                    var key = order.Key;
                    if (ordered == null)
                        ordered = order.Value ? rows.OrderByDescending(key, SqlExpression.Comparer) : rows.OrderBy(key, SqlExpression.Comparer);
                    else
                        ordered = order.Value ? ordered.ThenByDescending(key, SqlExpression.Comparer) : ordered.ThenBy(key, SqlExpression.Comparer);
                }
                rows = ordered;
            }
            return rows;
        }

        private IEnumerable<T> Page(IEnumerable<T> rows)
        {
            if (_skip.HasValue) rows = rows.Skip(_skip.Value);
            if (_take.HasValue) rows = rows.Take(_take.Value);
            return rows;
        }

        public List<T> ToList() => Page(Rows()).ToList();

        public T[] ToArray() => Page(Rows()).ToArray();

        public T First() => Page(Rows()).FirstOrDefault();

        public T First(Expression<Func<T, bool>> expression) => Where(expression).First();

        /// <summary>The one row; default when there is none; an error when there are more.</summary>
        public T Single()
        {
            var rows = Page(Rows()).Take(2).ToList();
            if (rows.Count > 1) throw new InvalidOperationException("The result has more than one row.");
            return rows.FirstOrDefault();
        }

        public T Single(Expression<Func<T, bool>> expression) => Where(expression).Single();

        public bool Any() => Page(Rows()).Any();

        public bool Any(Expression<Func<T, bool>> expression) => Where(expression).Any();

        public int Count() => Page(Rows()).Count();

        public int Count(Expression<Func<T, bool>> expression) => Where(expression).Count();

        public TResult Max<TResult>(Expression<Func<T, TResult>> expression) => Aggregate(expression, true);

        public TResult Min<TResult>(Expression<Func<T, TResult>> expression) => Aggregate(expression, false);

        /// <summary>MAX / MIN over the non-NULL values; default when there is none.</summary>
        private TResult Aggregate<TResult>(Expression<Func<T, TResult>> expression, bool max)
        {
            var select = SqlExpression.Projection(expression);
            var values = Page(Rows()).Select(select).Where(v => v != null).Cast<object>().ToList();
            if (values.Count == 0) return default(TResult);
            var result = values[0];
            foreach (var v in values.Skip(1))
            {
                var c = SqlExpression.Comparer.Compare(v, result);
                if (max ? c > 0 : c < 0) result = v;
            }
            return (TResult)result;
        }

        /// <summary>SUM over the non-NULL values; default when there is none.</summary>
        public TResult Sum<TResult>(Expression<Func<T, TResult>> expression)
        {
            var select = SqlExpression.Projection(expression);
            var values = Page(Rows()).Select(select).Where(v => v != null).ToList();
            if (values.Count == 0) return default(TResult);
            decimal total = 0;
            foreach (var v in values) total += Convert.ToDecimal(v);
            return (TResult)Values.To(total, typeof(TResult));
        }

        /// <summary>One page (pageIndex counts from 1) and the number of all rows.</summary>
        public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber)
        {
            var rows = Rows().ToList();
            totalNumber = rows.Count;
            if (pageIndex < 1) pageIndex = 1;
            return rows.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
        }

        public DataTable ToDataTable()
        {
            var rows = ToList();
            var table = new DataTable();
            if (typeof(IDictionary<string, object>).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(object))
            {
                foreach (IDictionary<string, object> row in rows.Cast<IDictionary<string, object>>())
                {
                    foreach (var key in row.Keys)
                        if (!table.Columns.Contains(key)) table.Columns.Add(key, typeof(object));
                    var r = table.NewRow();
                    foreach (var pair in row) r[pair.Key] = pair.Value ?? DBNull.Value;
                    table.Rows.Add(r);
                }
                return table;
            }
            // Columns come from every readable public property of T, whether or not it maps to a
            // table column, while SqlSugar builds the table from the columns its SQL returns.
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
            foreach (var p in properties) table.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            foreach (var row in rows)
            {
                var r = table.NewRow();
                foreach (var p in properties) r[p.Name] = p.GetValue(row) ?? DBNull.Value;
                table.Rows.Add(r);
            }
            return table;
        }

        /// <summary>Rows are equal when all their values are (DISTINCT).</summary>
        private class RowComparer : IEqualityComparer<T>
        {
            public static readonly RowComparer Instance = new RowComparer();

            private static object[] ValuesOf(T row)
            {
                if (row == null) return new object[0];
                if (row is IDictionary<string, object> d) return d.Values.ToArray();
                var type = row.GetType();
                if (Values.IsScalar(type)) return new object[] { row };
                return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0).Select(p => p.GetValue(row)).ToArray();
            }

            public bool Equals(T x, T y)
            {
                var a = ValuesOf(x);
                var b = ValuesOf(y);
                if (a.Length != b.Length) return false;
                for (int i = 0; i < a.Length; i++)
                    if (SqlExpression.Comparer.Compare(a[i], b[i]) != 0) return false;
                return true;
            }

            public int GetHashCode(T row)
            {
                var hash = 17;
                foreach (var v in ValuesOf(row))
                    hash = hash * 31 + (v is string s ? StringComparer.OrdinalIgnoreCase.GetHashCode(s.TrimEnd(' ')) : v?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}
