/*
 * Provides endpoints for handling virtual barcodes per machine (wksId). They manage virtual ID
 * configuration, check that a start and end barcode fall within a work order, hand out the next
 * barcode to the production line and take back its result, read write history and recent write
 * details, and request, dispatch and execute label prints. Every action delegates to
 * IVirtualIdService. Actions that get back a message string treat a non-empty message as failure
 * and otherwise reply with success, while query actions return the service result unchanged. Print
 * requests and executions also pass the caller's IP and user name to the service.
 */
using System;
using Apewer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Manufacture;

[ApiController]
public class VirtualIdController : BaseController
{
    private readonly ILogger<WeldingController> _logger;
    private readonly IVirtualIdService _virtualIdService;

    public VirtualIdController(ILogger<WeldingController> logger,
        IVirtualIdService virtualIdService)
    {
        _logger = logger;
        _virtualIdService = virtualIdService;
    }

    /// <summary>
    /// 校验起始及终止的可用性
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [Caption("校验起始终止条码是否在工单内")]
    [HttpPost, Route("api/virtualId/checkNumber")]
    public IActionResult CheckNumber(VirtualCheckRequestModel request)
    {
        // Only the message matters here, and on success the reply carries an empty string as its
        // data.
        var msg = _virtualIdService.CheckNumberIsVaild(request);
        if (!string.IsNullOrEmpty(msg))
            return Failure(msg);
        return Success("");
    }

    /// <summary>
    /// 添加虚拟ID配置
    /// </summary>
    /// <param name="addModel"></param>
    /// <returns></returns>
    [Caption("添加虚拟id配置信息")]
    [HttpPost, Route("api/virtualId/add")]
    public IActionResult AddConfig(VirtualIdConfigAddModel addModel)
    {
        var msg = _virtualIdService.AddVirtualIdConfig(addModel);
        if (!string.IsNullOrEmpty(msg))
            return Failure(msg);
        return Success("");
    }

    /// <summary>
    /// 查询虚拟id配置信息
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [Caption("查询对应机台 工单下的虚拟id配置信息")]
    [HttpPost, Route("api/virtualId/query")]
    public IActionResult QueryConfig(VirtualIdConfigQueryModel request)
    {
        // The controller does no validation here, so whatever the service returns, including an
        // empty result, is sent as success.
        var config = _virtualIdService.QueryVirtualIdConfig(request);
        return Success(config);
    }

    /// <summary>
    /// 编辑虚拟id配置信息
    /// </summary>
    /// <param name="editModel"></param>
    /// <returns></returns>
    [Caption("添加虚拟id配置信息")]
    [HttpPost, Route("api/virtualId/edit")]
    public IActionResult EditConfig(VirtualIdConfigEditModel editModel)
    {
        var msg = _virtualIdService.EditVirtualIdConfig(editModel);
        if (!string.IsNullOrEmpty(msg))
            return Failure(msg);
        return Success("");
    }

    /// <summary>
    /// 调整虚拟id配置的存在状态
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [Caption("调整虚拟ID配置信息记录状态")]
    [HttpPost, Route("api/virtualId/change")]
    public IActionResult ChangeConfigStatus(VirtualIdChangeModel model)
    {
        var msg = _virtualIdService.ChangeVirtualIdConfig(model);
        if (!string.IsNullOrEmpty(msg))
            return Failure(msg);
        return Success("");
    }

    /// <summary>
    /// 查询写入条码历史纪录
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [Caption("查询写入条码历史数据")]
    [HttpPost, Route("api/virtualId/list")]
    public IActionResult NumberList(NumberQueryModel request)
    {
        var list = _virtualIdService.NumberQuery(request);
        return Success(list);
    }

