/*
 * Opens one SqlSugar client over every configured connection string and wraps its open connection
 * in an Apewer SqlClient, so both data paths share a single connection. Transactions are started,
 * committed and rolled back on the SqlSugar client, and a failed commit is rolled back and
 * rethrown. Dispose releases the SqlSugar client.
 */
using System;
using System.Collections.Generic;
using SqlSugar;


namespace WebMes_L8.Infrastructure.unitOfWork
{
   public class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// sqlsugar客户端实例
        /// </summary>
        private SqlSugarClient _sqlSugarClient;
        /// <summary>
        /// Built once in the constructor over the already opened SqlSugar connection, and handed to
        /// repositories as Source.
        /// </summary>
        private Apewer.Source.SqlClient _source;
        public SqlSugarClient SqlSugarClient
        {
            get
            {
                return _sqlSugarClient;
            }
        }
        public Apewer.Source.SqlClient Source
        {
            get
            {
                return _source;
            }
        }

        public void Dispose()
        {
            _sqlSugarClient.Dispose();
        }

        //获取sqlsugarclient类型
        private Type ISqlSugarClientType = typeof(ISqlSugarClient);

        public UnitOfWork()
        {

            // Keys become ConfigId values, so each connection can be told apart by its database
            // name.
            Dictionary<string, string> connDics = new Dictionary<string, string>();
            connDics.Add("mes_main", Config.MesMainConnStr);
            connDics.Add("mes_auth", Config.MesAuthConnStr);
            connDics.Add("mes_level2_iface", Config.MesLevel2ConnStr);
            connDics.Add("mes_level4_iface", Config.MesLevel4ConnStr);

            List<ConnectionConfig> _dbconfigs = new List<ConnectionConfig>();

            //创建SqlSugar客户端
            foreach (var kv in connDics)
            {
                // An entry whose connection string IsEmpty reports empty gets no config, so that
                // database is left out.
                if (!kv.Value.IsEmpty())
                {
                    var _dbconfig = new ConnectionConfig()
                    {
                        ConfigId = kv.Key,
                        ConnectionString = kv.Value,
                        DbType = DbType.SqlServer,
                        IsAutoCloseConnection = true,
                        InitKeyType = InitKeyType.Attribute,
                        AopEvents = new AopEvents()
                        {
                            OnLogExecuting = SqlLog,
                        }
                    };
                    _dbconfigs.Add(_dbconfig);
                }
            }

            // The client opens the connection before the Apewer wrapper is created, because the
            // wrapper takes the live Connection object.
            _sqlSugarClient = new SqlSugarClient(_dbconfigs);
            _sqlSugarClient.Ado.Open();
            _source = new Apewer.Source.SqlClient(_sqlSugarClient.Ado.Connection);
        }

        private static void SqlLog(string sql, SugarParameter[] sugarParameters)
        {
        }

        //开启事务
        public void BeginTran()
        {
            _sqlSugarClient.Ado.BeginTran();
        }
        //回滚事务
        public void RollBackTran()
        {
            _sqlSugarClient.Ado.RollbackTran();
        }
        //提交事务
        public void CommitTran()
        {
            try
            {
                _sqlSugarClient.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                //出现异常回滚事务
                _sqlSugarClient.Ado.RollbackTran();
                // The commit error is rethrown after the rollback, so callers still see the
                // failure.
                throw ex;
            }
        }
    }
}
