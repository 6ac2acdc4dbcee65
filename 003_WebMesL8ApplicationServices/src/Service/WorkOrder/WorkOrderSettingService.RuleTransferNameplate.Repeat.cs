/*
 * Handles part of the work-order settings service: editing code-section remarks and work-order
 * attribute choices, keeping transfer work-order configuration, and reading or writing nameplate
 * power grades and label settings. Most methods guard their input and then pass the storage work
 * to a repository field of the partial class. Examples are the code section, code rule, product
 * state, source, transfer configuration, pack condition and normal gear repositories. Write
 * methods return an empty string on success and otherwise a message from a validator or from
 * Lang.KH2, so callers test for emptiness. List methods log any exception and return whatever list
 * they had built, which may be empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using FluentValidation;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.SQL;

using WebMes_L8.Infrastructure.Entity.L8;
using NPOI.SS.Formula.Functions;
using WebMes_L8.Infrastructure.Repositories.IWorkOrder;
using Microsoft.VisualBasic;
using Apewer.Extensions;
using WebMes_L8.Infrastructure.Dto;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService : IWorkOrderSettingService
    {

        /// <summary>
        /// Changes the remark of one code section once four checks pass: the section exists, its
        /// parent rule exists and is not locked, and for product checks the product state exists
        /// and is not yet authorized. Returns an empty string on success, otherwise the first
        /// message that applies.
        /// </summary>
        public string UpdateRuleDetail(UpdateCodeRuleDetailModel model)
        {
            string res = "";
            // Only the validator's first error message is returned; any later errors are dropped.
            UpdateCodeRuleDetailModelValidator updateCodeRuleDetailModelValidator = new UpdateCodeRuleDetailModelValidator();
            var validateResult = updateCodeRuleDetailModelValidator.Validate(model);
            if (!validateResult.IsValid)//验证输入参数
            {
                return validateResult.Errors[0].ErrorMessage;
            }

            try
            {
                // Looks the section up by Id. An empty result stops here, before the rule lookup
                // that needs the section's CodingRule_Code.
                var coderule = _codeSectionRepository.GetCodeSectionUnique(model.Id);
                if (!coderule.Any())
                {
                    return Lang.KH2(131938L, "编码规则细节不存在", Array.Empty<string>());
                }
                var code = coderule.FirstOrDefault();
                // The rule comes from the section's CodingRule_Code, so the lock flag checked
                // belongs to the rule that owns this section. Only the first matching rule is
                // looked at.
                var rule = _codeRuleRepository.GetRuleByCode(code.CodingRule_Code);
                if (!rule.Any())
                {
                    return Lang.KH2(131932L, "编码规则不存在", Array.Empty<string>());
                }
                else if (rule.FirstOrDefault().isLocking_Flag)
                {
                    return Lang.KH2(132594L, "编码规则已锁定，无法修改", Array.Empty<string>());
                }
                // Only IsProduct equal to 1 runs the product check, with CheckData used as the
                // product key; any other value skips it.
                if (model.IsProduct == 1)
                {
                    var product = _productAuthorizedStateRepository.GetProductState(model.CheckData);
                    if (product == null)
                    {
                        return Lang.KH2(131934L, "产品数据状态已不存在", Array.Empty<string>());
                    }
                    else if (product.Authorized_state)
                    {
                        return Lang.KH2(131935L, "产品已签核", Array.Empty<string>());
                    }
                }
                // A false result from the repository becomes a failure message; true leaves res
                // empty, which means success.
                if (!_codeSectionRepository.UpdateRule(model.Id, model.Remark))
                {
                    return Lang.KH2(132151L, "修改失败", Array.Empty<string>());
                }
            }
            catch (Exception e)
            {
                // The exception is logged with its message and stack trace and turned into a
                // general error message, so it does not reach the caller.
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                res = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return res;
        }

        /// <summary>
        /// Runs the same guard chain as UpdateRuleDetail and then records the chosen attribute
        /// option for a work order. The option code in Remark must exist either in the work order's
        /// own attribute data or in the shared source groups. The work-order attribute row is then
        /// inserted or updated, and the section's remark is set to the option.
        /// </summary>
        public string UpdateRuleDetailNew(UpdateCodeRuleDetailNewModel model)
        {
            string res = "";
            UpdateCodeRuleDetailNewModelValidator updateCodeRuleDetailModelValidator = new UpdateCodeRuleDetailNewModelValidator();
            var validateResult = updateCodeRuleDetailModelValidator.Validate(model);
            if (!validateResult.IsValid)//验证输入参数
            {
                return validateResult.Errors[0].ErrorMessage;
            }

            try
            {
                var coderule = _codeSectionRepository.GetCodeSectionUnique(model.Id);
                // An empty section lookup stops here, before FirstOrDefault would give null to the
                // rule lookup.
                if (coderule.Count == 0)
                {
                    return Lang.KH2(131931L, "编码规则细节不存在", Array.Empty<string>());
                }
                var codeSelect = coderule.FirstOrDefault();
                var rule = _codeRuleRepository.GetRuleByCode(codeSelect.CodingRule_Code);
                if (!rule.Any())
                {
                    return Lang.KH2(131932L, "编码规则不存在", Array.Empty<string>());
                }
                else if (rule.FirstOrDefault().isLocking_Flag)
                {
                    return Lang.KH2(131933L, "编码规则已锁定，无法修改", Array.Empty<string>());
                }
                if (model.IsProduct == 1)
                {
                    var product = _productAuthorizedStateRepository.GetProductState(model.CheckData);
                    if (product == null)
                    {
                        return Lang.KH2(131934L, "产品数据状态已不存在", Array.Empty<string>());
                    }
                    else if (product.Authorized_state)
                    {
                        return Lang.KH2(131935L, "产品已签核", Array.Empty<string>());
                    }
                }
                // Single quotes are doubled so each value can sit inside the quoted literals of
                // the SQL text below; for example O'Neil becomes O''Neil. A null value stays null
                // and is interpolated as empty text.
                var checkData = model.CheckData?.Replace("'", "''");
                var remark = model.Remark?.Replace("'", "''");
                var code = model.Code?.Replace("'", "''");
                // First tries the attribute data tied to this work order (CheckData), matching the
                // option Code against Remark; top 1 keeps at most one row.
                var sourceList = _dfSourceRepository.GetBySQL($@"SELECT top 1 a.Code as source_value,
                a.Description as source_desc,
                a.WorkOrder,
                b.Code as source_group_name,
                b.Name as source_group_desc
                FROM mes_main.[dbo].[WoAttributeData] a
                LEFT JOIN mes_main.dbo.WoAttributeOption b on a.AttributeId = b.Id where a.WorkOrder = '{checkData}' and a.Code = '{remark}'");
                if (sourceList.Count == 0)//寻找不到在去寻找代码抽象是否存在改选项
                {

                    // Fallback lookup: the source group named by Code must hold a source value
                    // equal to Remark. Both queries alias their columns to the same names, so
                    // either result fills the same fields.
                    sourceList = _dfSourceRepository.GetBySQL($@"select a.source_group_name, a.source_group_desc, b.source_value ,b.source_desc from 
                    mes_main.dbo.df_source_group a
                    left join mes_main.dbo.df_source b
                    on a.source_group_name = b.source_group_name where a.source_group_name = '{code}' and b.source_value = '{remark}'");
                    // The option was found in neither place, so nothing is written.
                    if (sourceList.Count == 0)
                    {
                        return Lang.KH2(131939L, "该属性代码不存在", Array.Empty<string>());
                    }
                }
                // The existing row is matched on work order, attribute and source group code taken
                // from the model, not from the source row found above.
                var updateModel = _ruleCreateNewWorkOrderRepository.QuerySingle(it => it.workorder == model.CheckData && it.Attribute == model.Attribute && it.SourceGroup_Code == model.Code);
                if (updateModel == null)
                {

                    // A new row takes its group and option codes and descriptions from the first
                    // source row found, and container_complete from the model.
                    var addModel = new rule_Create_NewWorkorder { workorder = model.CheckData, SourceGroup_Code = sourceList[0].source_group_name, SourceGroup_Desc = sourceList[0].source_group_desc, Source_Code = sourceList[0].source_value, Source_Desc = sourceList[0].source_desc, Attribute = model.Attribute, container_complete = model.complete };
                    _ruleCreateNewWorkOrderRepository.AddSingleBool(addModel);
                }
                else
                {
                    // Remark equals the matched source value in both queries, so this stores the
                    // same code that the insert branch would store.
                    updateModel.Source_Code = model.Remark;
                    updateModel.Source_Desc = sourceList[0].source_desc;
                    updateModel.container_complete = model.complete;
                    _ruleCreateNewWorkOrderRepository.UpdateSingle(updateModel);
                }
                // The section to update has the owning rule's code and a section code equal to the
                // model's Code; its remark is set to the chosen option.
                var codesctionupdate = _codeSectionRepository.QuerySingle(it => it.CodingRule_Code == codeSelect.CodingRule_Code && it.CodeSection_Code == model.Code);
                if (codesctionupdate != null)
                {
                    codesctionupdate.remark = model.Remark;
                }

                if (!_codeSectionRepository.UpdateSingle(codesctionupdate))
                {
                    return Lang.KH2(131940L, "属性参数修改失败", Array.Empty<string>());
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                // Any exception here is reported with an attribute-update failure message rather
                // than the general error message.
                res = Lang.KH2(20816L, "属性参数修改失败了", Array.Empty<string>());
            }

            return res;
        }

        /// <summary>
        /// 增加总配置转制工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddTWOData(config_transfer_wo model)
        {
            // Passes straight through to the transfer configuration repository and returns its
            // result unchanged.
            return _configTransferWORepository.AddTWOData(model);
        }

        /// <summary>
        /// 删除总配置转制工单数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DelData(config_transfer_wo model)
        {
            // Passes straight through; the repository builds the returned message.
            return _configTransferWORepository.DelData(model);
        }

        /// <summary>
        /// Turns the transfer configuration rows of one work order into anonymous objects numbered
        /// from 1. For example, three rows get Ids 1, 2 and 3 in repository order.
        /// </summary>
        public List<object> GetDetailList(string wo)
        {
            var list = new List<object>();
            try
            {
                int i;
                var datas = _configTransferWORepository.GetDetailList(wo);
                i = 0;
                // i is captured by the lambda, and ++i adds one before the value is used, so the
                // first row gets 1.
                datas.ForEach(x =>
                {
                    list.Add(new { Id = ++i, Workorder = x.workorder, Final_grade = x.final_grade, Lower_power = x.lower_power, Upper_power = x.upper_power, Power_grade = x.power_grade, Lower_current = x.lower_current, Upper_current = x.upper_current, Current_grade = x.current_grade, QC_type = x.qc_type, Ex_workorder = x.ex_workorder, Grade_type = x.grade_type });
                });
                return list;
            }
            catch (Exception e)
            {
                // If an exception occurs partway, the rows already added stay in the returned
                // list.
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return list;
        }

        /// <summary>
        /// Uses the same projection and numbering as GetDetailList, but over every configuration
        /// row the repository returns.
        /// </summary>
        public List<object> GetList()
        {
            var list = new List<object>();
            try
            {
                int i;
                var datas = _configTransferWORepository.GetList();
                i = 0;
                datas.ForEach(x =>
                {
                    list.Add(new { Id = ++i, Workorder = x.workorder, Final_grade = x.final_grade, Lower_power = x.lower_power, Upper_power = x.upper_power, Power_grade = x.power_grade, Lower_current = x.lower_current, Upper_current = x.upper_current, Current_grade = x.current_grade, QC_type = x.qc_type, Ex_workorder = x.ex_workorder, Grade_type = x.grade_type });
                });
                return list;
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return list;
        }
        /// <summary>
        /// 更新总配置数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>

        public string UpdateData(config_transfer_wo model)
        {
            // Passes straight through; the repository decides the returned message.
            return _configTransferWORepository.UpdateData(model);
        }

        /// <summary>
        /// 查询工单信息
        /// </summary>
        /// <returns></returns>
        public List<object> GetWorkOrderList()
        {
            // Lists work orders with a running Id starting at 1.
            var list = new List<object>();
            try
            {
                int i;
                var datas = _configTransferWORepository.GetWorkOrderList();
                i = 0;
                datas.ForEach(x =>
                {
                    // Only workorder and area_code are taken, and area_code is exposed under the
                    // name Final_grade.
                    list.Add(new { Id = ++i, Workorder = x.workorder, Final_grade = x.area_code });
                });
                return list;
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return list;
        }


        /// <summary>
        /// 获取銘牌功率等級
        /// </summary>
        /// <param name="wo"></param>
        /// <returns></returns>
        public List<object> GetNamePlatePower(string wo)
        {
            var res = new List<object>();
            try
            {
               // If this call throws, res keeps the empty list it started with, so the caller gets
               // no rows instead of an exception.
               res= _normalGearRepository.GetNormalPlatePowerList(wo);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return res;
        }

        public string UpdateNampeplatPowerGrade(UpdateNamePlatePowernModel model)
        {
            string res = "";
            try
            {
                // The record always carries Flag 1, an empty Key and an empty NotacoriaCode, with
                // both timestamps set to the current local time. All other fields are copied from
                // the model.
                var nameplate = new NameplatePowerGradeConfig {
                    Key="",
                    Flag = 1,
                    workorder = model.workorder,
                    product_code = model.product_code,
                    family_code = model.family_code,
                    final_grade = model.final_grade,
                    power_grade = model.power_grade,
                    current_grade= model.current_grade,
                    vmp = model.vmp,
                    imp = model.imp,
                    voc = model.voc,
                    isc = model.isc,
                    reserved1 = model.reserved1,
                    reserved2 = model.reserved2,
                    reserved3 = model.reserved3,
                    reserved4 = model.reserved4,
                    reserved5 = model.reserved5,
                    reserved6 = model.reserved6,
                    reserved7 = model.reserved7,
                    reserved8 = model.reserved8,
                    reserved9 = model.reserved9,
                    reserved10 = model.reserved10,
                    reserved11 = model.reserved11,
                    reserved12 = model.reserved12,
                    reserved13 = model.reserved13,
                    reserved14 = model.reserved14,
                    reserved15 = model.reserved15,
                    reserved16 = model.reserved16,
                    reserved17 = model.reserved17,
                    reserved18 = model.reserved18,
                    reserved19 = model.reserved19,
                    CreatTime = DateTime.Now,
                    LastUpdateTime = DateTime.Now,
                    NotacoriaCode = ""
                };
                List<NameplatePowerGradeConfig> nameplates = new List<NameplatePowerGradeConfig>();
                // The lookup that decides between update and insert depends on Config.Profile. One
                // specific profile value also matches on final_grade; every other profile matches
                // on work order, product, family, current grade and power grade only.
                if (Config.Profile != "蠡县英利")
                {
                    nameplates = _woPackConditionRepository.GetNamePlate(model.workorder, model.product_code, model.family_code, model.current_grade, model.power_grade);
                }
                else//蠡县使用新方法
                {
                    nameplates = _woPackConditionRepository.GetNamePlateByFinalGrade(model.workorder, model.product_code, model.family_code, model.current_grade, model.power_grade, model.final_grade);
                }
                // Any existing match leads to an update with the record built above, and no match
                // leads to an insert. Each path returns a message on failure and an empty string
                // on success.
                if (nameplates.Any()) {
                    if (!_woPackConditionRepository.UpdateNamePlate(nameplate)) {
                        return res = Lang.KH2(131909L, "更新失败", Array.Empty<string>());
                    }
                }
                else
                {
                    if (!_woPackConditionRepository.AddNamePlate(nameplate))
                    {
                        return res = Lang.KH2(132362L, "新增失败", Array.Empty<string>());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                res = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return res;
        }
        /// <summary>
        /// Hands the whole list to the repository in one call; a false result gives an
        /// insert-failure message.
        /// </summary>
        public string AddNameplateModel(List<NampeplatModel> list)
        {
            string res = "";
            try
            {
                if (!_woPackConditionRepository.AddNameplateModel(list))
                {
                    return res = Lang.KH2(131909L, "插入失败", Array.Empty<string>());
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                res = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }

            return res;
        }
        public string UpdateNampeplatLabel(string workorder, string label)
        {
            string res = "";
            try
            {
                // A false result from the label update gives an update-failure message; true
                // returns an empty string.
                if (!_woPackConditionRepository.UpdateWorkOrderLabel(workorder, label))
                    {
                        return res = Lang.KH2(131909L, "更新失败", Array.Empty<string>());
                    }
               

            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                res = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }
            return res;
        }

        public string UpdateBorderLabel(string workorder, string label)
        {
            string res = "";
            try
            {
                // Works like UpdateNampeplatLabel but writes the border label through a separate
                // repository call.
                if (!_woPackConditionRepository.UpdateWorkOrderBorderLabel(workorder, label))
                {
                    return res = Lang.KH2(131909L, "更新失败", Array.Empty<string>());
                }


            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
                res = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }
            return res;
        }

        public List<object> GetNampeplateLabel(string wo)
        {
            var res = new List<object>();
            try
            {
                // Same pattern as GetNamePlatePower: an exception is logged and an empty list is
                // returned.
                res = _normalGearRepository.GetNormalPlateLabel(wo);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return res;
        }

        public List<object> GetNameplateTemplateCode()
        {
            var res = new List<object>();
            try
            {
                // Takes no work order; any exception leaves the empty list as the result.
                res = _normalGearRepository.GetNameplateTemplateCode( );
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return res;
        }
    }
}
