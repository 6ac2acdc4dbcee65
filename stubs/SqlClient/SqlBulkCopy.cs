// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: bulk copy. WriteToServer(DataTable) becomes parameterized
// INSERTs into the destination table, inside the given transaction, or inside one of its own with
// UseInternalTransaction (or when the connection has none open). Without column mappings the source columns go to
// the destination columns by position, as in SQL Server; an identity column takes no value unless KeepIdentity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace System.Data.SqlClient
{

    [Flags]
    public enum SqlBulkCopyOptions
    {
        Default = 0,
        KeepIdentity = 1,
        CheckConstraints = 2,
        TableLock = 4,
        KeepNulls = 8,
        FireTriggers = 16,
        UseInternalTransaction = 32,
        AllowEncryptedValueModifications = 64,
    }

    public sealed class SqlBulkCopyColumnMapping
    {
        public SqlBulkCopyColumnMapping() { }
        public SqlBulkCopyColumnMapping(string sourceColumn, string destinationColumn) { SourceColumn = sourceColumn; DestinationColumn = destinationColumn; }
        public SqlBulkCopyColumnMapping(int sourceColumnOrdinal, int destinationOrdinal) { SourceOrdinal = sourceColumnOrdinal; DestinationOrdinal = destinationOrdinal; }
        public string SourceColumn { get; set; }
        public string DestinationColumn { get; set; }
        public int SourceOrdinal { get; set; } = -1;
        public int DestinationOrdinal { get; set; } = -1;
    }

    public sealed class SqlBulkCopyColumnMappingCollection : IEnumerable
    {
        readonly List<SqlBulkCopyColumnMapping> _items = new List<SqlBulkCopyColumnMapping>();
        internal SqlBulkCopyColumnMappingCollection() { }
        public int Count => _items.Count;
        public SqlBulkCopyColumnMapping this[int index] => _items[index];
        public SqlBulkCopyColumnMapping Add(SqlBulkCopyColumnMapping mapping) { _items.Add(mapping); return mapping; }
        public SqlBulkCopyColumnMapping Add(string sourceColumn, string destinationColumn) => Add(new SqlBulkCopyColumnMapping(sourceColumn, destinationColumn));
        public SqlBulkCopyColumnMapping Add(int sourceColumnIndex, int destinationColumnIndex) => Add(new SqlBulkCopyColumnMapping(sourceColumnIndex, destinationColumnIndex));
        public SqlBulkCopyColumnMapping Add(int sourceColumnIndex, string destinationColumn) => Add(new SqlBulkCopyColumnMapping { SourceOrdinal = sourceColumnIndex, DestinationColumn = destinationColumn });
        public SqlBulkCopyColumnMapping Add(string sourceColumn, int destinationColumnIndex) => Add(new SqlBulkCopyColumnMapping { SourceColumn = sourceColumn, DestinationOrdinal = destinationColumnIndex });
        public void Clear() => _items.Clear();
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public sealed class SqlBulkCopy : IDisposable
    {

        readonly SqlConnection _connection;
        readonly SqlTransaction _transaction;
        /// <summary>
        /// Of the options, only KeepIdentity is read. CheckConstraints, TableLock, KeepNulls,
        /// FireTriggers and UseInternalTransaction change nothing here, unlike SqlClient, where
        /// they change how the server runs the bulk insert.
        /// </summary>
        readonly SqlBulkCopyOptions _options;
        readonly bool _ownConnection;

        public SqlBulkCopy(SqlConnection connection) : this(connection, SqlBulkCopyOptions.Default, null) { }

        public SqlBulkCopy(SqlConnection connection, SqlBulkCopyOptions copyOptions, SqlTransaction externalTransaction)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _options = copyOptions;
            _transaction = externalTransaction;
        }

        public SqlBulkCopy(string connectionString) : this(connectionString, SqlBulkCopyOptions.Default) { }

        public SqlBulkCopy(string connectionString, SqlBulkCopyOptions copyOptions)
        {
            _connection = new SqlConnection(connectionString);
            _options = copyOptions;
            _ownConnection = true;
        }

        public string DestinationTableName { get; set; }

        /// <summary>
        /// BatchSize is kept but never read: this stub sends each row as an INSERT of its own, all
        /// in one transaction, while SqlClient sends the rows to the server in batches of this
        /// size.
        /// </summary>
        public int BatchSize { get; set; }

        /// <summary>
        /// This timeout is given to each row's INSERT command, not to the whole copy as in
        /// SqlClient.
        /// </summary>
        public int BulkCopyTimeout { get; set; } = 30;

        /// <summary>
        /// NotifyAfter is kept but never read, and this stub raises no SqlRowsCopied event, while
        /// SqlClient raises that event each time this many rows have been copied.
        /// </summary>
        public int NotifyAfter { get; set; }

        public bool EnableStreaming { get; set; }

        public SqlBulkCopyColumnMappingCollection ColumnMappings { get; } = new SqlBulkCopyColumnMappingCollection();

        public void WriteToServer(DataRow[] rows)
        {
            if (rows == null) throw new ArgumentNullException(nameof(rows));
            if (rows.Length < 1) return;
            Write(rows[0].Table, rows);
        }

        public void WriteToServer(DataTable table)
        {
            if (table == null) throw new ArgumentNullException(nameof(table));
            Write(table, table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToArray());
        }

        void Write(DataTable table, DataRow[] rows)
        {
            if (string.IsNullOrWhiteSpace(DestinationTableName)) throw new InvalidOperationException("The DestinationTableName property must be set before calling this method.");
            bool opened = false;
            if (_connection.State != ConnectionState.Open)
            {
                if (!_ownConnection) throw new InvalidOperationException("WriteToServer requires an open and available Connection.");
                _connection.Open();
                opened = true;
            }
            try
            {
                var destination = DestinationColumns();
                // Pairs of (source ordinal, destination column).
                var pairs = new List<(int, string)>();
                if (ColumnMappings.Count == 0)
                {
                    for (int i = 0; i < table.Columns.Count && i < destination.Count; i++)
                    {
                        if (destination[i].Identity && (_options & SqlBulkCopyOptions.KeepIdentity) == 0) continue;
                        pairs.Add((i, destination[i].Name));
                    }
                }
                else
                {
                    foreach (SqlBulkCopyColumnMapping mapping in ColumnMappings)
                    {
                        int source = mapping.SourceOrdinal >= 0 ? mapping.SourceOrdinal : table.Columns.IndexOf(mapping.SourceColumn);
                        if (source < 0) throw new InvalidOperationException("The given ColumnMapping does not match up with any column in the source: " + mapping.SourceColumn);
                        string target = mapping.DestinationColumn;
                        if (string.IsNullOrEmpty(target))
                        {
                            if (mapping.DestinationOrdinal < 0 || mapping.DestinationOrdinal >= destination.Count) throw new InvalidOperationException("The given ColumnMapping does not match up with any column in the destination.");
                            target = destination[mapping.DestinationOrdinal].Name;
                        }
                        else
                        {
                            var found = destination.FirstOrDefault(d => string.Equals(d.Name, target, StringComparison.OrdinalIgnoreCase));
                            if (found == null) throw new InvalidOperationException("The given ColumnMapping does not match up with any column in the destination: " + target);
                            target = found.Name;
                            if (found.Identity && (_options & SqlBulkCopyOptions.KeepIdentity) == 0) continue;
                        }
                        pairs.Add((source, target));
                    }
                }
                if (pairs.Count < 1) return;
                var text = "insert into " + DestinationTableName + " (" + string.Join(", ", pairs.Select(p => "[" + p.Item2 + "]"))
                    + ") values (" + string.Join(", ", pairs.Select((p, i) => "@p" + i)) + ")";
                var transaction = _transaction ?? _connection.ActiveTransaction;
                SqlTransaction own = null;
                if (transaction == null)
                {
                    own = _connection.BeginTransaction();
                    transaction = own;
                }
                try
                {
                    using (var command = new SqlCommand(text, _connection, transaction))
                    {
                        command.CommandTimeout = BulkCopyTimeout;
                        foreach (var row in rows)
                        {
                            command.Parameters.Clear();
                            for (int i = 0; i < pairs.Count; i++) command.Parameters.Add(new SqlParameter("@p" + i, row[pairs[i].Item1]));
                            command.ExecuteNonQuery();
                        }
                    }
                    own?.Commit();
                }
                catch
                {
                    if (own != null && !own.Completed) own.Rollback();
                    throw;
                }
            }
            finally
            {
                if (opened) _connection.Close();
            }
        }

        sealed class Column
        {
            public string Name;
            public bool Identity;
        }

        List<Column> DestinationColumns()
        {
            // The destination name as the T-SQL rewriter reads it: catalog.dbo.table -> catalog.table.
            var name = TSqlRewriter.Rewrite("select * from " + DestinationTableName, _connection.FileCatalog).Sql.Substring("select * from ".Length).Trim();
            string schema = "main", table = name;
            var parts = SplitName(name);
            if (parts.Count >= 2) { schema = parts[parts.Count - 2]; table = parts[parts.Count - 1]; }
            else if (parts.Count == 1) table = parts[0];
            if (!schema.Equals("main", StringComparison.OrdinalIgnoreCase)) _connection.EnsureCatalog(schema);
            var columns = new List<Column>();
            var sqlite = _connection.SqliteConnection;
            using (var command = sqlite.CreateCommand())
            {
                command.CommandText = "select name, type, pk from pragma_table_info(@table, @schema) order by cid";
                command.Parameters.AddWithValue("@table", table);
                command.Parameters.AddWithValue("@schema", schema);
                var transaction = _transaction ?? _connection.ActiveTransaction;
                if (transaction != null) command.Transaction = transaction.SqliteTransaction;
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        columns.Add(new Column
                        {
                            Name = reader.GetString(0),
                            // INTEGER PRIMARY KEY is SQLite's rowid: it takes the part of an identity column.
                            Identity = reader.GetInt64(2) == 1 && string.Equals(reader.GetString(1), "integer", StringComparison.OrdinalIgnoreCase),
                        });
                    }
                }
            }
            if (columns.Count < 1) throw new InvalidOperationException("Cannot access destination table '" + DestinationTableName + "'.");
            // Only an AUTOINCREMENT rowid is an identity; a plain INTEGER PRIMARY KEY takes the values given.
            using (var command = sqlite.CreateCommand())
            {
                command.CommandText = "select sql from \"" + schema.Replace("\"", "\"\"") + "\".sqlite_master where type = 'table' and name = @table collate nocase";
                command.Parameters.AddWithValue("@table", table);
                var transaction = _transaction ?? _connection.ActiveTransaction;
                if (transaction != null) command.Transaction = transaction.SqliteTransaction;
                var sql = command.ExecuteScalar() as string ?? "";
                if (sql.IndexOf("autoincrement", StringComparison.OrdinalIgnoreCase) < 0) foreach (var column in columns) column.Identity = false;
            }
            return columns;
        }

        static List<string> SplitName(string name)
        {
            var parts = new List<string>();
            var current = new System.Text.StringBuilder();
            char quote = '\0';
            foreach (var c in name)
            {
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                    else current.Append(c);
                }
                else if (c == '[') quote = ']';
                else if (c == '"') quote = '"';
                else if (c == '.') { parts.Add(current.ToString()); current.Clear(); }
                else current.Append(c);
            }
            parts.Add(current.ToString());
            return parts.Where(p => p.Length > 0).ToList();
        }

        public void Close()
        {
            if (_ownConnection) _connection.Close();
        }

        void IDisposable.Dispose() => Close();

    }

}
