// Stand-in for SqlSugar, written from the project's calls: the client over a list of databases.
// One SqlConnection (System.Data.SqlClient) is opened from the first configuration and serves every
// configuration: the SQL Server stand-in reaches each catalog as [catalog].[dbo].[table] on it, so the
// unit of work keeps one connection and one transaction whatever database a repository switches to.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;

namespace SqlSugar
{
    public interface ISqlSugarClient : IDisposable
    {
        IAdo Ado { get; }

        ConnectionConfig CurrentConnectionConfig { get; }

        CodeFirstProvider CodeFirst { get; }

        void ChangeDatabase(object configId);

        ISugarQueryable<T> Queryable<T>() where T : class, new();

        ISugarQueryable<T> SqlQueryable<T>(string sql) where T : class, new();

        IInsertable<T> Insertable<T>(T insertObj) where T : class, new();

        IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new();

        IInsertable<T> Insertable<T>(T[] insertObjs) where T : class, new();

        IUpdateable<T> Updateable<T>() where T : class, new();

        IUpdateable<T> Updateable<T>(T updateObj) where T : class, new();

        IUpdateable<T> Updateable<T>(List<T> updateObjs) where T : class, new();

        IDeleteable<T> Deleteable<T>() where T : class, new();

        IDeleteable<T> Deleteable<T>(Expression<Func<T, bool>> expression) where T : class, new();

        ISaveable<T> Saveable<T>(T saveObject) where T : class, new();

        ISaveable<T> Saveable<T>(List<T> saveObjects) where T : class, new();
    }

    public class SqlSugarClient : ISqlSugarClient
    {
        private readonly List<ConnectionConfig> _configs;
        private readonly AdoProvider _ado;
        private string _catalog;

        public SqlSugarClient(ConnectionConfig config)
            : this(new List<ConnectionConfig> { config })
        {
        }

        public SqlSugarClient(List<ConnectionConfig> configs)
        {
            if (configs == null || configs.Count == 0) throw new ArgumentException("No connection config.", nameof(configs));
            _configs = configs;
            CurrentConnectionConfig = configs[0];
            _catalog = CatalogOf(CurrentConnectionConfig);
            _ado = new AdoProvider(this, configs[0]);
        }

        public IAdo Ado => _ado;

        /// <summary>The current database (ChangeDatabase).</summary>
        internal string Catalog => _catalog;

        internal AdoProvider AdoProvider => _ado;

        /// <summary>The configuration that ChangeDatabase chose last; the first one at the start.</summary>
        public ConnectionConfig CurrentConnectionConfig { get; private set; }

        public CodeFirstProvider CodeFirst => new CodeFirstProvider(this);

        /// <summary>Switches to the database whose ConfigId is given. A name that no configuration has is
        /// taken as a catalog of the same server.</summary>
        public void ChangeDatabase(object configId)
        {
            var id = Convert.ToString(configId);
            var config = _configs.FirstOrDefault(c => string.Equals(Convert.ToString(c.ConfigId), id, StringComparison.OrdinalIgnoreCase));
            if (config != null)
            {
                CurrentConnectionConfig = config;
                _catalog = CatalogOf(config);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(id)) throw new ArgumentException("No database named.", nameof(configId));
                _catalog = id.Trim();
            }
        }

        /// <summary>The catalog of a configuration: Initial Catalog of its connection string, else its ConfigId.</summary>
        private static string CatalogOf(ConnectionConfig config)
        {
            try
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = config.ConnectionString ?? "" };
                if (builder.TryGetValue("Initial Catalog", out var catalog) && !string.IsNullOrWhiteSpace(Convert.ToString(catalog)))
                    return Convert.ToString(catalog).Trim();
                if (builder.TryGetValue("Database", out catalog) && !string.IsNullOrWhiteSpace(Convert.ToString(catalog)))
                    return Convert.ToString(catalog).Trim();
            }
            catch (ArgumentException)
            {
            }
            return Convert.ToString(config.ConfigId);
        }

        /// <summary>The catalog of a store name: that of the configuration with this ConfigId, else the name itself.</summary>
        internal string CatalogOfStore(string store)
        {
            var config = _configs.FirstOrDefault(c => string.Equals(Convert.ToString(c.ConfigId), store, StringComparison.OrdinalIgnoreCase));
            return config != null ? CatalogOf(config) : store;
        }

        /// <summary>The full name of an entity's table: its own store (SugarTable's description) when it
        /// names one, else the current database.</summary>
        internal string TableName(EntityInfo info)
        {
            var catalog = string.IsNullOrEmpty(info.Store) ? _catalog : CatalogOfStore(info.Store);
            return "[" + catalog + "].[dbo].[" + info.TableName + "]";
        }

        public ISugarQueryable<T> Queryable<T>() where T : class, new()
        {
            var info = EntityInfo.Of(typeof(T));
            var table = TableName(info);
            return new SugarQueryable<T>(this, () => _ado.Query<T>("SELECT * FROM " + table, null));
        }

        public ISugarQueryable<T> SqlQueryable<T>(string sql) where T : class, new()
        {
            return new SugarQueryable<T>(this, sql);
        }

        public IInsertable<T> Insertable<T>(T insertObj) where T : class, new()
        {
            return new InsertableProvider<T>(this, new List<T> { insertObj });
        }

        public IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new()
        {
            return new InsertableProvider<T>(this, insertObjs ?? new List<T>());
        }

        public IInsertable<T> Insertable<T>(T[] insertObjs) where T : class, new()
        {
            return new InsertableProvider<T>(this, (insertObjs ?? new T[0]).ToList());
        }

        public IUpdateable<T> Updateable<T>() where T : class, new()
        {
            return new UpdateableProvider<T>(this, new List<T>());
        }

        public IUpdateable<T> Updateable<T>(T updateObj) where T : class, new()
        {
            return new UpdateableProvider<T>(this, new List<T> { updateObj });
        }

        public IUpdateable<T> Updateable<T>(List<T> updateObjs) where T : class, new()
        {
            return new UpdateableProvider<T>(this, updateObjs ?? new List<T>());
        }

        public IDeleteable<T> Deleteable<T>() where T : class, new()
        {
            return new DeleteableProvider<T>(this);
        }

        public IDeleteable<T> Deleteable<T>(Expression<Func<T, bool>> expression) where T : class, new()
        {
            return new DeleteableProvider<T>(this).Where(expression);
        }

        public ISaveable<T> Saveable<T>(T saveObject) where T : class, new()
        {
            return new SaveableProvider<T>(this, new List<T> { saveObject });
        }

        public ISaveable<T> Saveable<T>(List<T> saveObjects) where T : class, new()
        {
            return new SaveableProvider<T>(this, saveObjects ?? new List<T>());
        }

        public void Dispose()
        {
            _ado.Dispose();
        }
    }
}
