/*
 * Declares upkeep of departments and employees, each addressed by a string key: listing all of
 * them, adding, deleting, and setting one field per call. Departments nest through a parent key,
 * and each employee points at a department key.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService
{
    public interface IAttendanceService
    {
        List<AttendanceDepartment> AllDepartment();
        AttendanceDepartment AddDepartment(string name, string parentKey);
        void DeleteDepartment(string key);
        void SetDepartmentName(string key, string value);
        void SetDepartmentParentKey(string key, string value);

        List<AttendanceEmployee> AllEmployee();
        AttendanceEmployee AddEmployee(string name, string departmentCode, string id, string shiftType, string username);
        void DeleteEmployee(string key);
        void SetEmployeeName(string key, string value);
        void SetEmployeeID(string key, string value);
        void SetEmployeeDepartmentKey(string key, string value);
        /// <summary>
        /// Unlike the other setters, this takes an integer status and a username along with the
        /// key.
        /// </summary>
        void SetEmployeeStatus(string key, int value, string username);
    }
}
