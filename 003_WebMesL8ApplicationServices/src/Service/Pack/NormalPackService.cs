/*
 * Packs finished solar modules onto pallets and manages stacked pallet pairs, reading and writing
 * through the injected repositories and inline SQL whose text values go through SqlText.
 * DoPackPallet handles one serial at a time. It checks the module, finds or creates an open pallet
 * at the station whose rule string matches, adds the module and closes the pallet once it reaches
 * the requested count. DoGradingPack takes a whole batch under a named lock: it validates the
 * batch and work order, can consume materials from E-bin records, averages power, and creates a
 * pallet per graded group. SaveStackPallet records a pairing of two pallets and links them to each
 * other; StackApplyIn and StackPalletIsMix then read those pairings and the pallets' module
 * grades.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Apewer;
using Apewer.Source;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Application.Services.IService.Pack;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using System.Linq;

namespace WebMes_L8.Application.Services.Service.Pack
{
    /// <summary>
    /// Holds no state of its own beyond the injected dependencies, so each public method works only
    /// from its arguments and the database.
    /// </summary>
    public class NormalPackService : INormalPackService
    {
        /// <summary>
        /// Writes that must succeed or fail together are run inside its InTran callback; every
        /// failure inside such a callback is thrown as an exception so the remaining steps in it do
        /// not run.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<NormalPackService> _logger;

        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly INormalGearRepository _normalGearRepository;
        private readonly IWoSettingOptionRepository _woSettingOptionRepository;
        private readonly ICustomerRepository _customerRepository;
        private readonly IConfigFinalGradeRepository _configFinalGradeRepository;
        private readonly IConfigTransferWORepository _configTransferWORepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IIvRepository _ivRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IConfigMatAttrRepository _configMatAttrRepository;
        private readonly IAssemblyBasisRepository _assemblyBasisRepository;
        private readonly IConfigMatCellAttrLogRepository _configMatCellAttrLogRepository;
        private readonly IConfigMatCellAttrRepository _configMatCellAttrRepository;
        private readonly IWoPackConditionRepository _woPackConditionRepository;
        private readonly IConfigPackRuleRepository _configPackRuleRepository;
        private readonly ICfgProductRepository _cfgProductRepository;
        private readonly ISeqCtrlPalletRepository _seqCtrlPalletRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IProductSettingService _productSettingService;
        private readonly IWoAttributeDataRepository _woAttributeDataRepository;
        private readonly IWoAttributeOptionRepository _woAttributeOptionRepository;
        private readonly IRfidBurnLogRepository _rfidBurnLogRepository;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;

        /// <summary>
        /// Only stores each dependency; nothing is checked for null here, so a missing registration
        /// surfaces later at the first call that uses it.
        /// </summary>
        public NormalPackService(IUnitOfWork unitOfWork, ILogger<NormalPackService> logger, IPackPalletsRepository packPalletsRepository, IWorkOrderInfoRepository workOrderInfoRepository, INormalGearRepository normalGearRepository, IWoSettingOptionRepository woSettingOptionRepository, ICustomerRepository customerRepository, IConfigFinalGradeRepository configFinalGradeRepository, IConfigTransferWORepository configTransferWoRepository, IQcVisitRepository qcVisitRepository, IAssemblyStatusRepository assemblyStatusRepository, IIvRepository ivRepository, ICfgProcessRepository cfgProcessRepository, IWorkOrderRepository workOrderRepository, IConfigMatAttrRepository configMatAttrRepository, IAssemblyBasisRepository assemblyBasisRepository, IConfigMatCellAttrLogRepository configMatCellAttrLogRepository, IConfigMatCellAttrRepository configMatCellAttrRepository, IWoPackConditionRepository woPackConditionRepository, IConfigPackRuleRepository configPackRuleRepository, ICfgProductRepository cfgProductRepository, ISeqCtrlPalletRepository seqCtrlPalletRepository, ITraceWorkstationVisitRepository traceWorkstationVisitRepository, IDfShiftTypeRepository dfShiftTypeRepository, ITraceComponnetLotRepository traceComponnetLotRepository, IProductSettingService productSettingService,
        IWoAttributeOptionRepository woAttributeOptionRepository, IWoAttributeDataRepository woAttributeDataRepository,
        IRfidBurnLogRepository rfidBurnLogRepository, IConfigWorkStationRepository configWorkStationRepository)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _packPalletsRepository = packPalletsRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
            _normalGearRepository = normalGearRepository;
            _woSettingOptionRepository = woSettingOptionRepository;
            _customerRepository = customerRepository;
            _configFinalGradeRepository = configFinalGradeRepository;
            _configTransferWORepository = configTransferWoRepository;
            _qcVisitRepository = qcVisitRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _ivRepository = ivRepository;
            _cfgProcessRepository = cfgProcessRepository;
            _workOrderRepository = workOrderRepository;
            _configMatAttrRepository = configMatAttrRepository;
            _assemblyBasisRepository = assemblyBasisRepository;
            _configMatCellAttrLogRepository = configMatCellAttrLogRepository;
            _configMatCellAttrRepository = configMatCellAttrRepository;
            _woPackConditionRepository = woPackConditionRepository;
            _configPackRuleRepository = configPackRuleRepository;
            _cfgProductRepository = cfgProductRepository;
            _seqCtrlPalletRepository = seqCtrlPalletRepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _traceComponnetLotRepository = traceComponnetLotRepository;
            _productSettingService = productSettingService;
            _woAttributeOptionRepository = woAttributeOptionRepository;
            _woAttributeDataRepository = woAttributeDataRepository;
            _rfidBurnLogRepository = rfidBurnLogRepository;
            _configWorkStationRepository = configWorkStationRepository;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Brien
        /// becomes O''Brien. Null stays null, and string interpolation turns it into nothing, so
        /// the query then compares against ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the newest lot row (highest aiid) recorded for this serial and part type, or
        /// null when there is none; DoPackPallet calls it with "FRAME" and "GLASS" to compare part
        /// numbers.
        /// </summary>
        PartMode GetLot(string part_type, string serial_nbr)
        {
            string str = $@"SELECT top 1  part_nbr,supplier_code, lot_nbr 
                    FROM trace_componnet_lot a where a.serial_nbr='{SqlText(serial_nbr)}' and a.part_type='{SqlText(part_type)}' order by aiid desc";

            List<Object> value = _traceComponnetLotRepository.GetDataBySql(str);

            return new BaseService<PartMode>().ConvertDynamicToDto(value).FirstOrDefault();
        }

        /// <summary>
        /// Same source as GetLot but for every part type of the serial, newest first and capped at
        /// 99999 rows; an unknown serial gives an empty list.
        /// </summary>
        List<PartMode> GetSerialNbrLot(string serial_nbr)
        {
            string str = $@"SELECT top 99999  part_nbr,supplier_code, lot_nbr ,part_type
                    FROM trace_componnet_lot a where a.serial_nbr='{SqlText(serial_nbr)}'   order by aiid desc";

            List<Object> value = _traceComponnetLotRepository.GetDataBySql(str);

            return new BaseService<PartMode>().ConvertDynamicToDto(value);
        }

        /// <summary>
        /// Pallets in the 正在包装 status across all stations.
        /// </summary>
        public List<pack_pallets> GetUnClosePalletList()
        {
            return _packPalletsRepository.QueryList(it => it.pallet_status == (byte)PalletStatusEnum.正在包装);
        }

        // 查询指定产线的托盘
        public List<pack_pallets> GetUnClosePalletListById(string v_wksId)
        {
            // Same status filter as GetUnClosePalletList, narrowed to one station id.
            return _packPalletsRepository.QueryList(it => it.pallet_status == (byte)PalletStatusEnum.正在包装 && it.wks_id == v_wksId);
        }

        public List<assembly_status> GetSerialByPallet(string pallet)
        {
            // Every module row whose pallet_nbr equals the argument; an empty list when the pallet
            // has no modules.
            return _assemblyStatusRepository.QueryList(it => it.pallet_nbr == pallet);
        }

        /// <summary>
        /// Although it joins with a left join, the where clause on e drops rows without a pallet,
        /// so only work orders that have this pallet are returned. Grouping includes e.pallet_nbr,
        /// so fgQty is the sum of pallet_qty over rows of that one pallet number, not over the
        /// whole work order.
        /// </summary>
        public List<object> GetWorkOrderInfo(string pallet)
        {
            var sql = $@"SELECT a.workorder,a.workorder_type,a.customer,a.target_qty,a.warnning_qty,a.workorder_ex,a.good_product_grade,
                            sum(e.pallet_qty) fgQty,isnull(a.sale_order,'') sale_order,e.pallet_nbr
                            FROM wo_mfg a
                            left join pack_pallets e
                            on a.workorder=e.workorder
                            where e.pallet_nbr='{SqlText(pallet)}' group by a.workorder,a.workorder_type,a.customer,a.target_qty,a.warnning_qty,a.workorder_ex,a.good_product_grade,a.sale_order,e.pallet_nbr";
            return _workOrderRepository.GetBySQL(sql);
        }

        public List<Object> GetPalletInfoByNo(string pallet)
        {
            // Returns the pallet's own columns plus the sale order of its work order and the
            // family code of that order's product; either extra column is null when its join finds
            // nothing.
            var sql = $@"SELECT a.*,b.sale_order,c.family_code from mes_main.dbo.pack_pallets  a
                                    left join mes_main.dbo.wo_mfg b on b.workorder = a.workorder
                                    left join mes_main.dbo.config_products c on c.product_code = b.product_code
                                    where a.pallet_nbr='{SqlText(pallet)}'  ";
            return _packPalletsRepository.GetBySQL(sql);
        }

        /// <summary>
        /// Takes a serial number, not a work order: it finds the module's work order and returns
        /// one row per mark label configured for it, or a single row with null label columns if
        /// none is configured.
        /// </summary>
        public List<object> GetMarkeLabelByWorkOrder(string serialNbr)
        {
            var sql = $@"select a.serial_nbr,a.workorder,b.marklabel_id,b.marklabel_desc from 
                           mes_main.dbo.assembly_status a
                           left join mes_main.dbo.config_marklabels b
                           on b.workorder = a.workorder
                           where a.serial_nbr='{SqlText(serialNbr)}'";
            return _workOrderRepository.GetBySQL(sql);
        }

        /// <summary>
        /// Returns the gear name whose range contains pmax, or "" when the work order has no gear
        /// rows of the chosen type or none matches. packType 1 selects the normal gear rows, any
        /// other value the fall gear rows.
        /// </summary>
        private string GetSnPowerGrade(decimal? pmax, string workOrder, int packType)
        {
            string re = "";
            string sql = $@"SELECT top 1000 a.WorkOrder,a.Gear,a.Max,a.Min,a.Type,b.Value
                            FROM NormalGear a
                            left join WoSettingOption b on a.OptionId = b.Id
                            where a.WorkOrder = '{SqlText(workOrder)}'";

            if (packType == 1)
            {
                sql += "and a.Type = 'NormalPowerGear'";
            }
            else
            {
                sql += "and a.Type = 'FallPowerGear'";
            }

            var data = _normalGearRepository.GetBySQL(sql);
            if (!data.Any())
            {
                return re;
            }

            // Every row is checked; break only leaves the switch, so the loop keeps going and a
            // later matching row overwrites an earlier one. Rows whose Value is none of the three
            // interval forms are ignored. A null pmax makes each comparison false, so nothing
            // matches and "" comes back.
            foreach (dynamic item in data)
            {
                switch (item.Value as string)
                {
                    // Lower bound inclusive, upper exclusive. Example: Min 400, Max 405 matches
                    // pmax 400 and 404.9 but not 405.
                    case "≤Pmax<":
                        if (!(item.Max > pmax) || !(item.Min <= pmax)) continue;
                        re = item.Gear;
                        break;
                    // Lower bound exclusive, upper inclusive: with Min 400 and Max 405, pmax 405
                    // matches while 400 does not.
                    case "<Pmax≤":
                        if (!(item.Max >= pmax) || !(item.Min < pmax)) continue;
                        re = item.Gear;
                        break;
                    // Both bounds inclusive, so with Min 400 and Max 405 both ends match.
                    case "≤Pmax≤":
                        if (!(item.Max >= pmax) || !(item.Min <= pmax)) continue;

                        re = item.Gear;
                        break;
                }
            }

            return re;
        }

        // save stack pallet
        public string SaveStackPallet(string pallet1, string pallet2, string username, string areacode, string classname, string res)
        {
            string msg = "";

            // Loads the operator's nickname and the description of their active shift so the
            // record below can store them; username is trimmed here, so a null username throws.
            string str = $@"select a.username,a.nickname,a.shift_code,b.descriptions as shift_desc
                                    from mes_auth.dbo.df_user a
                                    left join mes_main.dbo.df_shift_type b on b.shift_type = a.shift_code and b.active_flag = 1 
                                    where a.username = '{SqlText(username.Trim())}'";
            List<dynamic> list = _packPalletsRepository.GetBySQL(str);
            if (list.Count == 0)
            {
                return "找不到用户信息";
            }


            // Only successful records (result_status 1) are checked, in either column and for
            // either pallet, so a pallet that is already in a successful pair is refused while
            // earlier failed attempts never block a retry.
            var sqlcheck = $@"select * from stack_pallet_record where (pallet1 = '{SqlText(pallet1)}' or pallet2 ='{SqlText(pallet1)}' or pallet1 = '{SqlText(pallet2)}' or pallet2 ='{SqlText(pallet2)}') and result_status=1";

            WebMes_L8.Infrastructure.Entity.L8.StackPalletRecord[] stackCheck = _packPalletsRepository.Query<StackPalletRecord>(sqlcheck, false);
            if (stackCheck.Count() > 0)
            {
                var info = stackCheck.FirstOrDefault();
                return "托盘【" + info.pallet1 + "】已经与托盘【" + info.pallet2 + "】叠托";
            }
            // A failed comparison is stored too, with status 0 and res as its message; success
            // stores status 1 with the fixed message "比对成功". wks_id is never assigned here, so the
            // insert writes it as an empty string.
            StackPalletRecord record = new StackPalletRecord
            {
                Key = TextUtility.Key(),
                Flag = 1L,
                operator_code = username,
                operator_name = list[0].nickname,
                shift_code = list[0].shift_code,
                shift_desc = list[0].shift_desc,
                area_code = areacode,
                result_status = (string.IsNullOrEmpty(res) ? 1 : 0),
                result_message = (string.IsNullOrEmpty(res) ? "比对成功" : res),
                pallet1 = pallet1,
                pallet2 = pallet2,
                class_name = classname,
                Created = DateTime.Now.Stamp(true),
            };

            // The same Created value fills both _created and _updated, so a fresh record starts as
            // not updated since creation.
            string sqlinsert = $@"insert into stack_pallet_record (_key,_flag,_created,_updated,pallet1,pallet2,area_code,wks_id,operator_code,operator_name,shift_code,shift_desc,class_name,result_status,result_message) 
VALUES('{record.Key}',1,{record.Created},{record.Created},N'{SqlText(record.pallet1)}',N'{SqlText(record.pallet2)}',N'{SqlText(record.area_code)}',N'{SqlText(record.wks_id)}',N'{SqlText(record.operator_code)}',N'{SqlText(record.operator_name)}' ,N'{SqlText(record.shift_code)}' ,N'{SqlText(record.shift_desc)}' ,N'{SqlText(record.class_name)}' ,{record.result_status} ,N'{SqlText(record.result_message)}')";

            IExecute ie = _packPalletsRepository.Execute(sqlinsert, false);
            if (!ie.Success)
            {
                return ie.Message;
            }

            // Only a successful comparison links the pallets: each pallet's stack_pallet_no is set
            // to the other's number, in one batch of two update statements.
            if (string.IsNullOrEmpty(res))
            {
                var sqlupdate = $@"update pack_pallets  set stack_pallet_no ='{SqlText(pallet1)}'  where pallet_nbr = '{SqlText(pallet2)}';
                             update pack_pallets  set stack_pallet_no ='{SqlText(pallet2)}'  where pallet_nbr = '{SqlText(pallet1)}';";
                IExecute swapResult = _packPalletsRepository.Execute(sqlupdate, false);
                if (!swapResult.Success)
                {
                    return swapResult.Message;
                }
            }

            return msg;
        }

        // stack apply in
        public ExecuteApplyStorageIn StackApplyIn()
        {
            ExecuteApplyStorageIn re = new ExecuteApplyStorageIn();
            // The text after -- on the first join line is an SQL comment, so b joins only on
            // pallet1 and c on pallet2, and both pallets must pass the status filter.
            var sql = $@"select a.*, d.descriptions from stack_pallet_record a 
                             left join pack_pallets b  on a.pallet1 = b.pallet_nbr--or a.pallet2 = b.pallet_nbr
                             left join pack_pallets c  on a.pallet2 = c.pallet_nbr
                             left join df_areas d  on d.area_code = a.area_code
                             where a.result_status = 1 
                             and c.pallet_status = 1 and b.pallet_status = 1";
            StackPalletApplyIn[] data = _packPalletsRepository.Query<StackPalletApplyIn>(sql, false);
            List<string> plst = new List<string>();
            // Collects every pallet number from every record once, in first-seen order; FindAll
            // never returns null, so the count check is what removes duplicates. Example: records
            // (P1,P2) and (P3,P1) give P1, P2, P3.
            foreach (var one in data)
            {
                var ret1 = plst.FindAll(s => s == one.pallet1);
                if (ret1 == null || ret1.Count == 0)
                {
                    plst.Add(one.pallet1);
                }
                var ret2 = plst.FindAll(s => s == one.pallet2);
                if (ret2 == null || ret2.Count == 0)
                {
                    plst.Add(one.pallet2);
                }
            }
            // Area, shift and area description come from the most recently created record only,
            // while the pallet list spans all records.
            var stack = data.OrderByDescending(s => s.Created).FirstOrDefault();
            if (stack == null)
                return null;
            else
            {
                re.workshopId = stack.area_code;
                // shift_code must be numeric text here; a non-numeric code throws FormatException,
                // while an empty one gives shift 0.
                re.Shift = !string.IsNullOrEmpty(stack.shift_code) ? Convert.ToInt32(stack.shift_code) : 0;
                re.Workshop = stack.descriptions;
                re.WorkStation = "叠托申请";
                re.PalletsList = plst.ToArray();

                return re;
            }
        }
        // stack pallet is same 
        public bool StackPalletIsMix(string pallet1, string pallet2)
        {
            var sql = $@"SELECT distinct d.power_grade,d.final_grade,d.current_grade from mes_main.dbo.pack_pallets  a
					left join mes_main.dbo.assembly_status d on a.pallet_nbr = d.pallet_nbr
                                    where a.pallet_nbr in ('{SqlText(pallet1)}','{SqlText(pallet2)}')";
            var data = _packPalletsRepository.GetBySQL(sql);
            if (data.Count > 1)
                return true;
            else
                return false;
        }
        // 正常包装：检查组件，按工单、功率档与等级找本机台未满的托盘（没有则新建），装入组件并记过站，装满即封托。
        public string DoPackPallet(PackPalletModel model, string user, out PackReturnModel data)
        {
            // data is assigned before any check so the out value is never null; on a failed check
            // it stays empty and the message is the return value.
            data = new PackReturnModel();
            var serial = model.SerialCode;
            // A module can be packed only if it exists, has status "G" and has no pallet yet; each
            // case returns its own message.
            var module = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serial);
            if (module == null)
                return Lang.KH2(130071L, "序列号：【{0}】，未生码", serial);
            if (module.serial_status != "G")
                return Lang.KH2(131602L, "组件序列号【{0}】当前状态为: 【{1}】, 不允许包装！", serial, module.serial_status);
            if (!string.IsNullOrEmpty(module.pallet_nbr))
                return Lang.KH2(132465L, "组件序列号【{0}】已包装, 托盘号为:【{1}】", serial, module.pallet_nbr);

            // ex_workorder, when set, overrides the module's own work order for the pallet and the
            // gear lookup; the module's own work order is kept on a new pallet as
            // workorder_original.
            var workorder = string.IsNullOrEmpty(module.ex_workorder) ? module.workorder : module.ex_workorder;
            var mfg = _workOrderRepository.QuerySingle(it => it.workorder == workorder);
            if (mfg == null)
                return Lang.KH2(130184L, "获取工单【{0}】信息失败", workorder);

            if (model.CheckProcess)
            {
                // The next step must be the station's own process: with process_idx 5, the code
                // configured at index 6 in the work order's process group has to equal
                // model.ProcessCode. A missing work order info row leaves the group empty, so no
                // step is found and the module is rejected.
                var wo = _workOrderInfoRepository.QuerySingle(it => it.workorder == workorder);
                var group = SqlText(wo?.ProcessGroupId);
                var sql = $@"SELECT d.process_code FROM config_process d where d.process_group_id = '{group}' and d.process_idx = {module.process_idx + 1}";
                var next = new BaseService<ConfigProcessMode>().ConvertDynamicToDto(_cfgProcessRepository.GetDataBySql(sql)).FirstOrDefault();
                if (next == null || string.IsNullOrEmpty(next.process_code))
                    return Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", serial);
                if (next.process_code != model.ProcessCode)
                    return Lang.KH2(131605L, "组件序列号【{0}】当前站点为: 【{1}】, 请检查!!!", serial, next.process_code);
            }
            if (model.CheckJBoxStatus && string.IsNullOrEmpty(module.jbox_status))
                return Lang.KH2(130229L, "序列号【{0}】接线盒图片数据不存在", serial);
            if (model.CheckNyResult && string.IsNullOrEmpty(module.ny_result))
                return Lang.KH2(130230L, "序列号【{0}】耐压数据不存在", serial);
            // Compares the part number of the newest FRAME lot with the expected code; a serial
            // with no FRAME lot gives null, which fails against any non-null code. The glass check
            // below works the same way with GLASS.
            if (model.CheckBorder && GetLot("FRAME", serial)?.part_nbr != model.BorderCode)
                return $"组件【{serial}】的边框与【{model.BorderCode}】不符";
            if (model.CheckGlasses && GetLot("GLASS", serial)?.part_nbr != model.GlassesCode)
                return $"组件【{serial}】的玻璃与【{model.GlassesCode}】不符";
            // Only requires that at least one pack condition row exists for the work order; the
            // rows themselves are not evaluated here.
            if (model.IsWoCondition && _woPackConditionRepository.GetWoPackCondition(workorder).Count == 0)
                return Lang.KH2(20947L, "包装条件未设置，请检查!!!");

            // Uses the first non-null pmax among the serial's I-V rows in the order the repository
            // returns them; with none, pmax is null and the gear lookup returns "", so the module
            // is rejected with the power message.
            var pmax = _ivRepository.QueryList(it => it.serial_nbr == serial).Select(it => it.pmax).FirstOrDefault(it => it != null);
            var powerGrade = GetSnPowerGrade(pmax, workorder, model.PackModel);
            if (string.IsNullOrEmpty(powerGrade))
                return $"组件【{serial}】功率不在设置范围，当前功率是:【{pmax}】";
            // Modules share a pallet only when this string matches exactly, so one pallet never
            // mixes work orders, gears or final grades. Example: work order WO1, gear 405, grade A
            // give "@工单号:WO1@功率档:405@组件等级:A".
            var rule = "@工单号:" + workorder + "@功率档:" + powerGrade + "@组件等级:" + module.final_grade;

            // Picks an open pallet at this station with the same rule and fewer than PackNum
            // modules; when none qualifies a new one is created inside the transaction.
            var pallet = _packPalletsRepository.QueryList(it => it.wks_id == model.WksId && it.pallet_status == (byte)PalletStatusEnum.正在包装 && it.packrule_string == rule)
                .FirstOrDefault(it => it.pallet_qty < model.PackNum);
            _unitOfWork.InTran(() =>
            {
                if (pallet == null)
                {
                    // Failed parses leave 0, so a gear name such as "405A" is stored as power
                    // grade 0 and a non-numeric shift as 0.
                    short.TryParse(powerGrade, out short grade);
                    byte.TryParse(model.ShiftType, out byte shift);
                    // A new pallet is inserted with quantity 0 and then incremented and updated
                    // below like an existing one, so with PackNum 1 it is sealed by the same call.
                    pallet = new pack_pallets
                    {
                        pallet_nbr = _seqCtrlPalletRepository.GetFgPalletNoNew(model.AreaCode, model.WksId, module.final_grade),
                        wks_id = model.WksId,
                        pallet_qty = 0,
                        pack_date = DateTime.Now,
                        product_code = mfg.product_code,
                        workorder = workorder,
                        workorder_original = module.workorder,
                        product_code_original = module.product_code,
                        mark_label = model.TemplateCode,
                        power_grade = grade,
                        current_grade = module.current_grade,
                        final_grade = module.final_grade,
                        packrule_string = rule,
                        shift_type = shift,
                        power_grade_group_id = mfg.power_grade_group_id,
                        mod_color = mfg.mod_color,
                        FullNumber = model.PackNum,
                        Operators = user,
                    };
                    if (!_packPalletsRepository.AddSingleBool(pallet))
                        throw new Exception("包装表插入失败!!");
                }
                // Reaching PackNum moves the pallet to 已封箱 with an end time, which takes it out of
                // the open-pallet query above. Example: PackNum 30, quantity 29 becomes 30 and the
                // pallet is sealed.
                pallet.pallet_qty += 1;
                if (pallet.pallet_qty >= model.PackNum)
                {
                    pallet.pallet_status = (byte)PalletStatusEnum.已封箱;
                    pallet.end_time = DateTime.Now;
                }
                if (!_packPalletsRepository.UpdateSingle(pallet))
                    throw new Exception(Lang.KH2(131552L, "更新托盘表失败,执行错误sql:【{0}】", pallet.pallet_nbr));

                // The module's pack_seq is the pallet count after this increment, so the third
                // module placed gets 3; its power grade is copied from the pallet, not recomputed.
                module.pallet_nbr = pallet.pallet_nbr;
                module.pack_seq = pallet.pallet_qty;
                module.pack_date = DateTime.Now;
                module.packrule_string = rule;
                module.power_grade = pallet.power_grade;
                module.last_update = DateTime.Now;
                if (!_assemblyStatusRepository.UpdateSingle(module))
                    throw new Exception(Lang.KH2(131551L, "更新组件表托盘数据失败,执行错误sql:【{0}】", serial));

                // Adds a station visit of type "P"; the shift comes from the pallet's stored shift
                // (0 when null), while ClassTime is derived from the current time and the shift
                // text in the model.
                var visit = new trace_workstation_visit
                {
                    serial_nbr = serial,
                    schedule_nbr = workorder,
                    wks_id = model.WksId,
                    wks_visit_date = DateTime.Now,
                    visit_type = "P",
                    shift_type = pallet.shift_type ?? 0,
                    Operator = user,
                    other_user = model.Operators,
                    ClassTime = _dfShiftTypeRepository.GetClassTime(DateTime.Now, model.ShiftType),
                    ProcessCode = model.ProcessCode,
                    ClassTypeName = model.ClassTypeName,
                };
                if (!_traceWorkstationVisitRepository.AddSingleBool(visit))
                    throw new Exception(Lang.KH2(130145L, "组件【{0}】过站记录插入失败", serial));
            });

            // Filled only after the transaction has finished; an exception thrown inside it leaves
            // this method, since nothing here catches it. An empty return string means success,
            // and Msg reports when the pallet has just become full.
            data.PalletInfo = pallet;
            data.PalletCount = pallet.pallet_qty;
            data.PalletFullCount = model.PackNum;
            data.SerialInfo = module;
            data.WorkOrderInfo = GetWorkOrderInfo(pallet.pallet_nbr);
            data.MarkLable = model.TemplateCode;
            data.Msg = pallet.pallet_status == (byte)PalletStatusEnum.已封箱 ? $"托盘【{pallet.pallet_nbr}】已满" : "";
            return "";
        }

        /// <summary>
        /// Packs a whole batch of serials onto new pallets and returns the last pallet created, or
        /// null when none was created. Every failed check is thrown as an exception rather than
        /// returned as text.
        /// </summary>
        public pack_pallets DoGradingPack(string[] serialNbr, string WksId, string palletNbr)
        {
            if (serialNbr == null || serialNbr.Length < 1) { throw new ArgumentNullException(nameof(serialNbr)); }

            // The station must exist and its process code must be "P100"; both failures throw the
            // same message.
            var wksInfo = _configWorkStationRepository.GetWorkStationUnique(WksId).FirstOrDefault();
            if (wksInfo.IsNull())
                throw new ArgumentException("Station number " + WksId + " doesn't exist");
            if (wksInfo.NotNull() && wksInfo.process_code != "P100")
                throw new ArgumentException("Station number " + WksId + " doesn't exist");

            int count = serialNbr.Length;
            var dict = new Dictionary<string, assembly_status>();
            // Each serial is a key mapped to null for now, which rejects empty entries and
            // duplicates with their index; the module rows are filled in after the lock is taken.
            for (int i = 0; i < count; ++i)
            {
                if (serialNbr[i].IsEmpty())
                { throw new ArgumentNullException($"Invalid item as index {i}"); }
                if (dict.ContainsKey(serialNbr[i]))
                { throw new ArgumentException($"Duplicated at index {i}"); }
                dict.Add(serialNbr[i], null);
            }

            // The whole body runs under a lock keyed by the fixed string "DoGradingPack", so calls
            // sharing this key are handled one after another and their pallet and material updates
            // do not interleave.
            return StringLocker.InLock("DoGradingPack", () =>
            {
                // 查系统参数
                string packMaterialUsage = _woSettingOptionRepository.GetValue("ISO_PACK_MATERIAL").Value.ToUpper();
                bool packMaterialUsageEnabled = (packMaterialUsage.IsEmpty() || packMaterialUsage == "Y" || packMaterialUsage == "1" || packMaterialUsage == "TRUE");
                string firPackInspectUsage = _woSettingOptionRepository.GetValue("FIR_PACK_INSPECT").Value.ToUpper();
                bool firPackInspectUsageEnabled = (firPackInspectUsage == "Y" || firPackInspectUsage == "1" || firPackInspectUsage == "TRUE");

                var blending = _assemblyStatusRepository.QueryBlendingList(serialNbr);
                // Rows returned for the batch replace the null placeholders; a serial the query
                // does not return keeps a null entry.
                blending.ForEach(r => dict[r.serial_nbr] = r);
                // All returned modules must share exactly one work order; none or several throw.
                var workOrderGroup = blending.Select(r => r.workorder).Distinct().ToArray();
                if (workOrderGroup.Length < 1) { throw new Exception("Work order is invalid"); }
                if (workOrderGroup.Length > 1) { throw new Exception("Work order is not same"); }

                var workorder = workOrderGroup[0];
                if (string.IsNullOrEmpty(workorder)) { throw new Exception($"Invalid work order '{workorder}'"); }
                var mfg = _workOrderRepository.QueryList(w => w.workorder == workorder).FirstOrDefault();
                if (mfg == null) throw new Exception("Work order is Exist");
                // A missing target becomes -1, which switches the quantity limit off; a missing
                // actual quantity counts as 0. Example: target 100, actual 95: a batch of 6 makes
                // 101 and throws, a batch of 5 passes.
                int? targetQty = mfg.target_qty;
                if (!targetQty.HasValue) { targetQty = -1; }
                var mfgQty = mfg.actual_qty;
                if (!mfgQty.HasValue) { mfgQty = 0; }

                if ((targetQty > 0) && ((mfgQty + count) > targetQty)) { throw new Exception($"Exceeded the quantity of work order"); }
                // A work order in status 4 is set back to 1 and a StatusValue attribute of "1" is
                // added; this happens before the remaining checks and outside the transaction used
                // later in this method.
                if (mfg.status == 4)
                {
                    WoAttributeData newData = new WoAttributeData();
                    newData.WorkOrder = mfg.workorder;
                    newData.AttrName = "StatusValue";
                    newData.Type = "Workorder";
                    newData.AttrValue = "1";
                    _woAttributeDataRepository.AddSingle(newData);

                    mfg.status = 1;
                    if (_workOrderRepository.UpdateSingle(mfg).Not())
                    {
                        throw new ArgumentNullException("Work order status update failure");
                    }
                }

                // Only the first serial of the batch is checked: its last inspection status must
                // be "P" or "L".
                if (firPackInspectUsageEnabled)
                {
                    string assemblyStatus = _ivRepository.GetLastStatus(serialNbr[0]);
                    if (assemblyStatus.IsEmpty())
                    {
                        throw new Exception($"{serialNbr[0]},PL1005 - Inspection Record Empty");
                    }
                    if (assemblyStatus != "P" && assemblyStatus != "L")
                    {
                        throw new Exception($"{serialNbr[0]},PL1009 - Not P Status");
                    }
                }
                // When grade options are configured, every serial must match one of them, i.e. the
                // matching rows must equal the batch size; with no options configured the check is
                // skipped.
                string[] mo_grade_options = _assemblyStatusRepository.QueryConfigGrade(serialNbr);
                if (mo_grade_options.Length > 0)
                {
                    if (_assemblyStatusRepository.QueryByGradeType(serialNbr, mo_grade_options).Length != count)
                    {
                        throw new Exception($"PL2007 - Not Good Enough For Pack");
                    }
                }

                if (packMaterialUsageEnabled)
                {
                    #region Check the materials before packing

                    // 确定E_Bin是否足够依赖于指定的托盘编号
                    if (palletNbr.IsEmpty().Not())
                    {
                        var packCondition = _woPackConditionRepository.GetWoPackCondition(workorder, serialNbr.Length);
                        if (packCondition != null)
                        {
                            // The needed part types are joined with a single quote between them
                            // and one more appended, e.g. parts A and B give "A'B'", which is the
                            // form handed to the E-bin query below.
                            string lstMatType = packCondition.Select(s => s.PartNeeded).Join("'") + "'";

                            foreach (var sn in serialNbr)
                            {
                                WoPackCondition matOne = null;
                                var packruleObject = _configPackRuleRepository.GetPackRuleObj(sn);
                                if (packruleObject == null) { throw new Exception($"Failed to get [config_pack_rule], check the work order parameter settings"); }
                                // E-bin records are fetched again for every serial, after the
                                // previous serial's consumption has been written; no record at all
                                // throws.
                                var countMat = _assemblyStatusRepository.QueryConfigEBinRecord(palletNbr, lstMatType, mo_grade_options);
                                if (countMat.Length < 1) { throw new Exception($"Serial {sn} not enough to insert"); }
                                foreach (var p in packruleObject)
                                {
                                    // Each rule's packrule must have at least two space-separated
                                    // words, and the second word must match exactly one pack
                                    // condition row by part type. Example: "STEP GLASS" looks for
                                    // the GLASS row. final_grade is required only when the serial
                                    // has more than one rule.
                                    var packrule = (string)p.packrule;
                                    var finalGrade = (string)p.final_grade;
                                    if (packrule.IsEmpty()) { throw new Exception("param [packrule] is empty"); }
                                    if (packruleObject.Length > 1)
                                    {
                                        if (finalGrade.IsEmpty()) { throw new Exception("param [final_grade] is empty"); }
                                    }

                                    var insertMsg = $"Serial {sn}, packrule [{packrule}]";
                                    var stepElements = packrule.Split(' ');
                                    if (stepElements.Length < 2) { throw new Exception($"{insertMsg}: " + "invalid config 'pack rule'"); }
                                    var filterRows = packCondition.Where(m => m.PartNeeded == stepElements[1]);
                                    if (filterRows.Count() != 1) { throw new Exception($"{insertMsg}: " + $"Statement {workorder}"); }
                                    //FIFO方式
                                    foreach (var st in countMat)
                                    {
                                        matOne = filterRows.FirstOrDefault();
                                        if ((int)st.fifo_nbr >= matOne.Qty)
                                        {
                                            // The record is marked used (1) only when its quantity
                                            // is exactly used up; in both cases a consumption log
                                            // row is written with the full Qty and the record's
                                            // lot and part number.
                                            _assemblyStatusRepository.SetEBinUsed(st.fifo_nbr - matOne.Qty == 0 ? 1 : 0, (long)st.aiid);// 消耗物料放入数据库

                                            _configMatCellAttrLogRepository.AddSingle(new config_mat_cell_attr_log//记录物料消耗记录
                                            {
                                                FG_Sn = sn,
                                                PartNeeded = matOne.PartNeeded,
                                                fifo = "1",
                                                usenumber = matOne.Qty,
                                                orderid = workorder,
                                                Pata = st.lot_nbr,
                                                rfidPn = st.part_nbr,
                                                Unit = "1",
                                                Nbr_On_Sacket = 1,
                                                stationid = WksId,
                                                technology = packruleObject[0].technology,
                                                template = packruleObject[0].template,
                                                Created = DateTime.Now
                                            });
                                            // Exact use-up removes the condition row; since
                                            // exactly one row was allowed, the list is then empty
                                            // and the loop stops. Example: fifo_nbr 4 and Qty 4
                                            // mark the record used.
                                            if (st.fifo_nbr - matOne.Qty == 0)
                                            {
                                                filterRows = filterRows.Except(new[] { matOne });
                                                if (filterRows.Count() > 0)
                                                {
                                                    matOne = filterRows.FirstOrDefault();
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // Partial use writes back the remainder: fifo_nbr 10
                                                // and Qty 4 leave 6 on the record, then the loop
                                                // stops.
                                                _configMatCellAttrRepository.UpdateSingle((long)st.aiid, (int)st.fifo_nbr - matOne.Qty);
                                                filterRows = filterRows.Except(new[] { matOne });
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
                #region the start of core logic
                var serial0 = serialNbr[0];
                // Module age comes from the first serial only and is written to every serial of
                // the batch, with null stored as 0.
                var moduleAge = (int?)(_assemblyStatusRepository.GetModuleAge(serial0) ?? 0);
                decimal? avgAbcPmax = null;
                string packType = "0";
                // Each serial's average pmax is written to its row and summed; a null average adds
                // 0 but still counts in the divisor below. Example: 400, 402 and null give 802 / 3
                // = 267.33 after rounding to two places.
                foreach (var sn in serialNbr)
                {
                    decimal? avgRowP = _assemblyStatusRepository.GetAvgPmax(sn);
                    avgAbcPmax = (avgAbcPmax ?? 0) + (avgRowP ?? 0);
                    if (_assemblyStatusRepository.UpdateAvgPmaxAndAge(sn, avgRowP, moduleAge) == false)
                    {
                        throw new Exception($"Serial {sn} failed to update the[assembly_status.avg_pmax, module_age]");
                    }
                }
                avgAbcPmax = ((avgAbcPmax ?? 0) / count).RoundTo(2);
                var moGradeOptions = _assemblyStatusRepository.QueryConfigGrade(serialNbr);
                // Counts serials per grade value. Example: grades 1, 1, 3 give {"1": 2, "3": 1}.
                var dictGrade = _assemblyStatusRepository.QueryByGradeType(serialNbr, moGradeOptions)
                    .GroupBy(r => r).Select(g => new { key = g.Key, cnt = g.Count() }).ToDictionary(k => k.key, v => v.cnt);
                var packRecord = _woPackConditionRepository.GetFGPackCondition(workorder);
                var modules = serialNbr.Select(sn => dict[sn]).ToArray();
                decimal? power = modules[0].power_original;
                var countNotMixed = _assemblyStatusRepository.QueryByGrade(serialNbr, "1", "1");

                // Each of 0, 3, F and R missing from the counts is added with 0 and overwrites
                // currentGrade, so it ends as the last missing key in that order, or "null" when
                // all four are present. The checks below can replace it.
                string currentGrade = "null";
                if (dictGrade.ContainsKey("0") == false)
                {
                    currentGrade = "0";
                    dictGrade.Add("0", 0);
                }
                if (dictGrade.ContainsKey("3") == false)
                {
                    currentGrade = "3";
                    dictGrade.Add("3", 0);
                }
                if (dictGrade.ContainsKey("F") == false)
                {
                    currentGrade = "F";
                    dictGrade.Add("F", 0);
                }
                if (dictGrade.ContainsKey("R") == false)
                {
                    currentGrade = "R";
                    dictGrade.Add("R", 0);
                }

                // "1" wins when the first count row from QueryByGrade with "1", "1" equals the
                // batch size; otherwise "0" is used when more than one grade has a positive count.
                // Example: counts {"2": 5} with a smaller first count stay at "R", the last
                // missing key.
                if (countNotMixed[0].cnt == count)
                {
                    currentGrade = "1";
                }
                else if (dictGrade.Count(it => it.Value > 0) > 1)
                {
                    currentGrade = "0";
                }

                WebMes_L8.Infrastructure.Entity.L8.pack_pallets pack_pallets = null;
                var custor = _customerRepository.QuerySingle(it => it.cust_id == mfg.customer);

                // The power used here is the first module's power_original; nothing is recorded
                // when it or the condition list is null.
                if (power != null && packRecord != null)
                {
                    for (int i = 0; i < packRecord.Count; i++)
                    {
                        var pakCord = packRecord[i];
                        // power_type is split on ';': the operators sit at positions 1 and 3 and
                        // the bounds at 2 and 4, and only ">=" and "<=" set a bound, otherwise
                        // -9999 and 9999 apply. The test is strict on both sides:
                        // "x;>=;400;<=;410" matches 405 but not 400.
                        var pmaxTypeList = pakCord.power_type.Split(';');
                        decimal pmaxRangeMin = -9999;
                        decimal pmaxRangeMax = 9999;
                        if (pmaxTypeList[1] == ">=")
                        {
                            pmaxRangeMin = decimal.Parse(pmaxTypeList[2]);
                        }
                        if (pmaxTypeList[3] == "<=")
                        {
                            pmaxRangeMax = decimal.Parse(pmaxTypeList[4]);
                        }
                        if (power > pmaxRangeMin && power < pmaxRangeMax)
                        {
                            // Every matching row with a condition id produces a record for the
                            // first serial: a file row with condition id 0 when the customer has
                            // no id, otherwise the condition record with the customer's group.
                            if (pakCord.condition_id != null)
                            {
                                if ((custor.cust_id == null))
                                {
                                    WebMes_L8.Infrastructure.Entity.L8.pack_condition_file pcf = new WebMes_L8.Infrastructure.Entity.L8.pack_condition_file();
                                    pcf.Key = global::System.Guid.NewGuid().ToString();
                                    pcf.condition_id = 0;
                                    pcf.serial_nbr = serial0;
                                    pcf.workorder = workorder;
                                    _assemblyStatusRepository.AddFGPmaxRecord(pcf);
                                }
                                else
                                {
                                    _qcVisitRepository.DoPackConditionRecord(pakCord.condition_id.ToString(), modules[0].serial_nbr, workorder, custor.customer_group);
                                }
                            }
                        }
                    }
                }
                // Products whose family entry has part type "SLP" use pack type "1" and the
                // averaged-power grading below; all others use "0" and the first module's own
                // values.
                var slpprod = _cfgProductRepository.QueryByCodeFamilyCode(mfg.product_code);
                packType = "0";
                var isSLP = false;
                if (slpprod != null)
                {
                    isSLP = slpprod.part_type == "SLP" ? true : false;
                }
                if (isSLP)
                {
                    packType = "1";
                }

                // One pallet number is drawn per grade among 1, 2, 3 and O with a positive count;
                // zero-count keys added earlier never create a pallet.
                foreach (var grade in new[] { "1", "2", "3", "O" })
                {
                    if (dictGrade.ContainsKey(grade))
                    {
                        var countGradeOption = dictGrade[grade];
                        if (countGradeOption > 0)
                        {
                            string pallet_nbr = _seqCtrlPalletRepository.GetFgPalletNoNew(wksInfo.area_code, wksInfo.wks_id, grade);
                            if (pallet_nbr.IsEmpty())
                            {
                                throw new Exception($"Failed to get pallet number by rule");
                            }

                            int powerGrade = 0;
                            string finalGrade = null;
                            if (isSLP)
                            {
                                // The grade comes from the averaged pmax; if none matches, the
                                // work order's StandardGear range is tried (Min inclusive, Max
                                // exclusive), then the gear approved for the product, whose range
                                // is exclusive on both ends. If all fail, finalGrade stays null or
                                // empty and is still written to the modules.
                                finalGrade = _normalGearRepository.GetSnPowerGrade(avgAbcPmax);
                                if (string.IsNullOrWhiteSpace(finalGrade))
                                {
                                    var standardGear = _normalGearRepository.QuerySingle(it => it.WorkOrder == workorder && it.Type == "StandardGear");
                                    if (standardGear == null)
                                    {
                                        throw new Exception("StandardGear Is Null");
                                    }
                                    if (avgAbcPmax < standardGear.Max && avgAbcPmax >= standardGear.Min)
                                    {
                                        finalGrade = standardGear.Gear;
                                    }
                                    else
                                    {
                                        var approvedGrade = _configFinalGradeRepository.CheckApproveBy(mfg.product_code);
                                        if (approvedGrade.NotNull())
                                        {
                                            var finalGradeData = _normalGearRepository.QuerySingle(it =>
                                                it.WorkOrder == workorder && it.Gear == approvedGrade.approve_by);
                                            if (finalGradeData == null)
                                            {
                                                throw new Exception("FinalGradeData Is Null");
                                            }
                                            if (avgAbcPmax > finalGradeData.Min &&
                                                avgAbcPmax < finalGradeData.Max)
                                            {
                                                finalGrade = approvedGrade.approve_by;
                                            }
                                        }
                                    }
                                }
                                power = avgAbcPmax;
                                // The average is truncated to an integer: 405.67 becomes power
                                // grade 405.
                                powerGrade = (int)avgAbcPmax; // 平均值
                            }
                            else
                            {
                                // Non-SLP batches take power and power grade from the first module
                                // only, with -1 when that grade is null; finalGrade stays null
                                // here.
                                power = modules[0].power_original;
                                powerGrade = modules[0].power_grade.GetValueOrDefault((short)-1); // 封前测试
                            }


                            #region create_pack_pallets
                            // Each value is the minimum over the batch; once a value is set a null
                            // from a later module is skipped, since comparing with null is false.
                            // Example: amperes 9.8, null, 9.7 give 9.7. Any of the four still null
                            // after the loop throws.
                            float? plt_ampere = modules[0].ampere;
                            decimal? plt_pmax = modules[0].power_original;
                            decimal? plt_vpm = modules[0].vpm;
                            decimal? plt_vmp = modules[0].voltage;

                            foreach (var module in modules)
                            {
                                if (plt_ampere == null)
                                {
                                    plt_ampere = module.ampere;
                                }
                                else
                                {
                                    if (plt_ampere > module.ampere)
                                    {
                                        plt_ampere = module.ampere;
                                    }
                                }

                                if (plt_pmax == null)
                                {
                                    plt_pmax = module.power_original;
                                }
                                else
                                {
                                    if (plt_pmax > module.power_original)
                                    {
                                        plt_pmax = module.power_original;
                                    }
                                }

                                if (plt_vpm == null)
                                {
                                    plt_vpm = module.vpm;
                                }
                                else
                                {
                                    if (plt_vpm > module.vpm)
                                    {
                                        plt_vpm = module.vpm;
                                    }
                                }

                                if (plt_vmp == null)
                                {
                                    plt_vmp = module.voltage;
                                }
                                else
                                {
                                    if (plt_vmp > module.voltage)
                                    {
                                        plt_vmp = module.voltage;
                                    }
                                }
                            }

                            if (plt_pmax == null || plt_ampere == null || plt_vpm == null || plt_vmp == null)
                            {
                                throw new Exception($"The I-V data of module is bad");
                            }

                            // pallet_qty and wo_qty hold the count of this grade, while
                            // pallet_cel_qty holds the whole batch size; Convert.ToByte throws
                            // OverflowException if the grade count exceeds 255.
                            pack_pallets = new WebMes_L8.Infrastructure.Entity.L8.pack_pallets
                            {
                                pallet_nbr = pallet_nbr,
                                wks_id = WksId,
                                site = mfg.site,
                                area_code = wksInfo.area_code,
                                prodline_id = mfg.prodline_id,
                                workorder = workorder, // pack pallet 的 workorder 可能被改变
                                wo_qty = Convert.ToInt32(countGradeOption),
                                pallet_qty = Convert.ToByte(countGradeOption),
                                pallet_cel_qty = (short)count,
                                pack_seq = 1,
                                operator_code = mfg.operator_id,
                                product_code = mfg.product_code,
                                product_name = mfg.product_name,
                                power = power,
                                power_range = powerGrade.ToString(),
                                power_below = null,
                                power_upper = null,
                                plt_description = null,
                                print_cnt = 0,
                                pallet_status = (byte)PalletStatusEnum.正在包装,
                                burn_in_date = null,
                                grade = grade == "A" ? "" : grade,
                                pack_type = packType,
                                cell_char = "150,-0.53,mono",
                                __createdOn = DateTime.Now,
                                __createdBy = "cs",
                                __editedOn = DateTime.Now,
                                __editedBy = "cs",
                                plt_ampere = plt_ampere,
                                plt_pmax = plt_pmax,
                                plt_vpm = plt_vpm,
                                plt_vmp = plt_vmp,
                            };
                            #endregion create_pack_pallets

                            #region assembly_status
                            // The pallet insert and the module updates share one transaction; each
                            // module is reloaded by serial and gets a pack_seq equal to its
                            // 1-based position in the request, e.g. the third serial gets 3.
                            _unitOfWork.InTran(() =>
                            {
                                _packPalletsRepository.AddSingle(pack_pallets);

                                foreach (var module in modules)
                                {
                                    assembly_status assemblyupdate = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == module.serial_nbr);
                                    assemblyupdate.last_update = DateTime.Now;
                                    assemblyupdate.pallet_nbr = pallet_nbr;
                                    assemblyupdate.pack_date = DateTime.Now;
                                    assemblyupdate.packrule_string = "";
                                    assemblyupdate.pack_seq = (byte)(Array.IndexOf(modules, module) + 1);
                                    assemblyupdate.current_grade = currentGrade;
                                    assemblyupdate.power_grade = (short)powerGrade;
                                    assemblyupdate.final_grade = finalGrade;

                                    // Any module that fails to update throws, which ends the
                                    // transaction callback with the remaining modules not updated.
                                    if (_assemblyStatusRepository.UpdateSingle(assemblyupdate).Not())
                                    {
                                        throw new Exception($"The module [{module.serial_nbr}] failed to update the data [assembly_status]");
                                    }
                                }
                            });
                            #endregion
                        }
                    }
                }

                #endregion the end of core logic

                // Null when no grade among 1, 2, 3 and O had a positive count; otherwise the
                // pallet built in the last iteration that ran.
                return pack_pallets;
            });
        }
    }
}
