/*
 * Builds the segment rows of a code rule as anonymous objects, each with its segment code,
 * configured length and a resolved value or placeholder. GetRuleDetailList2 serves an existing
 * work order: it loads the product attribute rows for that order's product, then fills each
 * segment from the plant code, the work sequence number or a matching product attribute.
 * GetRuleDetailList3 serves a work order not yet created, taking values from the plant, area code,
 * start date and source options. Both fit each value to the segment length, log any exception and
 * return the rows built before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using AutoMapper;
using System.Transactions;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService
    {
        /// <summary>
        /// Fitting differs by segment: plant code and sequence number are zero-padded on the left
        /// or cut to their leftmost characters, while product attributes keep their rightmost
        /// characters. With length 4, plant "12" gives "0012", plant "12345" gives "1234" and
        /// product code "ABC123" gives "C123".
        /// </summary>
        public List<object> GetRuleDetailList2(string codeRule,string workOrder,string type, df_areas areaCodeInfo,New_WorkOrder_info workorderInfo)
        {
            var model = new List<config_products_data>();
            var resultsList = new List<object>();
            try
            {
                //根据工单关联的产品编码查询产品属性数据
                var data3 = $@"select a.* from config_products_data a
                             left join wo_mfg b on a.ProductCode = b.product_code where b.workorder = '{workOrder?.Replace("'", "''")}'";
                // Doubling single quotes lets the work order sit inside the SQL string literal;
                // the WHERE on b.workorder keeps only attribute rows whose product code matches
                // that work order's product.
                model = _assemblyStatusRepository.Query<config_products_data>(data3).ToList();

                _codeSectionRepository.GetRuleList(codeRule, workOrder,type).ForEach(x =>
                {
                    // This run of stars, one per character of segment length, is shown only when
                    // the segment ends with an empty sourceValue and an empty remark.
                    StringBuilder formattedString = new StringBuilder();

                    // 按截码长度生成星号占位
                    for (int i = 0; i < x.CodeSection_Lenght; i++)
                    {
                        formattedString.Append("*");
                    }
                    //工厂编码按截码长度补零或截取
                    if (x.CodeSection_Code == "Plant_Code" && areaCodeInfo.NotNull())
                    {
                        if (x.CodeSection_Lenght > areaCodeInfo.plant_code.Length)
                        {
                            x.sourceValue = areaCodeInfo.plant_code.ToString().PadLeft(x.CodeSection_Lenght, '0');
                        }
                        else
                        {
                            if (x.CodeSection_Lenght < areaCodeInfo.plant_code.Length)
                            {
                                x.sourceValue = areaCodeInfo.plant_code.Substring(0, x.CodeSection_Lenght);
                            }
                            else
                            {
                                x.sourceValue = areaCodeInfo.plant_code;
                            }
                        }
                    }
                    //工单序号按截码长度补零或截取
                    if (x.CodeSection_Code == "WorkSeqNbr" && workorderInfo.NotNull() && workorderInfo.workSeqNbr.NotNull())
                    {
                        // The sequence number is read as the text after its first hyphen, so
                        // "WO-17" with length 4 becomes "0017"; a value with no hyphen throws, and
                        // the catch below ends the loop with only the earlier rows.
                        string value = workorderInfo.workSeqNbr.Split("-")[1];
                        if (x.CodeSection_Lenght > value.Length)
                        {
                            x.sourceValue = value.ToString().PadLeft(x.CodeSection_Lenght, '0');
                        }
                        else
                        {
                            if (x.CodeSection_Lenght < value.Length)
                            {
                                x.sourceValue = value.Substring(0, x.CodeSection_Lenght);
                            }
                            else
                            {
                                x.sourceValue = value;
                            }
                        }
                    }
                    //获取产品码
                    if (((string)x.CodeSection_Code).Contains("Product_"))
                    {
                        // 从提供的数据列表中查找匹配项
                        string matchedData = model.Find(s => s.AttributeId == x.CodeSection_Code)?.Code;
                        // A product segment with no matching attribute falls back to "0", which
                        // the padding below turns into all zeros, e.g. "000" for length 3.
                        if (matchedData == null)
                        {
                            matchedData = "0";
                        }

                        if (matchedData.Length > x.CodeSection_Lenght)
                        {
                            // Too-long product codes keep their last characters, unlike the plant
                            // and sequence branches, which keep the first.
                            matchedData = matchedData.Substring(matchedData.Length - x.CodeSection_Lenght, x.CodeSection_Lenght);
                        }
                        x.sourceValue = matchedData.PadLeft(x.CodeSection_Lenght, '0');
                    }
                    // A resolved value is shown as the remark; otherwise the configured remark is
                    // kept, or the star placeholder if that remark is empty.
                    if (x.sourceValue != "")
                        resultsList.Add(new
                        {
                            id = x.id,
                            sourceId = x.sourceId,
                            CodeSection_Code = x.CodeSection_Code,
                            CodeSection_Decs = x.CodeSection_Decs,
                            remark = x.sourceValue.ToString(),//备注
                            sourceValue = x.sourceValue,
                            sourceDesc = x.sourceDesc,
                            CodeSection_Lenght = x.CodeSection_Lenght,
                            CodeSection_Change = x.CodeSection_Change,
                            CodeCategory = x.CodeCategory,
                            container_complete = x.container_complete,
                            operation = string.IsNullOrEmpty(x.operation) ? "" : x.operation,//工序
                            replate = string.IsNullOrEmpty(x.replace) ? "" : x.replace//过站类型
                        });
                    else
                        resultsList.Add(new
                        {
                            id = x.id,
                            sourceId = x.sourceId,
                            CodeSection_Code = x.CodeSection_Code,
                            CodeSection_Decs = x.CodeSection_Decs,
                            remark = string.IsNullOrEmpty(x.remark.ToString()) ? formattedString.ToString() : x.remark,//备注
                            sourceValue = x.sourceValue,
                            sourceDesc = x.sourceDesc,
                            CodeSection_Lenght = x.CodeSection_Lenght,
                            CodeSection_Change = x.CodeSection_Change,
                            CodeCategory = x.CodeCategory,
                            container_complete = x.container_complete,
                            operation = string.IsNullOrEmpty(x.operation) ? "" : x.operation,//工序
                            replate = string.IsNullOrEmpty(x.replace) ? "" : x.replace//过站类型
                        });
                });
            }
            catch (Exception ex)
            {
                // The list is still returned after logging, so callers get the rows added before
                // the failure and no exception.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return resultsList;
        }

        /// <summary>
        /// 新建工单时的工单号规则：工单尚不存在，各段取自车间、订单类型、工单类型与开始时间
        /// </summary>
        public List<object> GetRuleDetailList3(string codeRule, string areaCode, df_areas areaCodeInfo, string saleorderType, string workType, string startTime)
        {
            var resultsList = new List<object>();
            try
            {
                // Source options are loaded once and searched for each segment instead of being
                // queried again inside the loop.
                var sources = _dfSourceRepository.GetSourceOption();
                // A missing or unparsable start time falls back to the current local time for the
                // date segments.
                var start = DateTime.TryParse(startTime, out var time) ? time : DateTime.Now;
                _codeSectionRepository.GetRuleList2(codeRule).ForEach(x =>
                {
                    string code = x.CodeSection_Code;
                    int length = (int)x.CodeSection_Lenght;
                    string value = "";
                    // Branches are tried in order, so a segment gets a plant, area, date or option
                    // value and only one of them.
                    if (code == "Plant_Code" && areaCodeInfo.NotNull()) value = areaCodeInfo.plant_code ?? "";
                    else if (code == "WorkAreas") value = areaCode ?? "";
                    else if (code == "DATETIME" && !string.IsNullOrEmpty((string)x.remark))
                    {
                        // 备注首段为日期种类：Y 年、M 月、D 日
                        switch (((string)x.remark).Split('_')[0].Trim().ToUpper())
                        {
                            // Month and day are not padded here; the fitting step pads them, so
                            // March with length 2 gives "03", and a 2-character year segment for
                            // 2024 gives "24".
                            case "Y": value = start.Year.ToString(); break;
                            case "M": value = start.Month.ToString(); break;
                            case "D": value = start.Day.ToString(); break;
                        }
                    }
                    else
                    {
                        // 订单类型、工单类型取该段选项组中与之相同的选项
                        var source = sources.Find(s => s.source_group_name == code && (s.source_value == saleorderType || s.source_value == workType));
                        // An option matches when its group name equals the segment code and its
                        // value equals either the order type or the work type; without a match the
                        // segment's configured source_value is used.
                        value = source?.source_value ?? (string)x.source_value ?? "";
                    }
                    // Empty values and non-positive lengths are left unchanged, so those segments
                    // keep an empty sourceValue.
                    if (value != "" && length > 0)
                    {
                        // Here both over-long branches keep the rightmost characters, e.g. "ABCDE"
                        // with length 3 gives "CDE", while short values are zero-padded to "00AB"
                        // for length 4.
                        value = value.Length > length ? value.Substring(value.Length - length) : value.PadLeft(length, '0');
                    }
                    // Math.Max keeps a negative configured length from making new string throw, so
                    // such a segment gets an empty placeholder.
                    resultsList.Add(new
                    {
                        id = x.id,
                        sourceId = x.source_id,
                        CodeSection_Code = code,
                        CodeSection_Decs = x.CodeSection_Decs,
                        remark = value != "" ? value : (string.IsNullOrEmpty((string)x.remark) ? new string('*', Math.Max(length, 0)) : x.remark),
                        sourceValue = value,
                        sourceDesc = x.source_desc,
                        CodeSection_Lenght = length,
                        CodeSection_Change = x.CodeSection_Change
                    });
                });
            }
            catch (Exception ex)
            {
                // As in GetRuleDetailList2, the failure is only logged, and the rows gathered so
                // far are returned.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return resultsList;
        }
    }
}
