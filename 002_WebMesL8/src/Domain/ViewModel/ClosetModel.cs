/*
 * Holds request and reply shapes for packing and storage-in screens. ClosetInMode returns the
 * pallet, rule string, count, shift, prefix, label and customer details. ContainerInModel and
 * ContainerSpliceModel carry a container number, rule string, count and user. ClosedInReplace
 * swaps an original code for a new one under a rule string. ApplyStorageIn and
 * ReturnApplyStorageModel carry a storage-in request and its marks. ClosetInRuleResponse and
 * ReplaceCheck extend Error, and ContainerResponse extends ViewResponse, so each of these replies
 * also has its base type's members.
 */
namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 关重框开始产生时的机型规格返回对象
    /// </summary>
    public class ClosetInMode
    {
        public string palletNbr { get; set; }

        public string ruleString { get; set; }

        /// <summary>
        /// An int, so a reply that omits it reads as 0 rather than null.
        /// </summary>
        public int closedNum { get; set; }
        public string shift_type { get; set; }
        public string v_prefix_string { get; set; }

        public string mark_label { get; set; }

        public string customerName { get; set; }

        public string address { get; set; }

        public string order { get; set; }
    }

    /// <summary>
    /// 包装过站-箱体数模型
    /// </summary>
    public class ContainerInModel
    {
        /// <summary>
        /// One string for the pallets, whereas ContainerSpliceModel carries a single PalletNbr and
        /// otherwise has the same members.
        /// </summary>
        public string PalletList { get; set; }

        public string ContainerNbr { get; set; }

        public string RuleString { get; set; }

        /// <summary>
        /// Defaults to 0 when the caller sends nothing.
        /// </summary>
        public int ContainerNum { get; set; }

        public string UserName { get; set; }
    }
    /// <summary>
    /// 包装过站-箱体拼箱
    /// </summary>
    public class ContainerSpliceModel
    {
        public string PalletNbr { get; set; }
        public string ContainerNbr { get; set; }
        public string RuleString { get; set; }
        public int ContainerNum { get; set; }
        public string UserName { get; set; }
    }
    /// <summary>
    /// 包装装关重框过站
    /// </summary>
    public class ClosetInRuleResponse : Error
    {
        public string rules { get; set; }
        public string container_nbr { get; set; }
        public string product_code { get; set; }
        public string workorder { get; set; }
        public string mark_label { get; set; }
        /// <summary>
        /// Nullable, so a missing power grade stays null instead of reading as 0.
        /// </summary>
        public short? power_grade { get; set; }
        public string final_grade { get; set; }
        public string current_grade { get; set; }
        public string mod_color { get; set; }
    }

    /// <summary>
    /// 包装过站-箱体返回对象
    /// </summary>
    public class ContainerResponse : ViewResponse
    {
        /// <summary>
        /// Sits beside the list and packlist inherited from ViewResponse, so one reply carries the
        /// container number and both lists.
        /// </summary>
        public string container_nbr { get; set; }
    }

    /// <summary>
    /// 箱体操作的返回对象
    /// </summary>
    public class ViewResponse
    {
        /// <summary>
        /// 返回的第一个List
        /// </summary>
        public System.Collections.Generic.List<object> list { get; set; }
        /// <summary>
        /// 返回的第二个Packlist,
        /// </summary>
        public System.Collections.Generic.List<object> packlist { get; set; }
    }

    /// <summary>
    /// 关重框替换
    /// </summary>
    public class ClosedInReplace
    {
        public string OriginalCode { get; set; }
        public string NewCode { get; set; }
        /// <summary>
        /// The only rule input for a replacement; OriginalCode and NewCode are plain strings, with
        /// no check here that they differ.
        /// </summary>
        public string ruleString { get; set; }

        public string comment { get; set; }

    }

    public class ReplaceCheck : Error
    {

        public string container_nbr { get; set; }

        /// <summary>
        /// A byte, so the quantity it can report is limited to 0 through 255.
        /// </summary>
        public byte qty { get; set; }

    }

    /// <summary>
    /// 入库申请
    /// </summary>
    public class ApplyStorageIn
    {

        /// <summary>
        /// An int with no default, so a request that omits it carries factory 0.
        /// </summary>
        public int FactoryId { get; set; }

        /// <summary>
        /// 车间
        /// </summary>
        public string Workshop { get; set; }

        public string WorkshopId { get; set; }

        public string Workstation { get; set; }

        /// <summary>
        /// Defaults to 0 when not sent; InsertApplyIdModel and ExecuteApplyStorageIn also hold
        /// Shift as an int.
        /// </summary>
        public int Shift { get; set; }

        public string InputData { get; set; }

        public string textareaInfo { get; set; }

        /// <summary>
        /// 0组件 1关重框
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 标示
        /// </summary>
        public string cbxPower { get; set; }

        /// <summary>
        /// Like the other cbx members, a plain string whose value is passed on unchanged.
        /// </summary>
        public string cbxIpm { get; set; }

        public string cbxColor { get; set; }

        public string cbxFinalGrade { get; set; }

        public string cbxCellQty { get; set; }

        public string cbxBarType { get; set; }

        public string cbxModuleSpec { get; set; }

        /// <summary>
        /// False unless the request sets it; ReturnApplyStorageModel repeats the same flag.
        /// </summary>
        public bool checkRule { get; set; }
    }

    public class ReturnApplyStorageModel
    {
        // 标示
        public string PowerGrade { get; set; }

        public string IGrade { get; set; }

        public string Color { get; set; }

        public string FinalGrade { get; set; }

        public string CellQty { get; set; }

        public string BarType { get; set; }

        public string ModuleSpec { get; set; }

        public bool checkRule { get; set; }
    }
}
