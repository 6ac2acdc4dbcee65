using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class RulerSeparatorRuleSettingRepository : Repository<Ruler_SeparatorRuleSetting>,
        IRulerSeparatorRuleSettingRepository
    {
        public RulerSeparatorRuleSettingRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingList(string workOrder, string separatorLine)
        {
            // Every grading column comes back as '其它' when it is empty or NULL, so callers see one
            // bucket for "no value" and cannot tell an empty string from NULL.
            const string sql = @"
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
            // Both filters are plain equality, so a null workOrder or separatorLine matches no
            // rows rather than all rows.
            return Db.SqlQueryable<Ruler_SeparatorRuleSetting>(sql).AddParameters(new {WorkOrder = workOrder, SeparatorLine = separatorLine}).ToList();
        }
        
        public List<Ruler_SeparatorRuleSetting_defect_group> GetRulerSeparatorRuleSettingDefectGroupList()
        {
          return   Db.Queryable<Ruler_SeparatorRuleSetting_defect_group>().ToList();
        }

        public int AddData(Ruler_SeparatorRuleSetting model)
        {
           return Db.Insertable(model).ExecuteCommand();
        }

        public int AddLog(Ruler_SeparatorRuleSetting_Log model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// A rule counts as a duplicate only when the work order, line, work area and every grading
        /// column match exactly; Jxh_grade and Separator_positions are not compared.
        /// </summary>
        public List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingUnique(
            Ruler_SeparatorRuleSetting model)
        {
            return Db.Queryable<Ruler_SeparatorRuleSetting>().Where(it =>
                it.workorder == model.workorder && it.Serial_status == model.Serial_status &&
                it.El_Grade == model.El_Grade && it.Exterior_grade == model.Exterior_grade && it.Final_grade ==
                model.Final_grade && it.Power_grade == model.Power_grade && it.Current_grade == model.Current_grade
                && it.Work_areas == model.Work_areas && it.Module_Color == model.Module_Color && it.Separator_lines == model.Separator_lines 
                && it.Battery_Color == model.Battery_Color && it.Temp_Gear == model.Temp_Gear && it.MoreCode_Check == model.MoreCode_Check
                && it.Nameplate_detection == model.Nameplate_detection && it.Energy_detection == model.Energy_detection
                && it.Color_detection == model.Color_detection
                && it.ny_result == model.ny_result
                ).ToList();
        }

        /// <summary>
        /// Keeps the rules whose stored defect-group ids equal the given ids in any order and the
        /// same count. For example, a stored [3,5] against a given [5,3] matches, and a rule with
        /// no stored groups matches only an empty list.
        /// </summary>
        public List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingGroupUnique(
            List<Ruler_SeparatorRuleSetting> model, List<config_defect_group> defects)
        {
            var otherDefect = defects.Select(x => x.defect_group_id).OrderBy(x => x).ToList();
            List<Ruler_SeparatorRuleSetting> valueList = new List<Ruler_SeparatorRuleSetting>();
            foreach (var item in model)
            {
                // This runs one query per rule, and the stored ids come back in whatever order the
                // database returns them.
                List<int> storedGroupIds =Db.Queryable<Ruler_SeparatorRuleSetting_defect_group>().Where(x=>x.setting_id==item.id).Select(y=>y.defect_group_id).ToList();

                if (storedGroupIds.OrderBy(x => x).SequenceEqual(otherDefect))
                {
                    valueList.Add(item);
                }
                
            }
            return valueList;
        }

        public int InsertRuler_SeparatorRuleSetting_defect_group(
            Ruler_SeparatorRuleSetting_defect_group ruleSetting_Defect_Group)
        {
            return Db.Insertable(ruleSetting_Defect_Group).ExecuteCommand();
        }
        
        public bool DeleteRulerSeparatorRuleSetting(int id)
        {
            return Db.Deleteable<Ruler_SeparatorRuleSetting>().Where(it => it.id == id).ExecuteCommand() > 0;
        }

        public List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingUnique(int id)
        {
            return Db.Queryable<Ruler_SeparatorRuleSetting>().Where(it=>it.id==id).ToList();
        }

        /// <summary>
        /// Null arguments become empty strings, so a null value deletes only rows whose column is
        /// ''. The result is true even when nothing is deleted, because the count is compared with
        /// &gt;= 0.
        /// </summary>
        public bool DeleteSeparatorRuleSetting(string workOrder,string workAreas,string separatorLines)
        {
            string sql =
                "DELETE FROM mes_level2_iface.dbo.Ruler_SeparatorRuleSetting WHERE workorder = @workOrder AND " +
                " Work_areas = @workAreas AND " +
                "Separator_lines = @separatorLines";
           return Db.Ado.ExecuteCommand(sql, new { workOrder = workOrder ?? "", workAreas = workAreas ?? "", separatorLines = separatorLines ?? "" }) >= 0;
        }

        /// <summary>
        /// Removes defect-group rows whose setting_id no longer has a rule. Run it after deleting
        /// rules, or those links stay behind.
        /// </summary>
        public void DeleteRuler_SeparatorRuleSetting_defect_group()
        {
            string sql = @"DELETE FROM mes_level2_iface.dbo.Ruler_SeparatorRuleSetting_defect_group
                    WHERE setting_id NOT IN (SELECT id FROM Ruler_SeparatorRuleSetting )";
            Db.Ado.ExecuteCommand(sql);
        }

        /// <summary>
        /// Only active groups (active_flag = 1) are returned.
        /// </summary>
        public List<config_defect_group> GetDefectGroup()
        {
            string sql =
                $"SELECT * FROM mes_main.dbo.config_defect_group WHERE active_flag = 1" ;
            return Db.SqlQueryable<config_defect_group>(sql).ToList();
        }
    }
}
