/*
 * Serves the packing side of module tracking: it looks up pack rules, checks a swap of a module on
 * a packed pallet, grades a module from its test data and records its material lots. Each database
 * step builds a SQL string, passes its values through SqlText, and sends it to one of the injected
 * repositories; BaseService converters then map the returned rows to small view models.
 * CheckReplaceable and CheckCanPack report problems by throwing. UpdateAssemblyPackInfo and
 * UpdateAssemblyBasisLot return an empty string on success and a localized message otherwise.
 * ReplaceModuleInPallet compares fields that those two update methods write into assembly_status
 * and assembly_basis, moves the pallet assignment inside _unitOfWork.InTran, and under the "seg"
 * profile notifies a WMS endpoint.
 */
using Apewer;
using Apewer.Source;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// Holds no mutable state of its own beyond the injected repositories, so each public method's
    /// result depends only on its arguments and on the database contents at the moment of the call.
    /// </summary>
    public class PackService : IPackService
    {
        private readonly IConfigPackRuleRepository _configPackRuleRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly ICustomerRepository _icustomerRepository;
        /// <summary>
        /// Reads measured IV rows from the mes_level2_iface database; UpdateAssemblyPackInfo takes
        /// the current, pmax and surface temperature for grading from here.
        /// </summary>
        private readonly IIvRepository _ivRepository;
        private readonly IConfigWoGradeBindingPowerGradeRepository _configWoGradeBPowerGradeRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;
        private readonly IPalletsModuleReplaceRepository _palletsModuleReplaceRepository;
        /// <summary>
        /// Queried with raw SQL in UpdateAssemblyPackInfo; the result is filled into SettingModle
        /// rows that drive gear matching for every customer other than JK.
        /// </summary>
        private readonly INormalGearRepository _normalGearRepository;
        private readonly IPackPalletsRepository _packPalletsRepository;
        /// <summary>
        /// Used only by ReplaceModuleInPallet, which wraps all of its writes and the WMS call in
        /// InTran.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private ILogger<PackService> _logger;

        /// <summary>
        /// The constructor only stores what the caller supplies and validates nothing, so a null
        /// dependency shows up as an exception on the first method that uses it.
        /// </summary>
        public PackService(ILogger<PackService> logger, IUnitOfWork unitOfWork,
            IConfigPackRuleRepository configPackRuleRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            ICfgProcessRepository cfgProcessRepository,
            IConfigWoGradeBindingPowerGradeRepository configWoGradeBPowerGradeRepository,
            IWorkOrderRepository workOrderRepository,
            ITraceComponnetLotRepository traceComponnetLotRepository,
            IPalletsModuleReplaceRepository palletsModuleReplaceRepository,
            ICustomerRepository icustomerRepository,
            INormalGearRepository normalGearRepository,
            IPackPalletsRepository packPalletsRepository,
            IIvRepository ivRepository
            )
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _configPackRuleRepository = configPackRuleRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _cfgProcessRepository = cfgProcessRepository;
            _configWoGradeBPowerGradeRepository = configWoGradeBPowerGradeRepository;
            _workOrderRepository = workOrderRepository;
            _traceComponnetLotRepository = traceComponnetLotRepository;
            _palletsModuleReplaceRepository = palletsModuleReplaceRepository;
            _icustomerRepository = icustomerRepository;
            _normalGearRepository = normalGearRepository;
            _ivRepository = ivRepository;
            _packPalletsRepository = packPalletsRepository;
        }

        /// <summary>
        /// Doubles every apostrophe so the value can sit inside a single-quoted SQL literal; for
        /// example O'Brien becomes O''Brien. A null input returns null, which C# string
        /// interpolation renders as nothing.
        /// </summary>
        private static string SqlText(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Inserts the rule exactly as given and returns the repository's result; no duplicate or
        /// consistency check happens at this level.
        /// </summary>
        public bool SetPackInfo(WebMes_L8.Infrastructure.Entity.L8.config_pack_rule model)
        {
            return this._configPackRuleRepository.Insert(model);
        }

        public List<object> GetAssemblyStatusByPalletNbr(string PalletNbr)
        {
            return this._assemblyStatusRepository.GetAssemblyStatusByPalletNbr(PalletNbr);
        }

        /// <summary>
        /// Returns the pack rules for a workstation id, filtered however the repository's GetList
        /// applies the id.
        /// </summary>
        public List<WebMes_L8.Infrastructure.Entity.L8.config_pack_rule> GetPackInfo(string WksId)
        {
            return this._configPackRuleRepository.GetList(WksId);
        }

        //根据条码获取包装规则
        public object GetPackInfoByCode(string VserialOriginal)
        {
            // Walks serial to pallet to workstation to rule through left joins. A serial that
            // exists but is not on a pallet still yields one row whose rule columns are all null,
            // while an unknown serial yields no row at all.
            string l_sql = $@"select rul.* from [dbo].[assembly_status] status
                                left join [dbo].[pack_pallets] pall on status.pallet_nbr=pall.pallet_nbr
                                left join [dbo].[config_pack_rule] rul on rul.wks_id=pall.wks_id
                           where serial_nbr='{SqlText(VserialOriginal)}' ";

            var l_res = _assemblyStatusRepository.GetAssemblyStatusBySql(l_sql);

            // A null result from the repository is passed through as null rather than turned into
            // an exception.
            if (l_res == null)
            {
                return null;
            }

            // Only the first row is returned. The query has no ORDER BY, so when a workstation has
            // several rules, which one comes back depends on the database's row order.
            return l_res.FirstOrDefault();
        }

        #region 替换组件前确组件是否存在、是否已包装

        /// <summary>
        /// 替换组件前确组件是否存在、是否已包装
        /// </summary>
        /// <param name="original_serial_nbr"></param>
        /// <exception cref="System.Exception"></exception>
        /// <exception cref="System.ArgumentNullException"></exception>
        public void CheckReplaceable(string original_serial_nbr)
        {
            // Empty or missing input is rejected before any SQL is built.
            if (original_serial_nbr.IsEmpty())
            {
                throw new ArgumentNullException(nameof(original_serial_nbr));
            }
            // The left joins keep the module row even when it has no pallet. That leaves
            // pallet_status null for an unpacked module, so the checks below can tell an unknown
            // serial apart from a known but unpacked one.
            string sqlserialNbr = $@" SELECT  a.serial_nbr,pack_seq,a.pallet_nbr, a.packrule_string,b.pallet_status,c.pallet_status_desc
	                            FROM assembly_status a
	                        left join dbo.pack_pallets b   on a.pallet_nbr = b.pallet_nbr
	                        left join dbo.df_pallet_status c  on b.pallet_status = c.pallet_status
	                    where a.serial_nbr='{SqlText(original_serial_nbr)}'";
            // The dynamic rows are converted to OriginalModel, and only the first is used;
            // serial_nbr should match at most one assembly_status row.
            var dynamicOriginals = _assemblyStatusRepository.GetAssemblyStatusBySql(sqlserialNbr);
            BaseService<OriginalModel> originalConverter = new BaseService<OriginalModel>();
            var original = originalConverter.ConvertDynamicToDto(dynamicOriginals).FirstOrDefault();

            //判断原组件序列号是否存在
            if (original is null || original.serial_nbr is null) throw new Exception(Lang._("原组件序列号不存在，请检查。"));

            //判断原组件是否已包装
            if (string.IsNullOrEmpty(original.pallet_status))
                throw new Exception(Lang._("原组件还未包装，请检查!!!"));

            // pallet_status is parsed with Int32(), and values below 1 are rejected under every
            // profile. For example, status 0 fails here, while status 2 passes here and then meets
            // the profile check on the next line.
            if (original.pallet_status.Int32() < 1)
                throw new Exception($"托盘状态为【{original.pallet_status_desc}】，不可替换组件。");

            // Outside the seg profile, only status "1" allows a replacement; under seg, any status
            // of 1 or more passes. So status 2 is accepted for seg and rejected elsewhere.
            if (Config.Profile != "seg" && original.pallet_status != "1")
                throw new Exception($"托盘状态为【{original.pallet_status_desc}】，不可替换组件。");
        }
        #endregion

        /// <summary>
        /// 检查组件能否托盘替换
        /// </summary>
        /// <param name="new_serial_nbr"></param>
        public void CheckCanPack(string new_serial_nbr)
        {
            // A missing serial is rejected before any query runs, the same as in CheckReplaceable.
            if (new_serial_nbr.IsEmpty())
            {
                throw new ArgumentNullException(nameof(new_serial_nbr));
            }

            // The inner join to wo_mfg means a module whose ex_workorder has no wo_mfg row returns
            // nothing and is reported as not existing. The process group comes from
            // New_WorkOrder_info through a left join, so it can be null even when the module
            // exists.
            string l_sql = $@"SELECT a.serial_nbr, a.product_code,a.process_idx,a.serial_status,a.pallet_nbr,n.ProcessGroupId process_group_id
                            FROM assembly_status a
                            inner join wo_mfg d  on d.workorder = a.ex_workorder
                            left join config_products f on f.product_code = d.product_code
                            left join dbo.pack_pallets b on a.pallet_nbr = b.pallet_nbr
                            LEFT join New_WorkOrder_info n on n.workorder= a.ex_workorder
                            where a.serial_nbr = '{SqlText(new_serial_nbr)}'";
            var l_data = _assemblyStatusRepository.GetAssemblyStatusBySql(l_sql);
            var l_serial = new BaseService<NewSerialMode>().ConvertDynamicToDto(l_data).FirstOrDefault();
            if (l_serial == null || l_serial.serial_nbr == null)
            {
                throw new Exception(Lang.KH2(131600, "新组件序列号不存在，请检查!!!"));
            }

            // Any non-empty pallet_nbr means the module already sits on a pallet and cannot take
            // another module's place; the message shows that pallet.
            if (!string.IsNullOrEmpty(l_serial.pallet_nbr))
            {
                throw new Exception(Lang.KH2(132465, "新组件已包装, 托盘号为:【{0}】", l_serial.pallet_nbr));
            }

            // Only serial_status "G" may be packed. Any other value, including null, is rejected,
            // and the status is quoted in the message.
            if (l_serial.serial_status != "G")
            {
                throw new Exception(Lang.KH2(131602, "新组件当前状态为: 【{0}】, 不允许包装！", l_serial.serial_status));
            }

            // Without a process group the next-step lookup below cannot be built, so this check
            // must come first.
            if (l_serial.process_group_id == null)
            {
                throw new Exception(Lang.KH2(131603, "新组件没有找到工艺路线配置信息，请检查!!!"));
            }

            // Finds the step directly after the module's current one: with process_idx 5, the
            // query asks for the config_process row at index 6 in the same group. Both numbers are
            // inserted into the SQL unquoted.
            string l_sql2 = $@"SELECT d.process_code,  e.descriptions
	                        FROM config_process d
	                        inner join df_processes e on d.process_code=e.process_code
	                        where d.process_group_id = {l_serial.process_group_id} and {l_serial.process_idx} + 1 = d.process_idx";
            var l_data2 = _cfgProcessRepository.GetDataBySql(l_sql2);
            var l_Process = new BaseService<ConfigProcessMode>().ConvertDynamicToDto(l_data2).FirstOrDefault();
            // No next step means the module is already at or past the last step of its route.
            if (l_Process == null || string.IsNullOrEmpty(l_Process.process_code))
            {
                throw new Exception(Lang.KH2(131604, "新组件超出流程配置，请检查!!!"));
            }

            // The next step must be P100. A module at any other point of its route is rejected,
            // and the message names the step it is actually due for.
            if (l_Process.process_code != "P100")
            {
                throw new Exception(Lang.KH2(131605, "新组件当前站点为: 【{0}】, 请检查!!!", l_Process.descriptions));
            }
        }

        /// <summary>
        /// 更新组件包装信息
        /// </summary>
        /// <param name="v_serial_new"></param>
        /// <param name="packModel"></param>
        /// <returns></returns>
        public string UpdateAssemblyPackInfo(string v_serial_new, int packModel)
        {
            // Reads the power group's current_var, which later decides whether isc or ipm serves
            // as the current value, and the work order's customer. The left joins mean a module
            // without a work order still returns a row, filled with nulls.
            string l_sql = $@"select m.current_var, h.customer,a.jbox_status,a.ny_result
	                            from assembly_status a
	                            left join wo_mfg h on h.workorder=a.ex_workorder
	                            left join dbo.config_power_group m on m.power_grade_group_id=h.power_grade_group_id
	                            where a.serial_nbr='{SqlText(v_serial_new)}'";

            var l_data = _assemblyStatusRepository.GetAssemblyStatusBySql(l_sql);
            var l_mode = new BaseService<ResultMode>().ConvertDynamicToDto(l_data).FirstOrDefault();
            // Null here only when the serial is absent from assembly_status.
            if (l_mode == null)
            {
                return Lang.KH2(131606, "组件【{0}】信息不全", v_serial_new);
            }

            //判断组件对应客户在系统用户表中是否存在
            string l_sql2 = $@" and  cust_id = '{SqlText(l_mode.customer)}'";
            // Any matching customer row lets the method continue; zero rows stops it with a
            // message naming the customer code.
            if (_icustomerRepository.GetCustomerList(l_sql2).Count() == 0)
            {
                return Lang.KH2(131609, "未获取到用户【{0}】信息", l_mode.customer);
            }

            //1、根据组件计算最终等级，写入生码表
            var l_ass = _assemblyStatusRepository.GetAssemblyStatusBySerialNal(v_serial_new).FirstOrDefault();
            if (l_ass == null)
            {
                return Lang.KH2(132476, "组件【{0}】未查到生码表数据", v_serial_new);
            }
            
            string l_iv_sql = "";
            // Every listed spelling of an ISC range (ASCII, full-width and ≤ forms) selects the
            // isc column; any other current_var, including null, selects ipm. Both queries alias
            // the chosen column as v_current, so the gear matching later works on one field
            // whichever was picked.
            switch (l_mode.current_var) {
                case "ISC":
                case "≤ISC<":
                case "≤ISC＜":
                case "≤ISC≤":
                case "<ISC≤":
                case "<ISC<":
                case "＜ISC≤":
                case "＜ISC＜":
                case "<=ISC<":
                case "<=ISC＜":
                case "<=ISC≤":
                case "≤ISC<=":
                case "＜ISC<=":
                case "<=ISC<=":
                case "<ISC<=":
                    l_iv_sql = $@"select isc v_current, surf_temp v_surf_temp, pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='{SqlText(v_serial_new)}'";
                    break;
                default:
                    l_iv_sql = $@"	select  ipm v_current,surf_temp v_surf_temp,pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='{SqlText(v_serial_new)}'";
                    break;
            }
            
            // ConvertDynamicGetFirst takes the first IV row. A missing row or a null current
            // counts as "not tested"; pmax itself is not checked here.
            var l_data2 = _ivRepository.GetDataBySql(l_iv_sql);
            var l_iv = new BaseService<serial_iv>().ConvertDynamicGetFirst(l_data2);
            if (l_iv == null || l_iv.v_current == null)
            {
                return Lang.KH2(131610, "组件【{0}】电性能未测试!!!", v_serial_new);
            }
            

            string final_grade = string.Empty;
            int? power_group_grade_id = null;
            //有EL数据
            if (!string.IsNullOrEmpty(l_ass.el_grade))
            {
                // The inner join to config_finalgrade returns a row only when the work order
                // customer's table has an entry for this exterior_grade and el_grade pair. No row
                // leads to the "no grade relation" message.
                var l_sql4 =
                    $@"SELECT t2.final_grade v_final_grade
				                FROM assembly_status t1
				                INNER JOIN dbo.wo_mfg t3 on t1.ex_workorder=t3.workorder
				                INNER JOIN dbo.config_finalgrade t2 ON ( t2.customer=t3.customer and t1.exterior_grade = t2.exterior_grade and t1.el_grade = t2.el_grade)
				                WHERE t1.serial_nbr='{SqlText(v_serial_new)}'";
                var l_data4 = _assemblyStatusRepository.GetAssemblyStatusBySql(l_sql4);
                var l_mode4 = new BaseService<FinalGradeMode>().ConvertDynamicToDto(l_data4).FirstOrDefault();
                final_grade = l_mode4?.v_final_grade;

                if (l_mode4 != null)
                {
                    //2、获取最终等级，修改生码表
                    string sql1 = $@" UPDATE t1 SET t1.final_grade = t2.final_grade
					                    FROM assembly_status t1
					                    INNER JOIN dbo.wo_mfg t3 on t1.ex_workorder=t3.workorder
					                    LEFT JOIN dbo.config_finalgrade t2   ON ( t2.customer=t3.customer  and t1.exterior_grade = t2.exterior_grade  and t1.el_grade = t2.el_grade)
					                    WHERE t1.serial_nbr='{SqlText(v_serial_new)}'";

                    if (_assemblyStatusRepository.ExecuteSql(sql1) < 1)
                    {
                        return Lang.KH2(131615, "生码表修改组件【{0}】最终等级失败", v_serial_new);
                    }

                    //3、根据组件的工单匹配对应工艺等级转换规则，获取功率等级组id
                    if (!string.IsNullOrEmpty(l_ass.ex_workorder))
                    {
                        // Picks the power grade group. With no binding rows for the work order,
                        // the work order's own power_grade_group_id is used. Otherwise a row whose
                        // finalgrade equals the final grade wins, else a row with an empty or null
                        // finalgrade. Example: rules {A→10, ""→20} with final grade B give 20.
                        var l_order = _configWoGradeBPowerGradeRepository.GetListByOrder(l_ass.ex_workorder);
                        if (l_order.Count == 0)
                        {
                            power_group_grade_id = _workOrderRepository.GetWoListByWorkOrder(l_ass.ex_workorder)
                                .FirstOrDefault()?.power_grade_group_id;
                        }
                        else
                        {
                            if (l_order.Where(s => s.finalgrade == final_grade).Count() == 0)
                            {
                                var default_grade = l_order.Where(s => (s.finalgrade == null || s.finalgrade == ""))
                                    .FirstOrDefault();
                                power_group_grade_id = default_grade?.power_group_grade_id;
                            }
                            else
                            {
                                var default_grade =
                                    l_order.Where(s => s.finalgrade == final_grade).FirstOrDefault();
                                power_group_grade_id = default_grade?.power_group_grade_id;
                            }
                        }
                    }
                    else
                    {
                        return Lang.KH2(131616, "组件【{0}】生码表中未找到工单号", v_serial_new);
                    }
                }
                else
                {
                    return Lang.KH2(131617, "组件【{0}】找不到等级关系，请检查配置!!", v_serial_new);
                }
            }
            else
            {
                return Lang.KH2(132481, "组件【{0}】EL未测试!!!", v_serial_new);
            }

            // Null when no rule matched and neither a default rule nor a work-order group supplied
            // an id.
            if (power_group_grade_id == null)
            {
                return Lang.KH2(132482, "组件【{0}】未获取到判定规则id", v_serial_new);
            }


            //4、获取当前等级表和功率等级组，然后对比功率，判断是哪个等级范围
            string powergrade = string.Empty;
            string current_grade = string.Empty;
            // Customer code JK is graded from the config_power and config_power_current tables.
            // Every other customer is graded from the NormalGear settings of the module's work
            // order.
            if (l_mode.customer == "JK")
            {
                // The current is parsed as a decimal and rounded to two places before going into
                // the SQL as a numeric literal; for example, 13.456 becomes 13.46. decimal.Parse
                // throws on a non-numeric value.
                decimal current = Math.Round(decimal.Parse(l_iv.v_current), 2);
                // Power band: lower_power ≤ pmax < upper_power within the chosen group. Current
                // band: lower_current ≤ current < upper_current within that power grade. Because
                // the joins are left joins, a miss gives null grades rather than no row, and the
                // empty-grade check further down catches that.
                string l_sql5 = $@"select j.power_grade v_power_grade,k.current_grade v_current_grade,a.el_grade v_el_grade,f.pmax v_pmax from assembly_status a
				left join mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr
				left join wo_mfg h on h.workorder=a.ex_workorder
				left join config_power j on {power_group_grade_id}=j.power_grade_group_id and f.pmax>=j.lower_power and f.pmax<j.upper_power
				left join config_power_current k on k.power_grade_group_id=j.power_grade_group_id and k.power_grade=j.power_grade
					and {current}>=k.lower_current and {current}<k.upper_current
				  where a.serial_nbr='{SqlText(v_serial_new)}'";
                var l_data5 = _assemblyStatusRepository.GetAssemblyStatusBySql(l_sql5);
                var l_mode5 = new BaseService<PowerInfo>().ConvertDynamicToDto(l_data5).FirstOrDefault();
                powergrade = l_mode5?.v_power_grade;
                current_grade = l_mode5?.v_current_grade;
            }
            else
            {
                // Pulls every gear setting of the module's work order. Each is joined with its
                // WoSettingOption.Value, the text that spells the comparison form (such as ≤Pmax<)
                // used by the loops below.
                var strSQl = $@"select  n.Gear,n.[Max],n.[Min],n.Type, w.[Value] ,n.ManagerData,s.pallet_nbr
                        from mes_main.dbo.assembly_status  s
                        left join mes_main.dbo.NormalGear n on s.ex_workorder= n.workorder                        
                        left join mes_main.dbo.WoSettingOption w on n.OptionId=w.id
                        where s.serial_nbr ='{SqlText(v_serial_new)}'";

                // Fill maps the query result onto SettingModle, and the array is copied to a list
                // so FindAll can filter it by Type.
                SettingModle[] normalgears = _normalGearRepository.Query(strSQl).Fill<SettingModle>() ;

                List<SettingModle> modles = normalgears?.ToList();

                List<SettingModle> normalPowerGears = new List<SettingModle>();
                List<SettingModle> normalCurrentGears = new List<SettingModle>();
                // packModel chooses the gear family. The normal-packing enum value uses the Normal
                // gear types; any other value uses the Fall gear types, for power and current
                // alike.
                if (packModel == (int)PackTypeEnum.正常包装)
                {
                    normalPowerGears = modles.FindAll(s => s.Type == "NormalPowerGear");
                }
                else
                {
                    normalPowerGears = modles.FindAll(s => s.Type == "FallPowerGear");
                }

                // Gears are tried in query order, and the first whose range holds pmax sets
                // powergrade and ends the loop. The query has no ORDER BY, so with overlapping
                // ranges the winner depends on row order.
                foreach (var mode in normalPowerGears)
                {
                    var _Value = mode.Value;

                    // Normalizes the spelling. A full-width ＜ becomes <, and then <= becomes ≤, so
                    // "<=Pmax＜" ends as "≤Pmax<". The order matters: a full-width ＜ followed by =
                    // only becomes ≤ because the first replace runs first.
                    _Value = _Value.Replace("＜", "<");
                    _Value = _Value.Replace("<=", "≤");

                    // A bare "Pmax" is treated as the closed range Min ≤ pmax ≤ Max, the same as
                    // "≤Pmax≤". With Min 400 and Max 405, a pmax of 405 passes "Pmax" but fails
                    // "≤Pmax<".
                    if (_Value == "Pmax" && mode.Min <= Convert.ToDouble(l_iv.v_pmax) && Convert.ToDouble(l_iv.v_pmax) <= mode.Max)
                    {
                        powergrade = mode.Gear;
                        break;
                    }
                    else if (_Value == "≤Pmax≤" && mode.Min <= Convert.ToDouble(l_iv.v_pmax) && Convert.ToDouble(l_iv.v_pmax) <= mode.Max)
                    {
                        powergrade = mode.Gear;
                        break;
                    }
                    else if (_Value == "≤Pmax<" && mode.Min <= Convert.ToDouble(l_iv.v_pmax) && Convert.ToDouble(l_iv.v_pmax) < mode.Max)
                    {
                        powergrade = mode.Gear;
                        break;
                    }
                    else if (_Value == "<Pmax≤" && mode.Min < Convert.ToDouble(l_iv.v_pmax) && Convert.ToDouble(l_iv.v_pmax) <= mode.Max)
                    {
                        powergrade = mode.Gear;
                        break;
                    }
                    else if (_Value == "<Pmax<" && mode.Min < Convert.ToDouble(l_iv.v_pmax) && Convert.ToDouble(l_iv.v_pmax) < mode.Max)
                    {
                        powergrade = mode.Gear;
                        break;
                    }
                    else if (_Value == "≤Pmax" && mode.Min <= Convert.ToDouble(l_iv.v_pmax))
                    {
                        powergrade = mode.Gear;
                        break;
                    }
                    else if (_Value == "<Pmax" && mode.Min < Convert.ToDouble(l_iv.v_pmax))
                    {
                        powergrade = mode.Gear;
                        break;
                    }
                    else if (_Value == "Pmax≤" && Convert.ToDouble(l_iv.v_pmax) <= mode.Max)
                    {
                        powergrade = mode.Gear;
                        break;
                    }
                    else if (_Value == "Pmax<" && Convert.ToDouble(l_iv.v_pmax) < mode.Max)
                    {
                        powergrade = mode.Gear;
                        break;
                    }
                }



                // Current gears are limited to those whose ManagerData equals the power grade just
                // found, so the power band decides which current bands apply.
                if (packModel == (int)PackTypeEnum.正常包装)
                {
                    normalCurrentGears = modles.FindAll(s => s.Type == "NormalCurrentGear" && s.ManagerData == powergrade);
                }
                else
                {
                    normalCurrentGears = modles.FindAll(s => s.Type == "FallCurrentGear" && s.ManagerData == powergrade);
                }
                // Same matching as for power, applied to v_current, which holds isc or ipm
                // depending on current_var. It accepts both the IPM and the ISC spellings of each
                // comparison form.
                foreach (var mode in normalCurrentGears)
                {
                    var _Value = mode.Value;

                    // Same normalization as in the power loop, so "<=ISC＜" and "≤ISC<" are treated
                    // alike.
                    _Value = _Value.Replace("＜", "<");
                    _Value = _Value.Replace("<=", "≤");

                    if (_Value == "IPM" && mode.Min <= Convert.ToDouble(l_iv.v_current) && Convert.ToDouble(l_iv.v_current) <= mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "≤IPM≤" && mode.Min <= Convert.ToDouble(l_iv.v_current) && Convert.ToDouble(l_iv.v_current) <= mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "≤IPM<" && mode.Min <= Convert.ToDouble(l_iv.v_current) && Convert.ToDouble(l_iv.v_current) < mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "<IPM≤" && mode.Min < Convert.ToDouble(l_iv.v_current) && Convert.ToDouble(l_iv.v_current) <= mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "<IPM<" && mode.Min < Convert.ToDouble(l_iv.v_current) && Convert.ToDouble(l_iv.v_current) < mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "≤IPM" && mode.Min <= Convert.ToDouble(l_iv.v_current))
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "<IPM" && mode.Min < Convert.ToDouble(l_iv.v_current))
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "IPM≤" && Convert.ToDouble(l_iv.v_current) <= mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "IPM<" && Convert.ToDouble(l_iv.v_current) < mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    // The ISC forms are checked after the IPM forms within the same gear. A Value
                    // can only hold one spelling, so at most one branch matches for each gear.
                    if (_Value == "ISC" && mode.Min <= Convert.ToDouble(l_iv.v_current) && Convert.ToDouble(l_iv.v_current) <= mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "≤ISC≤" && mode.Min <= Convert.ToDouble(l_iv.v_current) && Convert.ToDouble(l_iv.v_current) <= mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "≤ISC<" && mode.Min <= Convert.ToDouble(l_iv.v_current) && Convert.ToDouble(l_iv.v_current) < mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "<ISC≤" && mode.Min < Convert.ToDouble(l_iv.v_current) && Convert.ToDouble(l_iv.v_current) <= mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "<ISC<" && mode.Min < Convert.ToDouble(l_iv.v_current) && Convert.ToDouble(l_iv.v_current) < mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "≤ISC" && mode.Min <= Convert.ToDouble(l_iv.v_current))
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "<ISC" && mode.Min < Convert.ToDouble(l_iv.v_current))
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "ISC≤" && Convert.ToDouble(l_iv.v_current) <= mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                    else if (_Value == "ISC<" && Convert.ToDouble(l_iv.v_current) < mode.Max)
                    {
                        current_grade = mode.Gear;
                        break;
                    }
                }

            }


            // Both grades must be known. A module outside every configured band, or one without a
            // power grade, stops here with a request to check the gear settings.
            if (string.IsNullOrEmpty(powergrade) || string.IsNullOrEmpty(current_grade))
            {
                return Lang.KH2(132485, "组件【{0}】无法确定功率或电流等级，请检查档位设置!!!", v_serial_new);
            }
            //5、写入生码表 功率等级及电流等级
            else if (string.IsNullOrEmpty(powergrade))
            {
                return Lang.KH2(132483, "组件【{0}】功率不在设置范围，当前功率是:【{1}】", v_serial_new, l_iv.v_pmax);
            }
             
            // Writes both grades back to assembly_status. Fewer than one updated row returns a
            // failure message, and the empty string returned at the end signals success to the
            // caller.
            string l_sqla = $@"update assembly_status set power_grade={powergrade}, current_grade='{SqlText(current_grade)}' where serial_nbr='{SqlText(v_serial_new)}'";
            if (_assemblyStatusRepository.ExecuteSql(l_sqla) < 1)
            {
                return Lang.KH2(131622, "组件【{0}】生码表修改电压功率等级失败", v_serial_new);
            }

            return "";
        }

        /// <summary>
        /// 根据类型获取批次号
        /// </summary>
        /// <param name="part_type"></param>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        private PartMode GetLot(string part_type, string serial_nbr)
        {
            var sql1 = $@"SELECT top 1  part_nbr,supplier_code, lot_nbr 
                    FROM trace_componnet_lot a where a.serial_nbr='{SqlText(serial_nbr)}' and a.part_type='{SqlText(part_type)}' order by aiid desc";

            var lotRows = _traceComponnetLotRepository.GetDataBySql(sql1);
            
            return new BaseService<PartMode>().ConvertDynamicToDto(lotRows).FirstOrDefault();
        }

        /// <summary>
        /// 更新生码表 各类材料批次号
        /// </summary>
        /// <param name="v_serial_new"></param>
        /// <returns></returns>
        public string UpdateAssemblyBasisLot(string v_serial_new)
        {
            // Starts an UPDATE and appends one column group for each part type that has a lot.
            // Each group ends with a comma, and the final comma is trimmed before the WHERE clause
            // is added.
            string l_sql = $@" update assembly_basis set ";
            // Part-type strings must match trace_componnet_lot.part_type as stored; "Solder"
            // further down is written in mixed case, unlike the others.
            var cell_lot = GetLot("CELL", v_serial_new);
            if (cell_lot != null){
                l_sql +=  $"cell_part_nbr = '{SqlText(cell_lot.part_nbr)}',cell_supplier_code = '{SqlText(cell_lot.supplier_code)}' ,cell_lot_nbr = '{SqlText(cell_lot.lot_nbr)}' ,";
            }

            var bks_lot = GetLot("BKSHEET", v_serial_new);
            if (bks_lot != null)
            {
                l_sql += $@"
                        bks_part_nbr = '{SqlText(bks_lot.part_nbr)}',
		                bks_supplier_code = '{SqlText(bks_lot.supplier_code)}',
		                bks_lot_nbr = '{SqlText(bks_lot.lot_nbr)}',";
            }

            var glass_lot = GetLot("GLASS", v_serial_new);
            if (glass_lot != null)
            {
                l_sql += $@"
                        glass_part_nbr = '{SqlText(glass_lot.part_nbr)}',
                        glass_supplier_code = '{SqlText(glass_lot.supplier_code)}',
                        glass_lot_nbr = '{SqlText(glass_lot.lot_nbr)}',";
            }
            var eva_lot = GetLot("EVA", v_serial_new);
            if (eva_lot != null)
            {
                l_sql += $@"
                       eva_part_nbr = '{SqlText(eva_lot.part_nbr)}',
                       eva_supplier_code = '{SqlText(eva_lot.supplier_code)}',
                       eva_lot_nbr = '{SqlText(eva_lot.lot_nbr)}',";
            }
            var frame_lot = GetLot("FRAME", v_serial_new);
            if (frame_lot != null)
            {
                l_sql += $@"
                       frame_part_nbr = '{SqlText(frame_lot.part_nbr)}',
                       frame_supplier_code = '{SqlText(frame_lot.supplier_code)}',
                       frame_lot_nbr = '{SqlText(frame_lot.lot_nbr)}',";
            }
            var jbox_lot = GetLot("JBOX", v_serial_new);
            if (jbox_lot != null) {
                l_sql += $@"
                       jbox_part_nbr = '{SqlText(jbox_lot.part_nbr)}',
                       jbox_supplier_code = '{SqlText(jbox_lot.supplier_code)}',
                       jbox_lot_nbr = '{SqlText(jbox_lot.lot_nbr)}',";
            }
            var huiliu_lot = GetLot("HUILIU", v_serial_new);
            if (huiliu_lot != null) {
                l_sql += $@"
                       huiliu_part_nbr = '{SqlText(huiliu_lot.part_nbr)}',
                       huiliu_supplier_code = '{SqlText(huiliu_lot.supplier_code)}',
                       huiliu_lot_nbr = '{SqlText(huiliu_lot.lot_nbr)}',";
            }

            var hulian_lot = GetLot("HULIAN", v_serial_new);
            if (hulian_lot != null) {
                l_sql += $@"
                       hulian_part_nbr = '{SqlText(hulian_lot.part_nbr)}',
                       hulian_supplier_code = '{SqlText(hulian_lot.supplier_code)}',
                       hulian_lot_nbr = '{SqlText(hulian_lot.lot_nbr)}',";
            }
            var glue_lot = GetLot("GLUE", v_serial_new);
            if (glue_lot != null)
            {
                l_sql += $@"
                       glue_part_nbr='{SqlText(glue_lot.part_nbr)}',
                       glue_supplier_code = '{SqlText(glue_lot.supplier_code)}',
                       glue_lot_nbr = '{SqlText(glue_lot.lot_nbr)}',";
            }
            // For solder, only the part number and the supplier code are written, with no lot
            // number.
            var solder_lot = GetLot("Solder", v_serial_new);
            if (solder_lot != null)
            {
                l_sql += $@"
                       solder_part_nbr = '{SqlText(solder_lot.part_nbr)}',
                       solder_supplier_code = '{SqlText(solder_lot.supplier_code)}',";
            }

            // Example: with only CELL and GLASS found, the text ends in the glass_lot_nbr
            // assignment followed by a comma, and TrimEnd removes that comma so the WHERE clause
            // follows a valid SET list.
            l_sql = l_sql.TrimEnd(',');

            l_sql += $@" where serial_nbr = '{SqlText(v_serial_new)}' ";

            // When no part type has a lot, the SET clause is empty, so the statement is never sent
            // and success is returned.
            if (cell_lot == null && bks_lot == null && glass_lot == null && eva_lot == null && frame_lot == null && jbox_lot == null && huiliu_lot == null && hulian_lot == null && glue_lot == null && solder_lot == null)
            {
                return "";
            }
            
            // Fewer than one affected row, for example when assembly_basis has no row for the
            // serial, returns an error message.
            if (_assemblyStatusRepository.ExecuteSql(l_sql) < 1)
            {
                return Lang.KH2(131624, "更新生码表材料信息出错");
            }

            return "";
        }

        /// <summary>
        /// Gathers every attribute that a pack rule may compare, aliased as v_*. The inner joins to
        /// wo_mfg and assembly_basis mean a module missing either row yields null. The glass, frame
        /// and junction box descriptions depend on the part numbers that UpdateAssemblyBasisLot
        /// writes.
        /// </summary>
        private ReplaceMode GetModelData(string v_serial)
        {
            string l_sql = $@"	SELECT  a.pack_seq v_pack_seq,
		                            a.pallet_nbr v_pallet_nbr,
		                            a.packrule_string v_packrule_string,
		                            a.product_code v_product,
		                            a.workorder v_wo,
		                            a.power_grade v_power,
		                            a.current_grade v_current,
		                            b.mod_color v_color,
		                            a.final_grade v_grade,
		                            b.sale_order v_so,
		                            c.glass_supplier_code v_glass_supplier,
		                            d.glass_thickness_desc v_glass_thickness,
		                            e.frame_thickness_desc v_frame_thickness,
		                            f.jbox_wirelength_desc v_jbox_wirelength
	                         FROM dbo.assembly_status a
	                         INNER JOIN dbo.wo_mfg b ON a.ex_workorder = b.workorder
	                         INNER JOIN dbo.assembly_basis c ON c.serial_nbr=a.serial_nbr
	                         LEFT JOIN dbo.config_mat_glass d ON d.part_nbr = c.glass_part_nbr
	                         LEFT JOIN dbo.config_mat_frame e ON e.part_nbr=c.frame_part_nbr
	                         LEFT JOIN dbo.config_mat_jbox f  ON f.part_nbr=c.jbox_part_nbr
	                         WHERE a.serial_nbr = '{SqlText(v_serial)}'";

            var l_data = _assemblyStatusRepository.GetAssemblyStatusBySql(l_sql);

            return new BaseService<ReplaceMode>().ConvertDynamicToDto(l_data).FirstOrDefault();
        }
        /// <summary>
        /// 托盘组件替换
        /// </summary>
        /// <param name="request"></param>
        public void ReplaceModuleInPallet(PackRuleGetRequest request)
        {

            // Both modules are loaded before any check runs; each check below compares one
            // attribute and throws on the first difference.
            var ori = GetModelData(request.serial_original);
            var newMo = GetModelData(request.serial_new);
            
            // Rule keys are matched as substrings of configPackRule. None of the eleven keys
            // checked here is contained in another, so each key turns on only its own comparison.
            if (request.configPackRule.Contains("check_product"))
            {
                if (ori.v_product != newMo.v_product)
                {
                    throw new Exception(Lang.KH2(131625, "装配件号不一致，请检查!!!"));
                }
            }

            if (request.configPackRule.Contains("check_wo"))
            {
                if (ori.v_wo != newMo.v_wo)
                {
                    throw new Exception(Lang.KH2(131626, "工单号不一致，请检查!!!"));
                }
            }

            if (request.configPackRule.Contains("check_power"))
            {
                if (ori.v_power != newMo.v_power)
                {
                    throw new Exception(Lang.KH2(131627, "功率档不一致，请检查!!!"));
                }
            }

            if (request.configPackRule.Contains("check_current"))
            {
                if (ori.v_current != newMo.v_current)
                {
                    throw new Exception(Lang.KH2(131628, "电流档不一致，请检查!!!"));
                }
            }

            if (request.configPackRule.Contains("check_color"))
            {
                if (ori.v_color != newMo.v_color)
                {
                    throw new Exception(Lang.KH2(131629, "组件颜色不一致，请检查!!!"));
                }
            }

            if (request.configPackRule.Contains("check_grade"))
            {
                if (ori.v_grade != newMo.v_grade)
                {
                    throw new Exception(Lang.KH2(131630, "组件等级不一致，请检查!!!"));
                }
            }

            if (request.configPackRule.Contains("check_so"))
            {
                if (ori.v_so != newMo.v_so)
                {
                    throw new Exception(Lang.KH2(132493, "订单号不一致，请检查!!!s"));
                }
            }

            if (request.configPackRule.Contains("check_glass_supplier"))
            {
                if (ori.v_glass_supplier != newMo.v_glass_supplier)
                {
                    throw new Exception(Lang.KH2(131632, "玻璃厂家不一致，请检查!!!"));
                }
            }

            if (request.configPackRule.Contains("check_glass_thickness"))
            {
                if (ori.v_glass_thickness != newMo.v_glass_thickness)
                {
                    throw new Exception(Lang.KH2(131633, "玻璃厚度不一致，请检查!!!"));
                }
            }

            if (request.configPackRule.Contains("check_frame_thickness"))
            {
                if (ori.v_frame_thickness != newMo.v_frame_thickness)
                {
                    throw new Exception(Lang.KH2(131634, "型材厚度不一致，请检查!!!"));
                }
            }
            if (request.configPackRule.Contains("check_jbox_wirelength"))
            {
                if (ori.v_jbox_wirelength != newMo.v_jbox_wirelength)
                {
                    throw new Exception(Lang.KH2(131635, "线盒长度不一致，请检查!!!"));
                }
            }
            

            // All three statements are built before the transaction. The original module leaves
            // the pallet, the new module takes the original's pallet number, pack sequence and
            // rule string along with the server's current time, and a replacement record is
            // inserted.
            string originalsql = "UPDATE assembly_status  SET pallet_nbr = null WHERE serial_nbr='" + SqlText(request.serial_original) + "'";
            string newsql =
                $@"	UPDATE assembly_status 
	                             SET pallet_nbr = '{SqlText(ori.v_pallet_nbr)}',pack_seq = '{SqlText(ori.v_pack_seq)}', pack_date = GETDATE(),packrule_string = '{SqlText(ori.v_packrule_string)}'
	                             WHERE serial_nbr='{SqlText(request.serial_new)}'";
            var insertReplace =
                $@"INSERT INTO dbo.pallets_module_replace(pallet_nbr,ori_serial_nbr,
		new_serial_nbr,comments,create_date,operator,machine_name)
	    VALUES('{SqlText(ori.v_pallet_nbr)}','{SqlText(request.serial_original)}','{SqlText(request.serial_new)}','{SqlText(request.comments)}', GETDATE(),'{SqlText(request.v_operator)}','{SqlText(request.v_machine_name)}')";

            // Every write runs inside the callback given to _unitOfWork.InTran. Any exception
            // thrown in it, including the WMS failure below, propagates out of this method.
            _unitOfWork.InTran(() =>
            {
                // The new module's status row is read before the three updates run, and this is
                // the row later sent to WMS.
                var assStatus = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == request.serial_new);
                if (assStatus == null)
                {
                    throw new Exception("The new module doesn't exist.");
                }
                int originalResult = _assemblyStatusRepository.ExecuteSql(originalsql);
                int resultA = _assemblyStatusRepository.ExecuteSql(newsql);
                int resultB = _assemblyStatusRepository.ExecuteSql(insertReplace);
                // Each statement must affect exactly one row. Any other count, such as 0 when the
                // original serial is gone, throws instead of logging.
                if (originalResult == 1 && resultA == 1 && resultB == 1)
                {
                    Logger.Write("ReplaceModuleInPallet", "修改原组件托盘信息:" + originalResult + ",修改新组件托盘信息:" + resultA + ",插入替换记录:" + resultB);
                }
                else
                {
                    throw new Exception(Lang.KH2(131636, "托盘更新信息失败"));
                }

                // The pallet is found through the original module's pallet number, which the new
                // module now carries as well.
                var packPallet = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == ori.v_pallet_nbr);
                if (packPallet.pallet_status > 1 && Config.Profile == "seg")//仅seg项目当类型大于1为铁托盘
                {
                    // Posts the profile, the pallet number, the removed serial and the new
                    // module's status row to the WhOpen ReplaceModuleInPallet endpoint. Any Status
                    // other than "ok" throws with the returned message.
                    var api = new One.ApiClient(Config.WmsApiUrl);

                    var model =
                        new
                        {
                            env = Config.Profile,
                            palletNbr = ori.v_pallet_nbr,
                            serialofold = request.serial_original,
                            assemblystatus = assStatus,
                        };
                        
                    var result = api.Post("WhOpen", "ReplaceModuleInPallet", model);
                    if (result.Status != "ok")
                    {

                        throw new Exception("Update failed in WMS. [" + result.Message + "]");
                    }
                }
            });
        }
        /// <summary>
        /// 邮件标识码追溯查询
        /// </summary>
        /// <param name="org_serial"></param>
        /// <returns></returns>
        public List<pallets_module_replace> PalletsModuleReplace(string org_serial)
        {
            // Returns the replacement records for an original serial, ordered newest create_date
            // first.
            var packpallets = _palletsModuleReplaceRepository.GetReplacementsByOrigSerial(org_serial).OrderByDescending(S => S.create_date);
            if (packpallets == null)
            {
                return null;
            }
            return packpallets.ToList();
        }
    }
}
