/*
 * Builds the segments of a pallet code, each from a rule object whose remark and
 * CodeSection_Lenght members are read dynamically. The segments are a fixed text, a zero-padded
 * work area, and a date part taken from the current year, month, day or week. The date part can be
 * changed by an arithmetic expression and a replacement table, then cut or padded to the rule's
 * length. Two helpers look up a serial number's final grade code through _workOrderRepository and
 * map a shift number to a letter.
 */
using System;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Entity.L8;
using System.Data;
using System.Globalization;
namespace WebMes_L8.Application.Utils
{
    public partial class PalletCodeGenerate
    {
        private String  CreateFixValue(dynamic rule)
        {
            return rule.remark;
        }
        private String  CreateWorkArea(String areaCode, dynamic rule)//編碼區段:0 工作區域 , CodeSection_Lenght阿拉伯數字 ,0
        {
            // PadLeft only lengthens, so an area code longer than the rule length is returned
            // whole. For example, "7" with length 3 gives "007".
            return areaCode.PadLeft(rule.CodeSection_Lenght,'0');
        }
        private String  CreateDatetime(dynamic rule)
        {
            string result = "";
            // A zero or negative length yields an empty section. The later padding relies on a
            // positive length.
            if (rule.CodeSection_Lenght <= 0)
            {
                return result;
            }
            string remark = String.IsNullOrEmpty(rule.remark)  ? "" : rule.remark;
            if (string.IsNullOrEmpty(remark))
            {
                return result;
            }
            string[] remarks = remark.Split('_');
            // The remark must have at least three underscore-separated parts: a unit letter, an
            // expression suffix and a replacement list. Each part may be empty, for example "M__".
            if (remarks.Length < 3)
            {
                return result;
            }

            string code_section_1 = remarks[0].Trim().ToUpper();//鎖定時間格式
            string code_section_2 = remarks[1]; //格式
            string code_section_3 = remarks[2];  //替換規則

            // An unrecognised unit letter leaves result empty. It can then still be mapped by a
            // replacement pair, or it ends up as all zeros after padding.
            switch (code_section_1)
            {
                case "Y":
                    int year = DateTime.Now.Year;
                    if (code_section_2.Length > 0)
                    {
                        using (DataTable dt = new DataTable())
                        {
                            // The suffix is appended straight to the number, so it must begin with
                            // an operator that DataTable.Compute accepts. For example, month 11
                            // with "%10" evaluates to 1.
                            string expression = year.ToString() + code_section_2;//year&00
                            object sum = dt.Compute(expression, "");
                            result = sum.IsNull() ? "0" : sum.ToString();
                        }
                    }
                    else
                    {
                        result = year.ToString();
                    }
                        
                    break;
                case "M":
                    int month = DateTime.Now.Month;
                    if (code_section_2.Length > 0)
                    {
                        using (DataTable dt = new DataTable())
                        {
                            string expression = month.ToString() + code_section_2;
                            object sum = dt.Compute(expression, "");
                            result = sum.IsNull() ? "0" : sum.ToString();
                        }
                    }
                    else
                    {
                        result = month.ToString();
                    }
                    break;
                case "D":
                    int day = DateTime.Now.Day;
                    if (code_section_2.Length > 0)
                    {
                        using (DataTable dt = new DataTable())
                        {
                            string expression = day.ToString() + code_section_2;
                            object sum = dt.Compute(expression, "");
                            result = sum.IsNull() ? "0" : sum.ToString();
                        }
                    }
                    else
                    {
                        result = day.ToString();
                    }
                        break;
                case "W":
                    // Weeks start on Monday, and week 1 is the week containing the first day of
                    // the year, whatever its length.
                    int weeksofyear = new GregorianCalendar(GregorianCalendarTypes.USEnglish)
                      .GetWeekOfYear(DateTime.Now, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
                    if (code_section_2.Length > 0)
                    {
                        using (DataTable dt = new DataTable())
                        {
                            string expression = weeksofyear.ToString() + code_section_2;
                            object sum = dt.Compute(expression, "");
                            result = sum.IsNull() ? "0" : sum.ToString();
                        }
                    }
                    else
                    {
                        result = weeksofyear.ToString();
                    }
                        break;
            }
            // The third part holds "from=to" pairs separated by ASCII or full-width colons. Pairs
            // are applied in order against the current result, so a later pair can remap an
            // earlier replacement. For example, "10=A:11=B" turns month 10 into "A". Entries
            // without exactly one '=' are ignored.
            if (!string.IsNullOrWhiteSpace(remarks[2].Trim()))
            {
                string[] section3 = remarks[2].Split(new char[] { '：', ':' });
                for (int i3 = 0; i3 < section3.Count(); i3++)
                {
                    string[] section3item = section3[i3].Split('=');

                    if (section3item.Count() == 2 && result == section3item[0])
                    {
                        result = section3item[1];
                    }
                }
            }
            // An over-long value keeps its rightmost characters. For example, "2345" with length 2
            // becomes "45", and a shorter value is then zero-padded on the left.
            if (result.Length > rule.CodeSection_Lenght)
            {
                result = result.Substring(result.Length - rule.CodeSection_Lenght, rule.CodeSection_Lenght);
            }
            result = result.PadLeft(rule.CodeSection_Lenght, '0');
            return result;
        }
        private string GetFinalGrade(string serial_nbr)
        {
            // Joins the serial's assembly status to its work order to get the customer. It then
            // matches the grade configuration by customer and grade. Single quotes are doubled,
            // and a null serial is queried as empty.
            string sql = "select fi.final_gradecode, fi.customer,sta.final_grade from mes_main.dbo.assembly_status sta\r\n" +
                          "left join mes_main.dbo.wo_mfg mfg on sta.ex_workorder = mfg.workorder\r\n" +
                          "left join mes_main.dbo.config_finalgrade fi on fi.customer = mfg.customer and fi.final_grade = sta.final_grade\r\n" +
                          "where sta.serial_nbr = '" + (serial_nbr ?? "").Replace("'", "''") + "'";
            var data_raw = _workOrderRepository.GetBySQL(sql).ToList();
             
            dynamic gradeRow = data_raw != null ? data_raw.FirstOrDefault() : null;
            // Gives null when no row is found. Because of the left joins, it also gives null when
            // a row exists but no grade configuration matches.
            return gradeRow?.final_gradecode;
        }
        private string GetShiftType(string shift_type)
        {
            string shift_grade = "";
            // Only "1" to "4" are mapped; any other value, including null, yields an empty string.
            if (shift_type == "1") { shift_grade = "A"; }
            if (shift_type == "2") { shift_grade = "B"; }
            if (shift_type == "3") { shift_grade = "C"; }
            if (shift_type == "4") { shift_grade = "D"; }
            return shift_grade;
        }
    }
}
