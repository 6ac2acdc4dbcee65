using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 产品属性
    /// </summary>

    [Caption("产品属性")]
    [Table("config_products_data", "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("config_products_data", "mes_main")]
    public class config_products_data
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        public string Id { get; set; }

        /// <summary>
        /// 属性Id（绑定df_source_group表）
        /// </summary>
        [Caption("属性Id（绑定df_source_group表）")]
        public string AttributeId { get; set; }

        /// <summary>
        /// 产品编号
        /// </summary>
        [Caption("产品编号")]
        public string ProductCode { get; set; }

        /// <summary>
        /// 属性代码描述
        /// </summary>
        [Caption("属性代码描述")]
        public string Description { get; set; }

        /// <summary>
        /// 属性代码
        /// </summary>
        [Caption("属性代码")]
        public string Code { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [Caption("创建人")]
        public string CreateUser { get; set; }

    }
}
