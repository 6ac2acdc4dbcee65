/*
 * Stores one OEM container sequence counter per prefix in mes_main: pre_suffix is the SqlSugar
 * primary key, and seq_nbr, being a Byte, ranges 0 to 255.
 */
namespace WebMes_L8.Infrastructure.Entity.L8
{
    using System;
    using Apewer;
    using Apewer.Source;
    using SqlSugar;

    /// <summary>
    /// OEM 柜流水码。
    /// </summary>
    [Caption("OEM 柜流水码")]
    [Table("seq_ctrl_container_oem", "mes_main", AllProperties = true)]
    [SugarTable("seq_ctrl_container_oem", "mes_main")]
    public class seq_ctrl_container_oem
    {
        /// <summary>
        /// The empty constructor lets the ORMs create rows; seq_nbr starts at 0.
        /// </summary>
        public seq_ctrl_container_oem()
        {

        }

        /// <summary>
        /// 前缀。
        /// </summary>
        [Caption("前缀")]
        [SugarColumn(IsPrimaryKey = true)]
        public String pre_suffix { get; set; }

        /// <summary>
        /// 流水码。
        /// </summary>
        [Caption("流水码")]
        public Byte seq_nbr { get; set; }

    }
}
