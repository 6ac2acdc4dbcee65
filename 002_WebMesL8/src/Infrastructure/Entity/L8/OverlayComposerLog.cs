using System;
using System.ComponentModel.DataAnnotations;
using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 叠层机台配置
    /// </summary>
    [SqlSugar.SugarTable("overlay_composer_log"), Caption("叠层机台配置")]
    [Table("overlay_composer_log", "mes_main", AllProperties = true)]
    public class OverlayComposerLog
    {
        /// <summary>
        /// 行标记：1 正常，2 已删除
        /// </summary>
        [Caption("行标记：1 正常，2 已删除"), Column(ColumnType.Int64, 191)]
        public long flag { get; set; }

        /// <summary>
        /// 创建时间，格式为本地毫秒时间戳
        /// </summary>
        [Caption("创建时间，格式为本地毫秒时间戳"), Column(ColumnType.Int64, 191)]
        public long created { get; set; }

        /// <summary>
        /// 创建时间，格式为“1970-01-01 00:00:00.000”
        /// </summary>
        [Caption("创建时间，格式为“1970-01-01 00:00:00.000”"), Column(ColumnType.Text, 191)]
        public string created_lucid { get; set; }

        /// <summary>
        /// 叠层机台号
        /// </summary>
        [Caption("叠层机台号"), Column(ColumnType.Text, 191)]
        public string wks_id { get; set; }

        /// <summary>
        /// 触发 API 调用的组件序列号
        /// </summary>
        [Caption("触发 API 调用的组件序列号"), Column(ColumnType.Text, 191)]
        public string serial_nbr { get; set; }

        /// <summary>
        /// API 调用：URL
        /// </summary>
        [Caption("API 调用：URL"), Column(ColumnType.Text, 191)]
        public string api_url { get; set; }

        /// <summary>
        /// API 调用：请求内容
        /// </summary>
        [Caption("API 调用：请求内容"), Column(ColumnType.Text, 191)]
        public string api_request { get; set; }

        /// <summary>
        /// API 调用：响应内容
        /// </summary>
        [Caption("API 调用：响应内容"), Column(ColumnType.Text, 191)]
        public string api_response { get; set; }
    }
}
