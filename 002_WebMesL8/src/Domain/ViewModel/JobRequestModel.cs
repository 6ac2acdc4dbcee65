namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 切片信息录入的新增，编辑使用
    /// </summary>
    public class DicingInfoModel
    {
        /// <summary>
        /// 日期  （2020-08-03）
        /// </summary>
        public string input_date { get; set; }
        /// <summary>
        /// 工作站 DICING
        /// </summary>
        public string wks_id { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public string class_type { get; set; }
        /// <summary>
        /// 电池供应商
        /// </summary>
        public string cell_supplier { get; set; }
        /// <summary>
        /// 电池片尺寸
        /// </summary>
        public string cell_size { get; set; }
        /// <summary>
        /// 生产数量
        /// </summary>
        public double production_number { get; set; }
        /// <summary>
        /// 返工接收数量
        /// </summary>
        public double rework_receive_number { get; set; }
        /// <summary>
        /// 来料缺陷
        /// </summary>
        public double purchase_defect { get; set; }
        /// <summary>
        /// 设备缺陷
        /// </summary>
        public double machine_defect { get; set; }
        /// <summary>
        /// NG数量
        /// </summary>
        public double ng_defect { get; set; }
        /// <summary>
        /// 记录者
        /// </summary>
        public string recorder { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
    }
    /// <summary>
    /// 切片信息录入的修改接口
    /// </summary>
    public class DicingEditModel : DicingInfoModel
    {
        /// <summary>
        /// 唯一码
        /// </summary>
        public string key { get; set; }
    }
    /// <summary>
    /// 切片信息返回值
    /// </summary>
    public class DicingInfoResposne : DicingEditModel
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        public string created_lucid { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string updated_lucid { get; set; }
    }
}
