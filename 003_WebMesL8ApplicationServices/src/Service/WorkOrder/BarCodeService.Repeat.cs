/*
 * Splits assembly serial numbers into a prefix, a water code and a suffix, using the ordered code
 * sections of a serial rule taken from the work order or its product. It also runs SQL over
 * assembly_status for batch backfill, range and list lookups, scrapping, recovery and returning
 * units. GetBarCodeSbuString is the shared parser: SetBarCodeSbuList1 turns its results into
 * UPDATE statements, and SelectScrapBarCode uses them to validate and filter a range query. The
 * write operations build SQL text with quotes doubled by SqlEscape or SqlEscapeList. Each one
 * reads or inserts log rows and updates status inside one unit-of-work transaction, committing
 * only when its checks pass.
 */
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Constant;
using WebMes_L8.Domain.Entity.DTO.WorkCenter;
using WebMes_L8.Domain.Entity.DTO.WorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using Newtonsoft.Json;
using System.Linq;
using System.Text;
using System;
using System.Collections.Generic;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    /// <summary>
    /// 工单服务
    /// </summary>
    public class BarCodeService : IBarCodeService
    {
        private readonly ILogger<BarCodeService> _logger;
        /// <summary>
        /// Each write method marks its transaction with BeginTran and ends it with CommitTran or
        /// RollBackTran on this unit of work.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly ICodeRuleRepository _codeRuleRepository;
        private readonly ICodeSectionRepository _codeSectionRepository;
        /// <summary>
        /// Besides scrap and release logs, this repository also inserts the assembly_returnlog
        /// records written by SerialReturn.
        /// </summary>
        private readonly IAssemblyScraplogRepository _assemblyScraplogRepository;
        public BarCodeService(
            ILogger<BarCodeService> logger,
            IUnitOfWork unitOfWork,
            IAssemblyStatusRepository assemblyStatusRepository,
            IWorkOrderInfoRepository workOrderInfoRepository,
            ICodeRuleRepository codeRuleRepository,
            ICodeSectionRepository codeSectionRepository,
            IAssemblyScraplogRepository assemblyScraplogRepository
        )
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _assemblyStatusRepository = assemblyStatusRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
            _codeRuleRepository = codeRuleRepository;
            _codeSectionRepository = codeSectionRepository;
            _assemblyScraplogRepository = assemblyScraplogRepository;
        }

        /// <summary>
        /// Looks up the serial's assembly_status row and then its work order. It returns one of
        /// four things: the split stored on the row, an empty model, an error in BadMsg, or a fresh
        /// split of req. Callers detect failure only through a non-null BadMsg.
        /// </summary>
        public BarCodeModel GetBarCodeSbuString(string req)
        {
            var assemblyStatus = _assemblyStatusRepository.GetAssemblyStatusBySerialNal(req).FirstOrDefault();
            if (assemblyStatus == null)
            {
                return new BarCodeModel
                {
                    BadMsg = Lang.KH2(131853L, "未查到生码表数据"),
                };
            }

            var wono = assemblyStatus.workorder;
            var workOrderInfo = _workOrderInfoRepository.GetWorkOrderInfoByWo(wono).FirstOrDefault();
            // For workorder_type "302" the prefix, suffix and waterCode already stored on the
            // assembly_status row are returned as they are, and no rule is read. The
            // null-conditional lets a missing work order fall through to the null check below.
            if (workOrderInfo?.workorder_type == "302")
            {
                return new BarCodeModel
                {
                    FixedValue = assemblyStatus.prefix,
                    Suffix = assemblyStatus.suffix,
                    WaterCode = assemblyStatus.waterCode
                };
            }
            if (workOrderInfo == null)
            {
                return new BarCodeModel
                {
                    BadMsg = Lang.KH2(131854L, "未查到工单表数据"),
                };
            }

            // When IsNull() holds for the stored waterCode, an empty model is returned with BadMsg
            // unset, so callers see no error and no split values.
            if (assemblyStatus.waterCode.IsNull())
            {
                return new BarCodeModel();
            }
            var serialCodeRule = workOrderInfo.SerialCodeRule;
            // When the work order has no serial rule, the rule is read from config_products by the
            // work order's product_code. If no product row matches, serialCodeRule becomes null
            // before the section lookup.
            if (serialCodeRule.IsEmpty())
            {
                var sql = "select * from config_products where product_code = '" + SqlEscape(workOrderInfo.product_code) + "'";
                serialCodeRule = _codeSectionRepository.Query<config_products>(sql).FirstOrDefault()?.SerialCodeRule;
            }
            var codeSection = _codeSectionRepository.GetCodeSectionByCodeRule(serialCodeRule);
            if (codeSection.Count == 0)
            {
                return new BarCodeModel
                {
                    BadMsg = Lang.KH2(131855L, "未查到规则表数据"),
                };
            }

            // Sections are applied in CodeSection_Seq order, and each takes CodeSection_Lenght
            // characters of req starting at the running offset lenthAll. Example: lengths 3, 5 and
            // 4, with the water code second, split "ABC12345XYZ9" into prefix "ABC", water code
            // "12345" and suffix "XYZ9". If the lengths add up to more than req's length,
            // Substring throws ArgumentOutOfRangeException.
            codeSection = codeSection.OrderBy(s => s.CodeSection_Seq).ToList();
            var result = new BarCodeModel();
            var lenthAll = 0;
            var passedWaterCode = false;
            var Prefix = string.Empty;
            var Suffix = string.Empty;
            foreach (var item in codeSection)
            {
                // A section is the water code when its description is "流水码" or its code is
                // "Water_Code". Sections before the first such one go to the prefix and later
                // non-water sections go to the suffix. Several water sections are concatenated.
                if (item.CodeSection_Decs == "流水码" || item.CodeSection_Code == "Water_Code")
                {
                    result.WaterCode += req.Substring(lenthAll, item.CodeSection_Lenght);
                    passedWaterCode = true;
                }
                else if (passedWaterCode)
                {
                    Suffix += req.Substring(lenthAll, item.CodeSection_Lenght);
                }
                else
                {
                    Prefix += req.Substring(lenthAll, item.CodeSection_Lenght);
                }
                lenthAll += item.CodeSection_Lenght;
            }
            result.Suffix = Suffix;
            result.FixedValue = Prefix;
            return result;
        }

        /// <summary>
        /// Returns the first assembly_status row for the serial number, or null when none matches.
        /// </summary>
        public assembly_status GetAssemblyStatusByBarCode(string serial_nbr)
        {
            return _assemblyStatusRepository.GetAssemblyStatusBySerialNal(serial_nbr).FirstOrDefault();
        }

        /// <summary>
        /// Backfills prefix, suffix and waterCode for every row whose waterCode is null or empty,
        /// newest create_date first. Each serial is re-parsed through GetBarCodeSbuString and the
        /// UPDATE statements are sent in batches. Returns 1 in every case that does not throw.
        /// </summary>
        public int SetBarCodeSbuList1()
        {
            var assemblyStatusList = _assemblyStatusRepository.QueryList(s => s.waterCode == null || s.waterCode == "").OrderByDescending(s => s.create_date);
            var sql = new StringBuilder();
            // total counts every row in the current batch, including rows that produce no UPDATE.
            // It starts at 1, so the 1000th row triggers a flush and a batch holds at most 1000
            // statements.
            var total = 1;
            foreach (var assemblyStatus in assemblyStatusList)
            {
                var result = GetBarCodeSbuString(assemblyStatus.serial_nbr);
                // Only results with no BadMsg and a WaterCode other than the empty string add an
                // UPDATE.
                if (string.IsNullOrEmpty(result.BadMsg) && result.WaterCode != "")
                {
                    // The WHERE repeats the null-or-empty waterCode test, so a row filled in after
                    // the query ran, or by an earlier statement, is not overwritten.
                    var code = @"UPDATE mes_main.[dbo].[assembly_status] SET  " +
                               $"[prefix] = '{SqlEscape(result.FixedValue)}', " +
                               $"[suffix] = '{SqlEscape(result.Suffix)}', " +
                               $"[waterCode] = '{SqlEscape(result.WaterCode)}' WHERE [serial_nbr] = N'{SqlEscape(assemblyStatus.serial_nbr)}' and ( waterCode is null or waterCode ='');";
                    sql.Append(code);
                }

                if (total % 1000 == 0)
                {
                    // The batch is sent as one multi-statement text, and then the builder and the
                    // counter start over.
                    _assemblyStatusRepository.ExecuteSql(sql.ToString());
                    sql = new StringBuilder();
                    total = 1;
                }
                else
                {
                    total++;
                }
            }

            // Sends the last partial batch; when no row produced an UPDATE, nothing is executed.
            if (sql.Length > 0)
            {
                _assemblyStatusRepository.ExecuteSql(sql.ToString());
            }

            return 1;
        }

        /// <summary>
        /// Splits req like GetBarCodeSbuString, with these differences: the rule comes only from
        /// the work order, with no product fallback and no "302" or waterCode shortcut. The water
        /// code is recognised only by the description "流水码", and error texts are plain literals.
        /// </summary>
        public BarCodeModel SetBarCodeSbuString(string req)
        {
            var assemblyStatus = _assemblyStatusRepository.GetAssemblyStatusBySerialNal(req).FirstOrDefault();
            if (assemblyStatus == null)
            {
                return new BarCodeModel
                {
                    BadMsg = "未查到生码表数据",
                };
            }

            var wono = assemblyStatus.workorder;
            var workOrderInfo = _workOrderInfoRepository.GetWorkOrderInfoByWo(wono).FirstOrDefault();
            if (workOrderInfo == null)
            {
                return new BarCodeModel
                {
                    BadMsg = "未查到工单表数据",
                };
            }

            var serialCodeRule = workOrderInfo.SerialCodeRule;
            var codeSection = _codeSectionRepository.GetCodeSectionByCodeRule(serialCodeRule);
            // The section list is tested for null here, not for being empty.
            if (codeSection == null)
            {
                return new BarCodeModel
                {
                    BadMsg = "未查到规则表数据",
                };
            }

            codeSection = codeSection.OrderBy(s => s.CodeSection_Seq).ToList();
            var result = new BarCodeModel();
            var lenthAll = 0;
            var passedWaterCode = false;
            var Prefix = string.Empty;
            var Suffix = string.Empty;
            foreach (var item in codeSection)
            {
                // Sections before the water code build Prefix and later ones build Suffix, but
                // only Suffix and the combined FixedValue are put on the result.
                if (item.CodeSection_Decs == "流水码")
                {
                    result.WaterCode += req.Substring(lenthAll, item.CodeSection_Lenght);
                    passedWaterCode = true;
                }
                else
                {
                    if (passedWaterCode)
                    {
                        Suffix += req.Substring(lenthAll, item.CodeSection_Lenght);
                    }
                    else
                    {
                        Prefix += req.Substring(lenthAll, item.CodeSection_Lenght);
                    }
                    // FixedValue collects every non-water section in order; for the earlier
                    // example it is "ABCXYZ9", while Suffix is "XYZ9".
                    result.FixedValue += req.Substring(lenthAll, item.CodeSection_Lenght);
                }
                lenthAll += item.CodeSection_Lenght;
            }
            result.Suffix = Suffix;
            return result;
        }

        /// <summary>
        /// 根据起始条码和终止条码查询条码资料
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public BarCodeResponse SelectScrapBarCode(BarCodeRequest request)
        {
            // Both endpoints are parsed before any query, so a blank endpoint or any lookup or
            // rule error stops the search.
            var response = new BarCodeResponse();
            var barCodeInfo = new BarCodeModel();
            var barCodeEndInfo = new BarCodeModel();
            if (request.StartBarCode == "")
            {
                barCodeInfo.BadMsg = Lang.KH2(20671L, "起始条码不能为空");
            }
            else
            {
                barCodeInfo = GetBarCodeSbuString(request.StartBarCode);
            }
            if (request.EndBarCode == "")
            {
                barCodeEndInfo.BadMsg = Lang.KH2(20672L, "结束条码不能为空");
            }
            else
            {
                barCodeEndInfo = GetBarCodeSbuString(request.EndBarCode);
            }
            // Either side having a BadMsg aborts, and the two messages are joined with a space.
            // For a blank start and a valid end, the result is the start message followed by a
            // space.
            if (barCodeInfo.BadMsg != null || barCodeEndInfo.BadMsg != null)
            {
                response.BadMsg = barCodeInfo.BadMsg + " " + barCodeEndInfo.BadMsg;
                return response;
            }
            else if (barCodeInfo == null || barCodeEndInfo == null)
            {
                response.BadMsg = Lang.KH2(20673L, "开始条码") + request.StartBarCode + Lang.KH2(20674L, "结束条码") + request.EndBarCode + Lang.KH2(20675L, "存在问题");
                return response;
            }

            // Keeps rows of the start serial's work order whose serial lies between the two codes
            // by SQL string comparison. Joins in status descriptions, the current workstation, and
            // the next process (process_idx + 1) of the work order's process group.
            var sql = $@"SELECT a.serial_nbr,
       a.workorder, a.create_date, a.process_idx,a.process_code, e.descriptions current_workstation, g.process_code next_process_code,
       h.descriptions next_workstation,  a.serial_status serial_statusCode, b.descriptions serial_status
	FROM assembly_status a
	left join df_serial_status b on  a.serial_status=b.serial_status
	left join New_WorkOrder_info f on f.workorder=a.workorder
	left join df_processes e on a.process_code=e.process_code
	left join config_process g on g.process_idx=a.process_idx+1   and g.process_group_id=f.ProcessGroupId
	left join df_processes h on g.process_code=h.process_code
	where  a.workorder=(select workorder from assembly_status where serial_nbr='{SqlEscape(request.StartBarCode)}')
and a.serial_nbr between '{SqlEscape(request.StartBarCode)}' and '{SqlEscape(request.EndBarCode)}'";
            if (request.CurrentWks != "")
            {
                // When a current workstation code is given, only rows whose current process_code
                // equals it are kept.
                sql += $@"and e.process_code = '{SqlEscape(request.CurrentWks)}'";
            }
            if (!string.IsNullOrEmpty(barCodeInfo.Suffix))
            {
                // When the start code has a suffix of length N, only serials whose last N
                // characters equal the start code's last N are kept. For suffix "XYZ9", that means
                // serials ending in "XYZ9".
                sql += $@"and RIGHT(a.serial_nbr, {barCodeInfo.Suffix.Length}) = RIGHT('{SqlEscape(request.StartBarCode)}', {barCodeInfo.Suffix.Length})";
            }
            // The rows from ExecuteSqlGetData are put on the response unchanged.
            var list = _assemblyStatusRepository.ExecuteSqlGetData(sql);
            response.list = list;
            return response;
        }

        /// <summary>
        /// 报废实码
        /// </summary>
        /// <param name="barCode"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string GetAssemblyStatus(string barCode, string userId)
        {
            // Rejects a null or empty barCode before any SQL is built.
            if (string.IsNullOrEmpty(barCode))
            {
                return Lang.KH2(131856L, "条码不可为空");
            }
            // barCode is expected as serials already joined by "','". SqlEscapeList doubles quotes
            // inside each serial and keeps those separators, so "A1','B2" becomes IN ('A1','B2').
            var barCodeList = SqlEscapeList(barCode);
            // The log rows are selected with the same filter as the update: P01 units not yet in
            // status 'S'. This query must run before the update, because afterwards those units no
            // longer match serial_status!='S'.
            var logSql = " select [serial_nbr],[workorder],[create_date],SYSDATETIME() as scrap_date,'"
                        + SqlEscape(userId)
                        + "' as op_id,'Scrap'as status from [assembly_status] where serial_nbr in ('"
                        + barCodeList + "') and process_code='P01' and serial_status!='S'";

            var sql = " update  assembly_status set  serial_status='S',last_update=SYSDATETIME() where serial_nbr in ('"
                        + barCodeList + "') and process_code='P01' and serial_status!='S'";
            try
            {
                _unitOfWork.BeginTran();
                var assemblyScraplogList = _assemblyScraplogRepository.GetAssemblyList(logSql);
                var AssemblyStatusReslut = _assemblyStatusRepository.ExecuteSql(sql) > 0;
                // Success needs at least one updated row and every log row inserted. If no unit
                // matched, the update count is 0 and the transaction is rolled back with "报废失败".
                var AssemblyScraplogReslut = _assemblyScraplogRepository.insertList(assemblyScraplogList) == assemblyScraplogList.Count;
                if (AssemblyStatusReslut && AssemblyScraplogReslut)
                {
                    _unitOfWork.CommitTran();
                    return "报废成功";
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    // The log message records both SQL texts and the two check results.
                    _logger.LogError("执行sql:" + logSql + ";" + sql + ";返回结果:" + AssemblyStatusReslut + ";" + AssemblyScraplogReslut);
                    return "报废失败";
                }
            }
            catch (Exception e)
            {
                // Exceptions roll back the transaction, are logged with the stack trace, and are
                // rethrown to the caller.
                _unitOfWork.RollBackTran();
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                throw;
            }
        }
        /// <summary>
        /// 报废条码恢复
        /// </summary>
        /// <param name="barCode"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string RecoverBarcode(string barCode, string userId)
        {
            // Reverses a scrap: for P01 units in status 'S', writes 'Release' log rows and sets
            // serial_status back to 'G', in one transaction.
            if (string.IsNullOrEmpty(barCode))
            {
                return "条码不可为空";
            }
            var barCodeList = SqlEscapeList(barCode);
            // As with scrapping, the log rows are read before the update, because the update moves
            // these units out of serial_status='S'.
            var logSql = " select [serial_nbr],[workorder],[create_date],SYSDATETIME() as scrap_date,'"
                        + SqlEscape(userId)
                        + "' as op_id,'Release'as status from [assembly_status] where serial_nbr in ('"
                        + barCodeList + "') and process_code='P01' and serial_status='S'";

            var sql = " update  assembly_status set  serial_status='G',last_update=SYSDATETIME() where serial_nbr in ('"
                        + barCodeList + "') and process_code='P01' and serial_status='S'";
            try
            {
                _unitOfWork.BeginTran();
                var assemblyScraplogList = _assemblyScraplogRepository.GetAssemblyList(logSql);
                var AssemblyStatusReslut = _assemblyStatusRepository.ExecuteSql(sql) > 0;
                // Commit again needs at least one updated unit and every log row inserted;
                // otherwise the transaction is rolled back with "恢复失败".
                var AssemblyScraplogReslut = _assemblyScraplogRepository.insertList(assemblyScraplogList) == assemblyScraplogList.Count;
                if (AssemblyStatusReslut && AssemblyScraplogReslut)
                {
                    _unitOfWork.CommitTran();
                    return "恢复成功";
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    _logger.LogError("执行sql:" + logSql + ";" + sql + ";返回结果:" + AssemblyStatusReslut + ";" + AssemblyScraplogReslut);
                    return "恢复失败";
                }
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                throw;
            }
        }

        public BarCodeResponse SearchBarCode(BarCodeRequest request)
        {
            var response = new BarCodeResponse();
            if (request.StartBarCode == "")
            {
                // A blank StartBarCode only sets BadMsg; execution continues and the response
                // carries the query result too.
                response.BadMsg = Lang.KH2(1L, "查询条码不能为空");
            }

            // StartBarCode holds one serial per line. Quotes are doubled, carriage returns are
            // dropped, and each newline becomes "','", so "A1\r\nB2" becomes A1','B2 inside IN
            // ('...').
            var startBarCode = SqlEscape(request.StartBarCode).Replace("\r", "").Replace("\n", "','");
            // Returns only units in status 'G' that have no pallet_nbr and whose current process
            // is M10, M15 or P01.
            var sql = $@"SELECT a.serial_nbr,
                   a.workorder, a.create_date, a.process_idx,a.process_code, e.descriptions current_workstation, g.process_code next_process_code,
                   h.descriptions next_workstation,  a.serial_status serial_statusCode, b.descriptions serial_status
	            FROM assembly_status a
	            left join df_serial_status b on  a.serial_status=b.serial_status
	            left join New_WorkOrder_info f on f.workorder=a.workorder
	            left join df_processes e on a.process_code=e.process_code
	            left join config_process g on g.process_idx=a.process_idx+1   and g.process_group_id=f.ProcessGroupId
	            left join df_processes h on g.process_code=h.process_code
	            where a.serial_status = 'G' and a.pallet_nbr is null and a.serial_nbr in ('{startBarCode}')
            and e.process_code in ('M10','M15','P01')";
            var list = _assemblyStatusRepository.ExecuteSqlGetData(sql);
            response.list = list;
            return response;
        }

        /// <summary>
        /// Sends status-'G' units back to process_idx 1 and process_code 'P01'. Their workstation
        /// visit and component lot trace rows are first saved as JSON in assembly_returnlog
        /// records, then deleted.
        /// </summary>
        public string SerialReturn(string barCode, string userId)
        {
            if (string.IsNullOrEmpty(barCode))
            {
                return "条码不可为空";
            }
            var barCodeList = SqlEscapeList(barCode);
            // These snapshots are read before the transaction starts. Trace rows are fetched for
            // every listed serial, but only serials currently in status 'G' get a return log.
            var assemblyStatuses = _assemblyStatusRepository.Query<assembly_status>("select * from assembly_status where serial_nbr in ('" + barCodeList + "') and serial_status='G'").ToList();
            var trace_workstation_visits = _assemblyStatusRepository.Query<trace_workstation_visit>("select * from trace_workstation_visit where serial_nbr in ('" + barCodeList + "')").ToList();
            var trace_componnet_lots = _assemblyStatusRepository.Query<trace_componnet_lot>("select * from trace_componnet_lot where serial_nbr in ('" + barCodeList + "')").ToList();

            var updateSql = "update  assembly_status set process_idx='1',process_code='P01',last_update=SYSDATETIME() where serial_nbr in ('" + barCodeList + "') and serial_status='G'";


            var AssemblyreturnLogList = new List<assembly_returnlog>();

            foreach (var serial in assemblyStatuses)
            {
                var trace_workstation_visit_list = new List<trace_workstation_visit>();
                var trace_componnet_lot_list = new List<trace_componnet_lot>();
                // Each serial's trace rows are copied out of the preloaded lists, so a serial
                // without trace rows is logged with "[]".
                var trace_workstation_visit = trace_workstation_visits.Where(x => x.serial_nbr == serial.serial_nbr);
                var trace_componnet_lot = trace_componnet_lots.Where(x => x.serial_nbr == serial.serial_nbr);
                if (trace_workstation_visit.Count() > 0)
                {
                    foreach (var item in trace_workstation_visit)
                    {
                        trace_workstation_visit_list.Add(item);
                    }
                }
                if (trace_componnet_lot.Count() > 0)
                {
                    foreach (var item in trace_componnet_lot)
                    {
                        trace_componnet_lot_list.Add(item);
                    }
                }

                // create_date is the time of the return. process_idx and process_code record the
                // unit's position before the reset.
                var returnLog = new assembly_returnlog
                {
                    serial_nbr = serial.serial_nbr,
                    workorder = serial.workorder,
                    create_date = DateTime.Now,
                    process_idx = serial.process_idx,
                    process_code = serial.process_code,
                    workstation_visit = JsonConvert.SerializeObject(trace_workstation_visit_list),
                    componnet_lot = JsonConvert.SerializeObject(trace_componnet_lot_list),
                    username = userId
                };
                AssemblyreturnLogList.Add(returnLog);
            }

            // The deletes are limited by subquery to serials in status 'G', which matches the set
            // that got return logs.
            var sql1 = "delete from trace_workstation_visit where serial_nbr in ('" + barCodeList + "') and serial_nbr in (select serial_nbr from assembly_status where serial_status='G')";
            var sql2 = "delete from trace_componnet_lot where serial_nbr in ('" + barCodeList + "') and serial_nbr in (select serial_nbr from assembly_status where serial_status='G')";

            try
            {
                _unitOfWork.BeginTran();
                // Only the update count and the log insert decide the commit. The delete counts
                // are not checked, so a unit without trace rows still returns.
                var AssemblyStatusReslut = _assemblyStatusRepository.ExecuteSql(updateSql) > 0;
                _assemblyStatusRepository.ExecuteSql(sql1);
                _assemblyStatusRepository.ExecuteSql(sql2);

                // Every return log must be inserted. If no unit matched, the update check fails
                // and everything is rolled back with "退回失败".
                var AssemblyreturnLogList1 = _assemblyScraplogRepository.insertList(AssemblyreturnLogList) == AssemblyreturnLogList.Count;
                if (AssemblyStatusReslut && AssemblyreturnLogList1)
                {
                    _unitOfWork.CommitTran();
                    return "退回成功";
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    _logger.LogError("执行sql:" + updateSql + ";返回结果:" + AssemblyreturnLogList1);
                    return "退回失败";
                }
            }
            catch (Exception e)
            {
                // Any exception rolls back the update, the deletes and the inserts together, is
                // logged, and is rethrown.
                _unitOfWork.RollBackTran();
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a SQL string literal. A null value
        /// stays null, which concatenation and interpolation turn into empty text.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }

        private static string SqlEscapeList(string value)
        {
            // Splits on the "','" separator, escapes each part and rejoins with the same
            // separator. A null value throws, so each caller tests for empty first.
            return string.Join("','", value.Split(new[] { "','" }, StringSplitOptions.None).Select(SqlEscape));
        }
    }
}
