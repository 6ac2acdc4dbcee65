/*
 * Maps one row of the pallet table in the dravafen schema, following the same pattern as the
 * module record, including a scan address built from code_s. Most columns are text, and each of
 * the creation and modification times is kept in three text forms. Keys, process ids, purge status
 * and g_number_s are longs. parent_key is held as a plain number, and nothing here ties it to
 * another record type.
 */
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.Dravafen {

    /// <summary>
    /// Pallet 信息。
    /// </summary>
    [Table("dravafen_pallet", "dravafen")]
    public sealed class DravafenPallet : Record, IRecord {


        #region Service

        /// <summary>
        /// 返回此 Pallet 的扫码地址。
        /// </summary>
        public string qrcode_text => $"https://qrcode.example:8765/toBMQRPage?id={code_s}";

        #endregion


        #region Long

        [Column]
        public long atr_key { get; set; }

        [Column]
        public long site_num { get; set; }

        [Column]
        public string atr_name { get; set; }

        [Column]
        public long purge_status { get; set; }

        [Column]
        public string creation_time { get; set; }

        [Column]
        public string creation_time_u { get; set; }

        [Column]
        public string creation_time_z { get; set; }

        [Column]
        public string last_modified_time { get; set; }

        [Column]
        public string last_modified_time_u { get; set; }

        [Column]
        public string last_modified_time_z { get; set; }

        [Column]
        public long xfr_insert_pid { get; set; }

        [Column]
        public long xfr_update_pid { get; set; }

        [Column]
        public string trx_id { get; set; }

        [Column]
        public long parent_key { get; set; }

        [Column]
        public string box_id_s { get; set; }

        [Column]
        public string confirm_s { get; set; }

        [Column]
        public string g_date_s { get; set; }

        [Column]
        public string g_no_s { get; set; }

        [Column]
        public long g_number_s { get; set; }

        [Column]
        public string g_pmax_s { get; set; }

        [Column]
        public string g_size_s { get; set; }

        [Column]
        public string g_type_s { get; set; }

        [Column]
        public string code_s { get; set; }

        [Column]
        public string base_area { get; set; }

        [Column]
        public string type_code { get; set; }

        #endregion
    }
}
