/*
 * Repository for employee-to-department rows used for attendance clock-in. Name, department key
 * and id are edited on the row found by [key]. Flag and clock status are edited on the row found
 * by aiid. GetByID looks up active rows by shift type, id and a date fragment, so a caller can
 * check whether a clock-in already exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebDemo_L8.Infrastructure.unitOfWork.DBManager;

namespace WebMes_L8.Infrastructure.Repositories
{
    public class AttendanceEmployeeRepository : Repository<AttendanceEmployee>, IAttendanceEmployeeRepository
    {
        public AttendanceEmployeeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
        void Set(string field, string key, string value)
        {
            // The column name is pasted into the text; the value and key are bound.
            var sql = "update " + Table + " set " + field + " = @value where [key] = @key ";
            SqlSugarClient.Ado.ExecuteCommand(sql, new SugarParameter("@value", value), new SugarParameter("@key", key));
        }

        void SetFlag(string field, string key, int value)
        {
            // The row is found by aiid rather than [key], and the integer is written bare into the
            // text.
            var sql = string.Format("update {0} set {1} = {2} where aiid = @key ", Table, field, value);
            SqlSugarClient.Ado.ExecuteCommand(sql, new SugarParameter("@key", key));
        }

        void SetStatus(string field, string key, int value,string username)
        {
            // The description stays empty for any value other than 1 or 2; value 3 writes
            // StatusDesc = ''.
            var desc = "";

            if (value == 1)
            {
                desc = "上班";
            }
            if (value == 2)
            {
                desc = "下班";
            }
            // The Lucid() text of the current time is written into the statement, quoted, as
            // update_date.
            var date = DateTime.Now.Lucid();
            // Status, description and date are part of the SQL text; only the username and the
            // aiid key are bound.
            var sql = string.Format("update {0} set {1} = {2},StatusDesc='{3}',update_user=@username,update_date='{4}' where aiid = @key", Table, field, value,desc,date);
            SqlSugarClient.Ado.ExecuteCommand(sql, new SugarParameter("@username", username), new SugarParameter("@key", key));
        }

        public void Delete(string key)
        {
            // The row is marked with flag 2 rather than removed, so GetByID, which requires flag =
            // 1, no longer finds it.
            SetFlag("flag", key, 2);
        }
        public void SetName(string key, string value)
        {
            Set("name", key, value);
        }
        public void SetStatus(string key, int value,string username)
        {
            SetStatus("status", key, value, username);
        }

        public void SetDepartmentKey(string key, string value)
        {
            Set("departmentkey", key, value);
        }
        public void SetID(string key, string value)
        {
            // The column name is bracketed here because Set pastes it straight into the SQL text.
            Set("[id]", key, value);
        }
       
        public List<object> GetByID(string id,string code, string shift_type,string Date)
        {
            // Date is wrapped in % so LIKE matches any stored Date text that contains it; rows
            // with any flag other than 1 are skipped.
            return Db.SqlQueryable<object>("select * from " + Table + " where flag = 1 and shift_type=@shift_type and [id] = @id and Date like @date ").AddParameters(new { shift_type, id, date = "%" + Date + "%" }).ToList();
        }
    }
}
