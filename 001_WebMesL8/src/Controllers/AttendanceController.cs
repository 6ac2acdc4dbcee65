/*
 * Exposes department and employee maintenance as HTTP routes under api/attendance, and each route
 * forwards its arguments to IAttendanceService. Listing and adding go through Json, which returns
 * the service result as a JsonResult. Json turns a null result or a thrown exception into a
 * Failure response. Renaming, moving, deleting and status changes go through Ok, which runs the
 * call and answers 200 with no body. Adding an employee and changing status also pass the base
 * controller's UserName to the service.
 */
using Apewer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// Under [ApiController], complex parameters such as arg are inferred to bind from the request
    /// body, and that holds for the GET routes as well as POST.
    /// </summary>
    [ApiController]
    public class AttendanceController : BaseController
    {
        private readonly ILogger<AttendanceController> _logger;
        private readonly IAttendanceService _service;

        /// <summary>
        /// 构造函数。
        /// </summary>        
        /// <param name="logger">日志组件。</param>
        /// <param name="service">服务。</param>
        public AttendanceController(ILogger<AttendanceController> logger, IAttendanceService service)
        {
            _logger = logger;
            _service = service;
        }

        /* 辅助方法 */

        static string String(dynamic input)
        {
            return input == null ? null : input.ToString();
        }

        static string Int32(dynamic input)
        {
            return String(input).Int32();
        }

        static string Int64(dynamic input)
        {
            return String(input).Int64();
        }

        /// <summary>
        /// The delegate runs at once, within the request. A null result gives Failure with a fixed
        /// message, so a caller never receives a JSON null. Any exception gives Failure carrying
        /// only its Message. For example, a missing body leaves arg null, so arg.Name throws and is
        /// reported this way.
        /// </summary>
        IActionResult Json(Func<dynamic> func)
        {
            try
            {
                var result = func.Invoke();
                if (result == null) return Failure("系统错误，请联系技术支持部门。");
                return new JsonResult(result);
            }
            catch (Exception exception)
            {
                return Failure(exception.Message);
            }
        }

        /// <summary>
        /// Unlike Json, this does not catch exceptions, so a failing service call leaves the action
        /// instead of becoming a Failure. A null action is skipped and still answers 200.
        /// </summary>
        IActionResult Ok(Action action)
        {
            action?.Invoke();
            return new OkResult();
        }

        /* API */

        // 全部部门
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/allDepartment")]
        public IActionResult AllDepartment()
        {
            return Json(() =>
            {
                return _service.AllDepartment();
            });
        }

        // 新增部门
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/addDepartment")]
        public IActionResult AddDepartment(AttendanceAddDepartment arg)
        {
            return Json(() =>
            {
                return _service.AddDepartment(arg.Name, arg.ParentKey);
            });
        }

        // 删除部门
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/deleteDepartment")]
        public IActionResult DeleteDepartment(AttendanceKeyValue arg)
        {
            // If arg is null, arg.Key throws inside the delegate, and that exception escapes
            // through Ok.
            return Ok(() =>
            {
                _service.DeleteDepartment(arg.Key);
            });
        }

        // 设置部门名
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/setDepartment")]
        public IActionResult SetDepartmentName(AttendanceKeyValue arg)
        {
            return Ok(() =>
            {
                _service.SetDepartmentName(arg.Key, arg.Value);
            });
        }

        // 设置部门父部门
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/setDepartmentParentKey")]
        public IActionResult SetDepartmentParentKey(AttendanceKeyValue arg)
        {
            return Ok(() =>
            {
                _service.SetDepartmentParentKey(arg.Key, arg.Value);
            });
        }

        // 全部员工
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/allEmployee")]
        public IActionResult AllEmployee()
        {
            return Json(() =>
            {
                return _service.AllEmployee();
            });
        }

        // 添加员工
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/addEmployee")]
        public IActionResult AddEmployee(AttendanceAddEmployee arg)
        {
            // UserName comes from the base controller and is copied into a local here. The lambda
            // captures this local and passes it as the service call's last argument.
            var userName = UserName;
            return Json(() =>
            {
                return _service.AddEmployee(arg.Name, arg.DepartmentCode, arg.ID, arg.ShiftType, userName);
            });
        }

        // 删除员工
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/deleteEmployee")]
        public IActionResult DeleteEmployee(AttendanceKeyValue arg)
        {
            return Ok(() =>
            {
                _service.DeleteEmployee(arg.Key);
            });
        }

        // 设置员工名
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/setEmployeeName")]
        public IActionResult SetEmployeeName(AttendanceKeyValue arg)
        {
            return Ok(() =>
            {
                _service.SetEmployeeName(arg.Key, arg.Value);
            });
        }

        // 设置员工工号
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/setEmployeeID")]
        public IActionResult SetEmployeeID(AttendanceKeyValue arg)
        {
            return Ok(() =>
            {
                _service.SetEmployeeID(arg.Key, arg.Value);
            });
        }

        // 设置员工部门
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/setEmployeeDepartmentKey")]
        public IActionResult SetEmployeeDepartmentKey(AttendanceKeyValue arg)
        {
            return Ok(() =>
            {
                _service.SetEmployeeDepartmentKey(arg.Key, arg.Value);
            });
        }

        // 设置员工在职状态
        [HttpGet]
        [HttpPost]
        [Route("api/attendance/setEmployeeStatus")]
        public IActionResult SetEmployeeStatus(AttendanceKeyValue arg)
        {
            var userName = UserName;
            return Ok(() =>
            {
                // The Int32 extension on arg.Value runs inside the delegate, so any exception it
                // raises leaves the action the same way as one from the service.
                _service.SetEmployeeStatus(arg.Key, arg.Value.Int32(), userName);
            });
        }
    }
}
