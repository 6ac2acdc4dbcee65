/*
 * Plain data classes that carry request, response and view data for serials, defects, inspections,
 * pallets, material lots and login. None has methods, so each type's property names, member types
 * and initializers are its whole contract, and renaming or retyping a member changes what any code
 * that maps it by name sends or receives. Several types nest others:
 * SerialCodeAndNameplatedetection holds four check objects, DhDectsRequest holds per-string lists
 * of defect counts, and AddZFModel pairs one parameter object with a defect list. Reference-typed
 * members start null and value-typed members start at zero or false unless an initializer is
 * shown, so lists and arrays need a null check before they are iterated.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 位置
    /// </summary>
    public partial class Position
    {
        /// <summary>
        /// Position is declared partial, so members of any other partial Position declaration in
        /// the same namespace and assembly merge into this one class; quantity and isfull start at
        /// 0 and false until assigned.
        /// </summary>
        public string position { get; set; }
        public int quantity { get; set; }
        public bool isfull { get; set; }
    }

    /// <summary>
    /// Carries a check flag, result text, defect text and a list of serial wrappers for one wks_id;
    /// serialNbrs starts null, so a payload that omits it leaves the list null rather than empty.
    /// </summary>
    public class MoreCodeCheck
    {
        public bool isCheck { get; set; }
        public string wks_id { get; set; }
        public string result { get; set; }
        public List<SerialNbr> serialNbrs { get; set; }
        public string SecurityCode { get; set; }
        public string defectInfo { get; set; }
    }
    /// <summary>
    /// Wraps one serial string in an object, so MoreCodeCheck.serialNbrs holds objects that each
    /// have a serialNbr member rather than bare strings.
    /// </summary>
    public class SerialNbr
    {
        public string serialNbr { get; set; }
    }

    /// <summary>
    /// Three-level defect payload: the request holds StringDhdeDects entries, and each entry holds
    /// DhDects name/count pairs for one stringcode. For example, one stringcode with two DhDects
    /// whose defectnum values are 1 and 3 describes four defects on that string if the counts are
    /// summed.
    /// </summary>
    public class DhDectsRequest
    {
        public string virtualid { get; set; }
        public string serial_nbr { get; set; }
        public string wks_id { get; set; }
        public List<StringDhdeDects> strings { get; set; }
    }

    public class NowDHJVid
    {
        public string virtualid { get; set; }
        public string wks_id { get; set; }
    }

    public class StringDhdeDects
    {
        public string stringcode { get; set; }
        public List<DhDects> defects { get; set; }

    }

    public class DhDects
    {
        public string defectname { get; set; }
        /// <summary>
        /// defectnum is an int that defaults to 0, whereas DHDefects.defectnum further down is a
        /// string, so moving counts between the two shapes needs a conversion.
        /// </summary>
        public int defectnum { get; set; }



    }

    /// <summary>
    /// Nameplatedetection, Energydetection and Colordetection declare the same four members but are
    /// separate, unrelated types, so a change to one does not reach the others and none can be
    /// assigned to another.
    /// </summary>
    public class Nameplatedetection
    {
        public bool isCheck { get; set; }
        public string wks_id { get; set; }
        public string result { get; set; }
        public string defectInfo { get; set; }

    }
    public class Energydetection
    {
        public bool isCheck { get; set; }
        public string wks_id { get; set; }
        public string result { get; set; }
        public string defectInfo { get; set; }

    }

    public class Colordetection
    {
        public bool isCheck { get; set; }
        public string wks_id { get; set; }
        public string result { get; set; }
        public string defectInfo { get; set; }
    }

    /// <summary>
    /// Bundles one serial with the four check results; each nested object is null unless it is set,
    /// so each needs a null check before its isCheck or result is read.
    /// </summary>
    public class SerialCodeAndNameplatedetection
    {
        public string serialNbr { get; set; }
        public MoreCodeCheck moreCodeCheck { get; set; }
        public Nameplatedetection nameplatedetection { get; set; }
        public Energydetection energydetection { get; set; }
        public Colordetection colordetection { get; set; }
    }

    /// <summary>
    /// Every member of this log record is a string, including burnTime, success and values such as
    /// pmax, isc and voc, so any numeric, boolean or date handling has to parse them first.
    /// </summary>
    public class RfidBurnLog
    {
        public string burnTime { get; set; }
        public string success { get; set; }
        public string message { get; set; }
        public string sn { get; set; }
        public string model { get; set; }
        public string moduleCountry { get; set; }
        public string moduleManufacturer { get; set; }
        public string moduleDate { get; set; }
        public string cellCountry { get; set; }
        public string cellManufacturer { get; set; }
        public string cellDate { get; set; }
        public string pmax { get; set; }
        public string isc { get; set; }
        public string voc { get; set; }
        public string iv { get; set; }
        public string imp { get; set; }
        public string vmp { get; set; }
        public string ff { get; set; }
        public string iecDate { get; set; }
        public string iecLab { get; set; }
        public string bis { get; set; }
        public string iso { get; set; }
    }

    public class SerialRequest
    {
        public string serial_nbr { get; set; }
        public string workorder { get; set; }
        public string wks_id { get; set; }
        public string vid { get; set; }
        /// <summary>
        /// last_barcode starts as an empty string instead of null, so an instance whose
        /// last_barcode is never assigned yields "" when read.
        /// </summary>
        public string last_barcode { get; set; } = "";
    }
    public class SerialResponse
    {
        /// <summary>
        /// result starts true, so a newly constructed response reports success until code sets it
        /// to false; msg stays null until assigned.
        /// </summary>
        public bool result { get; set; } = true;
        public string workorder { get; set; }
        public string wks_id { get; set; }
        public string vid { get; set; }
        public string serial_nbr { get; set; }
        public string msg { get; set; }
    }
    public class NamplatecheckRequest
    {
        public string serial_nbr { get; set; }
    }
    public class NamplatecheckResponse
    {
        public bool result { get; set; } = true;
        public string serial_nbr { get; set; }
        public string final_grade { get; set; }
        /// <summary>
        /// The properties nameplate_check and nx_parameter have the same names as their element
        /// types; C# allows this and resolves each use of the name by context to either the
        /// property or the type.
        /// </summary>
        public nameplate_check[] nameplate_check { get; set; }
        public nx_parameter[] nx_parameter { get; set; }
        /// <summary>
        /// errmsg sits beside result, which also starts true here, so a response whose failure path
        /// never touches result still reads as successful.
        /// </summary>
        public string errmsg { get; set; }
    }
    public class ReturnNum
    {
        public string wks_id { get; set; }
        /// <summary>
        /// yield is a string, not a number, so any arithmetic or comparison on it requires parsing
        /// first.
        /// </summary>
        public string yield { get; set; }
    }

    public class ELDhRequest
    {
        public string serial_nbr { get; set; }
    }
    public class ELDHResponse
    {
        public bool result { get; set; } = true;
        public string serial_nbr { get; set; }
        public string virtual_id { get; set; }
        /// <summary>
        /// dhdefects is null until assigned, so a response built without defects has a null array
        /// rather than an empty one.
        /// </summary>
        public DHDefects[] dhdefects { get; set; }
        public string errmsg { get; set; }
    }
    public class DHDefects
    {
        public string wks_id { get; set; }
        public string stringcode { get; set; }
        public string defectname { get; set; }
        /// <summary>
        /// Unlike DhDects, defectnum here is a string, so summing or comparing counts needs
        /// parsing.
        /// </summary>
        public string defectnum { get; set; }
    }
    public class PBJRequest
    {
        public string WksId { get; set; }
        /// <summary>
        /// TimeTick is a string, so its format is whatever the sender supplies and these types do
        /// not check it.
        /// </summary>
        public string TimeTick { get; set; }
        public string Barcode { get; set; }
        public string StringId { get; set; }
    }

    public class WorkOrderResponse
    {
        public string WorkOrder { get; set; }
        public string Remark { get; set; }
        public string CreateDate { get; set; }
    }

    public class SerialRepair
    {
        /// <summary>
        /// A new repair response reports success, and its serial, user and date fields are empty
        /// strings rather than null; msg is the only text member left null.
        /// </summary>
        public bool result { get; set; } = true;
        public string msg { get; set; }
        public string serial_nbr { get; set; } = "";
        public string repair_user { get; set; } = "";
        public string repair_date { get; set; } = "";
    }
    public class ERP_MaterialAddModel
    {
        public string MaterialCode { get; set; }
        public string MaterialDesc { get; set; }
        public string MaterialType { get; set; }
    }

    public class ErpStockInRequest
    {
        public string pallet { get; set; }
        public string stock { get; set; }
        public string location { get; set; }
        public string salesman { get; set; }
        public string type { get; set; }
        public string lotno { get; set; }
    }


    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly; it has no
    /// members.
    /// </summary>
    class FragmentModel
    {
    }

    /// <summary>
    /// SerializableAttribute opts the type into runtime serializers that check for the attribute;
    /// the six int counts start at 0.
    /// </summary>
    [Serializable]
    public class FragmentResponseModel
    {
        //上料片数
        public int CellInput { get; set; }
        public int PurchaseDefect { get; set; }
        public int MachineDefect { get; set; }
        public int ArtificialDefect { get; set; }
        public int BunchBackDefect { get; set; }
        public int LaminateDefect { get; set; }
    }

    [Serializable]
    public class FragmentQueryRequestModel
    {
        /// <summary>
        /// Every filter here is a string, including ShiftDate, so date format and parsing are left
        /// to whoever consumes the query.
        /// </summary>
        public string ShiftDate { get; set; }
        public string AreaCode { get; set; }
        public string WksId { get; set; }
        public string ShiftType { get; set; }
        public string CellSupplier { get; set; }
        public string CellSize { get; set; }
        public string CellType { get; set; }
        public string ModSize { get; set; }
    }

    /// <summary>
    /// Each category appears as a pair, such as ShiftType with ShiftTypeValue or CellSize with
    /// CellSizeValue, and the six counts repeat FragmentResponseModel; the two types are unrelated,
    /// so copying between them means mapping each member by hand.
    /// </summary>
    [Serializable]
    public class DefectFragmentImportRequestModel
    {
        public string ShiftDate { get; set; }
        public string WksId { get; set; }
        public string AreaCode { get; set; }
        public string AreaDesc { get; set; }
        public string ShiftType { get; set; }
        public string ShiftTypeValue { get; set; }
        public string CellSupplier { get; set; }
        public string CellSupplierValue { get; set; }
        public string CellSize { get; set; }
        public string CellSizeValue { get; set; }
        public string CellType { get; set; }
        public string CellTypeValue { get; set; }
        public string ModSize { get; set; }
        public string ModSizeValue { get; set; }
        //上料片数
        public int CellInput { get; set; }
        public int PurchaseDefect { get; set; }
        public int MachineDefect { get; set; }
        public int ArtificialDefect { get; set; }
        public int BunchBackDefect { get; set; }
        public int LaminateDefect { get; set; }
    }

    public class ResultOnlyMode
    {
        /// <summary>
        /// result is a string here, unlike the bool result members of the response types above.
        /// </summary>
        public string result { get; set; }
    }

    public class CurrentMode
    {
        public string v_power_group_id { get; set; }
        public string v_power_grade { get; set; }
        public string v_current_grade { get; set; }
        /// <summary>
        /// Min and Max are nullable, so an absent bound stays null instead of becoming 0. C# lifted
        /// comparisons with null return false, for example 5m &gt; Min is false when Min is null,
        /// so a range check has to treat null explicitly.
        /// </summary>
        public decimal? Min { get; set; }
        public decimal? Max { get; set; }
    }

    public class ShowDataMode
    {
        /// <summary>
        /// qData, elData and stationData are typed object and the lists hold Object, so element
        /// types are only known at runtime and readers must cast.
        /// </summary>
        public object qData { get; set; }
        public List<Object> passData { get; set; }
        public List<Object> badData { get; set; }
        public List<Object> qcVisitData { get; set; }
        public string printData { get; set; }
        public object elData { get; set; }
        public object stationData { get; set; }
        public string picUrl { get; set; }
        public string curingTime { get; set; }
    }

    public class RequestMode
    {
        public string serialNo { get; set; }
        public string wksType { get; set; }
        public string wksId { get; set; }
        /// <summary>
        /// Boolean is the same type as bool; naiYaFlag, like smCheckFlag, starts false.
        /// </summary>
        public Boolean naiYaFlag { get; set; }
        public string input { get; set; }
        public string ClassTime { get; set; }
        //工位检查开关
        public bool smCheckFlag { get; set; }
    }
    public class BadDefectsMode
    {
        public string serialNber { get; set; }
        public string wksId { get; set; }
        public string defectTypeId { get; set; }
        public string defectPosition { get; set; }
        public string remark { get; set; }
    }
    /// <summary>
    /// Element type of SerialNbrRequestModel.deFects; every member is a string, including defectId.
    /// </summary>
    public class BadDefectsRequestMode
    {
        public string defectType { get; set; }
        public string defectTypeCode { get; set; }
        public string defectTypeDesc { get; set; }
        public string defectPosition { get; set; }
        public string defectId { get; set; }
        public string remark { get; set; }
    }
    public class FQCbadListMode
    {
        public string code { get; set; }
        public string serialNo { get; set; }
        public string wksId { get; set; }
        public string workorder { get; set; }
        public string shiftType { get; set; }
        public string final_grade { get; set; }
        public string BadDes { get; set; }
    }
    public class CurrentInfoMode
    {
        public string v_current_var { get; set; }
        public string v_customer { get; set; }
        public string v_jbox_status { get; set; }
        public string v_ny_result { get; set; }
        public string v_el_grade { get; set; }
    }

    public class GradeinfoMode
    {
        public string v_grade_type { get; set; }
    }
    public class BarrierCursor
    {
        /// <summary>
        /// Same nullable-bound shape as CurrentMode.Min and Max, keyed by Gear instead of the power
        /// and current fields.
        /// </summary>
        public string Gear { get; set; }
        public decimal? Min { get; set; }
        public decimal? Max { get; set; }
    }
    public class ContinueFlag
    {
        /// <summary>
        /// v_values is a non-nullable decimal, so an unset value reads as 0 rather than null.
        /// </summary>
        public decimal v_values { get; set; }
    }

    public class ChangeExteriorGradeMode
    {
        public string serial { get; set; }
        public string exterior_grade { get; set; }
        public string el_grade { get; set; }
        public string wks_id { get; set; }
    }

    public class SerialsModel
    {
        public string Serials { get; set; }
    }

    public class BatchHoldModel
    {
        /// <summary>
        /// One HoldReason travels with the whole SerialNbrList, not one reason per serial; the list
        /// starts null.
        /// </summary>
        public List<string> SerialNbrList { get; set; }
        public string HoldReason { get; set; }
    }

    public class BatchReleaseModel
    {
        public List<string> SerialNbrList { get; set; }
        /// <summary>
        /// A single ExGrade and ElGrade pair accompanies the whole list, so every serial in
        /// SerialNbrList carries the same two grades.
        /// </summary>
        public string ExGrade { get; set; }
        public string ElGrade { get; set; }
    }

    public class SerialNbrEnterRequest
    {
        public string serialNber { get; set; }
        public string color { get; set; }
        /// <summary>
        /// isPass and isQCmark start false, while passFlag is a separate string, so a request can
        /// carry both a bool and a text pass value.
        /// </summary>
        public bool isPass { get; set; }
        public string wksId { get; set; }
        public string visitType { get; set; }
        public string shiftType { get; set; }
        public string wksType { get; set; }
        public string ClassTime { get; set; }
        public string passFlag { get; set; }
        public bool isQCmark { get; set; }
        public string exteriorGrade { get; set; }
        public string SpecialType { get; set; }
        public string ClassTypeName { get; set; }
    }

    public class FXSerialNbrEnterRequest
    {
        public string serialNber { get; set; }
    }

    public class InspectionTwiceCheckModel
    {
        public string SerialNbr { get; set; }
        public string WksId { get; set; }
        public string ExGrade { get; set; }
        public string ELGrade { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// DefectsDetail is also the element type of BunchDefectSubmitModel.DefectDetail, so
        /// changing it changes both payloads.
        /// </summary>
        public List<DefectsDetail> DefectDetail { get; set; }
    }

    public class DefectsDetail
    {
        public string DefectTypeId { get; set; }
        public string DefectPosition { get; set; }
        public string Remark { get; set; }
    }

    public class GetSerialInfo
    {
        public string v_nxt_process_code { get; set; }
        public string descriptions { get; set; }
        public string v_workorder { get; set; }
        public string v_serial_status { get; set; }
        public string v_serial_status_desc { get; set; }
        public string v_serial_query { get; set; }
        public string now_process_code { get; set; }
        public string now_process_des { get; set; }
        public string v_ex_grade { get; set; }
        public string el_grade { get; set; }
    }
    public class GetInspectionProcess
    {
        /// <summary>
        /// A plain int that defaults to 0 when not assigned.
        /// </summary>
        public int v_has_inspection_process { get; set; }
    }
    public class DataResponse
    {
        /// <summary>
        /// upperLeftinfo is dynamic, so member access on it is bound at runtime and a wrong member
        /// name throws at runtime instead of failing to compile; passNumber is nullable, so an
        /// absent count stays null rather than 0.
        /// </summary>
        public dynamic upperLeftinfo { get; set; }
        public List<object> listEntWksVisit { get; set; }
        public List<object> listEntDefects { get; set; }
        public List<object> listEntQCVisit { get; set; }
        public int? passNumber { get; set; }
    }

    public class ReleaseRequest
    {
        public string serialNber { get; set; }
        public string wksId { get; set; }
        public string wksType { get; set; }
        public string exGrade { get; set; }
        public string elGrade { get; set; }
        public string shiftType { get; set; }
        public string describe { get; set; }
        public string ClassTime { get; set; }
    }

    public class SeriaLInfoMode
    {
        public string v_nxt_process_code { get; set; }
        public string v_workorder { get; set; }
        public string v_serial_status { get; set; }
        public string v_serial_status_desc { get; set; }
        public string v_el_grade { get; set; }
        public string exterior_grade { get; set; }
    }

    public class DefectClickMode
    {
        public string serialNber { get; set; }
        public string wksId { get; set; }
        public string defectTypeId { get; set; }
        public string workorder { get; set; }
        public string shiftType { get; set; }
        public string ClassTime { get; set; }
    }


    public class QualityControlReturnModel
    {
        /// <summary>
        /// SerialInfo is dynamic like DataResponse.upperLeftinfo; CellList is typed as strings
        /// while the other lists hold object and need casts.
        /// </summary>
        public dynamic SerialInfo { get; set; }
        public List<string> CellList { get; set; }
        public List<object> GradeList { get; set; }
        public List<object> TraceList { get; set; }
        public List<object> MaterialList { get; set; }
        public List<object> QcList { get; set; }
        public List<object> DefectList { get; set; }
    }

    public class DefectInputModlel
    {
        /// <summary>
        /// list starts null, so a payload without entries leaves it null.
        /// </summary>
        public List<DefectInputDetail> list { get; set; }
    }

    public class DefectInputDetail
    {
        public string SN { get; set; }
        /// <summary>
        /// Accessors written in the order set then get behave exactly like get then set.
        /// </summary>
        public string ProcessDesc { set; get; }
        public string DefectName { set; get; }
        public string DefectPosition { set; get; }
        public string ElGrade { set; get; }
        public string ExGrade { set; get; }
        public string Remark { set; get; }
        public string UserName { set; get; }
    }

    public class QrCodeInputModle
    {
        /// <summary>
        /// Each array element wraps one qrCode string, so a payload with three codes holds three
        /// qrDataList objects.
        /// </summary>
        public qrDataList[] qrdata { get; set; }
    }
    public class qrDataList
    {
        public string qrCode { get; set; }
    }


    /// <summary>
    /// 不良录入参数Model
    /// </summary>
    public class AddDefectModel
    {
        public string SerialNbr { get; set; }
        public string ProcessCode { get; set; }
        public string WksDesc { get; set; }
        /// <summary>
        /// DefectTypeId and DefectGroupId are ints that default to 0, while several other defect
        /// models carry the type id as a string; the matching names travel in DefectTypeName and
        /// DefectGroupName.
        /// </summary>
        public int DefectTypeId { get; set; }
        public string DefectTypeName { get; set; }
        public int DefectGroupId { get; set; }
        public string DefectGroupName { get; set; }
        public string Remark { get; set; }
        public string Standard { get; set; }
        public string Position { get; set; }
    }

    public class QualityReleaseModel
    {
        public string SerialNbr { get; set; }
        public string ExteriorGrade { get; set; }
        public string ElGrade { get; set; }
    }


    public class PalletPullQueryModel
    {
        /// <summary>
        /// Every filter is a string, including begindate and enddate, so date format and range
        /// checking are left to the consumer.
        /// </summary>
        public string pallets { get; set; }
        public string checknbr { get; set; }
        public string begindate { get; set; }
        public string enddate { get; set; }
        public string area_code { get; set; }
        public string type { get; set; }
    }

    public class seq_ctrl_checknbr
    {
        public string area_code { get; set; }
        public string date_code { get; set; }
        /// <summary>
        /// seq_nbr is an int that starts at 0, while area_code and date_code are strings.
        /// </summary>
        public int seq_nbr { get; set; }
    }

    public class PalletCheckModel
    {

        public string serial_nbr { get; set; }

        public string workorder { get; set; }

        public string power_grade { get; set; }

        public string date_code { get; set; }

        public string current_grade { get; set; }

        public string exterior_grade { get; set; }

        public string el_grade { get; set; }

        public string pallet_nbr { get; set; }

        public string product_code { get; set; }

        public string end_time { get; set; }

        public string check_nbr { get; set; }

        public string pallet_status_desc { get; set; }

        public string cust_desc { get; set; }

        /// <summary>
        /// pallet_station is the only non-string member, so it reads 0 when not assigned.
        /// </summary>
        public int pallet_station { get; set; }
    }

    public class PalletCheckSHModel
    {
        /// <summary>
        /// detailinfo is object and both lists hold object, so their shapes are fixed only at
        /// runtime.
        /// </summary>
        public object detailinfo { get; set; }
        public List<object> djList { get; set; }
        public List<object> cjList { get; set; }
    }

    public class BunchDefectSubmitModel
    {
        public string SerialNbr { get; set; }
        public string WksId { get; set; }
        public string UserName { get; set; }
        public List<DefectsDetail> DefectDetail { get; set; }
    }

    public class StringRepairModel
    {
        public string SerialNbr { get; set; }
        public string Classname { get; set; }
        public string LineId { get; set; }
        public string WksId { get; set; }
        public string UserName { get; set; }
        public string Menders { get; set; }
        /// <summary>
        /// DefectTypeId is a long and RepairQty a double; double is binary floating point, so a
        /// quantity such as 0.1 is stored approximately.
        /// </summary>
        public long DefectTypeId { get; set; }
        public double RepairQty { get; set; }
    }
    public class SerialNbrRequestModel
    {
        public string serialNber { get; set; }
        public string wksId { get; set; }
        public string userName { get; set; }
        public string result { get; set; }
        public List<BadDefectsRequestMode> deFects { get; set; }
    }

    public class RecentlyDefectsResponse
    {
        public string seq { get; set; }
        public string serial_nbr { get; set; }
        public string wks_desc { get; set; }
        public string Position { get; set; }
        public string create_date { get; set; }
        public string defect_type_desc { get; set; }
        public string defect_position { get; set; }
    }

    public class AddZFModel
    {
        /// <summary>
        /// serialNber and supplierCode appear both in paramss and in each AddZFDefectModel; these
        /// types do not keep the copies in step, so the two may differ.
        /// </summary>
        public AddZFParamsModel paramss { get; set; }
        public List<AddZFDefectModel> defects { get; set; }
    }

    public class AddZFParamsModel
    {
        public string serialNber { get; set; }
        public string supplierCode { get; set; }
        public string remark { get; set; }

    }

    public class AddZFDefectModel
    {
        public string serialNber { get; set; }
        public string supplierCode { get; set; }
        public string defectTypeId { get; set; }
        public string processmodel { get; set; }
        public string jboxposition { get; set; }
    }



    /// <summary>
    /// Jwt的Model
    /// </summary>
    public class JwtModel
    {
        /// <summary>
        /// Id and FactoryId are ints that default to 0 when not set.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public int FactoryId { get; set; }
        public string FactoryName { get; set; }

        public string Remark { get; set; }
    }

    /// <summary>
    /// 登录Model
    /// </summary>
    public class LoginModel
    {
        public string UserName { get; set; }
        public string NikeName { get; set; }
        public string PassWord { get; set; }
        /// <summary>
        /// Verify starts as an empty string rather than null when it is never assigned.
        /// </summary>
        public string Verify { get; set; } = "";
        public string GroupSsoTicket { get; set; }
    }

    /// <summary>
    /// Token的Model
    /// </summary>
    public class TokenModel
    {
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public string grant_type { get; set; }
    }

    public class LotModel
    {
        public string OriginalNbr { get; set; }
        public string LotNbr { get; set; }
        public string ProductSize { get; set; }
        /// <summary>
        /// LotRemain is a float here but a decimal in LotListModel; float holds about seven
        /// significant digits and is binary, so a value like 1234.567 is stored approximately, and
        /// converting it to decimal keeps that approximation. mcCount and ngCount are 64-bit.
        /// </summary>
        public float LotRemain { get; set; }
        public long mcCount { get; set; }
        public long ngCount { get; set; }

    }
    public class LotListModel
    {
        public string wks_id { get; set; }
        public string LotNbr { get; set; }
        public string PartNbr { get; set; }
        public string PartDesc { get; set; }
        public string PartType { get; set; }
        public decimal LotRemain { get; set; }
        public string Unit { get; set; }
        public decimal SnRequire { get; set; }
        public string SupplierCode { get; set; }
        public string Supplier { get; set; }
        public string OrigBatchNbr { get; set; }
        public string CreateDate { get; set; }
        public string Nickname { get; set; }
    }

    public class MaterialBindLogModel
    {
        public string WorkOrder { get; set; }
        public string WksId { get; set; }
        public string LotNbr { get; set; }
        /// <summary>
        /// ShiftType is an int here, while the other models above carry shiftType as a string.
        /// </summary>
        public int ShiftType { get; set; }
        public string ProcessCode { get; set; }
    }

    public class GetWoForIssueModel : BasePageSearchModel
    {
        /// <summary>
        /// These query models derive from BasePageSearchModel and inherit its members alongside the
        /// filters declared here.
        /// </summary>
        public string WorkOrder { get; set; }
    }

    public class GetOriginModel : BasePageSearchModel
    {
        public string WorkOrder { get; set; }
        public string SearchParam { get; set; }
    }

    public class GetIssueAttrModel : BasePageSearchModel
    {
        public string PartType { get; set; }
        public string PartNbr { get; set; }
    }

    public class GetChildModel : BasePageSearchModel
    {
        public string OrigBatchNbr { get; set; }
        public string WorkOrder { get; set; }
    }

    public class GetChildAttrModel : BasePageSearchModel
    {
        public string LotNbr { get; set; }
        public string OrigBatchNbr { get; set; }
        public string PartNbr { get; set; }
        public string PartType { get; set; }
    }

    public class CreateOriginModel
    {
        public string WorkOrder { get; set; }
        public string OrigBatchNbr { get; set; }
        public string PartNbr { get; set; }
        public string PartType { get; set; }
        public string Uom { get; set; }
        /// <summary>
        /// Number is a decimal, so quantities keep exact decimal digits rather than binary
        /// approximations.
        /// </summary>
        public decimal Number { get; set; }
        public string Remark { get; set; }
        public string GlueType { get; set; }
        public string SupplierCode { get; set; }
        public string BaseLotNum { get; set; }
    }

    public class UpdateOriginModel
    {
        public string WorkOrder { get; set; }
        public string OrigBatchNbr { get; set; }

        public decimal Number { get; set; }
    }

    public class UpdateBatchLotQty
    {
        public string workorder { get; set; }
        public string lotNbr { get; set; }
        /// <summary>
        /// updateQty is a string, so it must be parsed before any arithmetic.
        /// </summary>
        public string updateQty { get; set; }
    }

    public class SaveAttrModel
    {
        public List<SaveAttrSingle> AttrList { get; set; }
    }

    public class SaveAttrSingle
    {
        public string PartNbr { get; set; }
        public string PartType { get; set; }
        public string AttrCode { get; set; }
        /// <summary>
        /// Each entry carries the old value and value code beside the new ones, so one entry
        /// records both the prior and the intended state of AttrCode.
        /// </summary>
        public string OldAttrValue { get; set; }
        public string OldAttrValueCode { get; set; }
        public string NewAttrValue { get; set; }
        public string NewAttrValueCode { get; set; }
        public string LotNbr { get; set; }
    }

    public class SaveMaterialAttrModel
    {
        public List<SaveMaterialAttrSingle> AttrList { get; set; }
    }

    public class SaveMaterialAttrSingle
    {
        public string PartNbr { get; set; }
        public string PartType { get; set; }
        public string AttrCode { get; set; }
        public string AttrValue { get; set; }
        public string AttrValueCode { get; set; }
    }

    public class PartialModel
    {
        public string LotNbr { get; set; }
        public decimal LotQty { get; set; }
        public string BomPartNbr { get; set; }
        public string SupplierCode { get; set; }
        /// <summary>
        /// SupplierLot starts as an empty string rather than null when not assigned.
        /// </summary>
        public string SupplierLot { get; set; } = "";
        public string ErpPartLot { get; set; }
        public string WorkOrder { get; set; }
        public string WksId { get; set; }
        public string Uom { get; set; }
        /// <summary>
        /// LotQty and SerialRequirement are decimals and default to 0 when not supplied.
        /// </summary>
        public decimal SerialRequirement { get; set; }
        public string LotMark { get; set; }
        public string GlueType { get; set; }
    }

    public class UnionModel
    {
        /// <summary>
        /// Several source batches in FromBatchList are named alongside one ToBatch and one
        /// WorkOrder; the list starts null.
        /// </summary>
        public List<string> FromBatchList { get; set; }
        public string ToBatch { get; set; }
        public string WorkOrder { get; set; }
    }

    public class MaterialFormulaModel : BasePageSearchModel
    {
        public string AreaCode { get; set; }
        public string LineId { get; set; }
        public string WksId { get; set; }
        public string WorkOrder { get; set; }
        public string PartType { get; set; }
        public string ERPBatch { get; set; }
        public string SubBatch { get; set; }
        public string AGVCode { get; set; }
        /// <summary>
        /// Status is an int that defaults to 0 when not supplied.
        /// </summary>
        public int Status { get; set; }
    }

    public class AutoFeedingModel
    {
        public string AreaCode { get; set; }
        public string WorkOrder { get; set; }
        public string LineId { get; set; }
        /// <summary>
        /// BomList is an array of the type of the same name and stays null until assigned.
        /// </summary>
        public BomList[] BomList { get; set; }
        public string Batch { get; set; }
    }
}
