/*
 * Serves the station after lamination. It reads a module's data by serial number, records defects,
 * and moves a serial into and out of hold. Most reads build T-SQL text and run it through the
 * assembly-status repository. String arguments placed in quoted literals first go through
 * SqlValue. SerialHold and ReleaseSer work as a pair. SerialHold builds a qc_visit of type H and
 * sets the serial's status to H. ReleaseSer needs such an H visit, records an RL visit and sets
 * the status to G. The methods that return strings use "" for success and a message for failure.
 */
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Infrastructure.unitOfWork;
using Microsoft.Extensions.Logging;
using WebMes_L8.Core.Extensions.Logs;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.Software;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Entity.L8;
using System;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using System.Linq;
using WebMes_L8.Domain.ViewModel.LJP;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Application.Services.IService.IManufacture;
using System.Linq.Expressions;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Infrastructure.Extend;

namespace WebMes_L8.Application.Services.Service.Base
{
    public class AfterLaminationService : IAfterLaminationService
    {
        #region  变量声明
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IConfigDefectTypeRepository _configDefectTypeRepository;
        private readonly IUnitOfWork _unitOfWork;
        private ILogger<AfterLaminationService> _logger;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IDefectRepository _iDefectRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IProductSettingService _productSettingService;
        private readonly IDfUserRepository _dfUserRepository;
        private readonly IPassingStationService _passingStationService;
        private readonly IDfProcessRepository _dfProcessRepository;

        //C#构造函数
        public AfterLaminationService(ILogger<AfterLaminationService> logger,
            IUnitOfWork unitOfWork,
            IConfigWorkStationRepository configWorkStationRepository,
            IConfigDefectTypeRepository configDefectTypeRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            IQcVisitRepository qcVisitRepository,
            IDefectRepository iDefectRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            IProductSettingService productSettingService,
            IDfUserRepository dfUserRepository,
            IPassingStationService passingStationService,
            IDfProcessRepository dfProcessRepository)
        {
            this._unitOfWork = unitOfWork;
            this._logger = logger;
            this._configWorkStationRepository = configWorkStationRepository;
            this._configDefectTypeRepository = configDefectTypeRepository;
            this._assemblyStatusRepository = assemblyStatusRepository;
            this._qcVisitRepository = qcVisitRepository;
            this._iDefectRepository = iDefectRepository;
            this._traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            this._dfShiftTypeRepository = dfShiftTypeRepository;
            this._productSettingService = productSettingService;
            this._dfUserRepository = dfUserRepository;
            this._passingStationService = passingStationService;
            this._dfProcessRepository = dfProcessRepository;
        }
        #endregion
        #region  方法释义

        /// <summary>
        /// SQL 字符串值转义（单引号加倍）
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubles each single quote so the value stays inside a '...' literal. For example,
            // O'Brien becomes O''Brien. Null stays null, and string interpolation or concatenation
            // then inserts empty text, so the query matches ''.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 离型定位层压染色
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public bool ChangeColor(string serialNo, string color)
        {
            // Sets Module_Color and stamps last_update with the current time as formatted by
            // Lucid(). Returns true when at least one row with that serial number was updated.
            string sql = $" update mes_main.dbo.assembly_status set Module_Color = '{SqlValue(color)}',last_update='{DateTime.Now.Lucid()}' where serial_nbr = '{SqlValue(serialNo)}'";
            return _assemblyStatusRepository.ExecuteSql(sql) > 0;
        }

        /// <summary>
        /// 根据不良组获取不良项
        /// </summary>
        /// <param name="groupName">不良组</param>
        public List<object> LoadBadItemShow(string groupName)
        {
            // The filter is on the joined group name, so defect types without a group never match.
            // Inactive types are not filtered out; active_flag is only returned.
            string strSql = $@"SELECT a.defect_type_id,a.defect_type_name,a.defect_type_desc,a.defect_group_id,b.defect_group_name,a.active_flag 
                            FROM config_defect_type a
                            left join config_defect_group b
                            on a.defect_group_id = b.defect_group_id
                            where defect_group_name='{SqlValue(groupName)}'  ";
            return _configDefectTypeRepository.GetBySQL(strSql);
        }

