/*
 * Declares work order payloads for query, add, copy, update, quantity change, delete and sign.
 * CopyWorkOrderModelNew inherits every AddWorkOrderModel field and adds the old work order, while
 * CopyWorkOrderModel is a separate, smaller class with its own OldWorkOrder. The add and update
 * models both start IsFootGuard at 1. Delete and batch sign take arrays of work order numbers.
 */
using System;

namespace WebMes_L8.Domain.ViewModel
{
     public class GetWorkOrderModel
    {
        /// <summary>
        /// Sign is an int and reads as 0 when the query omits it.
        /// </summary>
        public int Sign { get; set; }

        public string WorkOrderNbr { get; set; }

        public string SaleOrder { get; set; }

        public string AreaCode { get; set; }
    }

    public class AddWorkOrderModel
    {
        /// <summary>
        /// Defaults to 1, so a request that leaves it out reads as 1, not 0.
        /// </summary>
        public int IsFootGuard { get; set; } = 1;

        public string WorkOrder { get; set; }

        public string AreaCode { get; set; }

        public string ProductCode { get; set; }

        public string WorkOrderType { get; set; }

        public string SaleOrder { get; set; }

        public string OEMCustomer { get; set; }

        public string Customer { get; set; }

        public string GoodProductGrade { get; set; }

        /// <summary>
        /// PlanQty, TargetQty and WarningQty are ints that default to 0; nothing here enforces any
        /// order between them.
        /// </summary>
        public int PlanQty { get; set; }

        public int TargetQty { get; set; }

        public int WarningQty { get; set; }

        /// <summary>
        /// PlanDate and FinishDate are non-nullable, so an absent date reads as DateTime.MinValue.
        /// </summary>
        public DateTime PlanDate { get; set; }

        public DateTime FinishDate { get; set; }

        public string OrderType { get; set; }

        public int ProcessGroupId { get; set; }

        public string UserName { get; set; }
        public string PowerGearRange1 { get; set; }
        public string PowerGearRange2 { get; set;}
        public string Remark { get; set; }
        public string SerialCodeRule { get; set; }
        public string PalletCodeRule { get; set; }
        /// <summary>
        /// SerialLength is an int and defaults to 0 if not sent.
        /// </summary>
        public int SerialLength { get; set; }
        public string ERPWork { get; set; }
    }

    /// <summary>
    /// Because it inherits AddWorkOrderModel, it also gets the IsFootGuard default of 1.
    /// </summary>
    public class CopyWorkOrderModelNew: AddWorkOrderModel
    {
        public string OldWorkOrder { get; set; }
    }

    /// <summary>
    /// 复制工单
    /// </summary>
    public class CopyWorkOrderModel
    {
        /// <summary>
        /// This class has no IsFootGuard, OEM customer, grade, power range, remark, code rule,
        /// serial length or ERP fields, all of which CopyWorkOrderModelNew gets through
        /// inheritance.
        /// </summary>
        public string OldWorkOrder { get; set; }

        public string WorkOrder { get; set; }

        public string AreaCode { get; set; }

        public string ProductCode { get; set; }

        public string WorkOrderType { get; set; }

        public string SaleOrder { get; set; }

        public string Customer { get; set; }

        public int PlanQty { get; set; }

        public int TargetQty { get; set; }

        public int WarningQty { get; set; }

        public DateTime PlanDate { get; set; }

        public DateTime FinishDate { get; set; }

        public string OrderType { get; set; }

        public int ProcessGroupId { get; set; }

        public string UserName { get; set; }
    }

    /// <summary>
    /// 更新工单
    /// </summary>
    public class UpdateWorkOrderModel
    {
        /// <summary>
        /// Has the same default of 1 as AddWorkOrderModel, but this update has no AreaCode or
        /// ProductCode field.
        /// </summary>
        public int IsFootGuard { get; set; } = 1;

        public string SaleOrder { get; set; }

        public string WorkOrder { get; set; }

        public int PlanQty { get; set; }

        public int TargetQty { get; set; }

        public int WarningQty { get; set; }

        public string WorkOrderType { get; set; }

        public string OEMCustomer { get; set; }

        public string Customer { get; set; }

        public string GoodProductGrade { get; set; }

        public DateTime PlanDate { get; set; }

        public DateTime FinishDate { get; set; }

        public string OrderType { get; set; }

        public int ProcessGroupId { get; set; }

        public string Remark { get; set; }

        public int SerialLength { get; set; }
        public string ERPWork { get; set; }
    }

    public class UpdateWorkOrderAboutNumModel
    {
        public string Workorder { get; set; }
        /// <summary>
        /// Holds current totals next to Add-prefixed counterparts, all as ints; this class does not
        /// decide how they combine.
        /// </summary>
        public int PlanTotal { get; set; }
        public int WarnNum { get; set; }
        public int WorkorderNum { get; set; }
        public int AddPlanTotal { get; set; }
        public int AddWarnNum { get; set; }
        public int AddWorkorderNum { get; set; }
        public string Creator { get; set; }
    }


    /// <summary>
    /// 删除工单
    /// </summary>
    public class DeleteWorkOrderModel
    {
        public string[] WorkOrder { get; set; }
    }


    /// <summary>
    /// 单条工单签发
    /// </summary>
    public class SignWorkOrderModel
    {
        public string WorkOrder { get; set; }

        public string WoCodeRule { get; set; }

        public string UserName { get; set; }
    }

    /// <summary>
    /// 批量签发
    /// </summary>
    public class SignWorkOrderMultipleModel
    {
        /// <summary>
        /// Every work order in the array shares the one UserName below.
        /// </summary>
        public string[] WorkOrder { get; set; }

        public string UserName { get; set; }
    }
}
