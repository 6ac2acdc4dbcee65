/*
 * Gathers the separator rule settings that apply to one serial. Three repository lookups, keyed by
 * the serial's color, assembly number and the device, each return entries that carry a rule column
 * and a repeat-separation count. For each entry, the matching rules are fetched, tagged with that
 * entry's count and appended to one list. The combined list is then filtered against the serial's
 * grades, status and module color.
 */
using AutoMapper;
using ExcelDataReader;
using Infrastructure.DTOs.L8;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Web.Infrastructure;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Core.Helpers;
using WebMes_L8.Core.Unity;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Abstractions;
using WebMes_L8.Infrastructure.Entity.L8;

using X.PagedList;


namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        public List<Ruler_SeparatorRuleSetting> GetSeparatorRuleSetting(assembly_status serial, string Device)
        {
            var returnData = new List<Ruler_SeparatorRuleSetting>();
            // Code entries fetch rules under the fixed category "巡检". Category entries below use
            // their own DefectCategory, and flaw entries use "功能".
            var GetSeperateor_Code_list = this.GetIELTestDataRepository().GetSeperateor_Code(serial.color, serial.assembly_no, Device); 
            foreach (var item in GetSeperateor_Code_list)
            {
              
                // Records where this entry's rules start so that Skip tags only them. For example,
                // with 3 rules already held and 2 added, Skip(3) sets the count on the last 2 and
                // leaves earlier entries' counts untouched.
                int firstNew = returnData.Count;
                returnData.AddRange(this.GetIELTestDataRepository().GetRuler_SeparatorRuleSetting(item.customerrule_column, serial,"巡检"));
                if(returnData.Count> 0)
                {
                    foreach(var s in returnData.Skip(firstNew))
                    {
                        s.Repeat_separation_times = item.Repeat_separation_times.ToString();
                    }
                }
            }

            var GetSeperateor_Category_list = this.GetIELTestDataRepository().GetSeperateor_Category(serial.color, serial.assembly_no, Device);
            foreach (var item in GetSeperateor_Category_list)
            {
                int firstNew = returnData.Count;
                returnData.AddRange(this.GetIELTestDataRepository().GetRuler_SeparatorRuleSetting(item.customerrule_column, serial, item.DefectCategory));
                if (returnData.Count > 0)
                {
                    foreach (var s in returnData.Skip(firstNew))
                    {
                        s.Repeat_separation_times = item.Repeat_separation_times.ToString();
                    }
                }
            }

            var GetSeperateor_Flawdb_list = this.GetIELTestDataRepository().GetSeperateor_Flawdb(serial.color, serial.assembly_no, Device);
            foreach (var item in GetSeperateor_Flawdb_list)
            {
                int firstNew = returnData.Count;
                returnData.AddRange(this.GetIELTestDataRepository().GetRuler_SeparatorRuleSetting(item.customerrule_column, serial, "功能"));
                if (returnData.Count > 0)
                {
                    foreach (var s in returnData.Skip(firstNew))
                    {
                        s.Repeat_separation_times = item.Repeat_separation_times.ToString();
                    }
                }
            }

            // Status and module color pass when they equal the serial's value, "其它" or empty, and
            // a null v_serial_status keeps only those wildcard rows. The three grades are also
            // checked below by exact equality, so for them only exact matches remain.
            returnData = returnData.Where(s => s.El_Grade == serial.el_grade || s.El_Grade == "其它" || s.El_Grade.IsEmpty())
            .Where(s => s.Exterior_grade == serial.exterior_grade || s.Exterior_grade == "其它" || s.Exterior_grade.IsEmpty())
            .Where(s => s.Final_grade == serial.final_grade || s.Final_grade == "其它" || s.Final_grade.IsEmpty())
            .Where(s => s.Serial_status == "其它" || s.Serial_status.IsEmpty() || (serial.v_serial_status != null && s.Serial_status == serial.v_serial_status))
            .Where(s => s.Module_Color == serial.Module_Color || s.Module_Color == "其它" || s.Module_Color.IsEmpty())
            .Where(s => s.El_Grade == serial.el_grade)
            .Where(s => s.Exterior_grade == serial.exterior_grade)
            .Where(s => s.Final_grade == serial.final_grade)
            .ToList();

            // The list is empty when no lookup yields entries or no rule survives the filters.
            return returnData;
        }
    }
}
