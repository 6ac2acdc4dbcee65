/*
 * Picks sorting-machine positions (档位) for a module. Both public methods call
 * MatchSeparatorPositions. It loads the module's assembly_status row and builds rule_string from
 * its grades. It keeps the separator rules of the module's work order and line whose every field
 * matches, and collects their distinct positions. If none match it uses the line's
 * default_position, then removes positions reported full. Both methods then set sep_pos to the
 * first remaining position, so they return the same content. A non-empty err means no position was
 * found. message is written only when the default position is used.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        #region 分档机档位
        /// <summary>
        /// 分档机获取档位：按组件的工单和分档机线别取分档规则，规则的每一项等于组件的值，或为“其它”、空时视为匹配；
        /// 已满的档位不返回。rule_string 为组件用于匹配的取值，message 为提示信息。
        /// </summary>
        public PackDetailResult GetSeparatorPos(string SerialNu, string UseLine, List<Position> fullPosition, ref string rule_string, ref string message)
        {
            // sep_pos is null whenever sep_pos_list is empty, and that happens on every path that
            // sets err.
            var result = MatchSeparatorPositions(SerialNu, UseLine, fullPosition, ref rule_string, ref message);
            result.sep_pos = result.sep_pos_list.FirstOrDefault();
            return result;
        }

        /// <summary>
        /// 分档机获取全部可用档位（sep_pos_list），sep_pos 为其中第一个。
        /// </summary>
        public PackDetailResult GetSeparatorPosAll(string SerialNu, string UseLine, List<Position> fullPosition, ref string rule_string, ref string message)
        {
            var result = MatchSeparatorPositions(SerialNu, UseLine, fullPosition, ref rule_string, ref message);
            result.sep_pos = result.sep_pos_list.FirstOrDefault();
            return result;
        }

        private PackDetailResult MatchSeparatorPositions(string SerialNu, string UseLine, List<Position> fullPosition, ref string rule_string, ref string message)
        {
            // err and msg start empty and sep_pos_list is non-null, so callers can test err and
            // read the list without null checks.
            var result = new PackDetailResult { err = "", msg = "", sep_pos_list = new List<string>() };
            var serial = _iAssemblyStatusRepository.QuerySingle(x => x.serial_nbr == SerialNu);
            if (serial == null)
            {
                result.err = "条码【" + SerialNu + "】在MES中不存在";
                return result;
            }
            // A missing power_grade stays null in mod_power, but becomes "" in the local power
            // used for rule_string and rule matching.
            result.mod_power = serial.power_grade?.ToString();
            string power = serial.power_grade?.ToString() ?? "";
            // Eight values are joined with |. For example, WO1, G, A, A, A, 450, I1, Blue gives
            // "WO1|G|A|A|A|450|I1|Blue". A null field becomes an empty segment.
            rule_string = string.Join("|", serial.workorder, serial.serial_status, serial.el_grade, serial.exterior_grade, serial.final_grade, power, serial.current_grade, serial.Module_Color);

            // A rule survives only if every listed field passes RuleValueMatches, so one
            // mismatched field drops it.
            var rules = _separatorRuleSettingRepository.GetRulerSeparatorRuleSettingList(serial.workorder, UseLine)
                .Where(s => RuleValueMatches(s.Serial_status, serial.serial_status)
                    && RuleValueMatches(s.El_Grade, serial.el_grade)
                    && RuleValueMatches(s.Exterior_grade, serial.exterior_grade)
                    && RuleValueMatches(s.Final_grade, serial.final_grade)
                    && RuleValueMatches(s.Power_grade, power)
                    && RuleValueMatches(s.Current_grade, serial.current_grade)
                    && RuleValueMatches(s.Module_Color, serial.Module_Color))
                .ToList();

            // A null fullPosition counts as no full positions. Only entries with isfull set are
            // excluded.
            var full = (fullPosition ?? new List<Position>()).Where(s => s.isfull).Select(s => s.position).ToList();
            // Several rules may name the same position, so Distinct keeps each position once.
            // Empty positions are ignored.
            var positions = rules.Select(s => s.Separator_positions).Where(s => !string.IsNullOrEmpty(s)).Distinct().ToList();
            if (positions.Count == 0)
            {
                // 未匹配到规则时使用线别的默认档位
                var ps = new[] { _separatorRuleSettingRepository.Parameter("line_id", UseLine ?? "") };
                // Only the first separator_lines row for the line is used. A null UseLine is
                // looked up as "".
                var line = _separatorRuleSettingRepository.Query<separator_lines>("select * from mes_level2_iface.dbo.separator_lines where line_id = @line_id", ps).FirstOrDefault();
                if (line == null || string.IsNullOrEmpty(line.default_position))
                {
                    result.err = "条码【" + SerialNu + "】在分档机线别【" + UseLine + "】未匹配到分档规则";
                    return result;
                }
                message = "条码【" + SerialNu + "】未匹配到分档规则，使用默认档位" + line.default_position;
                positions.Add(line.default_position);
            }

            // For example, with positions P1 and P2 and P1 full, the list is [P2]. If both are
            // full, err lists P1,P2.
            result.sep_pos_list = positions.Where(s => !full.Contains(s)).ToList();
            if (result.sep_pos_list.Count == 0)
            {
                result.err = "条码【" + SerialNu + "】匹配的档位【" + string.Join(",", positions) + "】已满";
            }
            return result;
        }

        /// <summary>
        /// A null or empty rule value, or "其它", acts as a wildcard. Any other rule value needs an
        /// exact, case-sensitive match, and a null module value is compared as "". So rule "A"
        /// matches "A" but not "a" and not null.
        /// </summary>
        private static bool RuleValueMatches(string ruleValue, string value)
        {
            return string.IsNullOrEmpty(ruleValue) || ruleValue == "其它" || ruleValue == (value ?? "");
        }
        #endregion
    }
}
