/*
 * Holds one nameplate configuration row for a product and grade: product and family codes, final,
 * power and current grades, rated electrical values, a work order, a backsheet code, a nameplate
 * template code and nineteen spare text columns. The Apewer and SqlSugar attributes both map the
 * class to the NameplatePowerGradeConfig table in the mes_level2_iface schema, so either mapper
 * can read and write it. It derives from Record, and this class declares no key column.
 */
using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// The table and schema names appear once per mapper, so renaming one without the other leaves
    /// the two mappers addressing different tables.
    /// </summary>
    [Apewer.Caption("铭牌信息配置")]
    [Apewer.Source.Table("NameplatePowerGradeConfig", "mes_level2_iface", AllProperties = true)]
    [SqlSugar.SugarTable("NameplatePowerGradeConfig", "mes_level2_iface")]
    public class NameplatePowerGradeConfig : Record
    {
        [Caption("产品编码")]
        public string product_code { get; set; }

        [Caption("产品族")]
        public string family_code { get; set; }

        [Caption("最终等级")]
        public string final_grade { get; set; }

        [Caption("功率等级")]
        public string power_grade { get; set; }

        [Caption("电流等级")]
        public string current_grade { get; set; }

        /// <summary>
        /// The electrical ratings are stored as text here, unlike the decimal columns of iv_hist,
        /// so callers must parse them before comparing or computing with them.
        /// </summary>
        [Caption("VPM")]
        public string vmp { get; set; }

        [Caption("IPM")]
        public string imp { get; set; }

        [Caption("VOC")]
        public string voc { get; set; }

        [Caption("ISC")]
        public string isc { get; set; }

        /// <summary>
        /// The spare columns reserved1 through reserved19 have no fixed meaning in this class;
        /// their content depends on the code that writes them.
        /// </summary>
        [Caption("（自定义字段）")]
        public string reserved1 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved2 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved3 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved4 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved5 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved6 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved7 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved8 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved9 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved10 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved11 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved12 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved13 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved14 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved15 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved16 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved17 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved18 { get; set; }

        [Caption("（自定义字段）")]
        public string reserved19 { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so a row built without setting it carries
        /// DateTime.MinValue.
        /// </summary>
        [Caption("（自定义字段）")]
        public DateTime CreatTime { get; set; }

        [Caption("保存时间")]
        public DateTime LastUpdateTime { get; set; }

        [Caption("背膜")]
        public string NotacoriaCode { get; set; }

        [Caption("工单号")]
        public string workorder { get; set; }

        [Caption("铭牌模板编码")]
        public string nameplate_model_code { get; set; }

        /// <summary>
        /// lrmq and nameplate are free text; per their captions, they hold one customer's extra
        /// local material quantity and another customer's detail-line nameplate template.
        /// </summary>
        [Caption("客户甲增加本地材料数量")]
        public string lrmq { get; set; }
        
        [Caption("客户乙增加明细行铭牌模板录入")]
        public string nameplate { get; set; }
    }
}
