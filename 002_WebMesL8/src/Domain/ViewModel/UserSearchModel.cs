using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 用户搜索的请求类
    /// </summary>
    public class UserSearchModel : BasePageSearchModel
    {
        /// <summary>
        /// 用户名、权限或角色
        /// </summary>
        public string UserName { get; set; }
    }
    /// <summary>
    /// 物料清单查询
    /// </summary>
    public class BomSearchModel : BasePageSearchModel
    {
        /// <summary>
        /// 物料类型
        /// </summary>
        public string[] PartTypeList { get; set; }

        /// <summary>
        /// 搜索值
        /// </summary>
        public string SearchParam { get; set; }

        /// <summary>
        /// 是否有效 1有效 2未知
        /// </summary>
        public string IsUse { get; set; }
    }
    /// <summary>
    /// 工单搜索请求类
    /// </summary>
    public class WorkOrderModel : BasePageSearchModel
    {
        /// <summary>
        /// 下达工单进展区分
        /// </summary>
        public int Sign { get; set; }

        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNbr { get; set; }

        /// <summary>
        /// 销售订单
        /// </summary>
        public string SaleOrder { get; set; }

        /// <summary>
        /// 总装机台
        /// </summary>
        public string AreaCode { get; set; }
    }
    /// <summary>
    /// 工单类型维护界面
    /// </summary>
    public class OrderTypePageModel : BasePageSearchModel
    {
        /// <summary>
        /// 销售订单
        /// </summary>
        public string SaleOrder { get; set; }
        /// <summary>
        /// 总装机台
        /// </summary>
        public string AreaCode { get; set; }
    }
    /// <summary>
    /// 焊片记录的参数信息
    /// </summary>
    public class FragmentEntryCellInfo
    {
        /// <summary>
        /// 供应商
        /// </summary>
        public List<SelectItem> CellSupplier { get; set; }

        /// <summary>
        /// 尺寸
        /// </summary>
        public List<SelectItem> CellSize { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public List<SelectItem> CellType { get; set; }
    }
}
