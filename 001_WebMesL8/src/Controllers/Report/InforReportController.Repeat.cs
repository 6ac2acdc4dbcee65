/*
 * Exposes HTTP endpoints that check request input, pass it to the component production report
 * service and wrap the outcome with the base controller's Success or Failure. The plant import
 * endpoint reads an uploaded Excel sheet row by row into oem_assembly_control entities, stamps
 * each with the current user and time, and saves the whole list in one call. The listing endpoint
 * loads all saved rows for a plant and pages them in memory. The fragment endpoints derive a
 * fragment rate and yield from loss counts before saving, and most write endpoints treat a
 * non-empty string from the service as an error message.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Application.Services.IService.IReport.AssembivaluatioService;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.ViewModel.Report.Assemble;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.core;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Util;

namespace WebMes_L8.Controllers.Report
{
    [ApiController]
    public class InforReportController : BaseController
    {
        /// <summary>
        /// Used only by ImportPlant, to record any exception raised while parsing or saving an
        /// upload.
        /// </summary>
        private readonly ILogger<InforReportController> _logger;
        /// <summary>
        /// Every endpoint in this controller delegates its data access and persistence to this
        /// service.
        /// </summary>
        private readonly IComponentProductionReportService _componentProductionReportService;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// All three dependencies come from dependency injection and are kept for the controller's
        /// lifetime.
        /// </summary>
        public InforReportController(
            ILogger<InforReportController> logger,
            IUnitOfWork unitOfWork,
            IComponentProductionReportService componentProductionReportService
            )
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _componentProductionReportService = componentProductionReportService;
        }

        /// <summary>
        /// 获取异常导入代工类型
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/import/getPlantList")]
        public IActionResult getPlantList()
        {
            // The service result is returned as is, with no filtering or paging.
            var data = _componentProductionReportService.GetList();
            return Success(data);
        }

        /// <summary>
        /// 代工厂异常导入
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/import/importPlant")]
        public IActionResult ImportPlant()
        {
            // The value comes from the multipart form field plantId; a missing field gives empty
            // StringValues, which converts to a null or empty string and is rejected below.
            var plantId = HttpContext.Request.Form["plantId"];
            if (string.IsNullOrEmpty(plantId))
            {

                return Failure(Lang.KH2(130750, "请选择代工厂"));
            }


            try
            {

                // Only the first uploaded file is read; any further files in the same request are
                // ignored.
                var file = HttpContext.Request.Form.Files[0];
                if (file == null)
                {

                    return Failure(Lang.KH2(130609, "上传文件不存在"));
                }
                // The limit is 8 * 1024 * 1024 = 8,388,608 bytes, and a file of exactly that size
                // is still accepted.
                if (file.Length > 8 * 1024 * 1024)
                {

                    return Failure(Lang.KH2(130610, "上传文件大小不能超过8M"));
                }
                // The extension comes from the file name in the Content-Disposition header, with
                // surrounding quotes trimmed and lowercased, so "Data.XLSX" passes; only the name
                // is checked, not the file content.
                var contentDisposition = ContentDispositionHeaderValue.Parse(file.ContentDisposition);
                var fileExtension = Path.GetExtension(contentDisposition.FileName.Trim('"')).ToLowerInvariant();
                if (fileExtension != ".xls" && fileExtension != ".xlsx")
                {
                    return Failure(Lang.KH2(130611, "上传文件格式不正确"));
                }
                // The upload is buffered in memory so EPPlus can open it as a workbook.
                var stream = new MemoryStream();
                file.CopyTo(stream);
                ExcelPackage excelPackage = new ExcelPackage(stream);
                ExcelPackage.LicenseContext = LicenseContext.Commercial;//基于ExcelPackage添加LicenseContext
                // Only the first worksheet is read; other sheets in the workbook are ignored.
                ExcelWorksheet workSheet = excelPackage.Workbook.Worksheets.First();

                // Dimension.End is the bottom-right used cell, so rowCount is the last row holding
                // any value.
                var rowCount = workSheet.Dimension.End.Row;     //获取Excel文件的行数列数
                var columnCount = workSheet.Dimension.End.Column;

                List<oem_assembly_control> oemAssemblyControlList = new List<oem_assembly_control>();
                //获取代工数据
                // 从第二行开始获取数据
                for (var row = 2; row <= rowCount; row++)
                {
                    // Rows with an empty serial number in column A are skipped rather than ending
                    // the loop, so gaps in the sheet do not stop later rows from being read.
                    if (workSheet.Cells[row, 1].Value != null)
                    {
                        //组件序列号
                        oem_assembly_control entity = new oem_assembly_control();
                        // Columns A to F map in order to serial number, final grade, comments,
                        // defect location, defect detail and confirming user; an empty cell gives
                        // null, and any other cell value is stored as its ToString text, so a
                        // numeric serial number is stored in its default string form.
                        entity.serial_nbr = workSheet.Cells[row, 1].Value == null ? null : workSheet.Cells[row, 1].Value.ToString();
                        entity.final_grade = workSheet.Cells[row, 2].Value == null ? null : workSheet.Cells[row, 2].Value.ToString();
                        entity.commonts = workSheet.Cells[row, 3].Value == null ? null : workSheet.Cells[row, 3].Value.ToString();
                        entity.defect_location = workSheet.Cells[row, 4].Value == null ? null : workSheet.Cells[row, 4].Value.ToString();
                        entity.defect_detail = workSheet.Cells[row, 5].Value == null ? null : workSheet.Cells[row, 5].Value.ToString();
                        entity.confirm_user = workSheet.Cells[row, 6].Value == null ? null : workSheet.Cells[row, 6].Value.ToString();
                        // Both machine_name and create_user are set to the logged-in user name,
                        // and visit_type is always "H" for rows imported here.
                        entity.machine_name = this.UserName;
                        entity.plant_id = plantId;
                        // Server local time; GetPlantImport sorts on this value to put the newest
                        // rows first.
                        entity.create_date = DateTime.Now;
                        entity.visit_type = "H";
                        entity.create_user = this.UserName;
                        oemAssemblyControlList.Add(entity);
                    }

                }
                // The whole list goes to the service in one call; a sheet with only a header row
                // still sends an empty list.
                var boll = _componentProductionReportService.SaveData(oemAssemblyControlList);
                stream.Flush();  // Flush the buffer of the Stream data  
                // A false result from the service is reported as a save failure.
                if (boll)
                {
                    return Success(boll);
                }
                else
                {
                    return Failure(Lang.KH2(132011, "保存失败"));
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading the form, parsing the workbook or saving is logged
                // with its message and then returned as a failure.
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }


        /// <summary>
        /// 获取已经导入的数据
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/import/getPlantImport")]
        public IActionResult GetPlantImport(PlatModle mode)
        {
            // A plant must be chosen before its imported rows can be listed.
            if (string.IsNullOrEmpty(mode.plant_id))
            {
                return Failure(Lang.KH2(130750, "请选择代工厂"));
            }
            PageItem<oem_assembly_control> pageItem = new PageItem<oem_assembly_control>();
            // All rows for the plant are fetched and then counted and paged in memory, so Total is
            // the full count, not the size of one page.
            var data = _componentProductionReportService.DataList(mode.plant_id);
            pageItem.Page = mode.Page;
            pageItem.PageSize = mode.PageSize;
            pageItem.Total = data.Count();
            // Rows are ordered newest first, then paged; for example Page 3 with PageSize 20 skips
            // 40 rows and returns rows 41 to 60.
            pageItem.DataList = data.OrderByDescending(s => s.create_date).Skip((mode.Page - 1) * mode.PageSize).Take(mode.PageSize).ToList();
            return Success(pageItem);
        }


        /// <summary>
        /// 代工厂四大信息录入
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/import/PlantInfoImport")]
        public IActionResult PullOEMAssemblyElInfo(OEPullElinfo mode)
        {
            // Only the first validation error message is returned, even when several rules fail.
            var validate = new OEPullElinfoValidator().Validate(mode);
            if (!validate.IsValid)
            {
                return Failure(validate.Errors[0].ErrorMessage);
            }
            var UserNam = UserName;
            // The service returns a non-empty string to report an error and a null or empty string
            // on success.
            var result = _componentProductionReportService.AddOEMAssemblyElInfo(mode.panltId, mode.elPicPath, UserNam, mode.asm);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }

            return Success(Lang.KH2(130751, "数据录入成功"));
        }

        #region 电子数据查询
        /// <summary>
        /// 电子数据查询
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/dianziDataQueryNew/dianziDataQuery")]
        public IActionResult DianziDataQuery(DianziModel mode)
        {
            // A serial number is required; no other field of the model is used here.
            if (string.IsNullOrEmpty(mode.SerialNum))
            {
                return Failure(Lang.KH2(132075, "请输入序列号"));
            }

            // The serial number is passed unchanged, with no trimming.
            var model = _componentProductionReportService.GetSerialCard(mode.SerialNum);

            return Success(model);
        }
        #endregion

        #region EL和IV测试数据接口
        [HttpPost]
        [Route("api/dianziDataQueryNew/elivtestdata")]
        public IActionResult ELIVTestData(DianziModel mode)
        {
            if (string.IsNullOrEmpty(mode.SerialNum))
            {
                return Failure(Lang.KH2(132075, "请输入序列号"));
            }
            // Same serial number check as the electronic data query; the service result is
            // returned as is.
            var model = _componentProductionReportService.GetSerialData(mode.SerialNum);
            return Success(model);
        }
        #endregion

        #region 查询图片接口（查询全部）
        [HttpPost]
        [Route("api/dianziDataQueryNew/queryAllImage")]
        public IActionResult QueryAllImage(DianziModel mode)
        {
            // The POST form delegates to the GET overload; a null body passes a null serial
            // number, and neither overload checks for an empty one, unlike the other lookup
            // endpoints.
            return QueryAllImage(mode?.SerialNum);

        }

        [HttpGet]
        [Route("api/dianziDataQueryNew/queryAllImage")]
        public IActionResult QueryAllImage(string serialNum)
        {
            // The serial number comes from the query string on GET requests, or from the POST
            // overload above.
            var model = _componentProductionReportService.QueryAllImage(serialNum);
            return Success(model);
        }

        #endregion
        #region 查询图片接口（sql1-sql9)
        [HttpPost]
        [Route("api/dianziDataQueryNew/ImageQuery")]
        public IActionResult ImageQuery(DianziModel mode)
        {
            if (string.IsNullOrEmpty(mode.SerialNum))
            {
                return Failure(Lang.KH2(132075, "请输入序列号"));
            }
            // ProcessCode is passed through unchecked and may be null.
            var data = _componentProductionReportService.QueryImageSql(mode.SerialNum, mode.ProcessCode);
            return Success(data);

        }
        #endregion

        #region 计算数量及比例插入到蜂窗数据
        [HttpPost]
        [Route("api/fragment/addData")]
        public IActionResult AddFragmentData(AddFragmentModel model)
        {
            try
            {
                // The checks run in order, and the first one that fails decides the message;
                // ShiftType must be positive, while zero is allowed for laminated capacity and
                // cell cost.
                if (string.IsNullOrEmpty(model.StatisticsDate))
                {
                    return Failure("统计日期不能为空");
                }
                if (string.IsNullOrEmpty(model.AreaCode))
                {
                    return Failure("车间不能为空，请选择");
                }
                if (string.IsNullOrEmpty(model.LineId))
                {
                    return Failure("产线不能为空，请选择");
                }
                if (model.ShiftType <= 0)
                {
                    return Failure("班次数据异常，请重新选择班次");
                }
                if (model.LaminatedCapacity < 0)
                {
                    return Failure("叠层产能数量不能小于0");
                }
                if (model.CellCost < 0)
                {
                    return Failure("电池片消耗数不能小于0");
                }
                // The rate is reset first so that a zero input quantity gives a rate of 0 and a
                // yield of 1, with no division by zero.
                model.FragmentRate = 0;
                if (model.InputQuantity != 0)
                {
                    // The four losses are summed, divided by the input quantity and rounded to 4
                    // decimals; for example losses 3, 2, 1 and 4 with input 400 give 10 / 400 =
                    // 0.025, so Yield becomes 0.975.
                    model.FragmentRate = decimal.Parse(Math.Round((model.MachineLoss + model.StringLoss + model.FoldLoss + model.ArtificialLoss) / model.InputQuantity, 4).ToString());
                }
                // The target arrives as a percentage and is stored as a fraction, so 98 becomes
                // 0.98.
                model.TargetRate = model.TargetRate / 100;
                model.Yield = 1 - model.FragmentRate;
                string result = _componentProductionReportService.AddFragmentDataJX(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                // Success carries an empty string, since the service reports only errors.
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 修改蜂窗数据
        [HttpPost]
        [Route("api/fragment/editData")]
        public IActionResult EditFragmentData(AddFragmentModel model)
        {
            try
            {
                // Same validation order and messages as AddFragmentData, so both forms reject the
                // same input.
                if (string.IsNullOrEmpty(model.StatisticsDate))
                {
                    return Failure("统计日期不能为空");
                }
                if (string.IsNullOrEmpty(model.AreaCode))
                {
                    return Failure("车间不能为空，请选择");
                }
                if (string.IsNullOrEmpty(model.LineId))
                {
                    return Failure("产线不能为空，请选择");
                }
                if (model.ShiftType <= 0)
                {
                    return Failure("班次数据异常，请重新选择班次");
                }
                if (model.LaminatedCapacity < 0)
                {
                    return Failure("叠层产能数量不能小于0");
                }
                if (model.CellCost < 0)
                {
                    return Failure("电池片消耗数不能小于0");
                }

                model.FragmentRate = 0;
                if (model.InputQuantity != 0)
                {
                    // Same calculation as in AddFragmentData; the multiplication by 1 leaves the
                    // value unchanged, so 10 losses over 400 input again give 0.025.
                    model.FragmentRate = decimal.Parse(Math.Round((model.MachineLoss + model.StringLoss + model.FoldLoss + model.ArtificialLoss) * 1 / model.InputQuantity, 4).ToString());
                }
                // Same percentage-to-fraction conversion and yield calculation as when adding, so
                // edited records keep the same scale.
                model.TargetRate = model.TargetRate / 100;
                model.Yield = 1 - model.FragmentRate;
                string result = _componentProductionReportService.EditFragmentDataJX(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 获取蜂窗数据
        [HttpGet]
        [Route("api/fragment/getData")]
        public IActionResult GetFragmentData(string areaCode, string lineId)
        {
            try
            {
                // areaCode and lineId come from the query string and are passed on without checks,
                // so null values reach the service.
                var data = _componentProductionReportService.GetFragmentData(areaCode, lineId);
                return Success(data);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 删除蜂窗数据
        [HttpPost]
        [Route("api/fragment/deleteData")]
        public IActionResult DeleteFragmentData(int id)
        {
            try
            {
                // The record is chosen by its numeric id; a non-empty return string is the
                // service's error message.
                string result = _componentProductionReportService.DeleteFragmentData(id);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 获取当月生产计划量——电池
        [HttpGet]
        [Route("api/fragment/getDailyProductionPlanData")]
        public IActionResult GetDailyProductionPlanData(string MonthBegin, string MonthEnd, string WorkOrder, string PowerGrade, string Shift)
        {
            try
            {
                // All five query-string filters are passed to the service unchecked, so any of
                // them may be null.
                var data = _componentProductionReportService.GetDailyProductionPlanData(MonthBegin, MonthEnd, WorkOrder, PowerGrade, Shift);

                return Success(data);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 获取当月生产计划量——组件
        [HttpGet]
        [Route("api/fragment/getDailyPackingPlanData")]
        public IActionResult GetDailyPackingPlanData(string MonthBegin, string MonthEnd, string Shift)
        {
            try
            {
                // Same pattern as the cell plan query, using only the month range and shift.
                var data = _componentProductionReportService.GetDailyPackingPlanData(MonthBegin, MonthEnd, Shift);

                return Success(data);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 获取当天计算产能数量
        [HttpPost]
        [Route("api/fragment/AddOrEditDailyProductionPlanData")]
        public IActionResult AddOrEditDailyProductionPlanData(List<DailyProductionPlanModel> model)
        {
            try
            {
                string result = string.Empty;
                // Each plan item is saved by its own service call, and the error messages are
                // joined with no separator; later items are still processed after one fails, so
                // some may already be saved when Failure is returned. An empty list returns
                // Success.
                for (int i = 0; i < model.Count; i++)
                {
                    var ResultData = _componentProductionReportService.AddOrEditDailyProductionPlanData(model[i]);
                    result += string.IsNullOrEmpty(ResultData) ? "" : ResultData;
                }
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");

            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 获取当天计算产能数量——组件
        [HttpPost]
        [Route("api/fragment/AddOrEditDailyPackingPlanData")]
        public IActionResult AddOrEditDailyPackingPlanData(List<DailyPackingPlanModel> model)
        {
            try
            {
                string result = string.Empty;
                // Same per-item loop as the cell plan endpoint: every item is tried, error texts
                // are joined, and any text at all makes the whole request fail.
                for (int i = 0; i < model.Count; i++)
                {
                    var ResultData = _componentProductionReportService.AddOrEditDailyPackingPlanData(model[i]);
                    result += string.IsNullOrEmpty(ResultData) ? "" : ResultData;
                }
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");

            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion

        #region 获取当前投产占比
        /// <summary>
        /// 获取当前投产占比
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/fragment/GetInputRate")]
        public IActionResult GetInputRate()
        {
            try
            {
                // The service result is returned unchanged; no parameters narrow the query.
                var data = _componentProductionReportService.GetInputRate();
                return Success(data);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion

        /// <summary>
        /// 获取投入数及碎片率 (只保留最近10条数据)
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/fragment/GetInputNumber")]
        public IActionResult GetInputNumber()
        {
            try
            {
                // The method takes no parameters; the service alone decides which rows come back.
                var data = _componentProductionReportService.GetInputNumber();
                return Success(data);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #region 获取耗材数据/计划准备数据 (只保留最近10条数据)
        [HttpGet]
        [Route("api/fragment/GetConsumption")]
        public IActionResult GetConsumption()
        {
            try
            {
                // Same pattern as GetInputNumber: no parameters, and the service result is
                // returned unchanged.
                var data = _componentProductionReportService.GetConsumption();

                return Success(data);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 添加或修改当前投产占比
        /// <summary>
        /// 添加或修改当前投产占比
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fragment/AddOrEditInputRate")]
        public IActionResult AddOrEditInputRate(InputRateModel model)
        {
            try
            {
                string result = string.Empty;
                // The service decides whether to add or update; a non-empty result string is its
                // error message.
                result = _componentProductionReportService.AddOrEditInputRate(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 添加或修改投入数及碎片率
        /// <summary>
        /// 添加或修改投入数及碎片率
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fragment/AddOrEditInputNumber")]
        public IActionResult AddOrEditInputNumber(InputNumberModel model)
        {
            try
            {
                string result = string.Empty;
                // Same add-or-update pattern as AddOrEditInputRate, for input numbers.
                result = _componentProductionReportService.AddOrEditInputNumber(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");

            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 添加或修改耗材数据/坯膜（计划准备）
        /// <summary>
        /// 添加或修改耗材数据/坯膜（计划准备）
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fragment/AddOrEditConsumption")]
        public IActionResult AddOrEditConsumption(ConsumptionModel model)
        {
            try
            {
                string result = string.Empty;
                // Same add-or-update pattern, for consumption data.
                result = _componentProductionReportService.AddOrEditConsumption(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");

            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 删除当前投产占比
        /// <summary>
        /// 删除当前投产占比
        /// </summary>
        /// <param name="WorkOrder">工单</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fragment/DeleteInputRate")]
        public IActionResult DeleteInputRate(string WorkOrder)
        {
            try
            {
                string result = string.Empty;
                // Rows are chosen by work order; the value is not checked for empty before the
                // call.
                result = _componentProductionReportService.DeleteInputRate(WorkOrder);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");

            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 删除投入数及碎片率
        /// <summary>
        /// 删除投入数及碎片率数据
        /// </summary>
        /// <param name="datetime">日期</param>
        /// <param name="shift">班次</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fragment/DeleteInputNumber")]
        public IActionResult DeleteInputNumber(string datetime, string shift)
        {
            try
            {
                string result = string.Empty;
                // Rows are chosen by the date and shift pair, both passed as strings without
                // checks.
                result = _componentProductionReportService.DeleteInputNumber(datetime, shift);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");

            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion
        #region 删除耗材数据/坯膜（计划准备）
        /// <summary>
        /// 删除耗材数据/坯膜（计划准备）数据
        /// </summary>
        /// <param name="datetime">日期</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fragment/DeleteConsumption")]
        public IActionResult DeleteConsumption(string datetime)
        {
            try
            {
                string result = string.Empty;
                // Rows are chosen by date string alone, with no shift.
                result = _componentProductionReportService.DeleteConsumption(datetime);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");

            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion

        #region 
        /// <summary>
        /// 电池6点缺陷，根据车间和年月查询列表
        /// </summary>

        [HttpPost]
        [Route("api/fragment/ListGetCellDefectDetail")]
        public IActionResult ListGetCellDefectDetail(CellDefecListResquest requst)
        {
            try
            {
                // Both the workshop and the time are required; whitespace-only values count as
                // missing.
                if (string.IsNullOrWhiteSpace(requst.AreaCode) || string.IsNullOrWhiteSpace(requst.Time))
                {
                    return Failure("请选择车间、时间再进行查询。");
                }

                // The logged-in user name is passed to the service as the machine code.
                var machineCode = UserName;
                var list = _componentProductionReportService.ListGetCellDefectDetail(requst, machineCode);
                return Success(list);

            }
            catch (Exception ex)
            {
                // Unlike most endpoints in this class, only the exception message is returned, and
                // nothing is logged.
                return Failure(ex.Message);
            }
        }
        /// <summary>
        /// 新增或更新 
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fragment/AddOrEditCellDefectDetail")]
        public IActionResult AddOrEditCellDefectDetail(CellDefectAddOrEditRequest request)
        {
            try
            {
                var machineCode = UserName;
                var msg = "";
                // The service reports errors through msg by reference; any non-blank message makes
                // the request fail even when the boolean result is true.
                var boll = _componentProductionReportService.AddOrEditCellDefectDetail(request, machineCode, ref msg);
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return Failure(msg);
                }
                // Without an error message, the service's boolean result is returned as the
                // payload.
                return Success(boll);

            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }

        /// <summary>
        ///删除数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fragment/DelelteCellDefectDetail")]
        public IActionResult DelelteCellDefectDetail(CellDefectDetailDeleteRequest request)
        {
            try
            {
                var machineCode = UserName;
                var msg = "";
                // Same contract as add or edit: a non-blank msg means failure, and otherwise the
                // boolean result is returned.
                var boll = _componentProductionReportService.DelelteCellDefectDetail(request, ref msg);
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return Failure(msg);
                }
                return Success(boll);

            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }

        #endregion
    }
}
