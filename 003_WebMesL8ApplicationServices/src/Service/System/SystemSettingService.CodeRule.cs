/*
 * Manages settings rules behind a service: copying separator rules from one work order to others
 * on a line, deleting separator rule settings by id, and maintaining code rules and their sections
 * (add, edit, lock, unlock, status change, delete, section replacement), plus releasing a
 * workstation binding and listing or adding network scanners. Most methods return an empty string
 * on success and a localized message on failure, and turn caught exceptions into a logged error
 * plus a generic "执行异常" message. Only the separator copy and the section replacement group their
 * writes in a unit-of-work transaction; the other methods call the repositories one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.System
{
    public partial class SystemSettingService : ISystemSettingService
    {
        /// <summary>
        /// 复制隔离规则至某个工单
        /// </summary>
        /// <param name="separatorLine"></param>
        /// <param name="outs"></param>
        /// <param name="workorder"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <exception cref="System.Exception"></exception>
        public Ruler_SeparatorRuleSetting[] CopySeparatorRuleOutSetting(string separatorLine, string[] outs, string workorder, string username)
        {
            // Guards run before any lookup, so a missing line, source work order or target list
            // fails with an exception instead of a returned message.
            if (separatorLine.IsEmpty()) throw new ArgumentNullException(nameof(separatorLine));
            if (workorder.IsEmpty()) throw new ArgumentNullException(nameof(workorder));
            if (outs.IsEmpty()) throw new ArgumentNullException(nameof(outs));

            // The rules of the source work order on this line form the template; with none there
            // is nothing to copy, so the method throws rather than returning an empty result.
            var srcRules = GetRulerSeparatorRuleSettingList(workorder, separatorLine);
            if (srcRules.Count == 0) throw new Exception(Lang.First2(90325, "工单【{0}】在产线【{1}】中没有规则，无法导入。", workorder, separatorLine));

            // Rules and logs are only gathered in memory first, so nothing is written until the
            // transaction below.
            var outRules = new List<Ruler_SeparatorRuleSetting>();
            var logs = new List<Ruler_SeparatorRuleSetting_Log>();

            foreach (var out_workorder in outs)
            {
                // A target work order that already has any rule on this line is skipped as a
                // whole; its existing rules are never merged with or overwritten by the copy.
                var exist_rules = GetRulerSeparatorRuleSettingList(out_workorder, separatorLine);
                if (exist_rules.Count != 0) continue;

                foreach (var src_rule in srcRules)
                {
                    // Every rule field is carried over, but id is reset to 0 so the repository
                    // inserts a new row, and workorder is switched to the target. Example: 3
                    // source rules and targets [A, B] with B already configured give 3 new rules,
                    // all for A.
                    var out_rule = new Ruler_SeparatorRuleSetting
                    {
                        Serial_status = src_rule.Serial_status, El_Grade = src_rule.El_Grade, Exterior_grade = src_rule.Exterior_grade, Final_grade = src_rule.Final_grade, Power_grade = src_rule.Power_grade,
                        Current_grade = src_rule.Current_grade, Work_areas = src_rule.Work_areas, Separator_lines = src_rule.Separator_lines,
                        Separator_positions = src_rule.Separator_positions, Module_Color = src_rule.Module_Color, Battery_Color = src_rule.Battery_Color, Temp_Gear = src_rule.Temp_Gear,
                        MoreCode_Check = src_rule.MoreCode_Check, Nameplate_detection = src_rule.Nameplate_detection, Energy_detection = src_rule.Energy_detection,
                        Color_detection = src_rule.Color_detection, Jxh_grade = src_rule.Jxh_grade, ny_result = src_rule.ny_result,

                        id = 0, workorder = out_workorder
                    };
                    // One log entry is produced per copied rule, so outRules and logs always have
                    // the same count.
                    outRules.Add(out_rule);

                    // 生成日志记录
                    var log = GenerateLogRecord(src_rule, $"CopyRules from [{workorder}]", username, null, null);
                    logs.Add(log);
                }
            }

            // All inserts and logs go through one transaction, so a failure while adding them
            // leaves no partial copy behind.
            _unitOfWork.InTran(() =>
            {
                foreach (var rule in outRules)
                {
                    _rulerSeparatorRuleSettingRepository.AddData(rule);
                }
                foreach (var log in logs)
                {
                    _rulerSeparatorRuleSettingRepository.AddLog(log);
                }
            });
            // The returned array holds the source rules, not the newly created copies.
            return srcRules.ToArray();
        }

        /// <summary>
        /// Deletes separator rule settings one id at a time and reports failures per id instead of
        /// stopping at the first one.
        /// </summary>
        public string DeleteRulerSeparatorRuleSetting(DeleteSeparatorRuleSettingModel model)
        {
            List<int> list = model.IdList.ToList();
            // An empty selection returns a message at once, with no repository calls.
            if (!list.Any())
            {
                return Lang.KH2(132592, "未选择数据");
            }

            List<string> errors = new List<string>();
            foreach (var item in list)
            {
                try
                {
                    // Existence is checked first so a missing id gets its own "不存在" message,
                    // distinct from a delete that ran and failed.
                    bool flag = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingUnique(item).Any();
                    //判断id是否存在
                    if (!flag)
                    {
                        errors.Add(Lang.KH2(130421, "【数据id：【{0}】】不存在", item.ToString()));
                        continue;
                    }

                    flag = _rulerSeparatorRuleSettingRepository.DeleteRulerSeparatorRuleSetting(item);
                    if (!flag)
                    {
                        errors.Add(Lang.KH2(130422, "【数据id：【{0}】】执行失败", item.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    errors.Add(Lang.KH2(130423, "【数据id：【{0}】】执行异常", item.ToString()));
                }
            }
            // The joined errors are the result: an empty string means every id was deleted.
            // Example: ids [1, 2, 3] where 2 is missing give a single message for id 2.
            return string.Join(",", errors);
        }

        /// <summary>
        /// Creates a new code rule, optionally cloning the sections of an existing rule into it.
        /// </summary>
        public string AddRule(AddRuleModel model)
        {
            var result = "";
            AddRuleModelValidator validator = new AddRuleModelValidator();
            var valiRt = validator.Validate(model);
            // Only the first validation error is returned, so the caller sees one problem at a
            // time.
            if (!valiRt.IsValid)
            {
                return valiRt.Errors[0].ErrorMessage;
            }
            try
            {
                // Rule codes act as unique keys here; any existing rule with this code blocks the
                // insert.
                bool flag = _codeRuleRepository.GetRuleByCode(model.RuleCode).Any();

                if (flag)
                {
                    return Lang.KH2(131768, "规则已存在");
                }

                // New rules always start unlocked; LockRule is the way to lock them.
                rule_CodeRuleConfig record = new rule_CodeRuleConfig()
                {
                    CodingRule_Code = model.RuleCode,
                    CodingRule_Describe = model.RuleDesc,
                    CodingRule_Type = model.RuleType,
                    CodingRule_Length = model.RuleLength,
                    StartingSerialNbr = model.StartingSerialNbr,
                    isLocking_Flag = false,//新增的默认是未锁定
                };
                flag = _codeRuleRepository.AddRule(record);
                if (flag)
                {
                    // Copying sections only runs after the rule row itself was added.
                    if (model.CopyRuleCode.NotEmpty())
                    {
                        List<rule_CodeSectionConfig> sections = _codeSectionRepository.GetCodeSectionByCodeRule(model.CopyRuleCode);
                        sections.ForEach(item =>
                        {
                            // Resetting id to 0 makes each copied section insert as a new row, and
                            // rewriting the rule code attaches it to the new rule, so the source
                            // rule's sections are left unchanged.
                            item.id = 0;
                            item.CodingRule_Code = model.RuleCode;
                        });
                        _codeSectionRepository.AddList(sections);
                    }
                    // Success is reported here whatever AddList returns.
                    return "";
                }

                return Lang.KH2(132362, "新增失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// Updates an existing code rule from the same model and validator used by AddRule.
        /// </summary>
        public string EditRule(AddRuleModel model)
        {
            var result = "";
            AddRuleModelValidator validator = new AddRuleModelValidator();
            var valiRt = validator.Validate(model);
            if (!valiRt.IsValid)
            {
                return valiRt.Errors[0].ErrorMessage;
            }
            try
            {
                // The rule must already exist; an edit never creates one.
                bool flag = _codeRuleRepository.GetRuleByCode(model.RuleCode).Count <= 0;

                if (flag)
                {
                    return Lang.KH2(131770, "规则不存在");
                }

                // The record is rebuilt from the model rather than loaded, and its lock flag is
                // set to false before being passed to the repository.
                rule_CodeRuleConfig record = new rule_CodeRuleConfig()
                {
                    CodingRule_Code = model.RuleCode,
                    CodingRule_Describe = model.RuleDesc,
                    CodingRule_Type = model.RuleType,
                    CodingRule_Length = model.RuleLength,
                    StartingSerialNbr = model.StartingSerialNbr,
                    isLocking_Flag = false,
                };
                flag = _codeRuleRepository.EditRule(record);
                if (flag)
                {
                    return "";
                }

                return Lang.KH2(21111, "编辑失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// Locks a code rule by code after checking that it exists.
        /// </summary>
        public string LockRule(string ruleCode)
        {
            var result = "";
            if (string.IsNullOrEmpty(ruleCode))
            {
                return Lang.KH2(131769, "请选择规则");
            }
            try
            {
                bool flag = _codeRuleRepository.GetRuleByCode(ruleCode).Any();

                if (!flag)
                {
                    return Lang.KH2(131770, "规则不存在");
                }

                flag = _codeRuleRepository.LockRule(ruleCode);
                if (flag)
                {
                    return "";
                }

                return Lang.KH2(131771, "锁定失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// Unlocks a code rule, refusing when work orders or products still refer to it, unless the
        /// configured profile is the one excluded below.
        /// </summary>
        public string UnLockRule(string ruleCode)
        {
            var result = "";
            if (string.IsNullOrEmpty(ruleCode))
            {
                return Lang.KH2(131769, "请选择规则");
            }
            try
            {
                if (!_codeRuleRepository.GetRuleByCode(ruleCode).Any())
                {
                    return Lang.KH2(131770, "规则不存在");
                }

                // Under the profile compared here the usage checks are skipped and the rule is
                // unlocked directly.
                if (Config.Profile != "valbenex")
                {
                    // Work orders are checked before products, so when both use the rule only the
                    // work order list is reported.
                    var info = _workOrderInfoRepository.CheckCodeRule(ruleCode);
                    if (info.Any())
                    {
                        var workorders = info.Select(it => it.workorder).ToList();
                        var str = string.Join(",", workorders);
                        // The message lists every referring work order, joined by commas.
                        return Lang.KH2(131772, "【规则【{0}】】已被工单【{1}】使用", ruleCode, str);
                    }
                    var info2 = _cfgProductRepository.CheckCodeRule(ruleCode);
                    if (info2.Any())
                    {
                        var workorders = info2.Select(it => it.product_code).ToList();
                        var str = string.Join(",", workorders);
                        return Lang.KH2(131773, "【规则【{0}】】已被产品【{1}】使用", ruleCode, str);
                    }
                }
                var flag = _codeRuleRepository.UnLockRule(ruleCode);
                return flag ? "" : Lang.KH2(131774, "解锁失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// Sets a code rule's flag after validating the value and, for values 2 and 3, checking
        /// that nothing uses the rule.
        /// </summary>
        public string ChangeRuleStatus(string ruleCode, long flag)
        {
            var result = "";
            if (string.IsNullOrEmpty(ruleCode))
            {
                return Lang.KH2(131769, "请选择规则");
            }

            // Values above 3 are rejected before any lookup.
            if (flag > 3)
            {
                return Lang.KH2(131775, "状态参数无效");
            }

            try
            {
                List<rule_CodeRuleConfig> findResult = _codeRuleRepository.GetRuleByCode(ruleCode);
                if (!findResult.Any())
                {
                    return Lang.KH2(131770, "规则不存在");
                }

                // Flags 2 and 3 are treated like deletion: the messages say the rule is in use and
                // cannot be deleted.
                if (flag == 2 || flag == 3)
                {
                    var info = _workOrderInfoRepository.CheckCodeRule(ruleCode);
                    if (info.Any())
                    {
                        var workorders = info.Select(it => it.workorder).ToList();
                        var str = string.Join(",", workorders);
                        return Lang.KH2(131776, "【规则【{0}】】已被工单【{1}】使用，无法删除", ruleCode, str);
                    }
                    var info2 = _cfgProductRepository.CheckCodeRule(ruleCode);
                    if (info2.Any())
                    {
                        var workorders = info2.Select(it => it.product_code).ToList();
                        var str = string.Join(",", workorders);
                        return Lang.KH2(131777, "【规则【{0}】】已被产品【{1}】使用，无法删除", ruleCode, str);
                    }
                }

                // When several rows share the code, only the first returned one is updated.
                rule_CodeRuleConfig item = findResult.First();
                item.flag = flag;

                // The failure text is the delete message even when the flag is not 2 or 3.
                return _codeRuleRepository.UpdateSingle(item) ? "" : Lang.KH2(131747, "删除失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// Removes a code rule, its section details and writes a delete log, but only when no work
        /// order or product refers to it.
        /// </summary>
        public string DeleteRule(string ruleCode, string userName)
        {
            var result = "";
            if (string.IsNullOrEmpty(ruleCode))
            {
                return Lang.KH2(131769, "请选择规则");
            }

            try
            {
                bool isSucc;
                if (!_codeRuleRepository.GetRuleByCode(ruleCode).Any())
                {
                    return Lang.KH2(131770, "规则不存在");
                }

                // Same usage checks as ChangeRuleStatus; either match returns before anything is
                // deleted.
                var info = _workOrderInfoRepository.CheckCodeRule(ruleCode);
                if (info.Any())
                {
                    var workorders = info.Select(it => it.workorder).ToList();
                    var str = string.Join(",", workorders);
                    return Lang.KH2(131776, "【规则【{0}】】已被工单【{1}】使用，无法删除", ruleCode, str);
                }
                var info2 = _cfgProductRepository.CheckCodeRule(ruleCode);
                if (info2.Any())
                {
                    var workorders = info2.Select(it => it.product_code).ToList();
                    var str = string.Join(",", workorders);
                    return Lang.KH2(131777, "【规则【{0}】】已被产品【{1}】使用，无法删除", ruleCode, str);
                }

                //成功了，那就删除它
                isSucc = _codeRuleRepository.Delete(x => x.CodingRule_Code == ruleCode);
                // Details and the log are only handled once the rule row was deleted; each step's
                // failure returns its own plain message and stops the later steps.
                if (isSucc)
                {
                    var res = _codeRuleRepository.DeleteRuleDetail(ruleCode);
                    if (!res) return "编码规则明细删除失败";

                    // The log records who deleted which rule and when, with the time passed
                    // through Lucid.
                    var item = new delete_Rule_log()
                    {
                        CodingRule = ruleCode,
                        username = userName,
                        delete_time = DateTime.Now.Lucid()
                    };
                    // A return value of 0 from the insert counts as a failed log save.
                    if (_codeRuleRepository.Inserlogtable(item) == 0) return "删除日志保存失败";
                }

                return isSucc ? "" : Lang.KH2(131747, "删除失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// 更改编码规则子段
        /// </summary>
        public string UpdateRuleSection(UpdateRuleSectionModel model)
        {
            // Replaces all sections of a code rule with the submitted list inside one transaction.
            var result = "";
            UpdateRuleSectionModelValidator validator = new UpdateRuleSectionModelValidator();
            var valiRt = validator.Validate(model);
            if (!valiRt.IsValid)
            {
                return valiRt.Errors[0].ErrorMessage;
            }

            List<SectionCodeModel> sectionCodeModels = model.SectionCode.ToList();
            // An empty section list is rejected, so a rule cannot be cleared to no sections here.
            if (!sectionCodeModels.Any())
            {
                return Lang.KH2(131778, "未选择规则");
            }

            try
            {
                var rules = _codeRuleRepository.GetRuleByCode(model.RuleCode);
                if (!rules.Any())
                {
                    return Lang.KH2(131779, "编码规则不存在");
                }
                // Locked rules cannot have their sections changed; they must be unlocked first.
                if (rules.FirstOrDefault().isLocking_Flag)
                {
                    return Lang.KH2(131780, "编码规则已锁定，无法修改");
                }

                var cpRule = rules.FirstOrDefault();
                // The submitted section lengths must fit in the rule length. Example: a rule of
                // length 10 accepts sections 4+4+2=10 but rejects 4+4+3=11; a shorter total such
                // as 8 passes.
                int secLen = sectionCodeModels.Sum(it => it.SectionCodeLength);
                if (cpRule.CodingRule_Length < secLen)
                {
                    return Lang.KH2(131781, "规则长度不匹配");
                }

                bool flag;
                // Checks above return without a transaction; from here every failure path must
                // roll back before returning.
                _unitOfWork.BeginTran();

                // 如果改编码规则之前编码子段已存在，则原子段删除
                if (_codeSectionRepository.GetCodeSectionByCodeRule(model.RuleCode).Any())
                {
                    flag = _codeSectionRepository.DeleteSection(model.RuleCode);
                    if (!flag)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131782, "修改前，执行删除失败");
                    }
                }

                foreach (var v in sectionCodeModels)
                {
                    // Each section is validated inside the transaction, after the old sections
                    // were deleted, so an invalid section rolls back that deletion too.
                    var sectionRt = new SectionCodeModelValidator().Validate(v);
                    if (!sectionRt.IsValid)
                    {
                        _unitOfWork.RollBackTran();
                        return sectionRt.Errors[0].ErrorMessage;
                    }

                    // SectionCodeChange is stored as a boolean that is true only when the value is
                    // 1.
                    rule_CodeSectionConfig item = new rule_CodeSectionConfig()
                    {
                        CodingRule_Code = model.RuleCode,
                        CodeSection_Code = v.SectionCode,
                        CodeSection_Decs = v.SectionDesc,
                        remark = v.Remark,
                        CodeSection_Lenght = v.SectionCodeLength,
                        CodeSection_Change = v.SectionCodeChange == 1,
                        CodeSection_Seq = v.SectionCodeSeq,
                        CodeCategory = v.CodeAttributes,
                        startfrom = v.startfrom,
                        Sqlstring = v.codeSqlString,
                        Message = v.Message,
                        operation = v.operation,
                        replace = v.replace,
                    };
                    flag = _codeSectionRepository.AddSection(item);
                    if (!flag)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131783, "执行插入失败");
                    }
                }

                // Reaching the commit leaves result as the empty string, the success value.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Rollback here also covers exceptions thrown by any step after BeginTran.
                _unitOfWork.RollBackTran();

                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// Returns the process codes for a code, or an empty list when the repository throws, so
        /// callers cannot tell an error from no results.
        /// </summary>
        public List<object> GetProcessCode(string code)
        {
            List<object> processCodes = new List<object>();
            //处理步骤编码
            try
            {
                processCodes = _configWorkStationRepository.GetProcessCode(code);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return processCodes;
        }

        /// <summary>
        /// Frees a workstation binding by clearing its user and setting idle_flag to 1.
        /// </summary>
        public string ReleaseWorkstation(string wksId)
        {
            var result = "";
            try
            {
                var find = _configWorkstationIdleRepository.QuerySingle(x => x.wks_id == wksId);
                // A missing binding is reported as a message, not an exception.
                if (find is null)
                {
                    return Lang.KH2(131784, "机台绑定不存在");
                }

                find.username = null;
                find.idle_flag = 1;
                return _configWorkstationIdleRepository.UpdateSingle(find) ? "" : Lang.KH2(131785, "释放失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        public ConfigNetScanner[] ListNetScanner()
        {
            // Passes the scanner list straight through from the repository.
            return _configNetScanner.List();
        }

        public string AddNetScanner(ConfigNetScanner record = null)
        {
            // The record, which defaults to null, is passed unchanged to the repository, and its
            // result string is returned as is.
            return _configNetScanner.Add(record);
        }
    }
}
