using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 标准件
    /// </summary>
    [Caption("标准件"), TableAttribute("sample", "mes_main", AllProperties = true), SqlSugar.SugarTable("sample", "mes_main")]
    public class Sample : Apewer.Source.Record, IRecordMoment
    {
        /// <summary>
        /// Provides the value for the Created and Updated columns through IRecordMoment. It is a
        /// formatted local time string, not a numeric stamp, because both of those properties are
        /// strings here.
        /// </summary>
        public string GenerateMoment()
        {
            // Uses the local clock, so moments written on machines with different time zones or
            // clock settings will not line up.
            return System.DateTime.Now.Lucid();
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间"), Column("_created", ColumnType.NVarChar, 191)]
        public string Created { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [Caption("修改时间"), Column("_updated", ColumnType.NVarChar, 191)]
        public string Updated { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [PrimaryKey, Incremental, Caption("ID")]
        public long id { get; set; }

        /// <summary>
        /// 标板号（组件序列号）
        /// </summary>
        [Caption("标板号（组件序列号）")]
        public string sn { get; set; }

        /// <summary>
        /// 订单
        /// </summary>
        [Caption("订单")]
        public string ord { get; set; }

        /// <summary>
        /// Pmax
        /// </summary>
        [Caption("Pmax")]
        public double pmax { get; set; }

        /// <summary>
        /// VOC
        /// </summary>
        [Caption("VOC")]
        public double voc { get; set; }

        /// <summary>
        /// ISC
        /// </summary>
        [Caption("ISC")]
        public double isc { get; set; }

        /// <summary>
        /// VPM
        /// </summary>
        [Caption("VPM")]
        public double vpm { get; set; }

        /// <summary>
        /// IPM
        /// </summary>
        [Caption("IPM")]
        public double ipm { get; set; }

        /// <summary>
        /// FF
        /// </summary>
        [Caption("FF")]
        public double ff { get; set; }

        /// <summary>
        /// Tmod
        /// </summary>
        [Caption("Tmod")]
        public double tmod { get; set; }

        /// <summary>
        /// 上限时间
        /// </summary>
        [Caption("上限时间")]
        public string onlinetime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [Caption("结束时间")]
        public string endtime { get; set; }

        /// <summary>
        /// 标板来源
        /// </summary>
        [Caption("标板来源")]
        public string standardSrc { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        [Caption("产品类型")]
        public string productiontype { get; set; }

        /// <summary>
        /// 组件类型
        /// </summary>
        [Caption("组件类型")]
        public string moduletype { get; set; }
    }
}
