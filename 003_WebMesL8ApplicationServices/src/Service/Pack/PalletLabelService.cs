/*
 * Builds the comma-separated text for a pallet label and returns it. GenerateBarTenderText checks
 * the pallet, then asks GetPrintText for base text chosen by plant, customer and remark. That base
 * text comes from a stored-procedure result or from the contract-pack service and must start with
 * "OK-". It then puts the product family code at the front and applies a change for the configured
 * profile. A last prefix is added when the Dravafen service requires the pallet. GetPallet is a
 * separate lookup that callers can use to load the pallet first.
 */
using Apewer;
using Apewer.Source;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.AspNetCore.Http;
using System;
using System.Data;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.Pack;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Dravafen;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;


namespace WebMes_L8.Application.Services.Service.Pack
{
    public class PalletLabelService : IPalletLabelService
    {
        IAssemblyStatusRepository assembly_status;
        IDfInstanceAttributeRepository _dfInstanceAttributeRepository;
        IPackPalletsRepository _packPalletsRepository;
        IWorkOrderRepository _workOrderRepository;
        IConfigProductsAttrRepository _configProductsAttrRepository;

        IAssemblyStatusRepository _assemblyStatusRepository;

        IContractPackService contractPackService;

        public PalletLabelService(
            IAssemblyStatusRepository assembly_status,
            IDfInstanceAttributeRepository dfInstanceAttributeRepository,
            IPackPalletsRepository packPalletsRepository,
            IWorkOrderRepository workOrderRepository,
            IContractPackService contractPackService,
            IConfigProductsAttrRepository configProductsAttrRepository,
            IAssemblyStatusRepository assemblyStatusRepository)
        {
            this.assembly_status = assembly_status;
            _dfInstanceAttributeRepository = dfInstanceAttributeRepository;
            _packPalletsRepository = packPalletsRepository;
            _workOrderRepository = workOrderRepository;
            _configProductsAttrRepository = configProductsAttrRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            this.contractPackService = contractPackService;

        }

