// Stand-in for SqlSugar, written from the project's calls: connection settings, enums and parameters.
using System;
using System.Data;

namespace SqlSugar
{
    public enum DbType
    {
        SqlServer
    }

    public enum InitKeyType
    {
        Attribute
    }

    public enum OrderByType
    {
        Asc,
        Desc
    }

    public class AopEvents
    {
        /// <summary>Called with the SQL and its parameters before each command runs.</summary>
        public Action<string, SugarParameter[]> OnLogExecuting { get; set; }
    }

    /// <summary>One database the client can use; ConfigId names it.</summary>
    public class ConnectionConfig
    {
        public object ConfigId { get; set; }

        public string ConnectionString { get; set; }

        public DbType DbType { get; set; }

        public bool IsAutoCloseConnection { get; set; }

        public InitKeyType InitKeyType { get; set; }

        public AopEvents AopEvents { get; set; }
    }

    public class SugarParameter
    {
        public SugarParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        /// <summary>An output parameter; its value is read back after the command.</summary>
        public SugarParameter(string name, object value, bool isOutput)
            : this(name, value)
        {
            if (isOutput) Direction = ParameterDirection.Output;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }

        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        /// <summary>Marks an output cursor of a stored procedure; SQL Server has none, so it is carried only.</summary>
        public bool IsRefCursor { get; set; }
    }
}