        /// <summary>
        /// 根据输入的序列号，取得组件基本信息
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        public AssStaticInf GetstaticInfo(string v_serial_nbr)
        {
            // Inner query A keeps one row, the one with the highest aiid, because the cell-lot and
            // attribute joins can yield several rows. Query B takes the process_code of the newest
            // defect as mend_status. Joining B ON 1=1 keeps A's row even when there are no
            // defects, and mend_status is then null.
            string sql = $@"SELECT A.serial_nbr,A.workorder,A.schedule_nbr,A.product_code,A.serial_status,A.serial_status_desc,A.exterior_grade,A.process_idx
                        ,A.process_code,A.customer,A.pallet_nbr,A.el_grade,A.final_grade,A.cell_qty,A.CellColumn,A.CellRow
                        ,B.mend_status,A.Nameplate_Code,A.power_grade,A.current_grade,A.Mod_Color,A.supplier_code,A.cell_uop,A.cell_eff,A.cell_color,A.vid
                     FROM
                     (
                          SELECT top 1 a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,
                          a.exterior_grade,a.process_idx,a.process_code, cus.cust_desc customer,a.pallet_nbr,a.el_grade,a.final_grade,f.cell_qty
                          ,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow,d.Nameplate_Code,g.source_desc Mod_Color
                           ,isnull(supplier.descriptions,'') supplier_code,isnull(uop.attr_value,'') cell_uop
                          ,isnull(eff.attr_value,'') cell_eff,isnull(color.attr_value,'') cell_color,a.current_grade,a.power_grade,a.vid
                          FROM mes_main.dbo.assembly_status a
                          left join mes_main.dbo.df_serial_status c on a.serial_status=c.serial_status
                          left join mes_main.dbo.wo_mfg d on d.workorder = a.workorder 
                          left join mes_level4_iface.dbo.customers cus on d.customer = cus.cust_id
                          left join mes_main.dbo.config_products f on f.product_code = d.product_code 
                          left join mes_main.dbo.[config_Cell_qty] e on f.cell_qty=e.cell_qty
                          left join mes_main.dbo.df_source g on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value 
                          left join mes_main.dbo.trace_componnet_lot lot  on a.serial_nbr = lot.serial_nbr and lot.part_type = 'CELL'
						              left join mes_level4_iface.dbo.master_supplier supplier on lot.supplier_code = supplier.supplier_code
                          left join mes_main.dbo.config_mat_cell_attr uop on lot.lot_nbr = uop.lot_nbr and uop.attr_code = 'cell_uop'
						              left join mes_main.dbo.config_mat_cell_attr eff on lot.lot_nbr = eff.lot_nbr and eff.attr_code = 'cell_eff'
						              left join mes_main.dbo.config_mat_cell_attr color on lot.lot_nbr = color.lot_nbr and color.attr_code = 'cell_color'
                          left join df_processes j on a.process_code = j.process_code
                          where a.serial_nbr='{SqlValue(v_serial_nbr)}'
                          order by aiid desc
                     ) A
                     LEFT JOIN
                     (
                          select top 1 process_code mend_status
                          from mes_main.dbo.defects 
                          where serial_nbr='{SqlValue(v_serial_nbr)}' 
                          order by create_date desc 
                     )B  ON 1=1
              ";
            // Returns null when the serial number is not in assembly_status.
            return _assemblyStatusRepository.Query<AssStaticInf>(sql).FirstOrDefault();
        }

