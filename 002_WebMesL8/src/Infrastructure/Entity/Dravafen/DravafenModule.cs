/*
 * Maps one row of the module table in the dravafen schema through the Apewer Source attributes, as
 * a record type that also implements IRecord. Two columns are longs and all the rest are text, so
 * the times and the electrical ratings such as the pmax, ipm, isc, voc and vpm values are stored
 * and read back as strings, and any arithmetic on them needs parsing first. The only computed
 * member builds a scan address from code_s, so the address changes whenever that column does.
 */
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.Dravafen {

    /// <summary>
    /// Module 信息。
    /// </summary>
    [Table("dravafen_module", "dravafen")]
    public sealed class DravafenModule : Record, IRecord {


        #region Service

        /// <summary>
        /// 返回此 Module 的扫码地址。
        /// </summary>
        public string qrcode_text => $"https://qrcode.example:8765/toQRPage?id={code_s}";

        #endregion


        #region Long

        [Column]
        public long atr_key { get; set; }

        [Column]
        public long site_num { get; set; }

        #endregion


        #region

        [Column]
        public string code_s { get; set; }

        [Column]
        public string auth_info { get; set; }

        [Column]
        public string base_area { get; set; }

        [Column]
        public string creation_time { get; set; }

        [Column]
        public string last_modified_time { get; set; }

        [Column]
        public string mark_print_time { get; set; }

        [Column]
        public string module_city { get; set; }

        [Column]
        public string module_id { get; set; }

        [Column]
        public string work_order { get; set; }

        [Column]
        public string module_level { get; set; }

        [Column]
        public string sale_area { get; set; }

        [Column]
        public string project_name { get; set; }

        [Column]
        public string order_type { get; set; }

        [Column]
        public string production_type { get; set; }

        [Column]
        public string pmax_f { get; set; }

        [Column]
        public string power_level { get; set; }

        [Column]
        public string power_tolerance { get; set; }

        [Column]
        public string standard_work_temp { get; set; }

        [Column]
        public string ipm_f { get; set; }

        [Column]
        public string isc_f { get; set; }

        [Column]
        public string voc_f { get; set; }

        [Column]
        public string voc_isc_tolerance { get; set; }

        [Column]
        public string vpm_f { get; set; }

        [Column]
        public string max_fuse_vol { get; set; }

        [Column]
        public string max_sys_vol { get; set; }

        [Column]
        public string current_level { get; set; }

        #endregion
    }
}
