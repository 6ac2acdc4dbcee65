/*
 * Writes separator request and pack log rows for a production line. Request logs go in either
 * through a raw INSERT built from quote-doubled values or through the request repository's Addlog.
 * Pack logs get a pack_seq worked out from the unpacked rows already stored for the same line and
 * return value. When Config.GradedPackaging is on, positions flagged full are passed to
 * PackFullPosition before the new pack row is sequenced and added. Success is reported as a
 * positive affected-row count or an empty message from Addlog.
 */
using Apewer;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using WebMes_L8.Application.Services.IService.IET;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMes;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.Repositories;
namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; a null value returns null, which interpolates as nothing.
        /// </summary>
        private static string SqlText(object value) => value?.ToString().Replace("'", "''");

        /// <summary>
        /// 记录隔离日志
        /// </summary>
        public bool AddSeparatorRequset(separator_request_log log)
        {
            // rule_string, pack_seq and pack_pallet are written as NULL; only the text columns
            // carry the N prefix for Unicode literals.
            var sql = @$"INSERT INTO mes_level2_iface.[dbo].[separator_request_log]([serial_nbr], [line_id], [return_value], [request_time], [error_msg], [rule_string], [pack_seq], [pack_pallet]) VALUES (
            N'{SqlText(log.serial_nbr)}', N'{SqlText(log.line_id)}', '{SqlText(log.return_value)}', '{SqlText(log.request_time)}', N'{SqlText(log.error_msg)}', NULL, NULL, NULL);";
            // The SQL text is JSON-serialized, so it is logged as a quoted, escaped string.
            _logger.LogInformation($"{DateTime.Now.ToString()},日志:" + JsonConvert.SerializeObject(sql));
            // Success means at least one row was affected.
            return _separatorRrequestLogRepository.ExecuteSql(sql) > 0;
        }

        /// <summary>
        /// 记录隔离日志
        /// </summary>
        public bool AddSeparatorRequsetAll(separator_request_log log)
        {
            var msg = _separatorRrequestLogRepository.Addlog(log);
            // Addlog signals success with an empty string; any other value, null included, gives
            // false.
            if (msg != "")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 记录隔离位置信息
        /// </summary>
        public bool AddSeparatorLog(PackDetailResult model, string serialNbr, string line, string rule_string, List<Position> fullPosition, string msg)
        {
            var str = string.Empty;
            // Default sequence is the matching position's quantity plus one, e.g. quantity 4 gives
            // 5; with no match it is 1.
            var ss = fullPosition.Find(s => s.position == model.sep_pos);
            var log = new separator_pack_log()
            {
                aiid = TextUtility.Key(),
                serial_nbr = serialNbr,
                line_id = line,
                return_value = model.sep_pos,
                rule_string = rule_string,
                pack_seq = ss != null ? ss.quantity + 1 : 1,
                request_time = System.DateTime.Now.Lucid(true),
                error_msg = msg,
                flag = 1
            };
            //用于启用新的隔离规则
            if (Config.GradedPackaging)
            {
               
                var newfulllistPosition = new List<Position>();
                // Outside the quadaro profile, full positions come from the caller's list.
                newfulllistPosition = fullPosition.FindAll(s => s.isfull == true);
                if (Config.Profile == "quadaro")
                {
                    // Counts distinct serials in flag 1 unpacked rows per return value and line,
                    // joins them to active separator_positions, and marks a position full when the
                    // count equals full_qty, e.g. 10 of 10.
                    var sqlfn = $@" select b.return_value as position,b.qty as quantity,case when a.full_qty = b.qty then 'true' else 'false' end isfull from mes_level2_iface.[dbo].[separator_positions] a
left join 
(select count(DISTINCT serial_nbr) as qty,return_value,line_id from mes_level2_iface.dbo.separator_pack_log 
where flag = '1' and (pack_pallet is null or pack_pallet = '') GROUP BY return_value,line_id) b
on a.line_id = b.line_id and a.return_value = b.return_value
where b.return_value is not null and a.active_flag = '1' and b.line_id = '{SqlText(line)}'";
                    newfulllistPosition = _separatorPacklogRepository.Query<Position>(sqlfn).ToList().FindAll(s => s.isfull == true);
                }
                // Full positions are packed before sequencing, so the count below reflects the
                // state after packing.
                foreach (var item in newfulllistPosition)
                {
                    PackFullPosition(item, line);
                }
                // Fetches the unpacked flag 1 rows already stored for this line and sep_pos.
                var sql = $" select * from mes_level2_iface.dbo.separator_pack_log where (pack_pallet is null or pack_pallet='' ) and line_id='{SqlText(line)}' and return_value ='{SqlText(model.sep_pos)}' and flag = 1 ";
                var alllist = _separatorPacklogRepository.Query<separator_pack_log>(sql);
                var list = fullPosition.Find(s => s.position == model.sep_pos);
                if (alllist.Count() == 0)
                {
                    // An empty pile restarts the sequence at 1.
                    log.pack_seq = 1;
                    str = _separatorPacklogRepository.Addlog(log);
                }
                else if (alllist.Count() == list?.quantity)
                {
                    // The count equals the caller's quantity, so the preset quantity plus one
                    // stays, e.g. 3 rows and quantity 3 give 4.
                    str = _separatorPacklogRepository.Addlog(log);
                }
                else
                {
                    // Otherwise the sequence follows the stored count, e.g. 5 unpacked rows give
                    // 6.
                    log.pack_seq = alllist.Count() + 1;
                    str = _separatorPacklogRepository.Addlog(log);
                }
            }
            else
            {
                str = _separatorPacklogRepository.Addlog(log);
            }
            // An empty or null message from Addlog counts as success.
            if (str.IsEmpty() || str.IsNull())
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 记录隔离位置信息
        /// </summary>
        public bool AddSeparatorLogAll(PackDetailResult model, string serialNbr, string line, string rule_string, List<Position> fullPosition, string msg)
        {
            var ss = fullPosition.Find(s => s.position == model.sep_pos);
            var log = new separator_pack_log()
            {
                aiid = TextUtility.Key(),
                serial_nbr = serialNbr,
                line_id = line,
                return_value = string.Join(",", model.sep_pos_list ?? new List<string>()),
                rule_string = rule_string,
                pack_seq = ss != null ? ss.quantity + 1 : 1,
                request_time = System.DateTime.Now.Lucid(true),
                error_msg = msg,
            };
            //用于启用新的隔离规则
            if (Config.GradedPackaging)
            {

                var newfulllistPosition = fullPosition.FindAll(s => s.isfull == true);
                foreach (var item in newfulllistPosition)
                {
                    PackFullPosition(item, line);
                }
                // This query has no flag filter and matches on model.sep_pos rather than the
                // joined list stored in return_value.
                var sql = $" select * from mes_level2_iface.dbo.separator_pack_log where (pack_pallet is null or pack_pallet='' ) and line_id='{SqlText(line)}' and return_value ='{SqlText(model.sep_pos)}' ";
                var alllist = _separatorPacklogRepository.Query<separator_pack_log>(sql);
                // The sequence follows the pile's unpacked count, so a pile with no unpacked logs
                // restarts at seq 1.
                log.pack_seq = alllist.Count() + 1;
                // The message returned by Addlog is not checked in either branch.
                _separatorPacklogRepository.Addlog(log);
            }
            else _separatorPacklogRepository.Addlog(log);
            // The result is true whatever the write returned.
            return true;
        }
    }
}
