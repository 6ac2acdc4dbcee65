/*
 * Exposes the material issue HTTP endpoints under api/materialIssue, and each one hands its bound
 * model or query values to IMaterialIssueService and wraps the outcome in the base controller's
 * Success or Failure. Read endpoints return the service result as it is. Many write endpoints
 * instead receive a message string from the service: null or empty means success, and any other
 * text becomes the failure message. Most actions catch exceptions, log the message and stack
 * trace, and answer with a Failure that carries fixed fallback text. CallAgv is the only action
 * that uses ICustomService, and it chains a lot lookup, a vehicle call and a lot status update in
 * that order.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IPreparation;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Application.Services.IService.Custom;
using System.Collections.Generic;

namespace WebMes_L8.Controllers.Preparation
{
    /// <summary>
    /// [ApiController] binds complex parameters such as the model classes from the request body and
    /// binds simple ones from the query string. It also rejects invalid model state before an
    /// action runs. Routes are set on each action, so every path is absolute.
    /// </summary>
    [ApiController]
    public class MaterialIssueController : BaseController
    {
        /// <summary>
        /// Receives every caught exception with its message and stack trace, and also the start and
        /// end records written by the two import actions.
        /// </summary>
        private readonly ILogger<MaterialIssueController> _logger;
        /// <summary>
        /// Serves every endpoint in this class, including the lot lookup and the status update
        /// inside CallAgv.
        /// </summary>
        private readonly IMaterialIssueService _materialIssueService;
        /// <summary>
        /// Used only by CallAgv, which sends the vehicle call through it.
        /// </summary>
        private readonly ICustomService _customService;
        /// <summary>
        /// Stores the injected services and keeps no other state, so requests share only what the
        /// services themselves hold.
        /// </summary>
        public MaterialIssueController(
            ILogger<MaterialIssueController> logger, 
            IMaterialIssueService materialIssueService,
            ICustomService customService)
        {
            _logger = logger;
            _materialIssueService = materialIssueService;
            _customService = customService;
        }

        /// <summary>
        /// Returns one page of work orders for issuing, filtered and paged by the posted model as
        /// the service reads it. Any exception yields the Lang.KH2 text for 130694, so the caller
        /// cannot tell which step failed.
        /// </summary>
        [HttpPost, Route("api/materialIssue/getWoPage")]
        public IActionResult GetWoPage(GetWoForIssueModel model)
        {
            try
            {
                var result = _materialIssueService.GetWoPage(model);
                return Success(result);
            }
            catch (Exception e)
            {
                // Both the exception object and a message built from its text and stack trace are
                // logged. Control then leaves the catch and reaches the Failure return below.
                _logger.LogError(e, e.Message+"--"+e.StackTrace, null);
            }
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// Takes no input, so the option list comes wholly from the service.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getWorkStationOption")]
        public IActionResult GetWorkStationOption()
        {
            try
            {
                var list = _materialIssueService.GetWorkStationOption();
                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// Follows the same flow as GetWorkStationOption but calls the Dc variant. On failure it
        /// returns the plain fallback text rather than a Lang.KH2 lookup.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getWorkStationOptionDc")]
        public IActionResult GetWorkStationOptionDc()
        {
            try
            {
                var list = _materialIssueService.GetWorkStationOptionDc();
                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure("获取数据异常");
        }

        /// <summary>
        /// Pages origin records for the posted model. Its failure text uses 130603 rather than
        /// 130694, as GetChildPage also does.
        /// </summary>
        [HttpPost, Route("api/materialIssue/getOriginPage")]
        public IActionResult GetOriginPage(GetOriginModel model)
        {
            try
            {
                var result = _materialIssueService.GetOriginPage(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure(Lang.KH2(130603, "获取数据异常"));
        }

        /// <summary>
        /// Pages the issue attribute rows for the posted model and returns the service result
        /// unchanged.
        /// </summary>
        [HttpPost, Route("api/materialIssue/getIssueAttrPage")]
        public IActionResult GetIssueAttrPage(GetIssueAttrModel model)
        {

            try
            {
                var result = _materialIssueService.GetIssueAttrPage(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// Pages child records for the posted model and shares the 130603 failure text with
        /// GetOriginPage.
        /// </summary>
        [HttpPost, Route("api/materialIssue/getChildPage")]
        public IActionResult GetChildPage(GetChildModel model)
        {
            try
            {
                var result = _materialIssueService.GetChildPage(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure(Lang.KH2(130603, "获取数据异常"));
        }

        /// <summary>
        /// Pages the attributes of child records. It has the same catch-and-fall-through shape as
        /// the read actions above.
        /// </summary>
        [HttpPost, Route("api/materialIssue/getChildAttrPage")]
        public IActionResult GetChildAttrPage(GetChildAttrModel model)
        { 
            try
            {
                var result = _materialIssueService.GetChildAttrPage(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// workOrder is read from the query string and passed on unchanged. When the parameter is
        /// absent it binds as null, and the service decides what that returns.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getBomPartNbrOption")]
        public IActionResult GetBomPartNbrOption([FromQuery]string workOrder)
        {
            try
            {
                var result = _materialIssueService.GetBomPartNbrOption(workOrder);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message+"--"+e.StackTrace, null);
            }
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// Returns the part type options, and on any exception returns the shared Lang.KH2
        /// fallback.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getPartTypeOption")]
        public IActionResult GetPartTypeOption()
        {
            try
            {
                var list = _materialIssueService.GetPartTypeOption();
                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// Returns the unit of measure options in the same way as GetPartTypeOption.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getUomOption")]
        public IActionResult GetUomOption()
        {
            try
            {
                var list = _materialIssueService.GetUomOption();
                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// Creates origin records from the posted model. The service replies with a message: for
        /// example, "" gives Success(""), while any non-empty text, such as a validation message,
        /// is returned unchanged as the Failure text.
        /// </summary>
        [HttpPost, Route("api/materialIssue/createOrigin")]
        public IActionResult CreateOrigin(CreateOriginModel model)
        {
            try
            {
                // UserName comes from the base controller and is passed to the service together
                // with the model.
                var name = UserName;
                var msg = _materialIssueService.CreateOrigin(model, name);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                else 
                    return Success("");
            }
            catch (Exception e)
            {

                _logger.LogError(e,e.Message+"--"+e.StackTrace, null);
            }

            // Reached only when the try block threw, after the exception has been logged.
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }


        /// <summary>
        /// Applies the same empty-means-success message rule as CreateOrigin, but passes no user
        /// name to the service.
        /// </summary>
        [HttpPost, Route("api/materialIssue/UpdateOriginNumber")]
        public IActionResult UpdateOriginNumber(UpdateOriginModel model)
        {
            try
            {
                var msg = _materialIssueService.UpdateOriginNumber(model);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                else
                    return Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }
        /// <summary>
        /// Applies the same message rule to the batch lot quantity update. The model type has the
        /// same name as the action.
        /// </summary>
        [HttpPost, Route("api/materialIssue/UpdateBatchLotQty")]
        public IActionResult UpdateBatchLotQty(UpdateBatchLotQty model)
        {
            var msg = _materialIssueService.UpdateBatchLotQty(model);
            if (!string.IsNullOrEmpty(msg))
            {
                return Failure(msg);
            }
            else
                return Success("");
        }

        /// <summary>
        /// Saves attributes for the current user, and an empty service message counts as success.
        /// </summary>
        [HttpPost, Route("api/materialIssue/saveAttr")]
        public IActionResult SaveAttr(SaveAttrModel model)
        {
            try
            {
                var name = UserName;
                var msg = _materialIssueService.SaveAttr(model, name);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                else
                    return Success("");
            }
            catch (Exception e)
            {

                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }


        /// <summary>
        /// Takes the same SaveAttrModel as SaveAttr and ImportChildAttr. The three actions differ
        /// only in which service method receives the model.
        /// </summary>
        [HttpPost, Route("api/materialIssue/saveChildAttr")]
        public IActionResult SaveChildAttr(SaveAttrModel model)
        {
            try
            {
                var name = UserName;
                var msg = _materialIssueService.SaveChildAttr(model, name);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                else
                    return Success("");
            }
            catch (Exception e)
            {

                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }


        /// <summary>
        /// Imports child attributes for the current user and follows the same message rule as
        /// SaveChildAttr.
        /// </summary>
        [HttpPost, Route("api/materialIssue/importChildAttr")]
        public IActionResult ImportChildAttr(SaveAttrModel model)
        {
            try
            {
                // Logs a start record with the current local time before the service runs. No end
                // record is written here, unlike in ImportAttr.
                _logger.LogInformation("" + DateTime.Now.ToString() + "开始导入");
                var name = UserName;
                var msg = _materialIssueService.ImportChildAttr(model, name);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                else
                    return Success("");
            }
            catch (Exception e)
            {

                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// Imports material attributes under the current user and brackets the service call with a
        /// start log record and an end log record.
        /// </summary>
        [HttpPost, Route("api/materialIssue/importAttr")]
        public IActionResult ImportAttr(SaveMaterialAttrModel model)
        {
            try
            {
                // The whole model is serialized with Newtonsoft.Json into the start record, so
                // this log entry grows with the size of the imported data.
                _logger.LogInformation("api/materialIssue/importAttr " + DateTime.Now.ToString() + "开始导入:"+ Newtonsoft.Json.JsonConvert.SerializeObject(model));
                var name = UserName;
                var msg = _materialIssueService.ImportMaterialAttr(model, name);
                // The end record carries the service message, which is empty on success. A blank
                // after the colon in the log therefore marks a successful import.
                _logger.LogInformation("api/materialIssue/importAttr " + DateTime.Now.ToString() + "结束导入:" + msg);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                else
                    return Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }


        /// <summary>
        /// Returns every supplier the service provides, with no filter taken from the request.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getAllSupplier")]
        public IActionResult GetAllSupplier()
        {
            try
            {
                var list = _materialIssueService.GetAllSupplier();
                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// The list is turned into an array through a null-conditional call, so a missing body
        /// passes null to the service instead of throwing here. Success with no payload is returned
        /// as soon as the service call returns.
        /// </summary>
        [HttpPost, Route("api/materialIssue/partial")]
        public IActionResult Partial(List<PartialModel> model)
        {
            _materialIssueService.Partial(model?.ToArray(), UserName);
            return Success();
        }
        /// <summary>
        /// Sends the posted UnionModel to the service with the current user name. An empty reply is
        /// a success, and any text is returned as the failure.
        /// </summary>
        [HttpPost, Route("api/materialIssue/Union")]
        public IActionResult Union(UnionModel model)
        {
            try
            {
                var name = UserName;
                var msg = _materialIssueService.Union(model, name);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                else
                    return Success("");
            }
            catch (Exception e)
            {

                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }



        /// <summary>
        /// lotNbr and workorder have no source attribute, so on this GET both bind from the query
        /// string. The service result is held as dynamic and passed to Success as it is.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getMaterialLotByLotNbr")]
        public IActionResult GetMaterialLotByLotNbr(string lotNbr, string workorder)
        {
            try
            {
                dynamic list = _materialIssueService.GetMaterialLotByLotNbr(lotNbr, workorder);
                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// lotNbr is marked FromQuery, and workorder, as a simple type, is also bound from the
        /// query. The service takes the user name between the lot number and the work order, which
        /// differs from the parameter order here.
        /// </summary>
        [HttpPost, Route("api/materialIssue/destroyByLotNbr")]
        public IActionResult DestroyByLotNbr([FromQuery]string lotNbr, string workorder)
        {
            try
            {
                var name = UserName;
                var msg = _materialIssueService.DestroyByLotNbr(lotNbr, name, workorder);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                else
                    return Success("");
            }
            catch (Exception e)
            {

                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }

        /// <summary>
        /// Both values come from the query string. Success("") is returned as soon as the service
        /// call completes.
        /// </summary>
        [HttpPost, Route("api/materialIssue/deleteLotNbr")]
        public IActionResult DeleteLotNbr([FromQuery]string lotNbr, [FromQuery]string workorder)
        {

            _materialIssueService.DeleteLotNbr(lotNbr, UserName, workorder);
            return Success("");
        }

        /// <summary>
        /// Binds its parameters like DestroyByLotNbr and follows the same message rule, with the
        /// user name passed in second place.
        /// </summary>
        [HttpPost, Route("api/materialIssue/hideLotNbr")]
        public IActionResult HideLotNbr([FromQuery]string lotNbr, string workorder)
        {
            try
            {
                var name = UserName;
                var msg = _materialIssueService.HideLotNbr(lotNbr, name, workorder);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                else
                    return Success("");
            }
            catch (Exception e)
            {

                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }




        /// <summary>
        /// This action and the six after it return Failure with the fallback text and the exception
        /// from inside the catch block, instead of falling through to a shared return after it.
        /// </summary>
        [HttpPost, Route("api/materialIssue/getMaterialFormulaList")]
        public IActionResult GetMaterialFormulaList(MaterialFormulaModel model)
        {
            try
            {
                var result = _materialIssueService.GetMaterialFormulaList(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
                return Failure("获取数据异常", e);
            }
        }

        /// <summary>
        /// Hands the posted model to the service and then returns that same model object in
        /// Success. Any fields the service sets on it therefore reach the caller.
        /// </summary>
        [HttpPost, Route("api/materialIssue/setMaterialLotBind")]
        public IActionResult SetMaterialLotBind(MaterialFormulaModel model)
        {
            try
            {
                _materialIssueService.SetMaterialLotBind(model);
                return Success(model);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
                return Failure("获取数据异常", e);
            }
        }

        /// <summary>
        /// Mirrors SetMaterialLotBind for unbinding, and echoes the posted model back on success.
        /// </summary>
        [HttpPost, Route("api/materialIssue/setMaterialLotUnBind")]
        public IActionResult SetMaterialLotUnBind(MaterialFormulaModel model)
        {
            try
            {
                _materialIssueService.SetMaterialLotUnBind(model);
                return Success(model);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
                return Failure("获取数据异常", e);
            }
        }

        /// <summary>
        /// Takes a list of models in one post and returns the whole list after the service call.
        /// </summary>
        [HttpPost, Route("api/materialIssue/SetMaterialLotSqNo")]
        public IActionResult SetMaterialLotSqNo(List<MaterialFormulaModel> request)
        {
            try
            {
                _materialIssueService.SetMaterialLotSqNo(request);
                return Success(request);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
                return Failure("获取数据异常", e);
            }
        }


        [HttpGet, Route("api/materialIssue/getWorkOrderOptions")]
        public IActionResult GetWorkOrderOptions(string areaCode, string lineId)
        {
            try
            {
                var list = _materialIssueService.GetWorkOrderOptions();
                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
                return Failure("获取数据异常", e);
            }
        }

        /// <summary>
        /// Passes areaCode and lineId from the query string to the service. Either value may be
        /// null when it is absent from the request.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getWorkOrderList")]
        public IActionResult GetWorkOrderList(string areaCode, string lineId)
        {
            try
            {
                var list = _materialIssueService.GetWorkOrderList(areaCode,lineId);
                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
                return Failure("获取数据异常", e);
            }
        }


        /// <summary>
        /// Status changes arrive in a MaterialFormulaModel, and the request is echoed back on
        /// success, as in the lot binding actions.
        /// </summary>
        [HttpPost, Route("api/materialIssue/setWorkOrderStatus")]
        public IActionResult SetWorkOrderStatus(MaterialFormulaModel request)
        {
            try
            {
                _materialIssueService.SetWorkOrderStatus(request);
                return Success(request);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
                return Failure("获取数据异常", e);
            }
        }

        /// <summary>
        /// Passes area and line to the service. On any exception it falls through to the plain
        /// fallback text, as GetWorkStationOptionDc does.
        /// </summary>
        [HttpGet, Route("api/materialIssue/getWorkStationList")]
        public IActionResult GetWorkStationList(string areaCode, string lineId)
        {
            try
            {
                var result = _materialIssueService.GetWorkStationList(areaCode, lineId);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure("获取数据异常");
        }

        /// <summary>
        /// Calls a vehicle for a work station. The service first picks material lots for the given
        /// area, station, line, vehicle code and work order, and only the first lot in that list is
        /// sent. For example, if three lots come back, the lot_nbr of element 0 becomes
        /// SubBatchNumber and the other two stay untouched until a later call.
        /// </summary>
        [HttpGet, Route("api/materialIssue/callAgv")]
        public IActionResult CallAgv(string areaCode, string wksId, string lineId,string agvCode,string workOrder)
        {
            try
            {
                var lotNbrs = _materialIssueService.GetCallPackMaterialLot(areaCode, wksId, lineId, agvCode,workOrder);
                // A null or empty list ends the request with a Failure text, and no vehicle is
                // called.
                if (lotNbrs != null && lotNbrs.Count > 0)
                {
                    // The call model carries only the station, the vehicle code and the first lot
                    // number. The line, area and work order are used only for the lookup.
                    var agvCallModel = new AgvCallModel();
                    agvCallModel.WksId = wksId;
                    agvCallModel.AgvCode = agvCode;
                    agvCallModel.SubBatchNumber = lotNbrs[0].lot_nbr;

                    // When CallAgv returns an error text, it is returned and the lot is left as it
                    // was. Otherwise its out task id is stored with the lot in the next step.
                    string agvCallError = _customService.CallAgv(agvCallModel,out string agvCallMsg);
                    if (!string.IsNullOrEmpty(agvCallError))
                    {
                        return Failure(agvCallError);
                    }

                    // Marks the lot that was sent with status 2 and stores the vehicle call
                    // message. This happens only for calls that succeeded.
                    _materialIssueService.UpdateMaterialLotAgvStatus(lotNbrs[0].Id, 2, agvCallMsg);
                    return Success();
                }
                else
                {
                    return Failure("没有获取到有子批");
                }

            }
            catch (Exception e)
            {
                // An exception from the lookup, the vehicle call or the status update ends up
                // here. If it came from the status update, the vehicle call has already been made.
                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }
            return Failure("获取数据异常");
        }



        /// <summary>
        /// Runs automatic feeding for the current user under the same message rule. The catch falls
        /// through to the Lang.KH2 fallback.
        /// </summary>
        [HttpPost, Route("api/materialIssue/autoFeeding")]
        public IActionResult AutoFeeding(AutoFeedingModel model)
        {

            try
            {
                var name = UserName;
                var msg = _materialIssueService.AutoFeeding(model, name);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                else
                    return Success("");
            }
            catch (Exception e)
            {

                _logger.LogError(e, e.Message + "--" + e.StackTrace, null);
            }

            return Failure(Lang.KH2(130694, "获取数据异常"));
        }
    }
}
