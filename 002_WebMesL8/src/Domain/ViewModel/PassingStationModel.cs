using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 过站请求的基础类
    /// </summary>
    public class PassingStationModel
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNo { get; set; }

        /// <summary>
        /// 连接片序列号
        /// </summary>
        public string PreviousNo { get; set; }
        /// <summary>
        /// 机台ID
        /// </summary>
        public string WksId { get; set; }
        /// <summary>
        /// 工序代码
        /// </summary>
        public string ProcessCode { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public string ShiftType { get; set; }
        /// <summary>
        /// 是否打印盒子标签
        /// </summary>
        public bool isPrint { get; set; }

        /// <summary>
        /// 班次类型
        /// </summary>
        public string ClassTime { get; set; }
        /// <summary>
        /// 作业人员
        /// </summary>
        public string OperationInfo { get; set; }
        /// <summary>
        /// 班次名称 早中晚
        /// </summary>
        public string ClassTypeName { get; set; }
    }

    /// <summary>
    /// 获取工单信息的返回模型
    /// </summary>
    public class CheckResponse
    {
        /// <summary>
        /// Work order returned by the check procedure.
        /// </summary>
        public string VWo { get; set; }


        /// <summary>
        /// Error text from the check. An empty or null value means the check passed.
        /// </summary>
        public string VErrorMsg { get; set; }

        /// <summary>
        /// Display colour for the result.
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// 用于超时时间返回的集合
        /// </summary>
        public List<object> list { get; set; }

        /// <summary>
        /// 必须写死用来传回工单的参数
        /// </summary>
        public string nextProcess { get; set; }
    }
}
