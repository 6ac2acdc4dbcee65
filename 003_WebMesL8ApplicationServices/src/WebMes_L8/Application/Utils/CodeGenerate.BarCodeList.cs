/*
 * Builds barcode strings by padding each serial in a numeric range between a fixed prefix and
 * suffix, and formats one work-order attribute segment to a fixed width from a dynamic rule row.
 */
using System;
using System.Collections.Generic;

namespace WebMes_L8.Application.Utils
{
    public partial class CodeGenerate
    {
        /// <summary>
        /// 前缀 + 流水码（补零到位数）+ 后缀，起始到结束流水码逐个生成
        /// </summary>
        private List<string> GetBarCodeList(string prefix, string suffix, string beginWaterCode, string endWaterCode, int waterCodeLength)
        {
            var list = new List<string>();
            // Both bounds are parsed from strings on every pass, and a begin greater than the end
            // yields an empty list.
            for (int i = Convert.ToInt32(beginWaterCode); i <= Convert.ToInt32(endWaterCode); i++)
            {
                // PadLeft only widens: serial 7 with length 4 gives 0007, while 12345 stays 12345.
                list.Add(prefix + i.ToString().PadLeft(waterCodeLength, '0') + suffix);
            }
            return list;
        }

        /// <summary>
        /// 工单属性段：工单规则细节中该段的代码（没有时取段备注），按段长度截取或补零
        /// </summary>
        private string StrConcat(dynamic rule)
        {
            var row = (IDictionary<string, object>)rule;
            string value = (row.TryGetValue("Source_Code", out var code) ? code?.ToString() : null) ?? (string)rule.remark ?? "";
            int length = Convert.ToInt32(rule.CodeSection_Lenght);
            if (length <= 0) return "";
            // With length 4, value AB becomes 00AB and ABCDEF becomes ABCD.
            return value.Length > length ? value.Substring(0, length) : value.PadLeft(length, '0');
        }
    }
}
