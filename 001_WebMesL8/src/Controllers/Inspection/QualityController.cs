/*
 * Exposes HTTP endpoints for quality inspection of serial-numbered modules and pallets: reading
 * defect, EL image and quality trace data, recording defects, moving a module through hold,
 * rework, scrap, restore and release, and querying or updating inspection orders and their
 * pallets. Almost every action follows one shape. Where something changes, it reads the current
 * user from the base controller. It then calls a single IQualityControlService method and treats a
 * non-empty returned string as an error message and the out value or return value as the payload,
 * wrapping the outcome in Success or Failure. Exceptions are logged and turned into a fixed
 * failure text, except in the few actions that have no try block. The IV export alone uses the
 * report service and builds an .xls workbook in memory with NPOI.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.Util;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.Inspection
{
    /// <summary>
    /// With ApiController every action must use attribute routing, complex parameters such as
    /// AddDefectModel are bound from the request body by default, and an invalid model is answered
    /// with 400 before the action body runs. No route prefix is set on the class, so templates
    /// written with or without a leading slash all resolve from the site root.
    /// </summary>
    [ApiController]
    public class QualityController : BaseController
    {
        /// <summary>
        /// Receives every caught exception; each catch passes the exception and also writes its
        /// message and stack trace into the log text.
        /// </summary>
        private readonly ILogger<QualityController> _logger;
        /// <summary>
        /// Backs every endpoint except the IV export; most of its methods return an error string
        /// that is empty on success and deliver data through an out parameter.
        /// </summary>
        private readonly IQualityControlService _qualityControlService;
        /// <summary>
        /// Used only by GetELInfoDown to fetch IV test rows.
        /// </summary>
        private readonly IComponentProductionReportService _componentProductionReportService;

        /// <summary>
        /// Dependencies arrive through ASP.NET Core dependency injection and are stored without
        /// checks, so a missing registration fails when the container builds the controller.
        /// </summary>
        public QualityController(
            ILogger<QualityController> logger, 
            IQualityControlService qualityControlService,
            IComponentProductionReportService componentProductionReportService
            )
        { 
            _logger = logger;
            _qualityControlService = qualityControlService;
            _componentProductionReportService = componentProductionReportService;
        }

        /// <summary>
        /// 获取光衰分布图数据
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/quality/getDistribution")]
        public IActionResult GetDistribution(string serialNbr)
        {
            try
            {
                // GetCellColumn returns the list directly with no error string, so any list, even
                // an empty one, is sent as a success; only an exception leads to the no-data
                // failure below.
                List<object> resultList = _qualityControlService.GetCellColumn(serialNbr);
                return Success(resultList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            // Reached only after an exception has been logged.
            return Failure(Lang.KH2(20008, "暂无数据"));
        }

        /// <summary>
        /// 质量信息追溯
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/quality/getQualityInfo")]
        public IActionResult GetQualityDetail(string serialNbr)
        {
            try
            {
                // A non-empty message means failure, and returnModel is sent back only when that
                // message is null or empty.
                string checkOut = _qualityControlService.GetQualityDetail(serialNbr, out QualityControlReturnModel returnModel);
                return string.IsNullOrEmpty(checkOut) ? Success(returnModel) : Failure(checkOut);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(20008, "暂无数据"));
        }

        /// <summary>
        /// 质量信息追溯-追辅
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/quality/getQualityZFInfo")]
        public IActionResult GetQualityZFDetail(string serialNbr)
        {
            try
            {
                // Same contract as GetQualityDetail, but served by the service's ZF variant; both
                // fill a QualityControlReturnModel.
                string checkOut = _qualityControlService.GetQualityZFDetail(serialNbr, out QualityControlReturnModel returnModel);
                return string.IsNullOrEmpty(checkOut) ? Success(returnModel) : Failure(checkOut);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(20008, "暂无数据"));
        }

        /// <summary>
        /// 获取接线盒原因分析图
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/quality/getJXHPath")]
        public IActionResult GetJXHPath(string serialNbr)
        {
            try
            {
                // The returned string, despite its name, is the error message, and the picture
                // value comes back through picYYfx; a non-empty return means failure.
                string path = _qualityControlService.GetJXHPath(serialNbr, out string picYYfx);
                return !string.IsNullOrEmpty(path) ? Failure(path) : Success(picYYfx);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130646, "EL图片获取失败"));
        }

        [HttpGet]
        [Route("/api/quality/reloadDefect")]
        public IActionResult ReloadDefect(string serialNbr)
        {
            try
            {
                // The service fills detailList with the defect records of one serial number and
                // returns text when it cannot.
                string checkOut = _qualityControlService.ReloadDefect(serialNbr, out List<object> detailList);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    return Failure(checkOut);
                }
                else
                {
                    return Success(detailList);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            // This fallback text is a literal, not passed through Lang.KH2 as several other
            // messages in this controller are.
            return Failure("不良记录加载失败");
        }

        /// <summary>
        /// 添加不良
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/quality/addDefect")]
        public IActionResult AddDefect(AddDefectModel model)
        {
            try
            {
                // The acting user comes from the base controller and is handed to the service
                // together with the body model; an empty string payload marks success.
                string userName = UserName;
                string checkOut = _qualityControlService.AddDefect(model, userName);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    return Failure(checkOut);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("新增失败");
        }

        /// <summary>
        /// 修改状态为扣留
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/quality/doHold")]
        public IActionResult DoHold([FromQuery] string serialNbr)
        {
            try
            {
                // This state change takes the serial number from the query string even though the
                // verb is POST; the user name goes to the service and any refusal comes back as
                // text.
                string userName = UserName;
                string checkOut = _qualityControlService.DoHold(serialNbr, userName);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    return Failure(checkOut);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("扣留失败");
        }

        /// <summary>
        /// 修改状态为追辅
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/quality/doZF")]
        public IActionResult DoZF(AddZFModel model)
        {
            try
            {
                string userName = UserName;
                // Unlike the neighbouring state changes, this one takes a body model rather than a
                // bare serial number.
                string checkOut = _qualityControlService.DoZF(model, userName);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    return Failure(checkOut);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("扣留失败");
        }

        /// <summary>
        /// 更改状态为待返
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/quality/doPending")]
        public IActionResult DoPending([FromQuery] string serialNbr)
        {
            try
            {
                string userName = UserName;
                // Same pattern as DoHold: serial number from the query, user name from the base
                // controller, error text from the service.
                string checkOut = _qualityControlService.DoPending(serialNbr, userName);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    return Failure(checkOut);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("更改状态为待返失败");
        }

        /// <summary>
        /// 更改状态为已返
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/quality/doReworked")]
        public IActionResult DoReworked([FromQuery] string serialNbr)
        {
            try
            {
                string userName = UserName;
                // Same pattern as DoHold; the fallback message here goes through Lang.KH2.
                string checkOut = _qualityControlService.DoReworked(serialNbr, userName);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    return Failure(checkOut);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130654, "更改状态为已返失败"));
        }

        /// <summary>
        /// 报废
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/quality/doScrap")]
        public IActionResult DoScrap([FromQuery] string serialNbr)
        {
            try
            {
                string userName = UserName;
                // Same pattern as DoHold; the service decides the outcome and reports a refusal as
                // text.
                string checkOut = _qualityControlService.DoScrap(serialNbr, userName);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    return Failure(checkOut);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("报废失败");
        }

        /// <summary>
        /// 报废恢复
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/quality/restore")]
        public IActionResult DoRestore([FromQuery] string serialNbr)
        {
            try
            {
                string userName = UserName;
                // Same pattern as DoScrap, calling the service's restore method.
                string checkOut = _qualityControlService.DoRestore(serialNbr, userName);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    return Failure(checkOut);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("报废恢复失败");
        }

        /// <summary>
        /// 释放
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/quality/doRelease")]
        public IActionResult DoRelease(QualityReleaseModel model)
        {
            try
            {
                string userName = UserName;
                // Release takes a QualityReleaseModel body; the empty-string-means-success rule is
                // the same.
                string checkOut = _qualityControlService.DoRelease(model, userName);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    return Failure(checkOut);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("释放失败");
        }

        /// <summary>
        /// 获取EL图片地址
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/quality/getElPath")]
        public IActionResult GetElPath(string serialNbr)
        {
            try
            {
                // The service returns error text, and elPath is the payload only when that text is
                // empty.
                string checkOut = _qualityControlService.GetElPath(serialNbr, out string elPath);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    return Failure(checkOut);
                }
                else
                {
                    return Success(elPath);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130646, "EL图片获取失败"));
        }


        /// <summary>
        /// 根据pallet_nbr获取详细信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("/api/quality/getPalletDetailbyPalletnbr")]
        public IActionResult getPalletDetailbyPalletnbr([FromBody] PalletPullQueryModel model)
        {
            try
            {
                // A null or empty pallets value is rejected before any trimming, since Trim on
                // null would throw.
                if (string.IsNullOrEmpty(model.pallets) )
                {
                   
                    return Failure(Lang.KH2(130650, "托盘号不能为空"));
                }
                // Turns the pasted list into the separator form the service receives: Trim drops
                // outer whitespace, carriage returns are removed, and each newline becomes ','.
                // For example "P1\r\nP2\n" trims to "P1\r\nP2", loses the carriage return to give
                // "P1\nP2", and ends as "P1','P2".
                model.pallets = model.pallets.Trim().Replace("\r", "").Replace("\n", "','");
                string checkOut = _qualityControlService.getPalletDetailbyPalletnbr(model.pallets, out List<object> list);
                if (!string.IsNullOrEmpty(checkOut))
                {
                    
                    return Failure(checkOut);
                }
                else
                {
                    return Success(list);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130656, "查询失败"));
        }

        /// <summary>
        /// 根据pallet_nbr获取托盘列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("/api/quality/getPalletListbyPalletnbr")]
        public IActionResult getPalletListbyPalletnbr([FromBody] PalletPullQueryModel model)
        {
            try
            {
                // Unlike getPalletDetailbyPalletnbr, the pallet text is passed untouched, together
                // with the user name, and the service returns the list directly.
                if (string.IsNullOrEmpty(model.pallets))
                {

                    return Failure(Lang.KH2(130650, "托盘号不能为空"));
                }
                string userName = UserName;
                List<object> resultList = _qualityControlService.getPalletListbyPalletnbr(model.pallets, userName);
                return Success(resultList);

               
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // This action answers with Failure built from the exception object itself rather
                // than a fixed message, and every path returns inside the try or catch.
                return Failure(ex);
            }

            
        }



        /// <summary>
        /// 根据报检单号获取托盘列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("/api/quality/getPalletListbyChecknbr")]
        public IActionResult getPalletListbyChecknbr([FromBody] PalletPullQueryModel model)
        {
            try
            {

                // checknbr is not checked here, so the service's handling of a null or empty
                // number decides the response.
                string checkOut = _qualityControlService.getPalletListbyChecknbr(model.checknbr ,out List<object> list);
                if (!string.IsNullOrEmpty(checkOut))
                {

                    return Failure(checkOut);
                }
                else
                {
                    return Success(list);
                }
               
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130656, "查询失败"));
        }



        /// <summary>
        /// 根据日期获取报检单号列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("/api/quality/getChecknbrList")]
        public IActionResult getChecknbrList([FromBody] PalletPullQueryModel model)
        {
            try
            {

                // begindate and enddate are passed exactly as received; any parsing or range check
                // happens in the service.
                string checkOut = _qualityControlService.getChecknbrList(model.begindate, model.enddate, out List<object> list);
                if (!string.IsNullOrEmpty(checkOut))
                {

                    return Failure(checkOut);
                }
                else
                {
                    return Success(list);
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure("查询失败");
        }


        /// <summary>
        /// 获取报检单号
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("/api/quality/getChecknbrOption")]
        public IActionResult GetCheckNumber()
        {
            try
            {
                // Takes no input; the service returns the option list directly and only an
                // exception leads to the failure.
                List<object> list = _qualityControlService.GetCheckNumber();
                    return Success(list);
                
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("查询失败");
        }

        /// <summary>
        /// 报检单正项
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("/api/quality/getPalletListbyChecknbrforSH")]
        public IActionResult getPalletListbyChecknbrforSH([FromBody] PalletPullQueryModel model)
        {
            try {
                
                // The service fills list with dynamic rows for the pallets of one inspection
                // order. Each row is read for pallet_station, pallet_qty, check_status and
                // create_date through runtime binding, so a missing member throws and ends in the
                // catch.
                string checkOut = _qualityControlService.getPalletListbyChecknbrforSH(model.checknbr, out List<object> list);
                if (!string.IsNullOrEmpty(checkOut))
                {

                    return Failure(checkOut);
                }
                // pallet_qty counts only pallets at station 20, while pallet_qty_zf and
                // pallet_qty_df both count every pallet, so those two always end equal.
                int pallet_qty = 0;
                int pallet_qty_zf = 0;
                int pallet_qty_df = 0;
                // Pallets at station 20 go to cjList and all others to djlist.
                List<object> cjList = new List<object>();
                List<object> djlist = new List<object>();
              
                
                // Example: rows at stations 20, 20 and 30 with quantities 10, 5 and 8 give
                // pallet_qty 15 and both other totals 23, with two rows in cjList and one in
                // djlist.
                foreach(dynamic item in list)
                {
                    if(item.pallet_station==20)
                    {
                        cjList.Add(item);
                        pallet_qty += item.pallet_qty;
                        pallet_qty_zf += item.pallet_qty;
                        pallet_qty_df += item.pallet_qty;
                    }
                    else
                    {
                     
                        djlist.Add(item);
                        pallet_qty_zf += item.pallet_qty;
                        pallet_qty_df += item.pallet_qty;
                    }
                }


                // Status and creation date come from the first row only; if the service returns an
                // empty list without error text, list[0] throws and the catch returns the query
                // failure.
                var checkstautus = ((dynamic)list[0]).check_status;
                int pallet_Qty = pallet_qty;
                int pallet_Qty_zf = pallet_qty_zf;
                int pallet_Qty_df = pallet_qty_df;
                var create_date = ((dynamic)list[0]).create_date;
                var checknbr = model.checknbr;
                // These anonymous property names become the JSON names the client reads, so
                // renaming one changes the response shape.
                var detailinfo = new
                {
                    checkstaus = checkstautus,
                    quantitytotal = pallet_Qty,
                    quantityPlus = pallet_Qty_zf,
                    quantityMinus = pallet_Qty_df,
                    createdate = create_date,
                    nbr= checknbr
                };
                // The summary and both pallet lists travel together in one PalletCheckSHModel.
                var totalCountInfo = new PalletCheckSHModel();
                totalCountInfo.detailinfo = detailinfo;
                totalCountInfo.cjList = cjList;
                totalCountInfo.djList = djlist;
                return Success(totalCountInfo);
            
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130656, "查询失败"));
        }


        /// <summary>
        /// 获取详细单号信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("/api/quality/getPalletDetailbyPforSH")]
        public IActionResult getPalletDetailbyPforSH([FromBody] PalletPullQueryModel model)
        {
            try
            {
                // The order number is required here, unlike in getPalletListbyChecknbr.
                if (string.IsNullOrEmpty(model.checknbr))
                {

                    return Failure(Lang.KH2(50613, "报检单号不能为空"));
                }
                string checkOut = _qualityControlService.getPalletDetailbyPforSH(model.checknbr, out List<object> list);
                if (!string.IsNullOrEmpty(checkOut))
                {

                    return Failure(checkOut);
                }
                else
                {
                    return Success(list);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130656, "查询失败"));
        }


        /// <summary>
        /// 报检单保存状态,正项、待返
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("/api/quality/UpdateCheckstatus")]
        public IActionResult UpdateCheckstatus([FromBody] PalletPullQueryModel model)
        {
            try
            {
                if (string.IsNullOrEmpty(model.type))
                {

                    return Failure(Lang.KH2(130647, "type不能为空"));
                }
                // Here commas separate pallets, not newlines: carriage returns are removed and
                // each comma becomes ','. The raw pallets text is passed as well, so the service
                // gets both forms. model.pallets is not checked for null, so a missing value
                // throws and ends in the failure below.
                string pallets = model.pallets.Trim().Replace("\r", "").Replace(",", "','");
                string userName = UserName;
                string checkOut = _qualityControlService.UpdateCheckstatus(model.type, model.checknbr, pallets, userName, model.pallets);
                if (!string.IsNullOrEmpty(checkOut))
                {

                    return Failure(checkOut);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130656, "查询失败"));
        }

        /// <summary>
        /// Builds the IV test data for the given serials and time range as an .xls attachment. Any
        /// exception is swallowed without a log entry and answered with 204 No Content.
        /// </summary>
        [HttpPost]
        [Route("api/quality/IVReportDown")]
        public HttpResponseMessage GetELInfoDown(GetELReportModel model)
        {
            try
            {
                // Serial numbers arrive comma-separated; carriage returns are removed and each
                // comma becomes ','.
                model.inputSerials = model.inputSerials.Trim().Replace("\r", "").Replace(",", "','");
                // The directory name is the application base directory plus IV_ and today's date;
                // it is created when absent.
                string path = AppDomain.CurrentDomain.BaseDirectory + "IV_" + DateTime.Now.ToString("yyyy-MM-dd");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The flags and the CHKNBR literal are positional arguments of GetIVInfo; the
                // dynamic rows it returns are mapped onto IVData by ConvertDynamicToDto.
                var outList = this._componentProductionReportService.GetIVInfo(false, model.inputSerials, "CHKNBR", false, false, model.startTime, model.endTime, model.elType);
                var resultList = new BaseService<IVData>().ConvertDynamicToDto(outList);
                // HSSFWorkbook writes the binary .xls format, matching the file name set at the
                // end.
                var workbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
                NPOI.SS.UserModel.ISheet sheetNPOI1 = workbook.CreateSheet("IV数据");
                var headerStyleNPOI = workbook.CreateCellStyle();
                // Going by use rather than name, rightStyleNPOI (bold, filled, bordered, centered)
                // styles the header row, and headerStyleNPOI (bordered, centered) styles every
                // data cell.
                var rightStyleNPOI = workbook.CreateCellStyle();
               
                rightStyleNPOI.FillForegroundColor = 57;
                rightStyleNPOI.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                NPOI.HSSF.UserModel.HSSFFont RightFontNPOI = (NPOI.HSSF.UserModel.HSSFFont)workbook.CreateFont();
                RightFontNPOI.FontHeightInPoints = 11;
                RightFontNPOI.FontName = "Arial";
                RightFontNPOI.IsBold = true;
                
                //字体加粗
                rightStyleNPOI.SetFont(RightFontNPOI);
                rightStyleNPOI.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                rightStyleNPOI.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                rightStyleNPOI.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                rightStyleNPOI.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;

                headerStyleNPOI.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                headerStyleNPOI.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                headerStyleNPOI.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                headerStyleNPOI.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;

                headerStyleNPOI.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                rightStyleNPOI.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                NPOI.SS.UserModel.ISheet sheetNPOI = null;
                  
                
                // Sheet 0 is the sheet created above, so sheetNPOI and sheetNPOI1 refer to the
                // same sheet.
                sheetNPOI = (NPOI.HSSF.UserModel.HSSFSheet)workbook.GetSheetAt(0);
             
                NPOI.SS.UserModel.IRow rowNPOI = null;
                // The order of these sixteen headings must match the cell indexes 0 to 15 filled
                // for each row below.
                var heads = new List<string> {
                    "组件序列号","托盘号","报检单号","柜号","站点", "测试时间","PMAX","IPM","VPM","ISC","VOC","FF",
                    "订单号","EL等级","组件等级","组件温度"
                };
                // Column width is in 1/256 of a character, so 50 * 100 = 5000 is about 19.5
                // characters; the loop starts at 1, so the serial number column keeps the default
                // width.
                for (int columnIndex = 1; columnIndex < heads.Count; columnIndex++)
                {
                    sheetNPOI.SetColumnWidth(columnIndex, 50 * 100);
                }


                // The header row is created at the new sheet's current last row index, ahead of
                // all data.
                int rowIndexNPOI = sheetNPOI.LastRowNum;
                rowNPOI = sheetNPOI.CreateRow(rowIndexNPOI);
                //設置表頭標題
                for (int i = 0; i < heads.Count; i++)
                {
                    rowNPOI.CreateCell(i).SetCellValue(heads[i]);
                    rowNPOI.GetCell(i).CellStyle = rightStyleNPOI;
                }

                foreach (IVData ivData in resultList)
                {
                    // Each data row goes one below the current last row, so rows keep the order of
                    // resultList.
                    int rowIndex = sheetNPOI.LastRowNum + 1;

                    rowNPOI = sheetNPOI.CreateRow(rowIndex);
                    rowNPOI.CreateCell(0).SetCellValue(ivData.serial_nbr);
                    rowNPOI.GetCell(0).CellStyle = headerStyleNPOI;

                    rowNPOI.CreateCell(1).SetCellValue(ivData.pallet_nbr);
                    rowNPOI.GetCell(1).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(2).SetCellValue(ivData.check_nbr);
                    rowNPOI.GetCell(2).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(3).SetCellValue(ivData.container_nbr);
                    rowNPOI.GetCell(3).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(4).SetCellValue(ivData.wks_id);
                    rowNPOI.GetCell(4).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(5).SetCellValue(ivData.wks_visit_date);
                    rowNPOI.GetCell(5).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(6).SetCellValue(ivData.pmax);
                    rowNPOI.GetCell(6).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(7).SetCellValue(ivData.ipm);
                    rowNPOI.GetCell(7).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(8).SetCellValue(ivData.vpm);
                    rowNPOI.GetCell(8).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(9).SetCellValue(ivData.isc);
                    rowNPOI.GetCell(9).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(10).SetCellValue(ivData.voc);
                    rowNPOI.GetCell(10).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(11).SetCellValue(ivData.ff);
                    rowNPOI.GetCell(11).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(12).SetCellValue(ivData.sale_order);
                    rowNPOI.GetCell(12).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(13).SetCellValue(ivData.el_grade);
                    rowNPOI.GetCell(13).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(14).SetCellValue(ivData.final_grade);
                    rowNPOI.GetCell(14).CellStyle = headerStyleNPOI;
                    rowNPOI.CreateCell(15).SetCellValue(ivData.surf_temp);
                    rowNPOI.GetCell(15).CellStyle = headerStyleNPOI;
                }
                // Rewinding to position 0 lets StreamContent read the whole workbook from the
                // start; the stream is handed to the response content rather than disposed here.
                MemoryStream ms = new MemoryStream();
                workbook.Write(ms);
                ms.Flush();
                ms.Position = 0;
                HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK);
                result.Content = new StreamContent(ms);
                result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = "IV数据.xls" };
                return result;
            }
            catch (Exception)
            {

            }

            return new HttpResponseMessage(HttpStatusCode.NoContent);
        }



        /// <summary>
        /// 导入Excel批量不良录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Route("/api/quality/insertBunchDefects")]
        [HttpPost]
        public IActionResult InsertBunchDefects(BunchDefectSubmitModel model)
        {
            try
            {
                string userName = UserName;
                // The user name is stored on the model itself, because the service takes only the
                // model.
                model.UserName = userName;
                string checkOut = _qualityControlService.InsertBunchDefects(model);
                // On success a confirmation message is sent with no payload.
                return !string.IsNullOrEmpty(checkOut) ? Failure(checkOut) : Success(null, "串不良录入完成");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                // Here the raw exception message is returned to the caller.
                return Failure(e.Message);
            }
        }


        /// <summary>
        /// 检查序列号是否存在
        /// </summary>
        /// <param name="sn">序列号</param>
        /// <returns></returns>
        [Route("api/option/checkSnIsExist")]
        [HttpGet]
        public IActionResult CheckSnIsExist(string sn)
        {
            try
            {
                
                // The service assigns cellQty through its out parameter, so the instance created
                // here is replaced before it is returned.
                config_Cell_qty cellQty = new config_Cell_qty();
                string checkOut = _qualityControlService.CheckSnIsExist(sn, out cellQty);
                if (!string.IsNullOrEmpty(checkOut))
                {

                    return Failure(checkOut);
                }
                else
                {
                   
                    return Success(cellQty);
                }
             }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("序列号电池片横纵比校验异常，请联系管理员查询日志");
        }

        /// <summary>
        /// 导入Excel批量不良录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Route("api/quality/defectInput")]
        [HttpPost]
        public IActionResult DefectInput([FromBody] DefectInputModlel model)
        {
            // Collects one message per serial number; the response is always Success, and callers
            // learn about individual failures only from these texts.
            var resultInfos = new List<string>();
            var sn = "";
            try
            {
                foreach (var detail in model.list)
                {
                    // sn records the current item so the abort message can name the serial that
                    // was being processed when an exception occurred.
                    sn = detail.SN;
                    var checkout = "";
                    detail.UserName = UserName;
                    // The Config.Profile value chooses the import path: the two named profiles use
                    // the no-batch variant, and every other profile uses DefectInput.
                    if (Config.Profile == "衡水英利" || Config.Profile == "测试")
                    {
                        //无批次不良导入
                        checkout = _qualityControlService.DefectInputNoBatch(detail);
                    }
                    else
                        checkout = _qualityControlService.DefectInput(detail);
                
                    if (string.IsNullOrEmpty(checkout))
                    {
                        resultInfos.Add("序列号【" + detail.SN + "】不良数据导入成功");
                    }
                    else
                    {
                        resultInfos.Add("序列号【" + detail.SN + "】不良数据失败："+ checkout);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                // An exception stops the loop; items already imported stay imported, and their
                // messages are returned together with this abort notice.
                resultInfos.Add("序列号" + sn + "不良数据插入异常，导入已中断，请联系管理员查询日志");
            }
            return Success(resultInfos);
        }

        /// <summary>
        /// 导入正向二维码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Route("api/quality/qrCodeInput")]
        [HttpPost]
        public IActionResult qrInput([FromBody]QrCodeInputModle model)
        {
            var resultInfos = new List<string>();
            try
            {
                // An empty qrdata yields a Success carrying only a prompt message, not a Failure;
                // a null qrdata throws and ends in the catch.
                if (model.qrdata.Length == 0)
                {
                    resultInfos.Add(Lang.KH2(20713, "请先导入二维码信息"));
                }
                else
                {
                    string checkout = "";
                    var userName = UserName;
                    checkout = _qualityControlService.QrCodeInsert(model, userName);
                        
                    if (!string.IsNullOrEmpty(checkout))
                    {
                        return Failure(checkout);
                    }
                    else
                    {
                        // On success the submitted model is echoed back.
                        return Success(model);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                resultInfos.Add(Lang.KH2(130020, "二维码插入异常，导入已中断，请联系管理员查询日志"));
            }
            return Success(resultInfos);
        }

        /// <summary>
        /// 查询所有正向二维码信息
        /// </summary>
        /// <returns></returns>
        [Route("api/quality/getqrCodeList")]
        [HttpPost]
        public IActionResult getQrList()
        {

            // This action and getDefectByDefectTypeName have no try block, so a service exception
            // reaches the framework's own error handling.
            var resultInfos = _qualityControlService.GetQrCodeList();
        
            return Success(resultInfos);
        }


        /// <summary>
        /// 根据不良类型查询不良
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [Route("api/quality/getDefectByDefectTypeName")]
        [HttpGet]
        public IActionResult getDefectByDefectTypeName(string code)
        {

            var resultInfos = _qualityControlService.getDefectByDefectTypeName(code);
            // An empty result is reported as a failure rather than as an empty success list.
            if (resultInfos.Count > 0)
                return Success(resultInfos);
            return Failure(Lang.KH2(130655, "查询不到该不良类型"));
        }

        /// <summary>
        /// 串的单独录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Route("/api/quality/insertStringRepair")]
        [HttpPost]
        public IActionResult insertStringRepair([FromBody] StringRepairModel model)
        {
            try
            {
                string userName = UserName;
                // As in InsertBunchDefects, the user name is set on the model because the service
                // takes only the model.
                model.UserName = userName;
                string checkOut = _qualityControlService.insertStringRepair(model);
                return !string.IsNullOrEmpty(checkOut) ? Failure(checkOut) : Success(null, Lang.KH2(130659, "串不良录入完成"));
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                return Failure(e.Message);
            }
        }

    }
}
