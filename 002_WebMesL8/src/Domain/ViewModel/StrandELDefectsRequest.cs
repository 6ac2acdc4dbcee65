using System;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 串焊机EL缺陷上传
    /// </summary>
    public class StrandELDefectsRequest
    {
        /// <summary>
        /// 设备编码 
        /// </summary>
        public string equipKey { get; set; }
        /// <summary>
        /// 虚拟条码名 
        /// </summary>
        public string virtulBarcode { get; set; }
        /// <summary>
        /// 串焊完成时间 
        /// </summary>
        public string passTime { get; set; }
        /// <summary>
        /// 车间编码 
        /// </summary>
        public string area { get; set; }
        /// <summary>
        /// 产线 
        /// </summary>
        public string productCode { get; set; }
        /// <summary>
        /// 串焊机AI算法检测结果(OK 或Fail)，缺陷录入要求录入AI算法检测出的结果 
        /// </summary>
        public string aiResult { get; set; }
        /// <summary>
        /// 数据过程数据
        /// <para>"8"=>"AI算法结果",</para>
        /// <para>"9"=>"文件夹名",</para>
        /// <para>"10"=>"文件名",</para>
        /// <para>"13"=>"正面检测结果",</para>
        /// <para>"14"=>"正面缺陷坐标和类型",</para>
        /// <para>"17"=>"背面检测结果",</para>
        /// <para>"18"=>"背面缺陷坐标和类型"</para>
        /// 示例：{"8":"OK","9":"C:","10":"OK.JPG","13":"OK","14":"ID:2 ,Type:3 ,X:2523,Y:1641, ","17":"OK","18":"ID:2 ,Type:3 ,X:2523,Y:1641, "}
        /// </summary>
        public string transData { get; set; }
        /// <summary>
        /// 正面AI算法检测出的结果,"OK"：上传“OK” ；无缺陷 ,"F"  上传“F” ；有缺陷 ,"Q"：上传“Q” ；疑似缺陷 ,"T"：上传“T” ；测试异常 
        /// </summary>
        public string attribute1 { get; set; }
        /// <summary>
        /// 背面AI算法检测出的结果,"OK"：上传“OK” ；无缺陷 ,"F"  上传“F” ；有缺陷 ,"Q"：上传“Q” ；疑似缺陷 ,"T"：上传“T” ；测试异常 
        /// </summary>
        public string attribute2 { get; set; }
        /// <summary>
        /// 正面图片识别码
        /// </summary>
        public string attribute3 { get; set; }
        /// <summary>
        /// 背面图片识别码
        /// </summary>
        public string attribute4 { get; set; }
        /// <summary>
        /// 多余数据，全部填“NA”
        /// </summary>
        public string attribute5 { get; set; }
    }
}
