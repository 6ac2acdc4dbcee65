/*
 * Data-access contract for separator rule settings, built on IRepository of
 * Ruler_SeparatorRuleSetting. It adds lookups by work order and separator line, by id, and by
 * model for duplicate checks. It also inserts settings and their log rows, and deletes by id or by
 * work order, areas and lines.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    public interface IRulerSeparatorRuleSettingRepository : IRepository<Ruler_SeparatorRuleSetting>
    {
        List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingList(string workOrder, string separatorLine);

        List<Ruler_SeparatorRuleSetting_defect_group> GetRulerSeparatorRuleSettingDefectGroupList();

        int AddData(Ruler_SeparatorRuleSetting model);
        int AddLog(Ruler_SeparatorRuleSetting_Log model);

        List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingUnique(Ruler_SeparatorRuleSetting model);
        List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingGroupUnique(List<Ruler_SeparatorRuleSetting> model, List<config_defect_group> defects);

        bool DeleteRulerSeparatorRuleSetting(int id);

        List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingUnique(int id);

        bool DeleteSeparatorRuleSetting(string workOrder, string workAreas, string separatorLines);

        /// <summary>
        /// Takes no filter and returns void, so callers learn neither what was removed nor whether
        /// it succeeded; single rows are added through
        /// InsertRuler_SeparatorRuleSetting_defect_group.
        /// </summary>
        void DeleteRuler_SeparatorRuleSetting_defect_group();

        List<config_defect_group> GetDefectGroup();

        int InsertRuler_SeparatorRuleSetting_defect_group(Ruler_SeparatorRuleSetting_defect_group ruleSetting_Defect_Group);

    }
}
