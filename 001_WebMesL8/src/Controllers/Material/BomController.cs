/*
 * Exposes HTTP endpoints for maintaining BOM groups, master-part BOM records, standard BOM IDs and
 * their detail rows, handing each operation to IBomService or IStandardBomService. Most actions
 * share one shape: call one service method inside a try block, map the outcome to Success or
 * Failure from the base controller, and on an exception log the message and stack trace before
 * returning a fixed failure text from Lang.KH2. Many service calls return a string that is empty
 * or null on success and otherwise holds the error text shown to the caller. The controller keeps
 * no state beyond its injected logger and services, so actions can be called in any order.
 */
using Apewer;

using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using System;

using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Controllers.Material
{
    /// <summary>
    /// Each action declares its own absolute route under api/bom, and [ApiController] binds complex
    /// parameters from the request body.
    /// </summary>
    [ApiController]
    public class BomController : BaseController
    {
        private readonly ILogger<BomController> _logger;
        private readonly IBomService _bomService;
        private readonly IStandardBomService _standardBomService;

        /// <summary>
        /// The services split the work: IBomService covers groups and master parts,
        /// IStandardBomService covers standard BOM IDs, their details and the supplier list.
        /// </summary>
        public BomController(ILogger<BomController> logger, 
            IBomService bomService,
            IStandardBomService standardBomService)
        {
            _logger = logger;
            _bomService = bomService;
            _standardBomService = standardBomService;
        }

        #region BOM组长维护信息
        [HttpPost]
        [Route("api/bom/getBomTree")]
        public IActionResult GetBomTree()
        {
            try
            {
                // Takes no input; the service's group tree is passed through unchanged as the
                // payload.
                var res = _bomService.GetBomGroupTree();
                return Success(res);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            // Reached only when the try block threw, since every path inside it returns; exception
            // details go to the log, not to the client.
            return Failure(Lang.KH2(130667, "获取异常"));
        }

        [HttpPost]
        [Route("api/bom/addBomGroupData")]
        public IActionResult AddBomGroupData(BomGroupModel model)
        {
            try
            {
                var res = _bomService.AddBomGroup(model);
                // A non-empty string from the service is returned verbatim as the failure message;
                // empty or null means the group was saved.
                if(!string.IsNullOrEmpty(res))
                {
                    return Failure(res);
                }
                // On success the response echoes only the submitted PartType, not a stored record.
                return Success(model.PartType);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130603, "操作异常"));
        }

        [HttpPost]
        [Route("api/bom/editBomGroupData")]
        public IActionResult EditBomGroupData(BomGroupModel model)
        {
            try
            {
                var res = _bomService.UpdateBomGroup(model);
                if (!string.IsNullOrEmpty(res))
                {
                    return Failure(res);
                }
                return Success(model.PartType);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130603, "操作异常"));
        }

        [HttpPost]
        [Route("api/bom/delBomGroupData")]
        public IActionResult DelBomGroupData(BomGroupLotModel model)
        {
            try
            {
                // Deletion takes BomGroupLotModel, a different shape from the add/edit model; the
                // same empty-means-success rule applies and success carries an empty string.
                var res = _bomService.DeleteBomGroup(model);
                if (!string.IsNullOrEmpty(res))
                {
                    return Failure(res);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130754, "删除异常"));
        }

        [HttpPost]
        [Route("api/bom/getBomPage")]
        public IActionResult GetBomPage(BomSearchModel model)
        {
            try
            {
                // Paging and filtering happen in the service; the search model is forwarded
                // unchanged.
                var res = _bomService.GetMasterPartPageList(model);
                return Success(res);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130667, "获取异常"));
        }

        [HttpPost]
        [Route("api/bom/addBomData")]
        public IActionResult AddBomData(BomModel model)
        {
            try
            {
                var res = _bomService.AddMasterPart(model);
                if (!string.IsNullOrEmpty(res))
                {
                    return Failure(res);
                }
                return Success(model.PartCode);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130606, "新增异常"));
        }

        [HttpPost]
        [Route("api/bom/addLotBomData")]
        public IActionResult AddLotBomData(BomLotAddModel model)
        {
            try
            {
                // Unlike the single add, this result goes to Success without a string check, so
                // the action reports success whenever the service does not throw.
                var res = _bomService.AddMasterPartLotOptimizing(model);
                return Success(res);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130606, "新增异常"));
        }

        [HttpPost]
        [Route("api/bom/updateBomData")]
        public IActionResult UpdateBomData(BomModel model)
        {
            try
            {
                // Mirrors AddBomData: same model, same error-string rule, success echoes PartCode;
                // only the exception message differs.
                var res = _bomService.UpdateMasterPart(model);
                if (!string.IsNullOrEmpty(res))
                {
                    return Failure(res);
                }
                return Success(model.PartCode);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(50640, "修改异常"));
        }

        [HttpPost]
        [Route("api/bom/delBomData")]
        public IActionResult DelBomData(BomLotModel model)
        {
            try
            {
                var res = _bomService.DeleteMasterPart(model);
                if (!string.IsNullOrEmpty(res))
                {
                    return Failure(res);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(132677, "删除异常"));
        }

        [HttpPost]
        [Route("api/bom/exportBomExcel")]
        public global::System.Net.Http.HttpResponseMessage ExportBomExcel(BomSearchModel model)
        {
            try
            {
                // The service builds the HTTP response itself, so this action does not go through
                // Success or Failure.
                return _bomService.DownloadMasterPart(model);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            // If the export throws, the caller gets an empty 204 No Content response instead of an
            // error body.
            return new global::System.Net.Http.HttpResponseMessage(global::System.Net.HttpStatusCode.NoContent);
        }

        [HttpPost]
        [Route("api/bom/updateActive")]
        public IActionResult UpdateActive(BomActiveModel model)
        {
            try
            {
                // A non-empty string from the service becomes the failure; success echoes
                // BomPartNbr.
                var res = _bomService.UpdateActiveFlag(model);
                if (!string.IsNullOrEmpty(res))
                {
                    return Failure(res);
                }
                return Success(model.BomPartNbr);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
                // Unlike most actions here, this one returns from inside the catch and also passes
                // the exception to Failure.
                return Failure(Lang.KH2(130666, "执行异常"), ex);
            }
        }
        #endregion

        #region BOM ID数据维护
        [HttpGet]
        [Route("api/bom/getStandardBom")]
        public IActionResult GetStandardBom()
        {
            try
            {
                // A parameterless GET that returns the standard BOM ID list as the service gives
                // it.
                var res = _standardBomService.GetBomIdList();
                return Success(res);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130666, "执行异常"));
        }

        [HttpPost]
        [Route("api/bom/addStandardBom")]
        public IActionResult AddStandardBom(AddBomIdModel model)
        {
            try
            {
                // Non-empty string means error text; otherwise the submitted BomPartNbr is echoed.
                var res = _standardBomService.AddBomId(model);
                if (!string.IsNullOrEmpty(res))
                {
                    return Failure(res);
                }
                return Success(model.BomPartNbr);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130666, "执行异常"));
        }

        [HttpPost]
        [Route("api/bom/deleteStandardBom")]
        public IActionResult DeleteStandardBom(DeleteBomIdModel model)
        {
            try
            {
                // The service result is passed to Success unchecked; only an exception leads to
                // failure.
                var res = _standardBomService.DeleteBomId(model);
                return Success(res);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130666, "执行异常"));
        }

        [HttpGet]
        [Route("api/bom/getStandardBomData")]
        public IActionResult GetStandardBomData(string bomId)
        {
            try
            {
                // bomId is a simple type with no route template, so it binds from the query
                // string; null or empty values reach the service without checks.
                var res = _standardBomService.GetBomIdDetailList(bomId);
                return Success(res);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130666, "执行异常"));
        }

        [HttpPost]
        [Route("api/bom/addStandardBomData")]
        public IActionResult AddStandardBomData(AddBomIdDetailModel model)
        {
            try
            {
                var res = _standardBomService.AddBomIdDetail(model);
                if (!string.IsNullOrEmpty(res))
                {
                    return Failure(res);
                }
                // Success echoes the whole submitted detail model.
                return Success(model);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130666, "执行异常"));
        }

        [HttpPost]
        [Route("api/bom/deleteStandardBomData")]
        public IActionResult DeleteStandardBomData(DeleteBomIdDetailModel model)
        {
            try
            {
                // As with DeleteStandardBom, the result becomes the payload without inspection.
                var res = _standardBomService.DeleteBomIdDetail(model);
                return Success(res);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130666, "执行异常"));
        }

        [HttpPost]
        [Route("api/bom/ImportBomIdDetail")]
        public IActionResult ImportBomIdDetail(ImportBomIdDetailModel model)
        {
            try
            {
                // The import result is returned unchecked; only an exception produces the generic
                // failure.
                var res = _standardBomService.ImportBomIdDetail(model);
                return Success(res);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130666, "执行异常"));
        }

        [HttpPost]
        [Route("api/bom/GetSupplier")]
        public IActionResult GetSupplier()
        {
            try
            {
                var data = _standardBomService.GetSupplierList();
                // The list is wrapped in an object under the key list, so the payload is not a
                // bare array.
                return Success(new { list = data });
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
                // Like UpdateActive, the exception is handed to Failure together with the message.
                return Failure(Lang.KH2(130668, "获取数据异常"), ex);
            }
        }
        #endregion
    }
}
