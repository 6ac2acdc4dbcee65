/*
 * Releases held modules, looks up the newest HEL and junction-box image URLs for a module, and
 * queries and updates outgoing-inspection check orders and their pallets. DoRelease checks the
 * input, the module state, the hold history and the operator's role before it opens a unit-of-work
 * transaction, writes a release visit and updates the module status. The check-order methods build
 * SQL text, pass caller values through EscapeSqlLiteral or EscapeSqlInList, and run it through the
 * repositories between BeginTran and CommitTran. The public methods return an empty string on
 * success and a message otherwise, and the query methods hand rows back through out parameters.
 */
using AutoMapper;
using Apewer;
using System;
using Microsoft.Extensions.Primitives;
using WebMes_L8.Application.Services.IService.IInspection;
using System.Collections.Generic;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.unitOfWork;
using Microsoft.Extensions.Logging;
using WebMes_L8.Infrastructure.Entity.L8;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Application.Services.IService.IUser;
using System.Net.NetworkInformation;
using RestSharp;
using WebMes_L8.Application;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.XSSF.Util;
using System.Text;
using WebMes_L8.Application.Services.Service;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using FluentValidation.Results;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        #region 释放
        /// <summary>
        /// 释放
        /// </summary>
        /// <param name="model">释放详情</param>
        /// <param name="user">操作人</param>
        /// <returns></returns>
        public string DoRelease(QualityReleaseModel model, string user)
        {
            var message = "";
            // The validator runs before anything else, and only its first error message is
            // returned to the caller.
            var validationResult = new QualityReleaseModelValidator().Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }

            // The serial number is trimmed and upper-cased, so " ab123 " and "AB123" both look up
            // module "AB123".
            string serialCode = model.SerialNbr.Trim().ToUpper();


            var asData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);

            if (asData == null)
            {
                return "组件（" + serialCode + "）不存在";
            }

            // Only held-type states can be released; G, S and P (pending) are turned away by the
            // checks below, and so is a module that already has a pallet.
            if (asData.serial_status == "G")
            {
                return "组件（" + serialCode + "）状态正常，无法释放";
            }

            if (asData.serial_status == "S")
            {
                return "组件（" + serialCode + "）状态是报废，无法释放";
            }

            if (asData.serial_status == "P")
            {
                return "组件（" + serialCode + "）状态是待返，无法释放";
            }
            if (!String.IsNullOrEmpty(asData.pallet_nbr))
            {
                return "组件（" + serialCode + "）已包装，无法释放";
            }

            // Only hold visits (type H) are read, newest first, so FirstOrDefault further down
            // gives the most recent hold when a module was held and released several times.
            var qcData = _qcVisitRepository.QueryList(it => it.serial_nbr == serialCode && it.visit_type == "H").OrderByDescending(x => x.create_date);//获取扣留动作（可能存在多个扣留（释放））
            if (qcData == null || qcData.Count() == 0)
            {
                return "未查询到该组件（" + serialCode + "）本次释放对应的扣留动作";
            }
            //判断是否需要配置权限
            if(!_userSettingService.GetuserRole(user))
            {
                if (_userSettingService.GetuserRole(qcData.FirstOrDefault()?.Operator))
                {
                    return "您无法执行释放,需要更高的操作权限";
                }
            }

            // QueryList is taken to return a list, so a null result or an empty list blocks an EL
            // grade change.
            var h_el = _eLRepository.QueryList(x => x.serial_nbr == serialCode && x.process_code == "HEL");
            // An EL grade may only be changed when at least one HEL test record exists; an empty
            // ElGrade skips this check.
            if ((h_el == null || !h_el.Any()) && !String.IsNullOrEmpty(model.ElGrade))
            {
                return "组件（" + serialCode + "）未测试后EL，无法修改EL等级";
            }

            var woData = _workOrderRepository.QuerySingle(it => it.workorder == asData.workorder);
            if (woData == null)
            {
                return "组件（" + serialCode + "）的工单不存在";
            }

            // The final grade comes from the per-customer mapping of exterior grade and EL grade,
            // with the customer taken from the module's work order.
            var cfData = _configFinalGradeRepository.QuerySingle(it => it.customer == woData.customer
                                                                    && it.exterior_grade == model.ExteriorGrade
                                                                    && it.el_grade == model.ElGrade);
            //非释放EL修改情况下不需要考虑EL
            var elGradeKept = String.IsNullOrEmpty(model.ElGrade) ? true : false;
            var hasFinalGrade = cfData != null;
            // A missing mapping only blocks the release when an EL grade was supplied; with
            // ElGrade empty the release goes on without a final grade.
            if (!hasFinalGrade && !elGradeKept)
            {
                return "组件（" + serialCode + "）的最终等级匹配关系不存在，请前往系统模块-其他设置进行等级关系设置";
            }

            // When no mapping row exists, finalGrade is empty; it is only passed on in the hasFinalGrade
            // branch.
            var finalGrade = hasFinalGrade ? cfData.final_grade : "";

            try
            {
                _unitOfWork.BeginTran();

                // The release visit reuses the unique id returned by GetUni for this serial
                // number, so it can be matched to the hold it closes.
                var holdUni = _qcVisitRepository.GetUni(serialCode);
                if (qcData == null)
                {
                    _unitOfWork.RollBackTran();
                    return "品管管控释放时未找到扣留记录，请联系管理员";
                }

                var now = DateTime.Now;
                // The visit keeps the module's current status and its old and new exterior and EL
                // grades, which gives a before-and-after record of the release.
                var qcMdl = new qc_visit
                {
                    serial_nbr = serialCode,
                    schedule_nbr = asData.workorder,
                    serial_status = asData.serial_status,
                    create_date = now,
                    visit_type = "RL",
                    Operator = user,
                    wks_id = "QC",
                    original_exterior_grade = asData.exterior_grade,
                    exterior_grade = model.ExteriorGrade,
                    original_el_grade = asData.el_grade,
                    el_grade = model.ElGrade
                };
                qcMdl.UniqueId = holdUni.uni;

               

                // Each failure inside the transaction rolls back before it returns, so a
                // half-written release (a visit with no status change) is not committed.
                if (!_qcVisitRepository.AddSingleBool(qcMdl))
                {
                    _unitOfWork.RollBackTran();
                    return "品管记录新增异常，请联系管理员";
                }
                // With no EL grade supplied, the three-argument UpdateSerialStatus overload is
                // called with the serial number and the requested exterior grade.
                if (elGradeKept)
                {
                    var updateFlag = _assemblyStatusRepository.UpdateSerialStatus(serialCode,
                                                                   model.ExteriorGrade,
                                                                   model.ExteriorGrade);
                    if (!updateFlag)
                    {
                        _unitOfWork.RollBackTran();
                        return "组件状态更新异常，请联系管理员";
                    }
                }
                else if (hasFinalGrade)
                {
                    // With an EL grade and a matching mapping row, the module is set to status G
                    // with the new exterior grade, EL grade and mapped final grade.
                    var updateFlag = _assemblyStatusRepository.UpdateSerialStatus("G", serialCode,
                                                                   model.ExteriorGrade,
                                                                   model.ElGrade,
                                                                   finalGrade);

                    if (!updateFlag)
                    {
                        _unitOfWork.RollBackTran();
                        return "组件状态更新异常，请联系管理员";
                    }
                    
                }
               

                // Commit is reached only when the visit insert and any status update all
                // succeeded; message stays empty, which tells the caller it worked.
                _unitOfWork.CommitTran();
                


            }
            catch (Exception ex)
            {
                // Any exception rolls back the whole release and is logged with its stack trace;
                // the caller gets only a generic failure message.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                message = "释放失败";
            }


            return message;
        }
        #endregion

        #region HEL图片路径
        public string GetElPath(string serialNbr, out string path)
        {
            var message = "";
            path = "";
            try
            {
                if (string.IsNullOrEmpty(serialNbr))
                {
                    return Lang.KH2(0x1febd, "请输入序列号");
                }

                string serialCode = serialNbr.Trim().ToUpper();
                // Records are filtered to process code HEL; the junction-box lookup below is the
                // same except that it uses JXH.
                var data = _eLRepository.QueryList(it => it.serial_nbr == serialCode && it.process_code == "HEL");
                if (!data.Any())
                {
                    return Lang.KH2(0x1ff76, "组件【{0}】没有后EL测试数据", serialCode);
                }
                else
                {
                    // The newest record by wks_visit_date wins, so a module tested more than once
                    // shows its latest image.
                    data = data.OrderByDescending(it => it.wks_visit_date).ToList();
                    var imgUrl = data.FirstOrDefault().el_path;
                    // The stored el_path is turned into an HTTP URL by the storage service, with
                    // the process code given as the image type.
                    path = StorageService.GetImageHttpUrl("HEL", imgUrl);
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                message = Lang.KH2(0x510e, "获取图片地址失败");
            }

            return message;
        }
        #endregion

        #region 接线盒图片路径
        public string GetJXHPath(string serialNbr, out string path)
        {
            var message = "";
            path = "";
            try
            {
                if (string.IsNullOrEmpty(serialNbr))
                {
                    return Lang.KH2(0x1febd, "请输入序列号");
                }

                string serialCode = serialNbr.Trim().ToUpper();
                // Junction-box images are kept in the same EL table, told apart only by process
                // code JXH.
                var data = _eLRepository.QueryList(it => it.serial_nbr == serialCode && it.process_code == "JXH");
                if (!data.Any())
                {
                    return Lang.KH2(0x1ff76, "组件【{0}】没有接线盒测试数据", serialCode);
                }
                else
                {
                    data = data.OrderByDescending(it => it.wks_visit_date).ToList();
                    var imgUrl = data.FirstOrDefault().el_path;
                    // The stored path of the newest JXH record is turned into an HTTP URL with
                    // image type JXH.
                    path = StorageService.GetImageHttpUrl("JXH", imgUrl);
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                message = Lang.KH2(0x510e, "获取图片地址失败");
            }

            return message;
        }
        #endregion

        #region 为单元格添加图片

        /// <summary>
        /// 返回表格指定单元格，用于放置图片
        /// </summary>
        /// <param name="row">行数</param>
        /// <param name="column">列数</param>
        List<string> GetCellPic(int row, int column)
        {
            // Builds cell names such as "A3": the outer loop supplies the letter and the inner
            // loop counts the number down. For row=2 and column=3 the list is A3, A2, A1, B3, B2,
            // B1.
            var lst = new List<string>();

            for (int i = 0; i < row; i++)
            {
                // Letters come from ASCII code 65 + i, so row values up to 26 give the letters A
                // to Z.
                byte[] btNumber = new byte[] { (byte)(i + 65) };//A的ASCII值是65
                string rowLetter = Convert.ToString(Encoding.ASCII.GetString(btNumber));

                for (int j = column; j > 0; j--)
                {
                    lst.Add(rowLetter + j.ToString());

                }

            }
            return lst;
        }

        #endregion

        /// <summary>
        /// 转义SQL字符串字面量中的单引号
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g.
            // O'Neil becomes O''Neil; null stays null.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 将以 ',' 分隔的多个值逐个转义后重新拼接，用于 in ('...') 列表
        /// </summary>
        private static string EscapeSqlInList(string value)
        {
            // Splits on the "','" separator, escapes each part and joins them again, so "P1','P'2"
            // becomes "P1','P''2"; null is treated as an empty string.
            return String.Join("','", (value ?? "").Split(new[] { "','" }, StringSplitOptions.None).Select(EscapeSqlLiteral));
        }

        #region  抽检复核/
        /// <param name="checknbr">检验单号</param>
        /// <param name="list">明细信息</param>
        /// <returns></returns>
        public string getPalletListbyChecknbr(string checknbr, out List<object> list)
        {
            var message = "";
            list = new List<object>();

            try
            {
                _unitOfWork.BeginTran();

                // One row per module on each pallet that carries the check number; the left join
                // keeps pallets whose status code has no description row.
                var sql1 = @"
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
                // The read runs inside a transaction purely to share the unit-of-work pattern; the
                // commit only closes it.
                list = _qcVisitRepository.GetBySQL(sql1).ToList();

                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                message = "查询失败";
            }

            return message;

        }
        public string getChecknbrList(string begindate, string enddate, out List<object> list)
        {
            var message = "";
            list = new List<object>();

            try
            {
                _unitOfWork.BeginTran();
                // CONVERT style 23 turns create_date into yyyy-mm-dd text, so both bounds are
                // compared as strings on whole days, and both ends are inclusive when the caller
                // passes that format.
                var sql1 = @"
                        select * from mes_main.dbo.pallets_check 
                        where CONVERT(VARCHAR(100), create_date, 23) >='" + EscapeSqlLiteral(begindate) + "' and CONVERT(VARCHAR(100), create_date, 23) <= '" + EscapeSqlLiteral(enddate) + "'";
                list = _qcVisitRepository.GetBySQL(sql1).ToList();

                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                message = "查询失败";
            }
            return message;

        }
        public string getPalletDetailbyPalletnbr(string pallets, out List<object> list)
        {
            var message = "";
            list = new List<object>();

            try
            {
                _unitOfWork.BeginTran();
                // An empty pallet list rolls back the transaction that has just opened and returns
                // before any SQL runs.
                if (string.IsNullOrEmpty(pallets))
                {
                    _unitOfWork.RollBackTran();
                    return "托盘号不能为空";
                }

                // The caller's pallets string is expected to be joined with "','" so that it fits
                // inside the in ('...') list after escaping.
                var sql = @"select b.serial_nbr,b.workorder, b.power_grade,b.current_grade,b.exterior_grade,b.el_grade, a.pallet_nbr,a.product_code,a.end_time,a.check_nbr, c.pallet_status_desc
                    from mes_main.dbo.pack_pallets a 
                    inner join mes_main.dbo.assembly_status b on a.pallet_nbr=b.pallet_nbr
                    left join mes_main.dbo.df_pallet_status c  on a.pallet_status=c.pallet_status
                    where a.pallet_nbr in ('" + EscapeSqlInList(pallets) + "')";
                list = _qcVisitRepository.GetBySQL(sql).ToList();

                _unitOfWork.CommitTran();
                return message;

            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                return "查询失败";
            }

        }
        #endregion

        #region 出货检验(POST)
        public string getPalletListbyChecknbrforSH(string checknbr, out List<object> list)
        {
            var message = "";
            list = new List<object>();

            try
            {
                _unitOfWork.BeginTran();
                // An empty check number rolls back the transaction that has just opened and
                // returns a prompt before any query runs.
                if (string.IsNullOrEmpty(checknbr))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(0x1ff61, "请输入报检单号");
                }
                // Check status codes W, G, NG and RC are shown as Chinese labels; any other code
                // has no CASE branch and comes back as NULL.
                var sql1 = @"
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
                list = _qcVisitRepository.GetBySQL(sql1).ToList();

                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                message = Lang.KH2(0x1ff5c, "查询失败");
            }
            return message;

        }
        public string getPalletDetailbyPforSH(string checknbr, out List<object> list)
        {
            var message = "";
            list = new List<object>();

            try
            {
                _unitOfWork.BeginTran();
                // Lists each module on the check's pallets with work-order details, IV test values
                // from the level-2 interface database, and an OK/NG hold flag.
                var sql1 = @"SELECT a.serial_nbr,a.pallet_nbr,a.workorder,a.product_code,a.el_grade,a.final_grade,a.pack_date,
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
                // The check number filters both the hold-count subquery and the outer query, so
                // only modules on pallets of that check are counted and returned.
                list = _qcVisitRepository.GetBySQL(sql1).ToList();
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                message = Lang.KH2(0x1ff5c, "查询失败");
            }
            return message;
        }
        public string UpdateCheckstatus(string type, string checknbr, string palletnbr, string username, string palletsstr)
        {
            var message = "";
            try
            {
                _unitOfWork.BeginTran();
                var sql = "";
                //包装确认
                var pallets = palletsstr.Trim().Replace("\r", "").Replace("\n", ",").Split(",");
                // Good, NotGood and ReCheck update the check order and then the listed pallets;
                // AddToCJ and RemoveFromCJ move pallets between stations; RemoveFromCheck detaches
                // one pallet. Any other type commits with nothing changed and returns an empty
                // string.
                switch (type)
                {
                    case "Good":
                        sql = @"  update dbo.pallets_check  set check_status='G' where check_nbr='" + EscapeSqlLiteral(checknbr) + @"'";
                        // Zero rows updated means the check number matched nothing, so the
                        // transaction is rolled back before any pallet is touched.
                        if (_qcVisitRepository.ExecuteSql(sql) < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(0x1ff58, "操作失败");
                        }
                        else {
                            #region 更新状态
                            // The pallets named in palletsstr get the same status as the check
                            // order; the row count of this update is not checked.
                            var sql_g = " update dbo.pack_pallets  set check_status='G' where pallet_nbr in ('" + String.Join("','", pallets.Select(EscapeSqlLiteral)) + "')";
                            _assemblyStatusRepository.Execute(sql_g);
                            #endregion
                            }
                        break;
                    case "NotGood":
                        sql = @"  update dbo.pallets_check  set check_status='NG' where check_nbr='" + EscapeSqlLiteral(checknbr) + @"'";
                        if (_qcVisitRepository.ExecuteSql(sql) < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(0x1ff58, "操作失败");
                        }
                        else
                        {
                            #region 更新状态
                            // Mirrors the Good case with status NG on both the check order and the
                            // listed pallets.
                            var sql_NG = " update dbo.pack_pallets  set check_status='NG' where pallet_nbr in ('" + String.Join("','", pallets.Select(EscapeSqlLiteral)) + "')";
                            _assemblyStatusRepository.Execute(sql_NG);
                            #endregion
                        }
                        break;
                    case "ReCheck":
                        sql = @"  update dbo.pallets_check  set check_status='RC' where check_nbr='" + EscapeSqlLiteral(checknbr) + @"'";
                        if (_qcVisitRepository.ExecuteSql(sql) < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(0x1ff58, "操作失败");
                        }
                        else
                        {
                            #region 更新状态
                            // Mirrors the Good case with status RC, which the check-order queries
                            // show as a re-review.
                            var sql_RC = " update dbo.pack_pallets  set check_status='RC' where pallet_nbr in ('" + String.Join("','", pallets.Select(EscapeSqlLiteral)) + "')";
                            _assemblyStatusRepository.Execute(sql_RC);
                            #endregion
                        }
                        break;
                    case "AddToCJ":
                        // Station 20 is set on the checked pallets; palletnbr is expected to be
                        // joined with "','", and zero rows updated means none were selected.
                        sql = @" update dbo.pack_pallets  set pallet_station=20  where pallet_nbr in ('" + EscapeSqlInList(palletnbr) + @"')";
                        if (_qcVisitRepository.ExecuteSql(sql) < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(0x2065a, "操作失败,请勾选托盘");
                        }
                        break;
                    case "RemoveFromCJ":
                        // Moving pallets back sets station 10; as with AddToCJ, zero rows updated
                        // counts as nothing selected.
                        sql = @" update dbo.pack_pallets  set pallet_station=10  where pallet_nbr in ('" + EscapeSqlInList(palletnbr) + @"')";
                        if (_qcVisitRepository.ExecuteSql(sql) < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(0x2065a, "操作失败,请勾选托盘");
                        }
                        break;
                    case "RemoveFromCheck":
                        // Only the single pallet in palletnbr has its check number cleared; the
                        // history rows below are written for each entry of palletsstr.
                        sql = @" update dbo.pack_pallets  set check_nbr='' where pallet_nbr='" + EscapeSqlLiteral(palletnbr) + @"'";
                        if (_qcVisitRepository.ExecuteSql(sql) < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(0x2065a, "操作失败,请勾选托盘");
                        }
                        else
                        {
                            foreach (var pallet in pallets)
                            {
                                // Each history row records the pallet, the server time, the
                                // operator and the check number; machine name and comments are
                                // written empty.
                                sql = @"insert into dbo.pallets_check_deleted_hist(pallet_nbr,del_time,operator,machine_name,comments,check_nbr) values('" + EscapeSqlLiteral(pallet) + "',getdate(),'" + EscapeSqlLiteral(username) + "','','','" + EscapeSqlLiteral(checknbr) + "')";
                                if (_qcVisitRepository.ExecuteSql(sql) < 1)
                                {
                                    // A failed history insert rolls back the pallet detach as
                                    // well, so no pallet is removed from a check without a
                                    // deletion record.
                                    _unitOfWork.RollBackTran();
                                    return Lang.KH2(0x20077, "写入删除记录失败");
                                }
                            }
                        }
                        break;
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Any exception rolls back every change made for this type, and the error is
                // logged with its stack trace.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex.Message + "--" + ex.StackTrace);
                message = Lang.KH2(0x1ff5c, "查询失败");
            }
            return message;
        }

        #endregion

    }
}
