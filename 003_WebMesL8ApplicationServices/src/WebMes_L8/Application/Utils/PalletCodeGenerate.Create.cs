/*
 * Builds a pallet code from an ordered list of rule sections, joining each section's text into a
 * front part before the Water_Code section and a back part from it on. Product attribute rows are
 * loaded once by serial number before the loop. Sections flagged as changing record their start
 * offset and length in _subDic, which the max-serial query later receives. When a Water_Code
 * section exists, the serial is the stored maximum plus one, at least the pallet start value,
 * zero-padded to the section width. Under the "prironia" profile, code2 is passed to a container
 * sequence update, and the result is front + serial + back.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;

namespace WebMes_L8.Application.Utils
{
    /// <summary>
    /// 托盘号生成
    /// </summary>
    public partial class PalletCodeGenerate
    {
        /// <summary>
        /// waterCodeLength is set only when a Water_Code section is met; otherwise the caller's
        /// value reaches the start-value check below.
        /// </summary>
        string Create(List<dynamic> ruleCodeList, string serial_nbr, int packType, WebMes_L8.Infrastructure.Entity.L8.assembly_status asData, int palletWaterCode, string shiftType, ref int waterCodeLength)
        {
            // Flips to false at the Water_Code section, so later sections go to s2. Water_Code
            // itself leaves id empty, so it adds no text.
            bool isBase = true;
            int wcl = 0, cpl = 0;
            string s1 = "", s2 = "", wc = "";
            // Running start offset of each section, counting the serial width too, so offsets
            // match positions in the final code: lengths 2,4,3 give offsets 0,2,6.
            int t = 0;
            // Reset on every call so offsets from an earlier code are not reused.
            _subDic = new Dictionary<int, int>();
            var t1 = DateTime.Now;
            var t2 = DateTime.Now;
            // 零件编号

            var serialNbrSql = serial_nbr?.Replace("'", "''");
            // Reaches product attributes through the serial's work order to the product code;
            // quotes in the serial are doubled before being inlined.
            var cpSql = @$"select a.* from config_products_data a
                             left join wo_mfg b on a.ProductCode=b.product_code
                             left join assembly_status c on c.ex_workorder =b.workorder
                             where c.serial_nbr  = '{serialNbrSql}'";
            
            var cpdatas = _workOrderRepository.Query<config_products_data>(cpSql).ToList();
           
            t1 = DateTime.Now;
            Apewer.Logger.Write("PalletCodeGenerate.Create", "查询产品信息。", $"{(int)(t1 - t2).TotalMilliseconds} ms");
            t2 = t1;
            int iCustom = 0;
            // Sections are concatenated in CodeSection_Seq order, whatever order the list arrives
            // in.
            foreach (var rule in ruleCodeList.OrderBy(x=>x.CodeSection_Seq))
            {
                var sec = rule.CodeSection_Code;
                string id = "";
                // Any code containing these markers is routed to the generic Custom or Product
                // handling, while rule.CodeSection_Code keeps the full name.
                if (((string)sec).Contains("Custom_"))
                {
                    sec = "Custom";
                }
                if (((string)sec).Contains("Product_"))
                {
                    sec = "Product";
                }

                switch (sec)
                {
                    case "Water_Code":
                        isBase = false;
                        wcl = this.CreateWaterCode(rule);
                        waterCodeLength = wcl;
                        break;

                    case "FIXED_VALUE":
                        id = this.CreateFixValue(rule);
                        break;

                    case "fixed_value":
                        id = this.CreateFixValue(rule); //固定值
                        break;

                    case "WorkAreas":
                        id = this.CreateWorkArea(_model.AreaCode, rule); //所有区域
                        break;

                    case "DATETIME":
                        id = this.CreateDatetime(rule); //时间
                        break;

                    case "WorkOrderSeq":
                        id = this.CreateWorkOrderSequence(rule); //工单序列
                        break;

                    case "EX_GRADE":
                        var ex_grade = GetFinalGrade(serial_nbr); //当前等级
                        id = ex_grade;
                        break;

                    case "NominalPower":


                        var nominalPower = GetNormalPower(serial_nbr, packType);//标称功率
                        id = nominalPower; //标称功率

                        break;
                    case "FinalGradeByDH":
                        var finalGradeByDH = GetFinalGradeByDH(serial_nbr, packType); //当前等级
                        id = finalGradeByDH;
                        break;

                    case "CurrentGrade":
                        id = asData.current_grade;
                        break;

                    case "Custom":
                        iCustom++;
                        id = GetSqlData(rule, serial_nbr, asData.pack_workorder);
                        break;

                    case "Product":
                        // Matches AttributeId against the full section code. A missing value
                        // becomes "0", a longer value keeps its rightmost characters, and a
                        // shorter one is left-padded with zeros: with length 3, "12345" gives
                        // "345" and "7" gives "007".
                        var input = cpdatas.Find(s => s.AttributeId == rule.CodeSection_Code)?.Code;
                        if (input == null)
                        {
                            input = "0";
                        }
                        if (input.Length > (int)rule.CodeSection_Lenght)
                        {
                            input = input.Substring(input.Length - (int)rule.CodeSection_Lenght);
                        }
                        id = (input).PadLeft((int)rule.CodeSection_Lenght, '0');
                        break;
                    case "Container":

                        id = GetContainer(rule);//主容器

                        break;

                    case "Shift_Type":

                        id = GetShiftType(shiftType);

                        break;
                    default:
                        id = this.StrConcat(rule);
                        break;
                }

                // The offset recorded is t before this section's length is added, which is the
                // section's own start position.
                if (rule.CodeSection_Change)
                {
                    if ((string)sec != "Water_Code")
                    {
                        // Dictionary.Add throws if two changing sections share the same start
                        // offset.
                        _subDic.Add(t, (int)rule.CodeSection_Lenght);
                    }
                    else
                    {
                        cpl = (int)rule.CodeSection_Lenght;
                    }
                }

                if (isBase)
                {
                    s1 += id; //码正序
                }
                else
                {
                    s2 += id; //码倒序
                }

                t = t + (int)rule.CodeSection_Lenght;
            }
            string palletNumber = palletWaterCode.ToString();
            // With a serial width of 4, a start value of 12345 is rejected; a start value of 0
            // skips this check.
            if (waterCodeLength < palletNumber.Length && palletWaterCode!=0)
            {
                throw new Exception("工单" + asData.ex_workorder + "属性中设定的托盘起始流水长度大于绑定编码规则设定的流水码长度，不允许生成托盘号。");
            }

            t1 = DateTime.Now;
            Apewer.Logger.Write("PalletCodeGenerate.Create", "读取编码规则。", $"{(int)(t1 - t2).TotalMilliseconds} ms");
            t2 = t1;
            var code2 = string.Empty;

            if (ruleCodeList.FindAll(x => x.CodeSection_Code == "Water_Code").Any())
            {
                // A Water_Code section of width 0 cannot hold any serial.
                if (wcl == 0)
                {
                    throw new Exception(Lang.KH2(50623, "流水码位数不正确,请检查"));
                }

                wc = GetMaxWaterCode(s1, wcl, s2, cpl, palletWaterCode);
                t1 = DateTime.Now;
                Apewer.Logger.Write("PalletCodeGenerate.Create", "获取最大流水码。", $"{(int)(t1 - t2).TotalMilliseconds} ms");
                t2 = t1;
               Apewer.Logger.Write("PalletCodeGenerate.Create" + wc);

                // The largest value the width can hold: width 4 gives 9999, so a next serial of
                // 10000 is rejected.
                int max = Convert.ToInt32(new string('9', wcl));
                if (Convert.ToInt32(wc) > max)
                {
                    throw new Exception(Lang.KH2(50624, "超出流水码范围【{0}】，请检查", max.ToString()));
                }

                // For example, "42" at width 4 becomes "0042".
                code2 = wc.PadLeft(wcl, '0');
            }
            else
            {
                code2 = "";
            }
            if (Config.Profile == "prironia")
            {
                // Drops the last character of the front part; the result is matched against
                // now_container.
                string prefix = s1.Substring(0, s1.Length-1);
                // SingleOrDefault throws if the rules hold more than one Container section.
                string containerCode = ruleCodeList.SingleOrDefault(x => x.CodeSection_Code == "Container")?.remark;
                if (containerCode.NotNull()) {
                    // Takes the newest row by create_date for this container and prefix.
                    string strSql = " select top 1 * from mes_main.dbo.seq_ctrl_container_pallet where primary_container = '" + containerCode.Replace("'", "''") + "' and now_container = '" + prefix.Replace("'", "''") + "' order by create_date desc";

                    dynamic Seq_ctrl_Container_Pallet = _workOrderRepository.GetBySQL(strSql).ToList().FirstOrDefault();
                    if (Seq_ctrl_Container_Pallet != null)
                    {
                        var result = _workOrderRepository.UpdateSeqContainer(Seq_ctrl_Container_Pallet._key, Seq_ctrl_Container_Pallet.now_container, code2);
                        if (!result)
                        { throw new Exception("保存托盘号记录失败"); }
                    }
                }
            }

            return GetBarCodeList(s1, s2, code2, wcl);
        }

        /// <summary>
        /// 下一个托盘流水码：同前后段（及轮变段）已有托盘号的最大流水码加一，不小于设定的起始流水
        /// </summary>
        private string GetMaxWaterCode(string s1, int wcl, string s2, int cpl, int palletWaterCode)
        {
            // The sample code puts "0…01" of the serial width between the two parts, and s1.Length
            // gives the offset where the serial begins.
            var max = _workOrderRepository.GetMaxWaterCodeForPallet(s1.Length, wcl, s1 + "1".PadLeft(wcl, '0') + s2, _subDic);
            // No stored maximum starts at 1; "0041" gives 42. A start value of 100 then lifts that
            // to "100".
            int next = string.IsNullOrEmpty(max) ? 1 : Convert.ToInt32(max) + 1;
            return Math.Max(next, palletWaterCode).ToString();
        }

        /// <summary>
        /// 托盘号：前段 + 流水码 + 后段
        /// </summary>
        private string GetBarCodeList(string s1, string s2, string waterCode, int waterCodeLength)
        {
            return s1 + waterCode + s2;
        }

        /// <summary>
        /// 工单属性段：工单规则细节中该段的代码（没有时取段备注），按段长度截取或补零
        /// </summary>
        private string StrConcat(dynamic rule)
        {
            // Read as a dictionary so a missing Source_Code column can be checked without a
            // runtime binder error.
            var row = (IDictionary<string, object>)rule;
            string value = (row.TryGetValue("Source_Code", out var code) ? code?.ToString() : null) ?? (string)rule.remark ?? "";
            int length = Convert.ToInt32(rule.CodeSection_Lenght);
            if (length <= 0) return "";
            // Unlike the Product branch, this keeps the leftmost characters: with length 4,
            // "ABCDEF" gives "ABCD" and "7" gives "0007".
            return value.Length > length ? value.Substring(0, length) : value.PadLeft(length, '0');
        }
    }
}
