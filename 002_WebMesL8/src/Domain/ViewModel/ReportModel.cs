/*
 * Request and reply shapes for EL reports. GetELReportModel asks for one EL type.
 * GetELReportMultipleModel is the same request with an array of types and a matchPrefix flag. The
 * site models read and write source values. ReportResponseModel returns EL and IV lists with a
 * path prefix.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    public class GetELReportModel
    {
        public string elType { get; set; }
        public string elSource { get; set; }
        public bool isList { get; set; }
        public string inputSerials { get; set; }
        public string barcodeType { get; set; }
        public bool isDelegate { get; set; }
        public bool isIVMore { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string wksid { get; set; }
    }

    public class GetELReportMultipleModel
    {
        /// <summary>
        /// An array, so one request can name several EL types; null when it is not sent.
        /// </summary>
        public string[] elType { get; set; }
        public string elSource { get; set; }
        public bool isList { get; set; }
        public string inputSerials { get; set; }
        public string barcodeType { get; set; }
        public bool isDelegate { get; set; }
        public bool isIVMore { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string wksid { get; set; }
        /// <summary>
        /// Present only in the multiple-type request; false when it is omitted.
        /// </summary>
        public bool matchPrefix { get; set; }
    }

    public class GetELSiteModel
    {
        /// <summary>
        /// Starts at 1, so a new instance asks with Flag 1 unless the caller changes it.
        /// </summary>
        public int Flag { get; set; } = 1;
    }

    public class SetELSiteModel
    {
        public string SourceGroupName { get; set; }
        public string SourceGroupDesc { get; set; }
        public string SourceDesc { get; set; }
        public string SourceValue { get; set; }
        public int LangId { get; set; }
    }

    /// <summary>
    /// 远程返回的数据
    /// </summary>
    public class ReportResponseModel
    {
        public List<ELData> ELlist { get; set; }
        /// <summary>
        /// Typed as object, so IV rows carry no fixed shape, unlike ELlist.
        /// </summary>
        public List<object> IVlist { get; set; }
        public string pathPrefix { get; set; }
    }
}
