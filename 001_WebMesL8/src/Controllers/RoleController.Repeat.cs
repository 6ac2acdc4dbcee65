/*
 * Serves role management endpoints: adding a role, listing all roles, deleting by id, replacing a
 * role's menu permissions and reading the menu tree granted to a role. Each action calls
 * IRoleService and maps its outcome to Success with a fixed confirmation message or Failure with a
 * fixed or service-supplied message. Any exception is logged and the action falls through to a
 * bare Failure after the try block, so the client never sees exception details.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Application.Services.Service;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 角色
    /// </summary>
    [ApiController]
    public class RoleController : BaseController
    {
        private ILogger<RoleController> _logger;
        private IRoleService _roleService;


        /// <summary>
        /// The logger and role service are injected once per controller and used by every action.
        /// </summary>
        public RoleController(ILogger<RoleController> logger, IRoleService roleService)
        {
            this._logger = logger;
            this._roleService = roleService;
        }

        /// <summary>
        /// 添加角色
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/role/add")]

        public IActionResult AddRole(AddRoleModel model)
        {
            try
            {
                // AddRole reports rejection by returning false with its reason in the out
                // parameter, and that reason is passed on to the client.
                if (!this._roleService.AddRole(model, out string resultMessage))
                {
                    return this.Failure(resultMessage);
                }

                // The named message argument leaves the data slot of the response at its default.
                return this.Success(message: "添加成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }

            // Reached only after an exception was caught and logged, since every normal path
            // returns inside the try.
            return this.Failure();
        }

        /// <summary>
        /// 获取角色信息
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/role/select")]
        public IActionResult GetRoleList()
        {
            try
            {
                // All roles are returned with no filter or paging.
                var data =  this._roleService.GetAllRoles();

                return this.Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
            return this.Failure();
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="id">角色id</param>
        /// <returns></returns>
        [HttpPost, Route("api/role/delete")]
        public IActionResult DeleteRole(int id)
        {
            try
            {
                // A false result gets the fixed text 删除失败, without any reason from the service.
                if (!this._roleService.DeleteRole(id))
                {
                    return this.Failure("删除失败");
                }

                return this.Success(message: "删除成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
            return this.Failure();
        }

        /// <summary>
        /// 角色菜单权限修改
        /// </summary>
        /// <param name="model">角色id与菜单id</param>
        /// <returns></returns>
        [HttpPost, Route("api/role/updateMenu")]
        public IActionResult UpdateRoleMenu(UpdateRoleMenuModel model)
        {
            try
            {
                // The model carries the role id and its menu ids; a false return is reported with
                // the fixed message 更新失败.
                if (!this._roleService.UpdateRoleMenu(model))
                {
                    return this.Failure("更新失败");
                }

                return this.Success(message: "更新成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }

            return this.Failure();
        }

        /// <summary>
        /// Returns the menus authorized for the given role id, shaped by GetAuthMenus.
        /// </summary>
        [HttpGet, Route("api/role/authMenus")]
        public IActionResult GetRoleMenuTree(int id)
        {
            try
            {
                // Whatever the service builds for this role id is returned unchanged, including an
                // empty result for a role with no menus.
                var data = this._roleService.GetAuthMenus(id);

                return this.Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }

            return this.Failure();
        }
    }
}
