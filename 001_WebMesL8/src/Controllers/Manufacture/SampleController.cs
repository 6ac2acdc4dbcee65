/*
 * Exposes HTTP endpoints for standard-part (Sample) records: listing them, inserting and updating
 * one record, downloading two template workbooks, and uploading a workbook either to preview its
 * parsed rows or to import them. Each action validates the request and hands the work to the
 * injected ISampleService. A non-empty error string from the service becomes a Failure reply;
 * otherwise the action returns a Success reply. Preview and import share one path: the raw body
 * bytes go through ParseTemplate, and only import goes on to Import.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Controllers;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Manufacture;


[ApiController]
public class SampleController: BaseController
{
    private ISampleService _service;
    public SampleController(IUnitOfWork unitOfWork, ISampleService service)
    {
        _service = service;
    }

    [HttpGet, Route("api/sample/list")]
    public IActionResult List()
    {
        return Success(_service.List());
    }

    [HttpPost, Route("api/sample/insert")]
    public IActionResult Insert(Sample sample)
    {
        // A null body or an empty Key is rejected before anything is changed, so the service never
        // receives a sample without an identifier.
        if(sample == null)
            return Failure(Lang.KH2(130683, "无法解析标准件数据。"));
        if(sample.Key.IsEmpty())
            return Failure(Lang.KH2(130681, "未指定标准件的标识。"));
        // Server-managed fields are overwritten rather than taken from the request: both
        // timestamps go back to their default values, Flag is forced to 1 and ResetKey runs, so
        // the key the caller sent only has to be present to pass the check above.
        sample.Created = default;
        sample.Updated = default;
        sample.Flag = 1;
        sample.ResetKey();
        var error = _service.Insert(sample);
        if(error.IsNotEmpty())
            return Failure(Lang.KH2(130841, "保存失败") + error);
        return Success(Lang.KH2(130685, "已保存"));
    }

    [HttpPost, Route("api/sample/update")]
    public IActionResult Update(Sample sample)
    {
        if(sample == null)
            return Failure(Lang.KH2(130683, "无法解析标准件数据。"));
        if(sample.Key.IsEmpty())
            return Failure(Lang.KH2(130681, "未指定标准件的标识。"));
        // Update works on the stored record, not the posted one: only the fields copied below take
        // the posted values, and the stored record keeps its key, Flag and timestamps.
        var existing = _service.Get(sample.Key);
        // If the lookup finds nothing, the action reports a missing record and does not insert a
        // new one.
        if(!existing)
            return Failure(Lang.KH2(130671, "要更新的标准间记录不存在。"));
        existing.pmax = sample.pmax;
        existing.ff = sample.ff;
        existing.voc = sample.voc;
        existing.isc = sample.isc;
        existing.vpm = sample.vpm;
        existing.ipm = sample.ipm;
        existing.tmod = sample.tmod;
        existing.ord = sample.ord;
        existing.onlinetime = sample.onlinetime;
        existing.endtime = sample.endtime;
        existing.standardSrc= sample.standardSrc;
        existing.productiontype = sample.productiontype;
        existing.moduletype = sample.moduletype;
        var error = _service.Update(existing);
        // The service's error text is appended directly after the save-failed message.
        if(error.IsNotEmpty())
            return Failure(Lang.KH2(130841, "保存失败") + error);
        return Success(Lang.KH2(130686, "已保存"));
    }

    [HttpGet, Route("api/sample/downTemplate")]
    public IActionResult DownTemplate()
    {
        var bytes = _service.GenerateTemplate();
        // Both template downloads send the generated bytes as a generic binary stream, with null
        // as the last argument.
        return BytesResult(bytes, "application/octet-stream", null);
    }

    [HttpGet, Route("api/sample/downIVhistImportTemplate")]
    public IActionResult downIVhistImportTemplate()
    {
        var bytes = _service.IVhistImportTemplate();
        return BytesResult(bytes, "application/octet-stream", null);
    }

    [HttpPost, Route("api/sample/parseTemplate")]
    public IActionResult ParseTemplate()
    {
        // The upload is read as the raw request body, and an empty body fails before any parsing.
        var bytes = ReadPost();
        if(bytes.IsEmpty())
            return Failure(Lang.KH2(130674, "未提供有效的文件。"));
        try
        {
            var samples = _service.ParseTemplate(bytes);
            // A workbook that parses but yields zero rows counts as a failure, so the client never
            // receives an empty preview.
            if(samples.Length < 1)
                return Failure(Lang.KH2(130675, "Excel 文件中不包含有效行"));
            // This is a preview only: the parsed rows go back to the client and nothing is saved.
            return Success(new SamplesReply<Sample[]>(samples));
        }
        catch(Exception e)
        {
            // A parse exception is logged under the service name and then returned to the client
            // together with the exception.
            Apewer.Logger.Write("SampleService", "ParseTemplate", Lang.KH2(130673, "读取 Excel 文件失败。"), global::Extensions.Message(e));
            return Failure(Lang.KH2(130673, "读取 Excel 文件失败。"), e);
        }
    }


    [HttpPost, Route("api/sample/importTemplate")]
    public IActionResult ImportTemplate()
    {
        var bytes = ReadPost();
        if(bytes.IsEmpty())
            return Failure(Lang.KH2(130674, "未提供有效的文件。"));
        try
        {
            var samples = _service.ParseTemplate(bytes);
            if(samples.Length < 1)
                return Failure(Lang.KH2(130675, "Excel 文件中不包含有效行"));
            // Import runs only after at least one row has been parsed, and an empty error string
            // from Import means the import succeeded.
            var error = _service.Import(samples);
            if(error.IsEmpty())
                return Success(default,Lang.KH2(130672, "导入成功"));
            return Failure(error);
        }
        catch(Exception e)
        {
            Apewer.Logger.Write("SampleService", "ParseTemplate", Lang.KH2(130673, "读取 Excel 文件失败。"), global::Extensions.Message(e));
            return Failure(e);
        }
    }
}
