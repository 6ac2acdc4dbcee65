/*
 * Serves role administration endpoints: add, dropdown list, delete, menu-permission update and the
 * authorized menu tree for a role. Each action delegates to IRoleService and converts a false
 * result into Failure with a message, using the service's own message for add and fixed text
 * otherwise. Exceptions are caught and logged, and control then reaches a parameterless Failure
 * after the try block, which replaces the exception with a generic error response.
 */
using System;
using Apewer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using WebMes_L8.Configurations;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// Routes are absolute per action, so the controller class adds no URL prefix.
    /// </summary>
    [ApiController]
    public class RoleController : BaseController
    {
        private ILogger<RoleController> _logger;
        private IRoleService _roleService;

        /// <summary>
        /// Both dependencies are supplied by constructor injection and held for the actions below.
        /// </summary>
        public RoleController(ILogger<RoleController> logger, IRoleService roleService)
        {
            _logger = logger;
            _roleService = roleService;
        }

        /// <summary>
        /// 添加角色
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/role/add")]
        public IActionResult AddRole(AddRoleModel model)
        {
            try
            {
                // The service's own explanation comes back through msg and is returned as the
                // failure text when the add is refused.
                if (!_roleService.AddRole(model, out string msg))
                {
                    return Failure(msg);
                }

                // Null fills the data slot, so only the confirmation text reaches the client.
                return Success(null, "添加成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }

            // Reached only after an exception was logged, since every non-throwing path returns
            // earlier.
            return Failure();
        }

        /// <summary>
        ///  角色下拉菜单
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/role/select")]
        public IActionResult GetRoleList()
        {
            try
            {
                // Whatever GetAllRoles returns becomes the payload; an empty list still goes back
                // as Success.
                var roles = _roleService.GetAllRoles();
                return Success(roles);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }

            return Failure();
        }
        
        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/role/delete")]
        public IActionResult DeleteRole(int id)
        {
            try
            {
                // A false result from DeleteRole is reported with the fixed text 删除失败, without
                // detail from the service.
                if (!_roleService.DeleteRole(id))
                {
                    return Failure("删除失败");
                }

                return Success(null, "删除成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 更新角色权限菜单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/role/updateMenu")]
        public IActionResult UpdateRoleMenu(UpdateRoleMenuModel model)
        {
            try
            {
                // The model pairs a role id with menu ids, and UpdateRoleMenu reports success only
                // as a boolean.
                if (!_roleService.UpdateRoleMenu(model))
                {
                    return Failure("更新失败");
                }

                return Success(null, "更新成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }

            // Shared fallback for a caught exception: the error is logged and a bare Failure is
            // returned.
            return Failure();
        }

        /// <summary>
        /// 获取角色授权的菜单树
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/role/authMenus")]
        public IActionResult GetRoleMenuTree(int id)
        {
            try
            {
                // The role id is passed on unchecked, so an unknown id yields whatever the service
                // returns for it.
                var authMenus = _roleService.GetAuthMenus(id);
                return Success(authMenus);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }

            return Failure();
        }
    }
}
