/*
 * Handles the packing station's pallet work: choosing an open pallet for a module's packing rule,
 * recording a module onto a pallet and sealing the pallet when it is full, and reading label and
 * print text from stored procedures. SQL is built as strings, with each value passed through
 * EscapeSqlLiteral, and is run through the repository fields. The pallet choice in
 * IsNeedCreatePlate first looks for an exact rule match and then for a mixed-bin match from the
 * work order's fixed-pack strings. CURD_PackPallets takes an already chosen pallet number and runs
 * its update steps in order, stopping at the first failure. The print methods pick a label
 * procedure by Config.Profile and the work order's customer.
 */
using Apewer;
using Apewer.Source;
using ICSharpCode.SharpZipLib.Zip;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Core.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Enums;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IQuality;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ContractPackService : IContractPackService
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example
        /// O'Neil becomes O''Neil. A null input returns null, which string concatenation then
        /// renders as empty text.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        //转换封箱规则类对象
        private config_pack_rule ChangeClass(WoPackCondition inp)
        {
            // Copies the check flags of the WoPackCondition one to one onto a new
            // config_pack_rule; any field not assigned here keeps whatever the constructor gives
            // it.
            config_pack_rule temp = new config_pack_rule();
            temp.check_cell_color = inp.CheckCellColor;
            temp.check_product = inp.CheckProduct;
            temp.check_wo = inp.CheckWo;
            temp.check_power = inp.CheckPower;
            temp.check_current = inp.CheckCurrent;
            temp.check_color = inp.CheckColor;
            temp.check_grade = inp.CheckGrade;

            temp.check_glass_supplier = inp.CheckGlassSupplier;
            temp.check_glass_thickness = inp.CheckGlassThickness;
            temp.check_frame_thickness = inp.CheckFrameThickness;
            temp.check_jbox_wirelength = inp.CheckJboxWireLength;
            temp.check_cell_color = inp.CheckCellColor;
            return temp;
        }

        /// <summary>
        /// Returns the number of an open pallet to pack into, or "" when none fits. The rule may
        /// carry two '|' marks around a bin part, such as "A|B2|C": the marks are stripped for the
        /// exact lookup ("AB2C"), and the marked form is kept for the mixed-bin fallback.
        /// </summary>
        public string IsNeedCreatePlate(string packrulestring, string wks_id, string workorder, string serialNo)
        {

            string FixedPackStr = string.Empty;
            // Only a rule containing '|' is remembered; otherwise FixedPackStr stays empty and the
            // fallback below is skipped.
            if (packrulestring.IndexOf('|') > -1)
            {
                FixedPackStr = packrulestring;
                packrulestring = packrulestring.Replace("|", "");
            }
            // Exact match: an open pallet (status 0) on this workstation with the same rule
            // string. Fill level is not part of this query.
            List<pack_pallets> pallets = _packPalletsRepository.QueryList(s => s.pallet_status == 0 && s.wks_id == wks_id && s.packrule_string == packrulestring);
            if (pallets.Count > 0)
            {
                // When several pallets match, the first one the repository returns is used.
                return pallets.FirstOrDefault().pallet_nbr;
            }

            if (FixedPackStr.IndexOf('|') > -1)
            {
                string[] tempArr = FixedPackStr.Split('|');
                // The fallback runs only with exactly two '|' marks, giving prefix, bin and
                // suffix.
                if (tempArr.Length == 3)
                {
                    // Reads the 'finalgrade' fixed-pack strings of the work order whose text
                    // contains the bin. LIKE matches substrings, so bin "B2" also pulls in a row
                    // holding "B20".
                    string sql = "select fixedpackString from mes_main.[dbo].[NormalGear] where WorkOrder='" + EscapeSqlLiteral(workorder) + "' and Gear ='finalgrade' and fixedpackString like '%" + EscapeSqlLiteral(tempArr[1]) + "%' ";
                    List<object> strs = _packPalletsRepository.GetBySQL(sql);
                    foreach (dynamic item in strs)
                    {
                        string str = item.fixedpackString;
                        var idArr = str.Split(',').ToList();
                        // Exact check after splitting: for "B1,B2,B3" and bin "B2" the count is 1;
                        // for "B20,B3" it is 0 and the row is skipped.
                        var ss = idArr.FindAll(s => s == tempArr[1]).Count();
                        if (ss > 0)
                        {
                            // Tries every bin of the group in listed order, the module's own bin
                            // included, rebuilding the rule as prefix + bin + suffix, e.g. "A" +
                            // "B1" + "C" = "AB1C".
                            foreach (var newbin in idArr)
                            {
                                string GetNewRule = tempArr[0] + newbin + tempArr[2];
                                // Unlike the exact lookup, this one also requires pallet_qty below
                                // FullNumber, so a pallet that is already full is passed over.
                                var plate = _packPalletsRepository.QuerySingle(it => it.packrule_string == GetNewRule && it.pallet_status == 0 && it.wks_id == wks_id && it.pallet_qty < it.FullNumber);
                                if (plate != null)
                                {
                                    //增加混包日志
                                    string sql1 = "INSERT INTO mes_main.[dbo].[HomeBoardLog]( [CreateTime], [Type], [Param], [Message]) VALUES (GETDATE(), '包装混包记录', N'', N'组件号(" + EscapeSqlLiteral(serialNo) + ")混包进托盘号(" + EscapeSqlLiteral(plate.pallet_nbr) + "),混包配置(" + EscapeSqlLiteral(str) + ")');";
                                    // The pallet is returned only when the log insert reports at
                                    // least one row; otherwise the loop goes on to the next bin.
                                    var addrows = _packPalletsRepository.ExecuteSql(sql1);
                                    if (addrows >= 1)
                                    {
                                        return plate.pallet_nbr;
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // An empty string tells the caller that no usable open pallet was found.
            return "";
        }

        /// <summary>
        /// 根据托盘编号获取托盘信息
        /// </summary>
        /// <param name="pallet_nbr"></param>
        /// <returns></returns>
        public pack_pallets GetPack_Pallets(string pallet_nbr, string wks_id)
        {
            // Returns the first pallet with this number, or null when there is none.
            List<pack_pallets> pallets = _packPalletsRepository.QueryList(s => s.pallet_nbr == pallet_nbr);

            if (pallets.Count > 0)
            {
                return pallets.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// 获取混包数据
        /// </summary>
        /// <param name="workorder"></param>
        /// <returns></returns>
        public List<object> GetMixMessage(string workorder)
        {
            // Reads the rows stored under Gear 'workorder' with Type 'MixedPacketSetting', not the
            // 'finalgrade' rows that IsNeedCreatePlate reads.
            string sql = "select fixedpackString from mes_main.[dbo].[NormalGear] where WorkOrder='" + EscapeSqlLiteral(workorder) + "' and Gear ='workorder' and  Type='MixedPacketSetting'";
            return _packPalletsRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 根据工单号获取工单对应客户
        /// </summary>
        /// <param name="workerOrder"></param>
        /// <returns></returns>
        public List<object> GetOrderInfo(string workerOrder)
        {
            // Gives one row for the work order, with fgQty as the sum of pallet_qty over its
            // pallets. The left join keeps a work order with no pallets, which gives a null fgQty,
            // and isnull turns a missing sale_order into ''.
            string sql = "SELECT a.workorder,a.workorder_type,a.customer,a.target_qty,a.warnning_qty,a.workorder_ex,a.good_product_grade,\r\n                  sum(e.pallet_qty) fgQty,isnull(a.sale_order,'') sale_order FROM wo_mfg a\r\n                  left join pack_pallets e on a.workorder=e.workorder\r\n                  where a.workorder='" + EscapeSqlLiteral(workerOrder) + "' group by a.workorder,a.workorder_type,a.customer,a.target_qty,a.warnning_qty,a.workorder_ex,a.good_product_grade,a.sale_order";

            return _workOrderRepository.GetDataBysql(sql);
        }
        /// <summary>
        /// 扫码封托
        /// </summary>
        /// <param name="serial_nbr">系统SN</param>
        /// <param name="pallet_nbr">托盘号</param>
        /// <param name="rule_string">托盘封箱规则</param>
        /// <param name="packNum">托盘容量</param>
        /// <param name="container_nbr">封箱子托运单号</param>
        /// <param name="v_shift_type"></param>
        /// <param name="v_wks"></param>
        /// <param name="classTypeName"></param>
        /// <param name="userName"></param>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public string CURD_PackPallets(string serial_nbr, string pallet_nbr, string rule_string, int packNum, string container_nbr,
            string v_shift_type, string v_wks, string classTypeName, string userName, string workOrder, string otheruser)
        {
            //根据托盘编号获取组件数量
            int curNum = _assemblyStatusRepository.QueryList(s => s.pallet_nbr == pallet_nbr).Count + 1;

            //一.更新组件表托盘数据
            string sql = "update assembly_status set pallet_nbr='" + EscapeSqlLiteral(pallet_nbr) + "', pack_date=getdate(), packrule_string='" + EscapeSqlLiteral(rule_string) +
                "', pack_seq=" + curNum.ToString() + " where serial_nbr='" + EscapeSqlLiteral(serial_nbr) + "'";

            // curNum is the count of modules already on the pallet plus one: with 4 on it, the new
            // module gets pack_seq 5. The update must touch exactly one row, or the method returns
            // a message holding the SQL text.
            if (_assemblyStatusRepository.ExecuteSql(sql) != 1)
            {

                return Lang.KH2(131551, "更新组件表托盘数据失败,执行错误sql:【{0}】", sql);
            }


            //二.更新托盘信息

            sql = "update pack_pallets set pallet_qty=" + curNum.ToString() + ", packrule_string = '" + EscapeSqlLiteral(rule_string) + "' where pallet_nbr = '" + EscapeSqlLiteral(pallet_nbr) + "' ";
            // pallet_qty is set to curNum rather than incremented, so it follows the module count
            // read above.
            if (_packPalletsRepository.ExecuteSql(sql) != 1)
            {
                return Lang.KH2(131552, "更新托盘表失败,执行错误sql:【{0}】", sql);
            }


            //三.托盘满载的话执行封托指令
            if (curNum == packNum)
            {
                // Sealing happens only when curNum equals packNum exactly; with packNum 30, the
                // 30th module sets status 1, the container number and the end time.
                sql = "update pack_pallets set pallet_status=1, container_nbr='" + EscapeSqlLiteral(container_nbr) + "', end_time=getdate() where pallet_nbr='" + EscapeSqlLiteral(pallet_nbr) + "'";

                if (_packPalletsRepository.ExecuteSql(sql) != 1)
                {
                    return Lang.KH2(131553, "封托失败");
                }

            }


            //获取班次时间
            DateTime classDate = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
            //四.插入组件过站记录
            if (!_traceWorkstationVisitRepository.AddSingleBool(new trace_workstation_visit
            {
                serial_nbr = serial_nbr,
                schedule_nbr = workOrder,
                wks_id = v_wks,
                wks_visit_date = DateTime.Now,
                visit_type = "P",
                shift_type = Convert.ToByte(v_shift_type),
                Operator = userName,
                other_user=otheruser,
                ClassTime = classDate,
                ProcessCode = "P100",
                ClassTypeName = classTypeName
            }))
            {
                // The pass record (visit type P, process P100) is written only after the pallet
                // steps succeed. Convert.ToByte throws when v_shift_type is not a whole number
                // from 0 to 255.
                return Lang.KH2(130145, "组件【{0}】过站记录插入失败", serial_nbr);
            }

            // An empty string means every step succeeded; any other return value is an error
            // message.
            return "";
        }

        /// <summary>
        /// 根据托盘号获取 打印数据
        /// </summary>
        /// <param name="PalletNbr"></param>
        /// <returns></returns>
        public string GetPrintData(string PalletNbr)
        {

            DataTable dt = new DataTable();
            // Under one configured profile the label procedure depends on the customer of the
            // pallet's work order.
            if (Config.Profile == "telnorio")
            {

                var customer = "";
                var palletdata = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == PalletNbr);
                if (palletdata != null)
                {
                    var wodata = _workOrderRepository.QuerySingle(x => x.workorder == palletdata.workorder);
                    customer = wodata?.customer ?? "";
                }
                // A customer text containing the fixed marker selects the other procedure. A
                // missing pallet or work order leaves customer as "" and falls through to the
                // default procedure.
                if (customer.Contains("BRILALOR"))
                {
                    dt = _assemblyStatusRepository.ExecSpMarkLabelJy(PalletNbr).Tables[0];
                }
                else
                {
                    dt = _assemblyStatusRepository.ExecSpMarkLabelOem(PalletNbr).Tables[0];
                }



            }
            else
            {
                dt = _assemblyStatusRepository.ExecSpMarkLabelOem(PalletNbr).Tables[0];
            }
            // The label text is the first cell of the first result table; null becomes "".
            string Msg = new Query(dt).Text(0, 0) ?? "";
            // Output that contains the not-sealed marker is replaced with a localized message.
            if (Msg.IndexOf("未封箱") >= 0)
            {

                Msg = Lang.KH2(131395, "此托盘号尚未封箱");
            }
            string LabelContent = Msg;
            // The table is released once its text has been read, since only the string is
            // returned.
            RuntimeUtility.Dispose(dt, false);
            if (Config.Profile == "nortalia")
            {
                // Under another profile, the values from GetCustomerGradeWoByPalletNbr are
                // appended comma-joined with a trailing comma; e.g. "L" plus ["C","A"] gives
                // "LC,A,".
                var tempArr = GetCustomerGradeWoByPalletNbr(PalletNbr);
                var holdString = String.Join(',', tempArr);
                LabelContent = LabelContent + holdString + ",";
            }
            return LabelContent;
        }

        /// <summary>
        /// 隆基添加托盘信息
        /// </summary>
        /// <param name="PalletNbr"></param>
        /// <returns></returns>
        public string AddPackPalletZY(string PalletNbr)
        {

            // The service is disposed when this block exits.
            using (DravafenService _dravafenService = new DravafenService())
            {
                // Only pallets that the service reports as required are sent; for the others the
                // method returns "".
                if (_dravafenService.PalletRequired(PalletNbr))
                {
                    Logger.Write("隆基订单-记录托盘信息", PalletNbr, "start");
                    // add pallet
                    var palletdata = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == PalletNbr);
                    Logger.Write("隆基订单-记录托盘信息", PalletNbr, "获取托盘数据完成");
                    var configproductdata = _cfgProductRepository.QuerySingle(x => x.product_code == palletdata.product_code);
                    Logger.Write("隆基订单-记录托盘信息", PalletNbr, "获取产品信息数据完成");
                    var WoAttributeData = _woAttributeDataRepository.GetAttributeDataByWo(palletdata.workorder);
                    Logger.Write("隆基订单-记录托盘信息", PalletNbr, "获取工单属性数据完成");
                    // Sends the pallet together with its product row and its work order's
                    // attribute data as an array.
                    var dravafen = _dravafenService.AddPallet(palletdata, configproductdata, WoAttributeData.ToArray());
                    Logger.Write("隆基订单-记录托盘信息", PalletNbr, "end");
                    // Returns the QR code text of the result, or "" when the result is null.
                    if (!dravafen.IsNull())
                    {
                        return dravafen.qrcode_text;
                    }

                }


            }
            return "";
        }
        /// <summary>
        /// 获取当前托盘打印的数据
        /// </summary>
        /// <param name="PalletNbr"></param>
        /// <returns></returns>
        public string GetPrintDataZero(string PalletNbr, string remark)
        {

            // Chooses the procedure the same way as GetPrintData, but the default procedure also
            // receives the remark.
            DataTable dt = new DataTable();
            if (Config.Profile == "telnorio")
            {
                string customer = "";
                var palletdata = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == PalletNbr);
                if (palletdata != null)
                {
                    var wodata = _workOrderRepository.QuerySingle(x => x.workorder == palletdata.workorder);

                    customer = wodata?.customer ?? "";
                }

                if (customer.Contains("BRILALOR"))
                {
                    dt = _assemblyStatusRepository.ExecSpMarkLabelJy(PalletNbr).Tables[0];
                }
                else
                {
                    dt = _assemblyStatusRepository.ExecSpMarkLabelRemark(PalletNbr, remark).Tables[0];
                }



            }
            else
            {
                dt = _assemblyStatusRepository.ExecSpMarkLabelRemark(PalletNbr, remark).Tables[0];
            }
            // Unlike GetPrintData, this method does not rewrite the not-sealed message.
            string Msg = new Query(dt).Text(0, 0) ?? "";

            string LabelContent = Msg;
            RuntimeUtility.Dispose(dt, false);

            // Appends the same comma-joined values as GetPrintData under the same profile.
            if (Config.Profile == "nortalia")
            {
                var tempArr = GetCustomerGradeWoByPalletNbr(PalletNbr);
                var holdString = String.Join(',', tempArr);
                LabelContent = LabelContent + holdString + ",";
            }
            return LabelContent;
        }

        public string GetPrintProductData(string PalletNbr)
        {
            // Looks up the family_code of the pallet's product; the left join gives a null
            // family_code when the product row is missing.
            string sql = "select pro.family_code from mes_main.dbo.pack_pallets pall LEFT JOIN config_products pro on pall.product_code = pro.product_code where pall.pallet_nbr ='"+ EscapeSqlLiteral(PalletNbr) + "'";
            var retList = _packPalletsRepository.GetBySQL(sql).ToList();
            // "" is returned only when the pallet itself is not found.
            if (retList.Count == 0)
            {
                return "";
            }

            // Returns the family_code from the first row, which can be null.
            return ((dynamic)retList.FirstOrDefault())?.family_code;
        }
    }
}
