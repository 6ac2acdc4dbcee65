/*
 * Records each module that passes the separator as a pile log and, when graded packaging is on,
 * turns each pile flagged full into a pallet. AddSeparatorLogAll builds the log, packs any full
 * positions through PackFullPosition, then numbers the new log by its pile's unpacked count and
 * stores it. PackFullPosition reads a pile's unpacked logs with flag 1 and checks them against
 * assembly rows that have no pallet yet. In one unit-of-work transaction it then writes the pallet
 * number to those rows and logs, adding a pack_pallets row except for XBZ work orders under the
 * quadaro profile. Logs whose module count does not match the pile quantity get flag 2 and drop
 * out of later packing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Apewer;

using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Utils;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;
using Microsoft.Extensions.Logging;

namespace WebMes_L8.Application.Services.Service.Base
{
    #region IELTestDataService
    public partial class ELTestDataService : IELTestDataService
    {
    }
    #endregion

    #region ELTestData_添加数据
    public partial class ELTestDataService
    {

        #region 添加EL检测记录 日志
        /// <summary>
        /// Returns true on every path that finishes; failures surface only as exceptions, such as
        /// the one PackFullPosition rethrows, and in the graded branch such an exception stops the
        /// new log from being stored.
        /// </summary>
        public bool AddSeparatorLogAll(PackDetailResult model, string serialNbr, string line, string rule_string, List<Position> fullPosition, string msg)
        {
            // Looks up the reported pile by its position code; when no entry matches, pos is null
            // and the default sequence is 1.
            var pos = fullPosition.Find(s => s.position == model.sep_pos);


            // pack_seq starts as the pile's current quantity plus one, so quantity 3 gives 4; the
            // graded branch overwrites it. return_value holds the comma-joined sep_pos_list, or an
            // empty string when that list is null.
            separator_pack_log log = new separator_pack_log
            {
                aiid = TextUtility.Key(),
                serial_nbr = serialNbr,
                line_id = line,
                return_value = string.Join(",", model.sep_pos_list ?? new List<string>()),
                rule_string = rule_string,
                pack_seq = pos != null ? 
                pos.quantity + 1 : 1,
                request_time = DateTime.Now.Lucid(),
                error_msg = msg
            };

            if (Config.GradedPackaging)
            {
                //分档包装

                foreach (var item in fullPosition.FindAll(s => s.isfull))
                {
                    // Full piles are packed before the new log is written, so the new log cannot
                    // be swept into their pallets.
                    PackFullPosition(item, line);
                }

                // Doubling single quotes keeps line and sep_pos inside the SQL string literals;
                // the query selects this line's logs for the pile that have no pallet yet.
                var sql1 = $" select * from mes_level2_iface.dbo.separator_pack_log where (pack_pallet is null or pack_pallet='' ) and line_id='{line?.Replace("'", "''")}' and return_value ='{model.sep_pos?.Replace("'", "''")}' ";
                var datalogs = _separatorPacklogRepository.Query<separator_pack_log>(sql1);
                // With graded packaging, the sequence follows the pile's unpacked count, so a pile
                // with no unpacked logs restarts at seq 1.
                log.pack_seq = datalogs.Count() + 1;
                // For example, two unpacked logs on the pile give the new log pack_seq 3.
                _separatorPacklogRepository.Addlog(log);
            }
            else
            {
                // Without graded packaging no pile is packed here, and pack_seq keeps the
                // quantity-plus-one value.
                _separatorPacklogRepository.Addlog(log);
            }
            return true;
        }
          
        /// <summary>
        /// Packs one pile into a pallet when its unpacked logs match its quantity. It returns
        /// without packing when there are no logs or the counts differ, and turns any exception
        /// into a new one whose message carries the pile number.
        /// </summary>
        public void PackFullPosition(Position position, string lineId)
        {
            try
            {
                var  Module_Type = "1";
                ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(position), "1", "正在执行第" + position.position + "垛位包装");
                // Only logs with flag 1, an empty pallet and this line are candidates, so logs
                // flagged 2 by an earlier mismatch are skipped.
                var data = _separatorPacklogRepository.QueryList(s => s.return_value == position.position && s.pack_pallet == "" && s.line_id == lineId&&s.flag==1);//return_value = 垛位
                if (data.Count == 0)
                {
                    return;
                }
                // Joins serials with "','" so that, inside the quotes of the IN clause below, each
                // becomes its own literal; serials A and B give ('A','B').
                var serialNbrs = string.Join("','", data.Select(s => s.serial_nbr?.Replace("'", "''")).ToList());
                // Only modules that still have no pallet and whose status is not H count toward
                // the pile.
                var sql = $"select * from  assembly_status where serial_nbr in ('{serialNbrs}') and (pallet_nbr is null or pallet_nbr = '') and serial_status != 'H'";
                var asslist = _iAssemblyStatusRepository.Query<assembly_status>(sql).ToList();

                // For example, a pile of quantity 30 whose logs find only 29 eligible modules
                // fails. The update matches on serial alone, so every log row of those serials
                // gets flag 2 and no later call selects them.
                if (asslist.Count() != position.quantity)
                {
                    ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(position), "1", "正在执行第" + position.position + "垛位包装失败，包装组件数量[" + asslist.Count() + "]和垛位数量[" + position.quantity + "]不一致，请确认,失败条码为：[" + serialNbrs + "]");
                    var failedLogSql = $"update mes_level2_iface.dbo.separator_pack_log set flag = 2 where serial_nbr in ('{serialNbrs}')";
                     _separatorPacklogRepository.ExecuteSql(failedLogSql);
                    return;
                }
                // The log with the lowest pack_seq supplies the serial for the pallet code and the
                // rule string for the pallet row.
                var fristPack = data.OrderBy(s => s.pack_seq).FirstOrDefault();//版型码 选取第一条的版型码
                // Falls back to the first eligible module when that serial's assembly row was
                // filtered out; an empty list would throw here and land in the catch.
                var ass = asslist.Find(s => s.serial_nbr == fristPack.serial_nbr) ?? asslist[0];
                var sql1 = $" select * from mes_level2_iface.dbo.separator_lines where line_id = '{lineId?.Replace("'", "''")}'";
                // Area code and line description come from the line's first separator_lines row
                // and are null when the line has none.
                var separator_Lines = _separatorRuleSettingRepository.Query<separator_lines>(sql1).FirstOrDefault();//分档机线别信息
                PalletCodeGenerate generate = new PalletCodeGenerate(new CreateCodeModel()
                {
                    WorkOrder = ass.ex_workorder,
                    AreaCode = separator_Lines?.area_code
                });
                int seq = 0;
                string palletCode = "";
                
                //力诺特殊的一款工单类型，只保存包装过箱记录
                if (Config.Profile == "quadaro" && (ass.ex_workorder.Contains("XBZ")))
                {
                    // This branch writes no pallet or assembly rows: the code is "Pack" plus a
                    // time stamp and is stored only on the pile's logs.
                    palletCode = $"Pack{DateTime.Now.Stamp()}";
                    StringBuilder stringlog = new StringBuilder();
                    foreach (var dt in data)
                    {
                        dt.pack_pallet = palletCode;
                        stringlog.Append("update mes_level2_iface.dbo.separator_pack_log set pack_pallet ='" + palletCode?.Replace("'", "''") + "'   where aiid='" + dt.aiid?.Replace("'", "''") + "'");
                    }

                    _unitOfWork.InTran(() =>
                    {
                        // The returned count must equal the number of logs, otherwise the body
                        // returns false without the success log.
                        int syncedLogs = _separatorPacklogRepository.ExecuteSql(stringlog.ToString());
                        if (syncedLogs != data.Count)
                        {
                            return false;
                        }

                        ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(position), "0", "第" + position.position + "垛位包装成功");
                        return true;
                    });

                }
                else
                {
                    //托盘码
                    palletCode = generate.CreatePalletCode(_workOrderRepository, _woAttributeDataRepository, _woAttributeOptionRepository, fristPack.serial_nbr, 1, ass, Module_Type, out seq);

                     //托盘包装表
                    pack_pallets packPalletData = new pack_pallets
                    {
                        pallet_nbr = palletCode,  
                        wks_id = separator_Lines?.line_desc + "分档机",
                        pallet_qty = (byte)position.quantity,
                        pack_date = DateTime.Now,       
                        product_code = ass.product_code,       
                        workorder = ass.ex_workorder,             
                        mark_label = "",
                        power_grade = (short)ass.power_grade,    
                        current_grade = ass.current_grade,         
                        final_grade = ass.final_grade,       
                        cell_color = "",
                        is_bond = byte.MinValue,
                        bonded_code = "N/A",
                        pitch_hole = "N/A",
                        jbox_type = ass?.jbox_status,
                        cell_crys_type_id = "",
                        workorder_original = ass.workorder,
                        packrule_string = fristPack.rule_string,  
                        product_code_original = ass.product_code,
                        end_time = DateTime.Now,
                        mod_color = ass.Module_Color,       
                        frame_length_desc = "",    
                        is_DownshiftPack = false,
                        FullNumber = position.quantity,
                        pallet_status = (byte)PalletStatusEnum.已封箱,
                        Operators = "",    //包装人
                        WarehousApplyTime = DateTime.Now,
                        WarehousTime = DateTime.Now,
                    };

                    // Each module gets one UPDATE in a single batch, and its matching log supplies
                    // the rule string and pack_seq; the modules were selected by those same
                    // serials.
                    StringBuilder assemblySql = new StringBuilder();
                    StringBuilder stringlog = new StringBuilder();
                    foreach (var li in asslist)
                    {
                        //托盘条码 规则串 垛位顺序 包装时间 组件条码
                        var log = data.Find(s => s.serial_nbr == li.serial_nbr);
                        assemblySql.Append(string.Format(" update mes_main.dbo.assembly_status set pallet_nbr ='{0}' , packrule_string='{1}' , pack_seq={2},pack_date ='{3}' where serial_nbr='{4}'", palletCode?.Replace("'", "''"), log.rule_string?.Replace("'", "''"), log.pack_seq, DateTime.Now.Lucid(), li.serial_nbr?.Replace("'", "''")));
                    }

                    // Logs are updated by aiid, one statement per log, so the batch's expected row
                    // count is the number of logs rather than the number of modules.
                    foreach (var item in data)
                    {
                        item.pack_pallet = palletCode;
                        stringlog.Append("update mes_level2_iface.dbo.separator_pack_log set pack_pallet ='" + palletCode?.Replace("'", "''") + "'   where aiid='" + item.aiid?.Replace("'", "''") + "'");
                    }

                    // Inside the transaction the pallet row is inserted first, then the assembly
                    // batch runs, then the log batch; each count check returns false before the
                    // next step runs.
                    _unitOfWork.InTran(() =>
                    {
                        var packPalletResult = _packPalletsRepository.Insert(packPalletData);
                        // A non-empty result from Insert is treated as an error message and
                        // written to the failure log.
                        if (!packPalletResult.IsEmpty())
                        {
                            ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(position), "0", $"第{position.position}垛位包装失败，{packPalletResult}");
                            return false;
                        }

                        int upcount = _iAssemblyStatusRepository.ExecuteSql(assemblySql.ToString());
                        // The assembly batch must change exactly one row per eligible module
                        // before the logs are touched.
                        if (upcount != asslist.Count())
                        {
                            ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(position), "0", "第" + position.position + "垛位包装失败，");
                            return false;
                        }
                        else
                        {
                            int syncedLogs = _separatorPacklogRepository.ExecuteSql(stringlog.ToString());
                            if (syncedLogs != data.Count)
                            {
                                ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(position), "0", "第" + position.position + "垛位包装失败，");
                                return false;
                            }
                        }
                        ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(position), "0", "第" + position.position + "垛位包装成功");
                        return true;
                    });
                }
            }
            catch (Exception ex)
            {
                // Logs the failure, then throws a new exception built from the pile number and the
                // original message only; the original exception is not attached as the inner
                // exception.
                ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(position), "0",  "第" + position.position + "垛位包装失败，" + ex.Message);
                throw new Exception("第" + position.position + "垛位包装失败，" + ex.Message);
            }

        }

        #endregion

    }
    #endregion
}
