/*
 * Builds a batch of barcodes from an ordered list of code-section rules. Each rule yields a text
 * segment. Segments before the serial (water code) section join into a prefix, and segments after
 * it join into a suffix. The serial range starts at the model's BeginWaterCode or at the value
 * from GetMaxWaterCode, and it runs for CreateCount codes. That range is checked against the
 * serial width's maximum and then by CheckDuplicate before GetBarCodeList expands it. The shared
 * _subDic field is refilled on each call with the positions of rolling sections.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Data;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;

namespace WebMes_L8.Application.Utils
{
    public partial class CodeGenerate
    {

    
        /// <summary>
        /// 生成条码
        /// </summary>
        private List<string> Create(List<dynamic> ruleCodeList, string workOrder, string moduleIdentifier, string productionLine, string solarCellIdentifier,
            ref int waterCodeLength)
        {
            bool addFlag = true;
            int waterCodeLength1 = 0;
            string beforeCode = "";
            string afterCode = "";
            // Starting serial from the model; when empty it is taken from GetMaxWaterCode after
            // all sections are built.
            string afterWaterCode = _model.BeginWaterCode;
            // Running character offset of the current section within the full barcode, the sum of
            // the declared lengths of the earlier sections.
            int num = 0;
            // 品号
            string sql = $@"select a.* from config_products_data a
                             left join wo_mfg b on a.ProductCode = b.product_code where b.workorder = '{workOrder?.Replace("'", "''")}'";
            // Attribute rows for the work order's product, which "Product" sections search by
            // attribute id.
            List<config_products_data> configProductsDataList = _assemblyStatusRepository.Query<config_products_data>(sql).ToList();
            string sql1 = $@"select * from df_areas where area_code = '{_model.AreaCode?.Replace("'", "''")}'";
            List<df_areas> DfAreaslist = _assemblyStatusRepository.Query<df_areas>(sql1).ToList();
            // The workshop must exist, because the Plant_Code section reads its first row.
            if (DfAreaslist.Count == 0)
            {
                throw new Exception(Lang.KH2(21173, "未获取到车间【{0}】的信息", _model.AreaCode));
            }
            // Keys are section offsets and values are lengths of sections flagged
            // CodeSection_Change.
            _subDic = new Dictionary<int, int>();
            // Sorting by CodeSection_Seq makes the concatenated segments follow the configured
            // layout.
            foreach (var ruleCode in ruleCodeList.OrderBy(x => x.CodeSection_Seq))
            {
                var rule = ruleCode.CodeSection_Code;
                string str = "";
                // Codes containing "Custom_" or "Product_" map to one generic case; the Product
                // case still matches on the unmodified ruleCode.CodeSection_Code.
                if (((string)rule).Contains("Custom_"))
                {
                    rule = "Custom";
                }
                if (((string)rule).Contains("Product_"))
                {
                    rule = "Product";
                }
                switch (rule)
                {
                    //流水码
                    case "Water_Code":
                        // From here on addFlag stays false, so every later segment goes to
                        // afterCode; the serial section itself adds an empty string.
                        addFlag = false;
                        waterCodeLength1 = CreateWaterCode(ruleCode);
                        waterCodeLength = waterCodeLength1;

                        break;
                    //固定值
                    case "FIXED_VALUE":
                        str = CreateFixValue(ruleCode);                       
                        break;
                    //固定值
                    case "fixed_value":

                        str = CreateFixValue(ruleCode);
                        break;
                    //工作地
                    case "WorkAreas":
                        str = CreateWorkArea(_model.AreaCode, ruleCode);
                        break;
                    //当前日期
                    case "DATETIME":
                        str = CreateDatetime(ruleCode);
                        break;
                    //工单流水号
                    case "WorkOrderSeq":
                        str = CreateWorkOrderSequence(ruleCode);
                        break;
                    //自定义流水号
                    case "Custom":
                        str = GetSqlData(ruleCode);
                        break;
                    //品号
                    case "Product":
                        // A missing code becomes "0", so with length 3 the result is "000";
                        // "ABC123" with length 4 keeps the right part "C123", and "7" with length
                        // 3 pads to "007".
                        string code = configProductsDataList.Find(s => s.AttributeId == ruleCode.CodeSection_Code)?.Code;
                        if (code == null)
                        {
                            code = "0";
                        }
                        if (code.Length > ruleCode.CodeSection_Lenght)
                        {
                            code = code.Substring(code.Length - ruleCode.CodeSection_Lenght, ruleCode.CodeSection_Lenght);//截取右侧
                        }
                        str = code.PadLeft(ruleCode.CodeSection_Lenght, '0');
                        break;
                    //工单流水号
                    case "WorkSeqNbr":
                        str = GetWorkOrderSequence(ruleCode);
                        break;
                    //工厂代号
                    case "Plant_Code":
                        // Trimmed from the left and zero-padded to the section length in the same
                        // way as the product code.
                        string mfgCode = DfAreaslist.First().plant_code;
                        if (mfgCode == null)
                        {
                            mfgCode = "0";
                        }
                        if (mfgCode.Length > ruleCode.CodeSection_Lenght)
                        {
                            mfgCode = mfgCode.Substring(mfgCode.Length - ruleCode.CodeSection_Lenght);//截取右侧
                        }
                        str = mfgCode.PadLeft(ruleCode.CodeSection_Lenght, '0');
                        break;

                    case "Module_identifier":
                        // Under a profile containing "bila" these three sections use the caller's
                        // values as given, with no trimming or padding; otherwise StrConcat builds
                        // them.
                        if (Config.Profile.Contains("bila"))
                        {
                            str = moduleIdentifier;
                            break;
                        }
                        str = StrConcat(ruleCode);
                        break;
                    case "Production_line":
                        if (Config.Profile.Contains("bila"))
                        {
                            str = productionLine;
                            break;
                        }
                        str = StrConcat(ruleCode);
                        break;
                    case "Solar_cell_identifier":
                        if (Config.Profile.Contains("bila"))
                        {
                            str = solarCellIdentifier;
                            break;
                        }
                        str = StrConcat(ruleCode);
                        break;
                    default:
                        str = StrConcat(ruleCode);
                        break;
                }

                //判断是否存在轮变的段落
                if (ruleCode.CodeSection_Change)
                {
                    // Offsets count the serial section's length too, so they are positions in the
                    // finished barcode.
                    _subDic.Add(num, (int)ruleCode.CodeSection_Lenght);
                }

                if (addFlag)
                {
                    beforeCode += str;
                }
                else
                {
                    afterCode += str;
                }

                // The offset grows by the declared length even when the produced segment is
                // shorter or longer.
                num += (int)ruleCode.CodeSection_Lenght;
            }
            // Zero means no section reached the serial case, or CreateWaterCode returned 0.
            if (waterCodeLength1 == 0)
            {
                throw new Exception("流水码位数不正确,请检查");
            }
            if (string.IsNullOrEmpty(afterWaterCode))
            {
                afterWaterCode = GetMaxWaterCode(beforeCode, waterCodeLength1, afterCode);
            }
            // Example: width 4 gives 9999; start 9990 with CreateCount 20 gives last 10009, which
            // exceeds 9999 and throws.
            int waterCodeMaxInt = Convert.ToInt32((new string('9', waterCodeLength1)));
            int lastWaterCode = Convert.ToInt32(_model.CreateCount) + Convert.ToInt32(afterWaterCode) - 1;
            if (lastWaterCode > waterCodeMaxInt)
            {
                throw new Exception("超出流水码范围" + waterCodeMaxInt + ",请检查");
            }
            // Both bounds are zero-padded to the serial width, e.g. "0001" to "0020" for width 4,
            // start 1 and count 20.
            string start = afterWaterCode.PadLeft(waterCodeLength1, '0');
            string end = lastWaterCode.ToString().PadLeft(waterCodeLength1, '0');
            // The whole batch is rejected if any code in the range already exists, so no partial
            // batch is produced.
            if (CheckDuplicate(beforeCode, afterCode, waterCodeLength1, start, end))
            {
                throw new Exception("流水码范围存在重码");
            }

            // Expands prefix, each serial from start to end, and suffix into the final list.
            return GetBarCodeList(beforeCode, afterCode, start, end, waterCodeLength1);
        }


    }
}
