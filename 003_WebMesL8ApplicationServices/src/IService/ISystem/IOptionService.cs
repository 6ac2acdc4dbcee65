/*
 * Supplies option lists for configuration screens. Most Get...Option members return entity or
 * view-model lists, often narrowed by one argument such as an area code, rule type or flag. The
 * Get...PageList members take a paging model each and wrap results in PageItem<T>. Add, Update and
 * Delete members mostly report their outcome as a string, but DelOptions returns bool and
 * AddSource returns an int. Several names are overloaded, so the arguments a caller passes pick
 * the variant, as with GetWorkStationOption and GetWorkStationByAreaAndProcess.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Application.Services.IService.ISystem
{
    public interface IOptionService
    {
        /// <summary>
        /// 获取某表中权限标识的整数值
        /// authority 分权标识字段
        /// </summary>
        /// <returns></returns>
        List<object> GetSourceList(GetSourceModel model);

        /// <summary>
        /// Takes a df_source entity directly instead of a view model, and returns an int instead of
        /// a status string.
        /// </summary>
        int AddSource(df_source model);

        /// <summary>
        /// 通过获取代码查询代码内容
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string Search(AddOptionModel model);

        /// <summary>
        /// 根据条件删除
        /// </summary>
        /// <returns></returns>
        bool DelOptions(DelOptionModel model);

        /// <summary>
        /// 带验证的删除，适用于被引用计数大于0不允许删除的代码表
        /// </summary>
        /// <returns></returns>
        string DelOptionsWithCheck(DelOptionModel model);

        /// <summary>
        /// material的带验证的删除
        /// </summary>
        /// <returns></returns>
        string DelOptionsWithCheckMaterial(DelOptionModel model);

        /// <summary>
        /// 获取主件类型的主件列表
        /// </summary>
        /// <returns></returns>
        List<master_part> GetMasterPartOption(string partType);


        List<config_process_group> GetProcessGroupOption();

        // <summary>
        /// 查询所有的Area Code，Area Name
        /// </summary>
        /// <returns></returns>
        List<df_areas> GetAreaOption();

        /// <summary>
        /// 根据代码分组查询代码列表
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        List<df_source> GetSourceOption(string groupName);

        /// <summary>
        /// Takes the same DelOptionModel as DelOptions and the checked deletes, but answers with a
        /// string like the checked ones.
        /// </summary>
        string DelProcessType(DelOptionModel model);

        List<rule_CodeRuleConfig> GetCodeRuleOption(string ruleType);

        /// <summary>
        /// Takes the same rule type as GetCodeRuleOption plus a long flag, and both return
        /// rule_CodeRuleConfig lists.
        /// </summary>
        List<rule_CodeRuleConfig> GetCodeRuleOptionByFlag(string ruleType, long flag);

        List<object> GetProductOption();

        List<df_wo_type> GetWoTypeOption();

        List<df_order_type> GetOrderTypeOption();

        List<customers> GetCustomerOption();

        List<OrderData> GetOrderDataOption();

        List<object> GetOrderOption();

        List<df_lines> GetLineOption(string areaCode);

        List<df_processes> GetProcessOption();

        /// <summary>
        /// 根据区域查询所选区域下的工艺制程
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        List<object> GetProcessesOptionByAreaCodeForQTime(string areaCode);

        List<WoSettingOption> GetWoSettingOption(string type);

        /// <summary>
        /// Unlike GetWoSettingOption, this takes a work order besides the type and returns
        /// SettingOption rather than WoSettingOption items.
        /// </summary>
        List<SettingOption> GetFixPackSetting(string type, string workOrder);

        List<wo_mfg> GetWoOption(string areaCode);

        List<df_source> GetDfSourceOption();

        List<df_part_type> GetDfPartTypeOption(string managerType);

        List<df_familys> GetDfFamilyOption();

        string AddDfFamily(AddDfFamilyModel model);

        string DeleteDfFamily(DelStringOptionModel model);

        /// <summary>
        /// Takes an int flag, as GetShiftTypeOption does, while GetCodeRuleOptionByFlag uses a
        /// long.
        /// </summary>
        List<df_source_group> GetSourceGroupOption(int flag);

        List<df_code_option> GetCodeOption();
        List<df_shift_type> GetShiftTypeOption(int flag);
        List<ClassesTime> GetClassTime();

        List<object> GetMenuOption();

        List<config_workstation> GetWorkStationOption();

        List<config_workstation> GetWorkStationOptionAll(string station);

        /// <summary>
        /// Returns one config_workstation for a wksId string instead of a list.
        /// </summary>
        config_workstation GetWorkStationById(string wksId);

        /// <summary>
        /// The string overload of GetWorkStationOption, and the parameterless overload above
        /// returns the same element type.
        /// </summary>
        List<config_workstation> GetWorkStationOption(string areaCode);

        List<config_workstation> GetWorkStationByAreaAndProcess(string areaCode, string processCode);

        /// <summary>
        /// Same as the two-argument overload plus a bool isDg, and both return config_workstation
        /// lists.
        /// </summary>
        List<config_workstation> GetWorkStationByAreaAndProcess(string areaCode, string processCode, bool isDg);

        /// <summary>
        /// 获取工单部分属性
        /// </summary>
        /// <returns></returns>
        List<WoAttributeOption> GetWoAttributeOption(string req);

        /// <summary>
        /// The only Add member here that takes a separate userName argument besides its model.
        /// </summary>
        string AddRuleAttributeOption(AddRuleAttributeOptionModel model,string userName);



        /// <summary>
        /// Work-order attribute members each take their own model type (Add, Operate, Delete) and
        /// answer with a string.
        /// </summary>
        string AddWoAttributeOption(AddWoAttributeOptionModel model);

        string UpdateWoAttributeOption(OperateWoAttributeOptionModel model);

        string DeleteWoAttributeOption(DeleteWoAttributeOptionModel model);

        /// <summary>
        /// Each paging member has its own request model, and the product and order pages carry
        /// untyped object rows.
        /// </summary>
        PageItem<df_source> GetSourcePageList(GetSourcePageModel model);

        PageItem<df_familys> GetDfFamilyPageList(GetDfFamilyPageModel model);
        PageItem<master_part> GetMasterPartPageList(GetMasterPartPageModel model);

        PageItem<object> GetProductPageList(GetProductPageModel model);
        PageItem<object> GetOrderPageList(GetOrderPageModel model);
        PageItem<customers> GetCustomerPageList(GetCustomerPage model);
        PageItem<rule_CodeRuleConfig> GetCodeRulePageList(GetCodeRulePage model);

        //配置-产品-属性插入
        List<config_products_attr> getPrdAttributeOption();

        /// <summary>
        /// Product attribute members reuse the work-order attribute models, so both families accept
        /// the same request shapes.
        /// </summary>
        string AddPrdAttributeOption(AddWoAttributeOptionModel model);

        string UpdatePrdAttributeOption(OperateWoAttributeOptionModel model);

        string DeletePrdAttributeOption(DeleteWoAttributeOptionModel model);

        List<object> GetPrdAttributeData(string product_code);

        List<object> GetJointPrdData(string product_code);

        string AddJointPrdData(jointPrdModel model);

        /// <summary>
        /// Takes two plain strings, a joint product and a creater, instead of a model like
        /// AddJointPrdData.
        /// </summary>
        string DeleteJointPrdData(string joint_product,string creater);

        /// <summary>
        /// AddPrdAttData and UpdatePrdAttrData share AddPrdAttributeDataModel, so one model shape
        /// serves both create and edit.
        /// </summary>
        string AddPrdAttData(AddPrdAttributeDataModel model);


        string UpdatePrdAttrData(AddPrdAttributeDataModel model);

        /// <summary>
        /// Takes AddWoAttributeOptionModel, the same model as AddWoAttributeOption and
        /// AddPrdAttributeOption.
        /// </summary>
        string AddSourceGroup(AddWoAttributeOptionModel model);
    }
}
