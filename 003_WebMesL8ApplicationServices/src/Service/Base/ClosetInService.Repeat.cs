/*
 * Runs the container-stuffing (拼柜) workflow. It checks pallets against grouping rules, creates and
 * fills containers, swaps or removes pallets, ships or deletes containers, and records warehouse
 * receipt. Pallet and container state lives in the pack_pallets and pack_containers rows, which
 * are read through repositories or through hand-built SQL whose string values first pass through
 * EscapeSql. Warehousing gives a pallet the in-stock status and the InBound row that GetClosetRule
 * asks for. UpdateContainers and RemoveContainers move a container's count and seal flag up and
 * down, and DeliverGoods moves only a sealed container (status 1) to status 3. Methods that write
 * more than once wrap the writes in a _unitOfWork transaction and report failure as a non-empty
 * returned message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using WebMes_L8.Application.Services.Service.Base.DataModels;
using WebMes_L8.Domain.DataModels;
using WebMes_L8.Infrastructure.Dapper.SQLServer.CodeGens;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.Enum;
using Microsoft.AspNetCore.Http.Features;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// 拼柜
    /// </summary>
    public class ClosetInService: IClosetInService
    {
        /// <summary>
        /// Repository fields are set once in the constructor and never reassigned. The repository
        /// that runs a raw statement does not tell which table it touches:
        /// _packPalletsRepository.ExecuteSql also updates container_condition and inserts into
        /// closetIn_pallets_replace.
        /// </summary>
        private readonly IConfigPackRuleRepository _configPackRuleRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly ICustomerRepository _icustomerRepository;
        private readonly IIvRepository _ivRepository;
        private readonly IConfigWoGradeBindingPowerGradeRepository _configWoGradeBPowerGradeRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;
        private readonly IPalletsModuleReplaceRepository _palletsModuleReplaceRepository;
        private readonly IPackPalletsRepository _packPalletsRepository;
        /// <summary>
        /// Brackets multi-step writes with BeginTran, CommitTran and RollBackTran. Every method
        /// that begins a transaction also commits or rolls it back on each return path.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IPackContainerRepository _packContainerRepository;
        private readonly ISeqCtrlContainerOemRepository _seqCtrlContainerOemRepository;
        private readonly IClosetInPalletsReplaceRepository _closetInPalletsReplaceRepository;
        private readonly IConfigMarkLabelsRepository _configMarkLabelsRepository;
        private readonly IDeliverGoodsRepository _deliverGoodsRepository;
        private readonly IInBoundRepository _InBoundRepository;
        /// <summary>
        /// Used only by ReplaceContainerNbr; the other methods write their errors through the
        /// static Logger.Write instead.
        /// </summary>
        private ILogger<ClosetInService> _logger;


        /// <summary>
        /// Stores each injected dependency as it is and does no null checks, so a missing one shows
        /// up only when a method uses that field.
        /// </summary>
        public ClosetInService(ILogger<ClosetInService> logger, IUnitOfWork unitOfWork, IConfigPackRuleRepository configPackRuleRepository, IAssemblyStatusRepository assemblyStatusRepository, 
            ICfgProcessRepository cfgProcessRepository, IConfigWoGradeBindingPowerGradeRepository configWoGradeBPowerGradeRepository,
            IWorkOrderRepository workOrderRepository, ITraceComponnetLotRepository traceComponnetLotRepository, IPalletsModuleReplaceRepository palletsModuleReplaceRepository,
            ICustomerRepository icustomerRepository, IIvRepository  ivRepository, IPackPalletsRepository packPalletsRepository, IPackContainerRepository packContainerRepository, 
            ISeqCtrlContainerOemRepository seqCtrlContainerOemRepository, IClosetInPalletsReplaceRepository closetInPalletsReplaceRepository, IConfigMarkLabelsRepository configMarkLabelsRepository,
            IDeliverGoodsRepository deliverGoodsRepository, IInBoundRepository inBoundRepository)
        {
			this._unitOfWork = unitOfWork;
            this._logger = logger;
            this._configPackRuleRepository = configPackRuleRepository;
            this._assemblyStatusRepository = assemblyStatusRepository;
            this._cfgProcessRepository = cfgProcessRepository;
            this._configWoGradeBPowerGradeRepository = configWoGradeBPowerGradeRepository;
            this._workOrderRepository = workOrderRepository;
            this._traceComponnetLotRepository = traceComponnetLotRepository;
            this._palletsModuleReplaceRepository = palletsModuleReplaceRepository;
            this._icustomerRepository = icustomerRepository;
            this._ivRepository = ivRepository;
            this._packPalletsRepository = packPalletsRepository;
            this._packContainerRepository = packContainerRepository;
            this._seqCtrlContainerOemRepository = seqCtrlContainerOemRepository;
            this._closetInPalletsReplaceRepository = closetInPalletsReplaceRepository;
            this._configMarkLabelsRepository = configMarkLabelsRepository;
            this._deliverGoodsRepository = deliverGoodsRepository;
            this._InBoundRepository = inBoundRepository;
        }

        /// <summary>
        /// Inserts the rule row unchanged and passes back the repository's success flag.
        /// config_pack_rule rows are what GetList returns and what the PG001 lookups in
        /// SpellContainerList and SpellContainer read.
        /// </summary>
        public bool SetPackInfo(config_pack_rule model)
        {
            return _configPackRuleRepository.Insert(model);
        }

        /// <summary>
        /// 拼柜获取规则、返回的容器信息
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <param name="ruleString"></param>
        /// <param name="container_nbr"></param>
        /// <returns></returns>
        public ClosetInRuleResponse GetClosetRule(string palletNbr,string ruleString, string container_nbr)
        {
            // A non-empty ErrorMsg marks failure. On success the result carries the joined rule
            // text, the matching container number if one was found, and the pallet's grouping
            // fields.
            ClosetInRuleResponse result = new ClosetInRuleResponse();

            // Checks run in this order and stop at the first failure: the pallet exists, it has no
            // container yet, its pallet_status is not 0, and, outside the "talbenix" profile, at
            // least one InBound row exists for it.
            pack_pallets pallets = _packPalletsRepository.QueryList(s => s.pallet_nbr==palletNbr)?.FirstOrDefault();
            if (pallets == null)
            {
                result.ErrorMsg = Lang.KH2(60128, "托盘号【{0}】不存在",palletNbr);
                return result;
            }
            if (!string.IsNullOrEmpty(pallets.container_nbr))
            {
                result.ErrorMsg = Lang.KH2(60134, "该托盘号【{0}】已拼柜,无法再次拼柜!",palletNbr);
                return result;
            }

            if(pallets.pallet_status == 0)
            {
                result.ErrorMsg = Lang.KH2(60135, "该托盘号【{0}】还未封托,无法拼柜!", palletNbr);
                return result;
            }
            // Under the "talbenix" profile the InBound check is skipped, so there a pallet that
            // never went through Warehousing can still be matched to a container.
            if(Config.Profile != "talbenix")
            {
                if (_InBoundRepository.QueryList(s => s.PalletNbr == palletNbr).Count==0)
                {
                    result.ErrorMsg = Lang.KH2(60136, "该托盘号【{0}】还未入库,无法拼柜!", palletNbr);
                    return result;
                }
            }

            //拼装规则的SQL判断条件
            string sqlWhere = " and  product_code='" + EscapeSql(pallets.product_code) + "'";
            // closeRule and sqlWhere grow in step. For product "P1" with ruleString
            // "power_check,grade_check", power grade 450 and final grade "A", closeRule becomes
            // "P1@450@A@" and sqlWhere adds "and power_grade = '450' and final_grade = 'A'".
            string closeRule = pallets.product_code + "@";//条件分组字段集之后，根据@符分割，分割出规则条件，作为拼柜规则存储，以@符分割
            // ruleString is tested by substring, so any text containing a check name turns that
            // block on. The order of values in closeRule follows the order of these blocks, not
            // the order in ruleString.
            if (ruleString.Contains("power_check"))
            {
                closeRule += pallets.power_grade.ToString() + "@";
                // An empty pallet value matches containers whose column is NULL or '' rather than
                // testing equality with an empty literal.
                if (!string.IsNullOrEmpty(pallets.power_grade.ToString())){
                    sqlWhere += " and power_grade = '" + pallets.power_grade.ToString() + "'";
                }
                else
                {
                    sqlWhere +=" and (power_grade is null or power_grade ='')";
                }                
            }
            if (ruleString.Contains("grade_check"))
            {
                closeRule +=  pallets.final_grade + "@";
                if (!string.IsNullOrEmpty(pallets.final_grade))
                {
                    sqlWhere += " and final_grade = '" + EscapeSql(pallets.final_grade) + "'";
                }
                else
                {
                    sqlWhere += " and (final_grade is null or final_grade ='')";
                }
            }
            if (ruleString.Contains("current_check"))
            {
                closeRule += pallets.current_grade + "@";
                if (!string.IsNullOrEmpty(pallets.current_grade))
                {
                    sqlWhere += " and current_grade = '" + EscapeSql(pallets.current_grade) + "'";
                }
                else
                {
                    sqlWhere += " and (current_grade is null or current_grade ='')";
                }
            }
            if (ruleString.Contains("wo_check"))
            {
                closeRule += pallets.workorder + "@";
                if (!string.IsNullOrEmpty(pallets.workorder))
                {
                    sqlWhere += " and workorder = '" + EscapeSql(pallets.workorder) + "'";
                }
                else
                {
                    sqlWhere += " and (workorder is null or workorder ='')";
                }
            }
            if (ruleString.Contains("color_check"))
            {
                closeRule += pallets.mod_color + "@";
                if (!string.IsNullOrEmpty(pallets.mod_color))
                {
                    sqlWhere += " and mod_color = '" + EscapeSql(pallets.mod_color) + "'";
                }
                else
                {
                    sqlWhere += " and (mod_color is null or mod_color ='')";
                }
            }
            // TrimEnd removes every trailing '@', not just one. So "P1@450@@" (empty final grade)
            // becomes "P1@450", and empty values at the end drop out of the rule text.
            if (closeRule != "")//条件字段分组兼容删掉拼柜规则的最后一个分隔符
            {
                closeRule = closeRule.TrimEnd('@');
            }
            result.rules = closeRule;

            //查找是否有匹配的柜号
            if (string.IsNullOrEmpty(container_nbr))
            {
                // With no container number, any open container (status 0) with the same grouping
                // columns qualifies. With a number, only that container qualifies, and only if its
                // columns also match; otherwise no row comes back.
                sqlWhere += " and container_status=0 ";
            }
            else
            {
                sqlWhere += " and container_nbr='" + EscapeSql(container_nbr) + "' ";
            }
           
            // The 'where 1=1' lets every appended fragment start with " and" without a special
            // case for the first condition.
            string pcSql = " select * from [dbo].[pack_containers]  where 1=1 " + sqlWhere;
            // Several open containers can match, and there is no ORDER BY, so which one
            // FirstOrDefault takes depends on the order the database returns rows in.
            var pc_record = _packContainerRepository.GetPackContainer(pcSql).FirstOrDefault();
            // container_nbr stays unset when nothing matches. The caller then has no container to
            // use and can make one with CreatePackContainers.
            if (pc_record != null && pc_record.container_nbr != null)
            {
                result.container_nbr = pc_record.container_nbr;
            }

            // Only reachable with an explicit container number. Without one the filter already
            // required container_status=0, so any row found there has status 0.
            if (pc_record != null && pc_record.container_status != 0) //判断柜子是否已经封柜..
            {
                result.ErrorMsg = Lang.KH2(60137, "该柜号【{0}】已经封柜，请更换柜号！", pc_record.container_nbr);
                return result;
            }

            // Copies the pallet's grouping values so the caller can fill a new container's columns
            // with them.
            result.product_code = pallets.product_code;
            result.workorder = pallets.workorder;
            result.power_grade = pallets.power_grade;
            result.final_grade = pallets.final_grade;
            result.current_grade = pallets.current_grade;
            result.mod_color = pallets.mod_color;

            return result;
        }

        /// <summary>
        /// 生产柜号
        /// </summary>
        /// <param name="request"></param>
        /// <param name="containers"></param>
        public ClosetInRuleResponse CreatePackContainers(ClosetInMode request, pack_containers containers)
        {
            // The prefix string is used verbatim as the container number. The
            // seq_ctrl_container_oem row keyed by it marks the number as taken, and DeleteCabinet
            // deletes it again by the same value.
            ClosetInRuleResponse result = new ClosetInRuleResponse();
            string pre_suffix = request.v_prefix_string;
            // A prefix that already has a seq row is refused before anything is written.
            if (_seqCtrlContainerOemRepository.QueryList(s => s.pre_suffix == pre_suffix).Count > 0)
            {
                result.ErrorMsg = "柜号" + pre_suffix + "已存在，请更换";
                return result;
            }
            string NextContainerNbr = request.v_prefix_string;

            // The new seq row starts with seq_nbr 0, and nothing in this method increments it.
            seq_ctrl_container_oem oem = new seq_ctrl_container_oem
            {
                pre_suffix = pre_suffix,
                seq_nbr = 0,
            };
            if (!_seqCtrlContainerOemRepository.Saveable(oem))
            {
                result.ErrorMsg = "柜号生成记录表保存出错!!";
                return result;
            }

            result.container_nbr= NextContainerNbr;
            // Only the number, a pack_qty of 0 and the current pack_date are set here; all other
            // container columns keep what the caller put on the entity.
            containers.container_nbr = NextContainerNbr;
            containers.pack_qty = 0;
            containers.pack_date = DateTime.Now;
            if (!_packContainerRepository.Saveable(containers))
            {
                result.ErrorMsg = "柜号记录表保存出错!!";
                return result;
            }
            return result;
        }

        /// <summary>
        /// Puts a pallet into a container, adds one to the container's count and seals the
        /// container once it reaches its limit. An empty string means success; otherwise the text
        /// is the error.
        /// </summary>
        public string UpdateContainers(string palletNbr,string contNbr,int closedNum)
        {
            //托盘表修改柜号
            string updateSql = "update pack_pallets set container_nbr='" + EscapeSql(contNbr) + "' where pallet_nbr = '" + EscapeSql(palletNbr) + "'; ";
            // Exactly one pallet row must change. An unknown pallet number (0 rows) or a
            // duplicated one (more than one) both return the pallet-update error before the
            // container is touched.
            if (_packPalletsRepository.ExecuteSql(updateSql) != 1)
            {
                return "生码表修改失败!!";
            }
            
            //柜号表修改已经封柜的托盘数量
            var containerRecord = _packContainerRepository.QuerySingle(s => s.container_nbr == contNbr);
            // The container's own closed_num is the limit when it is above 0; closedNum from the
            // caller is used only when closed_num is 0.
            containerRecord.pack_qty += 1;
            containerRecord.pack_date=DateTime.Now;
            // Example: closed_num 0, closedNum 20, pack_qty 19. The count rises to 20, 20 >= 20
            // holds, and container_status becomes 1 (sealed), which GetClosetRule and DeliverGoods
            // then treat as closed.
            if ((containerRecord.closed_num > 0 && containerRecord.pack_qty >= containerRecord.closed_num)
                || (containerRecord.closed_num == 0 && containerRecord.pack_qty >= closedNum))
            {
                containerRecord.container_status = 1;//修改状态
            }

            if (!_packContainerRepository.UpdateSingle(containerRecord))
            {
                return "柜号表修改失败!!";
            }
            return "";
        }

        /// <summary>
        /// 更新柜子的条件表
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public string UpdateContainerCondation(container_condition conditions)
        {
            string strRet = "";

            //1.数据库查询是否包含这个对应的信息，如果没有则插入，如果有则更新
            string sql = "select * from container_condition where wks_id = '" + EscapeSql(conditions.wks_id) + "'";
            // Upsert keyed by wks_id: no existing row means insert, one or more rows means update
            // by wks_id.
            List<object> list = _packContainerRepository.GetBySQL(sql);

            if (list.IsNull() || list.Count == 0)
            {
                // Both timestamps pass through Lucid before the insert. The insert returns a
                // string, and a non-empty one is returned as the error.
                conditions.create_time = DateTime.Now.Lucid();
                conditions.last_updatetime = DateTime.Now.Lucid();
                strRet = _packContainerRepository.Insert<container_condition>(conditions);

                if (!strRet.IsEmpty())
                {
                    return strRet;
                }

            }
            else
            {
                conditions.last_updatetime = DateTime.Now.Lucid();
                // Rewrites every check column plus count, user_name and last_updatetime, but
                // leaves create_time alone. count goes into the SQL unquoted because it is a
                // number.
                string sqlUpdate = string.Format("update container_condition set wo_check = '{0}',color_check = '{1}',power_check='{2}',current_check='{3}',grade_check = '{4}',jobxlength_check='{5}',count={6},user_name='{7}',last_updatetime='{8}' where wks_id='{9}'",
                    EscapeSql(conditions.wo_check), EscapeSql(conditions.color_check), EscapeSql(conditions.power_check), EscapeSql(conditions.current_check), EscapeSql(conditions.grade_check), EscapeSql(conditions.jobxlength_check), conditions.count, EscapeSql(conditions.user_name), conditions.last_updatetime, EscapeSql(conditions.wks_id));
                // The update must touch exactly one row, so two rows sharing a wks_id make it
                // fail.
                if (_packPalletsRepository.ExecuteSql(sqlUpdate) != 1)
                {
                    return "拼柜条件表修改失败!!";
                }
            }

            return "";
        }

        /// <summary>
        /// 查找拼柜条件卡控表
        /// </summary>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        public List<object> getContainerCondation(string wks_id)
        {
            // Returns the raw container_condition rows for the workstation; the list is empty when
            // none exist.
            string sql = "select * from container_condition where wks_id = '" + EscapeSql(wks_id) + "'";
            List<object> list = _packContainerRepository.GetBySQL(sql).ToList();
            return list;
        }

        /// <summary>
        /// 获取未封柜的柜子及该柜号下的托盘信息
        /// </summary>
        /// <returns></returns>
        public ViewResponse GetInfoToView(string contNbr)
        {
            ViewResponse result = new ViewResponse();
            // The filter is != 1, so containers still being filled (0) and shipped ones (3, set by
            // DeliverGoods) are both listed. Both lists are sorted newest pack_date first.
            string sql1 = "select * from pack_containers where container_status !=1";
            List<object> list = _packContainerRepository.GetBySQL(sql1).OrderByDescending(s => s.pack_date).ToList();
            string sql2 = "select * from pack_pallets where container_nbr ='" + EscapeSql(contNbr) + "'";
            List<object> packlist = _packPalletsRepository.GetBySQL(sql2).OrderByDescending(s => s.pack_date).ToList();
            result.list = list;
            result.packlist = packlist;

            return result;
        }
        /// <summary>
        /// 检查替换用的原托盘号与新托盘号
        /// </summary>
        /// <param name="oldBarcode"></param>
        /// <param name="newBarcode"></param>
        /// <returns></returns>
        public ReplaceCheck CheckBarcode(string oldBarcode, string newBarcode)
        {
            // Checks run in order: both pallets exist, the old one is in a container, the new one
            // is not. Then the container itself must exist.
            ReplaceCheck result = new ReplaceCheck();
            pack_pallets oldCode = _packPalletsRepository.QueryList(s => s.pallet_nbr == oldBarcode)?.FirstOrDefault();
            pack_pallets newCode = _packPalletsRepository.QueryList(s => s.pallet_nbr == newBarcode)?.FirstOrDefault();
            if (oldCode == null)
            {
                result.ErrorMsg = Lang.KH2(20755, "未找原托盘号信息");
                return result;
            }
            if (newCode == null)
            {
                result.ErrorMsg = Lang.KH2(20756, "未找新托盘号信息");
                return result;
            }

            if (string.IsNullOrEmpty(oldCode.container_nbr))
            {
                result.ErrorMsg = Lang.KH2(20757, "原托盘号尚未入柜");
                return result;
            }
            if (!string.IsNullOrEmpty(newCode.container_nbr))
            {
                result.ErrorMsg = Lang.KH2(20758, "新托盘号已入柜!!,柜号:【{0}】",newCode.container_nbr);
                return result;
            }
            result.container_nbr = oldCode.container_nbr;
            //找柜号的数量
            pack_containers containers = _packContainerRepository.QuerySingle(s=>s.container_nbr == result.container_nbr);
            if (containers == null)
            {
                result.ErrorMsg = Lang.KH2(20759, "未找到柜号信息,柜号:【{0}】",oldCode.container_nbr);
                return result;
            }
            // The container's current pallet count goes back to the caller, which later passes it
            // as ReplaceContainerNbr's qty.
            result.qty = containers.pack_qty;

            return result;
        }

        /// <summary>
        /// 拼柜托盘替换
        /// </summary>
        /// <param name="oldBarcode"></param>
        /// <param name="newBarcode"></param>
        /// <returns></returns>
        public string ReplaceContainerNbr(string oldBarcode, string newBarcode, byte qty, string comments,string Operator)
        {
            // Expects CheckBarcode to have passed for the same pair, since neither pallet is
            // null-checked here. The container number moves from the old pallet to the new one in
            // memory before anything is saved.
            pack_pallets oldCode = _packPalletsRepository.QueryList(s => s.pallet_nbr == oldBarcode)?.FirstOrDefault();
            pack_pallets newCode = _packPalletsRepository.QueryList(s => s.pallet_nbr == newBarcode)?.FirstOrDefault();

            newCode.container_nbr = oldCode.container_nbr;
            newCode.pack_date = DateTime.Now;
            oldCode.container_nbr = null;

            // The audit row is built before the transaction opens, with the timestamp as
            // "yyyy-MM-dd HH:mm:ss" text and an empty machine_name.
            string insertSql= @"INSERT INTO [dbo].[closetIn_pallets_replace]([container_nbr], [ori_pallet_nbr], [new_pallet_nbr], [comments], [create_date], [operator], [machine_name]) 
                                     VALUES ('"+ EscapeSql(newCode.container_nbr) + "', '"+ EscapeSql(oldCode.pallet_nbr) + "', '"+ EscapeSql(newCode.pallet_nbr) + "', '" + EscapeSql(comments) + "', '"+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', '" + EscapeSql(Operator) + "', '')";
            _unitOfWork.BeginTran();
            try
            {
                //1.清空原托盘的柜号
                Boolean isOldUpSuccess = _packPalletsRepository.UpdateSingle(oldCode);
                //2.新托盘写入柜号
                Boolean isNewUpSuccess= _packPalletsRepository.UpdateSingle(newCode);
                Boolean isNewInsertSuccess = _packPalletsRepository.ExecuteSql(insertSql) > 0;

                //3.柜内只有一托时，按新托盘更新柜子信息
                Boolean isQtySuccess = true;
                // When the container holds only the pallet being replaced, its grouping columns
                // are copied from the new pallet. Later GetClosetRule matches, which query these
                // columns, then follow the new pallet.
                if (qty == 1)
                {
                    var pc_record = _packContainerRepository.QuerySingle(s => s.container_nbr == newCode.container_nbr);
                    pc_record.product_code = newCode.product_code;
                    pc_record.workorder = newCode.workorder;
                    pc_record.power_grade = newCode.power_grade;
                    pc_record.final_grade = newCode.final_grade;
                    pc_record.current_grade = newCode.current_grade;
                    pc_record.mod_color = newCode.mod_color;
                    pc_record.workorder_original = newCode.workorder_original;
                    isQtySuccess = _packContainerRepository.UpdateSingle(pc_record);
                }

                // Commits only if all four writes reported success. A false flag falls through to
                // the rollback below and returns "托盘替换失败"; an exception rolls back, is logged and
                // returns "拼柜替换失败".
                if (isOldUpSuccess && isNewUpSuccess && isQtySuccess && isNewInsertSuccess)
                {
                    _unitOfWork.CommitTran();
                    return "";
                }
            }
            catch (Exception error)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(error, $"{error.Message}--{error.StackTrace}");
                return "拼柜替换失败";
            }
            _unitOfWork.RollBackTran();
            return $"托盘替换失败";
        }

        public config_pack_rule GetList(string wksId)
        {
            // Gives the first rule row for the workstation, or null when there is none.
            return _configPackRuleRepository.GetList(wksId)?.FirstOrDefault();
        }

        public List<closetIn_pallets_replace> GetReplaceList()
        {
            // Every replacement record that has a container number, with no further filter.
            return _closetInPalletsReplaceRepository.QueryList(s => s.container_nbr != null);
        }

        public List<pack_containers> GetComtainerNotEnd()
        {
            // Containers whose status is anything other than 1, so both open and shipped ones.
            return _packContainerRepository.QueryList(s=>s.container_status !=1);
        }

        public List<pack_pallets> GetPackInfo(string container_nbr)
        {
            return _packPalletsRepository.QueryList(s => s.container_nbr == container_nbr);
        }

        public List<pack_containers> GetContainerInfo(string container_nbr)
        {
            return _packContainerRepository.QueryList(s => s.container_nbr == container_nbr);
        }

        /// <summary>
        /// 信息退回
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool RetureBack(string data)
        {
            // data must already be pallet numbers joined by "','", e.g. "A','B". It is split on
            // that separator, each part has its quotes doubled, and the parts are rejoined into in
            // ('A','B').
            _unitOfWork.BeginTran();
            try
            {
                string safeData = string.Join("','", data.Split("','").Select(s => EscapeSql(s)));
                string updateSql = "update mes_main.dbo.pack_pallets set pallet_status =1 where pallet_nbr in ('" + safeData + "')";
                int num=_packPalletsRepository.ExecuteSql(updateSql);
                // Commits only if the number of affected rows equals the number of parts. A
                // missing pallet or a repeated number in data makes the counts differ and rolls
                // everything back.
                if (data.Split("','").Count()==num)
                {
                    _unitOfWork.CommitTran();
                    return true;
                }

            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                return false;
            }
            _unitOfWork.RollBackTran();
            return false;
        }

        public List<pack_pallets> GetPackInfoList(string[] packs)
        {
            return _packPalletsRepository.GetPackPalletByCodeList(packs);
        }

        public pack_containers GetContainer(string container_nbr)
        {
            return _packContainerRepository.QueryList(s => s.container_nbr == container_nbr)?.FirstOrDefault();
        }

        public List<object> GetMarklabelsData(string name, string workorder)
        {
            // Active mark labels joined to the process whose code equals name. The workorder
            // filter is added only when workorder is non-null and non-empty.
            string sql = @"select marklabel_id,marklabel_desc,station_type,a.active_flag,b.descriptions station_type_desc
                        from dbo.config_marklabels a
                        left join dbo.df_processes b on a.station_type = b.process_code
                         where a.active_flag='1' and b.process_code = '" + EscapeSql(name) + "'";
            if (workorder.NotNull() && workorder.NotEmpty())
            {
                sql += "and a.workorder = '" + EscapeSql(workorder) + "'";
            }
            return _configMarkLabelsRepository.GetDataBySql(sql);
        }

        /// <summary>
        /// Takes a pallet out of its container and reduces the container's count. Returns "" on
        /// success or an error text otherwise; the two lookup failures return before any
        /// transaction begins.
        /// </summary>
        public string RemoveContainers(string palletNbr)
        {
            pack_pallets pallets = _packPalletsRepository.QueryList(s => s.pallet_nbr == palletNbr)?.FirstOrDefault();
            if (pallets == null)
            {
                return Lang.KH2(131524, "未找到该托盘号");
            }
            string contNbr = pallets.container_nbr;
            if (string.IsNullOrEmpty(contNbr))
            {
                return Lang.KH2(131525, "该托盘号尚未入柜");
            }
            // Each failure inside the transaction rolls back explicitly and returns its message,
            // so no partial change is committed.
            _unitOfWork.BeginTran();
            try
            {
                //托盘表修改柜号
                string updateSql = "update pack_pallets set container_nbr=null where pallet_nbr = '" + EscapeSql(palletNbr) + "'; ";
                if (_packPalletsRepository.ExecuteSql(updateSql) != 1)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131520, "生码表修改失败!!");
                }

                //柜号表修改已经封柜的托盘数量
                var containerRecord = _packContainerRepository.QuerySingle(s => s.container_nbr == contNbr);
                // Example: closed_num 20, pack_qty 20, status 1. The count drops to 19, 19 <= 20,
                // and status returns to 0, so the container can take pallets again.
                containerRecord.pack_qty -= 1;//封柜数量减1
                containerRecord.pack_date = DateTime.Now;

                if (containerRecord.pack_qty <= containerRecord.closed_num)//如果实际的拼柜数量 不大于 设置的数量， 那么修改状态为拼柜中，还可以拼柜。
                {
                    containerRecord.container_status = 0;//修改状态为0 拼柜
                }

                if (!_packContainerRepository.UpdateSingle(containerRecord))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131527, "柜号表修改失败!!");
                }


                //移除托盘集装箱时，托盘状态改回可拼柜。
                if (Config.Profile =="sytatia")
                {
                    // Only under the "sytatia" profile is the pallet's status set back to 已入库, the
                    // status SpellContainerList and SpellContainer require as 3 to accept it
                    // again.
                    pallets.pallet_status = (int)PalletStatus.已入库;
                    if (!_packPalletsRepository.UpdateSingle(pallets))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131528, "更新托盘状态失败。");
                    }
                }

                _unitOfWork.CommitTran();

            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                Logger.Write("RemoveContainers", ex.Message);
                // The exception's message becomes the return value, so callers see the raw error
                // text.
                return ex.Message;
            }


            return "";
        }

        public string DeliverGoods(DeliverGoodsModel model)
        {
            // Ships a sealed container: sets its status to 3 and adds a DeliverGoods record inside
            // one transaction. Returns "" on success.
            if (model == null)
            {
                return "缺少参数model";
            }
            if (string.IsNullOrEmpty(model.Container))
            {
                return "柜号检测为空，请输入柜号！";
            }
            //先检测当前柜号是否已经被封停
            var containerRecord = _packContainerRepository.QuerySingle(x => x.container_nbr == model.Container);
            if (containerRecord == null)
            {
                return "柜号:" + model.Container + "不存在";
            }
            // Status 3 means already shipped, and any status other than 1 (sealed) is refused. So
            // only a container that UpdateContainers or SpellContainerList closed can ship.
            if (containerRecord.container_status == 3)
            {
                return "柜号:" + model.Container + "已出库";
            }
            if (containerRecord.container_status != 1)
            {
                return "柜号:" + model.Container + "当前状态并不是封柜，无法出货";
            }
            _unitOfWork.BeginTran();
            try
            {
                // Failures are thrown instead of returned so that both writes share the single
                // rollback and message path in the catch.
                containerRecord.container_status = 3;//修改当前柜号的状态为出货
                if (!_packContainerRepository.UpdateSingle(containerRecord))
                {
                    throw new Exception("柜号：" + model.Container + " 的状态反写失败");
                }
                var deliver = new DeliverGoods() { containerNbr = model.Container, userName = model.UserName, deliverDate = DateTime.Now, customer = model.Customer };
                if (!_deliverGoodsRepository.AddSingleBool(deliver))
                {
                    throw new Exception("柜号：" + model.Container + " 出库记录写入失败");
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                Logger.Write("DeliverGoods", ex.Message);
                return ex.Message;
            }
            return "";
        }

        public string DeleteCabinet(DeliverGoodsModel model)
        {
            // Only status 3 blocks deletion, so open and sealed containers can both be deleted.
            // Note that model itself is not null-checked here, unlike DeliverGoods.
            if (string.IsNullOrEmpty(model.Container))
            {
                return "柜号检测为空，请输入柜号！";
            }
            //先检测当前柜号是否已经出库
            var containerRecord = _packContainerRepository.QuerySingle(x => x.container_nbr == model.Container);
            if (containerRecord == null)
            {
                return "柜号:" + model.Container + "不存在";
            }
            if (containerRecord.container_status == 3)
            {
                return "柜号:" + model.Container + "已出库";
            }
            _unitOfWork.BeginTran();
            try
            {
                //我先把柜号删除, 再把这个柜对应的托盘数据置空
                if (!_packContainerRepository.Delete(s => s.container_nbr == model.Container))
                {
                    throw new Exception("柜号：" + model.Container + " 的删除失败");
                }
                // Also removes the seq row keyed by the container number, the value
                // CreatePackContainers stores as pre_suffix. A failure throws and rolls back the
                // container delete too.
                if (!_seqCtrlContainerOemRepository.Delete(s => s.pre_suffix == model.Container))
                {
                    throw new Exception("柜号：" + model.Container + " 的删除失败");
                }

                // Pallets are detached by setting container_nbr to '' rather than NULL as
                // RemoveContainers does. The string.IsNullOrEmpty checks elsewhere treat both the
                // same. The affected row count is not checked.
                string sql = @"update mes_main.[dbo].[pack_pallets] set container_nbr='' where container_nbr='"+ EscapeSql(model.Container) + "'";
                _deliverGoodsRepository.ExecuteSql(sql);
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                Logger.Write("DeliverGoods", ex.Message);
                return ex.Message;
            }
            return "";
        }
        /// <summary>
        /// Records warehouse receipt. Only a pallet in status 1 is accepted. It then gets the 已入库
        /// status and an InBound row, and that row is what GetClosetRule requires outside the
        /// "talbenix" profile.
        /// </summary>
        public string Warehousing(WarehousingModel model)
        {
            if (model == null)
            {
                return "缺少参数model";
            }
            if (string.IsNullOrEmpty(model.PalletNbr))
            {
                return "托盘号检测为空，请输入托盘号！";
            }
            //先检测当前托盘是否已经封存
            var palletRecord = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == model.PalletNbr);
            if (palletRecord == null)
            {
                return "托盘号：" + model.PalletNbr + "不存在，请检查";
            }
            if (palletRecord.pallet_status!=1)
            {
                return "托盘当前状态为" + PalletStatusExternsions.Explain(palletRecord.pallet_status) + "，只有已封箱托盘才能入库！";
            }
            // The status change and the InBound row are committed together, so either both appear
            // or, on a thrown failure, neither does.
            _unitOfWork.BeginTran();
            try
            {
                palletRecord.pallet_status = (int)PalletStatus.已入库;//修改当前托盘的状态为已入库
                if (!_packPalletsRepository.UpdateSingle(palletRecord))
                {
                    throw new Exception("托盘号：" + model.PalletNbr + " 的状态反写失败");
                }
                var InBound = new InBound() { PalletNbr = model.PalletNbr , UserName = model.UserName ,CreateTime =DateTime.Now };
                if (!_InBoundRepository.Saveable(InBound))
                {
                    throw new Exception("托盘号：" + model.PalletNbr + " 入库记录写入失败");
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                Logger.Write("Warehousing", ex.Message);
                return ex.Message;
            }
            return "";
        }


        public object GetInboundInfo(string palletNbr)
        {
            // Passes the pallet number straight to the repository's detail query.
            return _packPalletsRepository.GetPalletDetail(palletNbr);
        }

        /// <summary>
        /// 拼入柜子
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SpellContainerList(ContainerInModel model,List<pack_pallets> filterPallets)
        {
            // filterPallets belongs to the caller and receives every pallet that passes, so the
            // caller can see them after the call. A null list is refused at once.
            if (filterPallets == null)
            {
                return "托盘号传参为空";
            }
            ContainerInModelValidator validator = new ContainerInModelValidator();
            ValidationResult validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                // Only the first validation error is returned.
                return validationResult?.Errors?.First()?.ErrorMessage;
            }

            List<pack_pallets> list = new List<pack_pallets>();
            // Splits the pallet text into unique, non-empty, trimmed codes; an empty or
            // whitespace-only input gives zero codes.
            string[] codes = ParseLines(model.PalletList);
            if (codes.Count() == 0)
            {
                return "检测到无效的托盘号";
            }
            //检测拼柜卡关是否有配置
            var configPackRul = _configPackRuleRepository.QuerySingle(it => it.wks_id == "PG001");
            // The rule row is looked up by the fixed id "PG001", whatever station the request
            // comes from.
            if (configPackRul == null)
            {
                return "未获取到拼柜卡关条件";
            }
            string RetText = "";//返回的错误信息拼接
            foreach (var item in codes)//先初步遍历所有输入进来的托盘号，查询托盘是否存在、是否处于可拼柜状态
            {
                //先检测当前托盘是否存在、是否可拼柜
                pack_pallets palletRecord = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == item);
                // Each rejected code adds one line to RetText and the loop moves on, so one bad
                // code does not stop the others.
                if (palletRecord == null)
                {
                    RetText += "托盘号："+item+"不存在\n";
                    continue;
                }
                // Only pallet_status 3 is accepted; any other status is named through
                // PalletStatusExternsions.Explain in the message.
                if (palletRecord.pallet_status != 3)
                {
                    RetText += "托盘号：" + item + "当前状态为" + PalletStatusExternsions.Explain(palletRecord.pallet_status) + "，无法拼柜\n";
                    continue;
                }
                list.Add(palletRecord);
            }
            // Stops with the collected reasons when every code was rejected.
            if (list.Count==0)
            {
                return "所有录入的托盘号均为无效托盘\n"+RetText;
            }
            //如果存在可拼柜的包，检测是否有相应柜子，有则添加到柜子里，没有则创建新柜子并添加
            //返回相应的错误信息

            //匹配卡关规则字段
            string pallRule = "";
            // checkNum is how many pallets this call may still add: the configured pack_qty for a
            // new container, or the remaining room for an existing one.
            int checkNum = 0;
            int spellState = 0;//拼柜状态：0是未拼结束，1是拼柜结束
            //第一种情况：待拼入的柜子不存在，则创建新柜子
            var container = _packContainerRepository.QuerySingle(x => x.container_nbr == model.ContainerNbr);
            // A new container takes its rule from the first valid pallet, so later pallets in the
            // same input must match that pallet.
            if (container == null)
            {
                var palletRecord = list.FirstOrDefault();
                //检测拼柜条件，生成规则
                if (configPackRul.check_product.Equals("Y"))
                {
                    pallRule += "@" + palletRecord.product_code;
                }
                if (configPackRul.check_wo.Equals("Y"))
                {
                    pallRule += "@" + palletRecord.workorder;
                }
                if (configPackRul.check_power.Equals("Y"))
                {
                    pallRule += $"@{palletRecord.power_grade}";
                }
                if (configPackRul.check_current.Equals("Y"))
                {
                    pallRule += $"@{palletRecord.current_grade}";
                }
                if (configPackRul.check_grade.Equals("Y"))
                {
                    pallRule += $"@{palletRecord.final_grade}";
                }
                // Each enabled check adds "@" and a value. With product and work-order checks on,
                // product "P1" and order "W7" give "@P1@W7"; with no checks on the rule is "@", so
                // every pallet matches.
                pallRule = string.IsNullOrEmpty(pallRule) ? "@" : pallRule;
                checkNum = configPackRul.pack_qty;
            }
            else//第二种情况：柜子已存在，以柜子的拼柜规则为准，之后返回要拼柜的柜子内的剩余拼柜数量用于判断拼柜是否结束
            {
                // An existing container keeps its stored packRule, and a missing rule counts as
                // "@". Example: closed_num 20 and pack_qty 17 give checkNum 3.
                pallRule = string.IsNullOrEmpty(container.packRule) ? "@" : container.packRule;

                checkNum = container.closed_num - container.pack_qty;
            }


            foreach (var palletRecord in list)//list是集合
            {
                //同理，检验每个托盘能否按规则拼入
                string newRule = "";
                if (configPackRul.check_product.Equals("Y"))
                {
                    newRule += "@" + palletRecord.product_code;
                }
                if (configPackRul.check_wo.Equals("Y"))
                {
                    newRule += "@" + palletRecord.workorder;
                }
                if (configPackRul.check_power.Equals("Y"))
                {
                    newRule += $"@{palletRecord.power_grade}";
                }
                if (configPackRul.check_current.Equals("Y"))
                {
                    newRule += $"@{palletRecord.current_grade}";
                }
                if (configPackRul.check_grade.Equals("Y"))
                {
                    newRule += $"@{palletRecord.final_grade}";
                }
                newRule = string.IsNullOrEmpty(newRule) ? "@" : newRule;

                // Each pallet's rule is built the same way and must equal pallRule exactly. A
                // pallet from another work order, for example, is listed in RetText and not added.
                if (newRule != pallRule)
                {
                    RetText += "托盘号：" + palletRecord.pallet_nbr + "不满足第一托的卡关条件，无法拼入\n";
                    continue;
                }
                filterPallets.Add(palletRecord);
            }
            // The count check includes anything the caller had already put in filterPallets.
            if (filterPallets.Count==0)
            {
                return "所有录入的托盘号均为无效托盘\n"+RetText;
            }

            // With checkNum 3: two pallets leave the container open (0), three close it (1), and
            // four are refused before any write with the remaining-capacity message.
            if (filterPallets.Count<checkNum)
            {
                spellState = 0;//当检测的托盘数量小于可拼柜的托盘数量，那么柜子状态便为0，未拼柜结束
            }else if(filterPallets.Count == checkNum)
            {
                spellState = 1;//当检测的托盘数量等于可拼柜的托盘数量，那么柜子状态便为1，已经拼柜结束
            }
            else
            {
                return $"柜号：{model.ContainerNbr}内所剩数量：{checkNum}小于有效托盘数量：{filterPallets.Count}。请减少你的输入托盘记录！";
            }
            _unitOfWork.BeginTran();
            try
            {
                if (container==null)//第一种情况：待拼入的柜子不存在，则创建新柜子
                {
                    // A new container is created with pack_qty 1 and closed_num taken from the
                    // rule row's pack_qty.
                    var packNum = 1;
                    var container_entity = new pack_containers
                    {
                        container_nbr = model.ContainerNbr,
                        pack_qty = (byte)packNum,
                        pack_date = DateTime.Now,
                        product_code = filterPallets.FirstOrDefault().product_code,
                        packRule = pallRule,
                        workorder = filterPallets.FirstOrDefault().workorder,

                        power_grade = filterPallets.FirstOrDefault().power_grade,
                        current_grade = filterPallets.FirstOrDefault().current_grade,
                        final_grade = filterPallets.FirstOrDefault().final_grade,

                        container_status = 0,
                        shift_type = 1,
                        Operator = model.UserName,
                        closed_num = configPackRul.pack_qty
                    };
                    if (!_packContainerRepository.AddSingleBool(container_entity))
                    {
                        throw new Exception("柜号：" + model.ContainerNbr + " 创建失败，请查看日志");
                    }
                }

                foreach (var palletRecord in filterPallets)
                {
                    //更新柜子托盘数量
                    _packContainerRepository.UpdateContainerStatus(model.ContainerNbr);
                    _packPalletsRepository.UpdatePalletStatus(palletRecord.pallet_nbr);
                }
                //更新柜子状态
                _packContainerRepository.UpdateContainerStatusEnd(model.ContainerNbr, spellState);
                _unitOfWork.CommitTran();
                // On success RetText is still returned. It is non-empty whenever some codes were
                // rejected, even though the accepted pallets were committed.
                return RetText;
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                Logger.Write("Warehousing", ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// 拼入柜子
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SpellContainer( ContainerSpliceModel model , out pack_pallets pallet)
        {
            // The out parameter is given a new empty pallet before any check, so it is assigned on
            // every return path, as C# requires.
            pallet = new pack_pallets();
            ContainerSpliceModelValidator validator = new ContainerSpliceModelValidator();
            ValidationResult validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            //检测拼柜卡关是否有配置
            var configPackRul = _configPackRuleRepository.QuerySingle(it => it.wks_id == "PG001");
            // Uses the same "PG001" rule row as SpellContainerList.
            if (configPackRul == null)
            {
                return "未获取到拼柜卡关条件";
            }
            //检测托盘是否存在
            var palletRecord = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == model.PalletNbr);
            if (palletRecord==null)
            {
                return "输入的托盘号："+model.PalletNbr+"不存在，请检查托盘号，拼柜失败";
            }
            // Only status 3 is accepted, as in SpellContainerList.
            if (palletRecord.pallet_status!=3)
            {
                return "托盘号：" + model.PalletNbr + "当前状态为" + PalletStatusExternsions.Explain(palletRecord.pallet_status) + "，拼柜失败";
            }
            string pallRule = "";//用于存储生成规则
            //检测拼柜条件
            if (configPackRul.check_product.Equals("Y"))
            {
                pallRule += "@" + palletRecord.product_code;
            }
            if (configPackRul.check_wo.Equals("Y"))
            {
                pallRule += "@" + palletRecord.workorder;
            }
            if (configPackRul.check_power.Equals("Y"))
            {
                pallRule += $"@{palletRecord.power_grade}";
            }
            if (configPackRul.check_current.Equals("Y"))
            {
                pallRule += $"@{palletRecord.current_grade}";
            }
            if (configPackRul.check_grade.Equals("Y"))
            {
                pallRule += $"@{palletRecord.final_grade}";
            }
            // The rule uses the same "@value" format as SpellContainerList, and "@" when no check
            // is enabled.
            pallRule= string.IsNullOrEmpty(pallRule) ?"@" : pallRule;

            //检测柜子状态
            var container = _packContainerRepository.QuerySingle(x => x.container_nbr == model.ContainerNbr);
            // An existing container's stored rule replaces the one built from the pallet.
            if (container != null)//如果存在柜子，以柜子的拼柜规则为准
            {
                pallRule = string.IsNullOrEmpty(container.packRule) ? "@" : container.packRule;
            }
            // Returns "" once every check passes; this method writes nothing.
            return "";
        }


        /// <summary>
        /// Splits on '\r' and '\n' separately, so "A\r\nB\nA" first gives "A", "", "B", "A". The
        /// empty piece and the repeated "A" are dropped, leaving ["A","B"] in first-seen order.
        /// </summary>
        private static string[] ParseLines(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new string[0];
            }

            // 拆分 & 修剪
            string[] pendingParse = text.Split(new char[] { '\r', '\n' });
            List<string> parsed = new List<string>(pendingParse.Length);
            foreach (string line in pendingParse)
            {
                string trimmed = line.ToTrim();
                if (!(trimmed.IsEmpty() || parsed.Contains(trimmed)))
                {
                    parsed.Add(trimmed);
                }
            }
            return parsed.ToArray();
        }

        private static string EscapeSql(object value)
        {
            // null stays null, so a concatenated literal becomes ''. Any other value is turned
            // into text with each single quote doubled, e.g. O'Neil becomes O''Neil, which keeps
            // it inside the surrounding quoted SQL literal.
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
