/*
 * Reads and writes sorting rules in Ruler_SeparatorRuleSetting, the defect group rows linked to
 * them and a log table, all through the SqlSugar client Db from the Repository base. Rules are
 * listed per work order and sorting line, with empty grade fields shown as a fixed label.
 * Duplicate checks run in two steps: first an exact match on every grade and check field, then a
 * comparison of each match's defect group ids with a candidate set. Deleting rules leaves their
 * defect group links in place. DeleteRuler_SeparatorRuleSetting_defect_group later removes every
 * link whose setting_id no longer names a rule, so it belongs after any delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// Every query goes through Db, which the base class builds from the unit of work passed to the
    /// constructor.
    /// </summary>
    public class RulerSeparatorRuleSettingRepository : Repository<Ruler_SeparatorRuleSetting>, IRulerSeparatorRuleSettingRepository
    {
        public RulerSeparatorRuleSettingRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// Returns every rule for one work order and sorting line, using raw SQL with bound
        /// parameters. Any grade or check column that is null or an empty string comes back as
        /// '其它', so these fields are never null in the result. A rule read this way therefore no
        /// longer equals a stored empty value when it is passed to
        /// GetRulerSeparatorRuleSettingUnique.
        /// </summary>
        public List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingList(string workOrder,string separatorLine)
        {
            // The table is named with its database, mes_level2_iface, so the query does not depend
            // on the connection's default database.
            var sql = @"
SELECT id,
       workorder,
       CASE
           WHEN Serial_status = ''
                OR Serial_status IS NULL THEN
               '其它'
           ELSE
               Serial_status
       END Serial_status,
       CASE
           WHEN El_Grade = ''
                OR El_Grade IS NULL THEN
               '其它'
           ELSE
               El_Grade
       END El_Grade,
       CASE
           WHEN Exterior_grade = ''
                OR Exterior_grade IS NULL THEN
               '其它'
           ELSE
               Exterior_grade
       END Exterior_grade,
       CASE
           WHEN Final_grade = ''
                OR Final_grade IS NULL THEN
               '其它'
           ELSE
               Final_grade
       END Final_grade,
       CASE
           WHEN Module_Color = ''
                OR Module_Color IS NULL THEN
               '其它'
           ELSE
               Module_Color
       END Module_Color,
       CASE
           WHEN Power_grade = ''
                OR Power_grade IS NULL THEN
               '其它'
           ELSE
               Power_grade
       END Power_grade,
       CASE
           WHEN Current_grade = ''
                OR Current_grade IS NULL THEN
               '其它'
           ELSE
               Current_grade
       END Current_grade,
        CASE
             WHEN Temp_Gear = ''
                   OR Temp_Gear IS NULL THEN
                    '其它'
             ELSE
               Temp_Gear
         END Temp_Gear,
        CASE
             WHEN Battery_Color = ''
                   OR Battery_Color IS NULL THEN
                    '其它'
             ELSE
               Battery_Color
         END Battery_Color,
        CASE
             WHEN MoreCode_Check = ''
                   OR MoreCode_Check IS NULL THEN
                    '其它'
             ELSE
               MoreCode_Check
         END MoreCode_Check,
		CASE
             WHEN Nameplate_detection = ''
                   OR Nameplate_detection IS NULL THEN
                    '其它'
             ELSE
               Nameplate_detection
         END Nameplate_detection,
        CASE
             WHEN Energy_detection = ''
                   OR Energy_detection IS NULL THEN
                    '其它'
             ELSE
               Energy_detection
         END Energy_detection,
        CASE
             WHEN Color_detection = ''
                   OR Color_detection IS NULL THEN
                    '其它'
             ELSE
               Color_detection
         END Color_detection,
        CASE
             WHEN Jxh_grade = ''
                   OR Jxh_grade IS NULL THEN
                    '其它'
             ELSE
               Jxh_grade
         END Jxh_grade,
        CASE
            WHEN ny_result = ''
                OR ny_result IS NULL THEN
                '其它'
            ELSE
            ny_result
        END ny_result,
       [Work_areas],
       [Separator_lines],
       [Separator_positions]
FROM [mes_level2_iface].[dbo].[Ruler_SeparatorRuleSetting]
WHERE workorder = @WorkOrder
      AND Separator_lines = @SeparatorLine";
            // AddParameters binds @WorkOrder and @SeparatorLine by the property names of the
            // anonymous object.
            return Db.SqlQueryable<Ruler_SeparatorRuleSetting>(sql).AddParameters(new
            {
                WorkOrder= workOrder,
                SeparatorLine= separatorLine
            }).ToList();
        }
        /// <summary>
        /// Returns every link row for every rule, unfiltered.
        /// </summary>
        public List<Ruler_SeparatorRuleSetting_defect_group> GetRulerSeparatorRuleSettingDefectGroupList()
        {
            return Db.Queryable<Ruler_SeparatorRuleSetting_defect_group>().ToList();

        }

        /// <summary>
        /// Returns the number of rows inserted, not the new id.
        /// </summary>
        public int AddData(Ruler_SeparatorRuleSetting model)
        {


            return Db.Insertable(model).ExecuteCommand();
        }
        public int AddLog(Ruler_SeparatorRuleSetting_Log model)
        {
            return Db.Insertable(model).ExecuteCommand();

        }

        /// <summary>
        /// Finds rules equal to the model on the work order, area, line and all fourteen grade and
        /// check fields. Separator_positions is not compared, so a rule that differs only in
        /// position still counts as a match. Defect groups are left to
        /// GetRulerSeparatorRuleSettingGroupUnique.
        /// </summary>
        public List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingUnique(Ruler_SeparatorRuleSetting model)
        {
            return Db.Queryable<Ruler_SeparatorRuleSetting>()
                .Where(it => it.workorder == model.workorder
                    && it.Serial_status == model.Serial_status
                    && it.El_Grade == model.El_Grade
                    && it.Exterior_grade == model.Exterior_grade
                    && it.Final_grade == model.Final_grade
                    && it.Power_grade == model.Power_grade
                    && it.Current_grade == model.Current_grade
                    && it.Work_areas == model.Work_areas
                    && it.Module_Color == model.Module_Color
                    && it.Separator_lines == model.Separator_lines
                    && it.Battery_Color == model.Battery_Color
                    && it.Temp_Gear == model.Temp_Gear
                    && it.MoreCode_Check == model.MoreCode_Check
                    && it.Nameplate_detection == model.Nameplate_detection
                    && it.Energy_detection == model.Energy_detection
                    && it.Color_detection == model.Color_detection
                    && it.ny_result == model.ny_result
                    ).ToList();
        }

        /// <summary>
        /// Keeps only the settings whose linked defect group ids equal the candidate ids, and runs
        /// one query per setting. Both id lists are sorted before SequenceEqual, so stored
        /// [3,5] and candidate [5,3] match. A setting with no links matches only an empty
        /// defects list.
        /// </summary>
        public List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingGroupUnique(List<Ruler_SeparatorRuleSetting> model, List<config_defect_group> defects)
        {
            var dbSet = Db.Queryable<Ruler_SeparatorRuleSetting_defect_group>();
            List<Ruler_SeparatorRuleSetting> filteredSettings = new List<Ruler_SeparatorRuleSetting>();
            foreach (var setting in model)
            {
                // Clone gives each setting a fresh copy of the shared queryable, so its setting_id
                // condition does not pile onto the conditions of earlier iterations.
                List<int> table = dbSet.Clone().Where(x => x.setting_id == setting.id).Select(y => y.defect_group_id).ToList();
                IEnumerable<int> list = defects.Select(x => x.defect_group_id).OrderBy(x => x);
                if (table.OrderBy(x => x).SequenceEqual(list))
                {
                    filteredSettings.Add(setting);
                }
            }

            return filteredSettings;
        }
        public int InsertRuler_SeparatorRuleSetting_defect_group(Ruler_SeparatorRuleSetting_defect_group ruleSetting_Defect_Group)
        {
            return Db.Insertable(ruleSetting_Defect_Group).ExecuteCommand();
        }

        /// <summary>
        /// Returns true only when at least one row was deleted. A missing id gives false.
        /// </summary>
        public bool DeleteRulerSeparatorRuleSetting(int id)
        {
            return Db.Deleteable<Ruler_SeparatorRuleSetting>().Where(it => it.id == id).ExecuteCommand() > 0 ? true : false;
        }

        public List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingUnique(int id)
        {
            return Db.Queryable<Ruler_SeparatorRuleSetting>().Where(it => it.id == id).ToList();
        }

        /// <summary>
        /// Deletes every rule for one work order, area and line at once. A null argument becomes an
        /// empty string, so it matches only columns that hold an empty string.
        /// </summary>
        public bool DeleteSeparatorRuleSetting(string workOrder, string workAreas, string separatorLines)
        {
            var sql = @"DELETE FROM mes_level2_iface.dbo.Ruler_SeparatorRuleSetting WHERE workorder = @WorkOrder AND  Work_areas = @WorkAreas AND Separator_lines = @SeparatorLines";
            return Db.Ado.ExecuteCommand(sql, new { WorkOrder = workOrder ?? string.Empty, WorkAreas = workAreas ?? string.Empty, SeparatorLines = separatorLines ?? string.Empty }) >= 0;
        }

        /// <summary>
        /// Removes links whose setting_id has no rule left, including links orphaned by
        /// DeleteSeparatorRuleSetting. The subquery names the table without its database, so it
        /// resolves in the connection's default database.
        /// </summary>
        public void DeleteRuler_SeparatorRuleSetting_defect_group()
        {
            var sql = @"DELETE FROM mes_level2_iface.dbo.Ruler_SeparatorRuleSetting_defect_group
                    WHERE setting_id NOT IN (SELECT id FROM Ruler_SeparatorRuleSetting)";
            Db.Ado.ExecuteCommand(sql);
        }

        /// <summary>
        /// Reads only active defect groups (active_flag = 1) from mes_main.
        /// </summary>
        public List<config_defect_group> GetDefectGroup()
        {
            var sql = "SELECT * FROM mes_main.dbo.config_defect_group WHERE active_flag = 1";
            return Db.SqlQueryable<config_defect_group>(sql).ToList();
        }
    }
}