        /// <summary>
        /// 根据输入的序列号，取得组件基本信息
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        public object GetWorkInfo(string v_serial_nbr)
        {
            // Same as GetstaticInfo, but it also joins trace_workstation_visit, so the top row
            // carries the wks_id, date and aiid of that visit. hjwksid is that visit's station
            // only when the station's process code is M10; otherwise it is ''.
            string sql = $@"SELECT A.serial_nbr,A.workorder,A.schedule_nbr,A.product_code,A.serial_status,A.serial_status_desc,A.exterior_grade,A.process_idx
                        ,A.process_code,A.wks_id,A.wks_visit_date,A.aiid,A.customer,A.pallet_nbr,A.el_grade,A.final_grade,A.cell_qty,A.CellColumn,A.CellRow
                        ,B.mend_status,A.Nameplate_Code,A.power_grade,A.current_grade,A.Mod_Color,A.hjwksid,A.supplier_code,A.cell_uop,A.cell_eff,A.cell_color
                     FROM
                     (
                          SELECT top 1 a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,
                          a.exterior_grade,a.process_idx,a.process_code,b.wks_id,b.wks_visit_date,b.aiid,cus.cust_desc customer,a.pallet_nbr,a.el_grade,a.final_grade,f.cell_qty
                          ,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow,d.Nameplate_Code,g.source_desc Mod_Color
                          ,isnull(i.wks_id,'') hjwksid,isnull(supplier.descriptions,'') supplier_code,isnull(uop.attr_value,'') cell_uop
                          ,isnull(eff.attr_value,'') cell_eff,isnull(color.attr_value,'') cell_color,a.current_grade,a.power_grade
                          FROM mes_main.dbo.assembly_status a
                          left join mes_main.dbo.df_serial_status c
                           on a.serial_status=c.serial_status
                          left join mes_main.dbo.wo_mfg d
                          on d.workorder = a.workorder 
                         left join mes_level4_iface.dbo.customers cus on d.customer = cus.cust_id
                          left join mes_main.dbo.config_products f
                          on f.product_code = d.product_code
                          left join mes_main.dbo.trace_workstation_visit b 
                          on a.serial_nbr=b.serial_nbr
                          left join mes_main.dbo.[config_Cell_qty] e
                          on f.cell_qty=e.cell_qty
                          left join mes_main.dbo.df_source g
                          on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value
                          
                          left join config_workstation i
                          on b.wks_id = i.wks_id and i.process_code = 'M10'
                          left join mes_main.dbo.trace_componnet_lot lot
						  on a.serial_nbr = lot.serial_nbr and lot.part_type = 'CELL'
						  left join mes_level4_iface.dbo.master_supplier supplier
						  on lot.supplier_code = supplier.supplier_code
                          left join mes_main.dbo.config_mat_cell_attr uop
						  on lot.lot_nbr = uop.lot_nbr and uop.attr_code = 'cell_uop'
						  left join mes_main.dbo.config_mat_cell_attr eff
						  on lot.lot_nbr = eff.lot_nbr and eff.attr_code = 'cell_eff'
						  left join mes_main.dbo.config_mat_cell_attr color
						  on lot.lot_nbr = color.lot_nbr and color.attr_code = 'cell_color'
                          left join df_processes j
                          on a.process_code = j.process_code
                          where a.serial_nbr='{SqlValue(v_serial_nbr)}'
                          order by aiid desc
                     ) A
                     LEFT JOIN
                     (
                          select top 1 process_code mend_status
                          from mes_main.dbo.defects 
                          where serial_nbr='{SqlValue(v_serial_nbr)}' 
                          order by create_date desc 
                     )B  ON 1=1
              ";
            // Returns an untyped row, or null when nothing matched.
            return _assemblyStatusRepository.GetBySQL(sql).FirstOrDefault();
        }


