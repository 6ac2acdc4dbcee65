/*
 * Manages attendance departments and per-day employee attendance records, passing storage work to
 * the department and employee repositories supplied through the constructor. Most department and
 * employee methods forward directly to a repository call. AddDepartment and AddEmployee build new
 * records with a generated key. Employee records belong to a working day: a record's Date text is
 * the day text followed by the shift time, and AllEmployee finds today's records by searching for
 * that day text. Clock times before 8:00 can count toward the previous day.
 */
using Apewer;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service
{
    public class AttendanceService : IAttendanceService
    {
        private ILogger <AttendanceService> logger;
        private IUnitOfWork unitOfWork;
        private IAttendanceDepartmentRepository departmentRepo;
        private IAttendanceEmployeeRepository employeeRepo;

        public AttendanceService(ILogger<AttendanceService> logger, IUnitOfWork unitOfWork, IAttendanceDepartmentRepository departmentRepo, IAttendanceEmployeeRepository employeeRepo)
        {
            this.logger = logger;
            this.unitOfWork = unitOfWork;
            this.departmentRepo = departmentRepo;
            this.employeeRepo = employeeRepo;
        }

        // 列出部门（全部）
        public List<AttendanceDepartment> AllDepartment()
        {
            return departmentRepo.GetAllList();
        }

        // 增加一个部门
        public AttendanceDepartment AddDepartment(string name, string parentKey)
        {
            if (string.IsNullOrEmpty(name)) throw new Exception("部门名称无效。");

            AttendanceDepartment department = new AttendanceDepartment();
            department.Key = TextUtility.Key();
            department.Name = name;
            department.ParentKey = parentKey.SafeKey();

            departmentRepo.AddSingle(department);

            return department;
        }

        // 删除一个部门
        public void DeleteDepartment(string key)
        {
            departmentRepo.Delete(key);
        }

        // 重命名部门（名称）
        public void SetDepartmentName(string key, string value)
        {
            departmentRepo.SetName(key, value);
        }

        // 重命名部门（父级）
        public void SetDepartmentParentKey(string key, string value)
        {
            departmentRepo.SetParentKey(key, value);
        }


        // 列出员工（今天的）
        public List<AttendanceEmployee> AllEmployee()
        {
            DateTime now = DateTime.Now;
            // At 03:00 the day used for matching becomes the previous calendar day, so records
            // dated that previous day are still listed until 8:00.
            if (now.Hour >= 0 && now.Hour < 8) now = now.AddDays(-1);   // 时间小于 8:00 的，算到前一天。

            // All records are loaded and then filtered in memory; Contains matches because
            // AddEmployee stores Date as the day text plus a space and the shift time.
            return employeeRepo.GetAllList().FindAll(x => x.Date.Contains(now.Lucid(true, false)));
        }

        // 增加一个员工
        public AttendanceEmployee AddEmployee(string name, string departmentCode, string id, string shiftType, string userName)
        {
            if (string.IsNullOrEmpty(id)) throw new Exception("工号无效。");
            if (string.IsNullOrEmpty(name)) throw new Exception("姓名无效。");
            if (string.IsNullOrEmpty(departmentCode)) throw new Exception("部门无效。");
            if (string.IsNullOrEmpty(shiftType)) throw new Exception("班次无效。");

            // Both lookups return dynamic rows, and only the first row of each is used for the
            // department name and the shift data.
            List<dynamic> _departments = departmentRepo.GetByCode(departmentCode);
            if (_departments.Count == 0) throw new Exception("部门无效。");
            List<dynamic> _shifts = departmentRepo.GetShiftByCode(shiftType);
            if (_shifts.Count == 0) throw new Exception("班次无效。");

            DateTime now = DateTime.Now;
            // Only shifts flagged is_nextday roll back before 8:00, unlike AllEmployee, which
            // always rolls back; other shifts keep the current date.
            if (_shifts[0].is_nextday)       // 隔日班次
            {
                if (now.Hour >= 0 && now.Hour < 8) now = now.AddDays(-1);  // 时间小于 8:00 的，算到前一天
            }

            // 检查 工号 是否有重复
            if (id.NotEmpty())
            {
                // The duplicate check covers id, department, shift and day together, so the same
                // id can appear again on another day or shift.
                List<object> sameIdEmployees = employeeRepo.GetByID(id, departmentCode, shiftType, now.Lucid(true, false));       // 每天创建一次份考勤表，所以包含有日期范围。
                if (sameIdEmployees != null && sameIdEmployees.Count > 0) throw new Exception("工号 " + id + " 已被使用。");
            }

            AttendanceEmployee employee = new AttendanceEmployee();
            employee.Key = TextUtility.Key();
            employee.Name = name;
            employee.ID = id;
            employee.Flag = 1;
            // This composed text is what AllEmployee later searches with the day text alone.
            employee.Date = now.Lucid(true, false) + " " + _shifts[0].shift_time;
            employee.DepartmentCode = departmentCode;
            employee.DepartmentDesc = _departments[0].Name;
            employee.Status = 1;
            employee.StatusDesc = "上班";

            employee.shift_type = shiftType;
            employee.shift_type_desc = _shifts[0].descriptions;

            // The creation stamp uses the real current time, not the day adjusted above.
            employee.create_date = DateTime.Now.Lucid(true, true, true, false);
            employee.create_user = userName;

            employeeRepo.AddSingle(employee);

            return employee;
        }

        // 删除一个员工
        public void DeleteEmployee(string key)
        {
            employeeRepo.Delete(key);
        }

        // 重命名员工姓名
        public void SetEmployeeName(string key, string value)
        {
            employeeRepo.SetName(key, value);
        }

        // 重命名员工工号
        public void SetEmployeeID(string key, string value)
        {
            // 检查 工号 是否有重复
            if (value.NotEmpty())
            {
                // Unlike AddEmployee, the check passes empty strings for department, shift and
                // date; how the repository treats those empty filters decides which records count
                // as duplicates. If any match is returned, the exception is thrown before SetID
                // runs.
                List<object> sameIdEmployees = employeeRepo.GetByID(value, "", "", "");
                if (sameIdEmployees != null && sameIdEmployees.Count > 0) throw new Exception("工号 " + value + " 已被使用。");
            }

            employeeRepo.SetID(key, value);
        }

        // 重命名员工（部门）
        public void SetEmployeeDepartmentKey(string key, string value)
        {
            employeeRepo.SetDepartmentKey(key, value);
        }

        // 修改员工（状态）
        public void SetEmployeeStatus(string key, int value, string username)
        {
            // The username is forwarded with the status value so the repository receives who made
            // the change.
            employeeRepo.SetStatus(key, value, username);
        }
    }
}
