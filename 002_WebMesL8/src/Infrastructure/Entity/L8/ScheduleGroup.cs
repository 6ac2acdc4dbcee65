/*
 * Describes one shift schedule group for a workshop. The schedule date, the creation time and the
 * end time are each kept twice, once as text and once as a long stamp, so both forms must be
 * written together to stay in step.
 */
using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8 {

    [Caption("排班组")]
    [Table("ScheduleGroup", "mes_auth", AllProperties = true)]
    [SqlSugar.SugarTable("ScheduleGroup", "mes_auth")]
    public class ScheduleGroup : Record {

        public ScheduleGroup() : base() {
            // As with the detail records, each new group starts with the inherited Flag at 1.
            Flag = 1;
        }

        [Caption("车间编码")]
        public string area_code { get; set; }

        [Caption("排班日期")]
        public string scheduleDate { get; set; }

        [Caption("排班日期")]
        public long scheduleStamp { get; set; }

        [Caption("班次")]
        public string shiftCode { get; set; }

        [Caption("用户")]
        public string user { get; set; }

        [Caption("创建时间")]
        public string createDate { get; set; }

        [Caption("创建时间")]
        public long createStamp { get; set; }

        [Caption("班组结束时间")]
        public string scheduleEndDate { get; set; }

        [Caption("班组结束时间")]
        public long scheduleEndStamp { get; set; }

    }
}