        /// <summary>
        /// 根据输入的序列号，取得过站记录
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        public List<object> PassStationInfo(string v_serial_nbr)
        {
            // Lists every workstation visit of the serial in ascending aiid order. The TOP 99999
            // caps the row count. config_workstation is joined twice: b supplies the station
            // description, and f leads to the process description used as wks_type.
            string sql = $@"SELECT top 99999 a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,b.wks_desc,a.wks_visit_date,a.operator
               FROM mes_main.dbo.trace_workstation_visit a
               left join mes_main.dbo.config_workstation b
               on a.wks_id=b.wks_id
              left join mes_main.dbo.config_workstation f on a.wks_id =f.wks_id
              left join mes_main.dbo.df_processes g on f.process_code=g.process_code
               where serial_nbr='{SqlValue(v_serial_nbr)}' order by aiid ";
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 根据输入的序列号，取得不良记录
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        public List<object> DefectsInfo(string v_serial_nbr)
        {
            // wks_desc uses process_code_desc when that value is non-empty. A NULL makes "<> ''"
            // unknown, so the station description is used instead. need_ChangeCell_flag falls back
            // to 1 when the defect type has no configuration. Rows come newest first.
            string sql = $@" SELECT top 99999 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,
            b.defect_type_desc as defect_type_name,b.defect_group_id,c.defect_group_name,
            a.remark,a.defect_position,a.according_std,a.operator,
            ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
            case 
            when a.process_code_desc <> '' then a.process_code_desc
            else e.wks_desc 
            end wks_desc
            ,a.process_code
            ,a.defect_cell_qty
            FROM defects a
            left join config_defect_type b
            on a.defect_type_id=b.defect_type_id
            left join config_defect_group c
            on b.defect_group_id=c.defect_group_id
            left join config_workstation e
	            on a.wks_id=e.wks_id
            where a.serial_nbr='{SqlValue(v_serial_nbr)}' order by a.create_date desc";
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 根据输入的序列号，取得扣留记录
        /// </summary>
        /// <param name="v_serial_nbr">序列号</param>
        public List<object> QCVisitInfo(string v_serial_nbr)
        {
            // Returns every qc_visit row of the serial, of any visit type and in no set order.
            // Operator nicknames come from the user table in mes_auth.
            string sql = $@"select a.serial_nbr,a.schedule_nbr,a.serial_status,a.create_date,
                                  a.visit_type,a.operator,b.nickname,c.visit_type_desc,a.wks_id,a.exterior_grade
                  from qc_visit a
                  left join mes_auth.dbo.df_user b on a.operator = b.username
                  left join df_wks_visit_type c on a.visit_type=c.visit_type	
                  where a.serial_nbr = '{SqlValue(v_serial_nbr)}' ";
            return _assemblyStatusRepository.GetBySQL(sql);
        }


        /// <summary>
        /// Releases a held or rejected serial with a new exterior grade. Returns "" on success or a
        /// localized message. v_wks_type names the process step the serial may be moved to.
        /// </summary>
        public string ReleaseSer(string v_serial_nbr, string v_wks, string v_ex_grade, string v_operator, string v_wks_type)
        {
            // The release is refused unless the serial has at least one qc_visit of type H.
            if (_qcVisitRepository.QueryList(s=>s.serial_nbr== v_serial_nbr&&s.visit_type== "H").OrderBy(S=>S.create_date).Count()==0)
            {
                return Lang.KH2(130837, "未查询到该组件本次释放对应的扣留单号");
            }
            // Reads the workorder, status and grades, and the process code at process_idx + 1 in
            // the workorder's route. That code is v_nxt_process_code, and it is null when no later
            // step exists.
            string sql = @"	SELECT  c.process_code v_nxt_process_code,
						            a.workorder v_workorder,
						            a.serial_status v_serial_status,
						            d.descriptions v_serial_status_desc,
                                    a.exterior_grade ,
						            a.el_grade v_el_grade
				         FROM dbo.assembly_status a
				         left join dbo.New_WorkOrder_info b on a.workorder=b.workorder
				         left JOIN dbo.df_serial_status d on a.serial_status=d.serial_status
				         left join dbo.config_process c on b.ProcessGroupId=c.process_group_id and c.process_idx=a.process_idx+1
				         where a.serial_nbr='" + SqlValue(v_serial_nbr) + "'";

            List<object> m = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            // aa is null when the serial number has no assembly_status row.
            SeriaLInfoMode aa = new BaseService<SeriaLInfoMode>().ConvertDynamicToDto(m).FirstOrDefault();
            if (aa == null)
            {
                return Lang.KH2(130838, "未获取到组件的基本信息");
            }

            // final_grade and exterior_grade both receive the new grade.
            string temp_grade = v_ex_grade;

            // Only statuses H and R may be released. Any other status returns its description in
            // the message.
            if (aa.v_serial_status != "H" && aa.v_serial_status != "R")
            {
                return Lang.KH2(130840, "组件当前状态为：【{0}】", new string[] { aa.v_serial_status_desc });
            }

            // The release record keeps the original exterior and EL grades next to the new grade,
            // with visit type RL and status G.
            qc_visit q = new qc_visit();
            q.create_date = DateTime.Now;
            q.original_exterior_grade = aa.exterior_grade;
            q.exterior_grade = v_ex_grade;
            q.original_el_grade = aa.v_el_grade;
            q.Mark = "组件释放：AfterLaminationService：651";
            q.MendingOperator = "";
            q.Operator = v_operator;
            q.schedule_nbr = aa.v_workorder;
            q.serial_nbr = v_serial_nbr;
            q.serial_status = "G";
            q.visit_type = "RL";
            q.wks_id = v_wks;

            List<qc_visit> qcli = new List<qc_visit>();
            qcli.Add(q);
            // Returns failure text when no qc_visit row was inserted. assembly_status has not been
            // changed at this point.
            if (_qcVisitRepository.InsertQCVisist(qcli) < 1)
            {
                return Lang.KH2(130835, "新增扣留记录失败！！");
            }

            string upsql = "";
            // For status R, the serial becomes G with the new grades. When a grade was given, it
            // is also moved to the v_wks_type step of its route.
            if (aa.v_serial_status == "R")
            {
                upsql = @"UPDATE assembly_status SET serial_status='G',final_grade = '" + SqlValue(temp_grade) + "',exterior_grade = '" + SqlValue(v_ex_grade) + "'";
                if (!string.IsNullOrEmpty(v_ex_grade))
                {
                    // UPDATE ... FROM sets process_idx and process_code from the route step whose
                    // code equals v_wks_type. "c.process_idx is not NULL" leaves the position
                    // unchanged when the route has no such step. The result of this update is not
                    // checked.
                    string _sql_upd_nxt_process = @"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='" + SqlValue(v_wks_type) + @"' 
                                      where serial_nbr = '" + SqlValue(v_serial_nbr) + @"' and c.process_idx is not NULL";
                    _assemblyStatusRepository.ExecuteSql(_sql_upd_nxt_process);
                }
                // The WHERE clause is appended here, after the optional position update has
                // already run.
                upsql += " WHERE serial_nbr='" + SqlValue(v_serial_nbr) + "'";
            }

            if (aa.v_serial_status == "H")
            {
                // COUNT(1) without GROUP BY always returns exactly one row, so bbb is not null
                // below.
                string sql_check = @"SELECT  COUNT(1) v_has_inspection_process
			                FROM dbo.assembly_status a
			                left join dbo.New_WorkOrder_info b on a.workorder=b.workorder
			                left join dbo.config_process c on b.ProcessGroupId=c.process_group_id and c.process_code='" + SqlValue(v_wks_type) + "' WHERE a.serial_nbr='" + SqlValue(v_serial_nbr) + "'";
                List<object> m2 = _assemblyStatusRepository.GetAssemblyStatusBySql(sql_check);
                GetInspectionProcess bbb = new BaseService<GetInspectionProcess>().ConvertDynamicToDto(m2).FirstOrDefault();
                // By default, the held serial becomes G with the new grades, and its process
                // position is unchanged.
                upsql = @"	update assembly_status 
									set final_grade = '" + SqlValue(temp_grade) + "',exterior_grade ='" + SqlValue(v_ex_grade) + "',serial_status = 'G'";

                upsql += " where serial_nbr='" + SqlValue(v_serial_nbr) + "'";
                // The serial is also moved when the next step in its route is v_wks_type. For
                // example, at process_idx 5, with step 6 coded v_wks_type, process_idx becomes 6.
                if (bbb.v_has_inspection_process == 1 && aa.v_nxt_process_code == v_wks_type)
                {
                    upsql = @"	update assembly_status 
									set final_grade = '" + SqlValue(temp_grade) + "',exterior_grade = '" + SqlValue(v_ex_grade) + @"',serial_status = 'G'
									where serial_nbr='" + SqlValue(v_serial_nbr) + "'";

                    string _sql_upd_nxt_process = @"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='" + SqlValue(v_wks_type) + @"' 
                                      where serial_nbr = '" + SqlValue(v_serial_nbr) + @"' and c.process_idx is not NULL";
                    _assemblyStatusRepository.ExecuteSql(_sql_upd_nxt_process);

                }
            }

            // The status is H or R by now, so upsql is always set. This fails when no
            // assembly_status row was updated.
            if (upsql != "" && _assemblyStatusRepository.ExecuteSql(upsql) < 1)
            {
                return Lang.KH2(130833, "修改生码信息失败！！");
            }
            return "";
        }


        /// <summary>
        /// 记录
        /// </summary>
        public bool ClickDefect(defects defects)
        {
            // Inserts the given defects row as one record and returns the repository's success
            // flag.
            return _iDefectRepository.AddSingleBool(defects);
        }

        /// <summary>
        /// Puts a serial on hold. Returns "" on success or a fixed Chinese message on failure.
        /// </summary>
        public string SerialHold(string v_serial_nbr, string v_operator, string v_workorder, string v_wks)
        {


            // A new GUID on each call gives every hold record its own UniqueId.
            System.String rnd = System.Guid.NewGuid().ToString();
            WebMes_L8.Infrastructure.Entity.L8.qc_visit q = new WebMes_L8.Infrastructure.Entity.L8.qc_visit();
            q.create_date = System.DateTime.Now;
            q.exterior_grade = "";
            // Mark stores the hold time as text, formatted yyyy-MM-dd HH:mm:ss.
            q.Mark = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            q.MendingOperator = "";
            q.Operator = v_operator;
            q.schedule_nbr = v_workorder;
            q.serial_nbr = v_serial_nbr;
            q.serial_status = "H";
            q.visit_type = "H";
            q.wks_id = v_wks;
            q.UniqueId = rnd;
            List<qc_visit> qcli = new List<qc_visit>();
            qcli.Add(q);
            // Uses InQCHVisist, not the InsertQCVisist method that ReleaseSer calls.
            if (_qcVisitRepository.InQCHVisist(qcli) < 1)
            {
                return "新增扣留记录失败！！";
            }



            // Sets status H whatever the current status is. It reports failure when no row has
            // this serial number.
            System.String upsql = "UPDATE assembly_status SET serial_status='H' WHERE serial_nbr='" + SqlValue(v_serial_nbr) + "'";
            if (_assemblyStatusRepository.ExecuteSql(upsql) < 1)
            {
                return "修改生码信息失败！！";
            }

            return "";
        }

        public bool SerialExists(string serialNo)
        {
            // True when assembly_status has at least one row with this serial number.
            string sql = $"select serial_nbr from assembly_status where serial_nbr = '{SqlValue(serialNo)}'";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql).Count() > 0;
        }

        public bool SerialIsPAllet(string serialNo)
        {
            // True only when the serial has a pallet number that is neither NULL nor empty.
            string sql = $"select serial_nbr from assembly_status where serial_nbr = '{SqlValue(serialNo)}'and (pallet_nbr is not null and pallet_nbr != '')";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql).Count() > 0;
        }

