/*
 * Repository for department rows that edits one column of the row found by its [key] column, and
 * reads rows by code or by shift type. The public setters go through private Set overloads that
 * build an update statement on the Table name resolved by the base Repository<T> constructor.
 * Reads go through Db, which switches the shared SqlSugar client to the entity's store before
 * returning it.
 */
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebDemo_L8.Infrastructure.unitOfWork.DBManager;

namespace WebMes_L8.Infrastructure.Repositories
{
    public class AttendanceDepartmentRepository : Repository<AttendanceDepartment>, IAttendanceDepartmentRepository
    {
        public AttendanceDepartmentRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
        void Set(string field, string key, string value)
        {
            // Only the key and the value are bound as parameters; the column name is pasted into
            // the text, and each caller here passes a literal column name.
            var sql = "update " + Table + " set " + field + " = @value where [key] = @key ";
            SqlSugarClient.Ado.ExecuteCommand(sql, new SugarParameter("@value", value), new SugarParameter("@key", key));
        }

        void Set(string field, string key, int value)
        {
            // The integer is placed inside quotes in the SQL text while the key stays bound, so
            // Delete produces "set flag = '2'".
            var sql = string.Format("update {0} set {1} = '{2}' where [key] = @key ", Table, field, value);
            SqlSugarClient.Ado.ExecuteCommand(sql, new SugarParameter("@key", key));
        }

        void Set<T>(IRepository<T> repo, string table, string field, string key, int value) where T : class, new()
        {
            // The statement targets this repository's Table, puts the key into the text in quotes
            // and is handed to repo.ExecuteSql.
            var sql = string.Format("update {0} set {1} = {2} where [key] = '{3}' ", Table, field, value, key);
            repo.ExecuteSql(sql);
        }
        public void Delete(string key)
        {
            // The row is kept and marked by setting flag to 2 rather than being removed.
            Set("flag", key, 2);
        }
        public void SetName(string key, string value)
        {
            Set("name", key, value);
        }
        public void SetParentKey(string key, string value)
        {
            Set("parentkey", key, value);
        }
        public List<object> GetByCode(string code)
        {
            return Db.SqlQueryable<object>("select * from " + Table + " where [Code] = @code ").AddParameters(new { code }).ToList();
        }
        public List<object> GetShiftByCode(string shift)
        {
            // The table is named with database and schema, so it is read from mes_main whatever
            // database Db switched to; only rows with active_flag = 1 come back.
            return Db.SqlQueryable<object>("select * from mes_main.dbo.df_shift_type where [shift_type] = @shift and active_flag = 1 ").AddParameters(new { shift }).ToList();
        }
    }
}
