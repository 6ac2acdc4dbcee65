/*
 * Serves HTTP endpoints for nameplate check data, and each action hands its work to
 * INameplateCheckService. The parse and import actions follow the same path. Each reads the raw
 * request body with ReadPost and rejects it when empty. It then calls ParseNameplate and rejects
 * the result when both the nameplate_check and nx_parameter arrays are empty. Import then passes
 * the parsed rows to ImportNameplate. The update, delete and import service calls return a string:
 * an empty one means success, and any other text goes back to the client as the failure message.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using System;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.Base;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class NameplateCheckController: BaseController
    {
        /// <summary>
        /// The only dependency the actions use, set once in the constructor; the IUnitOfWork
        /// argument is not kept.
        /// </summary>
        INameplateCheckService _service;
        public NameplateCheckController(IUnitOfWork unitOfWork,INameplateCheckService service)
        {
            _service = service;
        }

        [HttpGet, Route("api/nameplate/downNameplateCheck")]
        public IActionResult DownNameplateCheck()
        {
            // The file bytes come entirely from GenerateNameplateCheck; the controller only
            // returns them with a generic binary content type.
            byte[] data = _service.GenerateNameplateCheck();
            return BytesResult(data, "application/octet-stream");
        }

        [HttpPost, Route("api/nameplate/parseNameplateCheck")]
        public IActionResult ParseNameplateCheck() 
        {
            var bytes = ReadPost();
            // An empty body fails here, before the service parser ever sees it.
            if (bytes.IsEmpty()) return Failure(Lang.KH2(130674, "未提供有效的文件。"));
            try
            {
                var result = _service.ParseNameplate(bytes);
                // Rejects the file only when both arrays are empty, so a file with rows in just
                // one of them passes. A null array would throw on Length, which the catch below
                // turns into the read-failure response.
                if (result.nameplate_check.Length < 1 && result.nx_parameter.Length < 1)
                {
                    return Failure(Lang.KH2(130675, "Excel 文件中不包含有效行"));
                }

                return Success(new SamplesReply<nameplate> (result));
            }
            catch (Exception ex)
            {
                // Logs the read-failure text plus the exception message, then returns the same
                // text together with the exception.
                Apewer.Logger.Write("NameplateCheckService", nameof(ParseNameplateCheck), Lang.KH2(130673, "读取 Excel 文件失败。"), global::Extensions.Message(ex));
                return Failure(Lang.KH2(130673, "读取 Excel 文件失败。"), ex);
            }
        }

        [HttpPost, Route("api/nameplate/importNameplateCheck")]
        public IActionResult ImportNameplateCheck() 
        {
            byte[] bytes = ReadPost();
            if (bytes.IsEmpty()) return Failure(Lang.KH2(130674, "未提供有效的文件。"));
            try
            {
                // Import parses the posted file again on the server instead of taking a result
                // from an earlier parse call, so only rows read here are imported.
                var data = _service.ParseNameplate(bytes);
                if (data.nameplate_check.Length < 1 && data.nx_parameter.Length < 1)
                {
                    return Failure(Lang.KH2(130675, "Excel 文件中不包含有效行"));
                }
                var result = _service.ImportNameplate(data);
                // On success the reply carries no data, only the import-success message.
                if (result.IsEmpty()) return Success(null, Lang.KH2(130672,"导入成功"));
                else return Failure(result);
            }
            catch (Exception ex)
            {
                Apewer.Logger.Write("NameplateCheckService", nameof(ParseNameplateCheck), Lang.KH2(130673, "读取 Excel 文件失败。"), global::Extensions.Message(ex));
                return Failure(ex);
            }
        }

        [HttpPost, Route("api/nameplate/updateNameplateCheck")]
        public IActionResult UpdateNameplateCheck(nameplate_check model)
        {
            try
            {
                // The update time is always set on the server and overwrites any value the client
                // sent.
                model.updateTime = DateTime.Now.Lucid();
                var result = _service.UpdateNameplate(model);
                if (!result.IsEmpty())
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
        [HttpPost, Route("api/nameplate/updatenxparameter")]
        public IActionResult UpdateNxParameter(nx_parameter model)
        {
            try
            {
                // Same contract as the nameplate_check update: a non-empty returned string is the
                // error text.
                model.updateTime = DateTime.Now.Lucid();
                var result = _service.UpdateNxParameter(model);
                if (!result.IsEmpty())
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
        [HttpPost, Route("api/nameplate/deleteNameplateCheck")]
        public IActionResult deleteNameplateCheck(nameplate model)
        {
            try
            {
                // The whole nameplate model, with its nameplate_check and nx_parameter arrays,
                // goes to DeleteNameplate.
                var result = _service.DeleteNameplate(model);
                if (!result.IsEmpty())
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

        [HttpGet, Route("api/nameplate/listNameplateCheck")]
        public IActionResult ListNameplateCheck() 
        {
            return Success(_service.ListNameplateCheck());
        }

        [HttpGet, Route("api/nameplate/listNameplate")]
        public IActionResult ListNameplate()
        {
            // Builds one nameplate that carries both lists, so a single call returns checks and
            // parameters together. For example, 3 checks and 5 parameters come back as arrays of
            // length 3 and 5.
            nameplate result = new nameplate();
            var nameplateChecks = _service.ListNameplateCheck();
            if (nameplateChecks.Length == 0)
            {
                result.nameplate_check = new nameplate_check[0];
            }
            result.nameplate_check = nameplateChecks;
            var nxParameters = _service.ListNxParameter();
            if (nxParameters.Length == 0)
            {
                result.nx_parameter = new nx_parameter[0];
            }
            result.nx_parameter = nxParameters;
            
            return Success(result);
        }
    }
}
