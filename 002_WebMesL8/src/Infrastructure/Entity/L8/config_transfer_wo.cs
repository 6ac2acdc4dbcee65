using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 转工单
    /// </summary>
    [Caption("转工单")]
    [Table("config_transfer_wo", "mes_main", AllProperties = true)]
    [SugarTable("config_transfer_wo", "mes_main")]
    public class config_transfer_wo
    {
        /// <summary>
        /// 工单号
        /// </summary>
        [Caption("工单号")]
        public string workorder { get; set; }
        /// <summary>
        /// 组件最终等级
        /// </summary>
        [Caption("组件最终等级")]
        public string final_grade { get; set; }
        /// <summary>
        /// 功率档位对应最低功率
        /// </summary>
        [Caption("功率档位对应最低功率")]
        public decimal? lower_power { get; set; }
        /// <summary>
        /// 功率档位对应最高功率
        /// </summary>
        [Caption("功率档位对应最高功率")]
        public decimal? upper_power { get; set; }
        /// <summary>
        /// 组件功率档位
        /// </summary>
        [Caption("组件功率档位")]
        public Int32? power_grade { get; set; }
        /// <summary>
        /// 电流档位对应最低电流
        /// </summary>
        [Caption("电流档位对应最低电流")]
        public decimal? lower_current { get; set; }
        /// <summary>
        /// 电流档位对应最高电流
        /// </summary>
        [Caption("电流档位对应最高电流")]
        public decimal? upper_current { get; set; }
        /// <summary>
        /// 组件电流档
        /// </summary>
        [Caption("组件电流档")]
        public string current_grade { get; set; }
        /// <summary>
        /// 品控类型
        /// </summary>
        [Caption("品控类型")]
        public string qc_type { get; set; }
        /// <summary>
        /// 新工单号
        /// </summary>
        [Caption("新工单号")]
        public string ex_workorder { get; set; }
        /// <summary>
        /// 等级类型
        /// </summary>
        [Caption("等级类型")]
        public string grade_type { get; set; }

    }
}
