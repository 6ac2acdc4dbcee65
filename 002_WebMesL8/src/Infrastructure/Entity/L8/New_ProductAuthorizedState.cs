using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 产品状态主表（未签核信息储存）
    /// </summary>
    [Caption("产品状态主表（未签核信息储存）")]
    [Table("New_ProductAuthorizedState", "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("New_ProductAuthorizedState", "mes_main")]
    public class New_ProductAuthorizedState
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        [Caption("产品编码")]
        public string product_code { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        [Caption("标签")]
        public string family_code { get; set; }

        /// <summary>
        /// 是否签核（0：未签核  1：签核）
        /// </summary>
        [Caption("是否签核（0：未签核  1：签核）")]
        public bool Authorized_state { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        public DateTime? CreatData { get; set; }

        /// <summary>
        /// 产品描述
        /// </summary>
        [Caption("产品描述")]
        public string product_desc { get; set; }

        /// <summary>
        /// 产品族描述
        /// </summary>
        [Caption("产品族描述")]
        public string family_desc { get; set; }

    }
}
