/*
 * Serves material attribute, supplier, customer, dicing and lot binding endpoints, each forwarding
 * its input to _materialAttributeService and wrapping the outcome with Success or Failure from the
 * base controller. Except for the attribute download, which has no handler, the attribute,
 * supplier and customer actions catch any exception, log it with its stack trace through the
 * injected _logger and answer with a fixed failure text. The dicing and lot actions log through
 * the static Logger.Write and return the exception or its message instead. The material list is
 * paged here after the service returns every matching row, and adding a supplier checks for an
 * existing supplier code before reusing the add-or-edit path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.Material
{
    /// <summary>
    /// 料號屬性管理
    /// </summary>
    [ApiController]
    public class MaterialAttributeController : BaseController
    {
        private readonly ILogger<MaterialAttributeController> _logger;
        private readonly IMaterialAttributeService _materialAttributeService;
        /// <summary>
        /// Both dependencies come from the DI container; no other state is kept between requests.
        /// </summary>
        public MaterialAttributeController(ILogger<MaterialAttributeController> logger, IMaterialAttributeService materialAttributeService)
        {
            _logger = logger;
            _materialAttributeService = materialAttributeService;
        }

        /// <summary>
        /// 獲取物料分类
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/material/attribute")]
        public IActionResult GetMaterialTree()
        {
            try
            {
                // A thrown exception skips this return and falls through to the Failure after the
                // catch block.
                var list = _materialAttributeService.GetMaterialTree();
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            // Reached only when the try block threw, because every path inside it returns.
            return Failure(Lang.KH2(130598L, "获取异常"));
        }
    
        /// <summary>
        /// 查詢料號屬性信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/material/list")]
        public IActionResult GetMaterialList(DfPartAttrGet request)
        {
            try
            {
                // The service returns the full matching list; paging is done below in memory.
                var list = _materialAttributeService.GetMaterialList(request);
                // Counted before paging, so Total reflects every match and the client can work out
                // the page count.
                int totalRecord = list.Count; //总记录数
                // Page is 1-based: Page 3 with PageSize 20 skips 40 rows and takes rows 41 to 60.
                // A Page past the end yields an empty DataList while Total stays the full count,
                // and Page 0 or lower skips nothing because LINQ Skip treats a negative count as
                // zero.
                List<df_part_attr> pageList = list.Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList();
                // The requested Page and PageSize are echoed back with the slice so the client can
                // keep its pager in step.
                PageItem<df_part_attr> pageItem = new PageItem<df_part_attr>();
                pageItem.DataList = pageList;
                pageItem.Page = request.Page;
                pageItem.Total = totalRecord;
                pageItem.PageSize = request.PageSize;
                return Success(pageItem);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130598L, "获取异常"));
        }

        /// <summary>
        /// 新增或编辑料號屬性
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/material/addoredit")]
        public IActionResult AddOrEditMaterial(df_part_attr request)
        {
            try
            {
                // One service call covers both adding and editing; the controller does not tell
                // them apart.
                var addOrEdit = _materialAttributeService.AddMaterialList(request);
                return Success(addOrEdit);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130598L, "获取异常"));
        }

        /// <summary>
        /// 匯出料號屬性
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/material/download")]
        public IActionResult DownloadMaterialAttribute()
        {
            // There is no try/catch here, so an exception while building the file propagates out
            // of the action.
            byte[] by = _materialAttributeService.DownloadMaterialAttr();
            // BytesResult from the base controller turns the raw bytes into the response.
            return BytesResult(by);
        }

        /// <summary>
        /// 供应商檔案
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/mastersupplier/get")]
        public IActionResult GetMasterSupplier(MasterSupplierRequest request)
        {
            try
            {
                // Whatever shape the service returns for the supplier query is sent back
                // unchanged.
                var list = _materialAttributeService.MasterSupplierGet(request);
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130667L, "获取异常"));
        }

        /// <summary>
        /// 新增或编辑供应
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/mastersupplier/addoredit")]
        public IActionResult AddOrEditMasterSupplier(master_supplier request)
        {
            try
            {
                var addOrEdit = _materialAttributeService.AddOrEditMasterSupplier(request);
                return Success(addOrEdit);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130667L, "获取异常"));
        }

        /// <summary>
        /// 新增供应商
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/mastersupplier/add")]
        public IActionResult AddMasterSupplier(master_supplier request)
        {
            try
            {
                // A supplier_code that already matches one or more rows is rejected before saving,
                // so this endpoint refuses codes already present, unlike
                // api/mastersupplier/addoredit, which goes straight to the save.
                if (_materialAttributeService.MasterSupplierIs(request.supplier_code).Count > 0)
                {
                    return Failure($@"Code为：{request.supplier_code}的数据已经存在，无法重复添加");
                }
                // Reached only for a code with no existing rows; the shared add-or-edit call then
                // stores it.
                var addOrEdit = _materialAttributeService.AddOrEditMasterSupplier(request);
                return Success(addOrEdit);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            // This fallback uses the plain text directly rather than Lang.KH2 like the other catch
            // paths.
            return Failure("获取异常");
        }

        /// <summary>
        /// 客戶檔案
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/customers/get")]
        public IActionResult GetCustomer(GetCustomerRequest request)
        {
            try
            {
                var list = _materialAttributeService.CustomerGet(request);
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Only the generic localized message goes back to the caller here, as above.
                return Failure(Lang.KH2(130598L, "获取异常"));
            }
        }

        /// <summary>
        /// 新增或编辑客户
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/customers/addoredit")]
        public IActionResult AddOrEditCustomer(customers request)
        {
            try
            {
                // The customer entity is saved by one call for both new and existing records, and
                // the service's result is returned as-is.
                var addOrEdit = _materialAttributeService.AddOrEditCustomer(request);
                return Success(addOrEdit);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(Lang.KH2(130598L, "获取异常"));
            }
        }
        
        /// <summary>
        /// Loads dicing data for the work order given in the query string; on error the exception
        /// object itself is passed to Failure.
        /// </summary>
        [HttpGet, Route("api/dicing/loadwo")]
        public IActionResult LoadDicingList(string wo)
        {
            try
            {
                var list = _materialAttributeService.LoadDicingList(wo);
                return Success(list);
            }
            catch (Exception ex)
            {
                // Logged under the LoadWorkorder label, as are the two dicing actions below.
                Logger.Write("LoadWorkorder", ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// field and value are handed to the service untouched; which lot field changes and how
        /// value is applied is decided inside DoDicing.
        /// </summary>
        [HttpGet, Route("api/dicing/dodicing")]
        public IActionResult DoDicing(string lotNbr, string field, long value)
        {
            try
            {
                _materialAttributeService.DoDicing(lotNbr, field, value);
                // The service call returns nothing, so success is a fixed message and failure can
                // only arrive as an exception.
                return Success(Lang.KH2(20711L, "执行成功"));
            }
            catch (Exception ex)
            {
                Logger.Write("LoadWorkorder", ex.Message);
                return Failure(ex);
            }
        }
        /// <summary>
        /// 切割输入
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <returns></returns>
        [HttpGet, Route("api/dicing/dodicinginput")]
        public IActionResult DoDicingNew(string lotNbr, long value)
        {
            // Unlike DoDicing there is no field name: only the lot number and value go to the
            // service.
            try
            {
                _materialAttributeService.DoDicingNew(lotNbr, value);
                return Success(Lang.KH2(20711L, "执行成功"));
            }
            catch (Exception ex)
            {
                // Shares the LoadWorkorder log label with the other dicing actions, so their
                // entries carry one tag.
                Logger.Write("LoadWorkorder", ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// Although this is a POST, wo and wks are simple parameters, which ASP.NET Core binds from
        /// the query string under [ApiController].
        /// </summary>
        [HttpPost, Route("api/material/lotlist")]
        public IActionResult GetLotList(string wo, string wks)
        {
            try
            {
                var list = _materialAttributeService.GetLotList(wo, wks);
                return Success(list);
            }
            catch (Exception ex)
            {
                Logger.Write("GetLotList", ex.Message);
                // Only the message text goes back here, whereas the dicing actions pass the whole
                // exception to Failure.
                return Failure(ex.Message);
            }
        }

        /// <summary>
        /// Lot解绑
        /// </summary>
        /// <param name="lot"></param>
        /// <returns></returns>
        [HttpPost, Route("api/material/unbind")]
        public IActionResult UnBindLot(string wks, string lot)
        {
            try
            {
                // UnBindLot returns nothing; a failure has to surface as an exception to reach the
                // catch below.
                _materialAttributeService.UnBindLot(wks, lot);
                return Success(Lang.KH2(20711L, "执行成功"));
            }
            catch (Exception ex)
            {
                Logger.Write("UnBindLot", ex.Message);
                return Failure(ex.Message);
            }
        }

        /// <summary>
        /// Lot绑定
        /// </summary>
        /// <param name="wo"></param>
        /// <param name="lot"></param>
        /// <returns></returns>
        [HttpPost, Route("api/material/bind")]
        public IActionResult BindLot(string wks, string wo, string lot)
        {
            try
            {
                // As with unbinding, success is a fixed message and any rejection from the service
                // must be thrown.
                _materialAttributeService.BindLot(wks, wo, lot);
                return Success(Lang.KH2(20711L, "执行成功"));
            }
            catch (Exception ex)
            {
                Logger.Write("BindLot", ex.Message);
                return Failure(ex.Message);
            }
        }
    }
}
