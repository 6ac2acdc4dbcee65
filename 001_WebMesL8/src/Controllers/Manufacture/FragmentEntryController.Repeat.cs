/*
 * Serves HTTP endpoints that hand all data work to IFragmentEntryService and wrap results with the
 * base controller's Success and Failure helpers. The template endpoint builds a one-row XLSX
 * workbook in memory with six localized header cells. A client fills in that workbook and posts it
 * back to the import endpoint as a form file. Query and save take JSON bodies; a null query result
 * or a non-empty save message becomes a Failure response. Only the cell-info lookup catches
 * exceptions, logging them before returning Failure; the other actions let exceptions propagate.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.IO;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Language;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class FragmentEntryController : BaseController
    {
        private readonly ILogger<FragmentEntryController> _logger;
        private readonly IFragmentEntryService _fragmentEntryService;
        private readonly IWebHostEnvironment _hostingEnv;

        public FragmentEntryController(ILogger<FragmentEntryController> logger, IFragmentEntryService fragmentEntryService, IWebHostEnvironment hostingEnv)
        {
            _logger = logger;
            _fragmentEntryService = fragmentEntryService;
            _hostingEnv = hostingEnv;
        }

        [HttpGet]
        [Route("api/fragmentEntry/cellInfo")]
        public IActionResult GetCellSupplier()
        {
            try {
                FragmentEntryCellInfo cellInfo = _fragmentEntryService.GetCellSuppliers();
                return Success(cellInfo);
            } catch (Exception ex) {
                _logger.LogError(ex.Message, ex);
                return Failure(ex);
            }
        }

        [HttpGet]
        [Route("api/fragmentEntry/template")]
        public IActionResult DownloadTemplate()
        {
            // The workbook exists only in memory and nothing is written to disk, so each request
            // builds a fresh template.
            XSSFWorkbook xssfworkbook = new XSSFWorkbook();//创建工作簿
            ISheet sheet = xssfworkbook.CreateSheet();
            IRow row0 = sheet.CreateRow(0);
            // The column index picks the header text: columns 0 to 5 each get one label from
            // Lang.KH2, which is given a numeric key and a Chinese text.
            for(int i = 0; i < 6; i++) {
                sheet.AutoSizeColumn(i);
                ICell celln = row0.CreateCell(i);
                switch (i) {
                    case 0:
                        celln.SetCellValue(Lang.KH2(40564, "电池片投入数量"));
                        break;
                    case 1:
                        celln.SetCellValue(Lang.KH2(40565, "来料不良"));
                        break;
                    case 2:
                        celln.SetCellValue(Lang.KH2(40566, "机损片数"));
                        break;
                    case 3:
                        celln.SetCellValue(Lang.KH2(40567, "人为损片数"));
                        break;
                    case 4:
                        celln.SetCellValue(Lang.KH2(40569, "串反片数"));
                        break;
                    case 5:
                        celln.SetCellValue(Lang.KH2(40570, "叠反片数"));
                        break;
                }
            }
            // The workbook is serialized into a MemoryStream and copied to a byte array, so the
            // stream can be disposed when the method returns while the array is sent as the file
            // body.
            using var ms = new MemoryStream();
            xssfworkbook.Write(ms);
            byte[] content = ms.ToArray();
            Response.Headers.Add("Content-Disposition", "template.xlsx");
            return File(content, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }
        [HttpPost]
        [Route("api/fragmentEntry/importExcel")]
        public IActionResult ImportExcel()
        {
            // Only the first posted form file is read; a request with no files makes the index
            // throw, and that exception is not caught here.
            Stream fileStream = HttpContext.Request.Form.Files[0].OpenReadStream();
            // The open stream goes straight to the service, whose FragmentResponseModel is
            // returned unchanged inside Success.
            FragmentResponseModel result = _fragmentEntryService.hadleImportFile(fileStream);
            return Success(result);
        }

        [HttpPost]
        [Route("api/fragmentEntry/get")]
        public IActionResult QueryFragment([FromBody]FragmentQueryRequestModel model)
        {
            FragmentResponseModel result = _fragmentEntryService.FragmentQuery(model);
            // A null model is the only case reported as no data; any non-null model, whatever it
            // contains, is returned as Success.
            if (result != null)
            {
                return Success(result);
            }
            return Failure(Lang.KH2(130664, "未查询到数据"));
        }

        [HttpPost]
        [Route("api/fragmentEntry/put")]
        public IActionResult PutFragment([FromBody]DefectFragmentImportRequestModel model)
        {
            string result = _fragmentEntryService.PutFragment(model);
            // An empty string from PutFragment is treated as success; any other text is returned
            // as the failure message.
            if (result.IsEmpty())
            {
                return Success("");
            }
            return Failure(result);
        }
    }
}
