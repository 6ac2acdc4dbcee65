/*
 * Handles edits to coding-rule detail sections, transfer work orders, and nameplate power grades
 * and labels, mostly by checking inputs and passing them to repositories. The rule-detail updates
 * follow a fixed order: validate the model, load the section by Id, load its parent rule by the
 * section's CodingRule_Code, refuse if that rule is locked, refuse if a checked product is already
 * signed off, and only then write. Write-style methods return an empty string when they succeed,
 * and otherwise a message from Lang.KH2. List-style methods log any exception and return whatever
 * list they hold, which is empty if the repository call threw. The methods share no state beyond
 * the injected repositories and logger.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Entity.L8;
using FluentValidation;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using Apewer;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService : IWorkOrderSettingService
    {

        /// <summary>
        /// 编码规则 更新参数属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateRuleDetail(UpdateCodeRuleDetailModel model)
        {
            // Stays empty unless the catch block replaces it, so an empty return means every check
            // and the update passed.
            string res = "";

            // 初始化验证器
            UpdateCodeRuleDetailModelValidator validator = new UpdateCodeRuleDetailModelValidator();
            //  post请求数据进行验证
            var postResult = validator.Validate(model);
            //  如果验证未通过
            if (!postResult.IsValid)
            {
                // Only the first validation error reaches the caller; any further errors from the
                // same validation are dropped.
                return postResult.Errors[0].ErrorMessage;
            }

            try
            {
                

                // The section is looked up by model.Id, and an empty list is the only not-found
                // signal; the method never checks how many rows came back beyond that.
                List<rule_CodeSectionConfig> selectList = _codeSectionRepository.GetCodeSectionUnique(model.Id);

                //  数据不存在
                if (!selectList.Any())
                {
                    return Lang.KH2(131938, "编码规则细节不存在"); 
                }


                // Cannot be null here because the list was just shown to be non-empty; if several
                // rows share the Id, only the first one's rule code is used.
                var codeSelect = selectList.FirstOrDefault();

                // The parent rule is found through the section's CodingRule_Code rather than
                // anything in the model, so the lock check always applies to the rule that owns
                // this section.
                List<rule_CodeRuleConfig> codeRuleSelectList = _codeRuleRepository.GetRuleByCode(codeSelect.CodingRule_Code);

                if (!codeRuleSelectList.Any())
                {
                    return Lang.KH2(131932, "编码规则不存在");
                }

                rule_CodeRuleConfig? codeRule = codeRuleSelectList.FirstOrDefault();

                // A locked rule blocks the change before any product check or write happens.
                if (codeRule.isLocking_Flag == true)
                {
                    return Lang.KH2(132594, "编码规则已锁定，无法修改");
                }
                

                // Only IsProduct equal to 1 triggers the product check; any other value skips it,
                // and CheckData is then not used at all in this method.
                if(model.IsProduct == 1)
                {
                    New_ProductAuthorizedState? productAuthorized = _productAuthorizedStateRepository.GetProductState(model.CheckData);

                    if (productAuthorized == null)
                    {
                        return Lang.KH2(131934, "产品数据状态已不存在");
                    }

                    // A product whose Authorized_state is true counts as signed off, and its rule
                    // details can no longer be edited.
                    if (productAuthorized.Authorized_state)
                    {
                        return Lang.KH2(131935, "产品已签核");
                    }
                }

                

                // Writes model.Remark onto the section with this Id; a false result from the
                // repository turns into a failure message instead of an exception.
                if (!_codeSectionRepository.UpdateRule(model.Id, model.Remark))
                {
                    return Lang.KH2(132151, "修改失败");
                }
            }
            catch (Exception ex)
            {
                // Only exceptions reach here; the early returns inside the try block bypass this,
                // so their messages go back unchanged and are not logged.
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }


            return res;
        }

        /// <summary>
        /// 编码规则 更新参数属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateRuleDetailNew(UpdateCodeRuleDetailNewModel model)
        {
            // Empty on success; the catch sets a different failure message than UpdateRuleDetail
            // uses for the same situation.
            string res = "";

            // 初始化验证器
            UpdateCodeRuleDetailNewModelValidator validator = new UpdateCodeRuleDetailNewModelValidator();
            //  post请求数据进行验证
            var postResult = validator.Validate(model);
            //  如果验证未通过
            if (!postResult.IsValid)
            {
                // As in UpdateRuleDetail, only the first validation error is returned.
                return postResult.Errors[0].ErrorMessage;
            }


            try
            {
                //  查看编码规则细节参数是否存在
                List<rule_CodeSectionConfig> selectList = _codeSectionRepository.GetCodeSectionUnique(model.Id);
                //  数据不存在
                if (selectList.Count == 0)
                {
                    // Uses Count rather than Any, but an empty list means the same thing here: no
                    // section exists for this Id.
                    return Lang.KH2(131931, "编码规则细节不存在");
                }

                var codeSelect = selectList.FirstOrDefault();

                // Resolves the owning rule from the section so the lock check below applies to the
                // right rule.
                List<rule_CodeRuleConfig> codeRuleSelectList = _codeRuleRepository.GetRuleByCode(codeSelect.CodingRule_Code);

                if (!codeRuleSelectList.Any())
                {
                    return Lang.KH2(131932, "编码规则不存在");
                }

                rule_CodeRuleConfig? codeRule = codeRuleSelectList.FirstOrDefault();

                // A locked rule stops the call before either SQL lookup or any write.
                if (codeRule.isLocking_Flag == true)
                {
                    return Lang.KH2(131933, "编码规则已锁定，无法修改");
                }

                // With IsProduct equal to 1, CheckData is used as the product key here; below, it
                // is also used as the work order for the attribute lookup and the saved row.
                if (model.IsProduct == 1)
                {
                    New_ProductAuthorizedState? productAuthorized = _productAuthorizedStateRepository.GetProductState(model.CheckData);

                    if (productAuthorized == null)
                    {
                        return Lang.KH2(131934, "产品数据状态已不存在");
                    }

                    if (productAuthorized.Authorized_state)
                    {
                        return Lang.KH2(131935, "产品已签核");
                    }
                }

                // Both queries alias their columns to source_group_name, source_group_desc,
                // source_value and source_desc, so the dynamic reads of result[0] further down
                // work whichever query produced the row.
                List<object>? result = null;

                // The first lookup finds at most one attribute row where the work order equals
                // CheckData and the attribute code equals Remark, and joins its option to get the
                // group code and name. Single quotes in both values are doubled so they stay
                // inside the SQL string literals.
                result = _dfSourceRepository.GetBySQL("SELECT top 1 a.Code as source_value,\r\n                a.Description as source_desc,\r\n                a.WorkOrder,\r\n                b.Code as source_group_name,\r\n                b.Name as source_group_desc\r\n                FROM mes_main.[dbo].[WoAttributeData] a\r\n                LEFT JOIN mes_main.dbo.WoAttributeOption b on a.AttributeId = b.Id where a.WorkOrder = '" + model.CheckData?.Replace("'", "''") + "' and a.Code = '" + model.Remark?.Replace("'", "''") + "'");

                // The group-level lookup is used only when the work order has no matching
                // attribute of its own.
                if (result.Count == 0 )
                {
                    // The fallback matches the group by model.Code and the value by model.Remark
                    // in the generic source tables. It can return several rows, but only the first
                    // row is read later.
                    result = _dfSourceRepository.GetBySQL("select a.source_group_name, a.source_group_desc, b.source_value ,b.source_desc from \r\n                    mes_main.dbo.df_source_group a\r\n                    left join mes_main.dbo.df_source b\r\n                    on a.source_group_name = b.source_group_name where a.source_group_name = '" + model.Code?.Replace("'", "''") + "' and b.source_value = '" + model.Remark?.Replace("'", "''") + "'");

                    if (result.Count == 0)
                    {
                        // Reached only when neither lookup matched, so nothing has been written
                        // yet.
                        return Lang.KH2(131939, "该属性代码不存在");
                    }
                }


                //  查找是否存在
                rule_Create_NewWorkorder? select = _ruleCreateNewWorkOrderRepository.QuerySingle(it => it.workorder == model.CheckData && it.Attribute == model.Attribute && it.SourceGroup_Code == model.Code);

                // The existing record is matched on work order, attribute and group code together,
                // so each such combination holds at most the one row this method keeps.
                if (select == null)
                {
                    // A new row takes its group and source code and description from the first
                    // lookup row, and its work order and attribute from the model.
                    rule_Create_NewWorkorder insertRow = new rule_Create_NewWorkorder
                    {
                        workorder = model.CheckData,
                        SourceGroup_Code = ((dynamic)result[0]).source_group_name,
                        SourceGroup_Desc = ((dynamic)result[0]).source_group_desc,
                        Source_Code = ((dynamic)result[0]).source_value,
                        Source_Desc = ((dynamic)result[0]).source_desc,
                        Attribute = model.Attribute
                    };

                    // The complete flag is copied from the model on both the insert and the update
                    // path.
                    insertRow.container_complete = model.complete;

                    _ruleCreateNewWorkOrderRepository.AddSingleBool(insertRow);
                }
                else
                {
                    // On update, the group code and description are left as they were; only the
                    // source code, its description and the complete flag change. Remark is used
                    // directly because both queries matched their source value against it.
                    select.Source_Code = model.Remark;
                    select.Source_Desc = ((dynamic)result[0]).source_desc;

                    select.container_complete = model.complete;

                    _ruleCreateNewWorkOrderRepository.UpdateSingle(select);
                }

                // 修改备注
                rule_CodeSectionConfig? codeSectionSelect = _codeSectionRepository.QuerySingle(it => it.CodingRule_Code == codeSelect.CodingRule_Code && it.CodeSection_Code == model.Code);
                // Finds the section of the same rule whose CodeSection_Code equals model.Code,
                // which may differ from the section loaded by Id, and copies the remark onto it
                // when it is found.
                if (codeSectionSelect != null)
                {
                    codeSectionSelect.remark = model.Remark;
                }

                

                // Runs after the work-order row has already been inserted or updated, so a false
                // result here leaves that row changed even though the caller receives a failure
                // message.
                if (!_codeSectionRepository.UpdateSingle(codeSectionSelect))
                {
                    return Lang.KH2(131940, "属性参数修改失败");
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // The message set here is also the result when an exception happens after the
                // work-order row was written.
                res = Lang.KH2(20816, "属性参数修改失败了");
            }


            return res;
        }

        /// <summary>
        /// 新增转灌工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddTWOData(config_transfer_wo model)
        {
            // Passes the model straight through and returns the repository's integer result
            // unchanged; there is no validation or exception handling here.
            return _configTransferWORepository.AddTWOData(model);
        }

        /// <summary>
        /// 删除转灌工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DelData(config_transfer_wo model)
        {
            // Pass-through. The repository's string is returned as is, and exceptions propagate to
            // the caller.
            return _configTransferWORepository.DelData(model);
        }

        /// <summary>
        /// 获取特定工单详情
        /// </summary>
        /// <param name="wo"></param>
        /// <returns></returns>
        public List<object> GetDetailList(string wo)
        {
            // The counter is captured by the lambda below, which numbers rows from 1 in the order
            // the repository returns them; for example, three rows get No values 1, 2 and 3.
            int index;
            List<object> list = new();
            try
            {

                // Rows are re-projected into anonymous objects so callers get the row number plus
                // this fixed set of grading and range fields.
                List<config_transfer_wo> ls = _configTransferWORepository.GetDetailList(wo);
                index = 0;
                ls.ForEach(x =>
                {
                    index++;
                    list.Add(new
                    {
                        No = index,
                        x.workorder,
                        x.final_grade,
                        x.lower_power,
                        x.upper_power,
                        x.power_grade,
                        x.lower_current,
                        x.upper_current,
                        x.current_grade,
                        x.qc_type,
                        x.ex_workorder,
                        x.grade_type
                    });
                });
                // If projection throws partway, the catch logs the error and the rows added so far
                // are still returned by the final return.
                return list;

            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return list;
        }

        /// <summary>
        ///获取转灌工单列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetList()
        {
            // Same numbering as GetDetailList, but applied to every transfer work order rather
            // than to one work order.
            int index;
            List<object> list = new();
            try
            {

                // No filter is passed, so the result holds all rows the repository returns.
                List<config_transfer_wo> ls = _configTransferWORepository.GetList();
                index = 0;
                ls.ForEach(x =>
                {
                    index++;
                    list.Add(new
                    {
                        No = index,
                        x.workorder,
                        x.final_grade,
                        x.lower_power,
                        x.upper_power,
                        x.power_grade,
                        x.lower_current,
                        x.upper_current,
                        x.current_grade,
                        x.qc_type,
                        x.ex_workorder,
                        x.grade_type
                    });
                });
                return list;
           
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            // Reached only after an exception; the list is empty if the repository call itself
            // threw.
            return list;
        }

        /// <summary>
        /// 修改转灌工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateData(config_transfer_wo model)
        {
            return _configTransferWORepository.UpdateData(model);
        }

        /// <summary>
        /// 获取转灌工单列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetWorkOrderList()
        {
            // Numbered from 1 in repository order, like the other list methods, but each entry
            // carries only the work order and area code.
            int index;
            List<object> list = new();
            try
            {

                List<WorkorderModel> ls = _configTransferWORepository.GetWorkOrderList();
                index = 0;
                ls.ForEach(x =>
                {
                    index++;
                    list.Add(new
                    {
                        No = index,
                        //转灌工单
                        x.workorder,
                        //类型/电池片型号
                        x.area_code
                    });
                });
                // Failures are not signalled to the caller other than through a shorter or empty
                // list.
                return list;
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return list;
        }

        /// <summary>
        /// 获取铭牌功率
        /// </summary>
        /// <param name="wo"></param>
        /// <returns></returns>
        public List<dynamic> GetNamePlatePower(string wo)
        {
            // Initialized so that an exception in the repository call still returns an empty list
            // rather than null.
            List<dynamic> list = new();
            try
            {
                // The repository's list replaces the initial one entirely; nothing is added or
                // renumbered here.
                list = _normalGearRepository.GetNormalPlatePowerList(wo);

            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return list;
        }

        /// <summary>
        /// 更改功率卡控等级
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateNampeplatPowerGrade(UpdateNamePlatePowernModel model)
        {
            // Empty on success, whether the row was updated or newly added.
            string res = "";

            try
            {
               

                // Builds the full row from the model for both the update and the insert path. Key
                // and NotacoriaCode are fixed to empty strings, Flag to 1, and both timestamps to
                // the current local time, so an update also resets CreatTime.
                var insertModel = new NameplatePowerGradeConfig()
                {
                    workorder = model.workorder,
                    product_code = model.product_code,
                    family_code = model.family_code,
                    power_grade = model.power_grade,
                    current_grade = model.current_grade,
                    vmp = model.vmp,
                    imp = model.imp,
                    voc = model.voc,
                    isc = model.isc,
                    Key = "",
                    Flag = 1,
                    final_grade = model.final_grade,
                    lrmq = model.lrmq,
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
                    nameplate = model.nameplate,
                    NotacoriaCode = ""
                };

                // Replaced by one of the two lookups below; it only decides whether to update or
                // insert.
                var selectList = new List<NameplatePowerGradeConfig>();

                // For two specific Config.Profile values the existing-row check also matches
                // final_grade; for every other profile it matches only work order, product,
                // family, current grade and power grade.
                if(Config.Profile != "蠡县英利" && Config.Profile != "天津英利")
                {
                    selectList = _woPackConditionRepository.GetNamePlate(model.workorder, model.product_code, model.family_code, model.current_grade, model.power_grade);
                }
                else
                {
                    selectList = _woPackConditionRepository.GetNamePlateByFinalGrade(model.workorder, model.product_code, model.family_code, model.current_grade, model.power_grade, model.final_grade);
                }


                // Any match leads to an update with insertModel, otherwise an insert, so the same
                // call works as an upsert.
                if (selectList.Any())
                {
                    if (!_woPackConditionRepository.UpdateNamePlate(insertModel))
                    {
                        // Reuses the same message number as other update failures in this file.
                        return Lang.KH2(131909, "更新失败");
                    }       
                }
                else
                {
                    if (!_woPackConditionRepository.AddNamePlate(insertModel))
                    {
                        return Lang.KH2(132362, "新增失败");
                    }
                }
                
                


            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }
            return res;
        }

        /// <summary>
        /// 新增铭牌型号
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public string AddNameplateModel(List<NampeplatModel> list)
        {
            // Empty unless the repository reports failure or throws.
            string res = "";

            try
            {
                // The whole list goes to the repository in one call, and a single false result is
                // reported as a failed insert.
                if (!_woPackConditionRepository.AddNameplateModel(list))
                {
                    return Lang.KH2(131909, "插入失败");
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }
            return res;
        }


        #region 铭牌铭牌换模版

        /// <summary>
        /// 更改铭牌标签
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        public string UpdateNampeplatLabel(string workorder, string label)
        {
            // Empty string on success; otherwise one of the two messages below.
            string res = "";

            try
            {
                // The work order and label are passed to the repository unchanged, with no check
                // for empty values.
                if (!_woPackConditionRepository.UpdateWorkOrderLabel(workorder, label))
                {
                    return Lang.KH2(131909, "更新失败");
                }


            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }
            return res;
        }

        /// <summary>
        /// 更改白光标签
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        public string UpdateBorderLabel(string workorder, string label)
        {
            // Follows the same pattern as UpdateNampeplatLabel, but calls the repository's
            // border-label update.
            string res = "";

            try
            {
                // A false result means the repository did not apply the change, and the caller
                // gets the generic update-failure message.
                if (!_woPackConditionRepository.UpdateWorkOrderBorderLabel(workorder, label))
                {
                    return Lang.KH2(131909, "更新失败");
                }


            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }
            return res;
        }

        /// <summary>
        /// 获取铭牌标签
        /// </summary>
        /// <param name="wo"></param>
        /// <returns></returns>
        public List<object> GetNampeplateLabel(string wo)
        {
            // Empty by default, so a repository exception yields an empty list rather than null.
            List<object> list = new();
            try
            {
                // Returns the repository's label rows for this work order as they come, with no
                // numbering.
                list = _normalGearRepository.GetNormalPlateLabel(wo);

            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return list;
        }


        /// <summary>
        /// 获取铭牌模板代码
        /// </summary>
        /// <returns></returns>
        public List<object> GetNameplateTemplateCode()
        {
            // Empty by default so that an exception still returns a usable list.
            List<object> list = new();
            try
            {
                // Takes no filter; whatever template codes the repository returns are handed back
                // directly.
                list = _normalGearRepository.GetNameplateTemplateCode();

            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return list;
        }

        #endregion
    }
}
