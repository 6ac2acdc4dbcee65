/*
 * Holds the history of IV test results per module and machine, in table iv_hist of
 * mes_level2_iface, keyed for SqlSugar by a database-generated aiid. Each row holds curve
 * parameters, temperatures, device-defined settings, the IV file path, the operator and how the
 * row was entered.
 */
using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Caption("IV 历史")]
    [Table("iv_hist", "mes_level2_iface", AllProperties = true)]
    [SqlSugar.SugarTable("iv_hist", "mes_level2_iface")]
    public class iv_hist
    {
        [Caption("ID")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int aiid { get; set; }

        [Caption("组件序列号")]
        public string serial_nbr { get; set; }

        [Caption("机台号")]
        public string wks_id { get; set; }

        [Caption("测试时间")]
        public DateTime wks_visit_date { get; set; }

        /// <summary>
        /// The curve values are decimal while rs, rsh and eff are double, so moving values between
        /// them needs an explicit conversion. The nameplate table keeps voc and isc as text.
        /// </summary>
        [Caption("最大功率")]
        public decimal pmax { get; set; }

        [Caption("开路电压")]
        public decimal voc { get; set; }

        [Caption("短路电流")]
        public decimal isc { get; set; }

        [Caption("填充因子")]
        public decimal ff { get; set; }

        [Caption("峰值电压")]
        public decimal vpm { get; set; }

        [Caption("峰值电流")]
        public decimal ipm { get; set; }

        [Caption("串联电阻")]
        public double rs { get; set; }

        [Caption("并联电阻")]
        public double rsh { get; set; }

        [Caption("转换效率")]
        public double eff { get; set; }

        [Caption("（由 IV 设备定义）")]
        public decimal env_temp { get; set; }

        [Caption("（由 IV 设备定义）")]
        public decimal surf_temp { get; set; }

        [Caption("（由 IV 设备定义）")]
        public decimal temp { get; set; }

        [Caption("IV 文件路径")]
        public string ivfile_path { get; set; }

        [Caption("（由 IV 设备定义）")]
        public string sun_ref { get; set; }

        [Caption("（由 IV 设备定义）")]
        public string std_isc { get; set; }

        /// <summary>
        /// dlbz and Insol are short, so they hold only whole numbers from -32768 to 32767.
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public short dlbz { get; set; }

        [Caption("（由 IV 设备定义）")]
        public short Insol { get; set; }

        [Caption("（由 IV 设备定义）")]
        public string sweep_time { get; set; }

        [Caption("（由 IV 设备定义）")]
        public string sweep_direction { get; set; }

        [Caption("（由 IV 设备定义）")]
        public string sweep_mode { get; set; }

        [Caption("（由 IV 设备定义）")]
        public string lti { get; set; }

        [Caption("（由 IV 设备定义）")]
        public string isc_moncell { get; set; }

        /// <summary>
        /// The @ prefix lets the C# keyword operator serve as a property name, and reflection sees
        /// the name as operator.
        /// </summary>
        [Caption("用户")]
        public string @operator { get; set; }

        /// <summary>
        /// The caption names two values: import for manual uploads and default for uploads from the
        /// IV equipment interface. The property itself accepts any string.
        /// </summary>
        [Caption("录入类型  import 人为上传; default 默认（iv设备接口）上传")]
        public string createtype { get; set; }

        [Caption("工装编号")]
        public string jigname { get; set; }

        [Caption("参考电池温度")]
        public string retemp { get; set; }

        [Caption("是否修正光强")]
        public string irrcali { get; set; }
    }
}
