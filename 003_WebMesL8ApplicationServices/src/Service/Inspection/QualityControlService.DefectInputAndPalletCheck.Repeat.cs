/*
 * Serves quality-control screens by looking up test image paths, listing and detailing pallets
 * grouped under check numbers, changing check and pallet status, and recording defects against
 * serial numbers. Every public method returns a message string that is empty on success and
 * otherwise holds the reason for failure, and passes data back through out parameters where
 * needed. Raw SQL is built as text whose string values go through EscapeSqlLiteral or
 * EscapeSqlInList. Most database work runs inside a _unitOfWork transaction that is committed on
 * success and rolled back on any early failure or exception. Pallet lists travel as one string,
 * either joined by the quote-comma-quote separator or split by line breaks.
 */
using Apewer;

using FluentValidation;
using FluentValidation.Results;
using Microsoft.CSharp;
using Microsoft.Extensions.Logging;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Runtime.Intrinsics.X86;
using System.Text;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using Apewer.Source;
using static WebMes_L8.Domain.ViewModel.ReceiptData.ThicknessEN;
using static WebMes_L8.Domain.ViewModel.ReceiptData.Wire;
using static System.Net.Mime.MediaTypeNames;


namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        /// <summary>
        /// Returns the newest el_path recorded for the serial under process code JXH. The serial is
        /// trimmed and upper-cased first, so " ab12 " is looked up as "AB12". path stays empty
        /// whenever a message is returned, because every failure exits before the assignment at the
        /// end of the try.
        /// </summary>
        public string GetJXHPath(string serialNbr, out string path)
        {
            string result = "";
            path = "";
            try
            {
                if (string.IsNullOrEmpty(serialNbr))
                {
                    return Lang.KH2(130749, "请输入序列号");
                }
                var serialCode = serialNbr.Trim().ToUpper();
                var elInfo = _eLRepository.QueryList(it => it.serial_nbr == serialCode && it.process_code == "JXH");
                if (!elInfo.Any())
                {
                    return Lang.KH2(130934, "组件【{0}】没有接线盒测试数据", serialCode);
                }
                // Sorting by wks_visit_date descending makes FirstOrDefault pick the most recent
                // test, and the Any check above guarantees there is a first element.
                elInfo = elInfo.OrderByDescending(it => it.wks_visit_date).ToList();
                path = elInfo.FirstOrDefault().el_path;
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message + "--" + e.StackTrace);
                result = Lang.KH2(20750, "获取图片地址失败");
            }
            return result;
        }

        /// <summary>
        /// 根据电池片行数和列数生产横纵比
        /// 电池片行数，A1、B1、C1 横向
        /// 电池片列数，A1、A2、A3  纵向
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        private List<string> GetCellPic(int row, int column)
        {
            // Traced for row=2, column=3, this yields A3, A2, A1, B3, B2, B1. Letters come from
            // the outer index and numbers count down from column to 1 within each letter. A row
            // value above 26 runs into the ASCII characters that follow 'Z'.
            List<string> result = new List<string>();
            for (int i = 0; i < row; i++)
            {
                //i代表横向结果A\B\C\D
                byte[] bytes = new byte[1];
                // Adding 65 turns the indexes 0, 1, 2 into the ASCII codes of 'A', 'B', 'C'. The
                // one-byte array is then decoded as ASCII to get that letter as a string.
                bytes[0] = (byte)Convert.ToInt32(i + 65);
                var cellPic = Convert.ToString(Encoding.ASCII.GetString(bytes));
                for (int j = column; j > 0; j--)
                {
                    //1,2,3
                    result.Add(cellPic + j.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit between quotes in a SQL string literal,
        /// so O'K becomes O''K. Null comes back as null, and the callers' concatenation or
        /// interpolation turns that into an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Expects several values already joined by the quote-comma-quote separator, the form
        /// placed inside an IN ('...') list. It splits on that separator, escapes each piece and
        /// rejoins them, so P1','O'K becomes P1','O''K. Null is treated as an empty string and
        /// gives an empty result.
        /// </summary>
        private static string EscapeSqlInList(string value)
        {
            return string.Join("','", (value ?? "").Split("','").Select(EscapeSqlLiteral));
        }

        /// <summary>
        /// Lists every serial in the pallets carrying the given check number, with its grades, its
        /// pallet data and the pallet status description. Because of the left join, pallets without
        /// a status row still appear, with a null description. A null check number concatenates as
        /// empty, so it matches pallets whose check_nbr is empty.
        /// </summary>
        public string getPalletListbyChecknbr(string checknbr, out List<object> list)
        {
            string result = "";
            list = new List<object>();
            try
            {
                // The read runs in a transaction so that the catch block has one to roll back. On
                // failure, list stays the empty list created above.
                _unitOfWork.BeginTran();
                var sql = @"
                        select 
                        b.serial_nbr,b.workorder,
                        b.power_grade,b.current_grade,b.exterior_grade,b.el_grade,
                        a.pallet_nbr,a.product_code,a.end_time,a.check_nbr,
                        c.pallet_status_desc
                        from mes_main.dbo.pack_pallets a
                        inner join mes_main.dbo.assembly_status b
	                        on a.pallet_nbr=b.pallet_nbr
                        left join dbo.df_pallet_status c
	                        on a.pallet_status=c.pallet_status
                        where a.check_nbr ='" + EscapeSqlLiteral(checknbr) + "'";
                list = _qcVisitRepository.GetBySQL(sql);
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                result = "查询失败";
            }

            return result;
        }

        /// <summary>
        /// Returns pallets_check rows whose create_date falls within the inclusive day range. Style
        /// 23 renders the date as a dash-separated four-digit year, two-digit month and two-digit
        /// day, and the comparison is between strings. begindate and enddate must therefore use
        /// exactly that form, or the range compares wrongly.
        /// </summary>
        public string getChecknbrList(string begindate, string enddate, out List<object> list)
        {
            string result = "";
            list = new List<object>();
            try
            {
                _unitOfWork.BeginTran();
                var sql = @"
                        select * from mes_main.dbo.pallets_check 
                        where CONVERT(VARCHAR(100), create_date, 23) >='" + EscapeSqlLiteral(begindate) + "' and CONVERT(VARCHAR(100), create_date, 23) <= '" + EscapeSqlLiteral(enddate) + "'";

                list = _qcVisitRepository.GetBySQL(sql);
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                result = "查询失败";
            }

            return result;
        }

        /// <summary>
        /// pallets is one string of pallet numbers joined by the quote-comma-quote separator.
        /// EscapeSqlInList keeps those boundaries, so the whole string expands into the IN list.
        /// Each pallet yields one row per serial it holds.
        /// </summary>
        public string getPalletDetailbyPalletnbr(string pallets, out List<object> list)
        {
            string result = "";
            list = new List<object>();
            try
            {
                _unitOfWork.BeginTran();
                // The empty check comes after BeginTran, so the transaction is rolled back before
                // returning instead of being left open.
                if (string.IsNullOrEmpty(pallets))
                {
                    _unitOfWork.RollBackTran();
                    return "托盘号不能为空";
                }

                var sql = $@"select b.serial_nbr,b.workorder, b.power_grade,b.current_grade,b.exterior_grade,b.el_grade, a.pallet_nbr,a.product_code,a.end_time,a.check_nbr, c.pallet_status_desc
                    from mes_main.dbo.pack_pallets a 
                    inner join mes_main.dbo.assembly_status b on a.pallet_nbr=b.pallet_nbr
                    left join mes_main.dbo.df_pallet_status c  on a.pallet_status=c.pallet_status
                    where a.pallet_nbr in ('{EscapeSqlInList(pallets)}')";

                list = _qcVisitRepository.GetBySQL(sql);
                _unitOfWork.CommitTran();
                return result;
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                return "查询失败";
            }
        }

        /// <summary>
        /// Lists the pallets under a check number with their check header's create date and a
        /// readable check status. The inner join drops any pallet whose check_nbr has no
        /// pallets_check row.
        /// </summary>
        public string getPalletListbyChecknbrforSH(string checknbr, out List<object> list)
        {
            string result = "";
            list = new List<object>();
            try
            {
                _unitOfWork.BeginTran();
                if (string.IsNullOrEmpty(checknbr))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130913, "请输入报检单号");
                }
                // The CASE maps the status codes W, G, NG and RC to display text; any other code
                // comes back as null.
                var sql = @"
                        select a.pallet_nbr,a.wks_id,a.pallet_qty,a.pack_date,a.product_code,a.workorder,
	                        a.power_grade,a.final_grade,a.current_grade,a.pallet_status,a.workorder_original,
	                        a.product_code_original,ISNULL(a.mod_color,'') mod_color,a.check_nbr,a.pallet_station,b.create_date,
                            case when b.check_status='W' then '待检' 
                                 when b.check_status='G' then '合格'
                                when b.check_status='NG' then '不合格'
                                when b.check_status='RC' then '重新审核' end check_status
                        from dbo.pack_pallets a
                        inner join dbo.pallets_check b
	                        on a.check_nbr=b.check_nbr
                        where a.check_nbr='" + EscapeSqlLiteral(checknbr) + "'";
                list = _qcVisitRepository.GetBySQL(sql);
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                result = Lang.KH2(130908, "查询失败");
            }

            return result;
        }

        /// <summary>
        /// Gives serial-level detail for every pallet under the check number. Each row carries
        /// grades and packing data, work-order attributes from wo_mfg, measurements from the iv
        /// table in mes_level2_iface, and an IsHold flag.
        /// </summary>
        public string getPalletDetailbyPforSH(string checknbr, out List<object> list)
        {
            string result = "";
            list = new List<object>();
            try
            {
                _unitOfWork.BeginTran();


                // Derived table d counts, for each serial on this check number's pallets, the
                // qc_visit rows with visit_type 'H'. COUNT skips the nulls that the CASE gives for
                // other rows, and a serial without visits counts 0. IsHold is OK only when that
                // count is 0 and NG otherwise. The check number appears twice because both the
                // derived table and the outer query filter on it.
                var sql = @"SELECT a.serial_nbr,a.pallet_nbr,a.workorder,a.product_code,a.el_grade,a.final_grade,a.pack_date,
                            a.power_grade,isnull(a.current_grade,'') current_grade,a.pack_seq,isnull(b.cell_supplier_desc,'') cell_supplier_desc,isnull(b.mod_color,'') mod_color,b.sale_order,
                            c.pmax,c.voc,c.isc,c.ff,c.vpm,c.ipm,c.env_temp,c.surf_temp,case when d.ishold=0 then 'OK' ELSE 'NG' end IsHold,f.check_nbr
                            from dbo.assembly_status a
                            left join dbo.wo_mfg b
	                            on a.workorder=b.workorder
                            left join mes_level2_iface.dbo.iv c
	                            on a.serial_nbr=c.serial_nbr
                            left join (SELECT
                                  a.serial_nbr,
                                  COUNT(case 
                                  when b.visit_type='H' then 1 end) ishold
                              FROM [mes_main].[dbo].assembly_status a
                              left join mes_main.dbo.qc_visit b
                              on a.serial_nbr = b.serial_nbr
							  left join mes_main.dbo.pack_pallets c
							  on c.pallet_nbr = a.pallet_nbr
                              where c.check_nbr  = '" + EscapeSqlLiteral(checknbr) + @"'
                              group by a.serial_nbr) d
                              on a.serial_nbr =d.serial_nbr
							  left join mes_main.dbo.pack_pallets f
							  on f.pallet_nbr = a.pallet_nbr
                            where f.check_nbr ='" + EscapeSqlLiteral(checknbr) + "'";
                list = _qcVisitRepository.GetBySQL(sql);
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                result = Lang.KH2(130908, "查询失败");
            }
            return result;
        }


        /// <summary>
        /// type picks the action. Good, NotGood and ReCheck set the check header and the pallets in
        /// palletsstr to G, NG or RC. AddToCJ and RemoveFromCJ set pallet_station on the pallets
        /// listed in palletnbr. RemoveFromCheck clears check_nbr on the single pallet palletnbr and
        /// writes a history row for each entry of palletsstr. Any other type commits an empty
        /// transaction and returns empty.
        /// </summary>
        public string UpdateCheckstatus(string type, string checknbr, string palletnbr, string username, string palletsstr)
        {
            string result = "";
            try
            {
                _unitOfWork.BeginTran();
                var sql = "";
                // palletsstr holds one pallet per line: carriage returns are dropped and line
                // feeds become commas, so P1, CR LF, P2 yields P1 and P2. Blank lines inside the
                // text give empty entries. A null palletsstr throws here, inside the try, so the
                // transaction rolls back and the generic failure text is returned.
                string[] pallets = palletsstr.Trim().Replace("\r", "").Replace("\n", ",").Split(",");
                switch (type)
                {
                    case "Good":

                        sql = @"  update dbo.pallets_check  set check_status='G' where check_nbr='" + EscapeSqlLiteral(checknbr) + "'";
                        var result1 = _qcVisitRepository.ExecuteSql(sql);
                        // Zero affected rows means no header has this check number, so the status
                        // change stops and rolls back before any pallet is touched.
                        if (result1 < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(130904, "操作失败");
                        }
                        sql = @" update dbo.pack_pallets  set check_status='G' where pallet_nbr in ('" + string.Join("','", pallets.Select(EscapeSqlLiteral)) + "')";
                        // The pallet update's row count is not checked, so the header status
                        // commits even when none of the listed pallets match. NotGood and ReCheck
                        // follow the same two steps.
                        _assemblyStatusRepository.Execute(sql, false);
                        break;
                    case "NotGood":
                        sql = @"  update dbo.pallets_check  set check_status='NG' where check_nbr='" + EscapeSqlLiteral(checknbr) + "'";
                        var result2 = _qcVisitRepository.ExecuteSql(sql);
                        if (result2 < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(130904, "操作失败");
                        }
                        sql = @" update dbo.pack_pallets  set check_status='NG' where pallet_nbr in ('" + string.Join("','", pallets.Select(EscapeSqlLiteral)) + "')";
                        _assemblyStatusRepository.Execute(sql, false);
                        break;
                    case "ReCheck":
                        sql = @"  update dbo.pallets_check  set check_status='RC' where check_nbr='" + EscapeSqlLiteral(checknbr) + "'";
                        var result3 = _qcVisitRepository.ExecuteSql(sql);
                        if (result3 < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(130904, "操作失败");
                        }
                        sql = @" update dbo.pack_pallets  set check_status='RC' where pallet_nbr in ('" + string.Join("','", pallets.Select(EscapeSqlLiteral)) + "')";
                        _assemblyStatusRepository.Execute(sql, false);
                        break;
                    case "AddToCJ":
                        // palletnbr here is a quote-comma-quote joined list of the selected
                        // pallets. If none of them matches, the change rolls back and the
                        // select-pallets message is returned.
                        sql = @" update dbo.pack_pallets  set pallet_station=20  where pallet_nbr in ('" + EscapeSqlInList(palletnbr) + "')";
                        var result4 = _qcVisitRepository.ExecuteSql(sql);
                        if (result4 < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132698, "操作失败,请勾选托盘");
                        }
                        break;
                    case "RemoveFromCJ":
                        sql = @" update dbo.pack_pallets  set pallet_station=10  where pallet_nbr in ('" + EscapeSqlInList(palletnbr) + "')";
                        var result5 = _qcVisitRepository.ExecuteSql(sql);
                        if (result5 < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132698, "操作失败,请勾选托盘");
                        }
                        break;
                    case "RemoveFromCheck":  //从报检单表里面移除
                        // Here palletnbr is compared with =, so it is treated as a single pallet
                        // number. The history rows below are written for every entry of
                        // palletsstr, not for palletnbr.
                        sql = @" update dbo.pack_pallets  set check_nbr='' where pallet_nbr='" + EscapeSqlLiteral(palletnbr) + "'";
                        var result6 = _qcVisitRepository.ExecuteSql(sql);
                        if (result6 < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132698, "操作失败,请勾选托盘");
                        }

                        foreach (string pallet in pallets)
                        {
                            // Each entry is logged with the server time, the operator and the
                            // check number it left, while machine_name and comments are written
                            // empty. A single failed insert rolls back the whole removal,
                            // including the check_nbr clearing above.
                            sql = @"insert into dbo.pallets_check_deleted_hist(pallet_nbr,del_time,operator,machine_name,comments,check_nbr) values('" + EscapeSqlLiteral(pallet) + "',getdate(),'" + EscapeSqlLiteral(username) + "','','','" + EscapeSqlLiteral(checknbr) + "')";
                            var resultTemp = _qcVisitRepository.ExecuteSql(sql);
                            if (resultTemp < 1)
                            {
                                _unitOfWork.RollBackTran();
                                return Lang.KH2(131191, "写入删除记录失败");
                            }
                        }

                        break;
                    default:
                        break;
                }
                // Reached only when every step of the chosen case succeeded, since each failure
                // branch above has already rolled back and returned.
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                // On an exception the caller gets the generic query-failure text for every action,
                // including the updates.
                result = Lang.KH2(130908, "查询失败");
            }
            return result;
        }

        /// <summary>
        /// 不良录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string InsertBunchDefects(BunchDefectSubmitModel model)
        {
            // Validation and all lookups happen before BeginTran, so their early returns need no
            // rollback. Only the first validator error is returned.
            AbstractValidator<BunchDefectSubmitModel> validator = new BunchDefectSubmitModelValidator();
            ValidationResult result = validator.Validate(model);
            //校验参数合法性
            if (!result.IsValid)
            {
                return result.Errors[0].ErrorMessage;
            }
            //不良信息是否为0
            if (model.DefectDetail.Count == 0)
            {
                return "未检测到不良信息，无法进行录入";
            }

            var snInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SerialNbr);
            if (snInfo == null)
            {
                return $"序列号：{model.SerialNbr}不存在，请检查是否生码";
            }

            // The work station decides the process: its process_code is used to find the process
            // row whose description is copied onto each defect.
            var wksInfo = _configWorkStationRepository.QuerySingle(x => x.wks_id == model.WksId);
            if (wksInfo == null)
            {
                return $"机台号：{model.WksId}不存在，请检查机台是否异常";
            }

            var processInfo = _dfProcessRepository.QuerySingle(x => x.process_code == wksInfo.process_code);
            if (processInfo == null)
            {
                return $"机台号：{model.WksId}对应的站点不存在，请检查机台号是否异常";
            }

            //判断提交的不良Id是否在config_defect_type表内存在
            List<DefectsDetail> thisDetail = new List<DefectsDetail>();

            // Only details whose DefectTypeId exists in the defect-type configuration are kept.
            // Unknown ids are dropped silently, and duplicate ids are kept, each becoming its own
            // row. The entry is refused only when none remain.
            foreach (var item in model.DefectDetail)
            {
                if (_configDefectTypeRepository.QuerySingle(x => x.defect_type_id == Convert.ToInt32(item.DefectTypeId)) != null)
                {
                    thisDetail.Add(item);
                }
            }
            if (thisDetail.Count == 0)
            {
                return $"不良ID不存在，请检查录入的不良是否配置";
            }

            _unitOfWork.BeginTran();
            try
            {
                //批次录入时使用管理GUID 主要是为了方便日后追溯使用
                var uniqueGuid = Guid.NewGuid().ToString();

                //先写入品管记录表
                var qcVisitInfo = new qc_visit()
                {
                    serial_nbr = model.SerialNbr,
                    schedule_nbr = snInfo.workorder,
                    serial_status = snInfo.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "Record",
                    Operator = model.UserName,
                    wks_id = model.WksId,
                    UniqueId = uniqueGuid
                };
                // The qc_visit row with visit_type Record and every defects row share one new GUID
                // in UniqueId, which ties the records of one submission together. Any failed
                // insert throws, so the catch rolls all of them back.
                if (!_qcVisitRepository.AddSingleBool(qcVisitInfo))
                {
                    throw new Exception($"序列号：{model.SerialNbr} 品管记录写入失败");
                }

                //写入不良信息表
                foreach (var item in thisDetail)
                {
                    var defectInfo = new defects()
                    {
                        serial_nbr = model.SerialNbr,
                        wks_id = model.WksId,
                        create_date = DateTime.Now,
                        defect_type_id = Convert.ToInt32(item.DefectTypeId),
                        remark = item.Remark,
                        Operator = model.UserName,
                        process_code = wksInfo.process_code,
                        process_code_desc = processInfo.descriptions,
                        UniqueId = uniqueGuid
                    };
                    if (!_defectRepository.AddSingleBool(defectInfo))
                    {
                        throw new Exception($"序列号：{model.SerialNbr} 品管记录写入失败");
                    }
                }
                _unitOfWork.CommitTran();
                return "";
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                Logger.Write("InsertBunchDefects", e.Message);
                // The exception message is both logged and returned, so on a write failure the
                // caller sees the insert-failure text.
                return e.Message;
            }
        }

        /// <summary>
        /// 不良录入行数检查
        /// </summary>
        /// <param name="Sn"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public string CheckSnIsExist(string Sn, out config_Cell_qty model)
        {
            // model is set first so the caller gets a non-null object even when the check fails;
            // it is replaced by the configuration row only on success.
            model = new config_Cell_qty();
            //判断传入Sn 是否为空
            if (string.IsNullOrEmpty(Sn))
            {
                return "传入的序列号为空";
            }

            //判断Sn 是否存在
            var snInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == Sn);
            if (snInfo == null)
            {
                return $"SN：{Sn}在系统中不存在，请检查是否生码";
            }

            //寻找工单号表获取电池片数量
            var woInfo = _workOrderRepository.QuerySingle(x => x.workorder == snInfo.workorder);
            if (woInfo == null)
            {
                return $"SN：{Sn}找不到对应的工单号基本消息，请联系管理员";
            }

            // The chain runs from serial to work order to the config_Cell_qty row whose cell_qty
            // equals the work order's cell count. A break anywhere in the chain returns its own
            // message.
            var cellQty = _configCellQty.QuerySingle(x => x.cell_qty == Convert.ToInt32(woInfo.cell_qty));
            if (cellQty == null)
            {
                return $"SN：{Sn}找不到电池片数量为：{woInfo.cell_qty}的横纵比，请联系管理员进行配置";
            }
            model = cellQty;
            return "";
        }

        /// <summary>
        /// Records one defect by name for a serial and may regrade it. ElGrade and ExGrade, when
        /// given, override the stored EL and exterior grades, and the final grade is recomputed
        /// from the effective values. All checks run before the transaction starts.
        /// </summary>
        public string DefectInput(DefectInputDetail model)
        {
            if (model.SN.IsEmpty())
            {
                return "序列号信息为空";
            }
            if (model.DefectName.IsEmpty())
            {
                return "不良信息为空";
            }
            var sNInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SN);
            if (sNInfo == null)
            {
                return $"序列号:{model.SN}.未生码";
            }
            var woData = _workOrderRepository.QuerySingle(x => x.workorder == sNInfo.workorder);
            if (woData == null)
            {
                return $"序列号:{model.SN}.未查询到所对应的工单号";
            }
            var defectInfo = _configDefectTypeRepository.QuerySingle(x => x.defect_type_desc == model.DefectName);
            if (defectInfo == null)
            {
                return $"不良名称:{model.DefectName}.未配置，请前往-系统模块->不良类型.进行配置";
            }
            var dfProcessInfo = _dfProcessRepository.QuerySingle(x => x.descriptions == model.ProcessDesc);
            if (dfProcessInfo == null)
            {
                return $"不良站点:{model.ProcessDesc}.不存在，请检查站点是否维护正确";
            }
            //校验当前序列号有没有测试EL
            var el = _eLRepository.QueryList(x => x.serial_nbr == model.SN && x.process_code == "HEL");
            if (!el.Any() && model.ElGrade.NotEmpty())
            {
                return $"序列号:{model.SN}.未测试EL，无权限改判其EL等级";
            }

            config_finalgrade finalGrade = new config_finalgrade();
            string finalGradeResult = "";
            //若el测试数组为空，最终等级取外观等级
            if (!el.Any())
            {
                finalGradeResult = model.ExGrade.IsEmpty() ? sNInfo.exterior_grade : model.ExGrade;
            }
            else
            {
                var exterior_grade = model.ExGrade.IsEmpty() ? sNInfo.exterior_grade : model.ExGrade;
                var el_grade = model.ElGrade.IsEmpty() ? sNInfo.el_grade : model.ElGrade;

                finalGrade = _configFinalGradeRepository.QuerySingle(it => it.customer == woData.customer && it.exterior_grade == exterior_grade && it.el_grade == el_grade);
                if (finalGrade == null)
                {
                    return $"序列号:{model.SN}.的最终等级匹配关系不存在";
                }
                finalGradeResult = finalGrade.final_grade;
            }
            sNInfo.final_grade = finalGradeResult;

            // gradeChanged must be computed before the assignments below, because once sNInfo
            // holds the submitted grades the comparisons would always be equal. Example: stored
            // exterior A and EL A, with ExGrade B submitted and ElGrade empty, gives gradeChanged
            // true. The update then writes exterior B, EL A and the looked-up final grade.
            var gradeChanged = (model.ElGrade.NotEmpty() && model.ElGrade != sNInfo.el_grade)
                || (model.ExGrade.NotEmpty() && model.ExGrade != sNInfo.exterior_grade);

            if (model.ElGrade.NotEmpty())
            {
                if (model.ElGrade != sNInfo.el_grade)
                {
                    sNInfo.el_grade = model.ElGrade;
                }
            }

            if (model.ExGrade.NotEmpty())
            {
                if (model.ExGrade != sNInfo.exterior_grade)
                {
                    sNInfo.exterior_grade = model.ExGrade;
                }
            }

            // The defect row always uses BatchHold as wks_id and takes its process from the
            // submitted process description. Unlike InsertBunchDefects, it sets no UniqueId.
            defects defectInt = new defects()
            {
                serial_nbr = model.SN,
                wks_id = "BatchHold",
                create_date = DateTime.Now,
                defect_type_id = defectInfo.defect_type_id,
                remark = model.Remark,
                defect_position = model.DefectPosition,
                Operator = model.UserName,
                process_code = dfProcessInfo.process_code,
                process_code_desc = dfProcessInfo.descriptions,
            };
            try
            {
                _unitOfWork.BeginTran();
                if (!_defectRepository.AddSingleBool(defectInt))
                {
                    _unitOfWork.RollBackTran();
                    return $"序列号:{model.SN}.不良录入插入失败";
                }

                //更新序列号最终等级 / 外观等级 / EL等级
                if (model.ElGrade.NotEmpty() || model.ExGrade.NotEmpty())
                {
                    //说明修改过
                    if (gradeChanged)
                    {
                        // assembly_status is written only when a submitted grade differs from the
                        // stored one. If both match, only the defect row is saved and the
                        // recomputed final grade stays in memory. All three grade columns are
                        // written together from sNInfo.
                        var updSql = $@"
                        update mes_main.dbo.assembly_status
                        set exterior_grade = '{EscapeSqlLiteral(sNInfo.exterior_grade)}', el_grade = '{EscapeSqlLiteral(sNInfo.el_grade)}', final_grade = '{EscapeSqlLiteral(sNInfo.final_grade)}'
                        where serial_nbr = '{EscapeSqlLiteral(model.SN)}'
                        ";
                        var updResult = _assemblyStatusRepository.ExecuteSql(updSql);
                        if (updResult < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return $"序列号:{model.SN}.最终等级更新失败";
                        }
                    }
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                // The exception detail goes only to the log; the caller gets a fixed message
                // naming the serial.
                _unitOfWork.RollBackTran();
                Logger.Write("DefectInput", e.Message);
                return $"序列号:{model.SN}.不良录入失败,请联系管理员查看日志";
            }
            return "";
        }
    }
}
