/*
 * Releases held or R-status modules, changes exterior grades and reads nameplate codes, grade
 * options and cell layout for a serial number. Every query is raw SQL text, with each value
 * wrapped by SqlLiteral and run through the repositories. ReleaseSer checks for hold visits, reads
 * the module's status and next process, inserts an "RL" qc_visit row, then rewrites
 * assembly_status. SetExteriorGrade is the only method that opens a unit-of-work transaction, and
 * it commits only when both its log insert and its grade update affect rows. The string-returning
 * writers return "" on success and a message otherwise.
 */
using AutoMapper;
using Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.Service.BasicSetup;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class FullInspectionService : IFullInspectionService
    {
        /// <summary>
        /// 转义 SQL 字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlLiteral(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal, e.g.
            // O'Brien becomes O''Brien. A null value stays null through ?., and C# concatenation
            // turns null into empty text, so the literal becomes ''.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 修改生码流程信息
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <param name="pass_flag"></param>
        /// <param name="process_code"></param>
        /// <returns></returns>
        public int UpdatePassFlag(string serial_nbr, string pass_flag, string process_code)
        {
            // The pass flag is written first. If no row matches the serial, the method returns 2
            // and never touches the process.
            string _strSql = @"update assembly_status set pass_flag = '" + SqlLiteral(pass_flag) + "' where serial_nbr='" + SqlLiteral(serial_nbr) + "'";

            if (_assemblyStatusRepository.ExecuteSql(_strSql) <= 0)
            {
                return 2;
            }

            // Reads the module's current process so the move below can be skipped when nothing
            // would change.
            string _strSql1 = $@"select  process_idx,process_code
                                    from assembly_status where serial_nbr='" + SqlLiteral(serial_nbr) + "'";
            dynamic aa = _assemblyStatusRepository.GetAssemblyStatusBySql(_strSql1).FirstOrDefault();
            // Returns 3 when the module is already at the requested process. The pass_flag update
            // above has already been applied by then.
            if (aa.process_code == process_code)
            {
                return 3;
            }

            // Moves process_idx/process_code to the requested step within the work order's process
            // group. No row is updated when the code is not in that group (c.process_idx is NULL)
            // or when the code is P100.
            string _POOL_PROCESS_SQL = @"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='" + SqlLiteral(process_code) + "' " +
                                     "where serial_nbr = '" + SqlLiteral(serial_nbr) + "'" + " and c.process_idx is not NULL and c.process_code !='P100'" + "";

            // Returns the affected row count, so 0 means the move was filtered out.
            return _assemblyStatusRepository.ExecuteSql(_POOL_PROCESS_SQL);


        }

        /// <summary>
        /// 放行
        /// </summary>
        /// <param name="v_serial_nbr"></param>
        /// <param name="v_wks"></param>
        /// <param name="v_ex_grade"></param>
        /// <param name="v_operator"></param>
        /// <returns></returns>
        public string ReleaseSer(string v_serial_nbr, string v_wks, string v_ex_grade, string v_operator, string v_wks_type)
        {
            //取单号
            int vqty = _qcVisitRepository.QueryList(s => s.serial_nbr == v_serial_nbr && s.visit_type == "H").OrderBy(S => S.create_date).Count();
            // Only the number of "H" visits matters here. Zero means there is no hold record for
            // this release.
            if (vqty == 0)
            {
                return "未查询到该组件本次释放对应的扣留单号";
            }

            // The config_process join matches process_idx + 1, so v_nxt_process_code is the code
            // of the step after the module's current one. It is null when no such step exists.
            string _strSql = @"	SELECT  c.process_code v_nxt_process_code,
						            a.workorder v_workorder,
						            a.serial_status v_serial_status,
						            d.descriptions v_serial_status_desc,
						            a.el_grade v_el_grade,
                                    a.exterior_grade
					         FROM dbo.assembly_status a
					         left join dbo.New_WorkOrder_info b on a.workorder=b.workorder
					         left JOIN dbo.df_serial_status d on a.serial_status=d.serial_status
					         left join dbo.config_process c on b.ProcessGroupId=c.process_group_id and c.process_idx=a.process_idx+1
					         where a.serial_nbr='" + SqlLiteral(v_serial_nbr) + "'";
            var result = _assemblyStatusRepository.GetAssemblyStatusBySql(_strSql);
            //返回的结果集转换 为专用的返回结果类
            var result_history = new BaseService<SeriaLInfoMode>().ConvertDynamicToDto(result).FirstOrDefault();

            if (result_history == null) { return "未获取到组件的基本信息"; }

            // Only status "H" or "R" can be released. Any other status returns its description
            // text as the error.
            if (result_history.v_serial_status != "H" && result_history.v_serial_status != "R")
            {
                return "组件当前状态为：" + result_history.v_serial_status_desc;
            }

            // The unique id from the hold record is copied into the new visit row, which links the
            // release to that hold.
            dynamic uni = _qcVisitRepository.GetUni(v_serial_nbr);
            if (uni == null)
            {
                // Rolls back the unit of work before reporting that no hold record exists.
                _unitOfWork.RollBackTran();
                return $"【序列号（{v_serial_nbr}）】没有在 qc_visit中没有扣留记录";
            }

            //新增记录
            var qc_visit = new qc_visit();
            // The new "RL" row keeps the original exterior and EL grades next to the new exterior
            // grade. It also records the target status "G" and the work order as schedule_nbr.
            qc_visit.create_date = DateTime.Now;
            qc_visit.original_exterior_grade = result_history.exterior_grade;
            qc_visit.exterior_grade = v_ex_grade;
            qc_visit.original_el_grade = result_history.v_el_grade;
            // Mark stores the same moment as formatted text, e.g. "2024-01-31 08:05:09" style.
            qc_visit.Mark = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            qc_visit.MendingOperator = "";
            qc_visit.Operator = v_operator;
            qc_visit.schedule_nbr = result_history.v_workorder;
            qc_visit.serial_nbr = v_serial_nbr;
            qc_visit.serial_status = "G";
            qc_visit.visit_type = "RL";
            qc_visit.UniqueId = uni.uni;
            qc_visit.wks_id = v_wks;

            List<qc_visit> qcVisit_list = new List<qc_visit>();
            qcVisit_list.Add(qc_visit);

            // The visit row is inserted before assembly_status changes. No transaction is opened
            // in this method, so a later failed update returns an error with this row already
            // written.
            if (_qcVisitRepository.InsertQCVisist(qcVisit_list) < 1) { return "新增扣留记录失败！！"; }

            string _UPDATE_ASSEMBLY_STATUS_SQL = string.Empty;
            //修改外观等级+组件状态
            if (result_history.v_serial_status == "R")
            {
                // For status "R", the module only gets status "G" and the new grade. Its process
                // is left as it is.
                _UPDATE_ASSEMBLY_STATUS_SQL = @"UPDATE assembly_status SET serial_status='G',exterior_grade = '" + SqlLiteral(v_ex_grade) + "' WHERE serial_nbr='" + SqlLiteral(v_serial_nbr) + "'";
            }
            if (result_history.v_serial_status == "H")
            {
                // Counts the rows the join yields for this serial with config_process limited to
                // v_wks_type. The check below needs this count to be exactly 1.
                string _sql_inspection_process = @"SELECT  COUNT(1) v_has_inspection_process
			                FROM dbo.assembly_status a
			                left join dbo.New_WorkOrder_info b on a.workorder=b.workorder
			                left join dbo.config_process c on b.ProcessGroupId=c.process_group_id and c.process_code='" + SqlLiteral(v_wks_type) + "' WHERE a.serial_nbr='" + SqlLiteral(v_serial_nbr) + "'";
                List<object> result_inspectionprocess = _assemblyStatusRepository.GetAssemblyStatusBySql(_sql_inspection_process);
                var result_inspection = new BaseService<GetInspectionProcess>().ConvertDynamicToDto(result_inspectionprocess).FirstOrDefault();

                _UPDATE_ASSEMBLY_STATUS_SQL = @"	update assembly_status 
									set exterior_grade ='" + SqlLiteral(v_ex_grade) + "',serial_status = 'G'" +
                    "where serial_nbr='" + SqlLiteral(v_serial_nbr) + "'";

                // The process is moved only when the count is 1 and the step right after the
                // current one is v_wks_type. Otherwise only grade and status change.
                if (result_inspection.v_has_inspection_process == 1 && result_history.v_nxt_process_code == v_wks_type) //有外观扣留工序
                {
                    _UPDATE_ASSEMBLY_STATUS_SQL = @"	update assembly_status 
									set  exterior_grade = '" + SqlLiteral(v_ex_grade) + "',serial_status = 'G'" +
                    "where serial_nbr='" + SqlLiteral(v_serial_nbr) + "'";

                    // 更新外观工序
                    string _POOL_PROCESS_SQL = @"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='" + SqlLiteral(v_wks_type) + "' " +
                                       "where serial_nbr = '" + SqlLiteral(v_serial_nbr) + "'" + " and c.process_code !='P100'" + "";

                    if (_assemblyStatusRepository.ExecuteSql(_POOL_PROCESS_SQL) < 1) { return "修改生码信息失败！！"; }
                }
            }

            // Runs the grade/status update chosen above. A zero row count becomes an error
            // message, though the visit row and any process move have already been written.
            if (!string.IsNullOrEmpty(_UPDATE_ASSEMBLY_STATUS_SQL))
            {
                //修改
                if (_assemblyStatusRepository.ExecuteSql(_UPDATE_ASSEMBLY_STATUS_SQL) < 1) { return "修改生码信息失败！！"; }
            }

            // An empty string signals a successful release.
            return "";
        }

        /// <summary>
        /// 记录组件铭牌码日志
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool SaveSecurityCode(wks_SerialSecurityCode_Log model)
        {
            // Returns the repository's insert result directly.
            return _wksSerialSecurityCodeLogRepository.Insert(model);
        }

        /// <summary>
        /// 查询铭牌码
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        public wks_SerialSecurityCode_Log GetSecurityCode(string serialNo)
        {
            var result = _wksSerialSecurityCodeLogRepository.GetInfo(serialNo);
            // When no log exists, returns a placeholder with id 0 and empty strings instead of
            // null. Callers can test id == 0 rather than checking for null.
            if (result == null)
            {
                return new wks_SerialSecurityCode_Log()
                {
                    id = 0,
                    SecurityCode = "",
                    serial_nbr = "",
                    wks_id = ""
                };
            }
            return result;
        }

        /// <summary>
        /// 根据序列号查询组件的铭牌码
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        public wks_SerialSecurityCode_Log GetSecurityCodeByCode(string serial_nbr, string securityCode)
        {
            // Matches on both serial and security code. The same id-0 placeholder is returned when
            // there is no match.
            var result = _wksSerialSecurityCodeLogRepository.GetCode(serial_nbr, securityCode);
            if (result == null)
            {
                return new wks_SerialSecurityCode_Log()
                {
                    id = 0,
                    SecurityCode = "",
                    serial_nbr = "",
                    wks_id = ""
                };
            }
            return result;
        }

        /// <summary>
        /// 根据客户获取外观等级：如果工单对应的客户有配置了外观等级，取配置信息；如果没有配置的按原先的执行
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        public List<object> GetSerialExteriorGrade(string serial)
        {
            // Rows without a configured grade are filtered out, so Count is 0 when the serial is
            // not found or its customer has no configured grades.
            string sql = @"  select isnull(C.exterior_grade,'') as exterior_grade from mes_main.dbo.assembly_status a
                            left join mes_main.dbo.wo_mfg b  on a.workorder = b.workorder
                            left join mes_main.dbo.config_finalgrade c on c.customer = b.customer
                            where a.serial_nbr = '" + SqlLiteral(serial) + "' and c.exterior_grade is not null GROUP BY c.exterior_grade";
            var result = _workOrderRepository.GetDataBysql(sql);
            if (result.Count == 0)
            {
                // Falls back to every distinct grade configured for any customer, so the list is
                // empty only when config_finalgrade itself has no grades.
                string sql2 = @" select distinct exterior_grade from mes_main.dbo.config_finalgrade ";
                return _workOrderRepository.GetDataBysql(sql2);
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// 修改外观等级
        /// </summary>
        /// <param name="exterior_grade"></param>
        /// <param name="serial"></param>
        /// <returns></returns>
        public string ChangeExteriorGrade(string exterior_grade, string serial)
        {
            // Unlike SetExteriorGrade, this writes no log and opens no transaction. Success means
            // at least one row was updated.
            string sql = @"update  [mes_main].[dbo].[assembly_status] set exterior_grade = '" + SqlLiteral(exterior_grade) + "' where serial_nbr = '" + SqlLiteral(serial) + "'";
            if (_assemblyStatusRepository.ExecuteSql(sql) > 0)
            {
                return "";
            }
            else
            {
                return "修改等级报错";
            }
        }


        /// <summary>
        /// 针对并发处理专用
        /// </summary>
        /// <returns></returns>
        public string SetExteriorGrade(string serial, string exterior_grade, string wks_id,string Operator)
        {
            // The log insert and the grade update share this transaction, so either both persist
            // or neither does.
            _unitOfWork.BeginTran();
            try
            {
                //保存修改日志
                string sqllog = " insert into [mes_main].[dbo].[log_FQC_UpdateExteriorGrade](" +
                      @"[serial_nbr],[old_ex_grade],[new_ex_grade],[create_date],[wks_id],[Operator])
  select isnull(serial_nbr,'"+SqlLiteral(serial)+"'),exterior_grade,'" + SqlLiteral(exterior_grade)+"',GETDATE(),'"+ SqlLiteral(wks_id) + "','" + SqlLiteral(Operator) + "'" +
  " from mes_main.dbo.assembly_status where serial_nbr = '" + SqlLiteral(serial) + "'";
                // INSERT ... SELECT copies the current exterior_grade as old_ex_grade, which is
                // why it must run before the update. If the serial has no assembly_status row, the
                // SELECT yields nothing and logcout is false.
                var logcout = _logFQCUpdateExteriorGradeRepository.ExecuteSql(sqllog) > 0 ? true : false;


                string sql = "update  [mes_main].[dbo].[assembly_status] set exterior_grade = '" + SqlLiteral(exterior_grade) + "' where serial_nbr = '" + SqlLiteral(serial) + "'";
                var result= _assemblyStatusRepository.ExecuteSql(sql) > 0 ? true : false;
                // Commits only if both statements affected rows. For example, an unknown serial
                // gives 0 and 0, so the transaction is rolled back and an error is returned.
                if (result && logcout)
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
                // Any exception is logged with an "FQC:" prefix and the transaction is rolled
                // back, so the caller always gets a message rather than an exception.
                _logger.LogError("FQC:" + ex.ToString());
                _unitOfWork.RollBackTran();
                return "修改外观等级失败";
            }
    
        }

        /// <summary>
        /// 获取组件的铭牌码
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        public string GetWorkorderruleCode(string serialNo)
        {
            // Selects the work-order attribute whose option name is '铭牌代码' for the serial's work
            // order. All WoAttributeData columns come back, including Value.
            string sql = @"  SELECT b.Name AttributeName,
                                       b.Code AttributeCode,
                                       a.*
                                FROM mes_main.dbo.WoAttributeData a
                                    LEFT JOIN mes_main.dbo.WoAttributeOption b ON a.AttributeId = b.Id
                                    left join assembly_status c on a.WorkOrder = c.workorder    
                                WHERE b.Name='铭牌代码' and   c.serial_nbr = '" + SqlLiteral(serialNo) + "'";
            // Returns Value from the first matching row, or null when nothing matches.
            dynamic result = _workOrderRepository.GetDataBysql(sql).FirstOrDefault();
            return result?.Value;
        }

        /// <summary>
        /// 获取  config_Cell_qty
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        public List<object> GetCellInfo(string serial)
        {

            // Returns at most one row with cell_qty and the CellColumn/CellRow layout for the
            // serial's product. The layout falls back to '0' when config_Cell_qty has no entry,
            // and the list is empty when the serial is unknown.
            string _sql = @"SELECT A.cell_qty,A.CellColumn,A.CellRow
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
                    where a.serial_nbr='" + SqlLiteral(serial) + "') A";



            return _assemblyStatusRepository.GetAssemblyStatusBySql(_sql);

        }
    }
}
