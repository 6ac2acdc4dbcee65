/*
 * Serves the nameplate-check workbook for download, reads an uploaded workbook back for preview or
 * import, edits or deletes single records, and lists the stored rows, all through the injected
 * INameplateCheckService. The parse and import endpoints read the raw request body with ReadPost
 * and share the same ParseNameplate step and empty-sheet check, and import then passes the parsed
 * data to ImportNameplate. The service reports problems as an error string, and an empty string
 * means success. Exceptions are turned into Failure responses, and the controller keeps no state
 * beyond the service reference.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class NameplateCheckController : BaseController
    {
        INameplateCheckService _service;

        public NameplateCheckController(IUnitOfWork unitOfWork, INameplateCheckService service) : base()
        {
            _service = service;
        }


        [HttpGet, Route("api/nameplate/downNameplateCheck")]
        public IActionResult DownNameplateCheck()
        {
            // This endpoint has no try/catch, so an exception from GenerateNameplateCheck leaves
            // the action instead of becoming a Failure response.
            var bytes = _service.GenerateNameplateCheck();
            return BytesResult(bytes);
        }

        [HttpPost, Route("api/nameplate/parseNameplateCheck")]
        public IActionResult ParseNameplateCheck()
        {
            var bytes = ReadPost();
            // A missing or zero-length body is rejected here, so ParseNameplate never receives
            // empty input.
            if (bytes.IsEmpty()) { return Failure(Lang.KH2(130674, "未提供有效的文件。")); }
            try
            {
                var data = _service.ParseNameplate(bytes);
                // The file is refused only when both sections are empty; a workbook with, say, 3
                // nameplate_check rows and 0 nx_parameter rows passes.
                if (data.nameplate_check.Length < 1 && data.nx_parameter.Length < 1)
                {
                    return Failure(Lang.KH2(130675, "Excel 文件中不包含有效行"));
                }
                return Success(new { samples = data });
            }
            catch (Exception ex)
            {
                // The read failure is logged with the exception message, then returned with the
                // same localized text and the exception attached.
                Apewer.Logger.Write("NameplateCheckService", "ParseNameplateCheck", Lang.KH2(130673, "读取 Excel 文件失败。"), ex.Message);
                return Failure(Lang.KH2(130673, "读取 Excel 文件失败。"), ex);
            }
        }

        [HttpPost, Route("api/nameplate/importNameplateCheck")]
        public IActionResult ImportNameplateCheck()
        {
            var bytes = ReadPost();
            if (bytes.IsEmpty()) { return Failure(Lang.KH2(130674, "未提供有效的文件。")); }
            try
            {
                var data = _service.ParseNameplate(bytes);

                // 至少要有一行
                if (data.nameplate_check.Length < 1 && data.nx_parameter.Length < 1)
                {
                    return Failure(Lang.KH2(130675, "Excel 文件中不包含有效行"));
                }

                // ImportNameplate returns an empty string on success; any other text is sent to
                // the client as the failure message.
                var error = _service.ImportNameplate(data);
                if (error.IsEmpty()) { return Success(null, Lang.KH2(130672, "导入成功")); }
                return Failure(error);
            }
            catch (Exception ex)
            {
                // A parse or import exception is logged, and the response carries only the
                // exception.
                Apewer.Logger.Write("NameplateCheckService", "ParseNameplateCheck", Lang.KH2(130673, "读取 Excel 文件失败。"), ex.Message);
                return Failure(ex);
            }
        }


        [HttpPost, Route("api/nameplate/updateNameplateCheck")]
        public IActionResult UpdateNameplateCheck(nameplate_check model)
        {
            try
            {
                // updateTime is set on the server just before the update, so any timestamp the
                // client sent is replaced.
                model.updateTime = DateTime.Now.Lucid(true, true, true);
                var error = _service.UpdateNameplate(model);
                return error.IsEmpty() ? Success("") : Failure(error);
            }
            catch (Exception ex) { return Failure(ex); }
        }

        [HttpPost, Route("api/nameplate/updatenxparameter")]
        public IActionResult UpdateNxParameter(nx_parameter model)
        {
            try
            {
                // updateTime is set here for the same reason as in UpdateNameplateCheck.
                model.updateTime = DateTime.Now.Lucid(true, true, true);
                var error = _service.UpdateNxParameter(model);
                return error.IsEmpty() ? Success("") : Failure(error);
            }
            catch (Exception ex) { return Failure(ex); }
        }

        [HttpPost, Route("api/nameplate/deleteNameplateCheck")]
        public IActionResult deleteNameplateCheck(nameplate model)
        {
            try
            {
                // The whole nameplate container, with both arrays, goes to DeleteNameplate, and
                // the service decides which rows it removes.
                var error = _service.DeleteNameplate(model);
                return error.IsEmpty() ? Success("") : Failure(error);
            }
            catch (Exception ex) { return Failure(ex); }
        }


        [HttpGet, Route("api/nameplate/listNameplateCheck")]
        public IActionResult ListNameplateCheck()
        {
            // Only the nameplate_check rows are returned; ListNameplate returns both sections
            // together.
            return Success(_service.ListNameplateCheck());
        }

        [HttpGet, Route("api/nameplate/listNameplate")]
        public IActionResult ListNameplate()
        {
            // Puts both lists into one nameplate object so the client receives nameplate_check and
            // nx_parameter in a single response.
            nameplate data = new nameplate();
            var check = _service.ListNameplateCheck();
            if (check.Length == 0) { data.nameplate_check = new nameplate_check[0]; }
            data.nameplate_check = check;
            var param = _service.ListNxParameter();
            if(param.Length == 0) { data.nx_parameter = new nx_parameter[0]; }
            data.nx_parameter = param;
            return Success(data);
        }
    }
}
