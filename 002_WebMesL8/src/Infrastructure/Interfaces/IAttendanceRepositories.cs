/*
 * Declares repositories for attendance departments and employees, each addressed by a string key
 * with one method per field to change rather than whole-record updates; both also expose lookups
 * returning untyped rows.
 */
using Apewer.Source;
using System.Collections.Generic;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces
{
    /// <summary>
    /// 部门
    /// </summary>
    public interface IAttendanceDepartmentRepository : IRepository<AttendanceDepartment>, IRepository
    {
        void Delete(string key);
        void SetName(string key, string value);
        void SetParentKey(string key, string value);
        List<object> GetByCode(string code);
        List<object> GetShiftByCode(string code);
    }

    /// <summary>
    /// 员工
    /// </summary>
    public interface IAttendanceEmployeeRepository : IRepository<AttendanceEmployee>, IRepository
    {
        void Delete(string key);
        void SetName(string key, string value);
        /// <summary>
        /// Unlike the other setters, this one also takes the user name alongside the new status
        /// value.
        /// </summary>
        void SetStatus(string key, int value, string username);
        void SetID(string key, string value);
        void SetDepartmentKey(string key, string value);

        List<object> GetByID(string id, string code, string shift_type, string Date);
    }
}
