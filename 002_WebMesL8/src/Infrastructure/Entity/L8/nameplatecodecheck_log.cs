/*
 * Logs each nameplate code check for a module serial number, with its result, time and message all
 * stored as strings.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("nameplatecodecheck_log", "mes_main", AllProperties = true)]
    [SugarTable("nameplatecodecheck_log", "mes_main")]
    [Caption("铭牌代码校验记录", null, null)]
    public class nameplatecodecheck_log
    {
        /// <summary>
        /// ID is an auto-incrementing int key declared for both Apewer and SqlSugar.
        /// </summary>
        [Caption("ID", null, null)]
        [PrimaryKey, Incremental]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }

        [Caption("组件序列号", null, null)]
        public string serial_nbr { get; set; }

        [Caption("结果", null, null)]
        public string result { get; set; }

        [Caption("时间", null, null)]
        public string create_date { get; set; }

        [Caption("信息", null, null)]
        public string msg { get; set; }
    }
}
