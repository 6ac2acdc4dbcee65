/*
 * Assigns modules to pallets and builds the text for pallet labels. IsNeedCreatePlate looks for an
 * open pallet, first by exact rule and then through the work order's mixed-grade list, and returns
 * an empty string when there is none. CreatPallet takes the next sequence number for a prefix and
 * suffix pair, saves it and inserts an empty pallet. CURD_PackPallets places one module on a
 * pallet, sets the pallet count, seals the pallet when the target is reached and writes a trace
 * visit. The print methods pick a label procedure by Config.Profile and the customer, read one
 * cell from its result and may add customer, grade and work order text. Raw SQL is built by string
 * concatenation, with each text value passed through EscapeSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Enum;
using Apewer;
using Apewer.Source;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using System.Data;
using Newtonsoft.Json.Linq;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using Newtonsoft.Json;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Entity.Dravafen;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// 服务接口实现
    /// </summary>
    public partial class ContractPackService : IContractPackService
    {

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal. A null
        /// input returns null, which string concatenation turns into an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 转换封托规则模型
        /// </summary>
        /// <param name="inp"></param>
        /// <returns></returns>
        private config_pack_rule ChangeClass(WoPackCondition inp)
        {
            // Copies each check flag one to one from the view model into a new rule entity. The
            // entity's other fields keep their defaults.
            config_pack_rule pack_Condition = new config_pack_rule();
            pack_Condition.check_cell_color = inp.CheckCellColor;
            pack_Condition.check_product = inp.CheckProduct;
            pack_Condition.check_wo = inp.CheckWo;
            pack_Condition.check_power = inp.CheckPower;
            pack_Condition.check_current = inp.CheckCurrent;
            pack_Condition.check_color = inp.CheckColor;
            pack_Condition.check_grade = inp.CheckGrade;
            pack_Condition.check_glass_supplier = inp.CheckGlassSupplier;
            pack_Condition.check_glass_thickness = inp.CheckGlassThickness;
            pack_Condition.check_frame_thickness = inp.CheckFrameThickness;
            pack_Condition.check_jbox_wirelength = inp.CheckJboxWireLength;
            pack_Condition.check_cell_color = inp.CheckCellColor;
            return pack_Condition;
        }


        /// <summary>
        /// Returns the number of the pallet the module should go on, or an empty string when no
        /// usable open pallet exists.
        /// </summary>
        public string IsNeedCreatePlate(string packrulestring, string wks_id, string workorder, string serialNo)
        {
            string str;
            var tempPackRule = "";
            // A rule with '|' is a mixed-pack rule. The split form is kept for later, and the form
            // without bars is used for the exact lookup. Example: "A|G1|B" is looked up as "AG1B"
            // and later split into "A", "G1" and "B".
            if (packrulestring.IndexOf('|') > -1)  //如果规则包含|则保存规则
            {
                tempPackRule = packrulestring;
                packrulestring = packrulestring.Replace("|", "");  //再去除判断托盘号是否存在
            }
            // The exact match needs an open (packing) pallet on the same workstation with the same
            // rule string. Unlike the mixed path, it does not check the fill count.
            var plist = _packPalletsRepository.QueryList(s => s.pallet_status == (byte)PalletStatusEnum.正在包装 && s.wks_id == wks_id && s.packrule_string == packrulestring);
            if (plist.Count > 0)
            {
                return plist.FirstOrDefault().pallet_nbr;
            }
            else
            {
                // tempPackRule stays empty for rules without '|', so only mixed-pack rules reach
                // this branch.
                if (tempPackRule.IndexOf('|') > -1)  //如果规则包含|则混包处理
                {

                    var arr = tempPackRule.Split('|');
                    // Only three-part rules are handled, and the middle part is the grade that
                    // gets swapped.
                    if (arr.Length == 3)
                    {
                        var sql = "select fixedpackString from mes_main.[dbo].[NormalGear] " +
                                    "where WorkOrder='" + EscapeSql(workorder) + "' and Gear ='finalgrade' " +
                                     "and fixedpackString like '%" + EscapeSql(arr[1]) + "%' ";

                        var result = _packPalletsRepository.GetBySQL(sql);
                        foreach (var item in result)
                        {
                            // fixedpackString is read dynamically and treated as a comma-separated
                            // list of grades that may share pallets.
                            string gradestr = ((dynamic)item).fixedpackString;
                            str = gradestr;
                            var package = str.Split(',').ToList();

                            List<string> li = package.FindAll(s => s == arr[1]);
                            if (li?.Count() > 0)
                            {
                                // Tries every grade in list order, the requested grade included.
                                // Example: rule "P|G1|S" with list "G1,G2" tries "PG1S" first and
                                // then "PG2S". The first open pallet that is not full wins.
                                foreach (var grade in package)
                                {
                                    string newrule = arr[0] + grade + arr[2];
                                    // A candidate must be open, on this workstation and below its
                                    // FullNumber capacity.
                                    pack_pallets openPallet = _packPalletsRepository.QuerySingle(it => it.packrule_string == newrule && it.pallet_status == (byte)PalletStatusEnum.正在包装 && it.wks_id == wks_id && it.pallet_qty < it.FullNumber);

                                    if (openPallet != null)
                                    {
                                        var sql5 = "INSERT INTO mes_main.[dbo].[HomeBoardLog]( [CreateTime], [Type], [Param], [Message]) "
                                          + "VALUES (GETDATE(), '包装混包记录', N'', N'组件号(" + EscapeSql(serialNo) + ")混包进托盘号("
                                          + EscapeSql(openPallet.pallet_nbr) + "),混包配置(" + EscapeSql(gradestr) + ")');";
                                        // If the log insert affects no row, the pallet is not
                                        // returned and the search moves on to the next grade.
                                        int ret = _packPalletsRepository.ExecuteSql(sql5);
                                        // A match writes a log row and returns the found pallet
                                        // number to the caller.
                                        if (ret >= 1)
                                        {
                                            return openPallet.pallet_nbr;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // An empty string means neither the exact lookup nor the mixed search found a pallet.
            return "";
        }

        /// <summary>
        /// Filters by pallet number only and returns the first match, or null when there is none.
        /// </summary>
        public pack_pallets GetPack_Pallets(string pallet_nbr, string wks_id)
        {
            var plist = _packPalletsRepository.QueryList(s => s.pallet_nbr == pallet_nbr);
            if (plist.Count > 0)
            {
                return plist.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Returns the raw rows of the work-order-level mixed-pack setting for this work order.
        /// </summary>
        public List<object> GetMixMessage(string workorder)
        {
            var sql = "select fixedpackString from mes_main.[dbo].[NormalGear] where WorkOrder='"
                    + EscapeSql(workorder) + "' and Gear ='workorder' and  Type='MixedPacketSetting'";
            return _packPalletsRepository.GetBySQL(sql);
        }

        public List<object> GetOrderInfo(string workerOrder)
        {
            // The left join and SUM give one row per work order. fgQty is the total pallet_qty
            // over all of its pallets, and it is NULL when no pallet exists. A missing sale_order
            // becomes ''.
            var sql = @"SELECT a.workorder,a.workorder_type,a.customer,a.target_qty,a.warnning_qty,a.workorder_ex,a.good_product_grade,
                  sum(e.pallet_qty) fgQty,isnull(a.sale_order,'') sale_order FROM wo_mfg a
                  left join pack_pallets e on a.workorder=e.workorder
                  where a.workorder='" + EscapeSql(workerOrder) + "' group by a.workorder,a.workorder_type,a.customer,a.target_qty,a.warnning_qty,a.workorder_ex,a.good_product_grade,a.sale_order";
            return _workOrderRepository.GetDataBysql(sql);
        }

        public string CURD_PackPallets(string serial_nbr, string pallet_nbr, string rule_string, int packNum, string container_nbr, string v_shift_type, string v_wks, string classTypeName, string userName, string workOrder, string otheruser)
        {
            // packSeq is the module's position on the pallet and becomes the pallet's new
            // quantity. Example: 4 modules already on the pallet give seq 5. A module already on
            // this pallet is counted too.
            int packSeq = _assemblyStatusRepository.QueryList(s => s.pallet_nbr == pallet_nbr).Count + 1;
            // 更新组件表托盘数据
            var sql1 = "update assembly_status set pallet_nbr='" + EscapeSql(pallet_nbr) + "', " +
                "pack_date=getdate(), packrule_string='" + EscapeSql(rule_string) + "', " +
                "pack_seq=" + packSeq.ToString() +
                " where serial_nbr='" + EscapeSql(serial_nbr) + "'";
            // Exactly one row must change. An unknown serial (0 rows) returns the message with the
            // SQL. Each later step also returns as soon as it fails, and updates already run stay
            // in place.
            if (_assemblyStatusRepository.ExecuteSql(sql1) != 1)
            {
                return Lang.KH2(131551, "更新组件表托盘数据失败,执行错误sql:【{0}】", sql1);
            }
            //更新托盘表
            var sql2 = "update pack_pallets set pallet_qty=" + packSeq.ToString()
            + ", packrule_string = '" + EscapeSql(rule_string) + "' "
            + "where pallet_nbr = '" + EscapeSql(pallet_nbr) + "' ";
            // pallet_qty is overwritten with packSeq rather than incremented, so it follows the
            // assembly_status count.
            if (_packPalletsRepository.ExecuteSql(sql2) != 1)
            {
                return Lang.KH2(131552, "更新托盘表失败,执行错误sql:【{0}】", sql2);
            }
            //封托
            if (packSeq == packNum)
            {
                // Sealing happens only when packSeq equals packNum exactly. Example: with packNum
                // 30, the 30th module sets status 1, the container number and end_time.
                var sql3 = "update pack_pallets set pallet_status=1, container_nbr='"
                    + EscapeSql(container_nbr) + "', end_time=getdate() where pallet_nbr='"
                    + EscapeSql(pallet_nbr) + "'";
                if (_packPalletsRepository.ExecuteSql(sql3) != 1)
                {
                    return Lang.KH2(131553, "封托失败");
                }
            }
            // trace

            var tshiftTime = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
            // Records the packing visit with type "P" and process "P100". Convert.ToByte throws on
            // a shift type that is not numeric, after the pallet updates have already been run.
            var ret = _traceWorkstationVisitRepository.AddSingleBool(new trace_workstation_visit
            {
                serial_nbr = serial_nbr,
                schedule_nbr = workOrder,
                wks_id = v_wks,
                wks_visit_date = DateTime.Now,
                visit_type = "P",
                shift_type = Convert.ToByte(v_shift_type),
                Operator = userName,
                other_user = otheruser,
                ClassTime = tshiftTime,
                ProcessCode = "P100",
                ClassTypeName = classTypeName
            });
            if (!ret)
            {
                return Lang.KH2(130145, "组件【{0}】过站记录插入失败", serial_nbr);
            }
            // An empty string is the success result, and any other value is an error message.
            return "";
        }

        /// <summary>
        /// Builds label text for a pallet. The stored procedure depends on the profile and, for one
        /// profile, on whether the work order's customer contains a set marker. A missing pallet or
        /// work order gives a null customer, which is treated as "" and so takes the Oem procedure.
        /// </summary>
        public string GetPrintData(string PalletNbr)
        {
            DataTable dt = new DataTable();
            string printdata;
            string printText;
            if (Config.Profile == "telnorio")
            {
                string customer = "";
                //获取托盘信息
                var palletdata = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == PalletNbr);
                if (palletdata != null)
                {
                    //获取工单信息
                    customer = _workOrderRepository.QuerySingle(x => x.workorder == palletdata.workorder)?.customer;
                }
                //按客户进行组盘调用
                if ((customer ?? "").Contains("BRILALOR"))
                {
                    dt = _assemblyStatusRepository.ExecSpMarkLabelJy(PalletNbr).Table;
                }
                else
                {
                    dt = _assemblyStatusRepository.ExecSpMarkLabelOem(PalletNbr).Table;
                }
            }
            else
            {
                dt = _assemblyStatusRepository.ExecSpMarkLabelOem(PalletNbr).Table;
            }

            // The label text is read from cell (0,0) of the procedure's result, and a null read
            // becomes an empty string.
            printdata = new Apewer.Source.Query(dt).Text(0, 0);

            if (printdata == null) { printdata = ""; }
            // A result holding the not-sealed marker is replaced entirely by the localized
            // not-sealed message.
            if (printdata.IndexOf("未封箱") >= 0)
            {
                printdata = Lang.KH2(131395, "此托盘号尚未封箱");
            }
            printText = printdata;
            dt.Dispose();
            // For this profile, customer description, grade and work order are appended with a
            // trailing comma. Example: "X" becomes "XCust,G1,WO1,".
            if (Config.Profile == "nortalia")
            {
                var customerGradeWo = string.Join(',', GetCustomerGradeWoByPalletNbr(PalletNbr));
                printText = printText + customerGradeWo + ",";
            }
            return printText;
        }

        /// <summary>
        /// Produces the extra pallet record only when the service says the pallet needs one, and
        /// returns its QR text. Otherwise it returns "". The service is disposed by the using block
        /// on every path.
        /// </summary>
        public string AddPackPalletZY(string PalletNbr)
        {
            using (DravafenService longiserv = new DravafenService())
            {
                //判断标签是否需要冗余记录
                if (longiserv.PalletRequired(PalletNbr))
                {
                    Logger.Write("隆基订单-记录托盘信息", PalletNbr, "start");
                    // The pallet must exist, because its product_code and workorder are read right
                    // after with no null check.
                    var palletdata = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == PalletNbr);
                    Logger.Write("隆基订单-记录托盘信息", PalletNbr, "获取托盘数据完成");
                    var productinfo = _cfgProductRepository.QuerySingle(x => x.product_code == palletdata.product_code);
                    Logger.Write("隆基订单-记录托盘信息", PalletNbr, "获取产品信息数据完成");
                    var workorderinfo = _woAttributeDataRepository.GetAttributeDataByWo(palletdata.workorder);
                    Logger.Write("隆基订单-记录托盘信息", PalletNbr, "获取工单属性数据完成");
                    DravafenPallet longipallet = longiserv.AddPallet(palletdata, productinfo, workorderinfo.ToArray());
                    Logger.Write("隆基订单-记录托盘信息", PalletNbr, "end");
                    if (!longipallet.IsNull())
                    {
                        return longipallet.qrcode_text;
                    }
                    return "";
                }
            }

            return "";
        }

        /// <summary>
        /// Same flow as GetPrintData, but the remark is passed to the label procedure, and the
        /// profile-specific suffix is appended the same way.
        /// </summary>
        public string GetPrintDataZero(string PalletNbr, string remark)
        {
            DataTable dt = new DataTable();
            string PrintData;
            var printText = "";
            if (Config.Profile == "telnorio")
            {
                var palletdata = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == PalletNbr);
                var customer = "";
                //获取托盘信息
                if (palletdata != null)
                {
                    //获取工单信息
                    customer = _workOrderRepository.QuerySingle(x => x.workorder == palletdata.workorder)?.customer;
                }
                //按客户进行组盘调用
                if ((customer ?? "").Contains("BRILALOR"))
                {
                    dt = _assemblyStatusRepository.ExecSpMarkLabelJy(PalletNbr).Table;
                }
                else
                {
                    // Outside the BRILALOR branch the remark-taking procedure is used, unlike
                    // GetPrintData. There is no not-sealed check here.
                    dt = _assemblyStatusRepository.ExecSpMarkLabelRemark(PalletNbr, remark).Table;
                }
            }
            else
            {
                dt = _assemblyStatusRepository.ExecSpMarkLabelRemark(PalletNbr, remark).Table;
            }


            // Cell (0,0) of the result is the label text, and null becomes "".
            PrintData = new Query(dt).Text(0, 0);
            if (PrintData == null) { PrintData = ""; }
            printText = PrintData;
            dt.Dispose();
            if (Config.Profile == "nortalia")
            {
                var customerGradeWo = string.Join(',', GetCustomerGradeWoByPalletNbr(PalletNbr));
                printText = printText + customerGradeWo + ",";
            }
            return printText;
        }

        /// <summary>
        /// The left join returns a row even when the product is missing, so family_code can be
        /// null. No matching pallet returns "".
        /// </summary>
        public string GetPrintProductData(string PalletNbr)
        {
            string sql = "select pro.family_code from mes_main.dbo.pack_pallets pall LEFT JOIN config_products pro on pall.product_code = pro.product_code where pall.pallet_nbr ='" + EscapeSql(PalletNbr) + "'";

            var result = _packPalletsRepository.GetBySQL(sql).ToList();
            if (result.Count == 0)
            {
                return "";
            }
            return ((dynamic)(result.FirstOrDefault()))?.family_code;
        }

        /// <summary>
        /// Returns a fixed order of customer description, final grade and work order. The print
        /// methods join it in that order. The pallet must exist because data is dereferenced.
        /// cust_desc is null when no work order or customer row matches.
        /// </summary>
        public List<string> GetCustomerGradeWoByPalletNbr(string palletNbr)
        {
            pack_pallets data = _packPalletsRepository.QuerySingle(t => t.pallet_nbr == palletNbr);
            string workorder = data.workorder;
            string cellFineGrade = data.final_grade;
            string sql1 = @"SELECT wm.workorder,c.cust_desc from mes_main.dbo.wo_mfg wm
                            left join mes_level4_iface.dbo.customers c on wm.customer=c.cust_id
                            where wm.workorder='" + EscapeSql(workorder) + "'";
            string cust_desc = ((dynamic)(_workOrderRepository.GetDataBysql(sql1).FirstOrDefault()))?.cust_desc;
            List<string> li = new List<string>();
            li.Add(cust_desc);
            li.Add(cellFineGrade);
            li.Add(workorder);
            return li;
        }

        /// <summary>
        /// Allocates a pallet number and inserts an empty pallet. On any failure ErrorMsg is set
        /// and palletNum stays unset.
        /// </summary>
        public NewPalletNum CreatPallet(NewPalletGet mode)
        {
            NewPalletNum np = new NewPalletNum();
            bool downshiftpackFlag = false;

            // The length difference counts removed "!!:" characters. A difference of 3 means
            // exactly one occurrence. Two occurrences give 6 and leave the flag false.
            if (mode.v_packrule_string.Length - mode.v_packrule_string.Replace("!!:", "").Length == 3)
            {
                downshiftpackFlag = true;
            }
            // Both the product and the work order must exist, because crys_type_id,
            // power_grade_group_id and mod_color are read from them with no null check.
            config_products cfgProduct = _cfgProductRepository.QueryList(s => s.product_code == mode.v_product_code).FirstOrDefault();
            wo_mfg wo = _workOrderRepository.QueryList(s => s.workorder == mode.v_workorder).FirstOrDefault();


            //组件相关信息
            var sql5 = @"SELECT  top 1 c.serial_nbr,isnull(f.frame_length_desc,'') jbox_type,'' as frame_length_desc
                 FROM  [mes_main].[dbo].[assembly_status] c
                  left join [mes_main].[dbo].[trace_componnet_lot] d1  on d1.serial_nbr =c.serial_nbr   and d1.part_type = 'JBOX'
                  left join [mes_main].[dbo].[config_mat_jbox] e on e.part_nbr = d1.part_nbr
                  left join [mes_main].[dbo].[trace_componnet_lot] d2 on d2.serial_nbr =c.serial_nbr  and d2.part_type = 'frame'
                  left join [mes_main].[dbo].[config_mat_frame] f on f.part_nbr = d2.part_nbr  where c.serial_nbr='" + EscapeSql(mode.v_serial) + "'";
            // Takes the module's top row. Its jbox_type is filled from the frame part's length
            // description, and frame_length_desc is a constant empty string, so the pallet stores
            // those values. The serial must exist, since packinfoMode is dereferenced.
            var items = _assemblyStatusRepository.GetAssemblyStatusBySql(sql5);
            PackInfoMode packinfoMode = new BaseService<PackInfoMode>().ConvertDynamicToDto(items).FirstOrDefault();


            string v_pre_suffix = mode.v_prefix_string + mode.v_suffix_string;
            // The counter is shared per prefix plus suffix, so different rules with the same pair
            // use one sequence.
            short? v_seq_nbr = _seqctrlPalletOemRepository.QueryList(s => s.pre_suffix == v_pre_suffix).FirstOrDefault()?.seq_nbr;
            // A missing counter gives null + 1 = null, so ?? picks 1. A stored 41 gives 42.
            v_seq_nbr = Convert.ToInt16(v_seq_nbr + 1 ?? 1);
            // A zero length turns the limit off. Example: length 3 and seq 1000 (4 digits) fail as
            // full.
            if ((v_seq_nbr.Value.ToString().Length > mode.v_seq_length) && (mode.v_seq_length != 0))
            {
                np.ErrorMsg = "包装流水号数量已满!!";
                return np;
            }
            // Example: prefix "PA", seq 42, length 5 and suffix "X" give "PA00042X". A length of 0
            // adds no padding.
            string v_pallet_nbr = mode.v_prefix_string + v_seq_nbr.Value.ToString().PadLeft(mode.v_seq_length, '0') + mode.v_suffix_string; // 单号
            //记录seq_ctrl_pallet_oem
            seq_ctrl_pallet_oem ct = new seq_ctrl_pallet_oem()
            {
                pre_suffix = v_pre_suffix,
                seq_nbr = v_seq_nbr.Value


            };
            // The counter is saved before the pallet insert, so a failed insert still uses up this
            // number.
            if (!_seqctrlPalletOemRepository.Saveable(ct))
            {
                np.ErrorMsg = "记录包装码记录表失败!!";
                return np;
            }
            //记录pack_pallets
            pack_pallets pkP = new pack_pallets();
            pkP.pallet_nbr = v_pallet_nbr;
            pkP.wks_id = mode.v_wks;
            // The pallet starts empty, and CURD_PackPallets later sets pallet_qty from the module
            // count.
            pkP.pallet_qty = 0;
            pkP.pack_date = DateTime.Now;
            pkP.product_code = mode.v_product_code;
            pkP.workorder = mode.v_workorder;
            pkP.mark_label = mode.v_mark_label;
            pkP.power_grade = Convert.ToInt16(mode.v_power_grade);
            pkP.final_grade = mode.v_final_grade;
            pkP.current_grade = mode.v_current_grade;
            pkP.cell_color = mode.v_cell_color;
            pkP.FullNumber = mode.FullNumber;
            pkP.is_bond = 0;
            pkP.bonded_code = "N/A";
            pkP.pitch_hole = "N/A";
            pkP.jbox_type = packinfoMode.jbox_type;
            pkP.cell_crys_type_id = cfgProduct.crys_type_id.ToString();
            pkP.workorder_original = mode.v_workorder_orginal;
            pkP.packrule_string = mode.v_packrule_string;
            pkP.product_code_original = mode.v_product_code_original;
            pkP.shift_type = Convert.ToByte(mode.v_shift_type);
            pkP.power_grade_group_id = wo.power_grade_group_id;
            pkP.mod_color = wo.mod_color;
            pkP.frame_length_desc = packinfoMode.frame_length_desc;
            pkP.is_DownshiftPack = downshiftpackFlag;
            pkP.FullNumber = Convert.ToInt32(mode.FullNumber);
            pkP.Operators = mode.Operators;

            // Only a successful insert sets palletNum, and its value is the pallet number built
            // above.
            if (!_packPalletsRepository.AddSingleBool(pkP))
            {
                np.ErrorMsg = "包装表插入失败!!";
                return np;
            }
            np.palletNum = v_pallet_nbr;
            return np;
        }
    }
}
