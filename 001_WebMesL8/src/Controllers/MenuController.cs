/*
 * Exposes menu maintenance over HTTP. The endpoints add a menu after validating the model, delete
 * a menu by id and return the menu tree, each delegating to the menu service. Every action wraps
 * its work in a try so failures are logged and returned through the base controller's Failure
 * rather than thrown.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 菜单
    /// </summary>
    [ApiController]
    public class MenuController : BaseController
    {
        ILogger<MenuController> _logger;
        IMenuService _menuService;

        public MenuController(ILogger<MenuController> logger, IMenuService menuService)
        {
            _logger = logger;
            _menuService = menuService;
        }

        /// <summary>
        /// 添加菜单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Route("api/menu/add"), HttpPost]
        public IActionResult AddMenu(AddMenuModel model)
        {
            try
            {
                // The model is validated before the service is called; only the first error
                // message is returned to the caller.
                var validator = new AddMenuModelValidator();
                ValidationResult result = validator.Validate(model);
                if (!result.IsValid)
                {
                    return Failure(result.Errors[0].ErrorMessage);
                }
                string errorMsg = "";
                // The service reports rejection through its return value and fills errorMsg with
                // the reason, which is passed through unchanged.
                if (!_menuService.AddMenu(model, out errorMsg))
                {
                    return Failure(errorMsg);
                }
                return Success(null, "添加成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                // Here Failure receives the exception object itself, unlike LoginController, which
                // passes only the message text.
                return Failure(ex);
            }
        }

        /// <summary>
        /// 删除菜单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Route("api/menu/delete"), HttpPost]
        public IActionResult DeleteMenu(int id)
        {
            try
            {
                // A false result gets a fixed message; the service gives no reason here, unlike
                // AddMenu.
                if (!_menuService.DeleteMenu(id))
                {
                    return Failure("删除失败");
                }
                return Success(null, "删除成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <returns></returns>
        [Route("api/menu/tree"), HttpPost]
        public IActionResult GetMenuList()
        {
            try
            {
                // The tree comes back already built; this action only wraps it in the success
                // envelope.
                List<TreeData> treeData = _menuService.GetMenuTree();
                return Success(treeData);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }
    }
}
