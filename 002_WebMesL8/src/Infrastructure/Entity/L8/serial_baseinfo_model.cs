/*
 * Maps a serial's base information to serial_baseinfo_model in the mes_report database, under both
 * Apewer and SqlSugar table attributes. Apart from create_date, every mapped field is a length-191
 * string. The class derives from OneRecord, whose constructor sets Flag to 1 before any field is
 * filled.
 */
using Apewer.Source;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 序列号基础信息
    /// </summary>
    [Table(name: "serial_baseinfo_model", database: "mes_report", AllProperties = true)]
    [SugarTable("serial_baseinfo_model", "mes_report")]
    public class Serial_Baseinfo_Model : OneRecord
    {


        [Column(length: 191)]
        public string serial_nbr { get; set; }

        /// <summary>
        /// The only non-string column here; as a non-nullable DateTime, it holds DateTime.MinValue
        /// until it is set.
        /// </summary>
        [Column(length: 191)]
        public DateTime create_date { get; set; }


        [Column(length: 191)]
        public string workshop { get; set; }


        [Column(length: 191)]
        public string current_site { get; set; }


        [Column(length: 191)]
        public string serial_status { get; set; }


        [Column(length: 191)]
        public string exterior_grade { get; set; }


        [Column(length: 191)]
        public string el_grade { get; set; }


        [Column(length: 191)]
        public string final_grade { get; set; }


        [Column(length: 191)]
        public string cust_desc { get; set; }


        [Column(length: 191)]
        public string wo_type { get; set; }


        [Column(length: 191)]
        public string sale_order { get; set; }


        [Column(length: 191)]
        public string workorder { get; set; }


        [Column(length: 191)]
        public string product_code { get; set; }


        [Column(length: 191)]
        public string product_spec { get; set; }


        /// <summary>
        /// A plain string column, separate from the nameplate class, which is not referenced here.
        /// </summary>
        [Column(length: 191)]
        public string nameplate { get; set; }

        [Column(length: 191)]
        public string cell_uop { get; set; }

        [Column(length: 191)]
        public string serial_requirement { get; set; }

        [Column(length: 191)]
        public string rated_power { get; set; }

        [Column(length: 191)]
        public string batch_remarks { get; set; }

        [Column(length: 191)]
        public string pallet_nbr { get; set; }

        [Column(length: 191)]
        public string pack_date { get; set; }

        [Column(length: 191)]
        public string containerno { get; set; }
    }

    /// <summary>
    /// An abstract base for Record types whose rows should start with Flag 1; Serial_Baseinfo_Model
    /// relies on it.
    /// </summary>
    public abstract class OneRecord : Record
    {
        public OneRecord()
        {
            // Runs before a derived constructor, so a derived type can still overwrite Flag
            // afterward.
            Flag = 1;
        }
    }

}
