/*
 * Builds the display rows for one work order's coding rule, with source values filled in for
 * sections that draw on the plant, the work sequence or the product. It first loads the product
 * attributes linked to the work order, then takes the rule's sections from the code section
 * repository. For each section, it sets sourceValue by padding or trimming the source text to the
 * section length. Each section becomes an anonymous object, and a section whose value is empty and
 * which has no remark gets an asterisk mask as its remark. Any exception is logged and the rows
 * built so far are returned.
 */
using AutoMapper;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WebMes_L8;
using WebMes_L8.Application.Dtos.MessageQueueManagement.MessageQueueManagement;
using WebMes_L8.Application.Dtos.NPITracking;
using WebMes_L8.Application.Dtos.WorkOrder;
using WebMes_L8.Application.Dtos.WorkOrder.WorkOrderSetting;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Application.Validation.WorkOrder;
using WebMes_L8.Infrastructure.Entity.FOL8;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.L8;
namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService : IWorkOrderSettingService
    {
        public List<object> GetRuleDetailList2(string codeRule, string workOrder, string type, df_areas areaCodeInfo, New_WorkOrder_info workorderInfo)
        {
            List<object> list = new List<object>();
            try
            {
                // Selects the attribute rows of the product named on the work order; quotes in the
                // work order are doubled so the value stays inside the string literal, and a null
                // work order becomes an empty literal.
                string sql = @"select a.* from config_products_data a
                             left join wo_mfg b on a.ProductCode = b.product_code where b.workorder = '" + workOrder?.Replace("'", "''") + @"'";
                var productCode = _assemblyStatusRepository.Query<config_products_data>(sql, false).ToList();
                var summaryRule = _codeSectionRepository.GetRuleList(codeRule, workOrder, type);
                summaryRule.ForEach(x =>
                {
                    //補足規則內前面空缺部分用"0"補齊
                    StringBuilder stringBuilder = new StringBuilder();
                    // Builds one asterisk per character of section length, so a length of 4 gives
                    // "****"; this mask is used only as a fallback remark.
                    int i = 0;
                    while (i < x.CodeSection_Lenght)
                    {
                        stringBuilder.Append("*");
                        i++;
                    }

                    // Fits the plant code to the section length: a shorter code is left-padded
                    // with zeros, so "12" for length 4 gives "0012", and a longer one keeps its
                    // leading characters, so "ABCDE" for length 3 gives "ABC".
                    if (x.CodeSection_Code == "Plant_Code" && areaCodeInfo.NotNull())
                    {
                        if (x.CodeSection_Lenght > areaCodeInfo.plant_code.Length)
                        {
                            x.sourceValue = areaCodeInfo.plant_code.ToString().PadLeft(x.CodeSection_Lenght, '0');
                        }
                        else if (x.CodeSection_Lenght < areaCodeInfo.plant_code.Length)
                        {
                            x.sourceValue = areaCodeInfo.plant_code.Substring(0, x.CodeSection_Lenght);
                        }
                        else
                        {
                            x.sourceValue = areaCodeInfo.plant_code;
                        }
                    }

                    if (x.CodeSection_Code == "WorkSeqNbr" && workorderInfo.NotNull() && workorderInfo.workSeqNbr.NotNull())
                    {
                        // Uses the part after the first hyphen, so "W1-25" for length 3 gives
                        // "025"; a value without a hyphen throws here, which ends the loop in the
                        // catch below.
                        var workSeqNbr = workorderInfo.workSeqNbr.Split("-")[1];
                        if (x.CodeSection_Lenght > workSeqNbr.Length)
                        {
                            x.sourceValue = workSeqNbr.ToString().PadLeft(x.CodeSection_Lenght, '0');
                        }
                        else if (x.CodeSection_Lenght < workSeqNbr.Length)
                        {
                            x.sourceValue = workSeqNbr.Substring(0, x.CodeSection_Lenght);
                        }
                        else
                        {
                            x.sourceValue = workSeqNbr;
                        }
                    }

                    // Any section code containing "Product_" is matched against the attribute id;
                    // a missing attribute becomes "0". Unlike the plant and sequence cases, a
                    // too-long value keeps its rightmost characters, so "ABC123" for length 4
                    // gives "C123", and "7" for length 3 gives "007".
                    if (((string)x.CodeSection_Code).Contains("Product_"))
                    {
                        string productData = productCode.Find(s => s.AttributeId == x.CodeSection_Code)?.Code;
                        if (productData == null)
                        {
                            productData = "0";
                        }

                        if (productData.Length > x.CodeSection_Lenght)
                        {
                            productData = productData.Substring(productData.Length - x.CodeSection_Lenght, x.CodeSection_Lenght);
                        }
                        x.sourceValue = productData.PadLeft(x.CodeSection_Lenght, '0');
                    }

                    // The three fills above must run before this check, so that a filled section
                    // reports its value as the Remark.
                    if (x.sourceValue != "")
                    {
                        list.Add(new
                        {
                            Id = x.id,
                            SourceId = x.sourceId,
                            CodeSectionCode = x.CodeSection_Code,
                            CodeSectionDesc = x.CodeSection_Decs,
                            Remark = x.sourceValue.ToString(),
                            SourceValue = x.sourceValue,
                            SourceDesc = x.sourceDesc,
                            CodeSectionLenget = x.CodeSection_Lenght,
                            CodeSectionChange = x.CodeSection_Change,
                            CodeCategory = x.CodeCategory,
                            Container_Complete = x.container_complete,
                            operation = string.IsNullOrEmpty(x.operation) ? "" : x.operation,
                            replace = string.IsNullOrEmpty(x.replace) ? "" : x.replace
                        });
                    }
                    else
                    {
                        // When the section has neither a value nor its own remark, the Remark
                        // shows the asterisk mask so the section's width stays visible.
                        list.Add(new
                        {
                            Id = x.id,
                            SourceId = x.sourceId,
                            CodeSectionCode = x.CodeSection_Code,
                            CodeSectionDesc = x.CodeSection_Decs,
                            Remark = string.IsNullOrEmpty(x.remark.ToString()) ? stringBuilder.ToString() : x.remark,
                            SourceValue = x.sourceValue,
                            SourceDesc = x.sourceDesc,
                            CodeSectionLenget = x.CodeSection_Lenght,
                            CodeSectionChange = x.CodeSection_Change,
                            CodeCategory = x.CodeCategory,
                            Container_Complete = x.container_complete,
                            operation = string.IsNullOrEmpty(x.operation) ? "" : x.operation,
                            replace = string.IsNullOrEmpty(x.replace) ? "" : x.replace
                        });
                    }
                });
            }
            catch (Exception e)
            {
                // The error is only logged, so a failure part way through returns a partial list
                // to the caller rather than propagating.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return list;
        }
    }
}
