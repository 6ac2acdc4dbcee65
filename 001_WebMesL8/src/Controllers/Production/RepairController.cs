/*
 * Exposes the repair and cell-replacement HTTP endpoints for modules. Most actions take a serial
 * or lot number and return a Failure result at the first missing record. Otherwise they gather
 * data from the repair, after-lamination, EL-data and production-report services into one response
 * for Success. The two info endpoints also turn stored EL image paths into HTTP links using rows
 * from an FTP settings table. Write actions build a qc_visit record and hand it to the repair
 * service, which reports success by returning an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Production
{
    /// <summary>
    /// 返修API
    /// </summary>
    [ApiController]
    public class RepairController : BaseController
    {
        private readonly ILogger<RepairController> _logger;
        private readonly IRepairService _repairService;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IPassingStationService _passingStationService;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IELTestDataService _ielTestDataService;
        private readonly IComponentProductionReportService _componentProductionReportService;

        public RepairController(ILogger<RepairController> logger,
            IRepairService repairService
            , IAfterLaminationService afterLaminationService
            , IPassingStationService passingStationService
            , IUnitOfWork unitOfWork
            , IELTestDataService eLTestDataService
            , IComponentProductionReportService componentProductionReportService)
        {
            _logger = logger;
            _repairService = repairService;
            _afterLaminationService = afterLaminationService;
            _passingStationService = passingStationService;
            _unitOfWork = unitOfWork;
            _ielTestDataService = eLTestDataService;
            _componentProductionReportService = componentProductionReportService;
        }


        /// <summary>
        /// 获取不良类型组
        /// </summary>
        /// <param name="desc">组名描述</param>
        /// <returns></returns>
        [Route("api/repair/getDefectGroup")]
        [HttpPost]
        public IActionResult GetDefectGroupList(string desc)
        {
            // Any exception is logged with its stack trace and control falls through to the
            // generic localized failure after the catch, so the caller never sees the exception
            // text.
            try
            {
                var list = _repairService.GetDefectGroupList(desc);
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.标("操作异常"));
        }

        /// <summary>
        /// 不良类型小项
        /// </summary>
        /// <param name="groupId">分组ID</param>
        /// <returns></returns>
        [Route("api/repair/getDefectType")]
        [HttpPost]
        public IActionResult GetDefectTypeList(string groupId)
        {
            // Same error contract as the defect group lookup: Success with the list, or a logged
            // exception followed by the generic failure.
            try
            {
                var list = _repairService.GetDefectTypeList(groupId);
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.标("操作异常"));
        }
        
        /// <summary>
        /// 返修换片单条模块输入
        /// </summary>
        /// <returns></returns>
        [Route("api/repair/serialLotEnter")]
        [HttpPost]
        public IActionResult SerialLotEnter([FromBody] SerialLotEnterRequest request)
        {
            var SerialNbr = request.Barcode;
            var islot = request.IsLot;
            DataInfoDetails datainfo = new DataInfoDetails();
            // IsLot switches the meaning of Barcode. When true it is a lot number and only the lot
            // list is returned; when false it is a module serial and the full detail set is
            // assembled.
            if (islot)//批号
            {
                // The entered number is resolved to a record first, and the lot list is then
                // fetched by that record's Orig_Batch_Nbr rather than by the raw input. A null
                // record or an empty original batch number is treated as an unknown lot.
                var Nbr = _repairService.GetLotNbr(SerialNbr);
                if (Nbr == null || string.IsNullOrEmpty(Nbr.Orig_Batch_Nbr ))
                {
                    return Failure(Lang.标("输入的批号不存在！"));
                }
                datainfo.BEDefectsLotList = _repairService.GetLotInfo(Nbr.Orig_Batch_Nbr);
                return Success(datainfo);

            }
            else
            {

                #region 组件基本信息
                // Basic module info must exist before anything else is loaded. A null result means
                // the barcode is not a module serial, and the request stops here.
                datainfo.DetailsInfo = _afterLaminationService.GetstaticInfo(SerialNbr);
                //如果入参是非组件序列码，则以错误返回
                if (datainfo.DetailsInfo == null)
                {
                    return Failure(Lang.标("【{0}】: 未找到此组件信息！",SerialNbr));
                }
                #endregion

                #region 组件过站履历

                List<dynamic> passInfoList = _repairService.GetPassInfo(SerialNbr);
                if (passInfoList.Count > 0)
                {
                    // PassInfoList keeps only rows whose visit_type is "P". BadWorkstation is
                    // picked from all rows, whatever their type, as the one with the largest aiid.
                    datainfo.PassInfoList = passInfoList.FindAll(s => s.visit_type == "P");//过站履历
                    datainfo.BadWorkstation = passInfoList.OrderByDescending(s => s.aiid).FirstOrDefault();
                    // The detail fields below are overwritten only when an M10 pass record exists.
                    // hjwksid takes the M10 workstation, while wks_id, visit date and aiid come
                    // from the latest (highest aiid) record. Without an M10 row these fields keep
                    // whatever GetstaticInfo returned.
                    var m10Info = passInfoList.Find(s => s.process_code == "M10");
                    if (m10Info != null)
                    {
                        datainfo.DetailsInfo.hjwksid = m10Info.wks_id;
                        datainfo.DetailsInfo.wks_id = datainfo.BadWorkstation.wks_id;
                        datainfo.DetailsInfo.wks_visit_date = ((DateTime)datainfo.BadWorkstation.wks_visit_date).Lucid();
                        datainfo.DetailsInfo.aiid = ((long)datainfo.BadWorkstation.aiid).ToString();
                    }
                }


                #endregion


                #region 不良记录
                datainfo.ComponentLot = _repairService.GetComponentLot(SerialNbr);//电池片转换关系型号记录
                datainfo.QCvisit = _repairService.GetQCvisit(SerialNbr);//不良信息
                // The defect query depends on the configured profile name. Only an exact match
                // uses the LX variant; every other profile uses GetBEDefects.
                if (Config.Profile == "蠡县英利")
                {
                    datainfo.BEDefects = _repairService.GetBEDefectsLX(SerialNbr);//不良信息
                }
                else
                {
                    datainfo.BEDefects = _repairService.GetBEDefects(SerialNbr);//不良信息
                }

                // A null defect list is a lookup failure and is reported separately from an empty
                // list, which is checked after the repair count.
                if (datainfo.BEDefects == null)
                {
                    return Failure(Lang.标("未获取到串叠不良"));
                }
                // The dynamic defect rows are converted to RepairNumBerMode so they can be
                // filtered with typed fields. The count sums defect_cell_qty over MENDING rows and
                // skips nulls: rows MENDING 2, MENDING null and another process with 5 give 2. An
                // empty list sums to 0.
                int sumfix = new BaseService<RepairNumBerMode>().ConvertDynamicToDto(datainfo.BEDefects).FindAll(s => s.process_code == "MENDING" && s.defect_cell_qty != null).Sum(s => (int)s.defect_cell_qty);
                datainfo.RepairNum = sumfix;
                // A module with no recorded defects has nothing to replace, so the request fails
                // even though basic info and pass history were found.
                if (datainfo.BEDefects.Count == 0)
                {
                    return Failure(Lang.标("无不良，无需换片！"));
                }
                #endregion

                // The BOM and nearest line-station data are loaded only after every check has
                // passed, just before the response is returned.
                datainfo.GetBomList = _repairService.GetBomList(SerialNbr);//获取物料信息

                #region 产线站点信息
                datainfo.stationData = _repairService.GetCellStation(SerialNbr);//获取最近的产线站点信息
                #endregion
                return Success(datainfo);
            }




        }


        /// <summary>
        /// 获取返修不良基本信息（组串、叠、层压已录数据及组件基础信息）
        /// </summary>
        /// <param name="request">序列号</param>
        /// <returns></returns>
        [Route("api/repair/getSerialRepairAndReplaceInfo")]
        [HttpPost]
        public IActionResult GetSerialRepairAndReplaceInfo([FromBody] RepairAndReplaceRequest request)
        {
            // The serial is required. Both a null and an empty barcode are rejected before any
            // lookup.
            if (request.BarCode.IsNull() || request.BarCode.IsEmpty())
            {
                return Failure(Lang.标("请输入组件序列号。"));
            }
            var result = _afterLaminationService.GetstaticInfo(request.BarCode);
            if (result == null)
                return Failure(Lang.标("【{0}】: 未找到此组件信息！", request.BarCode));
            var response = new RepairAndReplaceNewResponse();
            // The repair defects are used twice: once to build the summary text and again as the
            // condition for the overlap-welding branch below.
            var badInfo = _repairService.GetRepairDefects(request.BarCode);
            var str = "";
            // Defects are grouped by type name, the positions of each group are joined, then split
            // and de-duplicated. Rows (A,"1"), (A,"2,1") and (B,"3") become "A：1,2；B：3；". Type
            // order follows first appearance in the list.
            foreach (var item in badInfo.GroupBy(x => x.defect_type_name).Select(x => new RepairDefectInfos { defect_type_name = x.Key, defect_position = string.Join(",", x.Select(j => j.defect_position)) }).ToList())
            {
                str += item.defect_type_name+"："+ string.Join(",",item.defect_position.Split(",").ToList().Distinct()) +"；";
            }
            response.BadInfomation = str;
            // The station data is the same nearest-station lookup that SerialLotEnter uses.
            response.StationData = _repairService.GetCellStation(request.BarCode);

            #region 功能扩展
            response.Vid = result.vid;


            //叠焊扩展
            if (Config.Profile == "telvofen")
            {
                var vid = result.vid;

                var repairDefects = badInfo;
                if (repairDefects.Count > 0 && !string.IsNullOrEmpty(vid))
                {
                    var dhQcVisits = _repairService.GetDhQcVisit(vid);
                    // A manual review record takes precedence. With none, each welding defect is
                    // appended as position, type and count; with one or more, only the first
                    // record's result is reported. If neither source has data, DHBadInfomation is
                    // not set.
                    if (dhQcVisits.Count == 0)
                    {
                        var qcData = _repairService.GetDhDefects(vid);
                        if (qcData.Count > 0)
                        {
                            foreach (var item in qcData)
                            {
                                response.DHBadInfomation += "位置：" + item.stringcode + ",类型：" + item.defectname + ",数量：" + item.defectnum + ";";
                            }
                        }
                    }
                    else
                    {
                        response.DHBadInfomation = "叠焊人工复判" + dhQcVisits.FirstOrDefault().result;
                    }
                }
            }

            //模块EL
            var zwgDefects = _repairService.getZWGBadInfo(request.BarCode);
            var fwgDefects = _repairService.getFWGBadInfo(request.BarCode);


            var zwgBadInfo = "";
            foreach (var item in zwgDefects.GroupBy(x => x.defect_type_name).Select(x => new RepairDefectInfos { defect_type_name = x.Key, defect_position = string.Join(",", x.Select(j => j.defect_position)) }).ToList())

            {
                zwgBadInfo += item.defect_type_name + "：" + string.Join(",", item.defect_position.Split(",").ToList().Distinct()) + "；";
            }
            response.ZWGBadInfo = zwgBadInfo;

            var fwgBadInfo = "";
            foreach (var item in fwgDefects.GroupBy(x => x.defect_type_name).Select(x => new RepairDefectInfos { defect_type_name = x.Key, defect_position = string.Join(",", x.Select(j => j.defect_position)) }).ToList())


            {
                fwgBadInfo += item.defect_type_name + "：" + string.Join(",", item.defect_position.Split(",").ToList().Distinct()) + "；";
            }
            response.FWGBadInfo = fwgBadInfo;

            // FinalTimes reflects the number of QEL history rows for the serial, formatted through
            // the localized template. With no rows it stays an empty string.
            var ELList = _componentProductionReportService.GetELInfor("QEL", "el_hist", false, request.BarCode, "SERIAL", false, "", "", "");
            response.FinalTimes = ELList.Length == 0 ? "" : Lang.标("第{0}次", ELList.Length.ToString());

            // Each log type is resolved to a picture path independently. A type with no stored
            // path leaves its PicUrl slot unset instead of failing the request.
            string[] LogTypes = new string[] { "QEL", "ZWG", "FWG" };
            response.PicUrl = new ImageType();
            foreach (var type in LogTypes)
            {
                string picurl = _repairService.GetELPicUrl(request.BarCode, type);

                if (!picurl.IsEmpty())
                {

                    // Each path segment is URL-encoded on its own so the "/" separators survive,
                    // and any "+" produced by the encoding is turned into "%20". The path is then
                    // given "/" via AssureStarts so it can follow host and port directly.
                    string urlPath = picurl.Split('/').Select(x => x.EncodeUrl().Replace("+", "%20")).ToArray().Join("/");
                    urlPath = Apewer.TextUtility.AssureStarts(urlPath, "/", true);//组成图片地址
                    // The FTP settings are re-read for every image type found. An empty table
                    // fails the whole request at this point, even though the defect summaries were
                    // already built.
                    List<dynamic> ftpSettings = _ielTestDataService.GetFtpSetting();

                    if (ftpSettings.Count == 0)
                    {
                        return Failure(Lang.标("未获取服务器配置数据，请检查FTPSetting表"));
                    }
                    var ftpip = "";
                    var port = "";
                    var httpPort = ftpSettings.Find(s => s.Sort == "ELHTTPPORT");
                    if (httpPort != null)
                    {
                        port = ":" + httpPort.Port;//图片端口
                    }
                    // Without an ELHTTPPORT row the URL carries no explicit port and the host
                    // comes from the type-specific row.
                    if (httpPort != null && httpPort.Address != "-")
                        ftpip = httpPort.Address;
                    else //未配置统一地址时，取对应类型的地址
                        ftpip = ftpSettings.Find(s => s.Sort == type).Address;

                    var picAddress = "http://" + ftpip + port + urlPath;

                    // The log type decides which ImageType property receives the link; types not
                    // listed here are ignored.
                    switch (type)
                    {
                        case "QEL":
                            response.PicUrl.QEL = picAddress;
                            break;
                        case "ZWG":
                            response.PicUrl.ZWG = picAddress;
                            break;
                        case "FWG":
                            response.PicUrl.FWG = picAddress;
                            break;
                    }
                }
            }
            #endregion
            return Success(response);
        }

        /// <summary>
        /// 获取串焊工序数据
        /// </summary>
        /// <param name="request">序列号</param>
        /// <returns></returns>
        [Route("api/repair/getCYHJInfo")]
        [HttpPost]
        public IActionResult GetCYHJInfo([FromBody] RepairAndReplaceRequest request)
        {
            // Mirrors GetSerialRepairAndReplaceInfo for string-welding data: the same serial
            // check, defect summary and image links, but without the profile branch or the front
            // and back EL summaries.
            if (request.BarCode.IsNull() || request.BarCode.IsEmpty())
            {
                return Failure(Lang.标("请输入组件序列号。"));
            }
            var result = _afterLaminationService.GetstaticInfo(request.BarCode);
            if (result == null)
                return Failure(Lang.标("【{0}】: 未找到此组件信息！", request.BarCode));
            var response = new RepairAndReplaceNewResponse();
            var badInfo = _repairService.GetCYHJDefects(request.BarCode);
            var str = "";
            foreach (var item in badInfo.GroupBy(x => x.defect_type_name).Select(x => new RepairDefectInfos { defect_type_name = x.Key, defect_position = string.Join(",", x.Select(j => j.defect_position)) }).ToList())
            {
                str += item.defect_type_name + "：" + string.Join(",", item.defect_position.Split(",").ToList().Distinct()) + "；";
            }
            response.BadInfomation = str;
            response.StationData = _repairService.GetCellStation(request.BarCode);

            #region 功能扩展
            response.Vid = result.vid;
            // There is no EL history lookup here, so FinalTimes is always empty.
            response.FinalTimes = string.Empty;
            // The two string-welding check upload types reuse the ZWG and FWG image slots of the
            // response. There is no QEL image.
            string[] LogTypes = new string[] { "CYHLCHECKZUPLOAD", "CYHLCHECKFUPLOAD" };
            response.PicUrl = new ImageType();
            foreach (var type in LogTypes)
            {
                string picurl = _repairService.GetELPicUrl(request.BarCode, type);

                // The URL is built from the FTP settings exactly as in
                // GetSerialRepairAndReplaceInfo, including the early failure when the settings
                // table is empty.
                if (!picurl.IsEmpty())
                {

                    string urlPath = picurl.Split('/').Select(x => x.EncodeUrl().Replace("+", "%20")).ToArray().Join("/");
                    urlPath = Apewer.TextUtility.AssureStarts(urlPath, "/", true);//组成图片地址
                    List<dynamic> ftpSettings = _ielTestDataService.GetFtpSetting();

                    if (ftpSettings.Count == 0)
                    {
                        return Failure(Lang.标("未获取服务器配置数据，请检查FTPSetting表"));
                    }
                    var ftpip = "";
                    var port = "";
                    var httpPort = ftpSettings.Find(s => s.Sort == "ELHTTPPORT");
                    if (httpPort != null)
                    {
                        port = ":" + httpPort.Port;//图片端口
                    }
                    if (httpPort != null && httpPort.Address != "-")
                        ftpip = httpPort.Address;
                    else //未配置统一地址时，取对应类型的地址
                        ftpip = ftpSettings.Find(s => s.Sort == type).Address;

                    var picAddress = "http://" + ftpip + port + urlPath;

                    switch (type)
                    {
                        case "CYHLCHECKZUPLOAD":
                            response.PicUrl.ZWG = picAddress;
                            break;
                        case "CYHLCHECKFUPLOAD":
                            response.PicUrl.FWG = picAddress;
                            break;
                    }
                }
            }
            #endregion
            return Success(response);
        }

        /// <summary>
        /// 换焊带单条模块输入
        /// </summary>
        /// <returns></returns>
        [Route("api/repair/getserialLotEnter")]
        [HttpPost]
        public IActionResult GetSerialLotEnter([FromBody] SerialLotEnterRequest request)
        {
            // Same lot-versus-serial split as SerialLotEnter, but the serial branch returns only
            // basic module info, with no pass history, defect, BOM or station data.
            var SerialNbr = request.Barcode;
            var islot = request.IsLot;
            DataInfoDetails datainfo = new DataInfoDetails();
            if (islot)//批号
            {
                var Nbr = _repairService.GetLotNbr(SerialNbr);
                if (Nbr == null || string.IsNullOrEmpty(Nbr.Orig_Batch_Nbr))
                {
                    return Failure(Lang.标("输入的批号不存在！"));
                }
                datainfo.BEDefectsLotList = _repairService.GetLotInfo(Nbr.Orig_Batch_Nbr);
                return Success(datainfo);
            }
            else
            { 
                #region 组件基本信息
                datainfo.DetailsInfo = _afterLaminationService.GetstaticInfo(SerialNbr);
                //如果入参是非组件序列码，则以错误返回
                if (datainfo.DetailsInfo == null)
                {
                    return Failure(Lang.标("【{0}】: 未找到此组件信息！", SerialNbr));
                }
                #endregion
                return Success(datainfo);
            }
        }

        /// <summary>
        /// 返修换片批次号输入
        /// </summary>
        /// <returns></returns>
        [Route("api/repair/lotEnter")]
        [HttpPost]
        public IActionResult LotNbrEnter(string LotNbr, int Number)
        {
            try
            {
                // The lot service signals a problem by returning a message and acceptance by
                // returning an empty string. No serial is passed here, so the check covers the lot
                // and quantity alone.
                string result = _repairService.GetLotInfo(LotNbr, Number, null);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("该批次符合条件可以替换！");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // On an exception the failure carries no message, unlike the lookup endpoints,
                // which return the localized generic text.
                return Failure();
            }

        }
        /// <summary>
        /// 返修换片操作
        /// </summary>
        /// <returns></returns>
        [Route("api/repair/repairEnter")]
        [HttpPost]
        public IActionResult RepairedEnter(RepairMode request)
        {
            // A replacement is accepted only when the module has mending defect rows. The first
            // row's UniqueId links the new visit record to that hold.
            List<dynamic> mendingInfo = _repairService.getMendingDefectsUniq(request.SerialNbr);
            if (mendingInfo == null || mendingInfo.Count == 0)
            {
                return Failure(Lang.标("未找到不良表扣留信息"));
            }
            // The lot check runs again with the serial included, so a lot accepted by LotNbrEnter
            // can still be rejected for this specific module.
            if (!string.IsNullOrEmpty(request.LotNbr))
            {
                string result = _repairService.GetLotInfo(request.LotNbr, request.Number, request.SerialNbr);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
            }
           

            #region 换片逻辑

            // The visit record logs the repair: MendingOperator comes from the request, while
            // Operator is the logged-in UserName from the base controller. The fixed status, visit
            // type and workstation values mark it as a mending visit.
            var visit = new qc_visit();
            {
                visit.create_date = DateTime.Now;
                visit.exterior_grade = ""; 
                visit.Mark = DateTime.Now.ToString("yyyy-MM-dd~hh:mm:ss~fff"); 
                visit.MendingOperator = request.Operator;
                visit.Operator = UserName;
                visit.schedule_nbr = request.ScheduleNbr; 
                visit.serial_nbr = request.SerialNbr;
                visit.serial_status = "G";
                visit.visit_type = "M";
                visit.wks_id = "MEND";
                visit.UniqueId = mendingInfo[0].UniqueId;
                visit.changeNumber = request.Number;
                visit.changeLot = request.LotNbr;
                visit.Mark = "返修换片：229";
            };
            List<qc_visit> qcVisits = new List<qc_visit>() { visit };
            // A lot number selects the replacement path, which also receives the lot and operator.
            // Without one, only the defect records are changed. Both calls use a non-empty
            // returned string to report failure.
            if (!string.IsNullOrEmpty(request.LotNbr))
            {
                string result = _repairService.ChangeRepair(request.LotNbr, UserName, request.SerialNbr, qcVisits);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
            }
            else
            {
                string result = _repairService.ChangeDefects(request.SerialNbr, qcVisits);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
            }
            return Success(Lang.标("返修成功"));
            #endregion




        }

        /// <summary>
        /// 正式返修业务录入
        /// </summary>
        /// <param name="requset"></param>
        /// <returns></returns>
        [Route("api/repair/repairInputZR")]
        [HttpPost]
        public IActionResult RepairInfoInputZR([FromBody] RepairInfoRequset requset)
        {

            // All validation and persistence is delegated to the service. A non-empty result is
            // returned as the failure message, and an empty one yields Success with an empty
            // string.
            string res = _repairService.RepairInfoInput(requset);
            if (!res.IsEmpty())
            {
                return Failure(res);
            }
            return Success("");

        }
    }
}
