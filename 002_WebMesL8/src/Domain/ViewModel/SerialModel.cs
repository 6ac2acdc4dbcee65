/*
 * Models for tracing and repairing serials. DataInfoDetails bundles what is known about one
 * serial: its static info, pass history, defects, component lots and BOM lots. The other classes
 * are repair and replace responses with image locations, and repair requests with defect lists.
 * Many lists are List<object>, and one member is dynamic, so their element shape is set wherever
 * they are filled, not here. Most optional strings are initialised to null, which matches the
 * default, while DHBadInfomation starts as an empty string.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    public class DataInfoDetails
    {
        public List<object> BEDefectsLotList { get; set; }
        public  AssStaticInf DetailsInfo { get; set; }
        public List<object> PassInfoList { get; set; }
        /// <summary>
        /// BadWorkstation is dynamic, so member access on it is resolved only at run time, and a
        /// misspelled member fails only then.
        /// </summary>
        public dynamic BadWorkstation { get; set; }
        public List<object> ComponentLot { get; set; }
        public List<object> QCvisit { get; set; }
        public List<object> BEDefects { get; set; }
        public int RepairNum { get; set; }
        public object stationData { get; set; }
        /// <summary>
        /// GetBomList is a property despite its verb-like name; it holds SerialLotInfo rows and
        /// stays null unless set.
        /// </summary>
        public List<SerialLotInfo> GetBomList { get; set; } = null;
    }

    public class RepairAndReplaceNewResponse
    {
        public string BadInfomation { get; set; }
        public string FinalTimes { get; set; }
        public ImageType PicUrl { get; set; }
        public object StationData { get; set; }
        public string Vid { get; set; }
        public string ZWGBadInfo { get; set; }
        /// <summary>
        /// Unlike the other text fields in this class, DHBadInfomation defaults to an empty string,
        /// so an untouched object serializes it as "" rather than null.
        /// </summary>
        public string DHBadInfomation { get; set; } = "";
        public string FWGBadInfo { get; set; }
        public string WeldMachine { get; set; }
    }

    /// <summary>
    /// Holds three image-location strings, one per image kind named by the properties.
    /// </summary>
    public class ImageType
    {
        public string QEL { get; set; }
        public string ZWG { get; set; }
        public string FWG { get; set; }
    }

    public class RPDataInfoDetails
    {
        public string VisitType { get; set; }
        public List<ELBadInfo> BEDefects { get; set; }
        /// <summary>
        /// 二维码
        /// </summary>
        public string BarCode { get; set; } = null;
    }

    public class ELBadInfo
    {
        /// <summary>
        /// 数据类型名称
        /// </summary>
        public string defect_type_name { get; set; }
        /// <summary>
        /// 数据类型位置
        /// </summary>
        public string defect_position { get; set; }
    }

    /// <summary>
    /// Same two fields as ELBadInfo, but the two are separate types, so values must be copied
    /// between them field by field.
    /// </summary>
    public class RepairDefectInfos
    {
        /// <summary>
        /// 数据类型名称
        /// </summary>
        public string defect_type_name { get; set; }
        /// <summary>
        /// 数据类型位置
        /// </summary>
        public string defect_position { get; set; }
    }

    public class SerialLotInfo
    {
        public string descriptions { get; set; }
        public string cell_supplier { get; set; }
        public string cell_power { get; set; }
        /// <summary>
        /// lot_qty_remaining is a non-nullable decimal, so a missing quantity reads as 0, unlike
        /// LotQtyRemaining in SubLotReplaceItem, which can be null.
        /// </summary>
        public decimal lot_qty_remaining { get; set; }
        public string lot_nbr { get; set; }
    }

    public class SerialLotEnterRequest
    {
        public string Barcode { get; set; } = null;
        /// <summary>
        /// IsLot starts false, so a request that omits it carries false.
        /// </summary>
        public bool IsLot { get; set; } = false;
    }

    public class RepairAndReplaceRequest
    {
        public string BarCode { get; set; } = null;
    }
    public class RepairNumBerMode
    {
        public string process_code { get; set; } = null;

        /// <summary>
        /// defect_cell_qty is nullable, so an absent count stays null instead of becoming 0; adding
        /// it to a number needs an explicit fallback such as ?? 0.
        /// </summary>
        public int? defect_cell_qty { get; set; }
    }

    public class GetSumCount
    {
        /// <summary>
        /// Also nullable: a missing count stays null, just as with defect_cell_qty.
        /// </summary>
        public int? i_cell_qty { get; set; }
    }

    /// <summary>
    /// Repair record for a lot and a serial: Number is an integer quantity, while ShiftType and
    /// ClassTime stay strings.
    /// </summary>
    public class RepairMode
    {
        public string LotNbr { get; set; }
        public int Number { get; set; }
        public string SerialNbr { get; set; }
        public string ScheduleNbr { get; set; }
        public string WksId { get; set; }
        public string Operator { get; set; }
        public string ShiftType { get; set; }
        public string ClassTime { get; set; }
    }

    /// <summary>
    /// Static information for one serial. Almost every value, including cell_qty, CellColumn and
    /// CellRow, is a string, so any numeric use requires parsing first.
    /// </summary>
    public class AssStaticInf
    {
        public string serial_nbr { get; set; }
        public string workorder { get; set; }
        public string schedule_nbr { get; set; }
        public string product_code { get; set; }
        public string serial_status { get; set; } = null;
        public string serial_status_desc { get; set; }
        public string exterior_grade { get; set; } = null;
        public string process_idx { get; set; }
        public string process_code { get; set; }
        public string wks_id { get; set; }
        public string wks_visit_date { get; set; }
        public string aiid { get; set; } = null;
        public string customer { get; set; }

        public string pallet_nbr { get; set; } = null;

        public string el_grade { get; set; } = null;

        public string final_grade { get; set; } = null;

        public string cell_qty { get; set; }

        public string CellColumn { get; set; }

        public string CellRow { get; set; }

        public string mend_status { get; set; } = null;
        /// <summary>
        /// 铭牌信息
        /// </summary>
        public string Nameplate_Code { get; set; } = null;
        /// <summary>
        /// 功率档位
        /// </summary>
        public string power_grade { get; set; } = null;
        /// <summary>
        /// 电流档位
        /// </summary>
        public string current_grade { get; set; } = null;
        /// <summary>
        /// 模块颜色档位
        /// </summary>
        public string Mod_Color { get; set; } = null;

        public string hjwksid { get; set; } = null;
        public string supplier_code { get; set; } = null;

        public string cell_uop { get; set; } = null;

        public string cell_eff { get; set; } = null;

        public string cell_color { get; set; } = null;
        public string vid { get; set; } = null;
    }

    /// <summary>
    /// Repair submission for one serial. RepairType is a long, and DefectData holds one entry per
    /// defect type with its id, name and count.
    /// </summary>
    public class RepairInfoRequset
    {
        public string SerialNbr { get; set; }
        public string Area { get; set; }
        public string Line { get; set; }
        public string WksId { get; set; }
        public string ClassType { get; set; }
        public long RepairType { get; set; }
        public string Repairor { get; set; }
        public List<RepairDefectData> DefectData { get; set; }
        /// <summary>
        /// 工号
        /// </summary>
        public string UserName { get; set; }
    }

    /// <summary>
    /// DefectTypeId and DefectNumber are long, so ids and counts are not limited to the int range.
    /// </summary>
    public class RepairDefectData
    {
        public long DefectTypeId { get; set; }
        public string DefectType { get; set; }
        public long DefectNumber { get; set; }
    }
    
}