    /// <summary>
    /// 呼叫条码
    /// </summary>
    /// <returns></returns>
    [HttpGet, Route("api/virtualId/get")]
    public IActionResult GetNumberByMachine(string wksId)
    {
        // The line's request and the service reply are both logged with the local time, and the
        // reply is serialized to JSON, so each barcode handed out can be matched to its caller in
        // the log.
        _logger.LogInformation(DateTime.Now.ToString() + ",流水线获取" + wksId + "条码");
        var res = _virtualIdService.GetNewNumberByMachine(wksId);
        _logger.LogInformation(DateTime.Now.ToString() + ",接口返回" + wksId + "数据：" + Json.SerializeObject(res));
        // The returned object carries its own msg field, and when that field is empty the whole
        // object, not just the barcode, goes back to the line.
        if (!string.IsNullOrEmpty(res.msg))
            return Failure(res.msg);
        return Success(res);
    }
    /// <summary>
    /// 流水线回写结果
    /// </summary>
    /// <param name="key"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    [HttpGet, Route("api/virtualId/lineWriteBack")]
    public IActionResult lineReturnData(string key, string result)
    {
        _logger.LogInformation(DateTime.Now.ToString() + ",流水线回写" + key+"数据："+result);
        // The line reports the outcome for a key it was given earlier, and on success the empty
        // message itself is sent back as data.
        var msg = _virtualIdService.LineReturn(key, result);
        if (!string.IsNullOrEmpty(msg))
            return Failure(msg);
        return Success(msg);
    }

    /// <summary>
    /// 获取写入纪录详情
    /// </summary>
    /// <returns></returns>
    [HttpGet, Route("api/virtualId/latestWriteDetail")]
    public IActionResult LatestWriteDetail(string wksId, long after = 0)
    {
        if (wksId.IsEmpty())
            return Failure(Lang.KH2(130690, "没有指定机台号。"));
        // The after parameter defaults to 0, so leaving it out counts the same as giving no start
        // time; any non-zero value is passed to the service unchanged.
        if (after == 0)
            return Failure(Lang.KH2(130689, "没有指定起始时间。"));
        var details = _virtualIdService.LatestWriteDetail(wksId, after);
        return Success(details, "ok");
    }

    /// <summary>
    /// 请求打印
    /// </summary>
    /// <returns></returns>
    [HttpGet, Route("api/virtualId/print")]
    public IActionResult Print(string wksId, string code)
    {
        // IP and UserName come from the base controller, so the service can record which client
        // and user asked for the print.
        var msg = _virtualIdService.RequestPrint(IP, UserName, wksId, code);
        if (!string.IsNullOrEmpty(msg))
            return Failure(msg);
        return Success(null,  "ok");
    }

    /// <summary>
    /// 请求打印
    /// </summary>
    /// <returns></returns>
    [HttpPost, Route("api/virtualId/print")]
    public IActionResult Print(PrintRequestModel request)
    {
        // The POST form only unpacks the model and reuses the GET action, so both routes share the
        // same checks and the same reply.
        return Print(request.WksId, request.Code);
    }

    /// <summary>
    /// 分派打印请求
    /// </summary>
    /// <returns></returns>
    [HttpGet, Route("api/virtualId/dispathPrint")]
    public IActionResult DispatchPrint(string areaCode, string lineId, string wksId,long after)
    {
        // This returns the print requests the service selects for the given area, line, machine
        // and after value, without checking any message.
        var printRequests = _virtualIdService.DispatchPrint(areaCode,lineId,wksId,after);
        return Success(printRequests);
    }

    /// <summary>
    /// 执行打印
    /// </summary>
    /// <returns></returns>
    [HttpGet, Route("api/virtualId/ExecutePrint")]
    public IActionResult ExecutePrint(string code,string serialNbr)
    {
        // Execution also passes the IP and user name; a non-empty message means failure, and
        // otherwise the reply carries no data and "ok".
        var msg = _virtualIdService.ExecutePrint(IP, UserName,  code, serialNbr);
        if (!string.IsNullOrEmpty(msg))
            return Failure(msg);
        return Success(null, "ok");
    }
}
