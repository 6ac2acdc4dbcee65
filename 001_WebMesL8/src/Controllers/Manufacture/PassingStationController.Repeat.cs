/*
 * Handles workstation pass-through requests: serial entry, BOM lookup, lot entry, pass counts and
 * user lookup. Each action that takes a model runs its FluentValidation-style validator first and
 * returns only the first error. Serial entry works as a chain. WksVisitCheck either reports an
 * error or gives a work order. With a work order, PasssStationLot builds the response. The
 * response may then get the workstation's lot list and, for process N50 with printing on, a print
 * job and the serial's records.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.Base;
using WebMes_L8.Infrastructure.Entity.L4;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class PassingStationController : BaseController
    {
        private readonly ILogger _logger;
        private readonly IPassingStationService _passingStationService;
       
        public PassingStationController(ILogger<PassingStationController> logger, IPassingStationService passingStationService)
        {
            _logger = logger;
            _passingStationService = passingStationService;
        }
        /// <summary>
        /// 工作站返回输入信息
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/passingStation/serialEnter")]
        public IActionResult SerialNOEnter(PassingStationModel model)
        {
            // Trimming happens before validation, so a serial with only spaces around it is
            // checked in its trimmed form. A null SerialNo throws here, before the validator runs.
            model.SerialNo = model.SerialNo.Trim();
            var validator = new PassingStationValidator();
            var validResult = validator.Validate(model);
            if (!validResult.IsValid)
                return Failure(validResult.Errors[0].ErrorMessage);
            string userName = UserName;
            //工作台进站返回信息
            var res = _passingStationService.WksVisitCheck(model.SerialNo, model.WksId);
            // The color is only looked up for process codes N50 or M45 and a non-null result. This
            // runs before the VErrorMsg check, so an error result can still trigger the lookup.
            if (res != null && (model.ProcessCode == "N50" || model.ProcessCode == "M45"))
            {
                string color = _passingStationService.GetColor(model.SerialNo);
                res.Color = color;
            }
            // A null check result gives a failure with no message.
            if (res == null)
                return Failure();
            if (res.VErrorMsg != null)
            {
                return Failure(res.VErrorMsg);
            }
            else
            {
                if (res.VWo != null)
                {
                    // Runs only when there is no error text and a work order was found.
                    var resp = _passingStationService.PasssStationLot(res.VWo, model.ProcessCode, model.WksId, model.SerialNo, model.ShiftType, model.OperationInfo, model.ClassTime, userName);
                    // The lot list for this workstation and work order is attached only when the
                    // request carries no PreviousNo.
                    if (model.PreviousNo == null)
                    {
                        var list = _passingStationService.GetLotList(model.WksId, res.VWo);
                        resp.LotList = list;
                    }
                    // Both conditions are needed: printing must be requested and the process must
                    // be N50. RecordList is fetched after PrintBar returns.
                    if (model.isPrint && model.ProcessCode == "N50")
                    {
                        _passingStationService.PrintBar(model.SerialNo);
                        var list = _passingStationService.GetRecordBySerial(model.SerialNo);
                        resp.RecordList = list;
                    }
                    return Success(resp);
                }
                // No error text and no work order: a failure with no message.
                return Failure();
            }
        }

        /// <summary>
        /// 查询工单Bom
        /// </summary>
        /// <returns></returns>
        [HttpPost,Route("api/passingStation/GetBom")]
        public IActionResult GetBomByCode(PassingStationModel model)
        {
            var validator = new PassingStationValidator();
            var validResult = validator.Validate(model);
            if(!validResult.IsValid)
                return Failure(validResult.Errors[0].ErrorMessage);
            // Returns whatever GetWoBom gives, with no check for null or empty.
            var result = _passingStationService.GetWoBom(model.SerialNo, model.ProcessCode);
            return Success(result);
        }



        /// <summary>
        /// 过站栏位进站完成返回
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/passingStation/lotEnter")]
        public IActionResult GetLotInfoByLotNbr(LotInfoMode model)
        {
            var validator = new GetLotInfoByLotNbrValidator();
            var validResult = validator.Validate(model);
            if (!validResult.IsValid)
                return Failure(validResult.Errors[0].ErrorMessage);
            var result = _passingStationService.GetLotInfo(model);
            // The service reports problems through ErrMsg instead of by throwing.
            if (result.ErrMsg!=null)
            {
                return Failure(result.ErrMsg);
            }
            return Success(result);
        }

        /// <summary>
        /// 过站数量
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/passingStation/getPassNum")]
        public IActionResult GetNum(PassNumMode model)
        {
            var validator = new GetPassNumModeValidator();
            var validResult = validator.Validate(model);
            if (!validResult.IsValid)
                return Failure(validResult.Errors[0].ErrorMessage);
            // ShiftType goes through Convert.ToByte, so "2" becomes 2, and a value above 255 or
            // one that is not numeric throws; ClassTime must parse as a date. Nothing here catches
            // those exceptions.
            int num = _passingStationService.GetPassWorkstationVisit(model.WksId, Convert.ToByte(model.ShiftType), Convert.ToDateTime(model.ClassTime));
            return Success(num);
        }

        /// <summary>
        /// 获取员工名称
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/passingStation/getUser")]
        public IActionResult GetUserInfo(string userName)
        {
            // ToTrim runs before IsEmpty, so a name made only of whitespace is rejected.
            if(userName.ToTrim().IsEmpty())
                return Failure(Lang.KH2(130669, "未指定要搜索的名称"));

            // A null result means no matching user, which gives the not-found reply.
            df_user user = _passingStationService.GetUserInfo(userName);
            if(user!=null)
                return Success(user);
            return Failure(Lang.KH2(130670, "未查到用户"));
        }
    }
}
