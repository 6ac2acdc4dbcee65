/*
 * Exposes the material-issue HTTP API under the api/materialIssue routes, and nearly every action
 * hands its bound model straight to IMaterialIssueService. Query actions wrap the service result
 * in Success, and command actions treat the string the service returns as an error message: null
 * or empty means success, and any other text is sent back through Failure. Most actions catch
 * every exception, log its message and stack trace, and return a fixed failure text, so the client
 * never sees exception details. The formula-binding actions pass the exception into Failure
 * instead. CallAgv is the only action that uses both services in sequence.
 */
using System;
using System.Collections.Generic;
using Apewer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.Custom;
using WebMes_L8.Application.Services.IService.IPreparation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.Preparation
{
    /// <summary>
    /// 投料-SMT
    /// </summary>
    [ApiController]
    public class MaterialIssueController : BaseController
    {
        /// <summary>
        /// Receives every caught exception; each catch writes the message and stack trace joined by
        /// "--", and the import actions also write start and end entries here.
        /// </summary>
        private readonly ILogger<MaterialIssueController> _logger;
        private readonly IMaterialIssueService _materialIssueService;
        /// <summary>
        /// Used only by CallAgv to dispatch the cart; every other action goes through
        /// _materialIssueService alone.
        /// </summary>
        private readonly ICustomService _customService;
        public MaterialIssueController(ILogger<MaterialIssueController> logger, 
            IMaterialIssueService materialIssueService,
            ICustomService customService)
        {
            _logger = logger;
            _materialIssueService = materialIssueService;
            _customService = customService;
        }

        /// <summary>
        /// Under [ApiController], complex parameters of POST actions are bound from the request
        /// body, so GetWoPage and the other model-taking actions expect a JSON body; what the page
        /// contains is decided entirely by the service.
        /// </summary>
        [HttpPost, Route("api/materialIssue/getWoPage")]
        public IActionResult GetWoPage(GetWoForIssueModel model)
        {
            try
            {
                var result = _materialIssueService.GetWoPage(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                // Control does not return here; it leaves the catch and reaches the shared Failure
                // after the try block, so the client gets only the fixed text and never the
                // exception.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            // Built by Lang.KH2 from a numeric key and the Chinese text; the same call recurs
            // throughout the controller.
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        [HttpGet, Route("api/materialIssue/getWorkStationOption")]
        public IActionResult GetWorkStationOption()
        {
            try
            {
                var result = _materialIssueService.GetWorkStationOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }
        /// <summary>
        /// Same shape as GetWorkStationOption, but its failure returns the bare Chinese text
        /// without going through Lang.KH2.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getWorkStationOptionDc")]
        public IActionResult GetWorkStationOptionDc()
        {
            try
            {
                var result = _materialIssueService.GetWorkStationOptionDc();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure("获取数据异常");
        }

        [HttpPost, Route("api/materialIssue/getOriginPage")]
        public IActionResult GetOriginPage(GetOriginModel model)
        {
            try
            {
                var result = _materialIssueService.GetOriginPage(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            // GetOriginPage and GetChildPage pass key 130603 to Lang.KH2 rather than the 130694
            // used elsewhere, so their failure text may differ from the other actions.
            return Failure(Lang.KH2(130603, "获取数据异常"));
        }

        [HttpPost, Route("api/materialIssue/getIssueAttrPage")]
        public IActionResult GetIssueAttrPage(GetIssueAttrModel model)
        {
            try
            {
                var result = _materialIssueService.GetIssueAttrPage(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }


        [HttpPost, Route("api/materialIssue/getChildPage")]
        public IActionResult GetChildPage(GetChildModel model)
        {
            try
            {
                var result = _materialIssueService.GetChildPage(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130603, "获取数据异常"));
        }

        [HttpPost, Route("api/materialIssue/getChildAttrPage")]
        public IActionResult GetChildAttrPage(GetChildAttrModel model)
        {
            try
            {
                var result = _materialIssueService.GetChildAttrPage(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// workOrder comes from the query string; if the parameter is absent the service receives
        /// null, and this action does not check for it.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getBomPartNbrOption")]
        public IActionResult GetBomPartNbrOption([FromQuery]string workOrder)
        {
            try
            {
                var result = _materialIssueService.GetBomPartNbrOption(workOrder);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }


        [HttpGet, Route("api/materialIssue/getPartTypeOption")]
        public IActionResult GetPartTypeOption()
        {
            try
            {
                var result = _materialIssueService.GetPartTypeOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        [HttpGet, Route("api/materialIssue/getUomOption")]
        public IActionResult GetUomOption()
        {
            try
            {
                var result = _materialIssueService.GetUomOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// First of the command actions: CreateOrigin records the signed-in UserName from
        /// BaseController as the operator, and any non-empty string from the service goes back to
        /// the client as the failure text.
        /// </summary>
        [HttpPost, Route("api/materialIssue/createOrigin")]
        public IActionResult CreateOrigin(CreateOriginModel model)
        {
            try
            {
                var userName = UserName;
                var msg = _materialIssueService.CreateOrigin(model, userName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                // An empty string here means the service reported no error; Success is called with
                // "" rather than with a result object.
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        [HttpPost, Route("api/materialIssue/UpdateOriginNumber")]
        public IActionResult UpdateOriginNumber(UpdateOriginModel model)
        {
            try
            {
                // Unlike CreateOrigin, no user name is passed, so the service gets only the model.
                var msg = _materialIssueService.UpdateOriginNumber(model);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        [HttpPost, Route("api/materialIssue/UpdateBatchLotQty")]
        public IActionResult UpdateBatchLotQty(UpdateBatchLotQty model)
        {
            // No try/catch here: if the service throws, the exception leaves the action and is
            // handled by whatever the ASP.NET Core pipeline is configured to do, not by this
            // controller's logger.
            var msg = _materialIssueService.UpdateBatchLotQty(model);
            if (!string.IsNullOrEmpty(msg))
            {
                return Failure(msg);
            }

            return Success("");
        }




        [HttpPost, Route("api/materialIssue/saveAttr")]
        public IActionResult SaveAttr(SaveAttrModel model)
        {
            try
            {
                var userName = UserName;
                var msg = _materialIssueService.SaveAttr(model, userName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }


        /// <summary>
        /// Shares SaveAttrModel with SaveAttr and ImportChildAttr; only the service method called
        /// differs.
        /// </summary>
        [HttpPost, Route("api/materialIssue/saveChildAttr")]
        public IActionResult SaveChildAttr(SaveAttrModel model)
        {
            try
            {
                var userName = UserName;
                var msg = _materialIssueService.SaveChildAttr(model, userName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        [HttpPost, Route("api/materialIssue/importChildAttr")]
        public IActionResult ImportChildAttr(SaveAttrModel model)
        {
            try
            {
                // Logs the local time from DateTime.Now at the start of the import, before the
                // user name is read or the service is called.
                _logger.LogInformation(DateTime.Now.ToString() + "开始导入");
                var userName = UserName;
                var msg = _materialIssueService.ImportChildAttr(model, userName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }



        [HttpPost, Route("api/materialIssue/importAttr")]
        public IActionResult ImportAttr(SaveMaterialAttrModel model)
        {
            try
            {
                // The whole model is serialized into an information log, so the size of this log
                // entry grows with the number of imported rows.
                _logger.LogInformation("api/materialIssue/importAttr " + DateTime.Now.ToString()+$"开始导入:{Newtonsoft.Json.JsonConvert.SerializeObject(model)}"); 
                var userName = UserName;
                var msg = _materialIssueService.ImportMaterialAttr(model, userName);
                // The end entry holds the service's returned message, so a failed import shows its
                // reason in the log before the Failure response.
                _logger.LogInformation("api/materialIssue/importAttr " + DateTime.Now.ToString()+$"结束导入:{msg}");
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }



        [HttpGet, Route("api/materialIssue/getAllSupplier")]
        public IActionResult GetAllSupplier()
        {
            try
            {
                var result = _materialIssueService.GetAllSupplier();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// Partial takes a JSON array; model?.ToArray() hands null to the service when no body
        /// binds, and the service's result is never read.
        /// </summary>
        [HttpPost, Route("api/materialIssue/partial")]
        public IActionResult Partial(List<PartialModel> model)
        {
            var userName = UserName;
            _materialIssueService.Partial(model?.ToArray(), userName);
            // Success is returned whenever the service returns, because there is no message check
            // and no catch; any exception propagates out of the action.
            return Success();
        }

        [HttpPost, Route("api/materialIssue/Union")]
        public IActionResult Union(UnionModel model)
        {
            try
            {
                var userName = UserName;
                // Union follows the command convention: the service merges according to
                // UnionModel, and any non-empty message it returns is reported as failure.
                var msg = _materialIssueService.Union(model, userName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// A GET with simple parameters, so [ApiController] binds lotNbr and workorder from the
        /// query string even without [FromQuery].
        /// </summary>
        [HttpGet, Route("api/materialIssue/getMaterialLotByLotNbr")]
        public IActionResult GetMaterialLotByLotNbr(string lotNbr, string workorder)
        {
            try
            {
                var result = _materialIssueService.GetMaterialLotByLotNbr(lotNbr, workorder);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// lotNbr is marked [FromQuery], and workorder, a simple type, is also inferred from the
        /// query. The service takes them in the order lotNbr, userName, workorder, not in the HTTP
        /// parameter order.
        /// </summary>
        [HttpPost, Route("api/materialIssue/destroyByLotNbr")]
        public IActionResult DestroyByLotNbr([FromQuery]string lotNbr, string workorder)
        {
            try
            {
                var userName = UserName;
                var msg = _materialIssueService.DestroyByLotNbr(lotNbr, userName, workorder);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        [HttpPost, Route("api/materialIssue/deleteLotNbr")]
        public IActionResult DeleteLotNbr([FromQuery] string lotNbr, [FromQuery] string workorder)
        {
            var userName = UserName;
            _materialIssueService.DeleteLotNbr(lotNbr, userName, workorder);
            return Success("");
        }

        [HttpPost, Route("api/materialIssue/hideLotNbr")]
        public IActionResult HideLotNbr([FromQuery] string lotNbr, string workorder)
        {
            try
            {
                var userName = UserName;
                // HideLotNbr uses the same argument order as DestroyByLotNbr: lot number,
                // operator, then work order.
                var msg = _materialIssueService.HideLotNbr(lotNbr, userName, workorder);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }




        #region 配方绑定相关

        /// <summary>
        /// 获取配方绑定信息
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/materialIssue/getMaterialFormulaList")]
        public IActionResult GetMaterialFormulaList(MaterialFormulaModel model)
        {
            // In this region each catch returns its own Failure that carries the exception object,
            // instead of falling through to a shared message after the try block.
            try
            {
                var result = _materialIssueService.GetMaterialFormulaList(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure("获取数据异常", ex);
            }
        }

        /// <summary>
        /// 保存配方绑定信息
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/materialIssue/setMaterialLotBind")]
        public IActionResult SetMaterialLotBind(MaterialFormulaModel model)
        {
            try
            {
                var msg = _materialIssueService.SetMaterialLotBind(model);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                // Sends back the request model itself rather than a service result, so the client
                // sees its own submitted values.
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure("获取数据异常", ex);
            }
        }

        /// <summary>
        /// 解除配方绑定
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/materialIssue/setMaterialLotUnBind")]
        public IActionResult SetMaterialLotUnBind(MaterialFormulaModel model)
        {
            try
            {
                var msg = _materialIssueService.SetMaterialLotUnBind(model);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure("获取数据异常", ex);
            }
        }
        /// <summary>
        /// 查询工单选项
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/materialIssue/getWorkOrderOptions")]
        public IActionResult GetWorkOrderOptions(string areaCode, string lineId)
        {
            try
            {
                var result = _materialIssueService.GetWorkOrderOptions();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure("获取数据异常", ex);
            }
        }
        /// <summary>
        /// 查询工单信息
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/materialIssue/getWorkOrderList")]
        public IActionResult GetWorkOrderList(string areaCode, string lineId)
        {
            try
            {               
                // Both query values are forwarded, so filtering by area and line happens in the
                // service.
                var result = _materialIssueService.GetWorkOrderList(areaCode, lineId);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure("获取数据异常", ex);
            }
        }

        /// <summary>
        /// 设置投料顺序
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/materialIssue/SetMaterialLotSqNo")]
        public IActionResult SetMaterialLotSqNo(List<MaterialFormulaModel> request)
        {
            try
            {
                // The request is a list of formula-binding rows, one per lot; the service applies
                // the feed order, and the whole list is echoed back on success.
                var msg = _materialIssueService.SetMaterialLotSqNo(request);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                return Success(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure("获取数据异常", ex);
            }
        }
        /// <summary>
        /// 设置工单状态
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/materialIssue/setWorkOrderStatus")]
        public IActionResult SetWorkOrderStatus(MaterialFormulaModel request)
        {
            try
            {
                // Like the other actions in this region, SetWorkOrderStatus echoes the request,
                // and any exception is logged and returned through Failure with the exception
                // attached.
                _materialIssueService.SetWorkOrderStatus(request);
                return Success(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure("获取数据异常", ex);
            }
        }


        #endregion

        #region AGV 叫料接口
        [HttpGet, Route("api/materialIssue/getWorkStationList")]
        public IActionResult GetWorkStationList(string areaCode, string lineId)
        {
            try
            {
                // Lists stations for the given area and line; unlike the formula actions, a
                // failure here returns only the fixed text, with no exception attached.
                var result = _materialIssueService.GetWorkStationList(areaCode, lineId);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure("获取数据异常");
        }
        /// <summary>
        /// Despite being a GET, this action changes state: it dispatches a cart and updates the
        /// lot's cart status.
        /// </summary>
        [HttpGet, Route("api/materialIssue/callAgv")]
        public IActionResult CallAgv(string areaCode, string wksId, string lineId, string agvCode, string workOrder)
        {
            try
            {
                // The service picks the candidate child lots for this station, line, cart and work
                // order; only the first entry in the returned list is used.
                var result = _materialIssueService.GetCallPackMaterialLot(areaCode, wksId, lineId, agvCode, workOrder);
                // The null check runs before Count, so both a null and an empty list reach the
                // else branch. For example, if three lots come back, only result[0] is sent, and
                // the other two stay untouched until a later call.
                if (result != null&&result.Count > 0)
                {
                    var agvCallModel = new AgvCallModel();
                    agvCallModel.WksId = wksId;
                    agvCallModel.AgvCode = agvCode;
                    // The lot number of the chosen lot is the only lot data sent to the cart;
                    // WksId and AgvCode are copied from the query unchanged.
                    agvCallModel.SubBatchNumber = result[0].lot_nbr;                   
                    // An error text returned by CallAgv is sent back and the lot is left as it was;
                    // otherwise the msg output is stored with the lot on the next line.
                    var error = _customService.CallAgv(agvCallModel, out var msg);
                    if (!string.IsNullOrEmpty(error))
                    {
                        return Failure(error);
                    }
                    // Sets the lot's cart status to 2 and stores the dispatch message.
                    _materialIssueService.UpdateMaterialLotAgvStatus(result[0].Id, 2, msg);//叫料中
                    return Success();
                }
                else
                {
                    // The fixed Chinese text is returned without Lang.KH2 when no child lot is
                    // available, and nothing is dispatched.
                    return Failure("没有获取到有子批");
                }               
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure("获取数据异常");
        }


        /// <summary> 手动投料</summary>
        [HttpPost, Route("api/materialIssue/autoFeeding")]
        public IActionResult AutoFeeding(AutoFeedingModel model)
        {
            try
            {
                var userName = UserName;
                // Records feeding for the signed-in user; as with the other commands, any
                // non-empty message from the service becomes the failure text.
                var msg = _materialIssueService.AutoFeeding(model, userName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            // Reached only after an exception has been logged in the catch above; it returns the
            // same generic text that most actions in this controller use.
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }
        #endregion

    }
}
