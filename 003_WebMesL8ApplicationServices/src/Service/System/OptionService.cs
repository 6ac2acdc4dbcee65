/*
 * Serves lookup lists and small configuration edits for a manufacturing system, almost always by
 * forwarding to one injected repository. Most list getters catch exceptions, log them and return
 * an empty list, while the paged getters and some pass-throughs let exceptions reach the caller.
 * The checked delete methods work in two phases: with IsCheck 0 they only scan for rows that still
 * reference each item and return confirmation prompts, and with any other IsCheck they open one
 * unit-of-work transaction per item, clear the references and delete. The add and update methods
 * check the model with a FluentValidation validator and reject duplicates before writing, then
 * report the outcome as a string, empty for success or holding a message or a new id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.Validator;

namespace WebMes_L8.Application.Services.Service.System
{
    public class OptionService : IOptionService
    {
        private readonly ILogger<OptionService> _logger;
        /// <summary>
        /// Shared by every checked delete method; on each path through an item's loop body
        /// BeginTran is followed by exactly one CommitTran or RollBackTran before the next item
        /// starts.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICfgProductRepository _cfgProductRepository;
        private readonly IPartTypeRepository _partTypeRepository;
        private readonly ICfgBomRepository _cfgBomRepository;
        private readonly IMasterPartRepository _masterPartRepository;
        private readonly IProcessGroupRepository _processGroupRepository;
        private readonly IAreaRepository _areaRepository;
        private readonly IProductProcessRepository _productProcessRepository;
        private readonly ICodeRuleRepository _codeRuleRepository;
        private readonly IWoTypeRepository _woTypeRepository;
        private readonly IOrderTypeRepository _orderTypeRepository;
        private readonly ICustomerRepository _customerRepository;
        private readonly IOrderDataRepository _orderDataRepository;
        private readonly IDfProcessRepository _dfProcessRepository;
        private readonly IWoSettingOptionRepository _woSettingOptionRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IDfSourceRepository _dfSourceRepository;
        private readonly IDfFamilyRepository _dfFamilyRepository;
        private readonly IDfSourceGroupRepository _dfSourceGroupRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IMenuRepository _menuRepository;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IWoAttributeOptionRepository _woAttributeOptionRepository;
        private readonly IDfLinesRepository _dfLinesRepository;
        private readonly IClassesTimeRepository _classesTimeRepository;
        private readonly IDfCodeOptionRepository _dfCodeOptionRepository;
        private readonly IConfigProductsAttrRepository _configProductsAttrRepository;

        /// <summary>
        /// Only stores each dependency and checks none for null, so a missing dependency shows up
        /// only when a method first uses that field.
        /// </summary>
        public OptionService(ILogger<OptionService> logger,
            IUnitOfWork unitOfWork,
            ICfgProductRepository cfgProductRepository,
            IPartTypeRepository partTypeRepository,
            ICfgBomRepository cfgBomRepository,
            IMasterPartRepository masterPartRepository,
            IProcessGroupRepository processGroupRepository,
            IAreaRepository areaRepository,
            IProductProcessRepository productProcessRepository,
            ICodeRuleRepository codeRuleRepository,
            IWoTypeRepository woTypeRepository,
            IOrderTypeRepository orderTypeRepository,
            ICustomerRepository customerRepository,
            IOrderDataRepository orderDataRepository,
            IDfProcessRepository dfProcessRepository,
            IWoSettingOptionRepository woSettingOptionRepository,
            IWorkOrderRepository workOrderRepository,
            IDfSourceRepository dfSourceRepository,
            IDfFamilyRepository dfFamilyRepository,
            IDfSourceGroupRepository dfSourceGroupRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            IMenuRepository menuRepository,
            IConfigWorkStationRepository configWorkStationRepository,
            IWoAttributeOptionRepository woAttributeOptionRepository,
            IDfLinesRepository dfLinesRepository,
            IConfigProductsAttrRepository configProductsAttrRepository,
            IClassesTimeRepository classesTimeRepository,
            IDfCodeOptionRepository dfCodeOptionRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _cfgProductRepository = cfgProductRepository;
            _partTypeRepository = partTypeRepository;
            _cfgBomRepository = cfgBomRepository;
            _masterPartRepository = masterPartRepository;
            _processGroupRepository = processGroupRepository;
            _areaRepository = areaRepository;
            _productProcessRepository = productProcessRepository;
            _codeRuleRepository = codeRuleRepository;
            _woTypeRepository = woTypeRepository;
            _orderTypeRepository = orderTypeRepository;
            _customerRepository = customerRepository;
            _orderDataRepository = orderDataRepository;
            _dfProcessRepository = dfProcessRepository;
            _woSettingOptionRepository = woSettingOptionRepository;
            _workOrderRepository = workOrderRepository;
            _dfSourceRepository = dfSourceRepository;
            _dfFamilyRepository = dfFamilyRepository;
            _dfSourceGroupRepository = dfSourceGroupRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _menuRepository = menuRepository;
            _configWorkStationRepository = configWorkStationRepository;
            _woAttributeOptionRepository = woAttributeOptionRepository;
            _dfLinesRepository = dfLinesRepository;
            _classesTimeRepository = classesTimeRepository;
            _dfCodeOptionRepository = dfCodeOptionRepository;
            _configProductsAttrRepository = configProductsAttrRepository;
        }

        #region 选项设置

        /// <summary>
        /// Deletes all ids in one repository call, with no reference check and no transaction here.
        /// An exception is logged and turned into false, so the caller gets the same false for an
        /// exception as for a plain failed delete.
        /// </summary>
        public bool DelOptions(DelOptionModel model)
        {
            try
            {
                return _dfSourceRepository.DelOption(model.Ids);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"【删除】{e.Message}--{e.StackTrace}");
            }

            return false;
        }

        /// <summary>
        /// Returns an empty string when every id was deleted. A non-empty string holds either
        /// confirmation prompts, in which case nothing was deleted, or per-id failure messages
        /// joined by commas. Example: Ids [5, 7] with IsCheck 0, where a product uses 7, returns
        /// only the prompt for id 7 and deletes neither id; sending the same ids again with IsCheck
        /// 1 updates the product option for 7 and then deletes both 5 and 7.
        /// </summary>
        public string DelOptionsWithCheck(DelOptionModel model)
        {
            // Runs before any try block, so a null Ids makes ToList throw ArgumentNullException
            // straight to the caller instead of being logged.
            var ids = model.Ids.ToList();
            if (!ids.Any())
            {
                return "未选择任何项";
            }

            var msgList = new List<string>();
            var flag = true;

            // Only IsCheck 0 runs the reference scan; any other value, not just 1, goes straight
            // to the forced delete below.
            if (model.IsCheck == 0)
            {
                foreach (var id in ids)
                {
                    var products = _cfgProductRepository.GetOptionProduct(id);

                    if (products.Any())
                    {
                        flag = false;
                        msgList.Add($"【id：{id}】已有产品使用，是否强制删除？");
                    }
                }
            }

            // One referenced id is enough to block the whole batch, and this return happens before
            // any transaction is opened.
            if (!flag)
            {
                return string.Join(",", msgList);
            }

            // Each id gets its own transaction, so a failure on one id rolls back only that id,
            // and ids already committed stay deleted.
            foreach (var id in ids)
            {
                try
                {
                    _unitOfWork.BeginTran();

                    // The && short-circuits, so UpdateProductOption runs only when some product
                    // still uses the id. References are queried again here because the scan above
                    // runs only when IsCheck is 0.
                    if (_cfgProductRepository.GetOptionProduct(id).Any() && !_cfgProductRepository.UpdateProductOption(id))
                    {
                        msgList.Add($"【id：{id}】更新产品状态失败");
                        _unitOfWork.RollBackTran();
                        // continue after the rollback skips the commit at the end of the body, so
                        // a failed step never reaches CommitTran.
                        continue;
                    }

                    // The id is wrapped in a one-element array to reuse the same array form of
                    // DelOption that DelOptions calls.
                    if (!_dfSourceRepository.DelOption(new[] {id}))
                    {
                        msgList.Add($"【id：{id}】删除失败");
                        _unitOfWork.RollBackTran();
                        continue;
                    }


                    _unitOfWork.CommitTran();
                }
                catch (Exception e)
                {
                    // Any exception in the update or delete ends up here; the id gets its own
                    // message and the loop goes on with the next id.
                    _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                    msgList.Add($"【id：{id}】执行异常");
                    _unitOfWork.RollBackTran();
                }
            }

            return string.Join(",", msgList);
        }

        /// <summary>
        /// Follows the same two-phase flow as DelOptionsWithCheck, but the ids are first turned
        /// into stored values, and each value is checked as a unit of measure against part types
        /// and BOMs before it is deleted.
        /// </summary>
        public string DelOptionsWithCheckMaterial(DelOptionModel model)
        {
            var ids = model.Ids.ToList();
            if (!ids.Any())
            {
                return "未选择任何项";
            }

            var msgList = new List<string>();
            var flag = true;
            // Only values returned by this lookup are scanned and deleted. An id that yields no
            // value is skipped without any message, so the result can be empty even when that id
            // was not deleted.
            var dataList = _dfSourceRepository.GetDataByIdList(ids);
            if (model.IsCheck == 0) 
            {
                // Both checks run for every value, so a value used by materials and by BOMs
                // produces two prompts.
                foreach (var value in dataList) 
                {
                    var partTypes = _partTypeRepository.CheckUom(value);
                    if (partTypes.Any())
                    {
                        flag = false;
                        msgList.Add("【单位：" + value + "】已有材料使用，是否强制删除？");
                    }

                    var cfgBom = _cfgBomRepository.CheckUom(value);
                    if (cfgBom.Any())
                    {
                        flag = false;
                        msgList.Add("【单位：" + value + "】已有Bom使用，是否强制删除？");
                    }
                }
            }


            if (!flag)
            {
                return string.Join(",", msgList);
            }
            foreach (var value in dataList)
            {
                try
                {
                    _unitOfWork.BeginTran();

                    // Unlike DelOptionsWithCheck, references are cleared only when IsCheck is not
                    // 0. With IsCheck 0 the code gets this far only when the scan found no
                    // references, so the re-check is not needed.
                    if (model.IsCheck != 0)
                    {
                        // Material units are cleared before BOM units. A BOM update failure after
                        // a successful material update also leads to the rollback and continue
                        // below.
                        if (_partTypeRepository.CheckUom(value).Any() && !_partTypeRepository.UpdateUom(value))
                        {
                            msgList.Add("【单位：" + value + "】更新材料单位失败");
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                        if (_cfgBomRepository.CheckUom(value).Any() && !_cfgBomRepository.UpdateUom(value))
                        {
                            msgList.Add("【单位：" + value + "】更新Bom单位失败");
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                            
                    }

                    // Deletes by the value itself through a different DelOption overload than the
                    // id-array form used in the other delete methods.
                    if (!_dfSourceRepository.DelOption(value))
                    {
                        msgList.Add(Lang.KH2(130407L, "【单位：【{0}】】删除失败", new[] {value}));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                   

                    _unitOfWork.CommitTran();
                }
                catch (Exception e)
                {
                    _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                    msgList.Add(Lang.KH2(130410L, "【单位：【{0}】】执行异常", new[] {value}));
                    _unitOfWork.RollBackTran();
                }
            }

            return string.Join(",", msgList);
        }

        /// <summary>
        /// Pass-through with no validation, no duplicate check and no try, so exceptions reach the
        /// caller and the int comes straight from the repository.
        /// </summary>
        public int AddSource(df_source model)
        {
            return _dfSourceRepository.AddSource(model);
        }

        /// <summary>
        /// Adds a new option to a named source group, despite the method name. On success it
        /// returns the new source_id as a string; every other outcome returns message text, so a
        /// caller must tell an id from a message by its content.
        /// </summary>
        public string Search(AddOptionModel model)
        {
            var msg = "";
            try
            {
                // The group has to exist before anything is built, and its description is copied
                // into the new row so the caller does not supply it.
                var sourceGroup = _dfSourceRepository.GetOptionGroupByName(model.GroupName);

                if (sourceGroup.IsNull())
                {
                    return Lang.KH2(90344L, "选项数据源组 {0} 不存在。", new[] {model.GroupName});
                }

                // Flag is cast to byte, which in C#'s default unchecked context keeps only the low
                // 8 bits, so 1 stays 1 but 257 would be stored as 1. snd_group is always set to an
                // empty string.
                var source = new df_source
                {
                    source_group_name = model.GroupName,
                    source_group_desc = sourceGroup.source_group_desc,
                    source_desc = model.SourceDesc,
                    source_value = model.SourceValue,
                    snd_group = "",
                    active_flag = (byte)model.Flag
                };

                // A duplicate is the same description, value and group name together; a row that
                // differs in only one of the three is allowed.
                if (_dfSourceRepository.CheckOptionExist(model.SourceDesc, model.SourceValue, model.GroupName))
                {
                    return Lang.KH2(131695L, "数据已存在，无法新增", Array.Empty<string>());
                }

                var flag = _dfSourceRepository.AddSource(source);
                // The row is read back by the same triple to learn its generated id. data is
                // dereferenced only when flag > 0, because the ternary evaluates only the branch
                // it picks.
                var data = _dfSourceRepository.GetOptionByValueAndDesc(model.SourceDesc, model.SourceValue, model.GroupName);
                
                return flag > 0 ? data.source_id.ToString() : Lang.KH2(130605L, "新增失败", Array.Empty<string>());
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }

        /// <summary>
        /// Projects each row into an anonymous object with six fields, so the output carries only
        /// those fields whatever else the entity holds. An exception is logged and returns an empty
        /// list.
        /// </summary>
        public List<object> GetSourceList(GetSourceModel model)
        {
            try
            {
                var data = _dfSourceRepository.GetSourceList(model);
                var resultList = new List<object>();
                data.ForEach(x =>
                {
                   resultList.Add(new 
                   {source_id=x.source_id,source_group_name=x.source_group_name ,source_group_desc=x.source_group_desc,source_desc=x.source_desc,source_value=x.source_value,active_flag=x.active_flag});
                });
                return resultList;
            }
            catch (Exception e)
            {
                _logger.LogError(e, Lang.KH2(130536L, "【获取】【{0}】--【{1}】", new[] {e.Message, e.StackTrace}));
            }

            return new List<object>();
        
        }

        /// <summary>
        /// Typical lookup getter: the list starts empty and is replaced by the repository result,
        /// so after an exception the caller gets an empty list that looks the same as "no data".
        /// </summary>
        public List<master_part> GetMasterPartOption(string partType)
        {
            var list = new List<master_part>();
            try
            {
                list = _masterPartRepository.GetPartList(partType);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }

        /// <summary>
        /// The repository fills total through ref while returning one page; Page and PageSize are
        /// echoed from the request. There is no try here, so unlike the lookup getters, exceptions
        /// reach the caller.
        /// </summary>
        public PageItem<master_part> GetMasterPartPageList(GetMasterPartPageModel model)
        {
            var total = 0;
            var list=  _masterPartRepository.GetMasterPartPageList(model, ref total);
            var result = new PageItem<master_part>
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = total
            };


            return result;
        }

        /// <summary>
        /// Same empty-on-exception pattern as GetMasterPartOption, for process groups.
        /// </summary>
        public List<config_process_group> GetProcessGroupOption()
        {
            var list = new List<config_process_group>();
            try
            {
                list = _processGroupRepository.GetGroupListForOption();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }

        /// <summary>
        /// Same empty-on-exception pattern, for areas.
        /// </summary>
        public List<df_areas> GetAreaOption()
        {
            var list = new List<df_areas>();
            try
            {
                list = _areaRepository.GetAreaForOption();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }

        /// <summary>
        /// No try here, so an exception from the repository reaches the caller; the empty list
        /// created first is always replaced.
        /// </summary>
        public List<df_source> GetSourceOption(string groupName)
        {
            var list = new List<df_source>();
            list = _dfSourceRepository.GetSourceOption(groupName);
            return list;
        }

        /// <summary>
        /// Same paging shape as GetMasterPartPageList: the total comes back through ref and the
        /// paging fields are echoed from the request.
        /// </summary>
        public PageItem<df_source> GetSourcePageList(GetSourcePageModel model)
        {
            var total = 0;
            var list = _dfSourceRepository.GetSourcePageList(model, ref total);
            var result = new PageItem<df_source>()
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = total
            };


            return result;
        }
        #endregion

        #region 产品流程类别

        /// <summary>
        /// Same two-phase flow as DelOptionsWithCheck, but each id is treated as a process type:
        /// references are product-process rows of that type, and forcing clears the process type on
        /// them before the option row is deleted.
        /// </summary>
        public string DelProcessType(DelOptionModel model)
        {
            var ids = model.Ids.ToList();
            if (!ids.Any())
            {
                return "未选择任何项";
            }

            var msgList = new List<string>();
            var flag = true;

            if (model.IsCheck == 0)
            {
                foreach (var id in ids)
                {
                    // Checks every id before returning, so the prompt lists every referenced id,
                    // not just the first.
                    var datas = _productProcessRepository.GetProductProcessByProcessType(id);

                    if (datas.Any())
                    {
                        flag = false;
                        msgList.Add($"【id：{id}】已有流程使用，是否强制删除？");
                    }
                }
            }

            if (!flag)
            {
                return string.Join(",", msgList);
            }

            foreach (var id in ids)
            {
                try
                {
                    _unitOfWork.BeginTran();

                    // UpdateProcessType runs only when references exist; an unreferenced id goes
                    // straight to DelOption.
                    if (_productProcessRepository.GetProductProcessByProcessType(id).Any() && !_productProcessRepository.UpdateProcessType(id))
                    {
                        msgList.Add(Lang.KH2(130406L, "【id：【{0}】】更新流程类型失败", new[] {id.ToString()}));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    // The deleted row comes from the same source repository as general options,
                    // not from the product-process repository.
                    if (!_dfSourceRepository.DelOption(new[] {id}))
                    {
                        msgList.Add(Lang.KH2(130401L, "【id：【{0}】】删除失败", new[] {id.ToString()}));
                        _unitOfWork.RollBackTran();
                        continue;
                    }


                    _unitOfWork.CommitTran();
                }
                catch (Exception e)
                {
                    _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                    msgList.Add(Lang.KH2(130404L, "【id：【{0}】】执行异常", new[] {id.ToString()}));
                    _unitOfWork.RollBackTran();
                }
            }

            return string.Join(",", msgList);
        }

        #endregion

        #region 编码规则

        /// <summary>
        /// Returns the code rules for ruleType, or an empty list after logging an exception.
        /// </summary>
        public List<rule_CodeRuleConfig> GetCodeRuleOption(string ruleType)
        {
            var list = new List<rule_CodeRuleConfig>();
            try
            {
                list = _codeRuleRepository.GetRuleOption(ruleType);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;

        }

        /// <summary>
        /// Like GetCodeRuleOption, with flag passed to the repository as an extra filter.
        /// </summary>
        public List<rule_CodeRuleConfig> GetCodeRuleOptionByFlag(string ruleType,long flag)
        {
            var list = new List<rule_CodeRuleConfig>();
            try
            {
                list = _codeRuleRepository.GetRuleOptionByFlag(ruleType,flag);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{ e.StackTrace}");
            }

            return list;

        }

        /// <summary>
        /// Paged code rules; the total comes back through ref and exceptions are not caught here.
        /// </summary>
        public PageItem<rule_CodeRuleConfig> GetCodeRulePageList(GetCodeRulePage model)
        {
            var total = 0;
            var list = _codeRuleRepository.GetCodeRulePageList(model, ref total);
            var result = new PageItem<rule_CodeRuleConfig>
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = total
            };


            return result;
        }
        #endregion

        #region 产品

        /// <summary>
        /// The repository returns untyped objects, so the shape of each product item is set by the
        /// repository, not by this service.
        /// </summary>
        public List<object> GetProductOption()
        {
            var list = new List<object>();
            try
            {
                list = _cfgProductRepository.GetProductOption();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;

        }

        /// <summary>
        /// Paged products as untyped objects; exceptions are not caught.
        /// </summary>
        public PageItem<object> GetProductPageList(GetProductPageModel model)
        {
            var total = 0;
            var list = _cfgProductRepository.GetProductPageList(model, ref total);
            var result = new PageItem<object>
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = total
            };


            return result;
        }

        #endregion

        #region 工单类别

        /// <summary>
        /// Reorders the types as a stable partition: every type whose workorder_type is exactly
        /// "301" comes first, then all the others, each group keeping repository order. Example: [A
        /// "101", B "301", C "200", D "301"] becomes [B, D, A, C].
        /// </summary>
        public List<df_wo_type> GetWoTypeOption()
        {
            try
            {
                var list = _woTypeRepository.GetWoTypeOption();

                List<df_wo_type> result = new List<df_wo_type>();
                foreach (var model in list)
                {
                    // An exact, case-sensitive string comparison. A null workorder_type fails this
                    // test and passes the != test below, so it lands in the second group.
                    if (model.workorder_type == "301")
                    {
                        result.Add(model);
                    }
                }
                foreach (var model in list)
                {
                    if (model.workorder_type != "301")
                    {
                        result.Add(model);
                    }
                }
                   return result;       
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                // Returns a fresh empty list rather than a partly built result.
                return new List<df_wo_type>();
            }
        }
        #endregion

        #region 订单类别

        /// <summary>
        /// Empty list on exception, after logging.
        /// </summary>
        public List<df_order_type> GetOrderTypeOption()
        {
            var list = new List<df_order_type>();

            try
            {
                list = _orderTypeRepository.GetOrderTypeOption();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }
        #endregion

        #region 客户

        /// <summary>
        /// Empty list on exception, after logging.
        /// </summary>
        public List<customers> GetCustomerOption()
        {
            var list = new List<customers>();

            try
            {
                list = _customerRepository.GetCustomerOption();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }

        /// <summary>
        /// Paged customers; the total comes back through ref and exceptions reach the caller.
        /// </summary>
        public PageItem<customers> GetCustomerPageList(GetCustomerPage model)
        {
            var total = 0;
            var list = _customerRepository.GetCustomerPageList(model, ref total);
            var result = new PageItem<customers>
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = total
            };


            return result;
        }
        #endregion

        #region 订单

        /// <summary>
        /// Returns typed order rows; GetOrderOption below returns untyped objects from a different
        /// repository call.
        /// </summary>
        public List<OrderData> GetOrderDataOption()
        {
            var list = new List<OrderData>();

            try
            {
                list = _orderDataRepository.GetOrderDataOption();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }

        /// <summary>
        /// The shape of each object is set by the repository.
        /// </summary>
        public List<object> GetOrderOption()
        {
            var list = new List<object>();

            try
            {
                list = _orderDataRepository.GetOrderOption();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }

        /// <summary>
        /// Paged orders as untyped objects; exceptions are not caught.
        /// </summary>
        public PageItem<object> GetOrderPageList(GetOrderPageModel model)
        {
            var total = 0;
            var list = _orderDataRepository.GetOrderPageList(model, ref total);
            var result = new PageItem<object>
            {
                DataList = list,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = total
            };


            return result;
        }
        #endregion

        #region 工序

        public List<df_processes> GetProcessOption()
        {
            // Sorts by process_seq in ascending order. LINQ OrderBy is stable, so processes with
            // equal process_seq keep the order the repository returned; there is no try.
            return _dfProcessRepository.GetProcessesOption().OrderBy(s => s.process_seq).ToList();
        }

        /// <summary>
        /// 获取有资源的工序下拉数据
        /// </summary>
        /// <returns></returns>
        public List<object> GetProcessesOptionByAreaCodeForQTime(string areaCode)
        {
            // areaCode is passed through as given, with no null or empty check at this level.
            var list = new List<object>();

            try
            {
                list = _dfProcessRepository.GetProcessesOptionByAreaCodeForQTime(areaCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }
        #endregion

        #region 工单设置选项

        /// <summary>
        /// type is forwarded unchanged; GetFixPackSetting calls the same repository method with
        /// "color".
        /// </summary>
        public List<WoSettingOption> GetWoSettingOption(string type)
        {
            var list = new List<WoSettingOption>();

            try
            {
                list = _woSettingOptionRepository.GetWoSettingOption(type);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }

        /// <summary>
        /// type is searched with case-sensitive substring matches, so one string can turn on
        /// several sources: "finalgrade,color" appends the final-grade settings and then the color
        /// settings. Items are always appended in the order final grade, work order, color.
        /// workOrder is used only by the final-grade lookup.
        /// </summary>
        public List<SettingOption> GetFixPackSetting(string type, string workOrder)
        {
            var list = new List<SettingOption>();

            try
            {
                // A null type throws here inside the try, so it is logged and an empty list is
                // returned.
                if (type.Contains("finalgrade"))
                {
                    list.AddRange(_woSettingOptionRepository.GetFixSettingOption(workOrder));
                }

                if (type.Contains("workorder"))
                {
                    list.AddRange(_woSettingOptionRepository.GetFixSettingOptionWo());
                }

                if (type.Contains("color"))
                {
                    // Color settings come from the general setting table and are converted into
                    // SettingOption items below.
                    var dataList = _woSettingOptionRepository.GetWoSettingOption("color");
                    foreach (var data in dataList)
                    {
                        // Only value and type are set, and type is always the literal "color",
                        // whatever the stored row holds.
                        list.Add(new SettingOption {value = data.Value, type = "color"});
                    }
                }
            }
            catch (Exception e)
            {
                // Items appended before an exception are kept, so the caller can get a partial
                // list, for example the final-grade items without the color items.
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }
        #endregion

        #region

        /// <summary>
        /// 获取工单下拉数据
        /// </summary>
        /// <returns></returns>
        public List<wo_mfg> GetWoOption(string areaCode)
        {
            // Empty list on exception, after logging; areaCode is forwarded unchanged.
            var list = new List<wo_mfg>();

            try
            {
                list = _workOrderRepository.GetWoOption(areaCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }

        #endregion

        #region 数据源选项

        /// <summary>
        /// 获取数据源下拉
        /// </summary>
        /// <returns></returns>
        public List<df_source> GetDfSourceOption()
        {
            // Empty list on exception, after logging.
            var list = new List<df_source>();

            try
            {
                list = _dfSourceRepository.GetDfSourceOption();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }
        #endregion

        #region 物料下拉数据

        /// <summary>
        /// 获取物料类型下拉数据
        /// </summary>
        /// <returns></returns>
        public List<df_part_type> GetDfPartTypeOption(string managerType)
        {
            // managerType is forwarded unchanged; empty list on exception.
            var list = new List<df_part_type>();


            try
            {
                list = _partTypeRepository.GetDfPartTypeOption(managerType);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return list;
        }
        #endregion

        #region 标签

        /// <summary>
        /// 获取
        /// </summary>
        /// <returns></returns>
        public List<df_familys> GetDfFamilyOption()
        {
            // Empty list on exception, after logging.
            var list = new List<df_familys>();


            try
            {
                list = _dfFamilyRepository.GetDfFamilyOption();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return list;
        }

        /// <summary>
        /// Paged families; the total comes back through ref and exceptions reach the caller.
        /// </summary>
        public PageItem<df_familys> GetDfFamilyPageList(GetDfFamilyPageModel model)
        {
            var totalCount = 0;
            var datalist = _dfFamilyRepository.GetDfFamilyPageList(model, ref totalCount);
            var result = new PageItem<df_familys>
            {
                DataList = datalist,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = totalCount
            };
            return result;
        }

        /// <summary>
        /// Returns an empty string on success and a message otherwise. The new family is active,
        /// uses the family code as its description, stores UserName in alias_name and takes the
        /// local server time as CreateTime.
        /// </summary>
        public string AddDfFamily(AddDfFamilyModel model)
        {
            var msg = "";
            try
            {
                var validator = new AddDfFamilyModelValidator();
                var res = validator.Validate(model);
                if (!res.IsValid)
                {
                    // Only the first validation error is returned; any further errors are dropped.
                    return res.Errors[0].ErrorMessage;
                }

                // A duplicate is decided by family code alone, before any insert.
                if (_dfFamilyRepository.GetFamilyList(model.FamilyCode).Any())
                {
                    return "已存在，无法新增";
                }

                var configFamily = new df_familys
                {
                    family_code = model.FamilyCode,
                    descriptions = model.FamilyCode,
                    active_flag = 1,
                    alias_name = model.UserName,
                    CreateTime = DateTime.Now
                };

                // Any result of zero or less is treated as a failed insert.
                if (_dfFamilyRepository.Insert(configFamily) <= 0)
                {
                    return "标签插入异常";
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = "执行异常";
            }

            return msg;
        }

        /// <summary>
        /// Same two-phase flow as the other checked deletes, keyed by family code strings instead
        /// of ids. Forcing clears the family code on every product that uses it, then deletes the
        /// family.
        /// </summary>
        public string DeleteDfFamily(DelStringOptionModel model)
        {
            var codes = model.Codes.ToList();
            if (!codes.Any())
            {
                return "请选择要删除的标签";
            }

            var msgList = new List<string>();
            var flag = true;

            if (model.IsCheck == 0)
            {
                foreach (var code in codes)
                {
                    // The scan covers every code before returning, so all codes in use appear in
                    // the prompt.
                    var products = _cfgProductRepository.GetProductByFamilyCode(code);

                    if (products.Any())
                    {
                        flag = false;
                        msgList.Add($"【标签：{code}】已被使用，是否强制删除？");
                    }
                }
            }

            if (!flag)
            {
                return string.Join(",", msgList);
            }

            foreach (var code in codes)
            {
                try
                {
                    _unitOfWork.BeginTran();

                    // The product update runs only when products use the code; a failure rolls
                    // back and skips that code.
                    if (_cfgProductRepository.GetProductByFamilyCode(code).Any() && !_cfgProductRepository.UpdateProductFamilyCode(code))
                    {
                        msgList.Add($"【标签：{code}】产品更新标签失败");
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    // A missing family only adds a message here; execution still goes on to the
                    // delete call below.
                    if (!_dfFamilyRepository.GetFamilyList(code).Any())
                    {
                        msgList.Add($"【标签：{code}】不存在，删除失败");
                    }

                    // A false result rolls back the transaction for this code, which also covers
                    // the product update above.
                    if (!_dfFamilyRepository.DeleteDfFamily(code))
                    {
                        msgList.Add($"【标签：{code}】删除失败");
                        _unitOfWork.RollBackTran();
                        continue;
                    }


                    _unitOfWork.CommitTran();
                }
                catch (Exception e)
                {
                    _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                    msgList.Add($"【标签：{code}】删除异常");
                    _unitOfWork.RollBackTran();
                }
            }

            return string.Join(",", msgList);
        }
        #endregion

        /// <summary>
        /// 获取数据源组下拉数据
        /// </summary>
        /// <returns></returns>
        public List<df_source_group> GetSourceGroupOption(int flag)
        {
            // flag is forwarded unchanged and there is no try; AddSourceGroup calls this method
            // with 1 for its duplicate check.
            var list = new List<df_source_group>();
            list = _dfSourceGroupRepository.GetSourceGroupForOption(flag);
            
            return list;

        }

        #region CodeOption
        public List<df_code_option> GetCodeOption()
        {
            // Filters on active_flag == 1 inside the query, and there is no try, so exceptions
            // reach the caller.
            return _dfCodeOptionRepository.QueryList(s => s.active_flag == 1);
        }
        #endregion
        #region 班别

        public List<df_shift_type> GetShiftTypeOption(int flag)
        {
            var list = new List<df_shift_type>();
            try
            {
                // flag is forwarded unchanged; empty list on exception.
                list = _dfShiftTypeRepository.GetShiftTypeOption(flag);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }
        #endregion

        #region 班别班次时间
        public List<ClassesTime> GetClassTime()
        {
            var list = new List<ClassesTime>();
            try
            {
                // Class times are read through the shift-type repository; empty list on exception.
                list = _dfShiftTypeRepository.GetClassTime();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return list;
        }

        #endregion

        #region 菜单
        /// <summary>
        /// The result starts with an entry of Id 0 and an empty Name, followed by the menus in
        /// repository order. If the repository call throws, the list is empty. If the loop throws
        /// partway, the list keeps the entries added so far.
        /// </summary>
        public List<object> GetMenuOption()
        {
            var list = new List<object>();
            try
            {
                var MenuList = _menuRepository.GetMenuOption();
                list.Add(new { Id = 0, Name = "" });
                MenuList.ForEach(x =>
                {
                    list.Add(new { Id = x.Id, Name = x.Name });
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return list;
        }
        #endregion

        #region 工作站

        /// <summary>
        /// 获取工作站下拉数据
        /// </summary>
        /// <returns></returns>
        public List<config_workstation> GetWorkStationOption()
        {
            var result = new List<config_workstation>();
            try
            {
                // Empty list on exception, after logging.
                result = _configWorkStationRepository.GetWorkStationOption();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return result;
        }

        /// <summary>
        /// 获取工作站下拉数据
        /// </summary>
        /// <param name="station">工作站</param>
        /// <returns></returns>
        public List<config_workstation> GetWorkStationOptionAll(string station)
        {
            var result = new List<config_workstation>();
            try
            {
                // station is forwarded unchanged; empty list on exception.
                result = _configWorkStationRepository.GetWorkStationOptionAll(station);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return result;
        }

        /// <summary>
        /// 根据Id获取工作站数据
        /// </summary>
        /// <param name="wksId">工作站Id</param>
        /// <returns></returns>
        public config_workstation GetWorkStationById(string wksId)
        {
            try
            {
                // FirstOrDefault gives null when nothing matches, while the catch below gives a
                // new empty object. No match therefore yields null and an error yields a non-null
                // blank workstation.
                return _configWorkStationRepository.GetWorkStationUnique(wksId)
                    .FirstOrDefault();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return new config_workstation();
        }

        /// <summary>
        /// 根据资源编码获取资源数据
        /// </summary>
        /// <param name="areaCode">资源编码</param>
        /// <returns></returns>
        public List<config_workstation> GetWorkStationOption(string areaCode)
        {
            var result = new List<config_workstation>();
            try
            {
                // Matches area_code exactly and keeps only rows with active_flag == 1.
                result = _configWorkStationRepository.QueryList(it =>
                    it.area_code == areaCode && it.active_flag == 1);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return result;
        }

        /// <summary>
        /// 根据资源编码和工序编码获取资源数据
        /// </summary>
        /// <param name="areaCode">资源编码</param>
        /// <param name="processCode">工序编码</param>
        /// <returns></returns>
        public List<config_workstation> GetWorkStationByAreaAndProcess(string areaCode, string processCode)
        {
            var result = new List<config_workstation>();
            try
            {
                // Adds an exact process_code match to the area and active filters of the overload
                // above.
                result = _configWorkStationRepository.QueryList(it =>
                    it.area_code == areaCode && it.active_flag == 1 && it.process_code == processCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return result;
        }

        /// <summary>
        /// 根据资源编码和工序编码获取资源数据
        /// </summary>
        /// <param name="areaCode">资源编码</param>
        /// <param name="processCode">工序编码</param>
        /// <param name="isDg">工位条码</param>
        /// <returns></returns>
        public List<config_workstation> GetWorkStationByAreaAndProcess(string areaCode, string processCode, bool isDg)
        {
            var result = new List<config_workstation>();
            try
            {
                result = isDg ? _configWorkStationRepository.QueryList(it =>
                    it.area_code == areaCode && it.active_flag == 1 && it.process_code == processCode) :
                    _configWorkStationRepository.QueryList(it =>
                    it.area_code == areaCode && it.active_flag == 1 && it.process_code == processCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return result;
        }

        #endregion

        #region 工单属性下拉设置

        /// <summary>
        /// 获取工单属性下拉数据
        /// </summary>
        /// <returns></returns>
        public List<WoAttributeOption> GetWoAttributeOption(string req)
        {
            var list = new List<WoAttributeOption>();

            // Code and name are passed as empty strings and req goes into the third argument, the
            // slot AddRuleAttributeOption fills with "rule".
            list = _woAttributeOptionRepository.GetAttributeOptionList("", "", req);

            return list;
        }

        /// <summary>
        /// 新增工单属性下拉数据
        /// </summary>
        /// <param name="model">工单属性下拉参数</param>
        /// <returns></returns>
        public string AddRuleAttributeOption(AddRuleAttributeOptionModel model, string userName)
        {
            // Validates, rejects an existing code and name pair of the "rule" kind, then inserts.
            // On success it returns the new Id as a string by reading the row back; the user name
            // comes from the parameter, not from the model.
            var msg = "";
            try
            {
                var validator = new AddRuleAttributeOptionModelValidator();
                var res = validator.Validate(model);
                if (!res.IsValid)
                {
                    return res.Errors[0].ErrorMessage;
                }

                // The duplicate check uses the same three arguments as the read-back below, so a
                // row found here is the same row the read-back would return.
                if (_woAttributeOptionRepository.GetAttributeOptionList(model.code, model.name, "rule")
                    .Any())
                {
                    return $"名称：{model.name},编码为：{model.code}已存在，无法新增";
                }

                // Unlike AddWoAttributeOption, this path also stores the SQL text and the type
                // from the model.
                var woAttributeOption = new WoAttributeOption
                {
                    Code = model.code,
                    Name = model.name,
                    CreateUser = userName,
                    LastEditUser = userName,
                    CreateTime = DateTime.Now,
                    LastEditTime = DateTime.Now,
                    Sqlstring = model.sql,
                    Type = model.type,
                };

                if (_woAttributeOptionRepository.AddAttributeOption(woAttributeOption) <= 0)
                {
                    return "属性下拉新增失败";
                }

                // Reads the inserted row back to get its generated Id. Indexing [0] on an empty
                // result throws ArgumentOutOfRangeException, which the catch reports with the
                // generic exception message.
                return  _woAttributeOptionRepository.GetAttributeOptionList(model.code, model.name, "rule")[0].Id.ToString();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }

        /// <summary>
        /// 新增工单属性下拉数据
        /// </summary>
        /// <param name="model">工单属性下拉参数</param>
        /// <returns></returns>
        public string AddWoAttributeOption(AddWoAttributeOptionModel model)
        {
            // Same steps as AddRuleAttributeOption but with an empty third argument and no SQL or
            // type. It returns the new Id as a string, or a message.
            var msg = "";
            try
            {
                var validator = new AddWoAttributeOptionModelValidator();
                var res = validator.Validate(model);
                if (!res.IsValid)
                {
                    return res.Errors[0].ErrorMessage;
                }

                if (_woAttributeOptionRepository.GetAttributeOptionList(model.Code, model.Name, "").Any())
                {
                    return "已存在，无法新增";
                }

                var woAttributeOption = new WoAttributeOption
                {
                    Code = model.Code,
                    Name = model.Name,
                    CreateUser = model.UserName,
                    LastEditUser = model.UserName,
                    CreateTime = DateTime.Now,
                    LastEditTime = DateTime.Now,
                };

                if (_woAttributeOptionRepository.AddAttributeOption(woAttributeOption) <= 0)
                {
                    return "属性下拉新增失败";
                }
                // The read-back uses the same code, name and empty type as the duplicate check
                // above; [0] on an empty result lands in the catch.
                return _woAttributeOptionRepository.GetAttributeOptionList(model.Code, model.Name, "")[0].Id.ToString();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }

        /// <summary>
        /// 更新工单属性下拉数据
        /// </summary>
        /// <param name="model">工单属性下拉参数</param>
        /// <returns></returns>
        public string UpdateWoAttributeOption(OperateWoAttributeOptionModel model)
        {
            // Validates, confirms the Id exists, then changes only the Name; an empty string means
            // success.
            var msg = "";
            try
            {
                var validator = new OperateWoAttributeOptionModelValidator();
                var res = validator.Validate(model);
                if (!res.IsValid)
                {
                    return res.Errors[0].ErrorMessage;
                }

                // The Id is wrapped in a one-element list to reuse the id-list lookup that the
                // delete method also calls.
                if (!_woAttributeOptionRepository.GetAttributeOptionList(new List<int> {model.Id}).Any())
                {
                    return "不存在，无法修改";
                }

                if (!_woAttributeOptionRepository.UpdateAttributeOption(model.Id, model.Name))
                {
                    return "属性下拉修改失败";
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }

        /// <summary>
        /// 删除工单属性下拉数据
        /// </summary>
        /// <param name="model">工单属性下拉参数</param>
        /// <returns></returns>
        public string DeleteWoAttributeOption(DeleteWoAttributeOptionModel model)
        {
            // Returns an empty string on success and a message otherwise, including for a null
            // Ids, because ToList is called inside the try.
            var msg = "";
            try
            {
                var ids = model.Ids.ToList();
                if (!ids.Any())
                {
                    return Lang.KH2(132565L, "未选择任何工单属性", Array.Empty<string>());
                }

                // Any() passes when at least one id exists, so a mix of existing and missing ids
                // still sends the whole list to the delete.
                if (!_woAttributeOptionRepository.GetAttributeOptionList(ids).Any())
                {
                    return "选择的工单属性不存在，无法删除";
                }

                if (!_woAttributeOptionRepository.DelAttributeOption(ids))
                {
                    return "删除失败";
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }

        #endregion

        #region 产线

        public List<df_lines> GetLineOption(string areaCode)
        {
            // A null or empty areaCode returns every active line; otherwise only active lines with
            // that exact area_code.
            if (!string.IsNullOrEmpty(areaCode))
            {
                return _dfLinesRepository.QueryList(x => x.active_flag == 1 && x.area_code == areaCode);
            }
            return _dfLinesRepository.QueryList(x => x.active_flag == 1);
        }

        #endregion

        #region 产品属性下拉设置

        /// <summary>
        /// 获取产品属性下拉数据
        /// </summary>
        /// <returns></returns>
        public List<config_products_attr> getPrdAttributeOption()
        {
            // Pass-through with no try; the same full list is loaded by the add, update and delete
            // methods below for their in-memory checks.
            return _configProductsAttrRepository.GetPrdAttributeDataList();
        }

        /// <summary>
        /// 新增产品属性下拉数据
        /// </summary>
        /// <param name="model">产品属性下拉参数</param>
        /// <returns></returns>
        public string AddPrdAttributeOption(AddWoAttributeOptionModel model)
        {
            // Validates, then rejects a Code that already exists; Name takes no part in the
            // duplicate check. On success it returns an empty string, not the new Id as the
            // work-order attribute adds do.
            var msg = "";
            try
            {
                var validator = new AddWoAttributeOptionModelValidator();
                var res = validator.Validate(model);
                if (!res.IsValid)
                {
                    return res.Errors[0].ErrorMessage;
                }

                // Loads every product attribute and filters in memory, so the cost grows with the
                // size of the table.
                var prdDataList = _configProductsAttrRepository.GetPrdAttributeDataList();
                var prdData = prdDataList.FindAll(x => x.Code == model.Code);
                if (prdData.Count > 0)
                {
                    return "已存在，无法新增";
                }

                var configProductsAttr = new config_products_attr
                {
                    Code = model.Code,
                    Name = model.Name,
                    CreateUser = model.UserName,
                    LastEditUser = model.UserName,
                    CreateTime = DateTime.Now,
                    LastEditTime = DateTime.Now,
                };

                // Any result of zero or less is treated as a failed insert.
                if (_configProductsAttrRepository.AddPrdAttributeData(configProductsAttr) <= 0)
                {
                    return "产品属性新增失败";
                }

            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }

        /// <summary>
        /// 更新产品属性下拉数据
        /// </summary>
        /// <param name="model">产品属性下拉参数</param>
        /// <returns></returns>
        public string UpdatePrdAttributeOption(OperateWoAttributeOptionModel model)
        {
            // Existence is checked in memory by Id against the full list, and the update changes
            // only Name.
            var msg = "";
            try
            {
                var validator = new OperateWoAttributeOptionModelValidator();
                var res = validator.Validate(model);
                if (!res.IsValid)
                {
                    return res.Errors[0].ErrorMessage;
                }

                var prdDataList = _configProductsAttrRepository.GetPrdAttributeDataList();
                var prdData = prdDataList.FindAll(x => x.Id == model.Id);

                if (prdData.Count == 0)
                {
                    return "不存在，无法修改";
                }

                if (!_configProductsAttrRepository.UpdatePrdAttributeOption(model.Id, model.Name))
                {
                    return "属性下拉修改失败";
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }

        /// <summary>
        /// 删除产品属性下拉数据
        /// </summary>
        /// <param name="model">工单属性下拉参数</param>
        /// <returns></returns>
        public string DeletePrdAttributeOption(DeleteWoAttributeOptionModel model)
        {
            // Returns an empty string on success; a null Ids is caught and reported with the
            // generic exception message.
            var msg = "";
            try
            {
                var ids = model.Ids.ToList();
                if (!ids.Any())
                {
                    return Lang.KH2(132565L, "未选择任何工单属性", Array.Empty<string>());
                }

                var prdDataList = _configProductsAttrRepository.GetPrdAttributeDataList();
                // Keeps every attribute whose Id is in model.Ids. Example: Ids [3, 9] with only 3
                // stored gives a count of 1, so DelPrdAttributeOption is still called with [3, 9].
                var prdData = prdDataList.FindAll(x => model.Ids.IndexOf(x.Id)>-1);

                if (prdData.Count == 0)
                {
                    return "不存在，无法删除";
                }

                if (!_configProductsAttrRepository.DelPrdAttributeOption(ids))
                {
                    return "删除失败";
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }

        /// <summary>
        /// 获取产品属性数据
        /// </summary>
        /// <returns></returns>
        public List<object> GetPrdAttributeData(string product_code)
        {
            // Pass-through with no try; the shape of each object is set by the repository.
            return _configProductsAttrRepository.GetPrdAttributeData(product_code);
        }

        
        /// <summary>
        /// 获取联产品为
        /// </summary>
        /// <returns></returns>
        public List<object> GetJointPrdData(string product_code)
        {
            // Pass-through with no try; the shape of each object is set by the repository.
            return _configProductsAttrRepository.GetJointPrdData(product_code);
        }

        /// <summary>
        /// 插入联产品数据
        /// </summary>
        /// <returns></returns>
        public string AddJointPrdData(jointPrdModel model)
        {
            // There is no try, so exceptions reach the caller. An empty string means the joint
            // product was added.
            string msg = string.Empty;
            // A count above zero means the joint product is already bound, so it is rejected
            // before any row is built.
            if (_configProductsAttrRepository.CheckJointPrdData(model.joint_product) > 0)
            {
                return Lang.KH2(21168L, "联产品已被绑定", Array.Empty<string>());
            }

            // createtime is stored as DateTime.Now.ToString(), which formats with the server's
            // current culture, so the stored text format follows that setting.
            config_products_joint config_Products_Joint = new config_products_joint
            {
                joint_product = model.joint_product,
                power_grade = model.power_grade,
                final_grade = model.final_grade,
                product_code = model.product_code,
                createtime = DateTime.Now.ToString(),
                creater = model.creater
            };

            if (_configProductsAttrRepository.AddJointPrdData(config_Products_Joint) < 1)
            {
                msg = Lang.KH2(21169L, "联产品信息添加失败", Array.Empty<string>());
            }
            return msg;
        }

        /// <summary>
        /// 删除联产品数据
        /// </summary>
        /// <returns></returns>
        public string DeleteJointPrdData(string joint_product,string creater)
        {
            // There is no transaction and no try. An empty string means both the delete and its
            // log entry succeeded.
            string msg = string.Empty;

            // The row is read before the delete so the log below can copy its grade and product
            // fields; after the delete it could no longer be read.
            var joint_prd_data = _configProductsAttrRepository.GetJointPrd(joint_product).FirstOrDefault();

            if (!_configProductsAttrRepository.DeleteJointPrdData(joint_product))
            {
                msg = Lang.KH2(40211L, "删除失败", Array.Empty<string>());
                return msg;
            }

            config_products_joint_del_log log = new config_products_joint_del_log
            {
                joint_product = joint_prd_data.joint_product,
                power_grade = joint_prd_data.power_grade,
                final_grade = joint_prd_data.final_grade,
                product_code = joint_prd_data.product_code,
                createtime = DateTime.Now.ToString(),
                creater = creater
            };

            // The log is written after the delete, so a log failure returns a message while the
            // joint product stays deleted.
            if (_configProductsAttrRepository.DelJointPrdLog(log) < 1)
            {
                msg = Lang.KH2(21170L, "日志添加失败", Array.Empty<string>());
            }

            return msg;
        }

        /// <summary>
        /// 新增产品属性值
        /// </summary>
        /// <param name="model">工单属性下拉参数</param>
        /// <returns></returns>
        public string AddPrdAttData(AddPrdAttributeDataModel model)
        {
            // Allows one value per attribute per product: any existing row for the ProductCode and
            // AttributeId pair blocks the insert. An empty string means success.
            var msg = "";
            try
            {
                if (_configProductsAttrRepository.GetPrdAttrDataList(model.ProductCode, model.AttributeId).Count > 0)
                {
                    return "已存在，无法新增";
                }

                var configProductsAttrData = new config_products_data
                {
                    Code = model.Code,
                    AttributeId = model.AttributeId,
                    Description = model.Description,
                    CreateUser = model.UserName,
                    CreateTime = DateTime.Now,
                    ProductCode = model.ProductCode
                };

                if (_configProductsAttrRepository.AddPrdAttData(configProductsAttrData) <= 0)
                {
                    return "产品属性值新增失败";
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }

        #region 产品自定义属性值
        /// <summary>
        /// Existence is checked by product code and attribute id, while the update itself is
        /// addressed by model.Id and changes only Code and Description. An empty string means
        /// success.
        /// </summary>
        public string UpdatePrdAttrData(AddPrdAttributeDataModel model) {
            var msg = "";
            try
            {
                if (_configProductsAttrRepository.GetPrdAttrDataList(model.ProductCode, model.AttributeId).Count == 0)
                {
                    return "不存在，无法更新";
                }

                if (!_configProductsAttrRepository.UpdatePrdAttrData(model.Id, model.Code, model.Description))
                {
                    return "产品属性值修改失败";
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }
        #endregion

        #region 新增数据源组
        /// <summary>
        /// Creates a source group of type "prd" that is active, using model.Code as the group name
        /// and model.Name as its description. An empty string means success.
        /// </summary>
        public string AddSourceGroup(AddWoAttributeOptionModel model)
        {
            var msg = "";

            try
            {
                // Only the groups returned for flag 1 are searched, with an exact, case-sensitive
                // name match on Code.
                var dfSourceGroup = _dfSourceGroupRepository.GetSourceGroupForOption(1).FindAll(x => x.source_group_name == model.Code);
                if (dfSourceGroup.Count > 0)
                {
                    return "已存在，无法新增";
                }

                var dfSourceGroup_new = new df_source_group
                {
                    active_flag=1,
                    source_group_name=model.Code,
                    source_group_desc=model.Name,
                    source_group_type="prd"
                };

                // A false result from the repository returns the failure message; nothing else is
                // written before it, so nothing needs to be undone.
                if (!_dfSourceGroupRepository.AddDFSourceGroup(dfSourceGroup_new))
                {
                    return "自定义产品属性新增失败";
                }

            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                msg = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return msg;
        }
        #endregion
        #endregion
    }
}
