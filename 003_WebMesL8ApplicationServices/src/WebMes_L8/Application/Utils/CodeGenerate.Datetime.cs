/*
 * Builds two kinds of code sections for the partial CodeGenerate class from a dynamic rule that
 * carries CodeSection_Lenght and remark. For a date section, remark is split on underscores into a
 * unit selector, an arithmetic suffix and a value-mapping list. The current value is computed,
 * remapped, then fitted to the section length. For a work-order section, remark is passed with
 * _model.WorkOrder to _workOrderRepository, which returns the sequence text.
 */
using System;
using System.Linq;
using System.Data;
using System.Globalization;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Utils
{
    public partial class CodeGenerate
    {
        /// <summary>
        /// 建立日期
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        private string CreateDatetime(dynamic rule)
        {
            string resultChar = "";
            // A length of zero or less turns the section off, and an empty remark or fewer than
            // three underscore parts does the same; each returns an empty string.
            if (rule.CodeSection_Lenght <= 0 )
            {
                return resultChar;
            }
            string remark = rule.remark;
            if (string.IsNullOrEmpty(remark))
            {
                return resultChar;
            }
            string[] remarkParts = remark.Split('_');
            if (remarkParts.Length < 3)
            {
                return resultChar;
            }
            // An unrecognised selector leaves the text empty, so it pads to all zeros unless a
            // mapping with an empty key replaces it.
            switch (remarkParts[0].Trim().ToUpper())
            {
                case "Y":
                    int year = DateTime.Now.Year;//year
                    if (remarkParts[1].Length>0)
                    {
                        using (DataTable dt = new DataTable())
                        {
                            // The suffix is appended to the number and evaluated by
                            // DataTable.Compute; for example, day 5 with suffix "*2" gives "10".
                            // Division can produce a decimal text. When IsNull reports the result
                            // as null, "0" is used.
                            string expression = year + remarkParts[1]; 
                            object result = dt.Compute(expression, "");
                            resultChar = result.IsNull()? "0": result.ToString();
                        }
                    }
                    else
                    {
                        resultChar = year.ToString();
                    }
                    
                    break;
                case "M":
                    int month = DateTime.Now.Month;//month
                    if (remarkParts[1].Length > 0)
                    {
                        using (DataTable dt = new DataTable())
                        {
                            string expression = month + remarkParts[1];
                            object result = dt.Compute(expression, "");
                            resultChar = result.IsNull() ? "0" : result.ToString();
                        }
                    }
                    else
                    {
                        resultChar = month.ToString();
                    }
                    break;
                case "D":
                    int day = DateTime.Now.Day;//day
                    if (remarkParts[1].Length > 0)
                    {
                        using (DataTable dt = new DataTable())
                        {
                            string expression = day + remarkParts[1];
                            object result = dt.Compute(expression, "");
                            resultChar = result.IsNull() ? "0" : result.ToString();
                        }
                    }
                    else
                    {
                        resultChar = day.ToString();
                    }
                    break;
                case "W":
                    var gc = new GregorianCalendar(GregorianCalendarTypes.USEnglish);
                    // Weeks start on Monday, and week 1 is the week that contains January 1.
                    int week = gc.GetWeekOfYear(DateTime.Now, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
                    if (remarkParts[1].Length>0)
                    {
                        using (DataTable dt = new DataTable())
                        {
                            string expression = week + remarkParts[1];
                            object result = dt.Compute(expression, "");
                            resultChar = result.IsNull() ? "0" : result.ToString();
                        }
                    }
                    else
                    {
                        resultChar = week.ToString();
                    }
                    break;
                default:break;
            }
            // Mapping entries are separated by a full-width or ASCII colon, and each entry has the
            // form "from=to". Only an exact match of the whole text is replaced.
            if (!string.IsNullOrWhiteSpace(remarkParts[2].Trim()))
            {
                string[] rules = remarkParts[2].Split(new char[]{ '：', ':' });
                // The loop does not stop at a match, so later entries are compared against the
                // replaced text; "1=2:2=3" turns "1" into "3".
                for (int i = 0; i < rules.Count(); i++)
                {
                    string[] rulesKeyValue = rules[i].Split('=');
                    if (rulesKeyValue.Count() == 2 && resultChar == rulesKeyValue[0])
                    {
                        resultChar = rulesKeyValue[1];
                    }
                }
            }
            // Short text is zero-padded on the left, so "A" with length 3 becomes "00A". Long text
            // keeps only its rightmost characters, so "12345" with length 3 becomes "345".
            if (resultChar.Length <= rule.CodeSection_Lenght)
            {
                resultChar = resultChar.PadLeft(rule.CodeSection_Lenght, '0');
            }
            else 
            {
                resultChar = resultChar.Substring(resultChar.Length - rule.CodeSection_Lenght );
            }

            return resultChar;
        }
        
        /// <summary>
        /// 工單自動累加碼
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        private string CreateWorkOrderSequence(dynamic rule)
        {
            string resultChar = "";
            if (rule.CodeSection_Lenght <= 0)
            {
                return resultChar;
            }
            string remark = rule.remark;
            if (string.IsNullOrEmpty(remark))
            {
                return resultChar;
            }
            
            // The repository's result is returned as is, with no padding or trimming to
            // CodeSection_Lenght.
            resultChar = _workOrderRepository.GetWorkOrderSeq(_model.WorkOrder, remark);
            
            return resultChar;
        }
    }
}
