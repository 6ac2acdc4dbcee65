using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 串焊机 EL 过站记录
    /// </summary>
    [Caption("串焊机 EL 过站记录"), TableAttribute("Strandel_trace_workstation_visit", "mes_main", AllProperties = true)]
    [SugarTable("Strandel_trace_workstation_visit", "mes_main")]
    public class Strandel_trace_workstation_visit
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID"), SugarColumn(IsPrimaryKey = true)]
        public string aiid { get; set; }

        /// <summary>
        /// Unique_Code虚拟串唯一标识码
        /// </summary>
        [Caption("Unique_Code虚拟串唯一标识码")]
        public string strandCode { get; set; }

        /// <summary>
        /// 组件条码
        /// </summary>
        [Caption("组件条码")]
        public string serial_nbr { get; set; }

          /// <summary>
        /// 时间
        /// </summary>
        [Caption("时间")]
        public string create_data { get; set; }

        /// <summary>
        /// 串检虚拟码,检修盒号
        /// </summary>
        [Caption("串检虚拟码,检修盒号")]
        public string virtulBarcode { get; set; }


        /// <summary>
        /// 状态 ：0：OK 1：待返修 2：已返修
        /// </summary>
        [Caption("状态 ：0：OK 1：待返修 2：已返修")]
        public int status { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        public string wks_id { get; set; }

        /// <summary>
        /// 车间
        /// </summary>
        [Caption("车间")]
        public string areaId { get; set; }

        /// <summary>
        /// 车间
        /// </summary>
        [Caption("车间")]
        public string areaName { get; set; }

        /// <summary>
        /// 线别
        /// </summary>
        [Caption("线别")]
        public string lineId { get; set; }

        /// <summary>
        /// 线别
        /// </summary>
        [Caption("线别")]
        public string lineName { get; set; }

        /// <summary>
        /// 不良图片位置
        /// </summary>
        [Caption("不良图片位置")]
        public string picture { get; set; }

        /// <summary>
        /// 测试班组
        /// </summary>
        [Caption("测试班组")]
        public string createTeam { get; set; }

        /// <summary>
        /// 班组id
        /// </summary>
        [Caption("班组id")]
        public string shifttype_id { get; set; }

        /// <summary>
        /// 测试日期（天）
        /// </summary>
        [Caption("测试日期（天）")]
        public string createDay { get; set; }

    }
}
