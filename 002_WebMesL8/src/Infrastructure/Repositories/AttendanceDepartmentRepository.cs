/*
 * Repository for department rows that edits one column of the row found by its [key] column, and
 * reads rows by code or by shift type. The public setters go through private Set overloads, which
 * build an update statement on the Table name resolved by the base Repository<T> constructor. A
 * null key or value is bound as an empty string, so it matches or stores "" and never reaches the
 * command as null. Reads go through Db, which switches the shared SqlSugar client to the entity's
 * store first.
 */
using System.Collections.Generic;

using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Repositories
{
    /// <summary>
    /// 4级部门管理表 仓储实现
    /// </summary>
    public class AttendanceDepartmentRepository : Repository<AttendanceDepartment>, IAttendanceDepartmentRepository
    {
        public AttendanceDepartmentRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        private void Set(string field, string key, string value)
        {
            // Only the key and the value are bound as parameters; the column name is pasted into
            // the text, and each caller here passes a literal column name.
            var sql = "update " + Table + " set " + field + " = @value where [key] = @key ";
            // Because null is replaced by "", a null key updates only rows whose [key] is an empty
            // string.
            SqlSugarClient.Ado.ExecuteCommand(sql,
                new SqlSugar.SugarParameter("@value", value ?? ""),
                new SqlSugar.SugarParameter("@key", key ?? ""));
        }
        private void Set(string field, string key, int value)
        {
            // The integer is placed inside quotes in the SQL text while the key stays bound, so
            // Delete with 2 produces "set flag = '2'".
            var sql = $"update {Table} set {field} = '{value}' where [key] = @key ";
            SqlSugarClient.Ado.ExecuteCommand(sql, new SqlSugar.SugarParameter("@key", key ?? ""));
        }

        private void Set<T>(IRepository<T> repo,string table, string field, string key, int value) where T : class, new()
        {
            // Single quotes in the key are doubled before the key is quoted into the text, so a'b
            // becomes 'a''b'; the update targets this repository's Table and runs through
            // repo.ExecuteSql.
            var sql = $"update {Table} set {field} = {value} where [key] = '{key?.Replace("'", "''")}' ";
            repo.ExecuteSql(sql);
        }


        /// <summary>
        /// 删除部门
        /// </summary>
        /// <param name="key"></param>
        public void Delete(string key)
        {
           // The row is kept and marked by setting flag to 2 rather than being removed; reads that
           // filter on flag then leave it out.
           Set("flag", key, 2);
        }

        /// <summary>
        /// 编辑部门名称
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetName(string key, string value)
        {
            Set("name", key, value);
        }

        /// <summary>
        /// 编辑父级代码
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetParentKey(string key, string value)
        {
            Set("parentkey", key, value);
        }

        /// <summary>
        /// 根据code查询
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public List<object> GetByCode(string code)
        {
            // Table comes from the entity attributes; reading Db on the next line switches the
            // client's database before the query runs.
            var sql = "select * from " + Table + " where [Code] = @code ";
            // Each result row is returned as an object, because no entity type is mapped.
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new[] { new SqlSugar.SugarParameter("@code", code ?? "") })
                .ToList();
        }

        /// <summary>
        /// 根据班次类型查询
        /// </summary>
        /// <param name="shift"></param>
        /// <returns></returns>
        public List<object> GetShiftByCode(string shift)
        {
            // The table is named with database and schema, so the query reads mes_main whatever
            // database Db switched to; only rows with active_flag = 1 come back.
            var sql = "select * from mes_main.dbo.df_shift_type where [shift_type] = @shift and active_flag = 1 ";
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new[] { new SqlSugar.SugarParameter("@shift", shift ?? "") })
                .ToList();
        }
    }
}
