namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Every electrical and physical value is a string, so values keep the form they were entered
    /// in and none are parsed here. NampeplatModel has the same fields, but drops creator and adds
    /// aiid, workorder and description.
    /// </summary>
    public class nameplateTemplateModel
    {
        /// <summary>
        /// 系统编号
        /// </summary>
        public string system_number { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string model { get; set; }
        /// <summary>
        /// STC 标准测试条件下的最大功率Pmax
        /// </summary>
        public string stc_pmax { get; set; }
        /// <summary>
        /// STC 最大功率点工作电压Vmp
        /// </summary>
        public string stc_vmp { get; set; }
        /// <summary>
        /// STC 最大功率点工作电流Imp
        /// </summary>
        public string stc_imp { get; set; }
        /// <summary>
        /// STC 开路电压Voc
        /// </summary>
        public string stc_voc { get; set; }
        /// <summary>
        /// STC 短路电压Isc
        /// </summary>
        public string stc_isc { get; set; }
        /// <summary>
        /// 双面率
        /// </summary>
        public string bifaciality { get; set; }
        /// <summary>
        /// BNPI 标准测试环境下的背面的Pmax
        /// </summary>
        public string bnpi_pmax { get; set; }
        /// <summary>
        /// BNPI 标准测试环境下的背面最大功率点工作电压Vmp
        /// </summary>
        public string bnpi_vmp { get; set; }
        /// <summary>
        /// BNPI 标准测试环境下的背面最大功率点工作电流Imp
        /// </summary>
        public string bnpi_imp { get; set; }
        /// <summary>
        /// BNPI 标准测试环境下的背面开路电压Voc
        /// </summary>
        public string bnpi_voc { get; set; }
        /// <summary>
        /// BNPI  标准测试环境下的背面短路电压Isc
        /// </summary>
        public string bnpi_isc { get; set; }
        /// <summary>
        /// BSI 标准测试环境下的背面短路电压
        /// </summary>
        public string bsi_isc { get; set; }
        /// <summary>
        /// 组件T98化最大功率
        /// </summary>
        public string module_T98_max { get; set; }
        /// <summary>
        /// 最大系统电压
        /// </summary>
        public string max_system_voltage { get; set; }
        /// <summary>
        /// 最大保险丝额定值
        /// </summary>
        public string max_series_rating { get; set; }
        /// <summary>
        /// 保险丝额定电流
        /// </summary>
        public string power_sorting { get; set; }
        /// <summary>
        /// 重量
        /// </summary>
        public string weight { get; set; }
        /// <summary>
        /// 尺寸
        /// </summary>
        public string dimensions { get; set; }
        /// <summary>
        /// 连接线厂模
        /// </summary>
        public string connector_company { get; set; }
        /// <summary>
        /// 连接线编号
        /// </summary>
        public string connector_model { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string creator { get; set; }
    }
}
