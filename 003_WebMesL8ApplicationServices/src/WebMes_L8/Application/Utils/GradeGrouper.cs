/*
 * Assigns a grade label to a measured value by matching it against a work order's gear ranges. The
 * constructor loads every NormalGear row, groups the rows by work order and then by type, and
 * indexes WoSettingOption rows by Id; neither map is changed afterwards. Power and Current both go
 * through Grade, which scans one work order's gears of one type and returns the first gear whose
 * option symbol and Min/Max bounds accept the value. Current grades by IPM first and falls back to
 * ISC, using only gears whose ManagerData equals the given power.
 */
using System;
using System.Collections.Generic;
using Apewer;
using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;


namespace WebMes_L8.Application.Utils
{
    /// <summary>
    /// 分档分组器。
    /// </summary>
    public sealed class GradeGrouper : IToJson
    {
        private Dictionary<string, Dictionary<string, List<NormalGear>>> _ngd;
        private Dictionary<int, WoSettingOption> _sod;


        /// <summary>读取工单档位与档位比对符号。</summary>
        public GradeGrouper(IDbClient db)
        {
            // A null query result becomes an empty array, so every later grade lookup yields null.
            _ngd = Group(db.Query<NormalGear>("select * from NormalGear").Value ?? new NormalGear[0]);
            _sod = new Dictionary<int, WoSettingOption>();
            // A repeated Id overwrites the earlier option.
            foreach (var option in db.Query<WoSettingOption>("select * from WoSettingOption")) _sod[option.Id] = option;
        }


        public Json ToJson() => Json.From(_ngd);


        private static Dictionary<string, Dictionary<string, List<NormalGear>>> Group(NormalGear[] normalGears)
        {
            var groups = new Dictionary<string, Dictionary<string, List<NormalGear>>>();
            foreach (var normalGear in normalGears)
            {
                // Rows lacking a work order or type are dropped rather than grouped under an empty
                // key.
                if (null == normalGear) continue;
                var workorder = normalGear.WorkOrder;
                if (workorder.IsEmpty()) continue;
                var type = normalGear.Type;
                if (type.IsEmpty()) continue;
                if (!groups.ContainsKey(workorder)) { groups.Add(workorder, new Dictionary<string, List<NormalGear>>()); }
                var byType = groups[workorder];
                if (!byType.ContainsKey(type)) { byType.Add(type, new List<NormalGear>()); }
                byType[type].Add(normalGear);
            }
            return groups;
        }


        private string Grade(string workorder, string type, string arg, decimal value, string managerData, string @default)
        {
            // 判断工单中有该功率档。
            if (_ngd.ContainsKey(workorder) == false) 
                return @default;
            // 判断工单中有该档位类型（功率/电流）。
            if (_ngd[workorder].ContainsKey(type) == false) 
                return @default;
            // 获取工单中的档位列表。
            var gears = _ngd[workorder][type];
            // Both arg and symbol are lower-cased, so the match ignores case: Pmax matches a
            // stored symbol written as PMAX.
            arg = arg.Lower();
            // Gears are tried in the order the query returned them, and the first match wins.
            foreach (var ng in gears)
            {

                // 判断是否有该档位定义。
                if (_sod.ContainsKey(ng.OptionId) == false) continue;
                var option = _sod[ng.OptionId];
                // Power passes null here, so its gears are not filtered by ManagerData.
                if (managerData.NotEmpty() && ng.ManagerData != managerData) continue;
                var symbol = option.Value.Lower();
                if (symbol.IsEmpty()) continue;
                // Full-width less-than signs are normalised so that both forms match.
                symbol = symbol.Replace("＜", "<");
                // 例：ISC:5.1 ≤ 5.1
                if (symbol == arg + "" && ng.Min <= value && value <= ng.Max) { return ng.Gear; }
                //  例：ISC: ≤ 5.1 ≤
                if (symbol == "≤" + arg + "≤" && ng.Min <= value && value <= ng.Max) { return ng.Gear; }
                // 例：ISC: ≤ 5.1 <
                if (symbol == "≤" + arg + "<" && ng.Min <= value && value < ng.Max) { return ng.Gear; }
                // 例：ISC: < 5.1 ≤
                if (symbol == "<" + arg + "≤" && ng.Min < value && value <= ng.Max) { return ng.Gear; }
                // 例：ISC: < 5.1 <
                if (symbol == "<" + arg + "<" && ng.Min < value && value < ng.Max) { return ng.Gear; }
                // 例：ISC: ≤ 5.1
                if (symbol == "≤" + arg && ng.Min <= value) { return ng.Gear; }
                // 例：ISC: < 5.1
                if (symbol == "<" + arg && ng.Min < value) { return ng.Gear; }
                // 例：5.1 ≤
                if (symbol == arg + "≤" && value <= ng.Max) { return ng.Gear; }
                // 例：5.1 <
                if (symbol == arg + "<" && value < ng.Max) { return ng.Gear; }
            }
            // When no gear matches, the result is null rather than the default.
            return null;
        }


        public string Power(string workorder, decimal pmax)
        {
            if (workorder.IsEmpty()) { throw new ArgumentException("未指定工单，无法对功率 Pmax 分档。"); }
            return Grade(workorder, "NormalPowerGear", "Pmax", pmax, null, null);
        }


        public string Current(string workorder, decimal isc, decimal ipm, string power)
        {
            if (workorder.IsEmpty()) { throw new ArgumentException("未指定工单，无法按功率分档。"); }
            var result = Grade(workorder, "NormalCurrentGear", "IPM", ipm, power, null);
            // ISC is tried only when the IPM lookup finds no gear.
            if (result.IsEmpty()) { result = Grade(workorder, "NormalCurrentGear", "ISC", isc, power, null); }
            return result;
        }


    }
}
