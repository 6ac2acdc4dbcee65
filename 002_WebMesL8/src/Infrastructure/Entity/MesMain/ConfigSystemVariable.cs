/*
 * Maps a named system variable onto config_system_variable as an Apewer record with a text key, a
 * flag, a name and a value, and renders itself as JSON. The table attribute passes null as its
 * second argument, where the neighbouring tables pass mes_main.
 */
using Apewer;
using Apewer.Source;
using System;
namespace WebMes_L8.Infrastructure.Entity.MesMain
{
    using Entity.MesMain;
    using Model;
    /// <summary> 系统变量 </summary> 
    [Caption("系统变量")]
    [Table("config_system_variable", null)]
    public sealed class ConfigSystemVariable : Apewer.Source.Record, Apewer.IToJson
    {
        /// <summary> 主键 </summary> 
        [Caption("主键")]
        [Column("_key", ColumnType.NVarChar, 191)]
        [PrimaryKey]
        public override String Key
        {
            get { return base.Key; }
            set { base.Key = value; }
        }
        /// <summary> 标记 </summary> 
        [Caption("标记")]
        [Column("_flag", ColumnType.NVarChar, 191)]
        public override Int64 Flag
        {
            get { return base.Flag; }
            set { base.Flag = value; }
        }
        /// <summary> 系统变量 </summary>
        [Caption("系统变量")]
        [Column("name", ColumnType.NVarChar, 191)]
        public String Name
        {
            get;
            set;
        }
        /// <summary> 值 </summary>
        [Caption("值")]
        [Column("value", ColumnType.NVarChar255, 191)]
        public String Value
        {
            get;
            set;
        }
        /// <summary> 系统变量 </summary>
        public ConfigSystemVariable()
        {
            // Every new instance starts with Flag 1 unless a caller sets another value afterwards.
            Flag = 1L;
        }
        /// <summary> 转换为 JSON。 </summary>
        public Json ToJson()
        {
            // Only Name and Value are written, as lower-case name and value members, so Key and
            // Flag never appear in the JSON.
            return Json.From(new
            {
                name = this.Name,
                value = this.Value
            }, false, -1, false);
        }
    }
}
