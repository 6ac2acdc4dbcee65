using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 串焊不良记录表
    /// </summary>
    [Caption("串焊不良记录表"), TableAttribute("StrandELDefects", "mes_main", AllProperties = true)]
    [SugarTable("StrandELDefects", "mes_main")]
    public class StrandELDefects
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID"), SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public string aiid { get; set; }

        /// <summary>
        /// 过站 ID
        /// </summary>
        [Caption("过站 ID")]
        public string visitId { get; set; }

        /// <summary>
        /// Unique_Code虚拟串唯一标识码
        /// </summary>
        [Caption("Unique_Code虚拟串唯一标识码")]
        public string strandCode { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [Caption("时间")]
        public string create_data { get; set; }

        /// <summary>
        /// 不良Id
        /// </summary>
        [Caption("不良Id")]
        public string defect_type_id { get; set; }

        /// <summary>
        /// 不良名称
        /// </summary>
        [Caption("不良名称")]
        public string defect_type { get; set; }

        /// <summary>
        /// 不良位置
        /// </summary>
        [Caption("不良位置")] 
        public string defect_position { get; set; }

        /// <summary>
        /// 返修人
        /// </summary>
        [Caption("返修人")]
        public string repairId { get; set; }

        /// <summary>
        /// 返修名称
        /// </summary>
        [Caption("返修名称")]
        public string repairName { get; set; }

        /// <summary>
        /// 返修时间
        /// </summary>
        [Caption("返修时间")]
        public string repairTime { get; set; }

        /// <summary>
        /// 返修班组
        /// </summary>
        [Caption("返修班组")]
        public string repairTeam { get; set; }
  
        /// <summary>
        /// 返修日期（天）
        /// </summary>
        [Caption("返修日期（天）")]
        public string createDay {  get; set; }

    }
}
