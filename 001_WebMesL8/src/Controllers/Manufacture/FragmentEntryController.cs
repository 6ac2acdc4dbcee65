/*
 * Supports fragment entry, meaning counts of broken or misplaced cells. It lists cell suppliers,
 * builds a blank Excel template whose header row holds six count columns, imports a filled file,
 * queries fragment records and saves one entry. Data work is delegated to the fragment entry
 * service. The controller itself only builds the template workbook with NPOI and maps service
 * results to Success or Failure.
 */
namespace WebMes_L8.Controllers.Manufacture
{
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Mvc;
    using NPOI.XSSF.UserModel;
    using global::System.IO;
    using WebMes_L8.Application.Services.IService.IManufacture;
    using WebMes_L8.Domain.ViewModel;
    using global::System;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// 碎片录入
    /// </summary>
    [ApiController]
    public class FragmentEntryController : BaseController
    {
        #region Fields

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<FragmentEntryController> _logger;

        /// <summary>
        /// The fragment entry service
        /// </summary>
        private readonly IFragmentEntryService _fragmentEntryService;

        /// <summary>
        /// The hosting environment
        /// </summary>
        private readonly IWebHostEnvironment _hostingEnv;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FragmentEntryController"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="fragmentEntryService">The fragment entry service.</param>
        /// <param name="hostingEnv">The hosting env.</param>
        public FragmentEntryController(ILogger<FragmentEntryController> logger, IFragmentEntryService fragmentEntryService, IWebHostEnvironment hostingEnv)
        {
            _logger = logger;
            _fragmentEntryService = fragmentEntryService;
            _hostingEnv = hostingEnv;
        }

        #endregion Constructors

        /// <summary>
        /// 获取电池片供应商
        /// </summary>
        /// <returns>电池片供应商</returns>
        [HttpGet]
        [Route("api/fragmentEntry/cellInfo")]
        public IActionResult GetCellSupplier()
        {
            try
            {
                var viewModel = _fragmentEntryService.GetCellSuppliers();
                return Success(viewModel);
            }
            catch (Exception e)
            {
                // The exception is logged first and then passed to Failure, rather than only its
                // message.
                _logger.LogError(e.Message, e);
                return Failure(e);
            }
        }

        /// <summary>
        /// 获取模版
        /// </summary>
        /// <returns>模版文件</returns>
        [HttpGet]
        [Route("api/fragmentEntry/template")]
        public IActionResult DownloadTemplate()
        {
            //新建一个excel文档、sheet、row
            XSSFWorkbook xssfworkbook = new XSSFWorkbook();
            var sheet = xssfworkbook.CreateSheet();
            var row = sheet.CreateRow(0);
            // Six header cells are written, columns 0 to 5, each with a localized label and a
            // Chinese fallback; the continue statements only move on to the next column.
            for (var i = 0; i < 6; i++)
            {
                //自动调整表格的大小
                sheet.AutoSizeColumn(i);
                var cell = row.CreateCell(i);
                switch (i)
                {
                    case 0:
                        cell.SetCellValue(Lang.KH2(40564, "电池片投入数量"));
                        continue;
                    case 1:
                        cell.SetCellValue(Lang.KH2(40565, "来料不良"));
                        continue;
                    case 2:
                        cell.SetCellValue(Lang.KH2(40566, "机损片数"));
                        continue;
                    case 3:
                        cell.SetCellValue(Lang.KH2(40567, "人为损片数"));
                        continue;
                    case 4:
                        cell.SetCellValue(Lang.KH2(40569, "串反片数"));
                        continue;
                    case 5:
                        cell.SetCellValue(Lang.KH2(40570, "叠反片数"));
                        continue;
                }
            }

            // The workbook is written to memory and copied out as a byte array, so the stream can
            // be disposed when the method returns without affecting the response.
            using var ms = new MemoryStream();
            xssfworkbook.Write(ms);
            byte[] bytes = ms.ToArray();
            Response.Headers.Add("Content-Disposition", "template.xlsx");
            // The content type marks the bytes as an xlsx workbook for the client.
            return File(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"); //返回文件流
        }

        /// <summary>
        /// 导入Excel
        /// </summary>
        /// <returns>导入照面表</returns>
        [HttpPost]
        [Route("api/fragmentEntry/importExcel")]
        public IActionResult ImportExcel()
        {
            // Only the first uploaded file is read, and the service result is always returned as
            // success; a request without files throws when indexing.
            var resp = this._fragmentEntryService.hadleImportFile((HttpContext.Request.Form.Files)[0].OpenReadStream());
            return Success(resp);
        }

        /// <summary>
        /// 碎片查询
        /// </summary>
        /// <param name="model">FragmentQueryRequestModel</param>
        /// <returns>FragmentResponseModel</returns>
        [HttpPost]
        [Route("api/fragmentEntry/get")]
        public IActionResult QueryFragment([FromBody] FragmentQueryRequestModel model)
        {
            var response = _fragmentEntryService.FragmentQuery(model);
            // Only a null result is reported as no data found; any non-null result is returned as
            // success.
            if (response != null)
            {
                return Success(response);
            }

            return Failure(Lang.KH2(130664, "未查询到数据"));
        }

        /// <summary>
        /// 碎片登录
        /// </summary>
        /// <param name="model">DefectFragmentImportRequestModel</param>
        /// <returns>错误信息</returns>
        [HttpPost]
        [Route("api/fragmentEntry/put")]
        public IActionResult PutFragment([FromBody] DefectFragmentImportRequestModel model)
        {
            var verifyMsg = this._fragmentEntryService.PutFragment(model);
            // An empty verification message means success; any other text is returned as the
            // failure reason.
            if (verifyMsg.IsEmpty())
            {
                return Success(string.Empty);
            }
            else
            {
                return Failure(verifyMsg);
            }
        }
    }
}
