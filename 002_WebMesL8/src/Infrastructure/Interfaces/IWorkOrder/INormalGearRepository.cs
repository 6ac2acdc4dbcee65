using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository for gear mappings of a work order; the type field tells the kinds apart.
    /// </summary>
    public interface INormalGearRepository : IRepository<NormalGear>
    {
        /// <summary>
        /// 获取工单的等级对应列表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="type">类型 Gear：等级对应 maprule：判档 Diff：IV差异值管控 Transfer:条码转工单等级对应 Seal：等级对应(封尘用)S-Gear</param>
        /// <returns></returns>
        List<object> GetNormalGearList(string workOrder, string type);

        /// <summary>
        /// Has no type filter, so it returns every type (Gear, maprule, Diff, Transfer, Seal) for
        /// the work order.
        /// </summary>
        List<object> GetNormalGearList(string workOrder);//获取工单的等级对应列表（不分类型，会获取所有的数据）

        /// <summary>
        /// 获取唯一键的等级对应(workOrder/gear/type/managerData)
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="type">类型 Gear：等级对应 maprule：判档 Diff：IV差异值管控 Transfer:条码转工单等级对应 Seal：等级对应(封尘用)S-Gear</param>
        /// <param name="gear"></param>
        /// <param name="managerData">管理数据：当type=Gear时，为等级；当type=maprule时，为判档条件(-或flux比值)</param>
        /// <returns></returns>
        List<NormalGear> GetCheckSingle(string workOrder, string type, string gear, string managerData);

        /// <summary>
        /// Returns a list even though it looks up a single id.
        /// </summary>
        List<NormalGear> GetNormalGearById(int id);

        /// <summary>
        /// Call GetCheckSingle first to avoid adding a duplicate of the unique key
        /// workOrder/gear/type/managerData.
        /// </summary>
        int AddNormalGear(NormalGear model);

        /// <summary>
        /// Deletes by id; the overload below deletes by the full unique key.
        /// </summary>
        bool DeleteNormalGear(int id);
        /// <summary>
        /// Deletes by the same four-part key that GetCheckSingle uses.
        /// </summary>
        bool DeleteNormalGear(string workOrder, string gear, string type, string managerData);


        /// <summary>
        /// Finds the rows for a work order that share a given manager data value and type.
        /// </summary>
        List<NormalGear> GetNormalGearBlow(string workOrder, string managerData, string type);

        /// <summary>
        /// Deletes the rows matched by the same three fields as GetNormalGearBlow.
        /// </summary>
        bool DeleteNormalGearBlow(string workOrder, string managerData, string type);

        /// <summary>
        /// 获取特性GEAR定义表对应工单数据
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        List<NormalGear> GetNormalGearByWo(string workOrder);

        /// <summary>
        /// Rows of one type, used to validate a new entry before it is added.
        /// </summary>
        List<NormalGear> GetNormalGearForCheck(string workOrder, string type);

        /// <summary>
        /// 获取N/P等级下拉菜单
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        List<object> GetNormalPlatePowerList(string workOrder);

        /// <summary>
        /// 获取温度等级
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        List<object> GetTempGradeGear(string workOrder);

        /// <summary>
        /// 获取N/P等级
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        List<object> GetNormalPlateLabel(string workOrder);

        /// <summary>
        /// 获取标签方案代码
        /// </summary>
        /// <returns></returns>
        List<object> GetNameplateTemplateCode();

        /// <summary>
        /// 获取标签方案代码
        /// </summary>
        /// <param name="system_number"></param>
        /// <returns></returns>
        List<object> GetNameplateTemplateByCode(string system_number);

        /// <summary>
        /// 插入标签方案代码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        int AddNameplateTemplateCode(config_nameplate_template_code model);

        /// <summary>
        /// 插入标签方案代码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        int AddNamePlateModle(List<config_nameplate_template> model);

        /// <summary>
        /// 删除标签方案
        /// </summary>
        /// <param name="system_number"></param>
        /// <returns></returns>
        bool DeleteNameplateTemplateCode(string system_number);

        /// <summary>
        /// 删除标签方案
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        bool DeleteNamePlateModle(List<object> list);

        /// <summary>
        /// 查询工单下的方案Modle
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        List<object> GetNamePlateModle(string workOrder);

        /// <summary>
        /// Returns the nameplate model currently set for the work order as a single string.
        /// </summary>
        string GetNamePlateModleNow(string workOrder);

        /// <summary>
        /// 根据code查询描述
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        List<object> GetWorkOrder(string workOrder);

        /// <summary>
        /// Nameplate power grade configuration for the work order.
        /// </summary>
        List<NameplatePowerGradeConfig> GetNamePlatePowerGradeConfig(string workOrder);

        /// <summary>
        /// 功率所在的正常功率档（Min <= pmax < Max）
        /// </summary>
        string GetSnPowerGrade(decimal? pmax);
    }
}
