using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 分批对应 AGV
    /// </summary>
    [Caption("分批对应 AGV")]
    [Table("agv_material_lot_agv", "mes_main", AllProperties = true)]
    [SugarTable("agv_material_lot_agv", "mes_main")]
    public class agv_material_lot_agv
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [PrimaryKey]
        [Incremental]
        public int Id { get; set; }

        /// <summary>
        /// 工单
        /// </summary>
        [Caption("工单号")]
        public string workorder { get; set; }

        /// <summary>
        /// 母批号
        /// </summary>
        [Caption("母批号")]
        public string orig_batch_nbr { get; set; }

        /// <summary>
        /// 子批号
        /// </summary>
        [Caption("子批号")]
        public string lot_nbr { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        public string wks_id { get; set; }

        /// <summary>
        /// 状态：1待上料;2上料中;3已上料
        /// </summary>
        [Caption("状态：1待上料;2上料中;3已上料")]
        public int status { get; set; }

        /// <summary>
        /// AGVId
        /// </summary>
        [Caption("任务Id")]
        public string taskId { get; set; }

        /// <summary>
        /// agv编码
        /// </summary>
        [Caption("AGV编码")]
        public string agv_code { get; set; }

        /// <summary>
        /// 顺序号
        /// </summary>
        [Caption("顺序号")]
        public int sqNo { get; set; }
    }
}
