using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 工单包装条件
    /// </summary>
    [Caption("工单包装条件")]
    [Table("WoPackCondition", "mes_main", AllProperties = true)]
    [SugarTable("WoPackCondition", "mes_main")]
    public partial class WoPackCondition
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        [Caption("工单")]
        public string WorkOrder { get; set; }
        /// <summary>
        /// 产品类型
        /// </summary>
        [Caption("产品类型")]
        public string CheckProduct { get; set; }
        /// <summary>
        /// 组件颜色
        /// </summary>
        [Caption("组件颜色")]
        public string CheckColor { get; set; }
        /// <summary>
        /// 线盒长度
        /// </summary>
        [Caption("线盒长度")]
        public string CheckJboxWireLength { get; set; }
        /// <summary>
        /// 玻璃厚度
        /// </summary>
        [Caption("玻璃厚度")]
        public string CheckGlassThickness { get; set; }
        /// <summary>
        /// 功率档位
        /// </summary>
        [Caption("功率档位")]
        public string CheckPower { get; set; }
        /// <summary>
        /// 电流档位
        /// </summary>
        [Caption("电流档位")]
        public string CheckCurrent { get; set; }
        /// <summary>
        /// 质量等级
        /// </summary>
        [Caption("质量等级")]
        public string CheckGrade { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        [Caption("订单号")]
        public string CheckSo { get; set; }
        /// <summary>
        /// 电池片颜色
        /// </summary>
        [Caption("电池片颜色")]
        public string CheckCellColor { get; set; }
        /// <summary>
        /// 最后更新时间
        /// </summary>
        [Caption("最后更新时间")]
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 最后更新人
        /// </summary>
        [Caption("最后更新人")]
        public string LastUpdateUser { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        [Caption("工单")]
        public string CheckWo { get; set; }
        /// <summary>
        /// 玻璃供应商
        /// </summary>
        [Caption("玻璃供应商")]
        public string CheckGlassSupplier { get; set; }
        /// <summary>
        /// 边框厚度
        /// </summary>
        [Caption("边框厚度")]
        public string CheckFrameThickness { get; set; }
        /// <summary>
        /// 接线盒状态
        /// </summary>
        [Caption("接线盒状态")]
        public string CheckJBoxStatus { get; set; }
        /// <summary>
        /// 耐压卡关
        /// </summary>
        [Caption("耐压卡关")]
        public string CheckNyResult { get; set; }

    }
}
