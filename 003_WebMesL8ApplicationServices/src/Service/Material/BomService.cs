/*
 * Keeps the material master behind the BOM screens: the material groups (df_part_type rows, arranged as a tree
 * by managerType) and the materials (master_part rows) under them. As in the standard BOM service, every write
 * method reports its outcome as a string: an empty string means success, otherwise it holds localized messages,
 * joined with commas in the batch methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Material
{
    /// <summary>
    /// bom服务
    /// </summary>
    public class BomService : IBomService
    {
        private readonly ILogger<BomService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IPartTypeRepository _partTypeRepository;
        private readonly IMasterPartRepository _masterPartRepository;
        private readonly ICfgBomRepository _cfgBomRepository;

        public BomService(ILogger<BomService> logger, IUnitOfWork unitOfWork, IPartTypeRepository partTypeRepository, IMasterPartRepository masterPartRepository, ICfgBomRepository cfgBomRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _partTypeRepository = partTypeRepository;
            _masterPartRepository = masterPartRepository;
            _cfgBomRepository = cfgBomRepository;
        }

        #region bom分组
        /// <summary>
        /// The active groups as a tree: a group whose managerType names another group hangs under it, the others
        /// are roots. Key is the part type, Mark1 its unit.
        /// </summary>
        public List<TreeData> GetBomGroupTree()
        {
            var list = _partTypeRepository.GetAll();
            var keys = list.Select(x => x.part_type).ToList();
            // One GetAll feeds both the root test and every child search below, so the tree is
            // built in memory. Roots are rows with no managerType, a managerType that names no
            // loaded group, or a managerType equal to their own code. For example, A (none), B
            // (managed by A), C (managed by an unknown X) and D (managed by D) give roots A, C and
            // D, with B under A.
            return GenerateTree(list, list.FindAll(x => string.IsNullOrEmpty(x.managerType) || !keys.Contains(x.managerType) || x.managerType == x.part_type));
        }

        /// <summary>
        /// Builds one tree level per call and recurses for each item's children, so depth follows
        /// the managerType chain.
        /// </summary>
        private List<TreeData> GenerateTree(List<df_part_type> list, List<df_part_type> level)
        {
            // The child filter skips the item itself, so a self-managed root does not nest under
            // itself. A leaf ends with an empty Children list, not null.
            return level.Select(item => new TreeData
            {
                Title = item.descriptions,
                Key = item.part_type,
                Mark1 = item.part_type_uom,
                Children = GenerateTree(list, list.FindAll(x => x.managerType == item.part_type && x.part_type != item.part_type))
            }).ToList();
        }

        public string AddBomGroup(BomGroupModel model)
        {
            // Only the first validation error is returned, and nothing is read or written for an
            // invalid model.
            var validationResult = new BomGroupValidator().Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            // The part type is the group's key, so an existing code blocks the add.
            if (_partTypeRepository.GetSingleData(model.PartType) != null)
            {
                return Lang.KH2(131695, "数据已存在，无法新增");
            }
            // New groups start active, and managerType is stored as given; it decides where the
            // group appears in the tree.
            var partType = new df_part_type
            {
                part_type = model.PartType,
                descriptions = model.Desc,
                part_type_uom = model.Uom,
                managerType = model.ManagerType,
                active_flag = 1
            };
            // A positive AddData result means success.
            return _partTypeRepository.AddData(partType) > 0 ? "" : Lang.KH2(131507, "新增失败");
        }

        public string UpdateBomGroup(BomGroupModel model)
        {
            var validationResult = new BomGroupValidator().Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            if (_partTypeRepository.GetSingleData(model.PartType) == null)
            {
                return Lang.KH2(131743, "数据不存在");
            }
            // Only the description and unit are passed on, so an update never moves a group to
            // another parent.
            return _partTypeRepository.UpdateData(model.PartType, model.Desc, model.Uom) ? "" : Lang.KH2(132365, "修改失败");
        }

        /// <summary>
        /// Each group on its own: a group with sub-groups or materials is in use and stays.
        /// </summary>
        public string DeleteBomGroup(BomGroupLotModel model)
        {
            // A null model or array becomes empty, and null or empty codes are dropped before the
            // check.
            var partTypes = (model?.PartType ?? new string[0]).Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (!partTypes.Any())
            {
                return Lang.KH2(131037, "参数异常");
            }
            // Each group is handled on its own with no transaction, so groups deleted earlier stay
            // deleted when a later one fails.
            var errorList = new List<string>();
            foreach (var partType in partTypes)
            {
                if (_partTypeRepository.GetSingleData(partType) == null)
                {
                    errorList.Add(Lang.KH2(131743, "数据不存在") + "【" + partType + "】");
                    continue;
                }
                // GetAll runs again for each code. A row that manages itself does not count as a
                // sub-group, and any material from GetPartList also blocks the delete.
                if (_partTypeRepository.GetAll().Any(x => x.managerType == partType && x.part_type != partType) || _masterPartRepository.GetPartList(partType).Any())
                {
                    errorList.Add(Lang.KH2(130367, "【{0}】已被使用，无法删除", partType));
                    continue;
                }
                if (!_partTypeRepository.DelData(partType))
                {
                    errorList.Add(Lang.KH2(131747, "删除失败") + "【" + partType + "】");
                }
            }
            // Empty when every group was deleted; for ["A","B"] with B in use, only B's message
            // comes back.
            return string.Join(",", errorList);
        }
        #endregion

        #region bom
        public PageItem<object> GetMasterPartPageList(BomSearchModel model)
        {
            // The page echoes the requested paging and starts with an empty list and the default
            // Total.
            var page = new PageItem<object> { Page = model.Page, PageSize = model.PageSize, DataList = new List<object>() };
            // With no group selected, the empty page is returned without any query.
            if (model.PartTypeList == null || model.PartTypeList.Length < 1)
            {
                return page;
            }
            int total = 0;
            // The repository fills total through the ref argument alongside the page rows.
            page.DataList = _masterPartRepository.GetPartPageList(model, ref total);
            page.Total = total;
            return page;
        }

        public string AddMasterPart(BomModel model)
        {
            var validationResult = new BomModelValidator().Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            // The target group must exist before a material can be placed under it.
            if (_partTypeRepository.GetSingleData(model.PartType) == null)
            {
                return Lang.KH2(131743, "数据不存在") + "【" + model.PartType + "】";
            }
            // The lookup is by code alone, so a material code is unique across all groups.
            if (_masterPartRepository.GetDataList(model.PartCode).Any())
            {
                return Lang.KH2(131695, "数据已存在，无法新增");
            }
            return _masterPartRepository.Insert(NewPart(model)) > 0 ? "" : Lang.KH2(131507, "新增失败");
        }

        /// <summary>
        /// Shared by the single and batch adds. IsUse is cast to byte, so in an unchecked context a
        /// value such as 256 wraps to 0. CreateTime is server local time.
        /// </summary>
        private static master_part NewPart(BomModel model)
        {
            return new master_part
            {
                bom_part_nbr = model.PartCode,
                part_type = model.PartType,
                descriptions = model.Description,
                active_flag = (byte)model.IsUse,
                CreateTime = DateTime.Now
            };
        }

        /// <summary>
        /// One material after the other, as the single add does; the messages of the refused ones come back
        /// joined by commas.
        /// </summary>
        public string AddMasterPartLot(BomLotAddModel model)
        {
            var errorList = new List<string>();
            // Each item goes through the full single add with its own queries and insert. There is
            // no transaction, so items added before a refusal stay.
            foreach (var item in model?.BomList ?? new BomModel[0])
            {
                var error = AddMasterPart(item);
                if (!string.IsNullOrEmpty(error))
                {
                    // The item's code prefixes its message so the caller can tell which material
                    // failed.
                    errorList.Add("【" + item.PartCode + "】" + error);
                }
            }
            return string.Join(",", errorList);
        }

        /// <summary>
        /// The batch add with one look-up of the known materials and groups for the whole list, and the new
        /// materials inserted in one transaction. Refused items (invalid, unknown group, known or repeated code)
        /// are skipped and named in the returned text.
        /// </summary>
        public string AddMasterPartLotOptimizing(BomLotAddModel model)
        {
            // A null model or list becomes empty and is refused as a parameter error.
            var items = (model?.BomList ?? new BomModel[0]).ToList();
            if (!items.Any())
            {
                return Lang.KH2(131037, "参数异常");
            }
            var errorList = new List<string>();
            var validator = new BomModelValidator();
            var valid = new List<BomModel>();
            // The first pass only validates; items that fail are reported and never reach the
            // queries.
            foreach (var item in items)
            {
                var validationResult = validator.Validate(item);
                if (!validationResult.IsValid)
                {
                    errorList.Add("【" + item.PartCode + "】" + validationResult.Errors[0].ErrorMessage);
                }
                else
                {
                    valid.Add(item);
                }
            }
            if (valid.Any())
            {
                // The materials that already exist are found with one query over the distinct
                // codes of the valid items.
                var known = _masterPartRepository.GetDataList(valid.Select(x => x.PartCode).Distinct().ToList()).Select(x => x.bom_part_nbr).ToList();
                // The groups that exist are found the same way, with one query over the distinct
                // part types.
                var groups = _partTypeRepository.GetDataList(valid.Select(x => x.PartType).Distinct().ToList()).Select(x => x.part_type).ToList();
                var inserts = new List<master_part>();
                foreach (var item in valid)
                {
                    // The group check comes first, so an item with an unknown group and a known
                    // code gets the group message.
                    if (!groups.Contains(item.PartType))
                    {
                        errorList.Add("【" + item.PartCode + "】" + Lang.KH2(131743, "数据不存在") + "【" + item.PartType + "】");
                    }
                    else if (known.Contains(item.PartCode) || inserts.Any(x => x.bom_part_nbr == item.PartCode))
                    {
                        // Repeated codes inside one request are caught through inserts: for [P1,
                        // P1] with P1 new, the first is queued and the second is refused.
                        errorList.Add("【" + item.PartCode + "】" + Lang.KH2(131695, "数据已存在，无法新增"));
                    }
                    else
                    {
                        inserts.Add(NewPart(item));
                    }
                }
                if (inserts.Any())
                {
                    // All queued parts are inserted inside one InTran callback. An insert
                    // returning zero or less throws, which stops the remaining inserts in the
                    // callback.
                    _unitOfWork.InTran(() =>
                    {
                        foreach (var part in inserts)
                        {
                            if (_masterPartRepository.Insert(part) <= 0)
                            {
                                throw new Exception(Lang.KH2(131507, "新增失败") + "【" + part.bom_part_nbr + "】");
                            }
                        }
                    });
                }
            }
            // Only refusals found before the insert are listed here; insert failures surface
            // through the exception.
            return string.Join(",", errorList);
        }

        public string UpdateMasterPart(BomModel model)
        {
            var validationResult = new BomModelValidator().Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            // Existence is checked by code through the same lookup the add uses.
            if (!_masterPartRepository.GetDataList(model.PartCode).Any())
            {
                return Lang.KH2(131743, "数据不存在");
            }
            // Only the description and IsUse are passed on, so the code and group of a material
            // stay fixed.
            return _masterPartRepository.UpdateData(model.PartCode, model.Description, model.IsUse) ? "" : Lang.KH2(132365, "修改失败");
        }

        /// <summary>
        /// Each material on its own: one that a product BOM names (as material or primary part) is in use and stays.
        /// </summary>
        public string DeleteMasterPart(BomLotModel model)
        {
            // Null or empty codes are dropped, as in the group delete.
            var partCodes = (model?.PartCode ?? new string[0]).Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (!partCodes.Any())
            {
                return Lang.KH2(131037, "参数异常");
            }
            var errorList = new List<string>();
            foreach (var partCode in partCodes)
            {
                // There is no separate existence check. An unknown code goes straight to
                // DeleteData, and a false result there gives the delete-failure message.
                if (_cfgBomRepository.GetBomByMaterial(partCode).Any())
                {
                    errorList.Add(Lang.KH2(130367, "【{0}】已被使用，无法删除", partCode));
                    continue;
                }
                if (!_masterPartRepository.DeleteData(partCode))
                {
                    errorList.Add(Lang.KH2(131747, "删除失败") + "【" + partCode + "】");
                }
            }
            return string.Join(",", errorList);
        }

        /// <summary>
        /// The materials of the searched groups as an Excel (xls) download: code, group, description, unit.
        /// </summary>
        public HttpResponseMessage DownloadMasterPart(BomSearchModel model)
        {
            // With no group selected the workbook gets only the header row.
            var list = model.PartTypeList == null || model.PartTypeList.Length < 1 ? new List<object>() : _masterPartRepository.GetDownloadList(model);
            // An NPOI HSSF workbook, which writes the binary .xls format.
            var workbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
            var sheet = workbook.CreateSheet("BOM");
            var header = sheet.CreateRow(0);
            var titles = new[] { "物料编码", "物料类别", "物料描述", "单位" };
            for (int i = 0; i < titles.Length; i++)
            {
                header.CreateCell(i).SetCellValue(titles[i]);
            }
            int rowIndex = 1;
            // Each row is read through dynamic, so the row objects must have code, typeName,
            // descriptions and uno members, or the call fails at run time.
            foreach (dynamic item in list)
            {
                var row = sheet.CreateRow(rowIndex++);
                row.CreateCell(0).SetCellValue(Convert.ToString(item.code));
                row.CreateCell(1).SetCellValue(Convert.ToString(item.typeName));
                row.CreateCell(2).SetCellValue(Convert.ToString(item.descriptions));
                row.CreateCell(3).SetCellValue(Convert.ToString(item.uno));
            }
            var ms = new MemoryStream();
            workbook.Write(ms);
            // The stream is rewound after Write; otherwise the response would read from the end
            // and send an empty file.
            ms.Position = 0;
            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(ms);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            // The attachment disposition with FileName BOM.xls makes clients save the body as a
            // file.
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = "BOM.xls" };
            return result;
        }

        public string UpdateActiveFlag(BomActiveModel model)
        {
            // A null model or list becomes empty. Once the list is non-empty, model is known to be
            // non-null for the ActiveFlag read below.
            var bomPartList = (model?.BomPartNbr ?? new string[0]).Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (!bomPartList.Any())
            {
                return Lang.KH2(131037, "参数异常");
            }
            // One repository call applies the same ActiveFlag to every listed code.
            return _masterPartRepository.UpdateActiveFlag(bomPartList, model.ActiveFlag) ? "" : Lang.KH2(132365, "修改失败");
        }
        #endregion
    }
}
