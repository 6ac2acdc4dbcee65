/*
 * Decides whether one serial-numbered module may be packed at a workstation and builds the
 * pack-rule string that describes it. It loads the module's work-order, grade and power data, then
 * adds component-lot attributes from a pivot query. Next it loads the station's pack rule and,
 * when that rule asks for it, lays the work order's own check flags over it. With pallet_flag "N"
 * it runs the enabled checks and appends one segment per enabled attribute. With "Y" it reuses the
 * string already stored on the module. It finally returns the full assembly record with that
 * string in a CheckMode, or returns early with only ErrorMsg set.
 */
using LinqExt;
using WebMes_L8.Domain.SqlServer;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.L8.Interfaces;
using System.Linq;
using WebMes_L8.Infrastructure;
using Apewer;
using System;
using System.Collections.Generic;
using WebMes_L8.Domain.EPPlus;
using System.Dynamic;
using WebMes_L8.Application.Framework.Repository;
using WebMes_L8.Infrastructure.Entity.Mes_Main;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using static System.String;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ContractPackService : WebMes_L8.Application.Services.IService.IEL.IContractPackService
    { 
        /// <summary>
        /// Doubles each single quote so a value can sit inside a single-quoted SQL literal, for
        /// example O'Neil becomes O''Neil; a null input gives null back.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Reads v_wks only to look up the station rule; pallet_flag "N" runs the checks and "Y"
        /// reuses the stored string, while any other value skips both branches and ends with "@".
        /// On success ErrorMsg is left unset and data holds the first row of the final query.
        /// </summary>
        public CheckMode<AssemblyInfo> CheckPackRule(string v_serial, string v_wks, string pallet_flag)
        {
            var d = new CheckMode<AssemblyInfo>();
            // The inner join to wo_mfg on ex_workorder means a module whose work order has no
            // wo_mfg row returns nothing and fails as "not found" below, while the left join to iv
            // only leaves v_Pmax empty when no test row exists.
            var v_sql = $@" 
            SELECT  a.workorder v_wo,a.ex_workorder v_ex_wo,a.packrule_string,
            a.jbox_status,a.ny_result,
            f.product_code v_product_code,
            a.power_grade v_power_grade,
            a.current_grade v_current_grade,
            f.mod_color v_mod_color,
            a.final_grade v_final_grade,
            f.sale_order v_sale_order,
            k.pmax v_Pmax
            FROM assembly_status a
            inner join wo_mfg f on f.workorder = a.ex_workorder
            left join mes_level2_iface.dbo.iv k on a.serial_nbr =k.serial_nbr
            where a.serial_nbr='{EscapeSql(v_serial)}'";
            var assemblyInfo = _assemblyStatusRepository.GetAssemblyStatusBySql(v_sql);
            // Maps the dynamic rows onto SerialInfoMode; only the first row is used, so infodt
            // carries every module value the later checks read.
            var serialList =
                new BaseService<SerialInfoMode>().ConvertDynamicToDto(assemblyInfo);
            var infodt = serialList.FirstOrDefault();
            if (infodt == null)
            {
                d.ErrorMsg = $"序列号【{v_serial}】组件信息不存在";
                return d;
            }
            
            // Turns the module's component-lot rows into one row: each CASE keeps a value only for
            // its part type and attribute code and gives null otherwise, and MAX then collapses
            // the columns. Cell attributes come from config_mat_cell_attr, keyed by part and lot;
            // glass, backsheet, frame and junction-box attributes come from config_mat_attr, keyed
            // by part type and part number. When several lots supply the same column, MAX keeps
            // the largest non-null value.
            var strSql2 = $@"
            select
                max(cell_part_nbr) as cell_part_nbr,
                max(cell_lot_nbr) as cell_lot_nbr,
                max(v_cell_color) as v_cell_color,
                max(v_cell_size) as v_cell_size,
                max(v_cell_type) as v_cell_type,
                max(v_cell_plate) as v_cell_plate,
                max(v_cell_grade) as v_cell_grade,
                max(v_cell_supplier) as v_cell_supplier,
    
                max(v_glass_supplier) as v_glass_supplier,
                max(v_glass_thickness) as v_glass_thickness,
                max(v_bk_supplier) as v_bk_supplier,
                max(v_bksheet_moduletype) as v_bksheet_moduletype,
                max(v_frame_thickness) as v_frame_thickness,
                max(v_jbox_wirelength) as v_jbox_wirelength
            from (
                select
                    case when part_type = 'CELL' then part_nbr end as cell_part_nbr,
                    case when part_type = 'CELL' then lot_nbr end as cell_lot_nbr,
                    case when part_type = 'CELL' and cell_code = 'cell_color' then cell_value end as v_cell_color,
                    case when part_type = 'CELL' and cell_code = 'cell_size' then cell_value end as v_cell_size,
                    case when part_type = 'CELL' and cell_code = 'cell_type' then cell_value end as v_cell_type,
                    case when part_type = 'CELL' and cell_code = 'cell_screenprintingplate' then cell_value end as v_cell_plate,
                    case when part_type = 'CELL' and cell_code = 'cell_grade' then cell_value end as v_cell_grade,
                    case when part_type = 'CELL' then supplier_code end as v_cell_supplier,

                    case when part_type = 'GLASS' then supplier_code end as v_glass_supplier,
                    case when part_type = 'GLASS' and attr_code = 'glass_thickness' then attr_value end as v_glass_thickness,
                    case when part_type = 'BKSHEET' then supplier_code end as v_bk_supplier,
                    case when part_type = 'BKSHEET' and attr_code = 'bksheet_moduletype' then attr_value end as v_bksheet_moduletype,
                    case when part_type = 'LFRAME' and attr_code = 'frame_thickness' then attr_value end as v_frame_thickness,
                    case when part_type = 'JBOX' and attr_code = 'jbox_wirelength' then attr_value end as v_jbox_wirelength
                from (
                    select
                        c.part_type, c.part_nbr, c.supplier_code, c.lot_nbr,
                        a.attr_code as attr_code, a.attr_value as attr_value, a.attr_valuecode as attr_valuecode,
                        ca.attr_code as cell_code, ca.attr_value as cell_value, a.attr_valuecode as cell_valuecode
                    from (
                        select
                            a.serial_nbr, 
                            c.part_type, c.part_nbr, c.supplier_code, c.lot_nbr
                        from assembly_status a
                        left join trace_componnet_lot c on a.serial_nbr = c.serial_nbr
                        where a.serial_nbr = '{EscapeSql(v_serial)}'
                    ) c
                    left join config_mat_attr a on a.part_type = c.part_type and a.part_nbr = c.part_nbr
                    left join config_mat_cell_attr ca on c.part_type = 'CELL' and ca.part_nbr = c.part_nbr and ca.lot_nbr = c.lot_nbr
                ) x
            ) x";
            var componnetinfo = _assemblyStatusRepository.GetAssemblyStatusBySql(strSql2);
            var componnetinfodt = new BaseService<SerialInfoMode>()
                .ConvertDynamicToDto(componnetinfo).FirstOrDefault();

            // An aggregate query without GROUP BY returns one row even when no lots match, so any
            // column with no source stays null here and fails its matching IsNullOrEmpty check
            // later.
            infodt.v_cell_color = componnetinfodt.v_cell_color;
            infodt.v_cell_size = componnetinfodt.v_cell_size;
            infodt.v_cell_type = componnetinfodt.v_cell_type;
            infodt.v_cell_plate = componnetinfodt.v_cell_plate;
            infodt.v_cell_grade = componnetinfodt.v_cell_grade;
            infodt.v_cell_supplier = componnetinfodt.v_cell_supplier;

            infodt.v_glass_supplier = componnetinfodt.v_glass_supplier;
            infodt.v_glass_thickness = componnetinfodt.v_glass_thickness;
            infodt.v_bk_supplier = componnetinfodt.v_bk_supplier;
            infodt.v_bksheet_moduletype = componnetinfodt.v_bksheet_moduletype;
            infodt.v_frame_thickness = componnetinfodt.v_frame_thickness;
            infodt.v_jbox_wirelength = componnetinfodt.v_jbox_wirelength;

            // Collects "@"-separated "label:value" segments; the order of the if blocks below
            // fixes the order of the segments.
            string pack_rule_string = string.Empty;  //包装规则字符串
            //获取配置表
            var rule = _configPackRuleRepository.GetList(v_wks).FirstOrDefault();
            //如果没获取到规则，则返回报错
            if (rule == null)
            {
                d.ErrorMsg = Lang.KH2(130231L, "机台【{0}】包装条件未获取到", new string[] { v_wks });
                return d;
            }
            // PackNum is set before any later check, so the caller gets it even when a later step
            // sets ErrorMsg.
            d.PackNum = rule.pack_qty;  //获取包装组件数量
            
            // Stays a blank instance unless IsWoFrist is 1, and it is only read inside that
            // branch.
            Checkrule checkRule = new Checkrule();
            //工单首检检查
            if (rule.IsWoFrist == 1)
            {
                // Reads the per-work-order check flags, keyed by ex_workorder rather than by
                // workorder.
                var sql = $"SELECT workorder, [CheckProduct] check_product, [CheckColor] check_color, [CheckJboxWireLength] check_jbox_wirelength,[CheckPower] check_power, [CheckCurrent] check_current, [CheckGrade] check_grade, [CheckSo] check_so, [CheckCellColor] check_cell_color,[CheckWo] check_wo, [CheckGlassSupplier] check_glass_supplier, [CheckFrameThickness] check_frame_thickness,[CheckGlassThickness] check_glass_thickness,CheckNyResult,CheckJBoxStatus from WoPackCondition where workorder ='{EscapeSql(infodt.v_ex_wo)}' ";
                checkRule = _woPackConditionRepository.Query<Checkrule>(sql).FirstOrDefault();
                if (checkRule == null)
                {
                    // With no WoPackCondition row, only these six checks are turned on; the other
                    // six copied flags stay null and count as off, because every later test
                    // compares with "Y".
                    checkRule = new Checkrule() {check_power = "Y",check_current = "Y",check_grade = "Y",check_wo = "Y",check_product = "Y",check_so = "Y"};
                }

                // These two presence checks read jbox_status and ny_result from assembly_status
                // and run before the pallet_flag branch, so they apply to both "N" and "Y".
                var check_ny_res = checkRule.CheckNyResult == "Y" ? true : false;
                if (checkRule.CheckJBoxStatus== "Y" && string.IsNullOrEmpty(infodt.jbox_status))
                {
                    d.ErrorMsg = Lang.KH2(130229L, "序列号【{0}】接线盒图片数据不存在", new string[] { v_serial });
                    return d;
                }

                if (check_ny_res && string.IsNullOrEmpty(infodt.ny_result))
                {
                    d.ErrorMsg = Lang.KH2(130230L, "序列号【{0}】耐压数据不存在", new string[] { v_serial });
                    return d;
                }
                // These twelve assignments replace the station's values outright, including with
                // null. Flags such as check_cell_size, check_isDemotion_module and check_jboxpic
                // keep the station's values.
                rule.check_product = checkRule.check_product;
                rule.check_color = checkRule.check_color;
                rule.check_jbox_wirelength = checkRule.check_jbox_wirelength;
                rule.check_power = checkRule.check_power;
                rule.check_current = checkRule.check_current;
                rule.check_grade = checkRule.check_grade;
                rule.check_so = checkRule.check_so;
                rule.check_cell_color = checkRule.check_cell_color;
                rule.check_wo = checkRule.check_wo;
                rule.check_glass_supplier = checkRule.check_glass_supplier;
                rule.check_frame_thickness = checkRule.check_frame_thickness;
                rule.check_glass_thickness = checkRule.check_glass_thickness;
            }

            // Only this branch checks test data and builds a fresh string; "Y" skips all of it.
            if (pallet_flag == "N")
            {
                if (rule == null)
                {
                    d.ErrorMsg = Lang.KH2(20947L, "包装条件未设置，请检查!!!", Array.Empty<string>());
                    return d;
                }

                // Unlike the == tests further down, these four flags are compared with Equals
                // called on the value, so they must be non-null. The junction-box query checks
                // only that an el row exists for process JXH; its grade is not evaluated.
                if (rule.check_jboxpic.Equals("Y"))
                {
                    var jbox = $"select top 1 el_grade as jbox_status from mes_level2_iface.dbo.el where serial_nbr = '{EscapeSql(v_serial)}' and process_code = 'JXH'";
                    var jboxDto = _assemblyStatusRepository.Query<SerialInfoMode>(jbox).FirstOrDefault();
                    if (jboxDto.IsNull())
                    {
                        d.ErrorMsg = Lang.KH2(130229L, "序列号【{0}】接线盒图片数据不存在", new string[] { v_serial });
                        return d;
                    }
                }

                // Same existence-only test as above, against el rows for process PIV.
                if (rule.check_ivpic.Equals("Y"))
                {
                    var piv = $"select top 1 el_grade as piv_status from mes_level2_iface.dbo.el where serial_nbr = '{EscapeSql(v_serial)}' and process_code = 'PIV'";
                    var jboxDto = _assemblyStatusRepository.Query<SerialInfoMode>(piv).FirstOrDefault();
                    if (jboxDto.IsNull())
                    {
                        d.ErrorMsg = Lang.KH2(130229L, "序列号【{0}】IV图片数据不存在", new string[] { v_serial });
                        return d;
                    }
                }

                if (rule.check_ny.Equals("Y"))
                {
                    // Takes the newest PVM_Data result by modify_time; only when none exists does
                    // it fall back to the newest YD9860_Data result by create_time.
                    var msg = $"select top 1 result as ny_result from mes_level2_iface.dbo.PVM_Data where barcode = '{EscapeSql(v_serial)}' order by modify_time desc";
                    var dt = _assemblyStatusRepository.Query<PackCheckData>(msg).FirstOrDefault();
                    if (dt.IsNull())
                    {
                        //新加百产耐压数据
                        msg = $"select top 1 result as ny_result from mes_level2_iface.dbo.YD9860_Data where barcode = '{EscapeSql(v_serial)}' order by create_time desc";
                         dt = _assemblyStatusRepository.Query<PackCheckData>(msg).FirstOrDefault();
                        if (dt.IsNull())
                        {
                            d.ErrorMsg = Lang.KH2(1L, "序列号【{0}】耐压数据不存在", new string[] { v_serial });
                            return d;
                        }
                    }
                    // Whichever source is found, its result must be exactly "PASS" or "合格"; any
                    // other text, including an empty one, is rejected.
                    if (dt.ny_result != "PASS" && dt.ny_result != "合格")
                    {
                        d.ErrorMsg = Lang.KH2(1L, "序列号【{0}】耐压数据不合格", new string[] { v_serial });
                        return d;
                    }
                }
                if (rule.check_sm.Equals("Y"))
                {
                    // Takes the newest security-code log row by create_date, and its result must
                    // be "OK" or "success".
                    var msg = $"select top 1 result as sm_result from mes_main.dbo.wks_SerialSecurityCode_Log where serial_nbr = '{EscapeSql(v_serial)}' order by create_date desc";
                    var dt = _assemblyStatusRepository.Query<PackCheckData>(msg).FirstOrDefault();
                    if (dt.IsNull())
                    {
                        d.ErrorMsg = Lang.KH2(1L, "序列号【{0}】三码验证数据不存在", new string[] { v_serial });
                        return d;
                    }
                    if (dt.sm_result != "OK" && dt.sm_result!="success")
                    {
                        d.ErrorMsg = Lang.KH2(1L, "序列号【{0}】三码验证数据不合格", new string[] { v_serial });
                        return d;
                    }
                }

                // Only the product segment has no leading "@". For example, product P1, work order
                // W1 and power grade 455 give "产品Code:P1@工单号:W1@功率档:455", and with the product
                // check off the string starts with "@". These first three segments are appended
                // without an emptiness check.
                if (rule.check_product == "Y")
                {
                    pack_rule_string = "产品Code:"+ infodt.v_product_code ;
                }
                if (rule.check_wo == "Y")
                {
                    pack_rule_string = $"{pack_rule_string}@工单号:{infodt.v_ex_wo}";
                }
                if (rule.check_power == "Y")
                {
                    pack_rule_string = $"{pack_rule_string}@功率档:{infodt.v_power_grade}";
                }
                // Downgrades a module whose Pmax lies in [MinPower, MaxPower), both sides rounded
                // to 4 decimals. With Min 445 and Max 450, a Pmax of 449.8 passes and 450.0 is
                // rejected. Convert.ToDecimal throws on text that is not numeric.
                if (rule.check_isDemotion_module == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_Pmax))
                    {
                        d.ErrorMsg = Lang.KH2(20948L, "未找到组件功率,请检查!!!", Array.Empty<string>());
                        return d;
                    }
                    if (string.IsNullOrEmpty(rule.MinPower) || string.IsNullOrEmpty(rule.MaxPower) ||  string.IsNullOrEmpty(rule.PowerGrade))
                    {
                        d.ErrorMsg = Lang.KH2(131580L, "降档范围未正确设置,请检查!!!", Array.Empty<string>());
                        return d;
                    }

                    string pgrade = string.Empty;
                     if(Math.Round(Convert.ToDecimal(infodt.v_Pmax),4) >= Math.Round(Convert.ToDecimal(rule.MinPower),4) 
                        && Math.Round(Convert.ToDecimal(infodt.v_Pmax),4) < Math.Round(Convert.ToDecimal(rule.MaxPower),4))
                     {
                         pgrade = rule.PowerGrade;
                         // 降档后需要自动更新功率档
                         string upsql = $"update mes_main.dbo.assembly_status set power_grade = '{EscapeSql(pgrade)}' where serial_nbr='{EscapeSql(v_serial)}' ";
                         if (_assemblyStatusRepository.ExecuteSql(upsql) < 1)
                         {
                             d.ErrorMsg = Lang.KH2(20949L, "更新生码表失败", Array.Empty<string>());
                             return d;
                         }
                     }
                     else
                     {
                         d.ErrorMsg = Lang.KH2(131581L, "组件不在降档范围内!!!", Array.Empty<string>());
                         return d;
                     }
                     // Records the target grade and range, not the module's own grade; the 功率档
                     // segment appended above still holds the pre-update v_power_grade.
                     pack_rule_string = $"{pack_rule_string}@功率档{rule.PowerGrade}!!:{rule.MinPower}~{rule.MaxPower}";
                }
                if (rule.check_current == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_current_grade))
                    {
                        d.ErrorMsg = Lang.KH2(20950L, "找不到电流档，请检查!!!", Array.Empty<string>());
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@电流档:{infodt.v_current_grade}";
                }
                // Besides the presence check, NormalGear rows for the work order with Gear 'color'
                // and Type 'BlackListPacket' list blocked colors. When there are no rows, nothing
                // is blocked.
                if (rule.check_color == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_mod_color))
                    {
                        d.ErrorMsg = Lang.KH2(131582L, "找不到组件颜色，请检查!!!", Array.Empty<string>());
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@组件颜色：{infodt.v_mod_color}";

                    //黑名单检查
                    string mysql = $"select fixedpackString from mes_main.[dbo].[NormalGear] where WorkOrder='{EscapeSql(infodt.v_ex_wo)}' and Gear ='color' and  Type='BlackListPacket' ";
                    List<dynamic> lst =
                        (List<dynamic>)_packPalletsRepository.GetBySQL(mysql);
                    foreach (var item in lst)
                    {
                        // Each fixedpackString is split on commas and every trimmed entry is
                        // compared exactly with the module color. For example, "Blue, Black"
                        // blocks "Black" because " Black" trims to a match.
                        var arr = ((string)item.fixedpackString).Split(',').ToList();
                        if (arr.FindAll(s => { return s.Trim() == infodt.v_mod_color; }).Count > 0)
                        {
                            d.ErrorMsg = Lang.KH2(132448L, "组件【{0}】无法包装，工单号：【{1}】已在工单设定中添加最终等级黑名单：【{2}】", new string[] { v_serial, infodt.v_ex_wo, infodt.v_mod_color });
                            return d;
                        }
                    }
                }
                // Same blacklist pattern as for color, with Gear 'finalgrade' matched against
                // v_final_grade.
                if (rule.check_grade == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_final_grade))
                    {
                        d.ErrorMsg = Lang.KH2(20951L, "找不到组件等级，请检查!!!", Array.Empty<string>());
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@组件等级：{infodt.v_final_grade}";
                    
                    //黑名单检查
                    string mysql = $"select fixedpackString from mes_main.[dbo].[NormalGear] where WorkOrder='{EscapeSql(infodt.v_ex_wo)}' and Gear ='finalgrade' and  Type='BlackListPacket' ";
                    List<dynamic> lst =
                        (List<dynamic>)_packPalletsRepository.GetBySQL(mysql);
                    foreach (var item in lst)
                    {
                        var arr = ((string)item.fixedpackString).Split(',').ToList();
                        if (arr.FindAll(s => { return s.Trim() == infodt.v_final_grade; }).Count > 0)
                        {
                            d.ErrorMsg = Lang.KH2(132448L, "组件【{0}】无法包装，工单号：【{1}】已在工单设定中添加最终等级黑名单：【{2}】", new string[] { v_serial, infodt.v_ex_wo, infodt.v_final_grade });
                            return d;
                        }
                    }
                }
                // Each remaining attribute follows one pattern: when its flag is "Y", an empty
                // value stops with an error, and otherwise "@label:value" is appended.
                if (rule.check_so == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_sale_order))
                    {
                        d.ErrorMsg = Lang.KH2(131585L, "找不到订单号，请检查!!!", Array.Empty<string>());
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@订单号:{infodt.v_sale_order}";
                }
                // The glass, frame and junction-box values come from the pivot query copied onto
                // infodt above, so they are empty when no lot row supplied them.
                if (rule.check_glass_supplier == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_glass_supplier))
                    {
                        d.ErrorMsg = Lang.KH2(131586L, "找不到玻璃厂家，请检查!!!", Array.Empty<string>());
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@玻璃厂家:{infodt.v_glass_supplier}";
                }
                if (rule.check_glass_thickness == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_glass_thickness))
                    {
                        d.ErrorMsg = Lang.KH2(131587L, "找不到玻璃厚度，请检查", Array.Empty<string>());
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@玻璃厚度:{infodt.v_glass_thickness}";
                }
                if (rule.check_frame_thickness == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_frame_thickness))
                    {
                        d.ErrorMsg = Lang.KH2(131588L, "找不到型材厚度，请检查!", Array.Empty<string>());
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@型材厚度:{infodt.v_frame_thickness}";
                }
                if (rule.check_jbox_wirelength == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_jbox_wirelength))
                    {
                        d.ErrorMsg = Lang.KH2(131589L, "找不到线盒长度，请检查!", Array.Empty<string>());
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@线盒长度:{infodt.v_jbox_wirelength}";
                }
                if (rule.check_cell_color == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_color))
                    {
                        d.ErrorMsg = Lang.KH2(131590L, "找不到电池颜色，请检查!", Array.Empty<string>());
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@电池颜色:{infodt.v_cell_color}";
                }
                // The cell and backsheet checks from here on set literal message text rather than
                // going through Lang.KH2.
                if (rule.check_cell_size == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_size))
                    {
                        d.ErrorMsg = "找不到电池规格，请检查子批属性";
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@电池尺寸:{infodt.v_cell_size}";
                }
                if (rule.check_cell_type == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_type))
                    {
                        d.ErrorMsg = "找不到电池类型，请检查子批属性";
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@电池类型:{infodt.v_cell_type}";
                }
                if (rule.check_cell_screenprintingplate == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_plate))
                    {
                        d.ErrorMsg = "找不到电池网版，请检查子批属性";
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@电池网版:{infodt.v_cell_plate}";
                }
                if (rule.check_cell_grade == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_grade))
                    {
                        d.ErrorMsg = "找不到电池等级，请检查子批属性";
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@电池等级:{infodt.v_cell_grade}";
                }
                if (rule.check_cell_supplier == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_supplier))
                    {
                        d.ErrorMsg = "找不到电池厂家，请检查子批";
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@电池厂家:{infodt.v_cell_supplier}";
                }
                if (rule.check_bksheet_moduletype == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_bksheet_moduletype))
                    {
                        d.ErrorMsg = "找不到背板型号，请检查子批属性";
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@背板型号:{infodt.v_bksheet_moduletype}";
                }
                if (rule.check_bksheet_supplier == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_bk_supplier))
                    {
                        d.ErrorMsg = "找不到背板厂家，请检查子批";
                        return d;
                    }
                    pack_rule_string = $"{pack_rule_string}@背板厂家:{infodt.v_bk_supplier}";
                }
            }

            // With "Y", the stored packrule_string from assembly_status replaces the string
            // entirely, and none of the checks in the "N" branch have run.
            if (pallet_flag == "Y")
            {
                pack_rule_string = infodt.packrule_string;
            }

            // The string becomes "@" when "Y" finds no stored value, when "N" has every segment
            // flag off, or when pallet_flag is neither value.
            if (string.IsNullOrEmpty(pack_rule_string))
            {
                pack_rule_string = "@";
            }

            // Builds the returned record. grade_code uses the work order's alternate code for the
            // final grade, or else the product code. power_code uses the band where lower_power <=
            // pmax < upper_power, or else the product code, so a pmax of 452 with a 450–455 band
            // takes that band's code. Cell color and crystal type come from the cell lot's
            // attributes, and the pack-rule string is embedded as a literal column.
            var strSql =
                @$"	select a.serial_nbr,a.pallet_nbr,a.workorder,a.ex_workorder,h.product_code,
	            	a.exterior_grade,a.el_grade,a.final_grade,
	            	c.attr_valuecode cell_color_id,c.attr_value cell_color_value,
	            	d.attr_valuecode crys_type_id,d.attr_value crys_type_value,
	            	ISNULL(e.product_code_alt,h.product_code) grade_code,
	            	f.pmax,f.ipm,f.isc,ISNULL(g.product_code_alt,h.product_code) power_code,
	            	a.power_grade,a.current_grade,h.mod_color,j.pallet_status,j.wks_id,'' as material_code,
	            	'{EscapeSql(pack_rule_string)}' packrule_string
	            from assembly_status a
	            left join assembly_basis b on a.serial_nbr=b.serial_nbr
	            left join pack_pallets j on a.pallet_nbr = j.pallet_nbr
	            left join dbo.config_mat_cell_attr c on c.part_nbr = b.cell_part_nbr and c.lot_nbr = b.cell_lot_nbr and c.attr_code='cell_color'
	            left join dbo.config_mat_cell_attr d on d.part_nbr = b.cell_part_nbr and d.lot_nbr = b.cell_lot_nbr and d.attr_code='crys_type'
	            left join config_wo_grdcode e on a.ex_workorder=e.workorder and a.final_grade=e.final_grade
	            left join mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr
	            left join config_wo_pwrcode g on a.ex_workorder=g.workorder and f.pmax>=g.lower_power and f.pmax<g.upper_power
	            left join wo_mfg h on h.workorder=a.ex_workorder
	            where a.serial_nbr = '{EscapeSql(v_serial)}'";
            var assemblyinfo = _assemblyStatusRepository.GetAssemblyStatusBySql(strSql);
            var list =
                new BaseService<AssemblyInfo>().ConvertDynamicToDto(assemblyinfo);
            // When no assembly_status row matches, data is null while ErrorMsg stays unset.
            d.data = list.FirstOrDefault();

            return d;

        }


    }
}
