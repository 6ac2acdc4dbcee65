/*
 * Exposes the BOM HTTP endpoints as thin actions that hand each request model to one of two
 * services and wrap the result with the base controller's Success or Failure helpers. BOM group,
 * master-part, lot, export and active-flag operations go to _bomService, while standard BOM ids,
 * their detail rows, detail import and the supplier list go to _standardBomService. Most write
 * actions treat a non-empty string from the service as an error message and answer Failure with
 * it. On success they return a field of the request model, the whole model, or an empty string for
 * the deletes. A few actions instead pass the service's string straight through inside Success,
 * and the Excel export catches exceptions itself.
 */
using System;
using System.Net.Http;
using Apewer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Controllers.Material
{
    /// <summary>
    /// Bom管理
    /// </summary>
    [ApiController]
    public class BomController : BaseController
    {
        private readonly ILogger<BomController> _logger;
        /// <summary>
        /// Serves the group tree, group add/edit/delete, master-part paging and changes, lot
        /// assignment, export and the active flag.
        /// </summary>
        private readonly IBomService _bomService;
        /// <summary>
        /// Serves standard BOM ids, their detail rows, detail import and the supplier lookup.
        /// </summary>
        private readonly IStandardBomService _standardBomService;
        /// <summary>
        /// Both services come from the DI container, and the actions keep no state between calls,
        /// so each one depends only on its request model and the services.
        /// </summary>
        public BomController(ILogger<BomController> logger, IBomService bomService, IStandardBomService standardBomService)
        {
            _logger = logger;
            _bomService = bomService;
            _standardBomService = standardBomService;
        }

        /// <summary>
        /// 获取Bom树
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/bom/getBomTree")]
        public IActionResult GetBomTree()
        {
            // Takes no input; the whole group tree from the service goes back unchanged.
            var data = _bomService.GetBomGroupTree();
            return Success(data);
        }

        /// <summary>
        /// Bom Group(新增)
        /// </summary>
        /// <param name="model">参数</param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/addBomGroupData")]
        public IActionResult AddBomGroupData(BomGroupModel model)
        {
            // The service reports problems as a returned string rather than an exception: null or
            // empty means the group was added.
            var err = _bomService.AddBomGroup(model);
            if (!string.IsNullOrEmpty(err))
            {
                return Failure(err);
            }
            // PartType from the posted model is echoed back as the key of the new group, not
            // anything produced by the service.
            return Success(model.PartType);
        }

        /// <summary>
        /// Bom Group(修改)
        /// </summary>
        /// <param name="model">参数</param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/editBomGroupData")]
        public IActionResult EditBomGroupData(BomGroupModel model)
        {
            // Same error-string contract as adding a group; on success the edited group's PartType
            // is returned.
            var err = _bomService.UpdateBomGroup(model);
            if (!string.IsNullOrEmpty(err))
            {
                return Failure(err);
            }
            return Success(model.PartType);
        }

        /// <summary>
        /// Bom Group(删除)
        /// </summary>
        /// <param name="model">参数</param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/delBomGroupData")]
        public IActionResult DelBomGroupData(BomGroupLotModel model)
        {
            // Delete takes the lot-style group model; success carries an empty string as its
            // payload.
            var err = _bomService.DeleteBomGroup(model);
            if (!string.IsNullOrEmpty(err))
            {
                return Failure(err);
            }
            return Success("");
        }

        /// <summary>
        /// Bom内容(右边Tab的第一个)
        /// </summary>
        /// <param name="model">参数</param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/getBomPage")]
        public IActionResult GetBomPage(BomSearchModel model)
        {
            // Filtering, paging and counting all happen in the service; its page object is
            // returned unchanged.
            var pageInfo = _bomService.GetMasterPartPageList(model);
            return Success(pageInfo);
        }

        /// <summary>
        /// Bom(新增)
        /// </summary>
        /// <param name="model">参数</param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/addBomData")]
        public IActionResult AddBomData(BomModel model)
        {
            // On success PartCode from the request identifies the new master part to the client.
            var err = _bomService.AddMasterPart(model);
            if (!string.IsNullOrEmpty(err))
            {
                return Failure(err);
            }
            return Success(model.PartCode);
        }

        /// <summary>
        /// 将物料添加到某数量的LOT里面
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/addLotBomData")]
        public IActionResult AddLotBomData(BomLotAddModel model)
        {
            // Unlike AddBomData, a non-empty message is not turned into Failure here: whatever
            // string the service returns travels inside a Success response, so a client has to
            // read the payload to learn the outcome of the lot assignment.
            var err = _bomService.AddMasterPartLotOptimizing(model);
            return Success(err);
        }

        /// <summary>
        /// Bom(修改)
        /// </summary>
        /// <param name="model">参数</param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/updateBomData")]
        public IActionResult UpdateBomData(BomModel model)
        {
            // Same contract as AddBomData; PartCode of the edited part is returned on success.
            var err = _bomService.UpdateMasterPart(model);
            if (!string.IsNullOrEmpty(err))
            {
                return Failure(err);
            }
            return Success(model.PartCode);
        }

        /// <summary>
        /// Bom(删除)
        /// </summary>
        /// <param name="model">参数</param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/delBomData")]
        public IActionResult DelBomData(BomLotModel model)
        {
            // An empty-string payload is the success signal for a removed master part.
            var err = _bomService.DeleteMasterPart(model);
            if (!string.IsNullOrEmpty(err))
            {
                return Failure(err);
            }
            return Success("");
        }

        /// <summary>
        /// 导出Bom
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/exportBomExcel")]
        public HttpResponseMessage ExportBomExcel(BomSearchModel model)
        {
            // The service builds the whole HttpResponseMessage for the download; any exception it
            // throws is caught here so the action itself does not throw.
            try
            {
                return _bomService.DownloadMasterPart(model);
            }
            catch (Exception ex)
            {
                // The exception's type name and message go to the static Logger.Write.
                Logger.Write("ExportBomExcel", ex.GetType().Name, ex.Message);
                // A 204 No Content response is returned in place of the file when export fails, so
                // the caller gets an empty response rather than an error body.
                return new HttpResponseMessage(System.Net.HttpStatusCode.NoContent);
            }
        }

        /// <summary>
        /// 改变物料使用状态
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/updateActive")]
        public IActionResult UpdateActive(BomActiveModel model)
        {
            // BomPartNbr from the request is echoed back once the flag change succeeds.
            var err = _bomService.UpdateActiveFlag(model);
            if (!string.IsNullOrEmpty(err))
            {
                return Failure(err);
            }
            return Success(model.BomPartNbr);
        }

        /// <summary>
        /// 获取標準Bom
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/bom/getStandardBom")]
        public IActionResult GetStandardBom()
        {
            // GET with no parameters; returns the service's list of standard BOM ids.
            var data = _standardBomService.GetBomIdList();
            return Success(data);
        }

        /// <summary>
        /// 创建標準Bom
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/bom/addStandardBom")]
        public IActionResult AddStandardBom(AddBomIdModel model)
        {
            // A non-empty error means the standard BOM id was not created; otherwise the requested
            // BomPartNbr is returned.
            string error = _standardBomService.AddBomId(model);
            if (!String.IsNullOrEmpty(error))
            {
                return Failure(error);
            }
            return Success(model.BomPartNbr);
        }

        /// <summary>
        /// 删除標準Bom
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/bom/deleteStandardBom")]
        public IActionResult DeleteStandardBom(DeleteBomIdModel model)
        {
            // The service's string is returned inside Success whatever it contains, so a delete
            // the service rejects still yields a success response carrying its message.
            string error = _standardBomService.DeleteBomId(model);
            return Success(error);
        }

        /// <summary>
        /// 根据Bom获取標準Bom详情
        /// </summary>
        /// <param name="bomId"></param>
        /// <returns></returns>
        [HttpGet, Route("api/bom/getStandardBomData")]
        public IActionResult GetStandardBomData(string bomId)
        {
            // bomId is bound from the query string of this GET request and passed to the service
            // as received.
            var data = _standardBomService.GetBomIdDetailList(bomId);
            return Success(data);
        }

        /// <summary>
        /// 增加標準BOM明細
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/addStandardBomData")]
        public IActionResult AddStandardBomData(AddBomIdDetailModel model)
        {
            // On success the whole posted detail model is echoed back, not just a key.
            string err = _standardBomService.AddBomIdDetail(model);
            if (!string.IsNullOrEmpty(err))
            {
                return Failure(err);
            }
            return Success(model);
        }

        /// <summary>
        /// 删除標準Bom详情
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/deleteStandardBomData")]
        public IActionResult DeleteStandardBomData(DeleteBomIdDetailModel model)
        {
            // Same pass-through as DeleteStandardBom: the message rides inside Success.
            string error = _standardBomService.DeleteBomIdDetail(model);
            return Success(error);
        }

        /// <summary>
        /// 导入標準Bom详情
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/bom/ImportBomIdDetail")]
        public IActionResult ImportBomIdDetail(ImportBomIdDetailModel model)
        {
            // The import outcome string goes back inside Success even when it describes a problem.
            string err = _standardBomService.ImportBomIdDetail(model);
            return Success(err);
        }

        /// <summary>
        /// 获取供应商
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/bom/GetSupplier")]
        public IActionResult GetSupplier()
        {
            // Wrapping the list in an anonymous object makes the payload an object with a
            // supplierList property rather than a bare array.
            var list = _standardBomService.GetSupplierList();
            return Success(new
            {
                supplierList = list
            });
        }
    }
}
