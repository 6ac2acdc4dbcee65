using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 车间线别当前工单
    /// </summary>
    [Caption("车间线别当前工单")]
    [Table("agv_line_workOrder", "mes_main", AllProperties = true)]
    [SugarTable("agv_line_workOrder", "mes_main")]
    public class agv_line_workOrder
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
        /// 线别
        /// </summary>
        [Caption("线别")]
        [SugarColumn(IsPrimaryKey = true)]
        public string line_id { get; set; }

        /// <summary>
        /// 工单
        /// </summary>
        [Caption("工单号")]
        [SugarColumn(IsPrimaryKey = true)]
        public string workOrder { get; set; }
    }
}
