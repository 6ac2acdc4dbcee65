/*
 * Defines the shapes used to create storage applications and read warehouse results.
 * MESApplyRequest bundles one InsertApplyIdModel header, sent as applyMode, with a list of
 * InsertApplyStorageModel pallet rows. ExecuteApplyStorageIn and WhApplyModel carry the request
 * sides. GetWMSdata and WMSData wrap lists of WMSReturnData rows. ResultModel is a generic reply
 * whose members start non-null, except Condition.
 */
using System;
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// qpp数模
    /// </summary>
    [Serializable]
    public class PackPalletData
    {
        /// <summary>
        /// Marked [Serializable], so runtime serialization can handle it; it holds only this pallet
        /// number.
        /// </summary>
        public string pallet_nbr { get; set; }
    }

    /// <summary>
    /// 主申请单数模
    /// </summary>
    public class InsertApplyIdModel
    {
        /// <summary>
        /// InsertApplyStorageModel also carries DbName and ApplyId, so a header and its pallet rows
        /// in one MESApplyRequest can name the same database and application.
        /// </summary>
        public string DbName { get; set; }

        public string workshopId { get; set; }

        public string ApplyId { get; set; }

        /// <summary>
        /// A string here, while InsertApplyStorageModel holds Areacode as an int, so a value moving
        /// between them must be converted.
        /// </summary>
        public string Areacode { get; set; }

        public string Workstation { get; set; }

        public int Shift { get; set; }

        /// <summary>
        /// A string here, but an int on InsertApplyStorageModel, so the two cannot be copied across
        /// directly.
        /// </summary>
        public string CreateUser { get; set; }

        public string Remark { get; set; }

    }

    /// <summary>
    /// 出入库处理数模 19
    /// </summary>
    public class WhApplyModel
    {

        public string applyId { get; set; }

        public string AreaDesc { get; set; }

        public string workshopId { get; set; }

        /// <summary>
        /// Spelled pallect_nbr, as in ApplyResponse; keep the exact name, because members bind by
        /// name.
        /// </summary>
        public string pallect_nbr { get; set; }

        public string Profile { get; set; }

        public string userName { get; set; }

        public string UserNick { get; set; }

        public string customer { get; set; }

        public string customerdesc { get; set; }

        public string power_grade { get; set; }

        public string final_grade { get; set; }

        public string current_grade { get; set; }

        public string nccOutType { get; set; }

        public string Project { get; set; }

        public string applyType { get; set; }

        public string Remark { get; set; }

    }

    /// <summary>
    /// 入库明细数模
    /// </summary>
    public class InsertApplyStorageModel
    {

        public string DbName { get; set; }

        public string ApplyId { get; set; }

        public string Pallet { get; set; }

        /// <summary>
        /// An int, so a missing area code reads as 0.
        /// </summary>
        public int Areacode { get; set; }

        public string Workstation { get; set; }

        public int Shift { get; set; }

        public int Status { get; set; }

        public string PowerGrade { get; set; }

        public string IGrade { get; set; }

        public string Color { get; set; }

        public string FinalGrade { get; set; }

        public string CellQty { get; set; }

        public string BarType { get; set; }

        public string ModuleSpec { get; set; }

        public int CreateUser { get; set; }

        public string CreateData { get; set; }

        public string PalletAssembly { get; set; }

        public int PackNumber { get; set; }

        public string PalletPowerGrade { get; set; }

        public string PalletCurrentGrade { get; set; }

        public string PalletFinalGrade { get; set; }

        /// <summary>
        /// A long, unlike CellQty and the other pallet marks, which are strings.
        /// </summary>
        public long PalletCellQuantity { get; set; }

        public string PalletCrystalType { get; set; }

        public string PalletCellSize { get; set; }

        public string PalletSerialColor { get; set; }

    }

    /// <summary>
    /// 返回数据集
    /// </summary>
    public class ResultModel
    {
        /// <summary>
        /// Message and Info start as empty strings and Data as an empty list, so a fresh result can
        /// be read without null checks. ErrCode starts at 0.
        /// </summary>
        public string Message { get; set; } = "";
        public List<object> Data { get; set; } = new List<object>();
        /// <summary>
        /// The only reference member without an initializer, so it stays null unless it is set.
        /// </summary>
        public object Condition { get; set; }
        public int ErrCode { get; set; }
        public string Info { get; set; } = "";
    }

    /// <summary>
    /// 入库申请
    /// </summary>
    public class ExecuteApplyStorageIn
    {
        /// <summary>
        /// 车间代码
        /// </summary>
        public string Workshop { get; set; }

        public string workshopId { get; set; }

        public string ApplyId { get; set; }

        // 工位代码
        public string WorkStation { get; set; }

        public string nickName { get; set; }

        public int Shift { get; set; }

        /// <summary>
        /// Null unless the request supplies it; it is an array, not a List.
        /// </summary>
        public string[] PalletsList { get; set; }

        // 标示
        public string Power { get; set; }

        public string Ipm { get; set; }

        public string Color { get; set; }

        public string FinalGrade { get; set; }

        public string CellQty { get; set; }

        public string BarType { get; set; }

        public string ModuleSpec { get; set; }

        public string proposer { get; set; }

        public string CreateData { get; set; }

        public string dealType { get; set; }

        public string project { get; set; }

        public string Remark { get; set; }

        /// <summary>
        /// 倒角类型
        /// </summary>
        public string chamferType { get; set; }

    }
    /// <summary>
    /// 入库申请
    /// </summary>
    public class PackPalletRequset
    {
        /// <summary>
        /// One pallet value per request; type selects the port as described below.
        /// </summary>
        public string pack_pallet { get; set; }
        /// <summary>
        /// 4-专属port口， 5-转移port口
        /// </summary>
        public int type { get; set; }

    }

    public class MESApplyRequest
    {
        public string profile { get; set; }
        public string userId { get; set; }
        public InsertApplyIdModel applyMode { get; set; }
        /// <summary>
        /// Not initialized, so a request without detail rows leaves it null rather than empty.
        /// </summary>
        public List<InsertApplyStorageModel> palletApplyMode { get; set; }
    }

    public class GetWMSdata
    {
        public List<WMSReturnData> list { get; set; }

        /// <summary>
        /// Set independently of list, so nothing here keeps it equal to list.Count.
        /// </summary>
        public int count { get; set; }
        
    }

    [Serializable]
    public class WMSReturnData
    {
        /// <summary>
        /// WMSReturnData is also [Serializable]; _key is a plain string, with nothing here that
        /// generates it.
        /// </summary>
        public string _key { get; set; }

        /// <summary>
        /// 申请单编号
        /// </summary>
        public string applyId { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string warehouse_name { get; set; }

        public string pallet_nbr { get; set; }

        public string remark { get; set; }

        public string ord_code { get; set; }

        public string customerdesc { get; set; }

        /// <summary>
        /// A string here, while ApplyDetailResponse holds pallet_qty as an int.
        /// </summary>
        public string pallet_qty { get; set; }

        /// <summary>
        /// 组件功率
        /// </summary>
        public string power_grade { get; set; }

        /// <summary>
        /// 电气性能
        /// </summary>
        public string current_grade { get; set; }

        /// <summary>
        /// 外观等级
        /// </summary>
        public string final_grade { get; set; }

        /// <summary>
        /// -1：失败，0：排队中，1：成功
        /// </summary>
        public int status { get; set; }
    }

    public class WMSData
    {
        /// <summary>
        /// Kept as a string, not as a time type.
        /// </summary>
        public string clock { get; set; }

        /// <summary>
        /// T_Status
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// T_Message
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// Null until assigned, unlike the initialized lists in ResultModel.
        /// </summary>
        public List<WMSReturnData> data { get; set; }
    }
}
