/*
 * Repository for employee-to-department rows used for attendance clock-in. Name, department key
 * and id are edited on the row found by [key]. Flag and clock status are edited on the row found
 * by aiid, and a status change also records who made it and when. GetByID finds active rows for
 * one employee, shift type and date fragment, so a caller can tell whether a clock-in is repeated.
 * Every bound parameter turns null into an empty string before it reaches the command.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.unitOfWork;

using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;

namespace WebMes_L8.Infrastructure.Repositories
{
    /// <summary>
    /// 用户与部门映射(考勤打卡专用) 仓储实现
    /// </summary>
    public class AttendanceEmployeeRepository : Repository<AttendanceEmployee>, IAttendanceEmployeeRepository
    {
        public AttendanceEmployeeRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        private void Set(string field, string key, string value)
        {
            // The column name is pasted into the text; the value and key are bound, with null
            // becoming "".
            var sql = "update " + Table + " set " + field + " = @value where [key] = @key ";
            SqlSugarClient.Ado.ExecuteCommand(sql,
                new SqlSugar.SugarParameter("@value", value ?? ""),
                new SqlSugar.SugarParameter("@key", key ?? ""));
        }

        private void SetFlag(string field, string key, int value)
        {
            // The row is found by aiid rather than [key], and the integer is written bare into the
            // text, so Delete produces "set flag = 2".
            var sql = $"update {Table} set {field} = {value} where aiid = @key ";
            SqlSugarClient.Ado.ExecuteCommand(sql, new SqlSugar.SugarParameter("@key", key ?? ""));
        }
        private void SetStatus(string field, string key, int value,string username)
        {
            // The description stays empty for any value other than 1 or 2; value 3 writes
            // StatusDesc = ''.
            var stat = "";
            if (value == 1)
                stat = "上班";
            if (value == 2)
                stat = "下班";

            // The Lucid() text of the current time is quoted into the statement as update_date.
            var update_date = global::System.DateTime.Now.Lucid();
            // Status, description and date are part of the SQL text; only the username and the
            // aiid key are bound.
            var sql = $"update {Table} set {field} = {value},StatusDesc='{stat}',update_user=@username,update_date='{update_date}' where aiid = @key";
            SqlSugarClient.Ado.ExecuteCommand(sql,
                new SqlSugar.SugarParameter("@username", username ?? ""),
                new SqlSugar.SugarParameter("@key", key ?? ""));
        }

        /// <summary>
        /// 删除员工
        /// </summary>
        /// <param name="key"></param>
        public void Delete(string key)
        {
            // The row is marked with flag 2 rather than removed, so GetByID, which requires flag =
            // 1, no longer returns it.
            SetFlag("flag", key, 2);
        }

        /// <summary>
        /// 编辑员工名称
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetName(string key, string value)
        {
            Set("name", key, value);
        }

        /// <summary>
        /// 编辑员工上班打卡状态
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetStatus(string key, int value,string username)
        {
            // The status column is always the one written; the value picks the stored description
            // as traced in the private overload.
            SetStatus("status", key, value,username);
        }

        /// <summary>
        /// 编辑部门代码
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetDepartmentKey(string key, string value)
        {
            Set("departmentkey", key, value);
        }

        public void SetID(string key, string value)
        {
            // The column name is bracketed here because Set pastes it into the SQL text unchanged.
            Set("[id]", key, value);
        }

        /// <summary>
        /// 根据员工id及日期查询是否重复打卡
        /// </summary>
        /// <param name="id"></param>
        /// <param name="code"></param>
        /// <param name="shift_type"></param>
        /// <param name="Date"></param>
        /// <returns></returns>
        public List<object> GetByID(string id, string code,string shift_type,string Date)
        {
            // Only rows with flag = 1 count, so rows that Delete marked with 2 are ignored.
            var sql = "select * from " + Table + " where flag = 1 and shift_type=@shift_type and [id] = @id and Date like @date ";
            
            // Each result row comes back as an object; an empty list means no matching active row
            // was found.
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new[]
                {
                    new SqlSugar.SugarParameter("@shift_type", shift_type ?? ""),
                    new SqlSugar.SugarParameter("@id", id ?? ""),
                    new SqlSugar.SugarParameter("@date", "%" + Date + "%")
                })
                .ToList();
        }
    }
}
