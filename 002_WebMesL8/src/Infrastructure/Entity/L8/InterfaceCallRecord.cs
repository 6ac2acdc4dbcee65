using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// API 接收日志
    /// </summary>
    [Caption("API 接收日志"), TableAttribute("api_recived_log", "mes_main", AllProperties = true)]
    [SugarTable("api_recived_log", "mes_main")]
    public class InterfaceCallRecord
    {
        /// <summary>
        /// ID
        /// </summary>
        [Incremental, PrimaryKey, Caption("ID")]
        public long id { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [Caption("时间")]
        public DateTime create_time { get; set; }

        /// <summary>
        /// 接口名称
        /// </summary>
        [Caption("接口名称")]
        public string name { get; set; }

        /// <summary>
        /// 执行参数json
        /// </summary>
        [Caption("执行参数json"), Column("parameter", ColumnType.Text, 191)]
        public string parameter { get; set; }

        /// <summary>
        /// 是否成执行
        /// </summary>
        [Caption("是否成执行")]
        public string Issuccess { get; set; }

        /// <summary>
        /// 返回消息
        /// </summary>
        [Caption("返回消息")]
        public string msg { get; set; }
    }
}