        public string GetLaminationPosition(string serial_nbr)
        {
            // An empty serial number returns "" without any query.
            if (serial_nbr.IsEmpty()) return "";

            // First source: the laminate table in mes_level2_iface, matched by LotNumber.
            string sql1 = $@"select top 1 * FROM mes_level2_iface.dbo.laminate where LotNumber = '{SqlValue(serial_nbr)}'";

            try
            {
                var obj = _assemblyStatusRepository.GetBySQL(sql1);

                if (!obj.Any()) return Lang.KH2(130832, "无位置");

                // Position is read through dynamic. A query error or a missing Position member
                // throws into the catch, which then tries the second source.
                return ((dynamic)obj.FirstOrDefault()).Position;
            }
            catch (System.Exception)
            {
                // Fallback source: LaminatorData in EAPinformation, queried only after the first
                // attempt threw.
                string sql2 = $@"select top(1) * FROM [EAPinformation].[dbo].[LaminatorData] where LotNumber = '{SqlValue(serial_nbr)}'";
                try
                {
                    var obj = _assemblyStatusRepository.GetBySQL(sql2);

                    if (!obj.Any()) return Lang.KH2(130832, "无位置");

                    return ((dynamic)obj.FirstOrDefault()).Position;
                }
                catch (System.Exception ex)
                {
                    // The failure is only logged, and control falls through to the "no position"
                    // result.
                    Apewer.Logger.Write("GetLaminationPosition", $"从 EAPinformation 查询 {serial_nbr} 的层压位置失败。", ex.Message);
                }
            }
            // Reached only when both lookups threw.
            return Lang.KH2(130832, "无位置");
        }

