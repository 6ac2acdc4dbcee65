/*
 * Runs pallet-to-container consolidation for packed goods: it warehouses sealed pallets, checks
 * pallets against grouping rules, assigns them to container records, and keeps each container's
 * pallet count and status in step. A pallet normally moves from Warehousing (which sets it to
 * warehoused and writes an inbound row), through GetClosetRule plus UpdateContainers or through
 * SpellContainerList, into a container that becomes sealed when its count reaches its capacity;
 * DeliverGoods then moves a sealed container to status 3. Writes spanning several tables share the
 * IUnitOfWork transaction. Raw SQL is assembled with SqlText escaping. Most methods report failure
 * as a message string, where an empty string means success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// Holds no state of its own beyond the injected repositories and unit of work, so every call
    /// reads the current database rows.
    /// </summary>
    public class ClosetInService: IClosetInService
    {

        ILogger<ClosetInService> _logger;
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
        /// Shared transaction scope. Multi-step writes call BeginTran, then exactly one of
        /// CommitTran or RollBackTran on every exit path after it.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IPackContainerRepository _packContainerRepository;
        private readonly ISeqCtrlContainerOemRepository _seqCtrlContainerOemRepository;
        private readonly IClosetInPalletsReplaceRepository _closetInPalletsReplaceRepository;
        private readonly IConfigMarkLabelsRepository _configMarkLabelsRepository;
        private readonly IDeliverGoodsRepository _deliverGoodsRepository;
        private readonly IInBoundRepository _InBoundRepository;

        /// <summary>
        /// All dependencies arrive through constructor injection and are stored unchanged; none are
        /// checked for null here.
        /// </summary>
        public ClosetInService(ILogger<ClosetInService> logger,IUnitOfWork unitOfWork,IConfigPackRuleRepository configPackRuleRepository, 
            IAssemblyStatusRepository assemblyStatusRepository, ICfgProcessRepository cfgProcessRepository,
            IConfigWoGradeBindingPowerGradeRepository configWoGradeBPowerGradeRepository,
            IWorkOrderRepository workOrderRepository, ITraceComponnetLotRepository traceComponnetLotRepository,
            IPalletsModuleReplaceRepository palletsModuleReplaceRepository, ICustomerRepository icustomerRepository,
            IIvRepository ivRepository, IPackPalletsRepository packPalletsRepository,IPackContainerRepository packContainerRepository,
            ISeqCtrlContainerOemRepository seqCtrlContainerOemRepository, IClosetInPalletsReplaceRepository closetInPalletsReplaceRepository,
            IConfigMarkLabelsRepository configMarkLabelsRepository, IDeliverGoodsRepository deliverGoodsRepository, IInBoundRepository inBoundRepository)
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
            _ivRepository = ivRepository;
            _packPalletsRepository = packPalletsRepository;
            _packContainerRepository = packContainerRepository;
            _seqCtrlContainerOemRepository = seqCtrlContainerOemRepository;
            _closetInPalletsReplaceRepository = closetInPalletsReplaceRepository;
            _configMarkLabelsRepository = configMarkLabelsRepository;
            _deliverGoodsRepository = deliverGoodsRepository;
            _InBoundRepository = inBoundRepository;

        }
        /// <summary>
        /// 保存拼柜规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool SetPackInfo(config_pack_rule model)
        {
            // Forwards to the repository insert and returns its success flag; no validation or
            // duplicate check is done at this level.
            return _configPackRuleRepository.Insert(model);
        }


        /// <summary>
        /// 获取柜号信息
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        public ClosetInRuleResponse GetClosetRule(string palletNbr, string ruleString, string container_nbr)
        {
            // Any failure returns this response with ErrorMsg set and rules empty, so callers must
            // check ErrorMsg before using the other fields.
            ClosetInRuleResponse response = new ClosetInRuleResponse();
           
            // Only the first matching pallet row is used if several rows share the number.
            pack_pallets pallet = _packPalletsRepository.QueryList(s => s.pallet_nbr == palletNbr)?.FirstOrDefault();
            if (pallet == null)
            {
                response.ErrorMsg = Lang._("托盘号【{0}】不存在", palletNbr);
                return response;
            }
            // A pallet that already carries a container number has been consolidated, and it
            // cannot be placed in a second container.
            if (!string.IsNullOrEmpty(pallet.container_nbr))
            {
                response.ErrorMsg = Lang._("该托盘号【{0}】已拼柜,无法再次拼柜!", palletNbr);
                return response;
            }

            // Pallets still being packed are rejected. Any other status passes this check.
            if(pallet.pallet_status==(byte)PalletStatusEnum.正在包装)
            {
                response.ErrorMsg = Lang._("该托盘号【{0}】还未封托,无法拼柜!", palletNbr);
                return response;
            }
            // Under every profile except "talbenix", a pallet must have at least one inbound
            // record (written by Warehousing) before it can be consolidated.
            if (Config.Profile != "talbenix")
            {
                var b = _InBoundRepository.QueryList(s => s.PalletNbr == palletNbr);
                if (b.Count == 0)
                {
                    response.ErrorMsg = Lang._("该托盘号【{0}】还未入库,无法拼柜!", palletNbr);
                    return response;
                }
            }
            // Builds the SQL filter and the rule key in parallel, so a candidate container must
            // match the pallet on the same attributes that make up the key.
            string where = " and  product_code='" + SqlText(pallet.product_code)+"'";
            // Attributes are appended in a fixed order (power, grade, current, workorder, color),
            // whatever order the flags have in ruleString. The flags are detected by substring
            // match.
            string rule = pallet.product_code + "@";    //产品规则
            // When an attribute is empty, the filter matches containers whose column is null or
            // empty. Without that, an equality test against an empty string would not match null
            // columns.
            if (ruleString.Contains("power_check"))     //功率规则
            {
                rule = rule + pallet.power_grade.ToString() + "@";
                if (!string.IsNullOrEmpty(pallet.power_grade.ToString()))
                {
                    where = where + " and power_grade = '" + pallet.power_grade.ToString() + "'";
                }
                else
                {
                    where += " and (power_grade is null or power_grade ='')";
                }
            }
            if (ruleString.Contains("grade_check"))           //等级规则
            {
                rule = rule + pallet.final_grade + "@";
                if (!string.IsNullOrEmpty(pallet.final_grade))
                {
                    where = where + " and final_grade = '" + SqlText(pallet.final_grade) + "'";
                }
                else
                {
                    where += " and (final_grade is null or final_grade ='')";
                }
            }
            if (ruleString.Contains("current_check"))       //电流分档
            {
                rule = rule + pallet.current_grade + "@";
                if (!string.IsNullOrEmpty(pallet.current_grade))
                {
                    where = where + " and current_grade = '" + SqlText(pallet.current_grade) + "'";
                }
                else
                {
                    where += " and (current_grade is null or current_grade ='')";
                }
            }
            if (ruleString.Contains("wo_check"))    //软包工单
            {
                rule = rule + pallet.workorder + "@";
                if (!string.IsNullOrEmpty(pallet.workorder))
                {
                    where = where + " and workorder = '" + SqlText(pallet.workorder) + "'";
                }
                else
                {
                    where += " and (workorder is null or workorder ='')";
                }
            }
            if (ruleString.Contains("color_check"))          //色差
            {
                rule = rule + pallet.mod_color + "@";
                if (!string.IsNullOrEmpty(pallet.mod_color))
                {
                    where = where + " and mod_color = '" + SqlText(pallet.mod_color) + "'";
                }
                else
                {
                    where += " and (mod_color is null or mod_color ='')";
                }
            }
            // TrimEnd removes every trailing '@', not just one. For example, with power and grade
            // checked, product P1, power 400 and an empty grade, the key is "P1@400@@" before
            // trimming and "P1@400" after.
            if (rule != "")
            {
                rule = rule.TrimEnd('@');
            }
            response.rules = rule;

            // With no container number given, the query looks for an open container (status 0)
            // with matching attributes. With a number, that container is returned only if its
            // attributes also match. Otherwise nothing is found and no error is raised.
            if (string.IsNullOrEmpty(container_nbr))
            {
                where += " and container_status=0 ";
            }
            else {
                where = where + " and container_nbr='" + SqlText(container_nbr) + "' ";
            }
            // The where fragment begins with " and", so the leading "1=1" keeps the statement
            // valid whatever filters were added.
            string sql = " select * from [dbo].[pack_containers]  where 1=1 " +where;
            pack_containers containers = _packContainerRepository.GetPackContainer(sql).FirstOrDefault();
            // container_nbr is filled before the status check, so an error response for a non-open
            // container still names that container. A container is rejected here unless its status
            // is the consolidating state.
            if (containers != null && containers.container_nbr != null)
            {
                response.container_nbr = containers.container_nbr;
            }
            //父层级内容判断
            if (containers != null && containers.container_status != (int)ContainerStatusEnum.正在拼柜)
            {
                response.ErrorMsg = Lang._("该柜号【{0}】已经封柜，请更换柜号！", containers.container_nbr);
                return response;
            }

            // The pallet's attributes are returned so the caller can describe or create a
            // container for this rule.
            response.product_code = pallet.product_code;
            response.workorder = pallet.workorder;
            response.power_grade = pallet.power_grade;
            response.final_grade = pallet.final_grade;
            response.current_grade = pallet.current_grade;
            response.mod_color = pallet.mod_color;

            return response;

        }
        

        /// <summary>
        /// 参数配置入口
        /// </summary>
        /// <param name="request"></param>
        /// <param name="containers"></param>
        /// <returns></returns>
        public ClosetInRuleResponse CreatePackContainers(ClosetInMode request,pack_containers containers)
        {
            // The prefix string from the request becomes the container number itself and also the
            // key of the sequence row. DeleteCabinet later removes that row by the same value.
            ClosetInRuleResponse response = new ClosetInRuleResponse();
            //保存
            string presuffix = request.v_prefix_string;
            // An existing sequence row with this prefix counts as a duplicate container number,
            // and the method stops before writing anything.
            if (_seqCtrlContainerOemRepository.QueryList(s => s.pre_suffix == presuffix).Count != 0)
            {
                response.ErrorMsg = "柜号" + presuffix + "已存在，请更换";
                return response;
            }
            string value = request.v_prefix_string;
            seq_ctrl_container_oem seq_Ctrl_Container_Oem = new seq_ctrl_container_oem()
            {
                pre_suffix = presuffix,
                seq_nbr = 0
            };
           // The sequence row starts at seq_nbr 0.
           bool seqSaved = _seqCtrlContainerOemRepository.Saveable(seq_Ctrl_Container_Oem);
            if (!seqSaved)
            {
                response.ErrorMsg = "柜号生成记录表保存出错!!";
                return response;
            }


            // The caller's containers object is filled in and saved: its number is set to the
            // prefix, its count to zero, and its date to the current time. Any other fields keep
            // the values the caller gave.
            response.container_nbr = value;
            containers.container_nbr = value;
            containers.pack_qty = 0;            
            containers.pack_date = DateTime.Now;
  
            if (!_packContainerRepository.Saveable(containers))
            {
                response.ErrorMsg = "柜号记录表保存出错!!";
                return response;
            }
            return response;
        }
       
        
        /// <summary>
        /// 更新柜号表
        /// </summary>
        /// <param name="palletNbr">更新托盘号</param>
        /// <param name="contNbr">需要更新的柜号</param>
        /// <param name="closedNum">柜子要求装托的数目</param>
        /// <returns></returns>
        public string UpdateContainers(string palletNbr, string contNbr,int closedNum)
        {
            // Assigns the pallet to the container first. Exactly one pallet row must change; zero
            // or several rows count as failure, and the container is then left untouched.
            string sql = "update pack_pallets set container_nbr='" + SqlText(contNbr) + "' where pallet_nbr = '" + SqlText(palletNbr) + "'; ";
         
            int num = _packPalletsRepository.ExecuteSql(sql);
            // These updates run without a transaction, so a failure after this point leaves the
            // pallet assigned while the container count is unchanged.
            if (num != 1)
            {
                return "生码表修改失败!!";
            }
            

            // The container row is loaded and its count increased by one. The method expects the
            // container to exist.
            pack_containers pack_Containers = _packContainerRepository.QuerySingle(s => s.container_nbr == contNbr);

          
            pack_Containers.pack_qty +=1;
            pack_Containers.pack_date = DateTime.Now;
            // The container's own closed_num is the capacity when it is positive; otherwise the
            // caller's closedNum is used. For example, with closed_num 0, closedNum 20 and
            // pack_qty 19, adding this pallet makes 20 and the container becomes sealed.
            if ((pack_Containers.closed_num > 0 && pack_Containers.pack_qty>=pack_Containers.closed_num)||(pack_Containers.closed_num == 0 && pack_Containers.pack_qty >= closedNum))
            {
                pack_Containers.container_status = (byte)ContainerStatusEnum.已封柜;
            }
            if (!_packContainerRepository.UpdateSingle(pack_Containers))
            {
                return "柜号表修改失败!!";
            }

            return "";
        }
        /// <summary>
        /// Upserts the consolidation conditions for one workstation, keyed by wks_id: it inserts
        /// when no row exists and otherwise updates the flag columns, count, user and timestamp.
        /// </summary>
        public string UpdateContainerCondation(container_condition conditions)
        {
            string insertError = "";
            string sql = "select * from container_condition where wks_id = '" + SqlText(conditions.wks_id) + "'";
            var conditionRows = _packContainerRepository.GetBySQL(sql);
            // Insert returns an error message instead of a flag, and an empty message means the
            // insert succeeded.
            if (conditionRows.IsNull() || conditionRows.Count == 0)
            {
                conditions.create_time = DateTime.Now.Lucid(true, true, true, false);
                conditions.last_updatetime = DateTime.Now.Lucid(true, true, true, false);
                insertError = _packContainerRepository.Insert(conditions);
                if (!insertError.IsEmpty())
                {
                    return insertError;
                }

            }
            else
            {
                // The update is sent through the pallet repository's ExecuteSql, but it targets
                // container_condition. It must affect exactly one row, so duplicate rows for one
                // wks_id also make it fail.
                conditions.last_updatetime = DateTime.Now.Lucid(true, true, true, false);
                string update = string.Format("update container_condition set wo_check = '{0}'," +
                    "color_check = '{1}',power_check='{2}',current_check='{3}',grade_check = '{4}'," +
                    "jobxlength_check='{5}',count={6},user_name='{7}',last_updatetime='{8}' where wks_id='{9}'",
                    SqlText(Convert.ToString(conditions.wo_check)),SqlText(Convert.ToString(conditions.color_check)),SqlText(Convert.ToString(conditions.power_check)),
                    SqlText(Convert.ToString(conditions.current_check)),SqlText(Convert.ToString(conditions.grade_check)),SqlText(Convert.ToString(conditions.jobxlength_check)),
                    conditions.count,SqlText(conditions.user_name),conditions.last_updatetime,SqlText(conditions.wks_id));

                if (_packPalletsRepository.ExecuteSql(update) != 1)
                {
                    return "拼柜条件表修改失败!!";
                }
            }
            return "";
        }
        public List<object> getContainerCondation(string wks_id)
        {
            // Returns all condition rows for the workstation as untyped objects; an unknown wks_id
            // gives an empty list.
            string sql = "select * from container_condition where wks_id = '" + SqlText(wks_id) + "'";
            return _packContainerRepository.GetBySQL(sql).ToList() ;
        }
        /// <summary>
        /// 网页加载时渲染方法
        /// </summary>
        /// <returns></returns>
        public ViewResponse GetInfoToView(string contNbr)
        {
            ViewResponse response = new ViewResponse();
            // Lists every container whose status is not 1, together with the pallets of the
            // requested container.
            string sql = "select * from pack_containers where container_status !=1";
            // Both lists are sorted newest first by pack_date, read through dynamic access on the
            // untyped rows.
            var list = _packContainerRepository.GetBySQL(sql).OrderByDescending(s => ((dynamic)s).pack_date).ToList();
            sql = "select * from pack_pallets where container_nbr ='"+SqlText(contNbr)+"'";
            var packlist = _packPalletsRepository.GetBySQL(sql).OrderByDescending(s => ((dynamic)s).pack_date).ToList();
            return new ViewResponse { list = list,packlist= packlist };
        }

        /// <summary>
        /// 验证托盘号是否能够替换
        /// </summary>
        /// <param name="oldBarcode"></param>
        /// <param name="newBarcode"></param>
        public ReplaceCheck CheckBarcode(string oldBarcode, string newBarcode)
        {
            // Both pallets are loaded before any check, and then validated in order: old exists,
            // new exists, old is in a container, new is in none.
            ReplaceCheck check = new ReplaceCheck();
            pack_pallets oldPallet = _packPalletsRepository.QueryList(s => s.pallet_nbr == oldBarcode)?.FirstOrDefault();
            pack_pallets newPallet = _packPalletsRepository.QueryList(s => s.pallet_nbr == newBarcode)?.FirstOrDefault();
            if (oldPallet == null)
            {
                check.ErrorMsg = Lang._("未找原托盘号信息");
                return check;
            }

            if (newPallet == null)
            {
                check.ErrorMsg = Lang._("未找新托盘号信息");
                return check;
            }
            // A replacement needs the old pallet to sit in a container and the new pallet to be
            // free. The opposite states are rejected.
            if (string.IsNullOrEmpty(oldPallet.container_nbr))
            {
                check.ErrorMsg = Lang._("原托盘号尚未入柜");
                return check;
            }
            if (!string.IsNullOrEmpty(newPallet.container_nbr))
            {
                check.ErrorMsg = Lang._("新托盘号已入柜!!,柜号:【{0}】",newPallet.container_nbr);
                return check;
            }

            // container_nbr is set before the container lookup, so a failed lookup still reports
            // which number was searched.
            check.container_nbr = oldPallet.container_nbr;
            var containerInfo = _packContainerRepository.QuerySingle(s => s.container_nbr == check.container_nbr);
            if (containerInfo == null)
            {
                check.ErrorMsg = Lang._("未找到柜号信息,柜号:【{0}】", oldPallet.container_nbr);
                return check;
            }
            // qty is the container's current pallet count. ReplaceContainerNbr takes a qty
            // argument and copies the new pallet's attributes onto the container only when that
            // value is 1.
            check.qty = containerInfo.pack_qty;
            return check;
        }
        /// <summary>
        /// 拼柜卡关之后替换
        /// </summary>
        /// <param name="oldBarcode"></param>
        /// <param name="newBarcode"></param>
        /// <param name="qty"></param>
        /// <param name="comments"></param>
        /// <param name="Operator"></param>
        /// <returns></returns>
        public string ReplaceContainerNbr(string oldBarcode, string newBarcode,byte qty,string comments,string Operator)
        {
            // Moves the container number from the old pallet to the new one in memory. The old
            // pallet's number becomes null, so it returns to unconsolidated.
            pack_pallets oldcode = _packPalletsRepository.QueryList(s=>s.pallet_nbr==oldBarcode).FirstOrDefault();
            pack_pallets newcode = _packPalletsRepository.QueryList(s => s.pallet_nbr == newBarcode).FirstOrDefault();
            newcode.container_nbr = oldcode.container_nbr;
            newcode.pack_date = DateTime.Now;
            oldcode.container_nbr = null;

            // The audit row stores the container, both pallet numbers, comments, a
            // second-resolution timestamp and the operator, with an empty machine name.
            string sql = "INSERT INTO [dbo].[closetIn_pallets_replace]([container_nbr], [ori_pallet_nbr], [new_pallet_nbr], [comments], [create_date], [operator], [machine_name]) \r\n                                     VALUES ('"+SqlText(newcode.container_nbr)+"', '"+SqlText(oldcode.pallet_nbr)+"', '"+SqlText(newcode.pallet_nbr)+"', '"+SqlText(comments)+"', '"+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+"', '"+ SqlText(Operator) + "', '')";

            // The two pallet updates, the audit insert and the optional container update commit
            // together or not at all.
            _unitOfWork.BeginTran();
            try
            {
                bool oldSaved = _packPalletsRepository.UpdateSingle(oldcode);
                bool newSaved = _packPalletsRepository.UpdateSingle(newcode);
                bool replaceLogged = _packPalletsRepository.ExecuteSql(sql)>0;


                // When the container holds only this one pallet, the container's attributes are
                // replaced by the new pallet's, so rule checks on later pallets follow the new
                // pallet.
                bool containerSaved = true;
                //柜内仅一托时同步更新柜号信息
                if (qty == 1)
                {
                    var pack_container = _packContainerRepository.QuerySingle(s => s.container_nbr == newcode.container_nbr);


                    //可以修改该工单的相关信息
                    pack_container.product_code = newcode.product_code;
                    pack_container.workorder = newcode.workorder;
                    pack_container.power_grade = newcode.power_grade;
                    pack_container.final_grade = newcode.final_grade;
                    pack_container.current_grade = newcode.current_grade;
                    pack_container.mod_color = newcode.mod_color;
                    pack_container.workorder_original = newcode.workorder_original;
                   containerSaved = _packContainerRepository.UpdateSingle(pack_container);

                }


                // Commits only when all four writes report success. If any flag is false, control
                // falls past the try block to the rollback below.
                if (oldSaved && newSaved && containerSaved && replaceLogged)
                {
                    _unitOfWork.CommitTran();
                    return "";
                }
            }
            catch (Exception ex)
            {
                // An exception rolls back and returns a different message from the false-flag
                // path, so the two messages show which kind of failure happened.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return "拼柜替换失败";
            }

            _unitOfWork.RollBackTran();
            return "托盘替换失败";
                
            

        }
        /// <summary>
        /// 获取拼柜条件
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public config_pack_rule GetList(string wksId)
        {
            // Returns the first rule for the workstation, or null if there is none.
            return _configPackRuleRepository.GetList(wksId).FirstOrDefault();
        }

        /// <summary>
        /// 获取拼柜有替换记录的数据
        /// </summary>
        /// <returns></returns>
        public List<closetIn_pallets_replace> GetReplaceList()
        {
            // Returns only replacement records that carry a container number.
            return _closetInPalletsReplaceRepository.QueryList(s=>s.container_nbr!=null);
        }

        /// <summary>
        /// 查询未封柜的柜号信息
        /// </summary>
        /// <returns></returns>
        public List<pack_containers> GetComtainerNotEnd()
        {
            // Includes every container not in the sealed state, so both open and shipped (status
            // 3) containers are returned.
            return _packContainerRepository.QueryList(s => s.container_status != (int)ContainerStatusEnum.已封柜);
        }

        /// <summary>
        /// 拼柜信息
        /// </summary>
        /// <param name="container_nbr"></param>
        /// <returns></returns>
        public List<pack_pallets> GetPackInfo(string container_nbr)
        {
            return _packPalletsRepository.QueryList(s => s.container_nbr == container_nbr);
        }

        /// <summary>
        /// 柜号详细信息
        /// </summary>
        /// <param name="container_nbr"></param>
        /// <returns></returns>
        public List<pack_containers> GetContainerInfo(string container_nbr)
        {
            return _packContainerRepository.QueryList(s => s.container_nbr == container_nbr);
        }
        /// <summary>
        /// 返回拼柜
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool RetureBack(string data)
        {
            // Sets pallet_status to 1 for every listed pallet in one transaction.
            _unitOfWork.BeginTran();
            try
            {
                // data is expected as pallet numbers joined by "','", for example "P1','P2". The
                // pieces are split, escaped one by one and rejoined inside the IN list. The
                // statement names the mes_main database explicitly.
                string sql = "update mes_main.dbo.pack_pallets set pallet_status =1 where pallet_nbr in ('" + string.Join("','", data.Split("','").Select(s => SqlText(s))) + "')";
                int num = _packPalletsRepository.ExecuteSql(sql);
                // Commits only when the number of updated rows equals the number of pieces. For
                // example, "P1','P1" gives 2 pieces but updates 1 row, so it rolls back and
                // returns false.
                if (data.Split("','").Count() == num)
                {
                    _unitOfWork.CommitTran();
                    return true;
                }
                _unitOfWork.RollBackTran();
                
            }
            catch (Exception ) 
            {

                _unitOfWork.RollBackTran();
            }
            return false;
            

           

        }
        /// <summary>
        /// 获取托盘信息
        /// </summary>
        /// <param name="packs"></param>
        /// <returns></returns>
        public List<pack_pallets> GetPackInfoList(string[] packs)
        {
            // The whole lookup is delegated to the repository, which receives the array unchanged.
            return _packPalletsRepository.GetPackPalletByCodeList(packs);
          


        }
        /// <summary>
        /// 获取柜子信息
        /// </summary>
        /// <param name="container_nbr"></param>
        /// <returns></returns>
        public pack_containers GetContainer(string container_nbr)
        {

            // Returns the first container with this number, or null.
            return _packContainerRepository.QueryList(s => s.container_nbr == container_nbr).FirstOrDefault();
        }
        /// <summary>
        /// 获取标签信息
        /// </summary>
        /// <returns></returns>
        public List<object> GetMarklabelsData(string name,string workorder)
        {
            // Active labels are joined to their process description and filtered by process code;
            // the workorder condition is appended only when a workorder is given.
            var sql = @"select marklabel_id,marklabel_desc,station_type,a.active_flag,b.descriptions station_type_desc
                        from dbo.config_marklabels a
                        left join dbo.df_processes b on a.station_type = b.process_code
                         where a.active_flag='1' and b.process_code = '" + SqlText(name) + "'";
            if (workorder.NotNull() && workorder.NotEmpty())
            {
                sql += "and a.workorder = '" + SqlText(workorder) + "'";
            }
            return _configMarkLabelsRepository.GetDataBySql(sql);

           


        }


        /// <summary>
        /// 拆外箱
        /// </summary>
        /// <param name="palletNbr">托盘号</param>
        /// <returns></returns>
        public string RemoveContainers(string palletNbr)
        {
            // Takes one pallet out of its container. It checks first, outside the transaction,
            // that the pallet exists and is assigned to a container.
            pack_pallets palletsInfo = _packPalletsRepository.QueryList(s => s.pallet_nbr == palletNbr)?.FirstOrDefault();
            if (palletsInfo == null)
            {
                return Lang._("未找到该托盘号");
            }
            string contNbr = palletsInfo.container_nbr;
            if (string.IsNullOrEmpty(contNbr))
            {
                return Lang._("该托盘号尚未入柜");
            }
            // The pallet update, the container update and, under one profile, a status change
            // commit together. Each failure rolls back before returning its message.
            _unitOfWork.BeginTran();
            try
            {
                // Clears the pallet's container number to null, unlike DeleteCabinet, which sets
                // it to an empty string.
                string sql = "update pack_pallets set container_nbr=null where pallet_nbr = '" + SqlText(palletNbr) + "'; ";

                int num = _packPalletsRepository.ExecuteSql(sql);
                if (num != 1)
                {
                    _unitOfWork.RollBackTran();
                    return Lang._("生码表修改失败!!");
                }


                // Loads the container, lowers its count by one and reopens it when the count is at
                // or below closed_num. For example, with closed_num 20 and pack_qty 20, the count
                // becomes 19 and the container goes back to consolidating.
                pack_containers pack_Containers = _packContainerRepository.QuerySingle(s => s.container_nbr == contNbr);
                pack_Containers.pack_qty -= 1;
                pack_Containers.pack_date = DateTime.Now;
                if (pack_Containers.pack_qty <= pack_Containers.closed_num)
                {
                    pack_Containers.container_status = (byte)ContainerStatusEnum.正在拼柜;
                }
                if (!_packContainerRepository.UpdateSingle(pack_Containers))
                {
                    _unitOfWork.RollBackTran();
                    return Lang._("柜号表修改失败!!");
                }

                // Only under the "sytatia" profile is the removed pallet put back to warehoused,
                // so it can pass the status check in SpellContainerList again.
                if (Config.Profile == "sytatia")
                {
                    palletsInfo.pallet_status = (byte)PalletStatusEnum.已入库;
                    if (!_packPalletsRepository.UpdateSingle(palletsInfo))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang._("更新托盘状态失败。");
                    }
                }

                _unitOfWork.CommitTran();

            }
            catch (Exception ex)
            {
                // On an exception the raw exception message is returned, not a fixed text.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return ex.Message;

            }
            return "";
        }

        public string DeliverGoods(DeliverGoodsModel model)
        {
            // Runs the checks in order: model, container number, existence, already shipped
            // (status 3), then sealed. The shipped case therefore gets its own message before the
            // general not-sealed message.
            if (model == null) return "缺少参数model";
            if (string.IsNullOrEmpty(model.Container)) return "柜号检测为空，请输入柜号！";

            pack_containers containers = _packContainerRepository.QuerySingle(x=>x.container_nbr==model.Container);
            if (containers == null) return "柜号:" + model.Container + "不存在";
            if (containers.container_status == 3) return "柜号:" + model.Container + "已出库";
            if (containers.container_status != (int)ContainerStatusEnum.已封柜) return "柜号:" + model.Container + "当前状态并不是封柜，无法出货";

            // The status change to 3 and the delivery record are committed together. Each write
            // failure throws, so it reaches the single rollback in the catch block.
            _unitOfWork.BeginTran();
            try
            {
                containers.container_status = 3;
                if(!_packContainerRepository.UpdateSingle(containers))
                {
                    throw new Exception("柜号："+ model.Container + " 的状态反写失败");
                }

                // The delivery record stores the container, user, customer and current time.
                DeliverGoods deliverGoods = new DeliverGoods()
                {
                    containerNbr=model.Container,
                    userName=model.UserName,
                    deliverDate=DateTime.Now,
                    customer=model.Customer
                };
                if (!_deliverGoodsRepository.AddSingleBool(deliverGoods))
                {
                    throw new Exception("柜号：" + model.Container + " 出库记录写入失败");
                }

                _unitOfWork.CommitTran();

            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                Apewer.Logger.Write("DeliverGoods", e.Message);
                return e.Message;

            }

            return "";
        }

        public string DeleteCabinet(DeliverGoodsModel model)
        {
            // Deletes a container that has not shipped. Containers in any other status, including
            // sealed, may be deleted.
            if (string.IsNullOrEmpty(model.Container)) return "柜号检测为空，请输入柜号！";
            pack_containers containers = _packContainerRepository.QuerySingle(x=>x.container_nbr==model.Container);
            if (containers == null) return "柜号:" + model.Container + "不存在";
            if (containers.container_status == 3) return "柜号:" + model.Container + "已出库";
            _unitOfWork.BeginTran();
            try
            {
                // The sequence row is deleted by the container number, because
                // CreatePackContainers used the same string as both the container number and the
                // sequence key. A container made elsewhere with no sequence row makes this delete
                // fail and roll back.
                if(!_packContainerRepository.Delete(s=>s.container_nbr==model.Container))
                {
                    throw new Exception("柜号：" + model.Container + " 的删除失败");
                }
                if (!_seqCtrlContainerOemRepository.Delete(s => s.pre_suffix == model.Container))
                {
                    throw new Exception("柜号：" + model.Container + " 的删除失败");
                }
                

                // Pallets in the deleted container get an empty container number. The affected-row
                // count is not checked, so a container with no pallets still commits.
                string sql = "update mes_main.[dbo].[pack_pallets] set container_nbr='' where container_nbr='"+SqlText(model.Container)+"'";
                _deliverGoodsRepository.ExecuteSql(sql);
                
                _unitOfWork.CommitTran();

            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                Apewer.Logger.Write("DeliverGoods", e.Message);
                return e.Message;

            }

            return "";
        }

        public string Warehousing(WarehousingModel model)
        {
            if (model == null) return "缺少参数model";
            // Only pallets in the box-sealed status can be warehoused; the error message shows the
            // current status through its text form.
            if (string.IsNullOrEmpty(model.PalletNbr)) return "托盘号检测为空，请输入托盘号！";

            pack_pallets pallet = _packPalletsRepository.QuerySingle(x=>x.pallet_nbr==model.PalletNbr);
            if (pallet == null) return "托盘号：" + model.PalletNbr + "不存在，请检查";
            if (pallet.pallet_status != (byte)PalletStatusEnum.已封箱)
                return "托盘当前状态为" + PalletStatusExternsions.Explain(pallet.pallet_status) + "，只有已封箱托盘才能入库！";

            // The pallet status change and the inbound record commit together. The inbound row is
            // what GetClosetRule checks for under most profiles.
            _unitOfWork.BeginTran();

            try
            {
                //插入入库记录
                pallet.pallet_status = (byte)PalletStatusEnum.已入库;
                if (!_packPalletsRepository.UpdateSingle(pallet)) throw new Exception("托盘号：" + model.PalletNbr + " 的状态反写失败");

                InBound inBound = new InBound 
                { 
                    PalletNbr = model.PalletNbr,
                    UserName = model.UserName,
                    CreateTime = DateTime.Now
                };
                if (!_InBoundRepository.Saveable(inBound))
                {
                    throw new Exception("托盘号：" + model.PalletNbr + " 入库记录写入失败");
                }

                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                Apewer.Logger.Write("Warehousing", e.Message);
                return e.Message;
            }

            return "";
        }

        public object GetInboundInfo(string palletNbr)
        {
            // Delegates entirely to the repository's detail query for the pallet.
            return _packPalletsRepository.GetPalletDetail(palletNbr);
        }





        public string SpellContainerList(ContainerInModel model, List<pack_pallets> filterPallets)
        {
            // filterPallets belongs to the caller and receives the accepted pallets. The count
            // checks below include any entries already in it.
            if (filterPallets == null) return "托盘号传参为空";

            // Validation stops at the first error, and only that message is returned.
            ContainerInModelValidator validator = new ContainerInModelValidator();
            ValidationResult result = validator.Validate(model);
            if (!result.IsValid) return new Result<List<pack_pallets>>(result.Errors[0].ErrorMessage);

            List<pack_pallets> packPallets = new List<pack_pallets>();
            // Pallet numbers come one per line, trimmed and de-duplicated by ParseLines.
            string[] palletStrs = ParseLines(model.PalletList);
            if (palletStrs.Count() == 0) return new Result<List<pack_pallets>>("检测到无效的托盘号");
            // The consolidation rule is always read from workstation "PG001", whatever the
            // caller's station is.
            config_pack_rule config_Pack_Rule = _configPackRuleRepository.QuerySingle(it=>it.wks_id=="PG001");
            if (config_Pack_Rule == null) return new Result<List<pack_pallets>>("未获取到拼柜卡关条件");


            // err_str collects one line for every skipped pallet. It is returned on success, so a
            // non-empty result can still mean some pallets were consolidated.
            string err_str = ""; 
            foreach (var item in palletStrs)
            {
                pack_pallets pallets = _packPalletsRepository.QuerySingle(x => x.pallet_nbr ==item);
                if (pallets == null)
                {
                    err_str = err_str + "托盘号：" + item + "不存在\n"; 
                    continue;
                }
                if (pallets.pallet_status !=(byte)PalletStatusEnum.已入库)
                {
                    err_str = err_str + "托盘号：" + item + "当前状态为" + PalletStatusExternsions.Explain(pallets.pallet_status) + "，无法拼柜\n"; 
                    continue;
                }
                packPallets.Add(pallets);
            }
            // Only pallets that exist and are warehoused go on to the rule comparison.
            if (packPallets.Count == 0) return new Result<List<pack_pallets>>("所有录入的托盘号均为无效托盘\n" + err_str);

           
            string rule = "";    //卡关规则
            int qty = 0;        //装柜总托数
            int containerStatus = 0;   //配置项
            // For a new container, the rule key comes from the first valid pallet in input order
            // and the capacity from the config's pack_qty. For an existing container, its stored
            // packRule is used and the capacity is the remaining room, closed_num minus pack_qty.
            pack_containers pack_Containers = _packContainerRepository.QuerySingle(x => x.container_nbr == model.ContainerNbr);
            if (pack_Containers == null)//拼柜卡关
            {
                // The key puts "@" before each checked attribute. For example, with product and
                // power checked, P1 and 400 give "@P1@400". With no checks it is a lone "@", so
                // every pallet matches. This format differs from the trimmed key that
                // GetClosetRule builds.
                pack_pallets pack_pallet = packPallets.FirstOrDefault();
                if (config_Pack_Rule.check_product.Equals("Y"))
                {
                    rule = rule + "@" + pack_pallet.product_code;
                }
                if (config_Pack_Rule.check_wo.Equals("Y"))
                {
                    rule = rule + "@" + pack_pallet.workorder;
                }
                if (config_Pack_Rule.check_power.Equals("Y"))
                {
                    rule = $"{rule}@{pack_pallet.power_grade}";
                }
                if (config_Pack_Rule.check_current.Equals("Y"))
                {
                    rule = rule + "@" + pack_pallet.current_grade;
                }
                if (config_Pack_Rule.check_grade.Equals("Y"))
                {
                    rule = rule + "@" + pack_pallet.final_grade;
                }
                rule = string.IsNullOrEmpty(rule) ? "@" : rule;
                qty = config_Pack_Rule.pack_qty;
            }
            else
            {
                // An empty stored rule is treated as "@", which matches pallets only when every
                // check flag is off.
                rule = string.IsNullOrEmpty(pack_Containers.packRule) ? "@" : pack_Containers.packRule;
                qty = pack_Containers.closed_num - pack_Containers.pack_qty;
            }
            // Each pallet's key is built the same way and compared exactly. Mismatches are logged
            // to err_str and left out.
            foreach (var item in packPallets)
            {
                string rule_sub = "";
                if (config_Pack_Rule.check_product.Equals("Y"))
                {
                    rule_sub = rule_sub + "@" + item.product_code;
                }
                if (config_Pack_Rule.check_wo.Equals("Y"))
                {
                    rule_sub = rule_sub + "@" + item.workorder;
                }
                if (config_Pack_Rule.check_power.Equals("Y"))
                {
                    rule_sub = $"{rule_sub}@{item.power_grade}";
                }
                if (config_Pack_Rule.check_current.Equals("Y"))
                {
                    rule_sub = rule_sub + "@" + item.current_grade;
                }
                if (config_Pack_Rule.check_grade.Equals("Y"))
                {
                    rule_sub = rule_sub + "@" + item.final_grade;
                }
                rule_sub = string.IsNullOrEmpty(rule_sub) ? "@" : rule_sub;
                if (rule_sub != rule)
                {
                    err_str = err_str + "托盘号：" + item.pallet_nbr + "不满足第一托的卡关条件，无法拼入\n";
                    continue;
                }

                filterPallets.Add(item);
            }
            if (filterPallets.Count == 0) return new Result<List<pack_pallets>>("所有录入的托盘号均为无效托盘\n" + err_str);
            // Fewer accepted pallets than the capacity leaves the container open, an equal number
            // seals it, and more rejects the whole batch before anything is written. For example,
            // capacity 10 with 10 accepted seals it, and 11 are refused.
            if (filterPallets.Count < qty)
            {
                containerStatus = (int)ContainerStatusEnum.正在拼柜;
            }
            else if (filterPallets.Count == qty)
            {
                containerStatus = (int)ContainerStatusEnum.已封柜;
            }
            else
            {
                return new Result<List<pack_pallets>>(string.Format("柜号：{0}内所剩数量：{1}小于有效托盘数量：{2}。请减少你的输入托盘记录！", model.ContainerNbr, qty, filterPallets.Count));
            }



            // Creating the container, updating each pallet and container, and setting the final
            // status all commit in one transaction.
            _unitOfWork.BeginTran();

            try
            {

                // A new container starts with pack_qty 1 and the attributes and key of the first
                // valid pallet, and its capacity comes from the config.
                if (pack_Containers==null)
                {
                    pack_Containers = new pack_containers
                    { 
                        container_nbr=model.ContainerNbr,
                        pack_qty= 1,
                        pack_date=DateTime.Now,
                        product_code = packPallets.FirstOrDefault().product_code,
                        packRule = rule,
                        workorder = packPallets.FirstOrDefault().workorder,
                        power_grade = packPallets.FirstOrDefault().power_grade,
                        current_grade = packPallets.FirstOrDefault().current_grade,
                        final_grade = packPallets.FirstOrDefault().final_grade,
                        container_status=(byte)ContainerStatusEnum.正在拼柜,
                        shift_type=1,
                        Operator=model.UserName,
                        closed_num= config_Pack_Rule.pack_qty
                    };
                    if (!_packContainerRepository.AddSingleBool(pack_Containers))
                    {
                        throw new Exception("柜号：" + model.ContainerNbr + " 创建失败，请查看日志"); 
                    }
                }
                // Calls both repository updates once for every accepted pallet, passing the
                // container number and each pallet number.
                foreach (var item in filterPallets)
                {
                    _packContainerRepository.UpdateContainerStatus(model.ContainerNbr);
                    _packPalletsRepository.UpdatePalletStatus(item.pallet_nbr);
                }

                // The container status found above is written last, after all the pallet updates.
                _packContainerRepository.UpdateContainerStatusEnd(model.ContainerNbr, containerStatus);
                _unitOfWork.CommitTran();

                // Returns the collected skip messages, which are empty when every pallet was
                // accepted.
                return err_str;
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                Apewer.Logger.Write("Warehousing", e.Message);
                return new Result<List<pack_pallets>>(e);
            }
        }



        public string SpellContainer(ContainerSpliceModel model,out pack_pallets pallet)
        {
            // pallet gets a fresh empty instance at entry, so every return path leaves it set.
            pallet = new pack_pallets();
            ContainerSpliceModelValidator validator = new ContainerSpliceModelValidator();
            ValidationResult result = validator.Validate(model);
            if (!result.IsValid) return result.Errors[0].ErrorMessage;
            // Uses the same "PG001" rule and the same warehoused-status check as
            // SpellContainerList, for a single pallet.
            config_pack_rule config_Pack_Rule = _configPackRuleRepository.QuerySingle(it => it.wks_id == "PG001");
            if (config_Pack_Rule == null) return new Result<List<pack_pallets>>("未获取到拼柜卡关条件");
            pack_pallets pack_Pallet = _packPalletsRepository.QuerySingle(x => x.pallet_nbr ==model.PalletNbr);
            if (pack_Pallet == null) return "输入的托盘号：" + model.PalletNbr + "不存在，请检查托盘号，拼柜失败";
            if (pack_Pallet.pallet_status != (byte)PalletStatusEnum.已入库) return "托盘号：" + model.PalletNbr + "当前状态为" + PalletStatusExternsions.Explain(pack_Pallet.pallet_status) + "，拼柜失败";


            // The key is built in the same "@"-prefixed format as SpellContainerList. An existing
            // container's stored packRule replaces it.
            string rule = "";
            pack_containers pack_Containers = _packContainerRepository.QuerySingle(x => x.container_nbr == model.ContainerNbr);
            if (config_Pack_Rule.check_product.Equals("Y"))
            {
                rule = rule + "@" + pack_Pallet.product_code;
            }
            if (config_Pack_Rule.check_wo.Equals("Y"))
            {
                rule = rule + "@" + pack_Pallet.workorder;
            }
            if (config_Pack_Rule.check_power.Equals("Y"))
            {
                rule = $"{rule}@{pack_Pallet.power_grade}";
            }
            if (config_Pack_Rule.check_current.Equals("Y"))
            {
                rule = rule + "@" + pack_Pallet.current_grade;
            }
            if (config_Pack_Rule.check_grade.Equals("Y"))
            {
                rule = rule + "@" + pack_Pallet.final_grade;
            }
            rule = string.IsNullOrEmpty(rule) ? "@" : rule;

            if (pack_Containers != null)
            {
                rule = string.IsNullOrEmpty(pack_Containers.packRule) ? "@" : pack_Containers.packRule;
            }

            return "";
        }


        /// <summary>
        /// 解析行字符串返回列表，裁切每行，排除重复行。
        /// </summary>
        private static string[] ParseLines(string text)
        {
            // Splits on '\r' and '\n' separately, so "\r\n" yields an empty piece, which the empty
            // check drops. For example, "A\r\n B \r\nA" gives ["A", "B"].
            if (string.IsNullOrEmpty(text)) return new string[0];
            string[] lines = text.Split(new char[] { '\r', '\n' });
            List<string> list = new List<string>(lines.Length);
            foreach (string s in lines)
            {
                string t = s.ToTrim();
                if (t.IsEmpty())
                    continue;
                // Duplicates are dropped after trimming, and the first occurrence keeps its place
                // in the order.
                if (list.Contains(t))
                    continue;
                list.Add(t);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 转义 SQL 字符串中的单引号。
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote, so O'Neil becomes O''Neil inside a quoted SQL literal.
            // Null returns null, and concatenating null in C# adds nothing, so the literal becomes
            // ''.
            return value?.Replace("'", "''");
        }


    }
}
