/*
 * Holds imported anti-counterfeit codes grouped by pool_key. Each row records its content and
 * import time, and later the module serial number it is bound to and when it was bound.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("security_code_item", "mes_main", AllProperties = true)]
    [SugarTable("security_code_item", "mes_main")]
    [Caption("防伪码条目（Fabrikam）", null, null)]
    public class security_code_item
    {

        /// <summary>
        /// aiid is a long key that auto-increments for both libraries.
        /// </summary>
        [PrimaryKey, Incremental]
        [Caption("ID", null, null)]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public long aiid { get; set; }

        /// <summary>
        /// pool_key groups codes into a pool; its caption calls it the pool ID value.
        /// </summary>
        [Caption("池ID（value）", null, null)]
        [Column("pool_key", ColumnType.VarChar, 191)]
        public string pool_key { get; set; }

        [Caption("防伪码内容", null, null)]
        [Column("content", ColumnType.VarChar, 191)]
        public string content { get; set; }

        [Caption("导入时间", null, null)]
        [Column("create_time", ColumnType.VarChar, 191)]
        public DateTime create_time { get; set; }

        [Caption("绑定的组件序列号", null, null)]
        [Column("serial_nbr", ColumnType.VarChar, 191)]
        public string serial_nbr { get; set; }


        [Caption("绑定时间", null, null)]
        [Column("bind_time", ColumnType.VarChar, 191)]
        public DateTime bind_time { get; set; }




    }
}
