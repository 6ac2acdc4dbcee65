/*
 * Exposes HTTP endpoints for material attributes, suppliers, customers, the dicing board and lot
 * binding. Each action forwards its bound input to the injected material-attribute service and
 * wraps the result with the base controller's Success or Failure helpers. Most actions catch
 * exceptions themselves: the material, supplier and customer actions log through the injected
 * ILogger and return a fixed localized message. The dicing and lot actions write to a static
 * logger and return either the exception or its message. Under [ApiController], complex parameters
 * bind from the request body and plain strings or numbers bind from the query string.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;

namespace WebMes_L8.Controllers.Material
{
    [ApiController]
    public class MaterialAttributeController : BaseController
    {
        private readonly ILogger<MaterialAttributeController> _logger;
        private readonly IMaterialAttributeService _materialAttributeService;

        /// <summary>
        /// Both dependencies come from the DI container; the service does all data work and the
        /// logger only records caught exceptions.
        /// </summary>
        public MaterialAttributeController(ILogger<MaterialAttributeController> logger, IMaterialAttributeService materialAttributeService)
        {
            _logger = logger;
            _materialAttributeService = materialAttributeService;
        }
        /// <summary>
        /// 获取属性树
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/material/attribute")]
        public IActionResult GetMaterialTree()
        {
            // An exception is logged with its message and stack trace and then swallowed, so
            // control falls through to the shared Failure return after the catch.
            try
            {
                var result = _materialAttributeService.GetMaterialTree();
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return Failure(Lang.KH2(130598L, "获取异常"));
        }


        /// <summary>
        /// 查询物料属性列表
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/material/list")]
        public IActionResult GetMaterialList(DfPartAttrGet request)
        {
            try
            {
                // The service returns the full filtered list and paging is done here in memory, so
                // Total reflects every match and not just the page.
                var list = _materialAttributeService.GetMaterialList(request);
                var cnt = list.Count;
                // Worked example: Page 3 and PageSize 20 give Skip(40).Take(20), which is rows
                // 41–60. If Page is 0, the skip is negative, and LINQ treats that as zero, so the
                // first page comes back. A PageSize of 0 yields an empty DataList while Total
                // still counts all rows.
                var dataList = list.Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList();
                PageItem<df_part_attr> page = new PageItem<df_part_attr>()
                {
                    DataList = dataList,
                    Page = request.Page,
                    Total = cnt,
                    PageSize = request.PageSize
                };
                return Success(page);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return Failure(Lang.KH2(130598L, "获取异常"));
        }

        /// <summary>
        /// 新增或编辑物料属性
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/material/addoredit")]
        public IActionResult AddOrEditMaterial(df_part_attr request)
        {
            try
            {
                var result = _materialAttributeService.AddMaterialList(request);
                return Success(result);

            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return Failure(Lang.KH2(130598L, "获取异常"));
        }

        /// <summary>
        /// 下载物料属性
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/material/download")]
        public IActionResult DownloadMaterialAttribute()
        {
            // Has no try/catch, so a service exception is not logged here and reaches the ASP.NET
            // Core pipeline. The returned bytes are handed unchanged to the base controller's
            // BytesResult.
            var data = _materialAttributeService.DownloadMaterialAttr();
            return BytesResult(data);
        }

        // =================================================================================
        // ===========================供应商管理===============================================
        // =================================================================================
        /// <summary>
        /// 获取Supplier
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/mastersupplier/get")]
        public IActionResult GetMasterSupplier(MasterSupplierRequest request)
        {
            try
            {
                // Supplier actions log like the material actions but use a different localized
                // message key for their failure text.
                var data = _materialAttributeService.MasterSupplierGet(request);
                return Success(data);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return Failure(Lang.KH2(130667L, "获取异常"));
        }
        /// <summary>
        /// 编辑Supplier
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/mastersupplier/addoredit")]
        public IActionResult AddOrEditMasterSupplier(master_supplier request)
        {
            try
            {
                var result = _materialAttributeService.AddOrEditMasterSupplier(request);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return Failure(Lang.KH2(130667L, "获取异常"));
        }

        /// <summary>
        /// 新增Supplier
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/mastersupplier/add")]
        public IActionResult AddMasterSupplier(master_supplier request)
        {
            try
            {
                // Rejects a supplier_code for which the lookup returns any row, before anything is
                // written. The failure message embeds the code. The check and the write are two
                // separate service calls.
                if (_materialAttributeService.MasterSupplierIs(request.supplier_code).Count > 0)
                {
                    return Failure($"Code为：{request.supplier_code}的数据已经存在，无法重复添加");
                }
               
                // Saving goes through the same add-or-edit service method as the edit endpoint;
                // this action differs only in the duplicate check above.
                var result = _materialAttributeService.AddOrEditMasterSupplier(request);
                return Success(result);
                
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            // Unlike the other supplier actions, this fallback message is a plain literal with no
            // localization lookup.
            return Failure("获取异常");
        }

        // =================================================================================
        // ===========================客户管理===============================================
        // =================================================================================
        /// <summary>
        /// 获取客户资料
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/customers/get")]
        public IActionResult GetCustomer(GetCustomerRequest request)
        {
            try
            {
                // The customer actions return Failure from inside the catch block instead of after
                // it, which gives the caller the same result as the fall-through pattern.
                var data = _materialAttributeService.CustomerGet(request);
                return Success(data);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                return Failure(Lang.KH2(130598L, "获取异常"));
            }
        }
        /// <summary>
        /// 编辑或新增客户资料
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/customers/addoredit")]
        public IActionResult AddOrEditCustomer(customers request)
        {
            try
            {
                // The customers entity is bound from the JSON body and passed unchanged to the
                // service, which decides whether to insert or update.
                var result = _materialAttributeService.AddOrEditCustomer(request);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                return Failure(Lang.KH2(130598L, "获取异常"));
            }
        }

        // =================================================================================
        // ===========================切分看板===============================================
        // =================================================================================
        /// <summary>
        /// 加载看板
        /// </summary>
        /// <param name="wo"></param>
        /// <returns></returns>
        [HttpGet, Route("api/dicing/loadwo")]
        public IActionResult LoadDicingList(string wo)
        {
            try
            {
                // wo comes from the query string; a missing value binds as null and is passed to
                // the service as is.
                var data = _materialAttributeService.LoadDicingList(wo);
                return Success(data);
            }
            catch (Exception e)
            {
                // The dicing actions log only the exception message under a fixed category, with
                // no stack trace. They pass the exception object itself to Failure, so the base
                // controller decides what text the caller sees.
                Apewer.Logger.Write("LoadWorkorder", e.Message);
                return Failure(e);
            }
        }

        /// <summary>
        /// 紧急上升/取消, 针对刀数, 产出
        /// </summary>
        /// <param name="lotNbr">批次</param>
        /// <param name="field">操作类型  need_split: 刀数   priority：产出</param>
        /// <param name="value">操作值</param>
        /// <returns></returns>
        [HttpGet, Route("api/dicing/dodicing")]
        public IActionResult DoDicing(string lotNbr, string field, long value)
        {
            try
            {
                // field and value are forwarded unchecked, and the controller does not check field
                // against need_split or priority. A missing or non-numeric value query parameter
                // fails model binding, and [ApiController] answers 400 before this body runs.
                _materialAttributeService.DoDicing(lotNbr, field, value);
                return Success(Lang.KH2(20711, "执行成功"));
            }
            catch (Exception e)
            {
                Apewer.Logger.Write("LoadWorkorder", e.Message);
                return Failure(e);
            }
        }

        /// <summary>
        /// 设置投产顺序...
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [HttpGet, Route("api/dicing/dodicinginput")]
        public IActionResult DoDicingNew(string lotNbr, long value)
        {
            try
            {
                // Takes the same lotNbr and value pair as DoDicing but no field name; the service
                // alone decides how value sets the input order.
                _materialAttributeService.DoDicingNew(lotNbr, value);
                return Success(Lang.KH2(20711, "执行成功"));
            }
            catch (Exception e)
            {
                Apewer.Logger.Write("LoadWorkorder", e.Message);
                return Failure(e);
            }
        }

        // =================================================================================
        // ===========================切分批次管理===============================================
        // =================================================================================
        /// <summary>
        /// 获取批次列表
        /// </summary>
        /// <param name="wo"></param>
        /// <param name="wks"></param>
        /// <returns></returns>
        [HttpPost, Route("api/material/lotlist")]
        public IActionResult GetLotList(string wo, string wks)
        {
            try
            {
                // Although the route is POST, wo and wks are simple strings, so [ApiController]
                // binds them from the query string and not from the body.
                var data = _materialAttributeService.GetLotList(wo, wks);
                return Success(data);

            }
            catch (Exception e)
            {
                Apewer.Logger.Write("GetLotList", e.Message);
                // The lot actions return only e.Message to the caller, not the exception object as
                // the dicing actions do.
                return Failure(e.Message);
            }
        }

        /// <summary>
        /// 解除绑定
        /// </summary>
        /// <param name="wks"></param>
        /// <param name="lot"></param>
        /// <returns></returns>
        [HttpPost, Route("api/material/unbind")]
        public IActionResult UnBindLot(string wks, string lot)
        {
            try
            {
                // Argument order is wks then lot, matching the service signature; swapping them
                // would still compile because both are strings.
                _materialAttributeService.UnBindLot(wks, lot);
                return Success(Lang.KH2(20711, "执行成功"));

            }
            catch (Exception e)
            {
                Apewer.Logger.Write("UnBindLot", e.Message);
                return Failure(e.Message);
            }
        }

        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="wks"></param>
        /// <param name="wo"></param>
        /// <param name="lot"></param>
        /// <returns></returns>
        [HttpPost, Route("api/material/bind")]
        public IActionResult BindLot(string wks, string wo, string lot)
        {
            try
            {
                // Binding takes the workstation, work order and lot, all from the query string.
                // Success means only that the service call did not throw.
                _materialAttributeService.BindLot(wks, wo, lot);
                return Success(Lang.KH2(20711, "执行成功"));

            }
            catch (Exception e)
            {
                Apewer.Logger.Write("BindLot", e.Message);
                return Failure(e.Message);
            }
        }
    }
}
