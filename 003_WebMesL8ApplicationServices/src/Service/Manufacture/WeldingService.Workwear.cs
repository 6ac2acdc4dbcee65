/*
 * Logs a workwear traceability scan for a component serial number and reports the outcome as a
 * string. Blank serial or workwear barcode values are rejected before any lookup. The serial's
 * assembly status is queried, and one log row is written, with result NG when no status row exists
 * and OK otherwise.
 */
using AutoMapper;
using Newtonsoft.Json;
using System;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public partial class WeldingService: IWeldingService
    {
        /// <summary>
        /// Returns an empty string only when the serial has an assembly status row and the OK log
        /// row is saved; every other path returns a localized message.
        /// </summary>
        public string workwearTraceability(WorkwearModel model)
        {
            if (model.serial_nbr.IsEmpty())
            {
                return Lang.KH2(40215, "请输入组件序列号");
            }
            if (model.workwear_nbr.IsEmpty())
            {
                return Lang.KH2(21313, "请输入工装条码号");
            }
            assembly_status assembly_Status = this._assemblyStatusRepository.QuerySingle(it=>it.serial_nbr ==model.serial_nbr);
            // A missing status row is still logged as NG, so the rejected scan leaves a record
            // before the message is returned.
            if (assembly_Status == null)
            {
                //未生码
                wks_Workwear_Log insert = new wks_Workwear_Log
                {
                    serial_nbr = model.serial_nbr,
                    workwear_nbr = model.workwear_nbr,
                    create_date = DateTime.Now,
                    wks_id = model.wks_id,
                    Operator = model.user,
                    Message = "该序列号" + model.serial_nbr + "系统未生码",
                    result = "NG"
                };
                // If this insert fails, the insert-failure message replaces the missing-serial
                // message.
                if(!this._wksWorkwearLogRepository.AddSingleBool(insert))
                {
                    return Lang.KH2(131383, "工装追溯记录插入失败");
                }
                return Lang.KH2(131384, "条码:【{0}】系统未生码", model.serial_nbr);
            }
            wks_Workwear_Log wks_Workwear_Log = new wks_Workwear_Log
            {
                serial_nbr = model.serial_nbr,
                workwear_nbr = model.workwear_nbr,
                create_date = DateTime.Now,
                wks_id = model.wks_id,
                Operator = model.user,
                Message = "",
                result = "OK"
            };
            if (!this._wksWorkwearLogRepository.AddSingleBool(wks_Workwear_Log))
            {
                return Lang.KH2(131383, "工装追溯记录插入失败");
            }
            // The caller treats an empty string as success.
            return "";
        }
    }
}
