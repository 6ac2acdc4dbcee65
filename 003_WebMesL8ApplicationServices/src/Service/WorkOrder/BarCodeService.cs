/*
 * Splits product serial numbers into a fixed prefix, a sequence ("water") code and a suffix, using
 * the ordered code sections of the work order's code rule, and builds raw SQL for barcode search,
 * scrap, recover and return operations. GetBarCodeSbuString is the main parser: SetBarCodeSbuList1
 * uses it to back-fill assembly_status rows, and SelectScrapBarCode uses it to check the range
 * ends and to filter by suffix. Every caller-supplied value placed in SQL passes through EscapeSql
 * or EscapeSqlList, except in SearchBarCode, which doubles quotes inline. Scrap, recover and
 * return each run their writes inside one unit-of-work transaction, commit only when every checked
 * step succeeds, and otherwise roll back.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    /// <summary>
    /// Barcode service over assembly_status. It holds no state of its own beyond the injected
    /// repositories and the unit of work.
    /// </summary>
    public class BarCodeService : IBarCodeService
    {
        private readonly ILogger<BarCodeService> _logger;
        /// <summary>
        /// Owns the transaction that the scrap, recover and return methods begin, commit or roll
        /// back around their repository calls.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly ICodeRuleRepository _codeRuleRepository;
        private readonly ICodeSectionRepository _codeSectionRepository;
        private readonly IAssemblyScraplogRepository _assemblyScraplogRepository;
        public BarCodeService(ILogger<BarCodeService> logger,
          IUnitOfWork unitOfWork, IAssemblyStatusRepository assemblyStatusRepository, IWorkOrderInfoRepository workOrderInfoRepository
            , ICodeRuleRepository codeRuleRepository, ICodeSectionRepository codeSectionRepository, IAssemblyScraplogRepository assemblyScraplogRepository)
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
        /// Doubles every single quote so the value can sit inside a '...' SQL literal. A null value
        /// gives null, which string concatenation then treats as empty.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// The input is expected to be a list already joined with ',' separators. It is split on
        /// that separator, each item is escaped, and the items are joined again, so "A1','B'2"
        /// becomes "A1','B''2", ready to be wrapped in ('...').
        /// </summary>
        private static string EscapeSqlList(string value)
        {
            return string.Join("','", value.Split(new[] { "','" }, StringSplitOptions.None).Select(EscapeSql));
        }

        /// <summary>
        /// Returns a model whose BadMsg is set when any lookup fails. Otherwise it cuts the serial
        /// into consecutive fixed-length slices, one per code section, in section sequence order.
        /// </summary>
        public BarCodeModel GetBarCodeSbuString(string req)
        {
            var assemblyStatus = _assemblyStatusRepository.GetAssemblyStatusBySerialNal(req).FirstOrDefault();
            if (assemblyStatus == null)
            {
                return new BarCodeModel { BadMsg = Lang.KH2(131853, "未查到生码表数据") };
            }
            var workorder = assemblyStatus.workorder;
            var workorderInfo = _workOrderInfoRepository.GetWorkOrderInfoByWo(workorder).FirstOrDefault();
            // Work orders of type "302" skip parsing and echo the prefix, suffix and waterCode
            // already stored on the row. The ?. lets a missing work order fall through to the null
            // check below.
            if (workorderInfo?.workorder_type == "302")
            {
                return new BarCodeModel
                {
                    FixedValue = assemblyStatus.prefix,
                    Suffix = assemblyStatus.suffix,
                    WaterCode = assemblyStatus.waterCode
                };
            }
            if (workorderInfo == null)
            {
                return new BarCodeModel { BadMsg = Lang.KH2(131854, "未查到工单表数据") };
            }
            // When the work order carries no rule, the rule is taken from config_products by
            // product code. If that row is also missing, codeRule becomes null.
            var codeRule = workorderInfo.SerialCodeRule;
            if (codeRule.IsEmpty())
            {
                var productsql = "select * from config_products where product_code = '" + EscapeSql(workorderInfo.product_code) + "'";
                codeRule = _codeSectionRepository.Query<config_products>(productsql).FirstOrDefault()?.SerialCodeRule;
            }
            var list = _codeSectionRepository.GetCodeSectionByCodeRule(codeRule);
            if (list.Count == 0)
            {
                return new BarCodeModel { BadMsg = Lang.KH2(131855, "未查到规则表数据") };
            }

            // Sorting by CodeSection_Seq matters because each section consumes the next
            // CodeSection_Lenght characters from start. Substring throws if the serial is shorter
            // than the total of all section lengths.
            list = list.OrderBy(s => s.CodeSection_Seq).ToList();
            var barCodeModel = new BarCodeModel();
            var start = 0;
            var firtFinsh = false;
            var strfirtFinsh1 = string.Empty;
            var strSecond = string.Empty;

            // Example: sections of length 3 (fixed), 4 (water) and 2 (fixed) on "ABC0001XY" give
            // FixedValue "ABC", WaterCode "0001" and Suffix "XY". With no water section,
            // everything lands in FixedValue and WaterCode stays null.
            foreach (var section in list)
            {
                // A section counts as a water code by its description or by its code. Several
                // water sections concatenate, and any fixed section after the first one goes to
                // the suffix.
                if (section.CodeSection_Decs == "流水码" || section.CodeSection_Code == "Water_Code")

                {
                    barCodeModel.WaterCode += req.Substring(start, section.CodeSection_Lenght);
                    firtFinsh = true;
                }
                else
                {
                    if (firtFinsh)
                    {
                        strfirtFinsh1 += req.Substring(start, section.CodeSection_Lenght);
                    }
                    else
                    {
                        strSecond += req.Substring(start, section.CodeSection_Lenght);
                    }
                }

                // The cursor moves past water and fixed sections alike, so the slices tile the
                // serial with no gaps.
                start += section.CodeSection_Lenght;
            }

            barCodeModel.Suffix = strfirtFinsh1;

            barCodeModel.FixedValue = strSecond;

           
            return barCodeModel;
        }


        public assembly_status GetAssemblyStatusByBarCode(string serial_nbr)
        {
           
            return _assemblyStatusRepository.GetAssemblyStatusBySerialNal(serial_nbr).FirstOrDefault();
        }


        /// <summary>
        /// Back-fills prefix, suffix and waterCode for every row that lacks a waterCode. It returns
        /// 1 whatever happened, and no transaction is opened, so batches already executed stay
        /// applied if a later parse throws.
        /// </summary>
        public int SetBarCodeSbuList1()
        {
            var assembly = _assemblyStatusRepository.QueryList(s => s.waterCode == null||s.waterCode =="").OrderByDescending(s=>s.create_date);
            var sqlmain = new StringBuilder();
            var k = 1;
            foreach (var a in assembly)
            {
                var barCodeModel1 = GetBarCodeSbuString(a.serial_nbr);
                // Rows whose parse produced a BadMsg are skipped and leave no statement behind.
                if (string.IsNullOrEmpty(barCodeModel1.BadMsg)&& barCodeModel1.WaterCode!="")
                {
                    // The WHERE clause repeats the empty-waterCode condition, so a row filled in
                    // since the query was read is not overwritten.
                    var sql = "UPDATE mes_main.[dbo].[assembly_status] SET  [prefix] = '"+ EscapeSql(barCodeModel1.FixedValue) + "', [suffix] = '"+ EscapeSql(barCodeModel1.Suffix) + "', [waterCode] = '"+ EscapeSql(barCodeModel1.WaterCode) + "' WHERE [serial_nbr] = N'"+ EscapeSql(a.serial_nbr) + "' and ( waterCode is null or waterCode ='');";
                    sqlmain.Append(sql);
                }
                // k counts rows visited, not statements added. Starting at 1, the 1000th row
                // reaches k = 1000 and flushes the batch, then k resets to 1, so a flush happens
                // every 1000 rows.
                if (k % 1000 == 0)
                {
                    _assemblyStatusRepository.ExecuteSql(sqlmain.ToString());
                    sqlmain = new StringBuilder();
                    k = 1;
                }
                else
                {
                    k++;
                }
            }
            // Sends whatever remains after the last full batch of 1000.
            if (sqlmain.Length > 0)
            {
                _assemblyStatusRepository.ExecuteSql(sqlmain.ToString());
            }
            return 1;
        }

        /// <summary>
        /// Variant of GetBarCodeSbuString with no type-302 shortcut and no config_products
        /// fallback. It matches water sections by description only, and its messages are not passed
        /// through Lang.KH2.
        /// </summary>
        public BarCodeModel SetBarCodeSbuString(string req)
        {
            var assemblyStatus = _assemblyStatusRepository.GetAssemblyStatusBySerialNal(req).FirstOrDefault();
            if (assemblyStatus == null)
            {
                return new BarCodeModel { BadMsg = "未查到生码表数据" };
            }
            var workorder = assemblyStatus.workorder;
            var workorderInfo = _workOrderInfoRepository.GetWorkOrderInfoByWo(workorder).FirstOrDefault();
            if (workorderInfo == null)
            {
                
                return new BarCodeModel { BadMsg = "未查到工单表数据" };
            }

            var codeRule = workorderInfo.SerialCodeRule;
            var list = _codeSectionRepository.GetCodeSectionByCodeRule(codeRule);
            if (list == null)
            {
                return new BarCodeModel { BadMsg = "未查到规则表数据" };
            }
            list = list.OrderBy(s => s.CodeSection_Seq).ToList();
            var barCodeModel = new BarCodeModel();
            var start = 0;
            var firtFinsh = false;
            var strfirtFinsh1 = string.Empty;
            var strSecond = string.Empty;
            foreach (var section in list)
            {
                // Unlike GetBarCodeSbuString, a section whose code alone marks it as a water code
                // is treated as fixed here.
                if (section.CodeSection_Decs == "流水码")

                {
                    barCodeModel.WaterCode += req.Substring(start, section.CodeSection_Lenght);
                    firtFinsh = true;
                }
                else
                {
                    if (firtFinsh)
                    {
                        strfirtFinsh1 += req.Substring(start, section.CodeSection_Lenght);
                    }
                    else
                    {
                        strSecond += req.Substring(start, section.CodeSection_Lenght);
                    }
                    // FixedValue collects every non-water slice, both before and after the water
                    // code, while Suffix collects only the ones after it. For "ABC0001XY" this
                    // gives FixedValue "ABCXY" and Suffix "XY".
                    barCodeModel.FixedValue += req.Substring(start, section.CodeSection_Lenght);
                }

                start += section.CodeSection_Lenght;
            }

            barCodeModel.Suffix = strfirtFinsh1;
            return barCodeModel;
        }

        /// <summary>
        /// 查询报废条码列表
        /// </summary>
        public BarCodeResponse SelectScrapBarCode(BarCodeRequest request)
        {
            var barCodeResponse = new BarCodeResponse();
            var starBarCodeModel = new BarCodeModel();
            var endBarCodeModel = new BarCodeModel();
            // Only an empty string is caught here, and each end gets its own message so both can
            // be reported together.
            if (request.StartBarCode == "")
            {
                starBarCodeModel.BadMsg = Lang.KH2(20671, "起始条码不能为空");
            }
            else
            {
                starBarCodeModel = GetBarCodeSbuString(request.StartBarCode);
            }
            if (request.EndBarCode == "")
            {
                endBarCodeModel.BadMsg = Lang.KH2(20672, "结束条码不能为空");
            }
            else
            {
                endBarCodeModel = GetBarCodeSbuString(request.EndBarCode);
            }

            // Joins the two messages with a space. Only one of them may be set, leaving an empty
            // side.
            if (starBarCodeModel.BadMsg != null || endBarCodeModel.BadMsg != null)
            {
                barCodeResponse.BadMsg = starBarCodeModel.BadMsg+" "+ endBarCodeModel.BadMsg;
                return barCodeResponse;
            }

            if (starBarCodeModel == null || endBarCodeModel == null)
            {
                barCodeResponse.BadMsg = Lang.KH2(20673, "开始条码") + request.StartBarCode + Lang.KH2(20674, "结束条码") + request.EndBarCode + Lang.KH2(20675, "存在问题");
                return barCodeResponse;
            }
            // Selects serials from the start barcode's work order whose serial_nbr sorts between
            // start and end as strings. It also joins the status description, the current
            // workstation, and the next process at process_idx + 1 in the same process group.
            var sql = @"SELECT a.serial_nbr,
       a.workorder, a.create_date, a.process_idx,a.process_code, e.descriptions current_workstation, g.process_code next_process_code,
       h.descriptions next_workstation,  a.serial_status serial_statusCode, b.descriptions serial_status
	FROM assembly_status a
	left join df_serial_status b on  a.serial_status=b.serial_status
	left join New_WorkOrder_info f on f.workorder=a.workorder
	left join df_processes e on a.process_code=e.process_code
	left join config_process g on g.process_idx=a.process_idx+1   and g.process_group_id=f.ProcessGroupId
	left join df_processes h on g.process_code=h.process_code
	where  a.workorder=(select workorder from assembly_status where serial_nbr='" + EscapeSql(request.StartBarCode) + @"')
and a.serial_nbr between '" + EscapeSql(request.StartBarCode) + @"' and '" + EscapeSql(request.EndBarCode) + @"'";
            // An empty CurrentWks adds no workstation filter.
            if (request.CurrentWks != "")
            {
                sql = sql + $"and e.descriptions = '{EscapeSql(request.CurrentWks)}'";
            }
            // Keeps only serials ending in the start barcode's suffix. For a suffix "XY" of length
            // 2, the filter is RIGHT(a.serial_nbr, 2) = RIGHT('ABC0001XY', 2).
            if (!string.IsNullOrEmpty(starBarCodeModel.Suffix))
            {
                sql = sql + $"and RIGHT(a.serial_nbr, {starBarCodeModel.Suffix.Length}) = RIGHT('{EscapeSql(request.StartBarCode)}', {starBarCodeModel.Suffix.Length})";
            }
            var list = _assemblyStatusRepository.ExecuteSqlGetData(sql);
            barCodeResponse.list = list;
            return barCodeResponse;

        }

        /// <summary>
        /// Scraps the listed serials. It returns a result string, and after rolling back it
        /// rethrows any exception.
        /// </summary>
        public string GetAssemblyStatus(string barCode, string userId)
        {
            if (string.IsNullOrEmpty(barCode))
            {
                return Lang.KH2(131856, "条码不可为空");
            }
            var barCodeList = EscapeSqlList(barCode);
            // Log rows are read with the same filter as the update: only rows at process P01 that
            // are not yet 'S', stamped with the user and the status 'Scrap'.
            var sqlinsert = " select [serial_nbr],[workorder],[create_date],SYSDATETIME() as scrap_date,'" + EscapeSql(userId) + "' as op_id,'Scrap'as status from [assembly_status] where serial_nbr in ('" + barCodeList + "') and process_code='P01' and serial_status!='S'";
            var sqlupdate = " update  assembly_status set  serial_status='S',last_update=SYSDATETIME() where serial_nbr in ('" + barCodeList + "') and process_code='P01' and serial_status!='S'";
            try
            {
                _unitOfWork.BeginTran();
                // The select must run before the update, because once rows are set to 'S' the
                // serial_status!='S' filter would no longer find them to log.
                List<assembly_Scraplog> list1 = _assemblyScraplogRepository.GetAssemblyList(sqlinsert);
                var res = _assemblyStatusRepository.ExecuteSql(sqlupdate) > 0;
                var res1 = _assemblyScraplogRepository.insertList(list1) == list1.Count;
                // Commits only when the update touched at least one row and every log row was
                // inserted. Serials that fail the filter are silently left out rather than failing
                // the call.
                if (res && res1)
                {
                    _unitOfWork.CommitTran();
                    return "报废成功";
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    _logger.LogError("执行sql:" + sqlinsert + ";" + sqlupdate + ";返回结果:" + res.ToString() + ";" + res1.ToString());
                    return "报废失败";
                }

            }
            catch (Exception ex)
            {

                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                throw;
            }

        }

        /// <summary>
        /// Mirror of GetAssemblyStatus: it moves P01 rows from 'S' to 'G' and logs them with the
        /// status 'Release'. The select again runs before the update, because the update removes
        /// the rows from the 'S' filter.
        /// </summary>
        public string RecoverBarcode(string barCode, string userId)
        {
            if (string.IsNullOrEmpty(barCode))
            {
                return "条码不可为空";
            }
            var barCodeList = EscapeSqlList(barCode);
            var sqlinsert = " select [serial_nbr],[workorder],[create_date],SYSDATETIME() as scrap_date,'" + EscapeSql(userId) + "' as op_id,'Release'as status from [assembly_status] where serial_nbr in ('" + barCodeList + "') and process_code='P01' and serial_status='S'";
            var sqlupdate = " update  assembly_status set  serial_status='G',last_update=SYSDATETIME() where serial_nbr in ('" + barCodeList + "') and process_code='P01' and serial_status='S'";
            try
            {
                _unitOfWork.BeginTran();
                List<assembly_Scraplog> list1 = _assemblyScraplogRepository.GetAssemblyList(sqlinsert);
                var res = _assemblyStatusRepository.ExecuteSql(sqlupdate) > 0;
                var res1 = _assemblyScraplogRepository.insertList(list1) == list1.Count;
                if (res && res1)
                {
                    _unitOfWork.CommitTran();
                    return "恢复成功";
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    _logger.LogError("执行sql:" + sqlinsert + ";" + sqlupdate + ";返回结果:" + res.ToString() + ";" + res1.ToString());
                    return "恢复失败";
                }

            }
            catch (Exception ex)
            {

                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                throw;
            }

        }

        /// <summary>
        /// Looks up serials entered one per line. It is limited to rows with status 'G', no pallet,
        /// and a current process in the listed codes.
        /// </summary>
        public BarCodeResponse SearchBarCode(BarCodeRequest request)

        {
            var barCodeResponse = new BarCodeResponse();
            // An empty input sets BadMsg but does not return, so the query below still runs.
            if (request.StartBarCode == "")
            {
                barCodeResponse.BadMsg = Lang.KH2(1, "查询条码不能为空");
            }
            // Turns newline-separated input into a quoted list: "A1\r\nB2" becomes "A1','B2".
            // Quotes are doubled first, so the separators added afterwards are left intact.
            var serialNbrArr = request.StartBarCode.Replace("'", "''").Replace("\r", "").Replace("\n", "','");

            var sql = @"SELECT a.serial_nbr,
                   a.workorder, a.create_date, a.process_idx,a.process_code, e.descriptions current_workstation, g.process_code next_process_code,
                   h.descriptions next_workstation,  a.serial_status serial_statusCode, b.descriptions serial_status
	            FROM assembly_status a
	            left join df_serial_status b on  a.serial_status=b.serial_status
	            left join New_WorkOrder_info f on f.workorder=a.workorder
	            left join df_processes e on a.process_code=e.process_code
	            left join config_process g on g.process_idx=a.process_idx+1   and g.process_group_id=f.ProcessGroupId
	            left join df_processes h on g.process_code=h.process_code
	            where a.serial_status = 'G' and a.pallet_nbr is null and a.serial_nbr in ('" + serialNbrArr + @"')
            and e.process_code in ('M10','M15','P01')";
            var list = _assemblyStatusRepository.ExecuteSqlGetData(sql);
            barCodeResponse.list = list;
            return barCodeResponse;

        }

        /// <summary>
        /// Sends 'G' serials back to the first process. It snapshots each one's workstation visits
        /// and component lots as JSON into a return log, then deletes those trace rows.
        /// </summary>
        public string SerialReturn(string barCode, string userId)
        {
            if (string.IsNullOrEmpty(barCode))
            {
                return "条码不可为空";
            }

            var barCodeList = EscapeSqlList(barCode);
            // These reads run before the transaction begins. Serials not in status 'G' get no log
            // entry.
            var assemblyStatus = _assemblyStatusRepository.Query<assembly_status>("select * from assembly_status where serial_nbr in ('" + barCodeList + "') and serial_status='G'").ToList();
            var visits = _assemblyStatusRepository.Query<trace_workstation_visit>("select * from trace_workstation_visit where serial_nbr in ('" + barCodeList + "')").ToList();
            var lots = _assemblyStatusRepository.Query<trace_componnet_lot>("select * from trace_componnet_lot where serial_nbr in ('" + barCodeList + "')").ToList();
            // Resets the process position to idx 1 and code P01 for the matching 'G' rows only.
            var sqlupdateStatus = "update  assembly_status set process_idx='1',process_code='P01',last_update=SYSDATETIME() where serial_nbr in ('" + barCodeList + "') and serial_status='G'";
            var returnlogs = new List<assembly_returnlog>();
            // Each log keeps the serial's process position from before the reset, so the original
            // process_idx and process_code survive in the log.
            foreach (var serial in assemblyStatus)
            {
                var serialVisits = new List<trace_workstation_visit>();
                var serialLots = new List<trace_componnet_lot>();
                var visit = visits.Where(x => x.serial_nbr == serial.serial_nbr);
                if (visit.Count() > 0)
                {
                    foreach (var visi in visit)
                    {
                        serialVisits.Add(visi);
                    }
                }
                var lot = lots.Where(x => x.serial_nbr == serial.serial_nbr);
                if (lot.Count() > 0)
                {
                    foreach (var l in lot)
                    {
                        serialLots.Add(l);
                    }
                }
                var returnlog = new assembly_returnlog();
                returnlog.serial_nbr= serial.serial_nbr;
                returnlog.workorder = serial.workorder;
                returnlog.create_date = DateTime.Now;
                returnlog.process_idx = serial.process_idx;
                returnlog.process_code = serial.process_code;
                returnlog.workstation_visit = JsonConvert.SerializeObject(serialVisits);
                returnlog.componnet_lot = JsonConvert.SerializeObject(serialLots);
                returnlog.username = userId;
                returnlogs.Add(returnlog);

            }

            // The subquery limits deletion to serials in status 'G', the same set that was
            // snapshotted and reset.
            var sqlupdateVisit = "delete from trace_workstation_visit where serial_nbr in ('" + barCodeList + "') and serial_nbr in (select serial_nbr from assembly_status where serial_status='G')";
            var sqlupdateLot = "delete from trace_componnet_lot where serial_nbr in ('" + barCodeList + "') and serial_nbr in (select serial_nbr from assembly_status where serial_status='G')";
            try
            {
                // The status update, both deletes and the log insert share one transaction. The
                // delete results are not checked, so only the status update count and the full
                // insert decide between commit and rollback.
                _unitOfWork.BeginTran();
                var res = _assemblyStatusRepository.ExecuteSql(sqlupdateStatus) > 0;
                _assemblyStatusRepository.ExecuteSql(sqlupdateVisit);
                _assemblyStatusRepository.ExecuteSql(sqlupdateLot);
                var res1 = _assemblyScraplogRepository.insertList(returnlogs) == returnlogs.Count;
                if (res && res1)
                {
                    _unitOfWork.CommitTran();
                    return "退回成功";
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    _logger.LogError("执行sql:" + sqlupdateStatus + ";返回结果:" + res1.ToString());
                    return "退回失败";
                }

            }
            catch (Exception ex)
            {

                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                throw;
            }

        }
    }
}