        public df_user getuserdata(string user)
        {
            // Looks up the df_user record by user name through the repository.
            return _dfUserRepository.GetUserByName(user);
        }

        /// <summary>
        /// The inner query takes the five newest defects with process code N40. The outer query
        /// sorts those five oldest first and numbers them, so seq 1 is the oldest of the five.
        /// create_date is converted with style 120 (yyyy-mm-dd hh:mi:ss), so the outer text sort is
        /// still chronological. The laminate join supplies the lamination position and its station
        /// description.
        /// </summary>
        public List<RecentlyDefectsResponse> getRecentlyDefects()
        {
            //取最近5条膜层不良记录
            string sql = @"select row_number() over(order by tt.create_date) as 'seq' ,tt.* from
(select 
top 5 a.serial_nbr,
e.wks_desc,
d.[Position],
CONVERT(VARCHAR(20),a.create_date,120) as create_date,
b.defect_type_desc,
a.defect_position
from defects a 
left join config_defect_type b on a.defect_type_id = b.defect_type_id
left join config_workstation c on a.wks_id = c.wks_id
left join [mes_level2_iface].[dbo].[laminate] d on a.serial_nbr = LotNumber
left join config_workstation e on d.EquipmentCode = e.wks_id
WHERE a.process_code = 'N40'
ORDER BY a.create_date desc) tt ORDER BY tt.create_date ;";
            // Maps each row to RecentlyDefectsResponse by column name.
            return _assemblyStatusRepository.Query<RecentlyDefectsResponse>(sql).ToList();
        }

        #endregion
    }
}
