/*
 * Exposes the factory's report endpoints as a thin layer over IComponentProductionReportService.
 * Each action checks the request fields it needs, hands the work to one service method and wraps
 * the outcome with the Success or Failure helpers from BaseController. Only the contract-plant
 * import does real work here: it reads an uploaded workbook into oem_assembly_control rows before
 * a single SaveData call. The breakage endpoints derive rates before saving. Write endpoints treat
 * a non-empty string returned by the service as the failure text, and most actions turn exceptions
 * into Failure responses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using OfficeOpenXml;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Report
{
    /// <summary>
    /// Because of ApiController, complex parameters such as AddFragmentModel bind from the JSON
    /// body, while simple ones such as int id or string WorkOrder bind from the query string, even
    /// on POST routes.
    /// </summary>
    [ApiController]
    public class InforReportController : BaseController
    {
        /// <summary>
        /// Used only by ImportPlant's catch block; no other action here logs.
        /// </summary>
        private readonly ILogger<InforReportController> _logger;

        /// <summary>
        /// Every action delegates its data access to this service; the controller itself keeps no
        /// state between requests.
        /// </summary>
        private readonly IComponentProductionReportService _componentProductionReportService;

        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Dependencies come from the DI container, and the constructor only stores them.
        /// </summary>
        public InforReportController(ILogger<InforReportController> logger, IUnitOfWork unitOfWork, IComponentProductionReportService componentProductionReportService)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _componentProductionReportService = componentProductionReportService;
        }

        /// <summary>
        /// Takes no input and returns the service's plant list unchanged.
        /// </summary>
        [HttpPost, Route("api/import/getPlantList")]
        public IActionResult getPlantList()
        {
            var list = _componentProductionReportService.GetList();

            return Success(list);
        }

        /// <summary>
        /// Has no bound parameters: the plant id and the file are read straight from the multipart
        /// form, so the request must be sent as form data.
        /// </summary>
        [HttpPost, Route("api/import/importPlant")]
        public IActionResult ImportPlant()
        {
            string plantId = HttpContext.Request.Form["plantId"];

            // The plant check runs before the try block, so a missing plantId is rejected before
            // the upload is looked at.
            if (string.IsNullOrEmpty(plantId))
            {
                return Failure(Lang.KH2(130750L, "请选择代工厂", Array.Empty<string>()));
            }

            try
            {
                // Only the first uploaded file is read; any further files in the form are ignored.
                var file = Request.Form.Files[0];
                if (file == null)
                {
                    return Failure(Lang.KH2(130609L, "上传文件不存在", Array.Empty<string>()));
                }

                // The limit is 8 × 1024 × 1024 = 8,388,608 bytes; a file of exactly that size
                // still passes.
                if (file.Length > 8 * 1024 * 1024)
                {
                    return Failure(Lang.KH2(130610L, "上传文件大小不能超过8M", Array.Empty<string>()));
                }

                // The extension comes from the file name in the Content-Disposition header, with
                // its quotes trimmed and the result lower-cased, so "Data.XLSX" yields ".xlsx" and
                // is accepted.
                string extension = global::System.IO.Path.GetExtension(
                    ContentDispositionHeaderValue.Parse(file.ContentDisposition).FileName.Trim('"')
                ).ToLowerInvariant();
                if (!(extension == ".xls") && !(extension == ".xlsx"))
                {
                    return Failure(Lang.KH2(130611L, "上传文件格式不正确", Array.Empty<string>()));
                }

                // The whole upload is copied into memory, and the package below is opened from
                // that copy.
                var stream = new MemoryStream();
                file.CopyTo(stream);

                var package = new ExcelPackage(stream);
                // Only the first worksheet is read; other sheets in the workbook are ignored.
                var worksheet = package.Workbook.Worksheets.First();

                // Dimension is the used range, so rowCount is the last used row. On a sheet with
                // no cells Dimension is null, and the resulting exception ends in the catch below.
                int rowCount = worksheet.Dimension.End.Row;
                int columnCount = worksheet.Dimension.End.Column;


                List<oem_assembly_control> oes = new List<oem_assembly_control>();

                // Row 1 is treated as a header and skipped. For example, a used range ending at
                // row 51 yields at most 50 records.
                for (int i = 2; i <= rowCount; i++)
                {
                    // A row whose first column (the serial number) is blank is skipped entirely,
                    // even if its other cells hold values. Blank cells in columns 2 to 6 become
                    // null fields.
                    if (worksheet.Cells[i, 1].Value != null)
                    {
                        oem_assembly_control oe = new oem_assembly_control();
                        oe.serial_nbr = worksheet.Cells[i, 1].Value == null ? null : worksheet.Cells[i, 1].Value.ToString();
                        oe.final_grade = worksheet.Cells[i, 2].Value == null ? null : worksheet.Cells[i, 2].Value.ToString();
                        oe.commonts = worksheet.Cells[i, 3].Value == null ? null : worksheet.Cells[i, 3].Value.ToString();
                        oe.defect_location = worksheet.Cells[i, 4].Value == null ? null : worksheet.Cells[i, 4].Value.ToString();
                        oe.defect_detail = worksheet.Cells[i, 5].Value == null ? null : worksheet.Cells[i, 5].Value.ToString();
                        oe.confirm_user = worksheet.Cells[i, 6].Value == null ? null : worksheet.Cells[i, 6].Value.ToString();

                        // These values come from the server, not the sheet. machine_name and
                        // create_user both get the current UserName, plant_id gets the form value
                        // and visit_type is always "H". create_date is read from the local clock
                        // once per row.
                        oe.machine_name = UserName;
                        oe.plant_id = plantId;
                        oe.create_date = DateTime.Now;
                        oe.visit_type = "H";
                        oe.create_user = UserName;

                        oes.Add(oe);
                    }
                }

                // All rows go to the service in one SaveData call, and only a true result counts
                // as success. A sheet with no usable rows still reaches the service with an empty
                // list.
                bool saved = _componentProductionReportService.SaveData(oes);
                stream.Flush();

                if (saved)
                {
                    return Success(saved);
                }

                return Failure(Lang.KH2(132011L, "保存失败", Array.Empty<string>()));
            }
            catch (Exception ex)
            {
                // The exception is logged with its message before being returned as a Failure.
                _logger.LogError(ex, ex.Message, Array.Empty<object>());
                return Failure(ex);
            }
        }

        /// <summary>
        /// The service returns every row for the plant, and sorting and paging happen here in
        /// memory.
        /// </summary>
        [HttpPost, Route("api/import/getPlantImport")]
        public IActionResult GetPlantImport(
            PlatModle mode)
        {
            if (string.IsNullOrEmpty(mode.plant_id))
            {
                return Failure(Lang.KH2(130750L, "请选择代工厂", Array.Empty<string>()));
            }
            PageItem<oem_assembly_control> result = new PageItem<oem_assembly_control>();

            var list = _componentProductionReportService.DataList(mode.plant_id);
            result.Page = mode.Page;
            result.PageSize = mode.PageSize;
            // Total counts all rows before paging, so the client can work out the number of pages;
            // 45 rows at PageSize 20 means 3 pages.
            result.Total = list.Count;
            // Rows are sorted newest first. Page 3 with PageSize 20 skips 40 rows and takes up to
            // 20. A Page below 1 gives a negative skip, which LINQ Skip treats as zero, so the
            // first page comes back.
            result.DataList = list.OrderByDescending((oem_assembly_control s) => s.create_date)
                    .Skip((mode.Page - 1) * mode.PageSize)
                    .Take(mode.PageSize)
                    .ToList<oem_assembly_control>();

            return Success(result);
        }

        /// <summary>
        /// The FluentValidation validator checks the model first, and only the first error message
        /// is returned to the client.
        /// </summary>
        [HttpPost, Route("api/import/PlantInfoImport")]
        public IActionResult PullOEMAssemblyElInfo(
            OEPullElinfo mode)
        {
            var validator = new OEPullElinfoValidator();

            var result = validator.Validate(mode);

            if (!result.IsValid)
            {
                return Failure(result.Errors[0].ErrorMessage);
            }

            var userName = UserName;

            // The service reports problems as a string, and an empty or null string means the
            // entry was stored.
            var error = _componentProductionReportService.AddOEMAssemblyElInfo(
                mode.panltId,
                mode.elPicPath,
                userName, mode.asm);

            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            return Success(Lang.KH2(130751L, "数据录入成功"));
        }


        /// <summary>
        /// Only the serial number is required here; whatever GetSerialCard returns is passed back
        /// unchanged.
        /// </summary>
        [HttpPost, Route("api/dianziDataQueryNew/dianziDataQuery")]
        public IActionResult DianziDataQuery(DianziModel mode)
        {
            if (string.IsNullOrEmpty(mode.SerialNum))
            {
                return Failure(Lang.KH2(132075L, "请输入序列号"));
            }

            var serialCard = _componentProductionReportService.GetSerialCard(mode.SerialNum);

            return Success(serialCard);
        }


        /// <summary>
        /// Same pattern as DianziDataQuery, but the data comes from GetSerialData.
        /// </summary>
        [HttpPost, Route("api/dianziDataQueryNew/elivtestdata")]
        public IActionResult ELIVTestData(DianziModel mode)
        {
            if (string.IsNullOrEmpty(mode.SerialNum))
            {
                return Failure(Lang.KH2(132075L, "请输入序列号"));
            }

            var serialData = _componentProductionReportService.GetSerialData(mode.SerialNum);

            return Success(serialData);
        }


        /// <summary>
        /// The POST form forwards to the GET overload. The null-conditional lets a missing body
        /// pass a null serial number through instead of throwing.
        /// </summary>
        [HttpPost, Route("api/dianziDataQueryNew/queryAllImage")]
        public IActionResult QueryAllImage(DianziModel mode)
        {
            return QueryAllImage(mode?.SerialNum);
        }

        /// <summary>
        /// Unlike the other serial lookups, neither overload checks for an empty serial number; the
        /// value goes straight to the service.
        /// </summary>
        [HttpGet, Route("api/dianziDataQueryNew/queryAllImage")]
        public IActionResult QueryAllImage(string serialNum)
        {
            var images= _componentProductionReportService.QueryAllImage(serialNum);
            return Success(images);
        }


        /// <summary>
        /// Only SerialNum is mandatory. ProcessCode is passed to the service as received, even when
        /// empty.
        /// </summary>
        [HttpPost, Route("api/dianziDataQueryNew/ImageQuery")]
        public IActionResult ImageQuery(DianziModel mode)
        {
            if (string.IsNullOrEmpty(mode.SerialNum))
            {
                return Failure(Lang.KH2(132075L, "请输入序列号"));
            }

            var data = _componentProductionReportService.QueryImageSql(mode.SerialNum, mode.ProcessCode);

            return Success(data);
        }

        /// <summary>
        /// The checks run in order, and the first failing one ends the request with its message.
        /// </summary>
        [HttpPost, Route("api/fragment/addData")]
        public IActionResult AddFragmentData(AddFragmentModel model)
        {
            try
            {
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

                // ShiftType must be positive, so zero or a negative value is rejected.
                if (model.ShiftType <= 0)
                {
                    return Failure("班次数据异常，请重新选择班次");
                }

                // Zero is accepted for both LaminatedCapacity and CellCost; only negative values
                // are rejected.
                if (model.LaminatedCapacity < 0)
                {
                    return Failure("叠层产能数量不能小于0");
                }

                if (model.CellCost < 0)
                {
                    return Failure("电池片消耗数不能小于0");
                }

                // Any FragmentRate sent by the client is overwritten. The rate stays 0 when
                // InputQuantity is 0, so there is no division by zero.
                model.FragmentRate = 0;

                if (model.InputQuantity != 0)
                {
                    // The four loss counts are summed, divided by InputQuantity and rounded to
                    // four decimal places. For example, losses 3 + 2 + 1 + 4 = 10 with an input of
                    // 1,000 give 0.01.
                    model.FragmentRate = decimal.Parse(Math.Round((model.MachineLoss + model.StringLoss + model.FoldLoss + model.ArtificialLoss) / model.InputQuantity, 4).ToString());
                }
                // TargetRate arrives as a percentage and is saved as a fraction, so 98 becomes
                // 0.98. The client must therefore always send the percentage form.
                model.TargetRate = model.TargetRate / 100;
                // Yield is the complement of the fragment rate: 0.01 gives 0.99, and a record with
                // no input gets a yield of 1.
                model.Yield = 1 - model.FragmentRate;

                // A non-empty message from the service turns the response into a failure even
                // after all the checks above passed.
                var msg = _componentProductionReportService.AddFragmentDataJX(model);

                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Runs the same checks as AddFragmentData, but its rate condition differs.
        /// </summary>
        [HttpPost, Route("api/fragment/editData")]
        public IActionResult EditFragmentData(AddFragmentModel model)
        {
            try
            {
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

                // Here both LaminatedCapacity and InputQuantity must be non-zero. A record with
                // zero capacity keeps a rate of 0 and a yield of 1 even when losses are recorded.
                if (model.LaminatedCapacity != 0 && model.InputQuantity != 0)
                {
                    // Multiplying by 1.00 makes the division floating-point before rounding; 10
                    // losses over 1,000 input still give 0.01.
                    model.FragmentRate = decimal.Parse(Math.Round(((model.MachineLoss + model.StringLoss + model.FoldLoss + model.ArtificialLoss)*1.00) / model.InputQuantity, 4).ToString());
                }
                model.TargetRate = model.TargetRate / 100;
                model.Yield = 1 - model.FragmentRate;

                var msg = _componentProductionReportService.EditFragmentDataJX(model);

                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Both filters come from the query string and go to the service unchecked, so either may
        /// be null.
        /// </summary>
        [HttpGet, Route("api/fragment/getData")]
        public IActionResult GetFragmentData(string areaCode, string lineId)
        {
            try
            {
                var list = _componentProductionReportService.GetFragmentData(areaCode, lineId);
                return Success(list);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Under ApiController rules the simple id parameter binds from the query string on this
        /// POST; a missing id binds as 0.
        /// </summary>
        [HttpPost, Route("api/fragment/deleteData")]
        public IActionResult DeleteFragmentData(int id)
        {
            try
            {
                var msg = _componentProductionReportService.DeleteFragmentData(id);

                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// All five filters come from the query string and are passed through unchecked.
        /// </summary>
        [HttpGet, Route("api/fragment/getDailyProductionPlanData")]
        public IActionResult GetDailyProductionPlanData(string MonthBegin, string MonthEnd, string WorkOrder, string PowerGrade, string Shift)
        {
            try
            {
                var list = _componentProductionReportService.GetDailyProductionPlanData(MonthBegin, MonthEnd, WorkOrder, PowerGrade, Shift);
                return Success(list);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        [HttpGet, Route("api/fragment/getDailyPackingPlanData")]
        public IActionResult GetDailyPackingPlanData(string MonthBegin, string MonthEnd, string Shift)
        {
            try
            {
                var list = _componentProductionReportService.GetDailyPackingPlanData(MonthBegin, MonthEnd, Shift);
                return Success(list);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Each list item is sent to the service in its own call, and the loop does not stop when
        /// one item reports a problem.
        /// </summary>
        [HttpPost, Route("api/fragment/AddOrEditDailyProductionPlanData")]
        public IActionResult AddOrEditDailyProductionPlanData(List<DailyProductionPlanModel> model)
        {
            try
            {
                string msgStr = string.Empty;
                // An empty list makes no service calls and returns success.
                for (int i = 0; i < model.Count; i++)
                {
                    string msg = _componentProductionReportService.AddOrEditDailyProductionPlanData(model[i]);
                    msgStr += string.IsNullOrEmpty(msg) ? string.Empty : msg;
                }
                // Messages from failed items are joined with no separator, and any non-empty
                // result makes the whole response a failure.
                if (!string.IsNullOrEmpty(msgStr))
                {
                    return Failure(msgStr);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Follows the same per-item pattern as the production plan batch above.
        /// </summary>
        [HttpPost, Route("api/fragment/AddOrEditDailyPackingPlanData")]
        public IActionResult AddOrEditDailyPackingPlanData(List<DailyPackingPlanModel> model)
        {
            try
            {
                string msgStr = string.Empty;
                for (int i = 0; i < model.Count; i++)
                {
                    var msg = _componentProductionReportService.AddOrEditDailyPackingPlanData(model[i]);
                    msgStr += string.IsNullOrEmpty(msg) ? string.Empty : msg;
                }
                if (!string.IsNullOrEmpty(msgStr))
                {
                    return Failure(msgStr);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Takes no filters and returns the service result unchanged.
        /// </summary>
        [HttpGet, Route("api/fragment/GetInputRate")]
        public IActionResult GetInputRate()
        {
            try
            {
                var list = _componentProductionReportService.GetInputRate();
                return Success(list);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Takes no filters and returns the service result unchanged.
        /// </summary>
        [HttpGet, Route("api/fragment/GetInputNumber")]
        public IActionResult GetInputNumber()
        {
            try
            {
                var list = _componentProductionReportService.GetInputNumber();
                return Success(list);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Takes no filters and returns the service result unchanged.
        /// </summary>
        [HttpGet, Route("api/fragment/GetConsumption")]
        public IActionResult GetConsumption()
        {
            try
            {
                var list = _componentProductionReportService.GetConsumption();
                return Success(list);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }


        /// <summary>
        /// Handles a single model rather than a list. The service's returned string replaces the
        /// initial empty value.
        /// </summary>
        [HttpPost, Route("api/fragment/AddOrEditInputRate")]
        public IActionResult AddOrEditInputRate(InputRateModel model)
        {
            try
            {
                string msgStr = string.Empty;

                msgStr = _componentProductionReportService.AddOrEditInputRate(model);

                if (!string.IsNullOrEmpty(msgStr))
                {
                    return Failure(msgStr);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Same single-record pattern as AddOrEditInputRate.
        /// </summary>
        [HttpPost, Route("api/fragment/AddOrEditInputNumber")]
        public IActionResult AddOrEditInputNumber(InputNumberModel model)
        {
            try
            {
                string msgStr = string.Empty;

                msgStr = _componentProductionReportService.AddOrEditInputNumber(model);

                if (!string.IsNullOrEmpty(msgStr))
                {
                    return Failure(msgStr);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Same single-record pattern as AddOrEditInputRate.
        /// </summary>
        [HttpPost, Route("api/fragment/AddOrEditConsumption")]
        public IActionResult AddOrEditConsumption(ConsumptionModel model)
        {
            try
            {
                string msgStr = string.Empty;

                msgStr = _componentProductionReportService.AddOrEditConsumption(model);

                if (!string.IsNullOrEmpty(msgStr))
                {
                    return Failure(msgStr);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }


        /// <summary>
        /// Records are deleted by work order, which binds from the query string and is not checked
        /// here.
        /// </summary>
        [HttpPost, Route("api/fragment/DeleteInputRate")]
        public IActionResult DeleteInputRate(string WorkOrder)
        {
            try
            {
                string msgStr = string.Empty;

                msgStr = _componentProductionReportService.DeleteInputRate(WorkOrder);

                if (!string.IsNullOrEmpty(msgStr))
                {
                    return Failure(msgStr);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }


        /// <summary>
        /// Both keys bind from the query string and reach the service unchecked.
        /// </summary>
        [HttpPost, Route("api/fragment/DeleteInputNumber")]
        public IActionResult DeleteInputNumber(string datetime, string shift)
        {
            try
            {
                string msgStr = string.Empty;

                msgStr = _componentProductionReportService.DeleteInputNumber(datetime,shift);

                if (!string.IsNullOrEmpty(msgStr))
                {
                    return Failure(msgStr);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }


        /// <summary>
        /// Deletion is keyed only by the datetime string from the query string.
        /// </summary>
        [HttpPost, Route("api/fragment/DeleteConsumption")]
        public IActionResult DeleteConsumption(string datetime)
        {
            try
            {
                string msgStr = string.Empty;

                msgStr = _componentProductionReportService.DeleteConsumption(datetime);

                if (!string.IsNullOrEmpty(msgStr))
                {
                    return Failure(msgStr);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #region MyRegion

        /// <summary>
        /// 查询电池片异常录入列表-池州
        /// </summary>
        /// <param name="requst"></param>
        /// <returns></returns>
        [HttpPost, Route("api/fragment/ListGetCellDefectDetail")]
        public IActionResult ListGetCellDefectDetail(CellDefecListResquest requst)
        {
            try
            {
                // Both area and time must contain non-whitespace text before the query runs. The
                // current user name is passed to the service with the request.
                if (string.IsNullOrWhiteSpace(requst.AreaCode) || string.IsNullOrWhiteSpace(requst.Time))
                {
                    return Failure("请选择车间、时间再进行查询。");
                }
                var userName = UserName;
                var details = _componentProductionReportService.ListGetCellDefectDetail(requst, userName);
                return Success(details);
            }
            catch (Exception ex)
            {
                // Unlike the fragment endpoints, this catch returns only the exception message.
                return Failure(ex.Message);
            }
        }

        /// <summary>
        /// 新增编辑电池片异常录入-池州
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/fragment/AddOrEditCellDefectDetail")]
        public IActionResult AddOrEditCellDefectDetail(CellDefectAddOrEditRequest request)
        {
            try
            {
                var userName = UserName;
                string msg = "";
                // The service reports problems through the ref string. Any non-blank message wins
                // over the boolean, and otherwise the boolean is returned even when it is false.
                bool isOk = _componentProductionReportService.AddOrEditCellDefectDetail(request, userName, ref msg);
                if (!string.IsNullOrWhiteSpace(msg))
                    return Failure(msg);
                return Success(isOk);
            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }

        }

        /// <summary>
        /// 删除电池片异常录入-池州
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/fragment/DelelteCellDefectDetail")]
        public IActionResult DelelteCellDefectDetail(CellDefectDetailDeleteRequest request)
        {
            try
            {
                _ = UserName;
                string msg = "";
                // Same ref-message pattern as AddOrEditCellDefectDetail: a non-blank message means
                // failure, otherwise isOK is returned.
                bool isOK = _componentProductionReportService.DelelteCellDefectDetail(request, ref msg);
                if (!string.IsNullOrWhiteSpace(msg))
                    return Failure(msg);
                return Success(isOK);
            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }
        #endregion
    }
}
