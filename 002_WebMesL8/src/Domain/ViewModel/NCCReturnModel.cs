/*
 * Models queries to the application service and its replies. DepartmentResponse lists departments.
 * ApplyModel pages through applications by type and number. ApplyResponse is one application row,
 * with display times derived from its stored stamps. ApplyDetailModel asks for the detail of one
 * application key, and ApplyDetailResponse returns its pallet, grade, check and stacking details.
 */
using System;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 部门返回 41
    /// </summary>
    public class DepartmentResponse
    {
        /// <summary>
        /// A code and name pair, with both kept as strings.
        /// </summary>
        public string departmentcode { get; set; }

        public string departmentname { get; set; }
    }

    /// <summary>
    /// 申请单返回 23
    /// </summary>
    public class ApplyModel
    {
        /// <summary>
        /// 审核状态类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 页
        /// </summary>
        public int page { get; set; }

        /// <summary>
        /// An int like page, so an omitted size binds 0.
        /// </summary>
        public int pagesize { get; set; }

        /// <summary>
        /// 申请单号
        /// </summary>
        public string applyno { get; set; }
    }

    public class ApplyResponse
    {
        public string row_number { get; set; }

        public string applyKey { get; set; }

        public string applyId { get; set; }

        /// <summary>
        /// Computed on every read from _created through the DateTime() and Lucid() extensions; it
        /// has no setter, so it always follows _created.
        /// </summary>
        public string time => _created.DateTime().Lucid();

        /// <summary>
        /// The raw creation stamp; only time depends on it.
        /// </summary>
        public long _created { get; set; }

        public string Areacode { get; set; }

        public string _profile { get; set; }

        public string userName { get; set; }

        public string customerdesc { get; set; }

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

        public string pallect_nbr { get; set; }

        public string apphou { get; set; }

        public string inhou { get; set; }

        public string pdainhou { get; set; }

        /// <summary>
        /// 状态 0创建/ 1已同步/2已入库/3已出库/-1取消
        /// </summary>
        public int status { get; set; }

        public string nccStorageInCode { get; set; }

        /// <summary>
        /// wms执行时间
        /// </summary>
        public string stockinTime { get; set; }

        public string product_code { get; set; }

        public string palletQty { get; set; }

        public string applyType { get; set; }

        public string department { get; set; }

        public string materialCode { get; set; }

        /// <summary>
        /// Derived the same way as time, but from _updated.
        /// </summary>
        public string realInTime => _updated.DateTime().Lucid();

        
        /// <summary>
        /// The raw update stamp behind realInTime.
        /// </summary>
        public long _updated { get; set; }

        public string remark { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// 项目号
        /// </summary>
        public string project { get; set; }
    }

    /// <summary>
    /// nccapply入库单详情 24
    /// </summary>
    public class ApplyDetailModel
    {
        public string applykey { get; set; }
    }

    public class ApplyDetailResponse
    {
        public string userName { get; set; }

        public string UserNick { get; set; }

        public string warehouse_name { get; set; }

        public string warehouse_key { get; set; }

        public string location_name { get; set; }

        public string location_key { get; set; }

        public string pallet_nbr { get; set; }

        public string ord_code { get; set; }

        public string customer { get; set; }

        public string customerdesc { get; set; }

        public string wks_id { get; set; }

        /// <summary>
        /// An int here, where WMSReturnData keeps pallet_qty as a string.
        /// </summary>
        public int pallet_qty { get; set; }

        public string pack_date { get; set; }

        public string product_code { get; set; }

        public string workorder { get; set; }

        public string mark_label { get; set; }

        /// <summary>
        /// A non-nullable short, so a missing grade reads as 0; ClosetInRuleResponse uses short?
        /// instead.
        /// </summary>
        public short power_grade { get; set; }

        public string final_grade { get; set; }

        public string current_grade { get; set; }

        public string crys_type_desc { get; set; }

        public string mod_spec_value { get; set; }

        public string cell_color { get; set; }

        public string jbox_type { get; set; }

        public string cell_crys_type_id { get; set; }

        public string workorder_original { get; set; }

        public string packrule_string { get; set; }

        public string product_code_original { get; set; }

        /// <summary>
        /// Nullable, so an unset group stays null instead of becoming 0.
        /// </summary>
        public short? power_grade_group_id { get; set; }

        public string mod_color { get; set; }

        public string end_time { get; set; }

        public string check_nbr { get; set; }

        public string check_status { get; set; }

        public string check_status_desc { get; set; }

        public string check_nickname { get; set; }

        public string check_create_date { get; set; }

        public int pallet_station { get; set; }

        public string frame_length_desc { get; set; }

        public string oba_spot_check { get; set; }

        /// <summary>
        /// The stored form of the downgrade flag; is_DownshiftPack reads and writes this same
        /// field.
        /// </summary>
        public int is_DownGradePack { get; set; }

        /// <summary>
        /// A bool view over is_DownGradePack. It reads true only when the int equals 1, so values
        /// such as 2 or -1 read as false.
        /// </summary>
        public bool is_DownshiftPack
          {
          get 
            {
                return is_DownGradePack == 1; 
            }
          set
            {
                // Writing true stores 1 and false stores 0, so a round trip through this property
                // turns any other stored int into 0 or 1.
                is_DownGradePack = value == true ? 1 : 0;
            } 
          }

        public string materialCode { get; set; }
        
        /// <summary>
        /// 装满片数
        /// </summary>
        public int? FullNumber { get; set; }
        /// <summary>
        /// 操作员列表
        /// </summary>
        public string Operators { get; set; }
        /// <summary>
        /// A long stamp, kept separate from the string time fields above.
        /// </summary>
        public long stock_in_stamp { get; set; }
        public string stack_pallet_no { get; set; }

        /// <summary>
        /// 框号(191)主键
        /// </summary>
        public string stack_pallet_key { get; set; }

        public string family_code { get; set; }
        public string product_desc { get; set; }
    }
}
