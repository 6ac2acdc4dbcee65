using System;
using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 入库规则
    /// </summary>
    [Caption("入库规则")]
    [Table("rule_apply_warehousing", "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("rule_apply_warehousing", "mes_main")]
    public class rule_apply_warehousing
    {
        /// <summary>
        /// ID
        /// </summary>
        [PrimaryKey, Incremental]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true), Caption("ID")]
        public long id { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        public string wks_id { get; set; }

        /// <summary>
        /// 规则
        /// </summary>
        [Caption("规则")]
        public string rules { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [Caption("操作人")]
        public string username { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [Caption("时间")]
        public DateTime create_date { get; set; }
    }

    /// <summary>
    /// 入库申请
    /// </summary>
	[Caption("入库申请")]
	[Table("tapplystoragein", "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("tapplystoragein", "mes_main")]
    public class tapplystoragein
    {
        /// <summary>
        /// ID
        /// </summary>
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true), Caption("ID")]
        public string id { get; set; }

        /// <summary>
        /// 申请单号
        /// </summary>
        [Caption("申请单号")]
        public string applyId { get; set; }

        /// <summary>
        /// 托盘
        /// </summary>
        [Caption("托盘")]
        public string pallet { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [Caption("类型")]
        public int type { get; set; }

        /// <summary>
        /// 1:申请入库，2：已退库，线边仓领出
        /// </summary>
        [Caption("1:申请入库，2：已退库，线边仓领出")]
        public int status { get; set; } = 1;

        /// <summary>
        /// 操作人
        /// </summary>
        [Caption("操作人")]
        public string createUser { get; set; }

        /// <summary>
        /// 退回时间
        /// </summary>
        [Caption("退回时间")]
        public long ReturnTime { get; set; }

        /// <summary>
        /// 退回人
        /// </summary>
        [Caption("退回人")]
        public string ReturnName { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [Caption("时间")]
        public string createtime { get; set; } = DateTime.Now.Lucid();

        /// <summary>
        /// 备注
        /// </summary>
        [Caption("备注"), Column(ColumnType.Text, 191)]
        public string Remark { get; set; }
    }

    /// <summary>
    /// 入库申请规则
    /// </summary>
	[Caption("入库申请规则")]
	[Table("rule_ApplyId", "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("rule_ApplyId")]
    public class trawruleapplyid
    {
        /// <summary>
        /// ID
        /// </summary>
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true), Caption("ID")]     
        public string id { get; set; }

        /// <summary>
        /// 前缀
        /// </summary>
        [Caption("前缀")]
        public string prefix { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        [Caption("流水号")]
        public int NowWaterCode { get; set; }
    }
}
