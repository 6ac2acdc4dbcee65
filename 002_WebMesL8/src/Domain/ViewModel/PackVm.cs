using System;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 电致数据上传
    /// </summary>
    public class IVData
    {
        /// <summary>
        /// 组件序列号
        /// </summary>
        public string serial_nbr { get; set; }
        /// <summary>
        /// Pallet, check and container numbers have no doc comments. They travel with the IV upload
        /// to link the reading to packing.
        /// </summary>
        public string pallet_nbr { get; set; }
        public string check_nbr { get; set; }
        public string container_nbr { get; set; }
        /// <summary>
        /// IV测试工作站
        /// </summary>
        public string wks_id { get; set; }
        /// <summary>
        /// 测试日期
        /// </summary>
        public string wks_visit_date { get; set; }
        /// <summary>
        /// 最大功率
        /// </summary>
        public string pmax { get; set; }
        /// <summary>
        /// 最大功率电流
        /// </summary>
        public string ipm { get; set; }
        /// <summary>
        /// 最大工作电压
        /// </summary>
        public string vpm { get; set; }
        /// <summary>
        /// 短路电流
        /// </summary>
        public string isc { get; set; }
        /// <summary>
        /// 开路电压
        /// </summary>
        public string voc { get; set; }
        /// <summary>
        /// 填充因子
        /// </summary>
        public string ff { get; set; }
        /// <summary>
        /// sale_order travels with the IV reading so the grade can be tied to a customer order.
        /// </summary>
        public string sale_order { get; set; }
        /// <summary>
        /// EL等级
        /// </summary>
        public string el_grade { get; set; }
        /// <summary>
        /// 电池等级
        /// </summary>
        public string final_grade { get; set; }
        /// <summary>
        /// 电池表面温度
        /// </summary>
        public string surf_temp { get; set; }
    }
    /// <summary>
    /// el历史信息
    /// </summary>
    public class ELData
    {
        /// <summary>
        /// wks_visit_date is a DateTime here but a string in IVData, so mapping between the two
        /// needs parsing.
        /// </summary>
        public string serial_nbr { get; set; }
        public string wks_id { get; set; }
        public DateTime wks_visit_date { get; set; }
        public string el_grade { get; set; }
        public string process_code { get; set; }
        /// <summary>
        /// el_path and el_http_url are two ways to reach the same EL image: a storage path and an
        /// HTTP address.
        /// </summary>
        public string el_path { get; set; }
        public string el_http_url { get; set; }
        public string pallet_nbr { get; set; }
        public string container_nbr { get; set; }
        public string workorder { get; set; }
    }

    /// <summary>
    /// OEM组装更新大PlateNo，获取工单下栈板列表信息
    /// </summary>
    public class PlatModle : PageRequest
    {
        /// <summary>
        /// 工厂ID
        /// </summary> 
        public string plant_id { get; set; }
    }

    /// <summary>
    /// The lower-case class name and snake_case fields follow the assembly record's column names.
    /// </summary>
    public class oem_assembly
    {
        /// <summary>
        /// 工厂ID
        /// </summary>
        public string plant_id { get; set; }
        /// <summary>
        /// 组装线体机台编号
        /// </summary>
        public string machine_name { get; set; }
        /// <summary>
        /// 创建行用户ID
        /// </summary>
        public string create_user { get; set; }
        /// <summary>
        /// 组装记录UUID
        /// </summary>
        public string uuid { get; set; }
        /// <summary>
        /// 组件序列号
        /// </summary>
        public string serial_nbr { get; set; }
        /// <summary>
        /// 栈板号
        /// </summary>
        public string pallet_nbr { get; set; }
        /// <summary>
        /// 工单号
        /// </summary>
        public string workorder { get; set; }
        /// <summary>
        /// 主料号
        /// </summary>
        public string product_code { get; set; }
        /// <summary>
        /// ERP 计划行号
        /// </summary>
        public string schedule_nbr { get; set; }
        /// <summary>
        /// 序列号状态
        /// </summary>
        public string serial_status { get; set; }
        /// <summary>
        /// 外观等级
        /// </summary>
        public string exterior_grade { get; set; }
        /// <summary>
        /// EL等级
        /// </summary>
        public string el_grade { get; set; }
        /// <summary>
        /// 最终等级
        /// </summary>
        public string final_grade { get; set; }
        /// <summary>
        /// 功率等级
        /// </summary>
        public string power_grade { get; set; }
        /// <summary>
        /// 电流等级
        /// </summary>
        public string current_grade { get; set; }
        //---------------------------------IV测试数据--------------
        /// <summary>
        /// 最大功率
        /// </summary>
        public string pmax { get; set; }
        /// <summary>
        /// 开路电压
        /// </summary>
        public string voc { get; set; }
        /// <summary>
        /// 短路电流
        /// </summary>
        public string isc { get; set; }
        /// <summary>
        /// 填充因子
        /// </summary>
        public string ff { get; set; }
        /// <summary>
        /// 最大功率点电压
        /// </summary>
        public string vpm { get; set; }
        /// <summary>
        /// 最大功率点电流
        /// </summary>
        public string ipm { get; set; }
        /// <summary>
        /// 电池片串阻
        /// </summary>
        public string rs { get; set; }
        /// <summary>
        /// 并阻
        /// </summary>
        public string rsh { get; set; }
        /// <summary>
        /// 效率
        /// </summary>
        public string eff { get; set; }
        /// <summary>
        /// 环境温度
        /// </summary>
        public string env_temp { get; set; }
        /// <summary>
        /// 电池组件表面温度
        /// </summary>
        public string surf_temp { get; set; }
    }
    /// <summary>
    /// Bundles a pallet id and an EL picture path with the full assembly record for one module.
    /// </summary>
    public class OEPullElinfo
    {
        /// <summary>
        /// panltId is used as it stands. Callers bind by this exact spelling.
        /// </summary>
        public string panltId { get; set; }
        public string elPicPath { get; set; }
        public oem_assembly asm { get; set; }
    }
}
