/*
 * Declares two nameplate data holders with no logic. UpdateNamePlatePowernModel stores product,
 * family and grade codes, four electrical values and nineteen reserved text slots, all as strings,
 * plus two timestamps. NampeplatModel stores a numeric aiid, a work order and a set of labelled
 * nameplate fields, each a string.
 */
using System;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Each field is a public auto-property with no validation, so malformed grade or power text
    /// passes through unchanged.
    /// </summary>
    public class UpdateNamePlatePowernModel
    {
        /// <summary>
        /// product_code and family_code are both free text; nothing here ties one to the other.
        /// </summary>
        public string product_code { get; set; }

        public string family_code { get; set; }

        /// <summary>
        /// final_grade, power_grade and current_grade are text, so comparing them as numbers needs
        /// parsing first.
        /// </summary>
        public string final_grade { get; set; }

        public string power_grade { get; set; }

        public string current_grade { get; set; }

        /// <summary>
        /// vmp, imp, voc and isc are strings too, so decimal values keep whatever formatting the
        /// sender used.
        /// </summary>
        public string vmp { get; set; }

        public string imp { get; set; }

        public string voc { get; set; }

        public string isc { get; set; }

        /// <summary>
        /// reserved1 through reserved19 are nineteen text slots, and this class gives them no
        /// meaning.
        /// </summary>
        public string reserved1 { get; set; }

        public string reserved2 { get; set; }

        public string reserved3 { get; set; }

        public string reserved4 { get; set; }

        public string reserved5 { get; set; }

        public string reserved6 { get; set; }

        public string reserved7 { get; set; }

        public string reserved8 { get; set; }

        public string reserved9 { get; set; }

        public string reserved10 { get; set; }

        public string reserved11 { get; set; }

        public string reserved12 { get; set; }

        public string reserved13 { get; set; }

        public string reserved14 { get; set; }

        public string reserved15 { get; set; }

        public string reserved16 { get; set; }

        public string reserved17 { get; set; }

        public string reserved18 { get; set; }

        public string reserved19 { get; set; }

        /// <summary>
        /// CreatTime and LastUpdateTime are non-nullable DateTime, so an absent value reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CreatTime { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public string NotacoriaCode { get; set; }

        public string workorder { get; set; }

        /// <summary>
        /// lrmq and nameplate are plain text with no default, so both stay null until set.
        /// </summary>
        public string lrmq { get; set; }
        public string nameplate { get; set; }
    }

    /// <summary>
    /// Holds nameplate values for one work order. Its measured quantities are strings, so units and
    /// precision travel inside the text.
    /// </summary>
    public class NampeplatModel
    {
        /// <summary>
        /// aiid is the only long field; every other property in this class is a string.
        /// </summary>
        public long aiid { get; set; }
        public string workorder { get; set; }
        /// <summary>
        /// 系统编号
        /// </summary>
        public string system_number { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string model { get; set; }
        /// <summary>
        /// STC 标准测试条件下的最大功率Pmax
        /// </summary>
        public string stc_pmax { get; set; }
        /// <summary>
        /// STC 最大功率点工作电压Vmp
        /// </summary>
        public string stc_vmp { get; set; }
        /// <summary>
        /// STC 最大功率点工作电流Imp
        /// </summary>
        public string stc_imp { get; set; }
        /// <summary>
        /// STC 开路电压Voc
        /// </summary>
        public string stc_voc { get; set; }
        /// <summary>
        /// STC 短路电压Isc
        /// </summary>
        public string stc_isc { get; set; }
        /// <summary>
        /// 双面率
        /// </summary>
        public string bifaciality { get; set; }
        /// <summary>
        /// BNPI 标准测试环境下的背面的Pmax
        /// </summary>
        public string bnpi_pmax { get; set; }
        /// <summary>
        /// BNPI 标准测试环境下的背面最大功率点工作电压Vmp
        /// </summary>
        public string bnpi_vmp { get; set; }
        /// <summary>
        /// BNPI 标准测试环境下的背面最大功率点工作电流Imp
        /// </summary>
        public string bnpi_imp { get; set; }
        /// <summary>
        /// BNPI 标准测试环境下的背面开路电压Voc
        /// </summary>
        public string bnpi_voc { get; set; }
        /// <summary>
        /// BNPI  标准测试环境下的背面短路电压Isc
        /// </summary>
        public string bnpi_isc { get; set; }
        /// <summary>
        /// BSI 标准测试环境下的背面短路电压
        /// </summary>
        public string bsi_isc { get; set; }
        /// <summary>
        /// 组件T98化最大功率
        /// </summary>
        public string module_T98_max { get; set; }
        /// <summary>
        /// 最大系统电压
        /// </summary>
        public string max_system_voltage { get; set; }
        /// <summary>
        /// 最大保险丝额定值
        /// </summary>
        public string max_series_rating { get; set; }
        /// <summary>
        /// 保险丝额定电流
        /// </summary>
        public string power_sorting { get; set; }
        /// <summary>
        /// 重量
        /// </summary>
        public string weight { get; set; }
        /// <summary>
        /// 尺寸
        /// </summary>
        public string dimensions { get; set; }
        /// <summary>
        /// 连接线厂模
        /// </summary>
        public string connector_company { get; set; }
        /// <summary>
        /// 连接线编号
        /// </summary>
        public string connector_model { get; set; }
    }
}
