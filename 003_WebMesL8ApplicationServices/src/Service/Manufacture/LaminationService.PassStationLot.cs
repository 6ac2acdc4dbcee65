/*
 * Records a serial number passing the lamination station and consumes the material lots bound to
 * that workstation and work order. For customer "JK", and only when the CHECK_EVA_VALID_PERIOD
 * switch is on, it first rejects the pass if the oldest bound EVA lot is older than the configured
 * limit. Each part type in the work order's BOM must then have a bound wks_component row; missing
 * types are filled from wks_component_auto stock, and bound lots that cannot cover one more serial
 * are swapped for stock lots. The wks_component rows for this wks_id and work order are the shared
 * state the later steps read. After that it saves a visit record, moves assembly_status to the M15
 * process step, copies the bound lots into trace_componnet_lot, decrements their quantities and
 * fires an optional hook in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using Apewer.Source;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using RestSharp;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public partial class LaminationService : ILaminationService
    {
        /// <summary>
        /// Returns a LotInfoResponse whose ErrMsg describes the first check or write that failed;
        /// several checks return early before anything is written.
        /// </summary>
        public LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo,
             string v_shift_type, string Operator, string v_classTime, string UserName, string nowProcess,
             string ClassTypeName)
        {
            var result = new LotInfoResponse();
            // The work order row is only used for the customer test below; a missing work order
            // skips the EVA check.
            var woModel = _workOrderRepository.GetWoListByWorkOrder(v_wo).FirstOrDefault();

            //检查系统配置是否开启【开启后，扣料时检查eva有效期】 
            if (woModel != null && (woModel.customer == "JK"))
            {
                var evaCheckSetting = _dfInstanceAttributeRepository.GetAttribute("CHECK_EVA_VALID_PERIOD");
                // The check runs only when the instance attribute's string_value is exactly "1".
                if (evaCheckSetting != null && evaCheckSetting.string_value == "1")
                {
                    var evaTimeConfig = _configWorkstationAttributeRepository.GetAttributeConfig(process_code, "EVA_VALID_PERIOD");
                    // A missing limit for this process, or one with no int_value, blocks the pass
                    // instead of skipping the check.
                    if (evaTimeConfig == null || evaTimeConfig.int_value == null)
                    {
                        result.ErrMsg = Lang.KH2(20886, "未找到EVA有效期时间, 请检查配置!!!");
                        return result;
                    }
                    else
                    {
                        // Rows are ordered by create_date ascending, so TOP 1 gives the oldest
                        // bound EVA or EVA2 lot and therefore the largest minute span.
                        var SQLTime = string.Format(@"SELECT top 1  DATEDIFF(minute, b.create_date,GETDATE()) v_time_span
		                                FROM dbo.wks_component a
		                                inner join dbo.pack_material_lot b on a.lot_nbr=b.lot_nbr
		                                WHERE a.wks_id='{0}' AND a.workorder = '{1}' AND a.part_type IN ('EVA','EVA2')
		                                ORDER by b.create_date", EscapeSql(wks_id), EscapeSql(v_wo));
                        //已扣料的eva时间
                        var o_time = _packMaterialLotRepository.GetDataBySql(SQLTime);
                        var o_time_span = new BaseService<TimeMode>().ConvertDynamicToDto(o_time).FirstOrDefault();
                        if (o_time_span != null)
                        {
                            // The comparison is strict, so a span equal to the limit passes; for
                            // example, with a limit of 480, a lot split 500 minutes ago is
                            // rejected with 500 in the message.
                            if (o_time_span.v_time_span > evaTimeConfig.int_value)
                            {
                                result.ErrMsg = Lang.KH2(20887, "超过EVA有效期，距离分批时间:【{0}】分钟", o_time_span.v_time_span.ToString());
                                return result;
                            }
                        }
                        else
                        {
                            // When no bound EVA lot is found, the pass is refused, because the
                            // lot's age cannot be checked.
                            result.ErrMsg = Lang.KH2(20888, "未获取到分批时间");
                            return result;
                        }
                    }
                }
            }


            // Stays true only while every BOM part type has, or receives, a bound lot.
            var flag = true;
            //查询工单mbom值
            var WoBomlist = GetWoBom(SerialNo, process_code);
            if (WoBomlist.Count == 0)
            {
                result.ErrMsg = Lang.KH2(20903, "工单mbom值未绑定bom材料");
                return result;
            }
            // Groups BOM rows by part_type; for example, rows EVA, EVA and GLASS give (EVA,2) and
            // (GLASS,1). Only the key is used below.
            var woBom = WoBomlist.GroupBy(s => s.part_type).Select(s => new KeyValuePair<dynamic, int>(s.Key, s.Count()));

            //过站材料
            var sql = string.Format(@"select com.* from mes_main.dbo.wks_component com
                             left join mes_main.dbo.assembly_status a on a.workorder=com.workorder 
                             where com.wks_id = '{0}' and a.serial_nbr ='{1}' and com.lot_status = '1'", EscapeSql(wks_id), EscapeSql(SerialNo));
            // Components already bound to this workstation for the serial's work order, limited to
            // lot_status '1'.
            var woComponent = _packMaterialLotRepository.GetDataBySql(sql);

            //原始材料
            var sql1 = $@"select
                                    com.*
                                from
                                    mes_main.dbo.wks_component_auto com
                                    left join mes_main.dbo.assembly_status a on a.workorder = com.workorder
                                    LEFT JOIN mes_main.dbo.pack_material_lot b ON com.lot_nbr = b.lot_nbr
                                where
                                    com.wks_id = '{EscapeSql(wks_id)}'
                                    and a.serial_nbr = '{EscapeSql(SerialNo)}'
                                    AND (b.lot_qty_remaining - b.serial_requirement) > 0";
            // Candidate stock lots with something left after one serial's requirement, that is
            // lot_qty_remaining - serial_requirement > 0.
            var autoLots = _packMaterialLotRepository.GetDataBySql(sql1);

            foreach (var s in woBom)
            {
                // Only part types with no bound lot at all are handled; a type that already has a
                // lot is left as it is.
                if (woComponent.FindAll(x => x.part_type == s.Key).Count == 0
                   )
                {
                    //sps中无此类型的材料
                    if (autoLots.FindAll(x => x.part_type == s.Key).Count == 0)
                    {
                        //库存中无此类型的材料
                        flag = false;
                    }
                    else
                    {
                        // When several stock lots fit, the most recently created one is bound.
                        var autoLot = autoLots.FindAll(x => x.part_type == s.Key)
                                                 .OrderByDescending(x => x.created).FirstOrDefault();
                        var binding = new wks_component();
                        binding.wks_id = wks_id;
                        binding.workorder = v_wo;
                        binding.part_type = autoLot?.part_type;
                        binding.part_nbr = autoLot?.part_nbr;
                        binding.lot_nbr = autoLot?.lot_nbr;
                        // Status 1 matches the lot_status filter used when reading bound
                        // components.
                        binding.lot_status = (byte)1;

                        var insertError = _wksComponentRepository.Insert(binding);
                        if (!insertError.IsEmpty())
                        {
                            // A failed insert marks the pass as short of material, but the loop
                            // still tries the remaining part types.
                            flag = false;
                            Logger.Write("PasssStationLot", "叠层扣料", "叠层扣料", $"同步子批{autoLot?.lot_nbr}上料信息失败:{insertError}");
                        }
                        else
                        {
                            Logger.Write("PasssStationLot", "叠层扣料", "叠层扣料", $"同步子批{autoLot?.lot_nbr}上料信息成功");
                        }
                    }
                }
            }
            if (flag == false && WoBomlist.Count > 0)
            {
                // The BOM list is returned so the caller can show which materials are expected.
                result.WoBomlist = WoBomlist;
                result.ErrMsg = Lang.KH2(41005, "过站材料缺失，请补充");
                return result;
            }

            if (flag)
            {
                // Finds bound lots that cannot cover this serial; for example, remaining 2 with
                // requirement 3 gives qty -1 and is selected. part_type comes from the left-joined
                // batches_OriginBatches row.
                var SQL = $@"	select 	a.lot_qty_remaining-a.serial_requirement as qty,a.lot_nbr,a.part_nbr,a.workorder,b.part_type  from pack_material_lot a
                                     left join mes_main.dbo.batches_OriginBatches b
                                     on a.workorder = b.workorder and a.orig_batch_nbr = b.orig_batch_nbr and a.part_nbr = b.part_nbr
		                             WHERE a.lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component
			                            WHERE wks_id='{EscapeSql(wks_id)}' AND workorder='{EscapeSql(v_wo)}' )  and a.lot_qty_remaining-a.serial_requirement<0 and a.workorder='{EscapeSql(v_wo)}'";
                var v_result = _packMaterialLotRepository.GetDataBySql(SQL);
                if (v_result.Count > 0)
                {
                    List<LotNoEnough> notEnoughLots = new BaseService<LotNoEnough>().ConvertDynamicToDto(v_result);
                    foreach (var item in notEnoughLots)
                    {
                        // The short lot is unbound first, so that a replacement can be bound for
                        // the same part type.
                        var delet = _wksComponentRepository.Delete(x =>
                                     x.lot_nbr == item.lot_nbr
                                     && x.part_type == item.part_type
                                     && x.wks_id == wks_id
                                     && x.workorder == item.workorder);

                        // Reads the row back to confirm the delete; if it is still there, the pass
                        // stops before anything else is written.
                        var result_row = _wksComponentRepository.QuerySingle(x => x.lot_nbr == item.lot_nbr
                                      && x.part_type == item.part_type && x.wks_id == wks_id && x.workorder == item.workorder);
                        if (result_row != null)
                        {
                            Logger.Write("PasssStationLot", "叠层扣料", "叠层扣料", $"删除子批失败【{item.lot_nbr}】");
                            result.ErrMsg = "Delete lot failed. lot = [" + item.lot_nbr + "]";
                            return result;
                        }
                        // A replacement is bound only when the delete reported success.
                        if (delet == true)
                        {
                            // Replacements come from the stock lots read earlier, which already
                            // meet the positive-balance filter, and must match the part type, work
                            // order and workstation.
                            var autoLot = autoLots.FindAll(s => s.part_type == item.part_type && s.workorder == item.workorder &&
                                                             s.wks_id == wks_id).OrderByDescending(x => x.created).FirstOrDefault();
                            if (autoLot == null)
                            {
                                // The short lot is already unbound at this point and stays unbound
                                // when the pass is refused.
                                result.ErrMsg = Lang.KH2(20902, "材料不足,请补充材料,子批:【{0}】", item.lot_nbr);
                                return result;
                            }
                            var binding = new wks_component();
                            binding.wks_id = wks_id;
                            binding.workorder = v_wo;
                            binding.part_type = autoLot?.part_type;
                            binding.part_nbr = autoLot?.part_nbr;
                            binding.lot_nbr = autoLot?.lot_nbr;
                            binding.lot_status = (byte)1;
                            var insertError = _wksComponentRepository.Insert(binding);
                            if (!insertError.IsEmpty())
                            {
                                Logger.Write("PasssStationLot", "叠层扣料", "叠层扣料", $"同步子批{autoLot?.lot_nbr}上料信息失败:{insertError}");
                                result.ErrMsg = Lang.KH2(20902, "材料不足,请补充材料,子批:【{0}】", autoLot?.lot_nbr);
                                return result;
                            }
                            else
                            {
                                Logger.Write("PasssStationLot", "叠层扣料", "叠层扣料", $"同步子批{autoLot?.lot_nbr}上料信息成功");
                            }
                        }
                    }
                }
            }

            // Visit type "P" is written for this pass, together with shift, operators and class
            // data.
            var Visit = new trace_workstation_visit();
            Visit.serial_nbr = SerialNo;
            Visit.schedule_nbr = v_wo;
            Visit.wks_id = wks_id;
            Visit.wks_visit_date = DateTime.Now;
            Visit.visit_type = "P";
            Visit.shift_type = Convert.ToByte(v_shift_type);
            Visit.Operator = UserName;
            Visit.other_user = Operator;
            // With no class time given, today's long date string is parsed back, which gives today
            // at midnight.
            Visit.ClassTime = v_classTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToLongDateString()) : Convert.ToDateTime(v_classTime);
            Visit.ProcessCode = process_code;
            Visit.ClassTypeName = ClassTypeName;
            // Looks up the index and code of process M15 in the work order's process group, using
            // the serial's assembly_status row.
            var SQLStr = string.Format(@"select c.process_idx, c.process_code from assembly_status a
                               left join New_WorkOrder_info b on a.workorder = b.workorder
                               left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code = 'M15'
                                where serial_nbr = '{0}'", EscapeSql(SerialNo));
            List<dynamic> v_assemblyStatus = _assemblyStatusRepository.GetBySQL(SQLStr);
            var Sql = string.Empty;
            if (v_assemblyStatus != null && v_assemblyStatus.Count > 0)
            {
                var V_assemblyStatus = v_assemblyStatus.FirstOrDefault();

                // process_idx is concatenated unquoted as a number, and process_code as a quoted
                // string.
                Sql = "UPDATE assembly_status " + " SET process_idx=" + V_assemblyStatus.process_idx +
                      ", process_code='" + V_assemblyStatus.process_code + "'" +
                      " WHERE serial_nbr='" + EscapeSql(SerialNo) + "'";
            }

            var successFlag = true;
            // The visit is saved before the assembly update; its returned id links the trace rows
            // inserted below.
            var visitAiid = _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(Visit);

            // The update is skipped when no assembly_status row was found; zero affected rows is a
            // failure, but processing continues.
            if (!Sql.IsNull() && _assemblyStatusRepository.ExecuteSql(Sql) < 1)
            {
                result.ErrMsg = Lang.KH2(20901, "过站数据录入失败");
                successFlag = false;
            }

            // Every path with flag false has already returned, so this block runs on every pass
            // that reaches here.
            if (flag)
            {
                // Copies every lot bound to this workstation and work order into the trace, tagged
                // with the visit id and the supplier from pack_material_lot.
                var SQLInsert = $@"  INSERT INTO dbo.trace_componnet_lot(wks_visit_aiid,serial_nbr,wks_id,wks_visit_date,part_type,part_nbr,supplier_code,lot_nbr )
	SELECT {visitAiid},'{EscapeSql(SerialNo)}',a.wks_id,'{DateTime.Now.Lucid()}',a.part_type,a.part_nbr,b.supplier_code,a.lot_nbr
	FROM dbo.wks_component a
	left JOIN dbo.pack_material_lot b ON a.lot_nbr=b.lot_nbr and b.workorder='{EscapeSql(v_wo)}' WHERE a.wks_id='{EscapeSql(wks_id)}' AND a.workorder='{EscapeSql(v_wo)}';select @@identity";
                var insertedLots = _traceComponnetLotRepository.InsetBySql(SQLInsert);

                // Each bound lot for this work order is reduced by one serial's requirement.
                var consumeSql = $@"	UPDATE pack_material_lot  SET lot_qty_remaining=lot_qty_remaining-serial_requirement WHERE lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component WHERE wks_id='{EscapeSql(wks_id)}' AND workorder='{EscapeSql(v_wo)}' ) and  workorder='{EscapeSql(v_wo)}'";
                var consumedLots = _packMaterialLotRepository.UpdateBySql(consumeSql);
                // The pass fails if the visit id, the trace insert count or the updated lot count
                // is below 1; the rows already written remain.
                if (visitAiid < 1 || insertedLots < 1 || consumedLots < 1)
                {
                    result.ErrMsg = Lang.KH2(20901, "过站数据录入失败");
                    successFlag = false;
                }
            }

            if (successFlag == true)
            {
                // The hook runs through RuntimeUtility.InBackground, and only when none of the
                // writes above reported a failure.
                RuntimeUtility.InBackground(() =>
                {
                    // No hook call is made unless the M15HookOk address is configured.
                    if(Config.M15HookOk.NotEmpty())
                    {
                        // Under the "talbefen" profile, the hook is a GET whose {icbcode}
                        // placeholder is filled from the workstation's icb_ecode.
                        if (Config.Profile == "talbefen")
                        {
                            var icbcode = "";

                            using (SqlClient connection = Config.MesMain())
                            {
                                 // A null cell becomes an empty string, so a workstation with no
                                 // code is skipped by the test below.
                                 icbcode = connection.Cell("select icb_ecode from config_workstation where wks_id = '" + EscapeSql(wks_id) + "'") ?? "";
                            }

                            if (icbcode.NotEmpty())
                            {
                                // The timeout is 30*1000, that is 30000 ms; the response text is
                                // only logged.
                                var returnResult = NetworkUtility.HttpGet(Config.M15HookOk.Replace("{icbcode}", icbcode), 30*1000).ResponseData.Text();
                                Logger.Write("叠层钩子", "OK", returnResult);
                            }
                        }
                        else
                        {

                            var M15Msg = "";

                            if (wks_id.NotEmpty())
                            {
                                Json.ForceAll = true;
                                // The JSON body has the workstation id as its key and "1" as its
                                // value.
                                var jsonModel = Json.From(new KeyValue<string,string>(wks_id.ToString(), "1"));

                                byte[] dataBuffer = jsonModel.ToString().Bytes();

                                var serviceResponse = NetworkUtility.HttpPost(Config.M15HookOk, dataBuffer, 10000, "application/json");
                                // Any status other than the string "200" is logged as NG, and its
                                // exception text becomes the message.
                                if (serviceResponse.ResponseStatus != "200")
                                {
                                    M15Msg = serviceResponse.Exception.ToString();
                                    Logger.Write("叠层过站钩子", "NG", serviceResponse.Exception);
                                }
                                else
                                {
                                    var recData = serviceResponse.ResponseData.Text();
                                    var apiResponse = Apewer.Json.From(recData);

                                    var data = Json.From(apiResponse["data"]);
                                    // When succeeded is "true", a message is taken only if data is
                                    // non-empty and data.success is not "true"; otherwise the
                                    // errors field is used.
                                    if (apiResponse["succeeded"].ToString() == "true")
                                    {
                                        if (data["success"] != "true" && !string.IsNullOrEmpty(apiResponse["data"]))
                                        {
                                            M15Msg = data["msg"].ToString();
                                        }
                                    }
                                    else
                                    {
                                        M15Msg = apiResponse["errors"].ToString();
                                    }
                                    Logger.Write("叠层过站钩子", "OK", recData);
                                }

                            }

                            // Stores the hook message, empty when nothing was reported, on the
                            // response object.
                            result.m15Msg = M15Msg;
                        }
                    }
                }, false);
            }

            // The result may carry ErrMsg from the assembly or trace writes even though the visit
            // was saved.
            return result;
        }
    }
}
