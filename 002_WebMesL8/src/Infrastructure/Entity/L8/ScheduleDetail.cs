/*
 * Holds one member of a shift schedule group, naming the group by its key in group_key together
 * with the user, shift, station and line.
 */
using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8 {

    [Caption("排班明细")]
    [Table("ScheduleDetail", "mes_auth", AllProperties = true)]
    [SqlSugar.SugarTable("ScheduleDetail", "mes_auth")]
    public class ScheduleDetail : Record {

        /// <summary>
        /// 组
        /// </summary>
        [Caption("组")]
        public ScheduleDetail() : base() {
            // Every new detail starts with the inherited Flag set to 1 until a caller changes it.
            Flag = 1;
        }

        [Caption("MesGroup 主键")]
        public string group_key { get; set; }

        [Caption("用户")]
        public string user { get; set; }

        [Caption("班次")]
        public string shift_code { get; set; }

        [Caption("站点")]
        public string process_code { get; set; }

        [Caption("线别")]
        public string line_id { get; set; }

    }
}
