/*
 * Handles quality-control release and grade upkeep for serial-numbered assemblies kept in
 * assembly_status. Most methods build T-SQL strings and run them through repository ExecuteSql or
 * query helpers, with each concatenated argument passed through SqlEscape. Results come back as a
 * row count or status code, as an empty string for success and a message for failure, or as a
 * result list. ReleaseSer reads the serial's state, writes a release row to qc_visit, and then
 * updates status and grades; for held units it may also move the process step. Only
 * SetExteriorGrade begins a unit-of-work transaction, which pairs a log insert with the grade
 * update.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.ViewModel;
using Apewer;
using System.Linq.Expressions;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class FullInspectionService : IFullInspectionService
    {
        /// <summary>
        /// 更新passflag
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <param name="pass_flag"></param>
        /// <returns></returns>
        public int UpdatePassFlag(string serial_nbr, string pass_flag, string process_code)
        {
            // Sets the flag first. A return of 2 means no assembly_status row has this serial, so
            // callers can tell that case apart from the later outcomes.
            string sql = "update assembly_status set pass_flag = '" + SqlEscape(pass_flag) + "' where serial_nbr='" + SqlEscape(serial_nbr) + "'";
            var p = _assemblyStatusRepository.ExecuteSql(sql);
            if (p <= 0)
                return 2;
            var processSql = "select  process_idx,process_code\n" +
                                "                                    from assembly_status where serial_nbr='" + SqlEscape(serial_nbr) + "'";
            // Re-reads the serial's current step after the flag update. The row is dynamic, so
            // process_code is resolved at runtime.
            dynamic dcassemblystatus = (_assemblyStatusRepository.GetAssemblyStatusBySql(processSql)).FirstOrDefault();
            // When the serial already sits at the requested step, the method returns 3 and the
            // step is left as is. For example, asking for 'P200' while the row holds 'P200' yields
            // 3.
            if (dcassemblystatus.process_code == process_code)
            {
                return 3;
            }
            else
            {
                // Otherwise the serial moves to the step in its workorder's process group whose
                // code matches process_code. A group without that code (null process_idx), or a
                // target of P100, matches no row, so the returned affected count is 0.
                string sqlUpdate = @"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='" + SqlEscape(process_code) + @"' 
                                      where serial_nbr = '" + SqlEscape(serial_nbr) + @"'  and c.process_idx is not NULL and c.process_code !='P100'";
                return _assemblyStatusRepository.ExecuteSql(sqlUpdate);
            }
        }


        /// <summary>
        /// 释放
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        /// <param name="v_wks">站点</param>
        /// <param name="v_ex_grade">外观等级</param>
        /// <param name="v_el_grade">EL等级</param>
        /// <param name="v_operator">操作人</param>
        /// <param name="v_wks_type">所在站点类型（FQC、Assembly、AS）</param>
        /// <returns>""</returns>
        public string ReleaseSer(string v_serial_nbr, string v_wks, string v_ex_grade, string v_el_grade, string v_operator, string v_wks_type)
        {

            //判断该组件本次生命周期中来自扣留站点的某一次扣留记录id
            var v_visit_count = _qcVisitRepository.QueryList(s => s.serial_nbr == v_serial_nbr && s.visit_type == "H")
                                              .OrderBy(S => S.create_date)
                                              .Count();

            // Counts hold ('H') visit records for the serial. Zero means no hold exists to
            // release, so the method stops here with a message.
            if (v_visit_count == 0)
            {
                return "未查询到该组件本次释放对应的扣留单号";
            }

            //查询该组件用于判断能否释放的信息（下一个站点、work_order、序列号当前状态）

            string sqlSelect = @"	SELECT  c.process_code v_nxt_process_code,
						            a.workorder v_workorder,
						            a.serial_status v_serial_status,
						            d.descriptions v_serial_status_desc,
						            a.el_grade v_el_grade,
                                    a.exterior_grade
				         FROM dbo.assembly_status a
				         left join dbo.New_WorkOrder_info b on a.workorder=b.workorder
				         left JOIN dbo.df_serial_status d on a.serial_status=d.serial_status
				         left join dbo.config_process c on b.ProcessGroupId=c.process_group_id and c.process_idx=a.process_idx+1
				         where a.serial_nbr='" + SqlEscape(v_serial_nbr) + "'";

            // Joins the next step (process_idx + 1) in the workorder's process group, the status
            // description and the current grades. The aliases match the SeriaLInfoMode property
            // names used by the conversion below.
            var lstAssemblyStatus = _assemblyStatusRepository.GetAssemblyStatusBySql(sqlSelect);

            // Only the first converted row is used. It is null when the serial is not in
            // assembly_status.
            var dto = new BaseService<SeriaLInfoMode>().ConvertDynamicToDto(lstAssemblyStatus).FirstOrDefault();
            if (dto == null)
                return "未获取到组件的基本信息";


            // Only held ('H') or 'R' serials may be released. Any other status is reported back
            // using its description.
            if (dto.v_serial_status != "H" && dto.v_serial_status != "R")
            {
                return "组件当前状态为：" + dto.v_serial_status_desc;
            }


            //如果扣留的时候没插入扣留单写log,也没有更新assembly_status表
            //扣留的时候 插入了 扣留单，释放时应插入 释放单且更新组件表状态

            //无扣留记录 jira 14827
            dynamic uni = _qcVisitRepository.GetUni(v_serial_nbr);
            // GetUni supplies the uni value that becomes UniqueId on the release row. A null
            // result is reported as a missing hold record.
            if (uni == null)
            {
                _unitOfWork.RollBackTran();
                return "【序列号（" + v_serial_nbr + "）】没有在 qc_visit中没有扣留记录";
            }


            #region 插入释放记录qc_visit
            // The release row keeps the grades read from assembly_status as the originals beside
            // the requested new grades, with serial_status G and visit_type RL. Mark stores the
            // time as text.
            qc_visit qcVisit = new qc_visit();
            qcVisit.create_date = DateTime.Now;
            qcVisit.original_exterior_grade = dto.exterior_grade;
            qcVisit.exterior_grade = v_ex_grade;
            qcVisit.el_grade = v_el_grade;
            qcVisit.original_el_grade = dto.v_el_grade;
            qcVisit.Mark = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            qcVisit.MendingOperator = "";
            qcVisit.Operator = v_operator;
            qcVisit.UniqueId = uni.uni;
            qcVisit.schedule_nbr = dto.v_workorder;
            qcVisit.serial_nbr = v_serial_nbr;
            qcVisit.serial_status = "G";
            qcVisit.visit_type = "RL";
            qcVisit.wks_id = v_wks;

            //插入释放记录
            List<qc_visit> list = new List<qc_visit>();
            list.Add(qcVisit);
            // The release row is written before assembly_status is touched. Failures after this
            // point are reported only through the returned message.
            var resultVisit = _qcVisitRepository.InsertQCVisist(list);
            if (resultVisit < 1)
            {
                return "新增扣留记录失败！！";
            }
            #endregion

            #region 修改生码信息

            string sqlUpdate = "";

            //如果为R 更新assembly_status表状态
            if (dto.v_serial_status == "R")
            {
                string sqlSet = "";
                // An empty grade argument leaves that column unchanged. For example, ex "A" with
                // el "" gives sqlSet ",exterior_grade = 'A'", so the statement becomes SET
                // serial_status='G' ,exterior_grade = 'A'.
                if (v_ex_grade != "")
                {
                    sqlSet += ",exterior_grade = '" + SqlEscape(v_ex_grade) + "'";
                }
                if (v_el_grade != "")
                {
                    sqlSet += ",el_grade = '" + SqlEscape(v_el_grade) + "'";
                }
                sqlUpdate = "UPDATE assembly_status " +
                            "SET serial_status='G' " + sqlSet + " WHERE serial_nbr='" + SqlEscape(v_serial_nbr) + "'";
            }


            //如果为扣留
            if (dto.v_serial_status == "H")
            {
                //查询该组织是否存在当前站点
                string sqlSelectExist = @"SELECT  COUNT(1) v_has_inspection_process
			                FROM dbo.assembly_status a
			                left join dbo.New_WorkOrder_info b on a.workorder=b.workorder
			                left join dbo.config_process c on b.ProcessGroupId=c.process_group_id and c.process_code='" + SqlEscape(v_wks_type) + "' WHERE a.serial_nbr='" + SqlEscape(v_serial_nbr) + "'";
                // The count row is converted into GetInspectionProcess. Its
                // v_has_inspection_process must equal exactly 1 below for the step move to happen.
                var lstExist = _assemblyStatusRepository.GetAssemblyStatusBySql(sqlSelectExist);
                var exist = new BaseService<GetInspectionProcess>().ConvertDynamicToDto(lstExist).FirstOrDefault();

                string sqlSet = "";
                if (v_ex_grade != "")
                {
                    sqlSet += ",exterior_grade = '" + SqlEscape(v_ex_grade) + "'";
                }

                if (v_el_grade != "")
                {
                    sqlSet += ",el_grade = '" + SqlEscape(v_el_grade) + "'";
                }

                sqlUpdate = @"	update assembly_status set serial_status = 'G'" + sqlSet + "where serial_nbr='" + SqlEscape(v_serial_nbr) + "'";

                // The step moves only when the next step in the serial's process group is the
                // v_wks_type station. The move runs first, and the shared status and grade update
                // at the end runs afterwards.
                if (exist.v_has_inspection_process == 1 && dto.v_nxt_process_code == v_wks_type)
                {
                    sqlUpdate = @"	update assembly_status set serial_status = 'G'" + sqlSet + "where serial_nbr='" + SqlEscape(v_serial_nbr) + "'";
                    // Uses the same move pattern as UpdatePassFlag, placing the serial on the
                    // v_wks_type step of its group, with P100 excluded as a target.
                    string updateSql1 = @"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='" + SqlEscape(v_wks_type) + @"' 
                                      where serial_nbr = '" + SqlEscape(v_serial_nbr) + @"' and c.process_code !='P100'";
                    var updateresult = _assemblyStatusRepository.ExecuteSql(updateSql1);
                  
                    // A move that matches no row ends the release with a message before the status
                    // update runs.
                    if (updateresult < 1)
                    {
                        return "修改生码信息失败！！";
                    }
                }

            }

            // Runs the status and grade update chosen above. Zero affected rows returns a message,
            // and success falls through to the empty-string result.
            if (!string.IsNullOrEmpty(sqlUpdate))
            {
                int resultAssembly = _assemblyStatusRepository.ExecuteSql(sqlUpdate);
                if (resultAssembly < 1)
                {
                    return "修改生码信息失败！！";
                }
            }

            #endregion

            return "";

        }

        /// <summary>
        /// 插入安规码明细
        /// </summary>
        /// <param name="model">安规码明细</param>
        /// <returns>是否成功</returns>
        public bool SaveSecurityCode(wks_SerialSecurityCode_Log model)
        {
            // Passes the repository Insert result straight back as the success flag.
            return _wksSerialSecurityCodeLogRepository.Insert(model);
        }

        /// <summary>
        /// 获取安规码
        /// </summary>
        /// <param name="serialNo">序列号</param>
        /// <returns>安规码对象</returns>
        public wks_SerialSecurityCode_Log GetSecurityCode(string serialNo)
        {
            // When no log is found, a placeholder with empty strings and id 0 is returned instead
            // of null. Callers should therefore test id or SecurityCode, not null.
            var result = _wksSerialSecurityCodeLogRepository.GetInfo(serialNo);
            if (result == null)
            {
                result = new wks_SerialSecurityCode_Log()
                {
                    SecurityCode = "",
                    id = 0,
                    serial_nbr = "",
                    wks_id = ""

                };
            }

            return result;
        }

        /// <summary>
        /// 获取安规码
        /// </summary>
        /// <param name="serial_nbr">序列号</param>
        /// <param name="securityCode">安规码</param>
        public wks_SerialSecurityCode_Log GetSecurityCodeByCode(string serial_nbr, string securityCode)
        {
            // Same placeholder rule as GetSecurityCode: an unmatched serial and code pair yields
            // id 0 and empty strings.
            var result = _wksSerialSecurityCodeLogRepository.GetCode(serial_nbr, securityCode);
            if (result == null)
            {
                result = new wks_SerialSecurityCode_Log() { serial_nbr = "", SecurityCode = "", wks_id = "", id = 0 };
            }

            return result;
        }

        /// <summary>
        /// 获取已存在外观等级，没有返回全部等级
        /// </summary>
        /// <param name="serial">序列号</param>
        /// <returns></returns>
        public List<object> GetSerialExteriorGrade(string serial)
        {
            // Rows without a configured grade are filtered out, so the full list below is used
            // when the serial is not found or its customer has no configured grades.
            var sql = @"  select isnull(C.exterior_grade,'') as exterior_grade from mes_main.dbo.assembly_status a
                            left join mes_main.dbo.wo_mfg b  on a.workorder = b.workorder
                            left join mes_main.dbo.config_finalgrade c on c.customer = b.customer
                            where a.serial_nbr = '" + SqlEscape(serial) + @"' and c.exterior_grade is not null GROUP BY c.exterior_grade";
            // GROUP BY returns each configured exterior grade for the serial's customer once.
            var result = _workOrderRepository.GetDataBysql(sql);
            if (result.Count == 0)
            {
                // The fallback is every distinct exterior grade across all customers in
                // config_finalgrade.
                var sql2 = @" select distinct exterior_grade from mes_main.dbo.config_finalgrade ";
                return _workOrderRepository.GetDataBysql(sql2);
            }
            return result;
        }

        /// <summary>
        /// 获取已存在EL等级，没有返回全部等级
        /// </summary>
        /// <param name="serial">序列号</param>
        /// <returns></returns>
        public List<object> GetSerialELGrade(string serial)
        {
            // This follows the same rule as the exterior grade query: the fallback list is used
            // when the serial is not found or its customer has no configured grades.
            var sql = @"  select isnull(C.el_grade,'') as el_grade from mes_main.dbo.assembly_status a
                            left join mes_main.dbo.wo_mfg b  on a.workorder = b.workorder
                            left join mes_main.dbo.config_finalgrade c on c.customer = b.customer
                            where a.serial_nbr = '" + SqlEscape(serial) + @"' and c.el_grade is not null GROUP BY c.el_grade";
            // Returns each configured EL grade for the serial's customer once.
            var result = _workOrderRepository.GetDataBysql(sql);
            if (result.Count == 0)
            {
                var sql2 = @" select distinct el_grade from mes_main.dbo.config_finalgrade ";
                return _workOrderRepository.GetDataBysql(sql2);
            }
            return result;
        }

        /// <summary>
        /// 修改外观等级
        /// </summary>
        /// <param name="exterior_grade"></param>
        /// <returns></returns>
        public string ChangeExteriorGrade(string exterior_grade, string serial)
        {
            // Returns "" when at least one row was updated. An unknown serial updates nothing and
            // gets the Lang.KH2 error text.
            var sql = "update  [mes_main].[dbo].[assembly_status] set exterior_grade = '" + SqlEscape(exterior_grade) + "' where serial_nbr = '" + SqlEscape(serial) + "'";
            if (_assemblyStatusRepository.ExecuteSql(sql) > 0)
            {
                return "";
            }
            else
            {
                return Lang.KH2(130872L, "修改等级报错");
            }
        }

        /// <summary>
        /// 修改EL等级
        /// </summary>
        /// <param name="el_grade"></param>
        /// <param name="serial"></param>
        /// <returns></returns>
        public string ChangeELGrade(string el_grade, string serial)
        {
            // Follows the same success rule as ChangeExteriorGrade, but for the el_grade column.
            var sql = "update  [mes_main].[dbo].[assembly_status] set el_grade = '" + SqlEscape(el_grade) + "' where serial_nbr = '" + SqlEscape(serial) + "'";
            if (_assemblyStatusRepository.ExecuteSql(sql) > 0)
            {
                return "";
            }
            else
            {
                return Lang.KH2(130872L, "修改等级报错");
            }
        }

        /// <summary>
        /// 添加logFQC外观等级表并修改组件表外观等级
        /// </summary>
        /// <param name="serial">序列号</param>
        /// <param name="exterior_grade">外观等级</param>
        /// <param name="wks_id">站点</param>
        /// <param name="Operator">操作人</param>
        /// <returns></returns>
        public string SetExteriorGrade(string serial, string exterior_grade, string wks_id, string Operator)
        {
            // The log insert and the grade update below commit or roll back together.
            _unitOfWork.BeginTran();

            try
            {
                // Copies the row's current exterior_grade in as old_ex_grade, so this insert has
                // to run before the update at the next step. An unknown serial inserts nothing,
                // which makes flag false.
                var sql = " insert into [mes_main].[dbo].[log_FQC_UpdateExteriorGrade](\n  [serial_nbr],[old_ex_grade],[new_ex_grade],[create_date],[wks_id],[Operator])\n  select isnull(serial_nbr,'" + SqlEscape(serial) + "'),exterior_grade,'" + SqlEscape(exterior_grade) + "',GETDATE(),'" + SqlEscape(wks_id) + "','" + SqlEscape(Operator) + "'\n  from mes_main.dbo.assembly_status where serial_nbr = '" + SqlEscape(serial) + "'";
                bool flag = _logFQCUpdateExteriorGradeRepository.ExecuteSql(sql) > 0;


                var sql1 = "update  [mes_main].[dbo].[assembly_status] set exterior_grade = '" + SqlEscape(exterior_grade) + "' where serial_nbr = '" + SqlEscape(serial) + "'";
                bool flag1 = _assemblyStatusRepository.ExecuteSql(sql1) > 0;
                // Commits only when both statements affected rows; in any other case the log entry
                // is rolled back as well.
                if (flag && flag1)
                {
                    _unitOfWork.CommitTran();
                    return "";
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    return "修改外观等级失败";
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions are logged with an FQC prefix, the transaction is rolled back, and
                // the caller gets the same failure text.
                _logger.LogError("FQC:" +ex.ToString());
                _unitOfWork.RollBackTran();
                return "修改外观等级失败";
            }
        }

        /// <summary>
        /// 查询铭牌代码
        /// </summary>
        public string GetWorkorderruleCode(string serialNo)
        {
            // Finds the workorder attribute whose option name is '铭牌代码' for the workorder that
            // holds this serial.
            var sqlCommon = @"  SELECT b.Name AttributeName,
                                       b.Code AttributeCode,
                                       a.*
                                FROM mes_main.dbo.WoAttributeData a
                                    LEFT JOIN mes_main.dbo.WoAttributeOption b ON a.AttributeId = b.Id
                                    left join assembly_status c on a.WorkOrder = c.workorder    
                                WHERE b.Name='铭牌代码' and   c.serial_nbr = '" + SqlEscape(serialNo) + @"'";

            dynamic model = _workOrderRepository.GetDataBysql(sqlCommon).FirstOrDefault();
            // Returns Value from the first row, or null when no row matches.
            return model?.Value;
        }

        /// <summary>
        /// 获取对应单位信息
        /// </summary>
        /// <param name="serial">序列号</param>
        /// <returns></returns>
        public List<object> GetCellInfo(string serial)
        {
            // Takes one row for the serial and resolves cell_qty through the workorder's product.
            // CellColumn and CellRow default to '0' when config_Cell_qty has no match, and an
            // unknown serial gives an empty list.
            var sql = @"SELECT A.cell_qty,A.CellColumn,A.CellRow
                    FROM
                    (
                    SELECT top 1 
                    --a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,
                    --a.exterior_grade,a.process_idx,a.process_code,b.wks_id,b.wks_visit_date,b.aiid,d.customer,a.pallet_nbr,a.el_grade,a.final_grade,
                    f.cell_qty
                    ,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow
                    --,d.Nameplate_Code,g.source_desc Mod_Color
                    FROM mes_main.dbo.assembly_status a
                    --left join mes_main.dbo.df_serial_status c on a.serial_status=c.serial_status
                    left join mes_main.dbo.wo_mfg d on d.workorder = a.workorder 
                    left join mes_main.dbo.config_products f on f.product_code = d.product_code
                    --left join mes_main.dbo.trace_workstation_visit b  on a.serial_nbr=b.serial_nbr
                    left join mes_main.dbo.[config_Cell_qty] e on f.cell_qty=e.cell_qty
                    --left join mes_main.dbo.df_source g on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value
                    where a.serial_nbr='" + SqlEscape(serial) + "') A";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubles single quotes so values stay inside their SQL string literals; for example,
            // a'b becomes a''b. A null value stays null.
            return value?.Replace("'", "''");
        }
    }
}
