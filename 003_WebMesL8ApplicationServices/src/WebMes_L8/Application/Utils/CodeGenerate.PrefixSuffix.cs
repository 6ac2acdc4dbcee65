/*
 * Builds the fixed parts of a serial number for a work order by walking its coding-rule sections
 * in sequence order. Text produced before the water-code section becomes the prefix, and text
 * after it becomes the suffix. Each section type is handed to a helper that creates its text, and
 * the water-code section adds only its length. Sections flagged as changeable are recorded in the
 * shared _subDic field as start offset and length, and that field is rebuilt on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using NPOI.Util;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Domain;
using System.Data;
using System.Net.Http;
using Apewer;
using System.Security.Cryptography;
using WebMes_L8.Infrastructure;
using WebMes_L8.Domain.ViewModel;

#pragma warning disable CS1591

namespace WebMes_L8.Application.Utils
{
    public partial class CodeGenerate
    {
        /// <summary>
        /// moduleIdentifier, productionLine and solarCellIdentifier are used only when
        /// Config.Profile contains "bila"; otherwise those sections fall back to StrConcat.
        /// </summary>
        public SerialInfo GetPrefixSuffix(string workOrder, string moduleIdentifier, string productionLine, string solarCellIdentifier)
        {
            List<dynamic> data = _workOrderRepository.GetWorkOrderSmRuleCode(workOrder);
            if (data == null || !data.Any())
            {
                throw new Exception(Lang.KH2(21022L, "未能获取到生码配置信息,请到【工单开立】-【编码规则配置】中进行配置"));
            }
            // Only the first row's CodingRule_Length is checked; the other rows are assumed to
            // share it.
            if (data[0].CodingRule_Length <= 0)
            {
                throw new Exception(Lang.KH2(21023L, "工单生码规则长度为【{0}】,不符合规则,请检查", data[0].CodingRule_Length));
            }
            var isPrefix = true;
            var waterCodeLength = 0;
            var preFix = "";
            var suffix = "";
            var nowLength = 0;
            
            // A fresh dictionary per call keeps offsets from an earlier work order from leaking
            // into this one.
            _subDic = new Dictionary<int, int>();
            // Single quotes are doubled before interpolation; the join selects product attribute
            // rows for the work order's product.
            string productsSql= $@"select a.* from config_products_data a
                             left join wo_mfg b on a.ProductCode = b.product_code where b.workorder = '{workOrder?.Replace("'", "''")}'";
            var products = _assemblyStatusRepository.Query<WebMes_L8.Infrastructure.Entity.L8.config_products_data>(productsSql).ToList();

            // The area comes from _model.AreaCode, not from a parameter, and must exist because
            // the Plant_Code section reads it.
            string areaSql = $"select * from df_areas where area_code = '{_model.AreaCode?.Replace("'", "''")}'";
            var area = _assemblyStatusRepository.Query<WebMes_L8.Infrastructure.Entity.L8.df_areas>(areaSql).ToList();
            if(area.Count == 0)
            {
                throw new Exception(Lang.KH2(21173L, "未获取到车间【{0}】的信息",_model.AreaCode));
            }
            
            // Ordering by CodeSection_Seq fixes each section's position and therefore the offsets
            // stored in _subDic.
            foreach (dynamic rule in data.OrderBy(x => x.CodeSection_Seq))
            {
                var codeSection_Code = (rule.CodeSection_Code);
                if ((codeSection_Code as string).Contains("Custom_"))
                {
                    codeSection_Code = "Custom";
                }
                // This check runs after the Custom_ rename, so a code containing both markers ends
                // up as Custom.
                if ((codeSection_Code as string).Contains("Product_"))
                {
                    codeSection_Code = "Product";
                }
                
                string result = "";
                switch ((codeSection_Code as string))
                {
                    case "Water_Code":
                        // Every later section goes to the suffix; the water code's text is
                        // generated elsewhere, so result stays empty here.
                        isPrefix = false;
                        waterCodeLength = CreateWaterCode(rule);
                        break;
                    
                    // Both casings of the fixed-value code are accepted and handled the same way.
                    case "FIXED_VALUE":
                        result = CreateFixValue(rule);
                        break;
                        
                    case "fixed_value":
                        result = CreateFixValue(rule);
                        break;
                        
                    case "WorkAreas":
                        result = CreateWorkArea(_model.AreaCode, rule);
                        break;
                        
                    case "DATETIME":
                        result = CreateDatetime(rule);
                        break;
                        
                    case "WorkOrderSeq":
                        result = CreateWorkOrderSequence(rule);
                        break;
                        
                    case "Custom":
                        result = GetSqlData(rule);
                        break;
                    
                    case "Product":
                        // The lookup uses the unrenamed code such as "Product_X", so AttributeId
                        // must hold the full section code.
                        var productCode = products.Find(s =>
                            s.AttributeId == rule.CodeSection_Code)?.Code;
                        if (productCode == null)
                        {
                            productCode = "0";
                        }
                        // Longer codes keep their rightmost characters, and shorter ones are
                        // left-padded with zeros: with length 3, "12345" becomes "345" and "7"
                        // becomes "007".
                        if (productCode.Length > rule.CodeSection_Lenght)
                        {
                            productCode = productCode.Substring(productCode.Length - (rule.CodeSection_Lenght), rule.CodeSection_Lenght);
                        }
                        result = productCode.PadLeft(rule.CodeSection_Lenght, '0');
                        break;
                        
                    case "WorkSeqNbr":
                        result = GetWorkOrderSequence(rule);
                        break;
                        
                    case "Plant_Code":
                        // area is known to be non-empty here, so First cannot throw.
                        var plant_code = area.First()?.plant_code;
                        if (plant_code == null)
                        {
                            plant_code = "0";
                        }
                        if (plant_code.Length > rule.CodeSection_Lenght)
                        {
                            plant_code = plant_code.Substring(plant_code.Length - (rule.CodeSection_Lenght));
                        }
                        result = plant_code.PadLeft(rule.CodeSection_Lenght, '0');
                        break;
                        
                    case "Module_identifier":
                        if (Config.Profile.Contains("bila"))
                        {
                            result = moduleIdentifier;
                        }
                        else result = StrConcat(rule);
                        break;
                    
                    case "Production_line":
                        if (Config.Profile.Contains("bila"))
                        {
                            result = productionLine;
                        }
                        else result = StrConcat(rule);
                        break;
                    
                    case "Solar_cell_identifier":
                        if (Config.Profile.Contains("bila"))
                        {
                            result = solarCellIdentifier;
                        }
                        else result = StrConcat(rule);
                        break;
                    
                    default:
                        result = StrConcat(rule);
                        break;
                }

                // Offsets count the water code's length too, so they index into the full serial:
                // with lengths 2, 4 and 3 and a changeable third section, the key is 6 and the
                // value is 3.
                if (rule.CodeSection_Change)
                {
                    _subDic.Add(nowLength, (int)rule.CodeSection_Lenght);
                }

                if (isPrefix)
                {
                    preFix += result;
                }
                else
                {
                    suffix += result;
                }

                // The position advances by the declared length, not by the actual length of
                // result.
                nowLength += (int)rule.CodeSection_Lenght;
            }

            // WaterCode carries the water-code length, not a value; it stays 0 when no Water_Code
            // section exists, and then everything lands in the prefix.
            return new SerialInfo() { Prefix = preFix, Suffix = suffix, WaterCode = waterCodeLength };
        }
    }
}
#pragma warning restore CS1591
