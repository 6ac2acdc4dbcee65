/*
 * Grades a module from its newest IV measurement. GetPower reads pmax, isc and ipm once, then
 * calls MatchGear on the same connection for the power grade and, only if one was found, for the
 * current grade limited to rows under that power grade. MatchGear scans the grade rows tied to the
 * serial's work order in ascending Min order and returns the first band that holds the value.
 * ToDecimal turns each text along the way into a number or null.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text.RegularExpressions;
using Apewer.Source;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Infrastructure
{
    public static partial class ModelsInitializer
    {
        /// <summary>
        /// 按 IV 数据确定组件的功率档和电流档（与 ContractPackService.GetSerialPowerGrade 相同的档位表）：woColumn 为
        /// assembly_status 中关联 NormalGear.WorkOrder 的列（workorder 或 ex_workorder），powerType、currentType 为
        /// NormalGear.Type；电流档只在所属功率档（ManagerData）之下找。档位的 WoSettingOption.Value 说明比较的量（ISC 或 IPM，
        /// 其它为 Pmax）和边界（≤ 含边界，&lt; 或 ＜ 不含；没有写明上界时不含上界）。没有 IV 数据或不在任何档位时对应的档为空。
        /// </summary>
        public static Grear GetPower(string serial, string woColumn = "workorder", string powerType = "NormalPowerGear", string currentType = "NormalCurrentGear")
        {
            var grear = new Grear { power_greade = "", current_greade = "" };
            // The column name is spliced into MatchGear's SQL text rather than passed as a
            // parameter, so only letters and underscores pass; null fails too, and the throw comes
            // before any connection is opened.
            if (!Regex.IsMatch(woColumn ?? "", "^[A-Za-z_]+$")) throw new ArgumentException(woColumn, nameof(woColumn));
            using (var db = Config.MesMain())
            {
                decimal? pmax = null, isc = null, ipm = null;
                var ivSql = "select top 1 pmax, isc, ipm from mes_level2_iface.dbo.iv where serial_nbr = @serial order by wks_visit_date desc";
                using (var iv = db.Query(ivSql, new IDataParameter[] { new SqlParameter("@serial", serial ?? "") }))
                {
                    // With no IV row both grades stay empty.
                    if (iv.Rows < 1) return grear;
                    pmax = ToDecimal(iv.Text(0, "pmax"));
                    isc = ToDecimal(iv.Text(0, "isc"));
                    ipm = ToDecimal(iv.Text(0, "ipm"));
                }
                grear.power_greade = MatchGear(db, serial, woColumn, powerType, null, value => pmax);
                // Each current-grade row's Value text picks the measure: text containing ISC in
                // any letter case compares isc, anything else compares ipm.
                if (grear.power_greade != "")
                    grear.current_greade = MatchGear(db, serial, woColumn, currentType, grear.power_greade, value => value.ToUpper().Contains("ISC") ? isc : ipm);
            }
            return grear;
        }

        private static string MatchGear(SqlClient db, string serial, string woColumn, string type, string powerGear, Func<string, decimal?> measure)
        {
            var sql = $@"select n.Gear, n.Min, n.Max, o.Value from mes_main.dbo.NormalGear n
                left join mes_main.dbo.WoSettingOption o on n.OptionId = o.Id
                inner join mes_main.dbo.assembly_status a on a.{woColumn} = n.WorkOrder
                where a.serial_nbr = @serial and n.Type = @type" + (powerGear == null ? "" : " and n.ManagerData = @power") + " order by n.Min";
            var ps = new IDataParameter[] { new SqlParameter("@serial", serial ?? ""), new SqlParameter("@type", type ?? ""), new SqlParameter("@power", powerGear ?? "") };
            using (var gears = db.Query(sql, ps))
            {
                for (var i = 0; i < gears.Rows; i++)
                {
                    var bounds = gears.Text(i, "Value") ?? "";
                    var v = measure(bounds);
                    var min = ToDecimal(gears.Text(i, "Min"));
                    var max = ToDecimal(gears.Text(i, "Max"));
                    // A row whose Min or Max does not parse, or whose measure is missing, is
                    // skipped rather than matched.
                    if (v == null || min == null || max == null) continue;
                    // Example: Value "<Pmax≤" with Min 400 and Max 405 excludes 400 (leading "<")
                    // and includes 405 (trailing "≤"), so 400.0 fails and 405.0 matches; an empty
                    // Value gives the band [Min, Max).
                    var lowerIn = !(bounds.StartsWith("<") || bounds.StartsWith("＜"));
                    var upperIn = bounds.EndsWith("≤");
                    if ((v > min || (lowerIn && v == min)) && (v < max || (upperIn && v == max))) return gears.Text(i, "Gear");
                }
            }
            return "";
        }

        private static decimal? ToDecimal(string text)
        {
            // Null or non-numeric text gives null instead of an exception; " 1,234.5 " parses as
            // 1234.5.
            return decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d : (decimal?)null;
        }
    }
}
