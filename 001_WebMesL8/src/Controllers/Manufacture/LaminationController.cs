/*
 * Exposes HTTP POST endpoints for a lamination workstation, each delegating to ILaminationService
 * or IPassingStationService and wrapping the outcome in the base controller's Success or Failure.
 * The main flow, SerialNOEnter, depends on the workstation's area configuration. It may first
 * obtain a virtual id and use it to pass the serial through a welding station. It then runs the
 * lamination check and pass, and assembles counts, product info, records and lot lists into one
 * LotInfoResponse. The other actions are thin wrappers that validate a model where a validator
 * exists and forward to one service call: lot lookup, BOM reads, workstation attribute get and
 * set, direct visits and visit logs.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.unitOfWork;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using Apewer;
using System.Linq;

namespace WebMes_L8.Controllers.Manufacture
{
    /// <summary>
    /// 叠层
    /// </summary>
    [ApiController]
    public class LaminationController : BaseController
    {
        #region 全局属性
        private readonly ILogger<LaminationController> _logger;
        private readonly ILaminationService _laminationService;

        private readonly IPassingStationService _passingStationService;

        private readonly IUnitOfWork _unitOfWork;

        private readonly IMaterialBindLogService _materialBindLogService;

        #endregion

        #region 构造器
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="laminationService"></param>
        /// <param name="passingStationService"></param>
        /// <param name="unitOfWork"></param>
        /// <param name="materialBindLogService"></param>
        public LaminationController(
            ILogger<LaminationController> logger,
            ILaminationService laminationService,
            IPassingStationService passingStationService,
            IUnitOfWork unitOfWork,
            IMaterialBindLogService materialBindLogService
            )
        {
            _logger = logger;
            _laminationService = laminationService;
            _passingStationService = passingStationService;
            _unitOfWork = unitOfWork;
            _materialBindLogService = materialBindLogService;
        }
        #endregion

        #region 序列号过站
        /// <summary>
        /// 过站逻辑处理
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/serialEnter")]
        public IActionResult SerialNOEnter(PassingStationModel model)
        {
            //同通用上料 且 机台不为空
            if (model.WksId.IsEmpty())
            {
                // The workstation id is checked before the lock is taken, so a request without one
                // fails without entering the locked body.
                return Failure("未获取到机台号");
            }
            // The whole pass runs inside StringLocker.InLock keyed by this route string, and the
            // IActionResult returned from the lambda is the action's result.
            return StringLocker.InLock("api/lamination/serialEnter", () =>
            {

                // The serial is trimmed before validation, so validation and every later lookup
                // see the value without surrounding whitespace.
                model.SerialNo = model.SerialNo.Trim();
                //框架模型
                var validator = new PassingStationValidator();
                var validate = validator.Validate(model);
                if (!validate.IsValid)
                {
                    return Failure(validate.Errors[0].ErrorMessage);
                }
                var userName = this.UserName;

                string icbMsg = null;
                var WeddingMsg = string.Empty;
                // 通过机台号分配的区域配置来判断是否使用虚拟id
                var areaInfo = Json.From(_passingStationService.GetAreaByWks(model.WksId).FirstOrDefault(), false, 3, true).Object<df_areas>();
                if (areaInfo == null)
                {
                    return Failure("机台【" + model.WksId + "】不属于任何车间。");
                }

                // A virtual id is sought when the area sets show_virtual_id to "yes" or when the
                // global Config.UseVirtualID flag is on. Either condition alone is enough.
                if (areaInfo.show_virtual_id == "yes" || Config.UseVirtualID)
                {
                    string vid = null;
                    #region 获取虚拟ID
                    // Config.Profile selects how the virtual id is produced; each branch sets vid
                    // by ref and icbMsg as the message to log.
                    if (Config.Profile == "旭合100")
                    {
                        icbMsg = _laminationService.GetIcbData(model.SerialNo, ref vid);
                    }
                    else if (Config.Profile == "seg")
                    {
                        icbMsg = "";
                        //获取当前日期
                        DateTime now = DateTime.Now;
                        // The id is built locally from the current date. Month and day are not
                        // zero-padded, so the id's length varies with the date.
                        vid = $"011M1{now.Year}{now.Month}{now.Day}00001";
                    }
                    else
                    {
                        //获取虚拟id
                        icbMsg = _laminationService.FetchIcbData(model.WksId, model.SerialNo, userName, areaInfo, ref vid);

                    }
                    // Welding is attempted only when a virtual id was obtained. Otherwise a log
                    // line is written, and lamination continues either way.
                    if (!string.IsNullOrEmpty(vid))
                    {

                        Logger.Write("SerialNOEnter", "焊接过站", "叠层焊接过站",$"获取到{model.SerialNo}虚拟Id:{vid},开始过焊接站点");

                        //同时进行焊接机过站
                        //如果配置了截取字符则按照截取过站
                        string weldWKSId = "";
                        // The welding workstation id is cut out of the virtual id. m10_wks_match
                        // takes priority, and Config.WeldingWkdIdPrefixLength is the fallback;
                        // with neither, weldWKSId stays empty.
                        if (areaInfo.m10_wks_match.NotEmpty())
                        {
                            // The rule is lower-cased and split on '_'. For vid "ABCDEFG":
                            // "left_3" gives "ABC", "right_2" gives "FG", and "mid_2_4" gives
                            // Substring(2,4) = "CDEF". An unrecognised first token leaves
                            // weldWKSId empty.
                            var StationTypeSplit = areaInfo.m10_wks_match.Lower().Split('_');
                            
                            switch (StationTypeSplit[0])
                            {
                                case "left"://左侧截取
                                    weldWKSId = vid.Substring(0, StationTypeSplit[1].Int32());
                                    break;
                                case "right"://右侧截取
                                    weldWKSId = vid.Substring(vid.Length - StationTypeSplit[1].Int32());
                                    break;
                                case "mid"://中间截取
                                    weldWKSId = vid.Substring(StationTypeSplit[1].Int32(), StationTypeSplit[2].Int32());
                                    break;
                            }

                        }
                        else if(Config.WeldingWkdIdPrefixLength > 0)
                        {
                            var weldPrefixLength = Config.WeldingWkdIdPrefixLength;
                            // For example, a prefix length of 4 turns vid "ABCDEFG" into "ABCD".
                            weldWKSId = vid.Substring(0, weldPrefixLength);
                        }

                        // A null weld_auto_consume counts the same as "yes", so areas that never
                        // set it still weld automatically.
                        if (areaInfo.weld_auto_consume == "yes" || areaInfo.weld_auto_consume == null)
                        {
                           
                            // A non-empty WeldVisit result is an error message. It is logged and
                            // returned to the client as WeddingMsg, but it does not stop the
                            // lamination pass below.
                            WeddingMsg = _laminationService.WeldVisit(model.SerialNo, vid, weldWKSId);
                            if (!string.IsNullOrEmpty(WeddingMsg))
                            {

                                Logger.Write("SerialNOEnter", "焊接过站", "叠层焊接过站", WeddingMsg );
                            }
                            else { 
                                Logger.Write("SerialNOEnter", "焊接过站", "叠层焊接过站", $"获取到{model.SerialNo}虚拟Id:{vid},焊接过站成功");
                            }

                        }

                        //天津英利，需要更新组件未绑定的焊接机台过站信息
                        if (Config.Profile == "天津英利" && weldWKSId.NotEmpty())
                        {
                            string updateWeldMsg = _laminationService.UpdateWksIdBySerialNo(model.SerialNo, weldWKSId);
                            if (!string.IsNullOrEmpty(updateWeldMsg))
                            {
                       
                                Logger.Write("SerialNOEnter", "焊接过站", "叠层焊接过站", $"更新焊接机台失败：{updateWeldMsg}");

                            }
                            else
                            {
                                Logger.Write("SerialNOEnter", "焊接过站", "叠层焊接过站", $"{model.SerialNo}更新焊接机台成功");
                            }
                        }
                    }
                    else
                    {
                         
                        Logger.Write("SerialNOEnter", "焊接过站", "叠层焊接过站", $"获取到{model.SerialNo}虚拟Id获取为空，焊接自动过站失败");
                    }
                    if (!string.IsNullOrEmpty(icbMsg))
                    { 
                        Logger.Write("SerialNOEnter", "叠层过站", "获取虚拟id", icbMsg );
                    }
                    #endregion
                }


                
                
                #region 检查组件能否开始过站
                CheckResponse checkResponse = _laminationService.WksVisitCheck(model.SerialNo, model.WksId);
                // The pass is refused when the check returns null, reports an error, or yields no
                // work order. In the null and missing-work-order cases the message passed to
                // Failure is null.
                if(checkResponse == null || checkResponse.VErrorMsg != null ||  checkResponse.VWo == null)
                {
                    return Failure(checkResponse?.VErrorMsg);
                }

                #endregion

                #region  开始过站填充信息

                // The count for this workstation, shift and class time is read before the pass is
                // recorded. ShiftType and ClassTime go through Convert, which throws on
                // unconvertible strings.
                var sPassedQty = _passingStationService.GetPassWorkstationVisit(model.WksId, Convert.ToByte(model.ShiftType), Convert.ToDateTime(model.ClassTime));

                var productInfo = _passingStationService.GetInfoBySerial(model.SerialNo).FirstOrDefault();

                var recordList = _passingStationService.GetRecordBySerial(model.SerialNo);

                // This call records the lamination pass for the checked work order and next
                // process. Its ErrMsg is not checked here; it is inspected only to decide whether
                // to reload the lot list.
                LotInfoResponse responseObj = _laminationService.PasssStationLot(checkResponse.VWo, model.ProcessCode, model.WksId, model.SerialNo, model.ShiftType, model.OperationInfo, model.ClassTime, userName, checkResponse.nextProcess,model.ClassTypeName);


                // The lot list is reloaded when the client has no previous work order, when the
                // work order has changed, or when the pass reported insufficient material.
                // Otherwise the client keeps the list it already shows.
                if (string.IsNullOrEmpty(model.PreviousNo) || model.PreviousNo != checkResponse.VWo ||
                    (responseObj.ErrMsg != null && responseObj.ErrMsg.Contains("材料不足")))
                {
                    List<object> laminationLotList = _laminationService.GetLotListOld(model.WksId, checkResponse.VWo);
                    responseObj.LotList = laminationLotList;
                }

                // One is added because sPassedQty was read before this pass. A count of 12 yields
                // PassNum 13.
                responseObj.PassNum = sPassedQty + 1;
                responseObj.WorkOrder = checkResponse.VWo;
                responseObj.ProductInfo = productInfo;
                responseObj.RecordList = recordList;
                responseObj.WeddingMsg = WeddingMsg;
                responseObj.IcbMsg = icbMsg;


                // The pass time is the server's clock at response time, formatted by Lucid().
                responseObj.passTime = DateTime.Now.Lucid();
                #endregion

                return Success(responseObj);
            });
        }
        #endregion

        #region 根据序列号获取Bom
        /// <summary>
        /// 根据序列号获取Bom
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/GetBom")]
        public IActionResult GetBomByCode(PassingStationModel model)
        {
            #region 框架验证
            // This action does the same PassingStationValidator check as SerialNOEnter but takes
            // no lock. It returns the work order BOM for the serial and process code.
            var validator = new PassingStationValidator();
            var validate = validator.Validate(model);
            if (!validate.IsValid)
            {
                return Failure(validate.Errors[0].ErrorMessage);
            }

            #endregion

            List<object> bomResponse = _laminationService.GetWoBom(model.SerialNo, model.ProcessCode);

            return Success(bomResponse);
        }

        #endregion

        #region 批次读取组件

        /// <summary>
        /// 批次读取组件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/lotEnter")]
        public IActionResult GetLotInfoByLotNbr(LotInfoMode model)
        {
            #region 框架验证
            var validator = new GetLotInfoByLotNbrValidator();
            var validate = validator.Validate(model);
            if (!validate.IsValid)
            {
                return Failure(validate.Errors[0].ErrorMessage);
            }
            #endregion

            // A non-null ErrMsg from GetLotInfo is the only failure signal. It is checked before
            // any bind logging, so failed lookups are never logged.
            LotInfoResponse resultModel = _laminationService.GetLotInfo(model);
            if (resultModel.ErrMsg != null)
            {
                return Failure(resultModel.ErrMsg);
            }

            // The material bind log task is started only when the configured profile contains a
            // particular token. It receives the request's work order, lot, process, shift and
            // workstation, not values from resultModel.
            if (Config.Profile.Contains("dormedex"))
            {
                _materialBindLogService.HandleMaterialBindLogTask(new MaterialBindLogModel(){
                    WorkOrder = model.v_wo,
                    LotNbr = model.v_lot_nbr,
                    ProcessCode =model.process_code,
                    ShiftType = model.shift_type,
                    WksId = model.v_wks
                });
            }

            return Success(resultModel);
        }

        /// <summary>
        /// 批次读取组件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/lotEnterOK")]
        public IActionResult GetLotInfoByLotNbrOK(LotInfoMode model)
        {
            #region 框架验证
            var validator = new GetLotInfoByLotNbrValidator();
            var validate = validator.Validate(model);
            if (!validate.IsValid)
            {
                return Failure(validate.Errors[0].ErrorMessage);
            }
            #endregion

            // This variant uses GetLotDataByLot and returns a lotdataresponse rather than a
            // LotInfoResponse. It has the same ErrMsg failure rule.
            lotdataresponse resultModel = _laminationService.GetLotDataByLot(model);
            if (resultModel.ErrMsg != null)
            {
                return Failure(resultModel.ErrMsg);
            }

            return Success(resultModel);
        }

        /// <summary>
        /// 批次读取组件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/lotEnterauto")]
        public IActionResult GetLotInfoByLotNbrAuto(LotInfoMode model)
        {
            #region 框架验证
            var validator = new GetLotInfoByLotNbrValidator();
            var validate = validator.Validate(model);
            if (!validate.IsValid)
            {
                return Failure(validate.Errors[0].ErrorMessage);
            }
            #endregion

            // This is the same as lotEnter but without the material bind logging.
            LotInfoResponse resultModel = _laminationService.GetLotInfo(model);
            if (resultModel.ErrMsg != null)
            {
                return Failure(resultModel.ErrMsg);
            }
            return Success(resultModel);
        }


        #endregion
        #region 获取组件批次信息

        [HttpPost]
        [Route("api/lamination/lotChange")]
        public IActionResult GetLotInfoAfterChnage(LotInfoMode model)
        {
            #region 框架验证
            var validator = new GetLotInfoByLotNbrValidator();
            var validate = validator.Validate(model);
            if (!validate.IsValid)
            {
                return Failure(validate.Errors[0].ErrorMessage);
            }
            #endregion

            // The lot list is reloaded for the workstation and work order, passing the lot number
            // as well. The result is returned without any error check.
            List<object> laminationLotList = _laminationService.getLotInfoAfterDelete(model.v_wks,model.v_wo, model.v_lot_nbr);
      
            return Success(laminationLotList);
        }
        #endregion

        #region 获取机台属性
        [HttpPost]
        [Route("api/lamination/getwksattr")]
        public IActionResult ContainersRule(string WksId,string AttrName)
        {
            // The two query values are bound from the request without validation and passed to
            // GetWksAttr as they are.
            var workstations = _laminationService.GetWksAttr(WksId,AttrName);
        
            return Success(workstations);
        }

        #endregion

        #region 设置机台属性
        [HttpPost]
        [Route("api/lamination/setwksattr")]
        public IActionResult ContainersRule( List<config_workstation_attribute> list)
        {
            try
            {
                // Items are saved one at a time with no transaction in this method. If one item
                // throws, the loop stops, the items before it have already been passed to
                // SetWksAttr, and the caller gets the exception message.
                foreach (var item in list)
                {
                    _laminationService.SetWksAttr(item);
                }
                return Success(true);
            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        
        }

        #endregion

        #region 机台过站
        [HttpPost]
        [Route("api/lamination/wksvisit")]
        public IActionResult LaminationVisit(string Sn,string WksId)
        {
            try
            {
                var res = "";
                // A false result from LaminationVisit means failure, and the out res carries its
                // message. On success no data is returned.
                if (!_laminationService.LaminationVisit(Sn, WksId,out res))
                {
                    return Failure(res);
                }else { return Success(null); }

            }
            catch (Exception ex)
            {
                // Exceptions are written to the log and returned as the failure message. This
                // action and wksvisitlog both log under the "LaminationVisit" name.
                Logger.Write("LaminationVisit", ex.Message);
                return Failure(ex.Message);
            }

        }
        #endregion

        #region 机台过站记录
        [HttpPost]
        [Route("api/lamination/wksvisitlog")]
        public IActionResult LaminationVisitLog(visitlogRequet requet)
        {
            try
            {
       
                // Visit logs are filtered by area code, line and workstation taken from the
                // request.
                var res = _laminationService.GetLoggerInfo(requet.area_code, requet.line_id, requet.wks_id);
                return Success(res);

            }
            catch (Exception ex)
            {
                Logger.Write("LaminationVisit", ex.Message);
                return Failure(ex.Message);
            }

        }
        #endregion
        #region 获取批次数据
        [HttpPost]
        [Route("api/lamination/GetLotData")]
        public IActionResult changeLot(visitlogRequet requet)
        {
            // BOM rows come back as dynamic, so the workorder member is resolved at runtime. An
            // empty list ends the request with a localized message.
            List<dynamic> bomRows = _laminationService.GetWoBomNew(requet.lotNo);
            if (bomRows.Count == 0)
            {
                return Failure(Lang.KH2(130665, "未获取到子批次工单BOM信息"));
            }
            // The lot list is loaded for the work order of the first BOM row. The response's wksId
            // is taken from the first lot, or null when there are none.
            List<LotListModel> lotdata = _laminationService.GetLotList(bomRows.FirstOrDefault().workorder);
            var res = new { bomlist = bomRows, Lotlist = lotdata, wksId = lotdata.FirstOrDefault()?.wks_id, workorder = bomRows.FirstOrDefault()?.workorder };
            return Success(res);
           
        }
        #endregion
    }
}
