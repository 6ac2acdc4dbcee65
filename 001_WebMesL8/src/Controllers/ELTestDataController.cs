/*
 * Holds the constructor-injected services for the ELTestDataController actions and the endpoints
 * used by EL stations for barcode dispatch, single-piece repair, lamination settings and
 * series-weld defect upload. Each action calls one service method inside a try block and records
 * request and response in ApiLog with status 1 or 0. It answers with Success or Failure, except
 * the defect upload, which returns a JSON string it builds itself.
 */
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.Service.Manufacture;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;

namespace WebMes_L8.Controllers
{   [ApiController]
    public partial class ELTestDataController : BaseController
    {
        private ILogger<ELTestDataController> _logger; // 日志
        private IELTestDataService _ielTestDataService; // EL测试数据操作
        private readonly IRepairService _repairService;// 维修

        private readonly IAfterLaminationService _afterLaminationService;//外观检验数据操作
        private readonly ILaminationService _laminationService;//Lamination相关数据操作
        private readonly IAutoVisitRepository _autoVisitRepository;//自动化工位数据操作
        private readonly IFramingService _framingService; //幅得数据操作

        /// <summary>
        /// ASP.NET Core dependency injection supplies these services; the repair, logger and EL
        /// test-data services are the ones the actions call.
        /// </summary>
        public ELTestDataController(ILogger<ELTestDataController> logger,
                                    IELTestDataService ielTestData,
                                    IRepairService repairService, 
                                    ILaminationService laminationService,
                                    IAutoVisitRepository autoVisitRepository,
                                    IFramingService framingService
                                    )
        {
            _logger = logger;
            _ielTestDataService = ielTestData;
            _repairService = repairService;
            _laminationService = laminationService;
            _autoVisitRepository = autoVisitRepository;
            _framingService = framingService;

        }

        /// <summary>
        /// EL接收条码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("mes/lot/lotDispatch")]
        public IActionResult LotDispatch(List<ELTestDataRequest> request)
        {

            try
            {
                // The whole list of barcodes goes to the service in one call. Request and result
                // are logged with status 1; on an exception, the serialized exception is logged
                // with status 0 before Failure is returned.
                var common = _ielTestDataService.SetBarcodeInfo(request);

                ApiLog.Received("mes/lot/lotDispatch", JsonConvert.SerializeObject(request), "1", JsonConvert.SerializeObject(common));
                return Success(common);
            }
            catch (Exception ex)
            {
                ApiLog.Received("mes/lot/lotDispatch", JsonConvert.SerializeObject(request), "0", JsonConvert.SerializeObject(ex));
                _logger.LogError(ex,ex.Message);
                return Failure(ex);
            }
        }

      


        /// <summary>
        /// 单片维修接口
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("mes/lot/serialRepair")]
        public IActionResult SerialRepair(SerialRepair request)
        {

            try
            {
                var common = _ielTestDataService.SerialRepair(request);

                ApiLog.Received("mes/lot/serialRepair", JsonConvert.SerializeObject(request), "1", JsonConvert.SerializeObject(common));
                // The service's result flag chooses between Success and Failure, while ApiLog
                // marks the call 1 either way because no exception occurred.
                if(common.result)
                {
                    return Success(common);
                }
               
                return Failure(common);
            }
            catch (Exception ex)
            {
                ApiLog.Received("mes/lot/serialRepair", JsonConvert.SerializeObject(request), "0", JsonConvert.SerializeObject(ex));
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 获取Laminat Setting值
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("mes/Laminat/getSetting")]
        
        public IActionResult getLaminatSetting(LaminatSettingRequest request)
        {

            try
            {
                    var common = _ielTestDataService.GetLaminatSetting(request);
                    ApiLog.Received("mes/Laminat/getSetting", JsonConvert.SerializeObject(request), "1", JsonConvert.SerializeObject(common));

                    return Success(common);
            }
            catch (Exception ex)
            {
                // Errors here are recorded only in ApiLog, not in _logger.
                ApiLog.Received("mes/Laminat/getSetting", JsonConvert.SerializeObject(request), "0", JsonConvert.SerializeObject(ex));

                return Failure(ex);
            }
        }

        /// <summary>
        /// This action shares the name LotDispatch with the barcode dispatch action but differs by
        /// parameter type and route. It returns a hand-built JSON string instead of an
        /// IActionResult.
        /// </summary>
        [HttpPost]
        [Route("mes/el/strandELDefects")]
        public string LotDispatch(StrandELDefectsRequest request)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",EL串焊机接入的数据:" + JsonConvert.SerializeObject(request));
            try
            {
                StrandELDefectsRequestValidator validator = new StrandELDefectsRequestValidator();
                // Only the first validation error is reported, as msg with success false, and the
                // service is not called.
                var results = validator.Validate(request);
                if (!results.IsValid)
                {
                    ApiLog.Received("mes/el/strandELDefects", JsonConvert.SerializeObject(request), "0", results.Errors[0].ErrorMessage);
                    return "{ \"success\":false,\"msg\":\"" + results.Errors[0].ErrorMessage + "\"} ";
                }
                string result = _ielTestDataService.SetStrandELDefects(request);
                ApiLog.Received("mes/el/strandELDefects", JsonConvert.SerializeObject(request), "1", JsonConvert.SerializeObject(result));
                // A null or empty string from the service means the save succeeded; any other
                // string becomes the msg of a failure response.
                return string.IsNullOrEmpty(result) ? "{\"success\":true,\"msg\":\"保存成功\"}" : "{ \"success\":false,\"msg\":\"" + result + "\"}";
            }
            catch (Exception ex)
            {
                ApiLog.Received("mes/el/strandELDefects", JsonConvert.SerializeObject(request), "1", JsonConvert.SerializeObject(ex));

                // Exceptions are answered in the same success/msg JSON shape, with the exception
                // message as msg.
                return "{\"success\":false,\"msg\":\"" + ex.Message.ToString() + "\"}";
            }
        }
    }
}