        /// <summary>
        /// Loads one pallet by number; an empty number throws ArgumentNullException and an unknown
        /// number throws ArgumentException with a localized message, so callers never receive null.
        /// </summary>
        public pack_pallets GetPallet(string pallet_nbr)
        {
            if (pallet_nbr.IsEmpty())
            {
                throw new ArgumentNullException(nameof(pallet_nbr));
            }
            pack_pallets pallet = _packPalletsRepository.QuerySingle(it => it.pallet_nbr == pallet_nbr);
            if (pallet == null)
            {
                throw new ArgumentException(Lang.KH2(131394, "获取托盘号信息失败"));
            }
            return pallet;
        }
        /// <summary>
        /// 生成打印标签文本。
        /// </summary>
        /// <param name="pallet"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="Exception"></exception>
        public string GenerateBarTenderText(pack_pallets pallet, string remark = default)
        {
            if (pallet == null)
                throw new ArgumentNullException(nameof(pallet));
            // A pallet still in the packing status (PalletStatusEnum.正在包装) is rejected, because
            // only sealed pallets get labels.
            if (pallet.pallet_status == (byte)PalletStatusEnum.正在包装)
                throw new ArgumentException(Lang.KH2(131395, "此托盘号尚未封箱"));

            var pallet_nbr = pallet.pallet_nbr;
            if (pallet_nbr.IsEmpty())
            {
                throw new ArgumentNullException(nameof(pallet_nbr));
            }

            // GetPrintText returns an empty string when the procedure yields no cell; that value
            // lacks the "OK-" marker and ends up in the generic exception below.
            var text = GetPrintText(pallet, remark);
            if (text.StartsWith("OK-"))
            {
                text = text.Substring("OK-".Length);
            }
            else
            {
                throw new Exception("Generate text failed.");
            }
            // The family code can come back null from the dynamic row, so it is coalesced to ""
            // and an empty code skips the prefix.
            var printProductData = GetPrintProductData(pallet_nbr) ?? "";
            if (printProductData.NotEmpty())
            {
                // If the text opens with three empty fields, the family code fills the third one.
                // For example ",,,A,B" with family F becomes ",,F,A,B". Otherwise ",," and the
                // code are put straight in front of the text, so "A,B" becomes ",,FA,B".
                if (text.StartsWith(",,,"))
                    text = ",," + printProductData + "," + text.Substring(",,,".Length);
                else
                    text = ",," + printProductData + text;
            }

            switch (Config.Profile)
            {
                // This profile overwrites field 1 with a CSV-quoted JSON object whose quotes are
                // doubled. Pallet P1, product X and quantity 5 give
                // "{""part_no"":""X"",""lot_batch_no"":""P1"",""wdr"":""*"",""quantity"":5}". The
                // text needs at least two fields, or the index throws.
                case "norvanix":
                    {
                        var txt = text.Split(",");
                        var part_no = pallet.product_code;
                        var lot_batch_no = pallet_nbr;

                        short? v = pallet.pallet_qty;
                        var wdr = "*";
                        txt[1] = "\"{\"\"part_no\"\":\"\"" + part_no + "\"\",\"\"lot_batch_no\"\":\"\"" + lot_batch_no + "\"\",\"\"wdr\"\":\"\"" + wdr + "\"\",\"\"quantity\"\":" + v + "}\"";
                        text = string.Join(',', txt);
                        break;
                    }
                case "nortalia":
                    {
                        // The customer-grade work orders are added after the existing text, joined
                        // by commas and followed by one trailing comma.
                        var customers_wo = contractPackService.GetCustomerGradeWoByPalletNbr(pallet_nbr);
                        var wostr = string.Join(',', customers_wo);
                        text = text + wostr + ",";
                        break;
                    }
                case "seg":
                    {
                        var product_code = pallet.product_code;
                        var power_grade = pallet.power_grade;
                        var final_grade = pallet.final_grade;
                        // This profile gets the joint-product material code from the group API and
                        // uses the local config_products_joint table as a fallback and cache.
                        // Either way, the code ends up in field 20.
                        var url = Config.GroupApiUrl;
                        var groupservice = new One.ApiClient(url);
                        var result = groupservice.Post(application: "Open", function: "SegErpInf05", data: new
                        {
                            profile = Config.Profile,
                            product_code,
                            power_grade,
                            final_grade,
                        }, null, 30000);
                        string joint_product = string.Empty;

                        // When the API status is not "ok", the local mapping for product, power
                        // grade and final grade is used. If there is no row, the ERP message is
                        // logged and the label fails.
                        if (result.Status != "ok")
                        {
                            string sql = $"select * from mes_main.dbo.config_products_joint where product_code = '{SqlText(product_code)}' and power_grade = '{SqlText(Convert.ToString(power_grade))}' and final_grade = '{SqlText(final_grade)}'";
                            var d = _assemblyStatusRepository.Query<config_products_joint>(sql).FirstOrDefault();
                            if (d.IsNull())
                            {
                                Logger.Write(this, "ERP对接失败", result.Message, $"产品编码 {product_code}，功率档 {power_grade}，最终等级{final_grade}MES未匹配到联产品信息。");
                                throw new Exception($"ERP对接失败{result.Message}。产品编码 {product_code}，功率档 {power_grade}，最终等级{final_grade}MES中未匹配到联产品信息。");
                            }
                            joint_product = d.joint_product;
                        }
                        else
                        {
                            // When the API returns a material code, the local table is synced: a
                            // row is added if none exists, the row is updated if its code differs,
                            // and a note is logged if it already matches. A failed insert or
                            // update is only logged, and the API code is still printed.
                            joint_product = result.Data?["materialCode"];
                            if (joint_product.NotEmpty())
                            {
                                string sql = $"select * from mes_main.dbo.config_products_joint where product_code = '{SqlText(product_code)}' and power_grade = '{SqlText(Convert.ToString(power_grade))}' and final_grade = '{SqlText(final_grade)}'";
                                var d = _assemblyStatusRepository.Query<config_products_joint>(sql).FirstOrDefault();

                                if (d.IsNull())
                                {
                                    var s = new config_products_joint()
                                    {
                                        joint_product = joint_product,
                                        power_grade = power_grade.ToString(),
                                        final_grade = final_grade.ToString(),
                                        product_code = product_code,
                                        createtime = DateTime.Now.ToString(),
                                        creater = "",
                                    };
                                    var c = _configProductsAttrRepository.AddJointPrdData(s);
                                    if (c < 1)
                                        Logger.Write(this, "联产品 " + joint_product + " 新增失败。", Json.From(s));

                                }
                                else if (d.joint_product != joint_product)
                                {
                                    var s = new config_products_joint()
                                    {
                                        joint_product = joint_product,
                                        power_grade = power_grade.ToString(),
                                        final_grade = final_grade.ToString(),
                                        product_code = product_code,
                                        createtime = DateTime.Now.ToString(),
                                        creater = "",
                                    };
                                    var c = _configProductsAttrRepository.UpdateJointPrdData(s);
                                    if (c < 1)
                                        Logger.Write(this, "联产品 " + joint_product + " 更新失败。", Json.From(s));
                                }
                                else
                                {
                                    Logger.Write(this, $"联产品 {joint_product} 已经存在。[{product_code}] [{power_grade}] [{final_grade}].");
                                }
                            }
                            else
                            {
                                // The API answered but gave no material code, so the local mapping
                                // must supply one; if it is also missing, an exception is thrown.
                                string sql = $"select * from mes_main.dbo.config_products_joint where product_code = '{SqlText(product_code)}' and power_grade = '{SqlText(Convert.ToString(power_grade))}' and final_grade = '{SqlText(final_grade)}'";
                                var d = _assemblyStatusRepository.Query<config_products_joint>(sql).FirstOrDefault();
                                if (d.IsNull())
                                {
                                    Logger.Write(this, "ERP未获取到联产品信息", $"产品编码 {product_code}，功率档 {power_grade}，最终等级{final_grade}MES也未匹配到联产品信息。");
                                    throw new Exception($"The material code in ERP is invalid. [{product_code}] [{power_grade}] [{final_grade}].MES中也未匹配到联产品信息");
                                }
                                else
                                {
                                    joint_product = d.joint_product;
                                }
                            }
                        }

                        var txt = text.Split(",");
                        // Field 20 is replaced, so the split text needs at least 21 fields, or an
                        // IndexOutOfRangeException is raised.
                        txt[20] = joint_product;
                        text = string.Join(',', txt);
                        break;
                    }
            }

            // For pallets the Dravafen service requires, a QR-code text goes in front of the
            // label, followed by ",," and the family code again. If no Dravafen pallet exists yet,
            // AddPackPalletZY supplies that prefix text.
            using (DravafenService dravafenService = new DravafenService())
            {
                if (dravafenService.PalletRequired(pallet_nbr))
                {
                    DravafenPallet dravafenPallet = dravafenService.GetPalletByPalletNbr(pallet);
                    if (dravafenPallet == null)
                    {
                        text = contractPackService.AddPackPalletZY(pallet_nbr) + ",," + printProductData + text;
                    }
                    else
                        text = dravafenPallet.qrcode_text + ",," + printProductData + text;
                }
            }

            // The final text is logged together with the pallet number and remark before it is
            // returned.
            Logger.Write(nameof(PalletLabelService), "PrintText", pallet_nbr, remark, text);
            return text;
        }

