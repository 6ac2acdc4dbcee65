using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 通过车间编码和生产工单获取序列号请求模型
    /// </summary>
    public class SearchWoForBarCodeModel : BasePageSearchModel
    {
        /// <summary>
        /// 车间编码
        /// </summary>
        public string AreaCode { get; set; }

        /// <summary>
        /// 生产工单
        /// </summary>
        public string WorkOrder { get; set; }
    }

    /// <summary>
    ///生成序列号请求模型
    /// </summary>
    public class CreateBarCodeModel
    {
        /// <summary>
        /// 起始水码
        /// </summary>
        public string BeginWaterCode { get; set; }

        /// <summary>
        /// 结束水码
        /// </summary>
        public string EndWaterCode { get; set; }

        /// <summary>
        /// 生成数量
        /// </summary>
        public int CreateCount { get; set; }

        /// <summary>
        /// 车间编码
        /// </summary>
        public string AreaCode { get; set; }


        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrder { get; set; }
        /// <summary>
        /// 主料号
        /// </summary>
        public string ProductCode { get; set; }
        /// <summary>
        /// 申请料号数
        /// </summary>
        public string ProductReqNum { get; set; }
        /// <summary>
        /// 生成方式： 0-连续序列号；1-非连续序列号
        /// </summary>
        public int CreateType { get; set; }

        /// <summary>
        /// Used when CreateType is 1, the non-continuous mode, where explicit serials are supplied
        /// instead of a water-code range.
        /// </summary>
        public List<string> BarCodeList { get; set; }

        /// <summary>
        /// 传入的序列号前缀
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// 传入的序列号前缀长度
        /// </summary>
        public int PrefixLength { get; set; }

        /// <summary>
        /// 传入的序列号后缀
        /// </summary>
        public string Suffix { get; set; }

        /// <summary>
        /// 传入的序列号后缀长度
        /// </summary>
        public int SuffixLength { get; set; }

        /// <summary>
        /// 传入的序列号水码长度
        /// </summary>
        public int WaterCodeLength { get; set; }

        /// <summary>
        /// 传入的序列号标签名字
        /// </summary>
        public string MarkLabelName { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        public string Module_identifier { get; set; }

        /// <summary>
        /// 序列号线别
        /// </summary>
        public string Production_line { get; set; }

        /// <summary>
        /// 电池类型值-packrule的[12]位
        /// </summary>
        public string Solar_cell_identifier { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        public int RepeatTime { get; set; } = 1;
    }

    /// <summary>
    /// 返回要打印的数据
    /// </summary>
    public class ReturnPrintModel
    {
        /// <summary>
        /// 选择模板
        /// </summary>
        public string TemplateEnglishName { get; set; }
        /// <summary>
        /// 打印信息
        /// </summary>
        public string PrintText { get; set; }
    }

    /// <summary>
    /// 补印请求参数
    /// </summary>
    public class ReprintBarCodeModel
    {
        /// <summary>
        /// 起始序列号
        /// </summary>
        public string FirstBarCode { get; set; }

        /// <summary>
        /// 结束序列号
        /// </summary>
        public string LastBarCode { get; set; }

        /// <summary>
        /// 标签名字
        /// </summary>
        public string MarkLabelName { get; set; }

        /// <summary>
        /// 补印原因
        /// </summary>
        public string ReprintReason { get; set; }

        /// <summary>
        /// 序列号后缀
        /// </summary>
        public string Suffix { get; set; }
        /// <summary>
        /// 打印次数
        /// </summary>
        public int RepeatTime { get; set; } = 1;
    }

    /// <summary>
    /// 返回的填充模型
    /// </summary>
    public class SerialInfo
    {
        /// <summary>
        /// 前缀
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// 后缀
        /// </summary>
        public string Suffix { get; set; }

        /// <summary>
        /// 水码长度
        /// </summary>
        public string WaterLength { get; set; }

        /// <summary>
        /// 水码
        /// </summary>
        public int WaterCode { get; set; }

        /// <summary>
        /// 生成数量
        /// </summary>
        public int Number { get; set; }
    }

}
