/*
 * Repository contract for work-order packing conditions, nameplate power-grade settings,
 * work-order label fields and the workstations assigned to a work order. Pack conditions are read,
 * added, updated and deleted per work order. Nameplate rows are looked up by work order, product,
 * family and grade codes. Workstation assignments are listed, saved and deleted by id.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IWoPackConditionRepository : IRepository<WoPackCondition>
    {
        List<WoPackCondition> GetWoPackCondition(string workOrder);

        int AddWoPackCondition(WoPackCondition model);

        bool DelWoPackCondition(string workOrder);

        bool UpdateWoPackCondition(WoPackCondition model);

        List<NameplatePowerGradeConfig> GetNamePlate(string workorder, string product_code, string family_code, string current_grade, string power_grade);

        /// <summary>
        /// Takes the same filters as GetNamePlate with final_grade added.
        /// </summary>
        List<NameplatePowerGradeConfig> GetNamePlateByFinalGrade(string workorder, string product_code, string family_code, string current_grade, string power_grade, string final_grade);

        bool UpdateNamePlate(NameplatePowerGradeConfig model);

        bool AddNameplateModel(List<NampeplatModel> list);

        bool UpdateWorkOrderLabel(string workorder, string label);

        bool UpdateWorkOrderBorderLabel(string workorder, string label);

        bool AddNamePlate(NameplatePowerGradeConfig model);

        List<distributeWksByWo> GetdistributeWksByWo(string workorder);

        List<config_workstation> GetdistributeWks();

        /// <summary>
        /// Returns an int rather than a bool, like AddWoPackCondition and DeletedistributeWks.
        /// </summary>
        int SavedistributeWks(distributeWksByWo model);

        List<distributeWksByWo> GetdistributeWksById(int id);

        int DeletedistributeWks(int id);

        /// <summary>
        /// 工单的物料包装条件（PartNeeded 不为空的条件）
        /// </summary>
        List<WoPackCondition> GetWoPackCondition(string workOrder, int count);

        /// <summary>
        /// 工单的成品功率包装条件（power_type 不为空的条件）
        /// </summary>
        List<WoPackCondition> GetFGPackCondition(string workOrder);
    }
}