        /// <summary>
        /// Chooses the label source. The telnorio profile at plant ZXGT uses the Jy procedure. At
        /// ZXGT, own-customer work orders whose OEM customer is not JA or JK use the Zx procedure,
        /// and all other ZXGT work orders use the Oem or Remark procedure depending on whether a
        /// remark is given. At other plants, own-customer work orders use Jy and the rest go to the
        /// contract-pack service.
        /// </summary>
        private string GetPrintText(pack_pallets pallet, string remark = default)
        {
            var pallet_nbr = pallet.pallet_nbr;

            wo_mfg? workOrder = _workOrderRepository.QuerySingle(it => it.workorder == pallet.workorder);
            if (workOrder == null)
            {
                throw new ArgumentException(Lang.KH2(130184, "获取工单【{0}】信息失败", pallet.workorder));
            }
            else
            {

                // The plant is read from the PLANT_NAME instance attribute and compared with the
                // work order's customer to tell own production from contract work.
                var plant = _dfInstanceAttributeRepository.QuerySingle(it => it.attribute_name
                == "PLANT_NAME");
                if (plant == null)
                {
                    throw new Exception(Lang.KH2(131397, "获取用户信息失败"));
                }
                // The telnorio profile at plant ZXGT always uses the Jy label, before the general
                // ZXGT rules.
                if (Config.Profile == "telnorio" && plant.string_value == "ZXGT")
                {
                    return GetFirstCell(() => assembly_status.ExecSpMarkLabelJy(pallet_nbr).Table);
                }

                if (plant.string_value == "ZXGT")
                {
                    if (workOrder.customer == plant.string_value && workOrder.OEMcustomer != "JA" && workOrder.OEMcustomer != "JK")
                    {
                        return GetFirstCell(() => assembly_status.ExecSpMarkLabelZx(pallet_nbr).Table);
                    }
                }
                else
                {
                    if (workOrder.customer == plant.string_value)
                    {
                        return GetFirstCell(() => assembly_status.ExecSpMarkLabelJy(pallet_nbr).Table);
                    }
                    else
                    {
                        return contractPackService.GetPrintData(pallet_nbr);
                    }
                }
                // Only ZXGT work orders that did not match the Zx rule reach this point, so the
                // remark affects only those pallets.
                if (remark.IsEmpty())
                {
                    return GetFirstCell(() => assembly_status.ExecSpMarkLabelOem(pallet_nbr).Table);
                }
                else
                {
                    return GetFirstCell(() => assembly_status.ExecSpMarkLabelRemark(pallet_nbr, remark).Table);
                }
            }
        }

        /// <summary>
        /// Reads the family code of the pallet's product through a left join. Returns "" when no
        /// pallet row matches, and may return null when the product has no configuration row.
        /// </summary>
        private string GetPrintProductData(string PalletNbr)
        {
            var newSql = $@"select pro.family_code from mes_main.dbo.pack_pallets pall LEFT JOIN config_products pro on pall.product_code = pro.product_code where pall.pallet_nbr ='{SqlText(PalletNbr)}'";
            var generalReport = _packPalletsRepository.GetBySQL(newSql);
            if (generalReport.Count == 0)
            {
                return "";
            }
            else
            {
                dynamic a = generalReport.FirstOrDefault();
                return a?.family_code;
            }
        }

        /// <summary>
        /// 获取表中第一列第一行的值
        /// </summary>
        /// <returns></returns>
        private static string GetFirstCell(Func<DataTable> getTable)
        {
            using (DataTable table = getTable())
            {
                // A null first cell becomes "", and the using block disposes the table after the
                // value is read.
                return new Query(table).Text(0, 0) ?? "";
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a SQL string literal. For example
        /// "O'Brien" becomes "O''Brien", and null stays null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
