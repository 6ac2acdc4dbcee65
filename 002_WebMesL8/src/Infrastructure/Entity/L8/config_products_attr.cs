/*
 * Stores one product attribute by name and code in the mes_main schema, together with who created
 * it, who last changed it and when.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8 {
    [Table("config_products_attr", "mes_main", AllProperties = true), SugarTable("config_products_attr", "mes_main")]
    public class config_products_attr {

        /// <summary>
        /// Marked as key and identity for both Apewer and SqlSugar, so the database assigns Id on
        /// insert under either layer.
        /// </summary>
        [PrimaryKey, Incremental, SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [Caption("ID")]
        public int Id { get; set; }

        [Caption("属性名称")]
        public string Name { get; set; }

        [Caption("属性代码")]
        public string Code { get; set; }

        [Caption("创建时间")]
        public DateTime CreateTime { get; set; }

        [Caption("创建人")]
        public string CreateUser { get; set; }

        [Caption("上次修改时间")]
        public DateTime LastEditTime { get; set; }

        [Caption("上次修改人")]
        public string LastEditUser { get; set; }
    }
}
