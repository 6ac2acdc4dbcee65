/*
 * Decides whether one module serial number may be packed at a given workstation, and builds the
 * pack-rule string that describes the module for pallet matching. CheckPackRule first loads the
 * module's assembly row. It then collapses all traced component lots into one attribute row and
 * merges it in, then loads the workstation's pack configuration. When IsWoFrist is 1, it overrides
 * that configuration's check flags with the work order's own conditions. With pallet_flag "N",
 * each enabled check runs in turn and the first failure sets ErrorMsg and returns, while passing
 * checks append "@label:value" segments; with "Y", the string stored on the assembly is reused.
 * The final query returns the module's AssemblyInfo with the pack-rule string inlined as a column,
 * and SqlText quotes every value spliced into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ContractPackService : IContractPackService
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Brien
        /// becomes O''Brien. A null input returns null, which string interpolation renders as
        /// nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Returns a CheckMode whose ErrorMsg is set on the first failing check (data stays null),
        /// or whose data holds the module info on success. pallet_flag is compared with "N" and "Y"
        /// only; any other value skips both branches, so the rule string falls back to "@". The
        /// power-demotion check can write power_grade to assembly_status as a side effect.
        /// </summary>
        public CheckMode<AssemblyInfo> CheckPackRule(string v_serial, string v_wks, string pallet_flag)
        {
            CheckMode<AssemblyInfo> result = new CheckMode<AssemblyInfo>();
            // The inner join to wo_mfg on ex_workorder means a serial whose ex_workorder has no
            // wo_mfg row returns nothing and is reported as missing. The left join to iv supplies
            // Pmax and can add rows if iv holds several for the serial. The commented-out columns
            // are not selected; those attributes come from the second query instead.
            string sql = $@" 
            SELECT  a.workorder v_wo,a.ex_workorder v_ex_wo,a.packrule_string,
            a.jbox_status,a.ny_result,
            f.product_code v_product_code,
            a.power_grade v_power_grade,
            a.current_grade v_current_grade,
            f.mod_color v_mod_color,
            a.final_grade v_final_grade,
            f.sale_order v_sale_order,
            k.pmax v_Pmax
            --b.supplier_code v_glass_supplier,
            --c.attr_valuecode v_glass_thickness,
            --e.attr_valuecode v_frame_thickness,
            --h.attr_valuecode v_jbox_wirelength,
            --j.attr_valuecode v_cell_color,
            --j.part_nbr cell_part_nbr,j.lot_nbr cell_lot_nbr,cellsize.attr_valuecode v_cell_size,type.attr_valuecode v_cell_type,z.attr_valuecode v_cell_plate,
            --bkattr.attr_valuecode v_bksheet_moduletype,i.supplier_code v_cell_supplier,bk.supplier_code v_bk_supplier,cellgrade.attr_valuecode v_cell_grade
            FROM assembly_status a
            --left join dbo.trace_componnet_lot b on a.serial_nbr=b.serial_nbr and b.part_type = 'GLASS'
            --left join dbo.config_mat_attr c on c.part_nbr=b.part_nbr and c.attr_code='glass_thickness'
            --left join dbo.trace_componnet_lot d on a.serial_nbr=d.serial_nbr and d.part_type = 'LFRAME'
            --left join dbo.config_mat_attr e on d.part_nbr = e.part_nbr and e.attr_code='frame_thickness'
            inner join wo_mfg f on f.workorder = a.ex_workorder
            --left join dbo.trace_componnet_lot g on a.serial_nbr=g.serial_nbr and g.part_type = 'JBOX'
            --left join dbo.config_mat_attr h on h.part_nbr = g.part_nbr and h.attr_code='jbox_wirelength'
            --left join dbo.trace_componnet_lot i on a.serial_nbr=i.serial_nbr and i.part_type = 'CELL'
            --left join dbo.config_mat_cell_attr j on i.part_nbr = j.part_nbr and j.lot_nbr = i.lot_nbr and j.attr_code='cell_color'
            --left join dbo.config_mat_cell_attr cellsize on i.part_nbr = cellsize.part_nbr and cellsize.lot_nbr = i.lot_nbr and cellsize.attr_code='cell_size'
            --left join dbo.config_mat_cell_attr type on i.part_nbr = type.part_nbr and type.lot_nbr = i.lot_nbr and type.attr_code='cell_type'
            --left join dbo.config_mat_cell_attr z on i.part_nbr = z.part_nbr and z.lot_nbr = i.lot_nbr and z.attr_code='cell_screenprintingplate'
            --left join dbo.config_mat_cell_attr cellgrade on i.part_nbr = z.part_nbr and z.lot_nbr = i.lot_nbr and z.attr_code='cell_grade'
            --left join dbo.trace_componnet_lot bk on a.serial_nbr=bk.serial_nbr and bk.part_type = 'BKSHEET'
            --left join dbo.config_mat_attr bkattr on bk.part_nbr = bkattr.part_nbr and bkattr.attr_code='bksheet_moduletype'
            left join mes_level2_iface.dbo.iv k on a.serial_nbr =k.serial_nbr
            where a.serial_nbr='{SqlText(v_serial)}'"; //获取组件信息
            // The repository hands back dynamic rows, which are mapped onto SerialInfoMode; only
            // the first row is used, so extra rows from the iv join are ignored.
            List<object> objsbase = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            List<SerialInfoMode> listbase = new BaseService<SerialInfoMode>().ConvertDynamicToDto(objsbase);
            var infodt = listbase.FirstOrDefault();
            // No assembly row: result.data stays null and PackNum is not set.
            if (infodt == null)
            {
                result.ErrorMsg = Lang.KH2(1, "序列号【{0}】组件信息不存在", v_serial);
                return result;
            }

            #region 电池信息查询
            // The innermost select lists each traced component lot of the serial with its material
            // attributes and, for CELL parts only, its cell-lot attributes. The CASE layer spreads
            // each wanted attribute into its own column, and MAX without GROUP BY collapses
            // everything into exactly one row. Where several lots supply the same column, the
            // greatest non-null value wins, e.g. two cell lots coloured 'A' and 'B' give 'B'. A
            // serial with no components still yields one row of nulls.
            string sql1 = $@"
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
                        where a.serial_nbr = '{SqlText(v_serial)}'
                    ) c
                    left join config_mat_attr a on a.part_type = c.part_type and a.part_nbr = c.part_nbr
                    left join config_mat_cell_attr ca on c.part_type = 'CELL' and ca.part_nbr = c.part_nbr and ca.lot_nbr = c.lot_nbr
                ) x
            ) x"; //获取电池信息
            // Mapped the same way as the first query; the single aggregate row becomes infodtcell.
            List<object> objscell = _assemblyStatusRepository.GetAssemblyStatusBySql(sql1);
            List<SerialInfoMode> listcell = new BaseService<SerialInfoMode>().ConvertDynamicToDto(objscell);
            var infodtcell = listcell.FirstOrDefault();
            #endregion

            // Copies the aggregated component attributes onto infodt so every later check reads
            // from one object; the first query leaves these fields unset.
            infodt.v_cell_color = infodtcell.v_cell_color;
            infodt.v_cell_size = infodtcell.v_cell_size;
            infodt.v_cell_type = infodtcell.v_cell_type;
            infodt.v_cell_plate = infodtcell.v_cell_plate;
            infodt.v_cell_grade = infodtcell.v_cell_grade;
            infodt.v_cell_supplier = infodtcell.v_cell_supplier;
            infodt.v_glass_supplier = infodtcell.v_glass_supplier;
            infodt.v_glass_thickness = infodtcell.v_glass_thickness;
            infodt.v_bk_supplier = infodtcell.v_bk_supplier;
            infodt.v_bksheet_moduletype = infodtcell.v_bksheet_moduletype;
            infodt.v_frame_thickness = infodtcell.v_frame_thickness;
            infodt.v_jbox_wirelength = infodtcell.v_jbox_wirelength;

            // Accumulates the "@"-separated description; it stays empty unless the "N" branch
            // appends to it or the "Y" branch replaces it.
            string packrule_string = string.Empty;
            // Configuration is looked up by workstation, and only the first entry returned is
            // used.
            var packrule = _configPackRuleRepository.GetList(v_wks).FirstOrDefault(); //获取机台工单的包装条件
            if (packrule == null)
            {
                result.ErrorMsg = Lang.KH2(130231, "机台【{0}】包装条件未获取到", v_wks);
                return result;
            }
            // PackNum is filled before any other check, so it is returned even when a later check
            // fails.
            result.PackNum = packrule.pack_qty;

            // Only replaced inside the IsWoFrist branch; otherwise unused.
            Checkrule rule = new Checkrule();
            // With IsWoFrist set to 1, the WoPackCondition row for the module's ex_workorder
            // supplies twelve check flags that overwrite the workstation's values. The JBox-status
            // and withstand checks in this branch run before pallet_flag is examined, so they
            // apply to "Y" as well as "N".
            if (packrule.IsWoFrist == 1)
            {
                
                // Columns are aliased to the Checkrule property names so the query maps straight
                // onto that type.
                string sqlrule = $@"SELECT workorder, [CheckProduct] check_product, [CheckColor] check_color, [CheckJboxWireLength] check_jbox_wirelength,[CheckPower] check_power, [CheckCurrent] check_current, [CheckGrade] check_grade, [CheckSo] check_so, [CheckCellColor] check_cell_color,[CheckWo] check_wo, [CheckGlassSupplier] check_glass_supplier, [CheckFrameThickness] check_frame_thickness,[CheckGlassThickness] check_glass_thickness,CheckNyResult,CheckJBoxStatus from WoPackCondition where workorder ='{SqlText(infodt.v_ex_wo)}' ";
                rule = _woPackConditionRepository.Query<Checkrule>(sqlrule).FirstOrDefault();
                if (rule == null)
                {
                    // With no work-order row, power, current, grade, work order, product and sale
                    // order default to "Y". The other flags stay null, and because every later
                    // test is == "Y", they count as off.
                    rule = new Checkrule()
                    {
                        check_power = "Y",
                        check_current = "Y",
                        check_grade = "Y",
                        check_wo = "Y",
                        check_product = "Y",
                        check_so = "Y"
                    };
                }

                // These two flags are read only from the work-order condition; they test the
                // jbox_status and ny_result columns loaded by the first query, not the level-2
                // tables queried later.
                bool CheckIsNyResult = rule.CheckNyResult == "Y" ? true : false;           // 是否检查耐压状态
                if (rule.CheckJBoxStatus == "Y" && string.IsNullOrEmpty(infodt.jbox_status)) // 是否检查线盒数据采集
                {
                    result.ErrorMsg = Lang.KH2(130229, "序列号【{0}】接线盒图片数据不存在", v_serial);
                    return result;
                }
                if (CheckIsNyResult && string.IsNullOrEmpty(infodt.ny_result)) // 是否检查耐压状态
                {
                    result.ErrorMsg = Lang.KH2(130230, "序列号【{0}】耐压数据不存在", v_serial);
                    return result;
                }
                // Only these twelve flags are replaced; cell size/type/plate/grade/supplier,
                // backsheet, picture, withstand, three-code and demotion flags keep the
                // workstation's settings.
                packrule.check_product = rule.check_product;
                packrule.check_color = rule.check_color;
                packrule.check_jbox_wirelength = rule.check_jbox_wirelength;
                packrule.check_power = rule.check_power;
                packrule.check_current = rule.check_current;
                packrule.check_grade = rule.check_grade;
                packrule.check_so = rule.check_so;
                packrule.check_cell_color = rule.check_cell_color;
                packrule.check_wo = rule.check_wo;
                packrule.check_glass_supplier = rule.check_glass_supplier;
                packrule.check_frame_thickness = rule.check_frame_thickness;
                packrule.check_glass_thickness = rule.check_glass_thickness;
            }
            // Full check path, used when the module is not yet on a generated pallet.
            if (pallet_flag == ("N"))
            {
                if (packrule == null)
                {
                    result.ErrorMsg = Lang.KH2(20947, "包装条件未设置，请检查!!!");
                    return result;
                }
                // Only checks that a JXH row exists in the el table for the serial; the returned
                // grade is not compared.
                if (packrule.check_jboxpic.Equals("Y"))  //接线盒图片扫描
                {
                    string jxhsql = "select top 1 el_grade as jbox_status from mes_level2_iface.dbo.el where serial_nbr = '" + SqlText(v_serial) + "' and process_code = 'JXH'";
                    if (_assemblyStatusRepository.Query<SerialInfoMode>(jxhsql).FirstOrDefault().IsNull())
                    {
                        result.ErrorMsg = Lang.KH2(130229, "序列号【{0}】接线盒图片数据不存在", v_serial);
                        return result;
                    }
                }
                // Same existence-only test for a PIV row; the error text differs but reuses the
                // JBox message code.
                if (packrule.check_ivpic.Equals("Y"))  //IV图片扫描
                {
                    string ivsql = "select top 1 el_grade as piv_status from mes_level2_iface.dbo.el where serial_nbr = '" + SqlText(v_serial) + "' and process_code = 'PIV'";
                    if (_assemblyStatusRepository.Query<SerialInfoMode>(ivsql).FirstOrDefault().IsNull())
                    {
                        result.ErrorMsg = Lang.KH2(130229, "序列号【{0}】IV图片数据不存在", v_serial);
                        return result;
                    }
                }
                // Takes the newest PVM_Data result by modify_time and falls back to YD9860_Data by
                // create_time only when PVM_Data has no row at all. A failing PVM_Data row does
                // not trigger the fallback.
                if (packrule.check_ny.Equals("Y")) //耐压数据
                {
                    string nysql = "select top 1 result as ny_result from mes_level2_iface.dbo.PVM_Data where barcode = '" + SqlText(v_serial) + "' order by modify_time desc";
                    var pvm = _assemblyStatusRepository.Query<PackCheckData>(nysql).FirstOrDefault();
                    if (pvm.IsNull())
                    {
                        nysql = "select top 1 result as ny_result from mes_level2_iface.dbo.YD9860_Data where barcode = '" + SqlText(v_serial) + "' order by create_time desc";
                        pvm = _assemblyStatusRepository.Query<PackCheckData>(nysql).FirstOrDefault();
                        if (pvm.IsNull())
                        {
                            result.ErrorMsg = Lang.KH2(1, "序列号【{0}】耐压数据不存在", v_serial);
                            return result;
                        }
                    }
                    // Accepted results are exactly "PASS" or "合格"; any other text, including a
                    // different case, fails.
                    if (pvm.ny_result != "PASS" && pvm.ny_result != "合格")
                    {
                        result.ErrorMsg = Lang.KH2(1, "序列号【{0}】耐压数据不合格", v_serial);
                        return result;
                    }
                }
                // Takes the newest three-code log entry by create_date; only "OK" or "success"
                // pass.
                if (packrule.check_sm.Equals("Y")) //三码验证
                {
                    string smsql = "select top 1 result as sm_result from mes_main.dbo.wks_SerialSecurityCode_Log where serial_nbr = '" + SqlText(v_serial) + "' order by create_date desc";
                    var data = _assemblyStatusRepository.Query<PackCheckData>(smsql).FirstOrDefault();
                    if (data.IsNull())
                    {
                        result.ErrorMsg = Lang.KH2(1, "序列号【{0}】三码验证数据不存在", v_serial);
                        return result;
                    }
                    if (data.sm_result != "OK" && data.sm_result != "success")
                    {
                        result.ErrorMsg = Lang.KH2(1, "序列号【{0}】三码验证数据不合格", v_serial);
                        return result;
                    }
                }
                // The product segment is assigned rather than appended, so it starts the string.
                // Product, work order and power grade are appended without an emptiness test.
                // Example: product P1, work order W1, grade 400 gives "产品Code:P1@工单号:W1@功率档:400";
                // if the product check is off, the string begins with "@".
                if (packrule.check_product == "Y")
                {
                    packrule_string = "产品Code:"+ infodt.v_product_code;
                }
                if (packrule.check_wo == "Y")
                {
                    packrule_string = packrule_string + "@工单号:" + infodt.v_ex_wo;
                }
                if (packrule.check_power == "Y")
                {
                    packrule_string = packrule_string + "@功率档:" + infodt.v_power_grade; 
                }
                // Demotion check: needs the module's Pmax plus MinPower, MaxPower and PowerGrade
                // configured, all of which must parse as decimals. Both sides are rounded to four
                // places and tested in the half-open range [MinPower, MaxPower).
                if (packrule.check_isDemotion_module == "Y")
                {
                        if (string.IsNullOrEmpty(infodt.v_Pmax))
                        {
                            result.ErrorMsg = Lang.KH2(20948, "未找到组件功率,请检查!!!");
                            return result;
                        }
                        if (string.IsNullOrEmpty(packrule.MinPower) ||
                            string.IsNullOrEmpty(packrule.MaxPower) ||
                            string.IsNullOrEmpty(packrule.PowerGrade))
                        {
                            result.ErrorMsg = Lang.KH2(131580, "降档范围未正确设置,请检查!!!");
                            return result;
                        }
                        string PowerGrade = string.Empty;
                        // Example: MinPower 400, MaxPower 405. Pmax 402.5 falls inside and takes
                        // the configured grade; Pmax 405 is outside and is rejected.
                        if (Math.Round(Convert.ToDecimal(infodt.v_Pmax), 4) >= Math.Round(Convert.ToDecimal(packrule.MinPower), 4) &&
                        Math.Round(Convert.ToDecimal(infodt.v_Pmax), 4) < Math.Round(Convert.ToDecimal(packrule.MaxPower), 4))
                        {
                            PowerGrade = packrule.PowerGrade;
                            // The new grade is written to the database immediately; a later
                            // failing check in this method returns an error without undoing it.
                            // The closing query reads power_grade again, so it sees the new value.
                            string sqlpower = $@"update mes_main.dbo.assembly_status set power_grade = '{SqlText(PowerGrade)}' where serial_nbr='" + SqlText(v_serial) + "' ";
                            if (_assemblyStatusRepository.ExecuteSql(sqlpower) < 1)
                            {
                                result.ErrorMsg = Lang.KH2(20949, "更新生码表失败");
                                return result;
                            }
                        }
                        else
                        {
                            result.ErrorMsg = Lang.KH2(131581, "组件不在降档范围内!!!");
                            return result;
                        }
                    // Appends the configured grade and range, e.g. "@功率档G1!!:400~405"; the earlier
                    // power segment still carries the grade read before the update.
                    packrule_string = packrule_string + $@"@功率档{packrule.PowerGrade}!!:{packrule.MinPower}~{packrule.MaxPower}";
                }
                // From here each check follows one pattern: a missing value sets ErrorMsg and
                // returns, otherwise "@label:value" is appended.
                if (packrule.check_current == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_current_grade))
                    {
                        result.ErrorMsg = Lang.KH2(20950, "找不到电流档，请检查!!!");
                        return result;
                    }
                    packrule_string = packrule_string + "@电流档:" + infodt.v_current_grade;
                }
                if (packrule.check_color == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_mod_color))
                    {
                        result.ErrorMsg = Lang.KH2(131582, "找不到组件颜色，请检查!!!");
                        return result;
                    }
                    // The colour segment is appended before the blacklist test, but a blacklisted
                    // colour returns before the string is used.
                    packrule_string = packrule_string + "@组件颜色：" + infodt.v_mod_color;
                    // Blacklist rows for the work order with Gear 'color' and Type
                    // 'BlackListPacket' hold comma-separated values.
                    string sqlcolor = $@"select fixedpackString from mes_main.[dbo].[NormalGear] where WorkOrder='{SqlText(infodt.v_ex_wo)}' and Gear ='color' and  Type='BlackListPacket' ";
                    foreach (dynamic item in _packPalletsRepository.GetBySQL(sqlcolor))
                    {
                        // Each entry is trimmed and compared exactly, so "Red, Blue" rejects a
                        // module coloured "Blue" but not "blue".
                        List<string> list_color = ((string)item.fixedpackString).Split(',').ToList();
                        if (list_color.FindAll(s => s.Trim() == infodt.v_mod_color).Count > 0)
                        {
                            result.ErrorMsg = Lang.KH2(132448, "组件【{0}】无法包装，工单号：【{1}】已在工单设定中添加最终等级黑名单：【{2}】", v_serial, infodt.v_ex_wo, infodt.v_mod_color);
                            return result;
                        }
                    }
                }
                if (packrule.check_grade == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_final_grade))
                    {
                        result.ErrorMsg = Lang.KH2(20951, "找不到组件等级，请检查!!!");
                        return result;
                    }
                    packrule_string = packrule_string + "@组件等级：" + infodt.v_final_grade;
                    // Same blacklist lookup as colour, but with Gear 'finalgrade' and matched
                    // against the module's final grade.
                    string sqlgrade = $@"select fixedpackString from mes_main.[dbo].[NormalGear] where WorkOrder='{SqlText(infodt.v_ex_wo)}' and Gear ='finalgrade' and  Type='BlackListPacket' ";
                    foreach (dynamic item in _packPalletsRepository.GetBySQL(sqlgrade))
                    {
                        List<string> list_finalgrade = ((string)(item.fixedpackString)).Split(',').ToList();
                        if (list_finalgrade.FindAll(s => s.Trim() == infodt.v_final_grade).Count > 0)
                        {
                            result.ErrorMsg = Lang.KH2(132448, "组件【{0}】无法包装，工单号：【{1}】已在工单设定中添加最终等级黑名单：【{2}】", v_serial, infodt.v_ex_wo, infodt.v_final_grade);
                            return result;
                        }
                    }
                }
                if (packrule.check_so == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_sale_order))
                    {
                        result.ErrorMsg = Lang.KH2(131585, "找不到订单号，请检查!!!");
                        return result;
                    }
                    packrule_string = packrule_string + "@订单号:" + infodt.v_sale_order;
                }
                // Glass, frame, junction-box and cell values below come from the aggregated
                // component query, so they depend on traced lots and material attributes.
                if (packrule.check_glass_supplier == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_glass_supplier))
                    {
                        result.ErrorMsg = Lang.KH2(131586, "找不到玻璃厂家，请检查!!!");
                        return result;
                    }
                    packrule_string = packrule_string + "@玻璃厂家:" + infodt.v_glass_supplier;
                }
                if (packrule.check_glass_thickness == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_glass_thickness))
                    {
                        result.ErrorMsg = Lang.KH2(131587, "找不到玻璃厚度，请检查");
                        return result;
                    }
                    packrule_string = packrule_string + "@玻璃厚度:" + infodt.v_glass_thickness;
                }
                if (packrule.check_frame_thickness == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_frame_thickness))
                    {
                        result.ErrorMsg = Lang.KH2(131588, "找不到型材厚度，请检查!");
                        return result;
                    }
                    packrule_string = packrule_string + "@型材厚度:" + infodt.v_frame_thickness;
                }
                if (packrule.check_jbox_wirelength == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_jbox_wirelength))
                    {
                        result.ErrorMsg = Lang.KH2(131589, "找不到线盒长度，请检查!");
                        return result;
                    }
                    packrule_string = packrule_string + "@线盒长度:" + infodt.v_jbox_wirelength;
                }
                if (packrule.check_cell_color == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_color))
                    {
                        result.ErrorMsg = Lang.KH2(131590, "找不到电池颜色，请检查!");
                        return result;
                    }
                    packrule_string = packrule_string + "@电池颜色:" + infodt.v_cell_color;
                }
                // The cell and backsheet checks from here on set fixed Chinese text as ErrorMsg
                // instead of a message from Lang.KH2.
                if (packrule.check_cell_size == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_size))
                    {
                        result.ErrorMsg = @"找不到电池规格，请检查子批属性";
                        return result;
                    }
                    packrule_string = packrule_string + "@电池尺寸:" + infodt.v_cell_size;
                }
                if (packrule.check_cell_type == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_type))
                    {
                        result.ErrorMsg = @"找不到电池类型，请检查子批属性";
                        return result;
                    }
                    packrule_string = packrule_string + "@电池类型:" + infodt.v_cell_type;
                }
                if (packrule.check_cell_screenprintingplate == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_plate))
                    {
                        result.ErrorMsg = @"找不到电池网版，请检查子批属性";
                        return result;
                    }
                    packrule_string = packrule_string + "@电池网版:" + infodt.v_cell_plate;
                }
                if (packrule.check_cell_grade == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_grade))
                    {
                        result.ErrorMsg = @"找不到电池等级，请检查子批属性";
                        return result;
                    }
                    packrule_string = packrule_string + "@电池等级:" + infodt.v_cell_grade;
                }
                if (packrule.check_cell_supplier == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_cell_supplier))
                    {
                        result.ErrorMsg = @"找不到电池厂家，请检查子批";
                        return result;
                    }
                    packrule_string = packrule_string + "@电池厂家:" + infodt.v_cell_supplier;
                }
                if (packrule.check_bksheet_moduletype == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_bksheet_moduletype))
                    {
                        result.ErrorMsg = @"找不到背板型号，请检查子批属性";
                        return result;
                    }
                    packrule_string = packrule_string + "@背板型号:" + infodt.v_bksheet_moduletype;
                }
                // Backsheet supplier is the supplier_code of the BKSHEET lot, largest value when
                // several exist.
                if (packrule.check_bksheet_supplier == "Y")
                {
                    if (string.IsNullOrEmpty(infodt.v_bk_supplier))
                    {
                        result.ErrorMsg = @"找不到背板厂家，请检查子批";
                        return result;
                    }
                    packrule_string = packrule_string + "@背板厂家:" + infodt.v_bk_supplier;
                }
            }
            // The stored packrule_string from assembly_status is reused as is, so none of the "N"
            // branch checks or segment building apply.
            if (pallet_flag == ("Y")) //已生成托盘，不需按工单抬头条件判定规则
            {
                packrule_string = infodt.packrule_string;
            }

            // Guarantees a non-empty value: a null stored string, no enabled segment checks, or an
            // unrecognised pallet_flag all end up as "@".
            if (string.IsNullOrEmpty(packrule_string))
            {
                packrule_string = "@";
            }

            // Final lookup for the returned module. grade_code and power_code fall back to the
            // work order's product_code when no alternate code matches. The power code is chosen
            // by Pmax within [lower_power, upper_power). packrule_string is spliced in as a
            // constant column so the caller gets it inside data.
            string sql2 = $@"	select a.serial_nbr,a.pallet_nbr,a.workorder,a.ex_workorder,h.product_code,
	            	a.exterior_grade,a.el_grade,a.final_grade,
	            	c.attr_valuecode cell_color_id,c.attr_value cell_color_value,
	            	d.attr_valuecode crys_type_id,d.attr_value crys_type_value,
	            	ISNULL(e.product_code_alt,h.product_code) grade_code,
	            	f.pmax,f.ipm,f.isc,ISNULL(g.product_code_alt,h.product_code) power_code,
	            	a.power_grade,a.current_grade,h.mod_color,j.pallet_status,j.wks_id,'' as material_code,
	            	'{SqlText(packrule_string)}' packrule_string
	            from assembly_status a
	            left join assembly_basis b on a.serial_nbr=b.serial_nbr
	            left join pack_pallets j on a.pallet_nbr = j.pallet_nbr
	            left join dbo.config_mat_cell_attr c on c.part_nbr = b.cell_part_nbr and c.lot_nbr = b.cell_lot_nbr and c.attr_code='cell_color'
	            left join dbo.config_mat_cell_attr d on d.part_nbr = b.cell_part_nbr and d.lot_nbr = b.cell_lot_nbr and d.attr_code='crys_type'
	            left join config_wo_grdcode e on a.ex_workorder=e.workorder and a.final_grade=e.final_grade
	            left join mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr
	            left join config_wo_pwrcode g on a.ex_workorder=g.workorder and f.pmax>=g.lower_power and f.pmax<g.upper_power
	            left join wo_mfg h on h.workorder=a.ex_workorder
	            where a.serial_nbr = '{SqlText(v_serial)}'";
            // Only the first mapped row becomes result.data; if none comes back, data is null and
            // ErrorMsg stays empty.
            List<object> objs = _assemblyStatusRepository.GetAssemblyStatusBySql(sql2);
            List<AssemblyInfo> list = new BaseService<AssemblyInfo>().ConvertDynamicToDto(objs);
            result.data = list.FirstOrDefault();

            return result;
        }
    }
}
