/*
 * Validates requests and passes them to repositories for material attributes, suppliers,
 * customers, dicing counts and the binding of sub-lots to machines. Supplier and customer lookups
 * build a WHERE fragment from the request fields, with quotes doubled by SqlText and column names
 * filtered by SqlName. DownloadMaterialAttr returns an XLSX workbook with one sheet per entry from
 * GetPartList. A supplier save triggers a supplier sync, but only when the repository reports
 * success. The lot methods reject empty arguments and missing records by throwing before any
 * repository write.
 */
using Apewer;
using FluentValidation;
using Microsoft.Extensions.Logging;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.Custom;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Material
{
    /// <summary>
    /// Holds no state of its own beyond the injected dependencies, so every public method works
    /// only from its arguments and repository data.
    /// </summary>
    public class MaterialAttributeService : IMaterialAttributeService
    {

        private readonly ILogger<MaterialAttributeService> _logger;

        private readonly IDfPartAttrRepository _dfPartAttrRepository;
        private readonly IMasterSupplierRepository _imasterSupplierRepository;

        private readonly ICustomerRepository _icustomerRepository;

        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;

        private readonly IPackMaterialLotRepository _packMaterialLotRepository;
        private readonly IPartTypeRepository _partTypeRepository;

        private readonly ICustomService _customService;

        /// <summary>
        /// Stores each injected dependency as given, without checking for null, so a missing
        /// registration only fails when a method first uses that field.
        /// </summary>
        public MaterialAttributeService(ILogger<MaterialAttributeService> logger, IDfPartAttrRepository dfPartAttrRepository,
            IMasterSupplierRepository imasterSupplierRepository, ICustomerRepository icustomerRepository, IWorkOrderInfoRepository workOrderInfoRepository, IPackMaterialLotRepository packMaterialLotRepository, IPartTypeRepository partTypeRepository, ICustomService customService)
        {
            _logger = logger;
            _dfPartAttrRepository = dfPartAttrRepository;
            _imasterSupplierRepository = imasterSupplierRepository;
            _icustomerRepository = icustomerRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
            _packMaterialLotRepository = packMaterialLotRepository;
            _partTypeRepository = partTypeRepository;
            _customService = customService;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// O'Brien becomes O''Brien. A null value returns null, and string concatenation then adds
        /// nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        private static string SqlName(string value)
        {
            // Keeps only letters, digits and underscores, so "active_flag; x" becomes
            // "active_flagx". Null or empty input returns an empty string. Letters here include
            // any Unicode letter.
            return new string((value ?? string.Empty).Where(ch => char.IsLetterOrDigit(ch) || ch == '_').ToArray());
        }

        private static string SheetName(XSSFWorkbook workbook, string name)
        {
            // CreateSafeSheetName replaces characters Excel forbids in sheet names and caps the
            // name at Excel's 31-character limit.
            string baseName = WorkbookUtil.CreateSafeSheetName(name);
            string result = baseName;
            // Tries "(2)", "(3)" and so on until the name is unused. Each attempt starts again
            // from baseName, so suffixes never pile up. With a 31-character base, "(2)" leaves
            // room for 28 of its characters.
            for (int k = 2; workbook.GetSheetIndex(result) >= 0; k++)
            {
                string suffix = "(" + k + ")";
                result = baseName.Substring(0, Math.Min(baseName.Length, 31 - suffix.Length)) + suffix;
            }
            return result;
        }

        public List<df_part_type> GetMaterialTree()
        {
            return _partTypeRepository.GetAll();
        }
        /// <summary>
        /// Uses the overload of GetPartList that takes a filter; DownloadMaterialAttr calls the
        /// overload with no arguments.
        /// </summary>
        public List<df_part_attr> GetMaterialList(DfPartAttrGet request)
        {
            return _dfPartAttrRepository.GetPartList(request);
        }
        /// <summary>
        /// 添加物料属性
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public bool AddMaterialList(df_part_attr request)
        {
            // Works as an upsert keyed on attr_code plus part_type. A match found by GetPartAttr
            // means edit, anything else means add, and the repository's result is returned as is.
            PartGetRequest getRequest = new PartGetRequest();
            getRequest.attr_code = request.attr_code;
            getRequest.part_type = request.part_type;
            var existing = _dfPartAttrRepository.GetPartAttr(getRequest);
            if (existing != null)
            {
                return _dfPartAttrRepository.EditPartAttr(request);
            }
            else
            {
                return _dfPartAttrRepository.AddPartAttr(request);
            }

        }
        /// <summary>
        /// 下载物料属性
        /// </summary>
        /// <returns></returns>
        public byte[] DownloadMaterialAttr()
        {
            XSSFWorkbook workbook = new XSSFWorkbook();
            // 物料编码  属性代码  属性值 属性值代码
            //1. 先所有物料类型
            var materialTypes = _dfPartAttrRepository.GetPartList();
            // Loads every configured attribute once. Each sheet then scans the whole list, so the
            // work grows with types times attributes.
            var configMatAttrs = _dfPartAttrRepository.GetConfig_Mat_Attrs();
            //赋值到 excel 中
            for (int i = 0; i < materialTypes.Count; i++)
            {
                // One sheet per material type, named by its description. Empty or invalid
                // descriptions are made safe, and duplicates get a numeric suffix.
                var sheet = workbook.CreateSheet(SheetName(workbook, materialTypes[i].descriptions));
                // Row 0 holds the four column headers, so data rows start at 1.
                sheet.CreateRow(0).AddCells(new object[] { "物料编码", "属性代码", "属性值", "属性值代码" });

                string partType = materialTypes[i].part_type;
                // j only advances when a row is written, which keeps the data rows on each sheet
                // contiguous and gives a header-only sheet to a type with no attributes.
                int j = 1;
                for (int n = 0; n < configMatAttrs.Count; n++)
                {
                    if (configMatAttrs[n].part_type == partType)
                    {
                        sheet.CreateRow(j).AddCells(new object[] {
                           configMatAttrs[n].part_nbr, configMatAttrs[n].attr_code,configMatAttrs[n].attr_value ,configMatAttrs[n].attr_valuecode});
                        j++;
                    }
                }

            }


            // Serializes the workbook built above with ToBytes and returns the bytes.
            return workbook.ToBytes();

        }

        public List<master_supplier> MasterSupplierGet(MasterSupplierRequest request)
        {
            // Every fragment begins with "and", so the finished string continues a condition
            // rather than forming a full clause. It stays empty when no filter is set.
            string Where = string.Empty;
            if (!string.IsNullOrEmpty(request.ActiveFlag))
            {
                Where += " and active_flag ='" + SqlText(request.ActiveFlag) + "'";
            }
            if (!string.IsNullOrEmpty(request.SelectItems))
            {
                // SelectItems is a comma-separated list of column names, each tested for '1' and
                // joined with OR. "a,b" adds "and (  a ='1' or  b ='1' )".
                string[] ArrselectItems = request.SelectItems.Split(",");
                Where += "and (  ";
                for (int i = 0; i < ArrselectItems.Length; i++)
                {
                    if (i == 0)
                    {
                        Where = Where + SqlName(ArrselectItems[i]) + " ='1'";
                    }
                    else
                    {
                        Where = Where + " or  " + SqlName(ArrselectItems[i]) + " ='1'";
                    }
                }
                Where += " )";
            }
            if (!string.IsNullOrEmpty(request.SelectCorDec))
            {
                // Matches the same text anywhere in either the supplier code or the description.
                Where += " and  (supplier_code LIKE '%" + SqlText(request.SelectCorDec) + "%' or descriptions  LIKE '%" + SqlText(request.SelectCorDec) + "%') ";
            }
            return _imasterSupplierRepository.GetMasterSupplierList(Where);
        }
        public List<master_supplier> MasterSupplierIs(string code)
        {
            // Exact match on supplier code. A null code yields supplier_code ='' because SqlText
            // returns null.
            string Where = " and supplier_code ='" + SqlText(code) + "'";
            return _imasterSupplierRepository.GetMasterSupplierList(Where);
        }
        public bool AddOrEditMasterSupplier(master_supplier request)
        {
            var flag = _imasterSupplierRepository.AddOrEditMasterSupplier(request);

            // The sync runs only after a successful save. If SyncSupplierInfo throws, the save has
            // already happened and the exception reaches the caller.
            if (flag)
            {
                _customService.SyncSupplierInfo(new SupplierSyncModel()
                {
                    SupplierCode = request.supplier_code,
                    SupplierDesc = request.descriptions
                });
            }

            return flag;


        }

        public List<customers> CustomerGet(GetCustomerRequest request)
        {
            // Follows the same fragment rules as MasterSupplierGet, searching cust_id and
            // cust_desc.
            string Where = string.Empty;
            if (!string.IsNullOrEmpty(request.ActiveFlag))
            {
                Where += " and active_flag ='" + SqlText(request.ActiveFlag) + "'";
            }
            if (!string.IsNullOrEmpty(request.SelectCorDec))
            {
                Where += " and  (cust_id LIKE '%" + SqlText(request.SelectCorDec) + "%' or cust_desc  LIKE '%" + SqlText(request.SelectCorDec) + "%') ";
            }
            return _icustomerRepository.GetCustomerList(Where);
        }
        public bool AddOrEditCustomer(customers request)
        {
            return _icustomerRepository.AddOrEditCustomer(request);
        }

        /// <summary>
        /// 加载封装工单 划片列表
        /// </summary>
        /// <param name="wo"></param>
        /// <returns></returns>
        public List<LotModel> LoadDicingList(string wo)
        {
            // Checks that the work order exists before loading its dicing list, so an unknown
            // order throws rather than returning an empty list. A missing order is also reported
            // as ArgumentNullException.
            if (wo.IsEmpty()) throw new ArgumentNullException(nameof(wo), Lang.KH2(20749L, "工单号输入为空"));
            var woInfo = _workOrderInfoRepository.QuerySingle(x => x.workorder == wo);
            if (woInfo == null)
                throw new ArgumentNullException(nameof(woInfo), Lang.KH2(20751L, "工单号不存在，请检查！"));

            return _workOrderInfoRepository.GetDicingList(wo);
        }

        /// <summary>
        /// 加载从打标工站来的划片工站扣数
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="value"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="Exception"></exception>
        public void DoDicingNew(string lotNbr, long value)
        {
            if (lotNbr.IsEmpty()) throw new ArgumentNullException(nameof(lotNbr), Lang.KH2(30105L, "未指定子批号"));
            // Only zero is rejected here. A negative value passes this check and the
            // remaining-quantity check below.
            if (value == 0) throw new ArgumentOutOfRangeException(nameof(value), Lang.KH2(20712L, "参数 offset 值无效。"));
            //查询子批信息
            var lotInfo = _packMaterialLotRepository.QuerySingle(x => x.lot_nbr == lotNbr);
            if (lotInfo == null)
                throw new ArgumentNullException(nameof(lotInfo), Lang.KH2(20752L, "子批号不存在，请检查！"));

            // The lot must still hold at least value units. For example, remaining 50 allows value
            // 50 but rejects 60, and the message shows the remaining count.
            if (lotInfo.lot_qty_remaining < value)
                throw new Exception(Lang.KH2(20753L, "子批号剩余数量为:【{0}】.数量不够损坏", lotInfo.lot_qty_remaining.ToString()));

            _workOrderInfoRepository.DoDicing(lotNbr, value);

        }


        /// <summary>
        /// 加载划片工站扣数
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="Exception"></exception>
        public void DoDicing(string lotNbr, string field, long value)
        {
            if (lotNbr.IsEmpty()) throw new ArgumentNullException(nameof(lotNbr), Lang.KH2(30105L, "未指定子批号"));
            if (field.IsEmpty()) throw new ArgumentNullException(nameof(field), Lang.KH2(20754L, "未指定字段参数"));
            // Unlike DoDicingNew, this method does not compare value with the remaining quantity.
            // field is passed to PlusDicingCount exactly as received.
            if (value == 0) throw new ArgumentOutOfRangeException(nameof(value), Lang.KH2(20712L, "参数 offset 值无效"));

            //查询子批信息
            var lotInfo = _packMaterialLotRepository.QuerySingle(x => x.lot_nbr == lotNbr);
            if (lotInfo == null)
                throw new ArgumentNullException(nameof(lotInfo), Lang.KH2(20752L, "子批号不存在，请检查！"));

            _workOrderInfoRepository.PlusDicingCount(lotNbr, field, value);
        }

        /// <summary>
        /// 物料子批绑定,取工单号，机台号
        /// </summary>
        /// <returns></returns>
        public List<LotListModel> GetLotList(string wo, string wks)
        {
            // Throws a plain Exception, where the dicing methods throw argument exceptions, before
            // the list is queried.
            if (wo.IsEmpty()) throw new Exception(Lang.KH2(20700L, "工单无效"));
            if (wks.IsEmpty()) throw new Exception(Lang.KH2(20701L, "机台号无效"));
            return _workOrderInfoRepository.GetLotList(wo, wks);
        }

        /// <summary>
        /// 已绑定的子批列表中，单条取消绑定
        /// </summary>
        /// <param name="wks"></param>
        /// <param name="lot"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public void UnBindLot(string wks, string lot)
        {
            if (lot.IsEmpty()) throw new ArgumentNullException(nameof(lot), Lang.KH2(20700L, "工单无效"));
            if (wks.IsEmpty()) throw new ArgumentNullException(nameof(wks), Lang.KH2(20701L, "机台号无效"));
            // Arguments are passed in the order machine, then lot. Nothing here checks that the
            // binding exists before removing it.
            _workOrderInfoRepository.UnBindLot(wks, lot);
        }


        /// <summary>
        /// 绑定子批
        /// </summary>
        /// <param name="wks"></param>
        /// <param name="wo"></param>
        /// <param name="lot"></param>
        /// <exception cref="Exception"></exception>
        public void BindLot(string wks, string wo, string lot)
        {
            if (wo.IsEmpty()) throw new Exception(Lang.KH2(20700L, "工单无效"));
            if (wks.IsEmpty()) throw new Exception(Lang.KH2(20701L, "机台号无效"));
            if (lot.IsEmpty()) throw new Exception(Lang.KH2(20702L, "子批号无效"));

            // A false result from CheckLotBinded is treated as "already bound to this machine" and
            // stops the binding.
            if (!_workOrderInfoRepository.CheckLotBinded(wks, wo, lot))
                throw new Exception(Lang.KH2(20703L, "此子批号已绑定该机台号，无法重复绑定"));

            var lotInfo = _workOrderInfoRepository.GetLotInfo(lot, wo);
            if (lotInfo == null)
                throw new Exception(Lang.KH2(20704L, "此子批号不存在，绑定失败"));

            // The remaining quantity must cover one unit of consumption. Remaining 3 with
            // serial_requirement 4 is rejected.
            if (lotInfo.lot_qty_remaining < lotInfo.serial_requirement)
                throw new Exception(Lang.KH2(20705L, "此子批号剩余数量为:【{0}】.小于单耗。请更换数量充足的子批进行绑定",
                     lotInfo.lot_qty_remaining.ToString()));

            // Compares the lot's own work order with the requested one, even though the lookup
            // above was made with wo.
            if (lotInfo.workorder != wo)
                throw new Exception(Lang.KH2(20706L, "此子批号所属工单:【{0}】.与当前选择工单号:【{1}】不一致，无法进行绑定", lotInfo.workorder, wo));

            var wksInfo = _workOrderInfoRepository.GetWksInfo(wks);
            if (wksInfo == null)
                throw new Exception(Lang.KH2(20707L, "此机台号不存在，绑定失败"));

            var materialInfo = _workOrderInfoRepository.GetMaterialInfo(lotInfo.part_nbr);
            if (materialInfo == null)
                throw new Exception(Lang.KH2(20708L, "此物料编码不存在，绑定失败"));

            // Binding rules are keyed by the material's part type, so the material lookup must
            // succeed first.
            var mbs = _workOrderInfoRepository.GetMaterialBindInfo(materialInfo.part_type);
            if (mbs == null)
                throw new Exception(Lang.KH2(20709L, "此物料站点对应关系不存在，绑定失败。请前往站点绑定物料界面进行维护"));

            // The station configured for this part type must be the same process the machine
            // belongs to, otherwise the lot would feed the wrong station.
            if (mbs.ProcessCode != wksInfo.process_code)
                throw new Exception(Lang.KH2(20710L, "子批绑定的不是此机台号对应的站点，绑定失败"));

            // The record is built only after every check has passed. created and created_lucid
            // come from two separate DateTime.Now reads, so they can differ slightly.
            var wksCompAuto = new wks_component_auto
            {
                _key = TextUtility.Key(),
                _flag = 1,
                wks_id = wks,
                workorder = wo,
                lot_nbr = lot,
                part_type = materialInfo.part_type,
                part_nbr = lotInfo.part_nbr,
                created = DateTime.Now.Stamp(),
                created_lucid = DateTime.Now.Lucid()
            };

            _workOrderInfoRepository.BindLot(wksCompAuto);
        }

    }
}
