/*
 * Serves a fragment-defect entry screen. It supplies dropdown options for cell supplier, type and
 * size, reads six defect counts from an uploaded sheet, and loads or saves one
 * defect_fragment_import record. A record is found by eight fields: shift date, area, workstation,
 * shift type, cell supplier, cell size, cell type and module size. FragmentQuery and PutFragment
 * build the same WHERE clause from these fields through SqlText. PutFragment either updates the
 * matching row and recomputes its totals, or inserts a new row whose line code is taken from the
 * area's workstation options.
 */
using AutoMapper;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public class FragmentEntryService : IFragmentEntryService
    {
        private readonly IMasterSupplierRepository _masterSupplierRepository;
        private readonly IConfigMatCellAttrRepository _configMatCellAttrRepository;
        private readonly IDefectFragmentImportRepository _defectFragmentImportRepository;
        private readonly IOptionService _optionService;
        private readonly IMapper _mapper;

        public FragmentEntryService(
            IMasterSupplierRepository masterSupplierRepository,
            IConfigMatCellAttrRepository configMatCellAttrRepository,
            IDefectFragmentImportRepository defectFragmentImportRepository,
            IMapper mapper,
            IOptionService optionService
        )
        {
            _masterSupplierRepository = masterSupplierRepository;
            _configMatCellAttrRepository = configMatCellAttrRepository;
            _defectFragmentImportRepository = defectFragmentImportRepository;
            _mapper = mapper;
            _optionService = optionService;
        }

        public FragmentEntryCellInfo GetCellSuppliers()
        {
            var cellInfo = new FragmentEntryCellInfo();
            var suppliers = new List<SelectItem>();
            var cellType = new List<SelectItem>();
            var cellSize = new List<SelectItem>();
            var attrCode = new string[] {
                "cell_type",
                "cell_size"
            };
            // Only suppliers whose v_flag_cell equals 1 are offered. Each option shows
            // descriptions and submits supplier_code.
            var supers = _masterSupplierRepository.QueryList(x => x.v_flag_cell == 1);
            supers.ForEach(x => suppliers.Add(new SelectItem { Value = x.supplier_code, Label = x.descriptions }));
            // Both attribute codes are fetched in one call and then split by attr_code, and rows
            // with any other code are ignored. For these options the label and the value are the
            // same attr_value.
            var configMatCellAttrs = _configMatCellAttrRepository.GetByAttrCode(attrCode);
            configMatCellAttrs.FindAll(x => x.attr_code == "cell_type").ForEach(x => cellType.Add(new SelectItem()
            {
                Label = x.attr_value,
                Value = x.attr_value
            }));
            configMatCellAttrs.FindAll(x => x.attr_code == "cell_size").ForEach(x => cellSize.Add(new SelectItem()
            {
                Label = x.attr_value,
                Value = x.attr_value
            }));
            cellInfo.CellSupplier = suppliers;
            cellInfo.CellSize = cellSize;
            cellInfo.CellType = cellType;
            return cellInfo;
        }

        public FragmentResponseModel hadleImportFile(Stream stream)
        {
            var sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
            if (sheet != null)
            {
                // Only the second row (index 1) is read. Its columns 0 to 5 hold the input,
                // purchase, machine, artificial, bunch-back and laminate counts, in that order,
                // and any later rows are ignored. A sheet without that row returns a model with
                // default values.
                var row=sheet.GetRow(1);
                if (row != null)
                {
                    var response = new FragmentResponseModel()
                    {
                        CellInput = row.GetCell(0).Int32(),
                        PurchaseDefect = row.GetCell(1).Int32(),
                        MachineDefect = row.GetCell(2).Int32(),
                        ArtificialDefect = row.GetCell(3).Int32(),
                        BunchBackDefect = row.GetCell(4).Int32(),
                        LaminateDefect = row.GetCell(5).Int32()
                    };
                    return response;
                }
            }
            return new FragmentResponseModel();
        }

        public  FragmentResponseModel FragmentQuery(FragmentQueryRequestModel model)
        {
            // SqlText doubles every single quote, so each value stays inside its quoted literal. A
            // null field is written as empty text, so that condition compares against an empty
            // string.
            var sql = @$"select * from defect_fragment_import  where 
                ShiftDate = '{SqlText(model.ShiftDate)}' and AreaCode = '{SqlText(model.AreaCode)}' and WksId = '{SqlText(model.WksId)}' and ShiftType = '{SqlText(model.ShiftType)}' and CellSupplier = '{SqlText(model.CellSupplier)}' and CellSize = '{SqlText(model.CellSize)}' and CellType = '{SqlText(model.CellType)}' and ModSize = '{SqlText(model.ModSize)}'";
            var list = _defectFragmentImportRepository.GetDataBySQL(sql).ToList();
            // When nothing matches, the method returns null rather than an empty model. When
            // several rows match, the first one is used, and only its six raw counts are returned.
            if (list.Count == 0)
                return null;
            var data = list.FirstOrDefault();
            return new FragmentResponseModel
            {
                CellInput = data.CellInput,
                PurchaseDefect = data.PurchaseDefect,
                MachineDefect = data.MachineDefect,
                ArtificialDefect = data.ArtificialDefect,
                BunchBackDefect = data.BunchBackDefect,
                LaminateDefect = data.LaminateDefect,
            };
        }

        public string PutFragment(DefectFragmentImportRequestModel model)
        {
            var sql = $@"select * from defect_fragment_import  where 
                ShiftDate = '{SqlText(model.ShiftDate)}' and AreaCode = '{SqlText(model.AreaCode)}' and WksId = '{SqlText(model.WksId)}' and ShiftType = '{SqlText(model.ShiftType)}' and CellSupplier = '{SqlText(model.CellSupplier)}' and CellSize = '{SqlText(model.CellSize)}' and CellType = '{SqlText(model.CellType)}' and ModSize = '{SqlText(model.ModSize)}'";
            var list=_defectFragmentImportRepository.GetDataBySQL(sql).ToList();
            if (list.Count != 0)
            {
                //存在修改
                var info=list.FirstOrDefault();
                info.CellInput = model.CellInput;
                info.PurchaseDefect = model.PurchaseDefect;
                info.MachineDefect = model.MachineDefect;
                info.ArtificialDefect = model.ArtificialDefect;
                info.BunchBackDefect=model.BunchBackDefect;
                info.LaminateDefect = model.LaminateDefect;
                // The totals are rebuilt from the new counts. For example, purchase 3, machine 2
                // and artificial 1 give WeldBefore 6; bunch-back 4 and laminate 5 give WeldAfter
                // 9; TotalDefect is then 15.
                info.WeldBefore = info.PurchaseDefect + info.MachineDefect + info.ArtificialDefect;
                info.WeldAfter = info.BunchBackDefect+info.LaminateDefect;
                info.TotalDefect = info.WeldBefore+info.WeldAfter;
                // A non-empty repository result counts as a failure and is reported with the
                // save-failed message. An empty return from this method means the save went
                // through.
                if (!_defectFragmentImportRepository.Update(info).IsEmpty())
                    return Lang.KH2(130841, "保存失败");
                return "";
            }
            else
            {
                //不存在新增
                var entity = _mapper.Map<DefectFragmentImport>(model);
                // The line code comes from the area's workstation option whose wks_id equals the
                // request's WksId. If there is no such workstation, LineCode stays null and the
                // insert still runs.
                var workstation = _optionService.GetWorkStationOption(model.AreaCode).FirstOrDefault(a=>a.wks_id==model.WksId);

                entity.LineCode = workstation?.line_id;
                if (!_defectFragmentImportRepository.Insert(entity).IsEmpty())
                    return Lang.KH2(130841, "保存失败");
                return "";
            }
        }

        private static string SqlText(object value)
        {
            // Returns null for null input; otherwise returns the text with every ' written as ''.
            return value?.ToString()?.Replace("'", "''");
        }
    }
}
