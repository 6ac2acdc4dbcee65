/*
 * Serves fragment (breakage) defect entry for cells. It builds dropdown options for supplier, cell
 * type and cell size. It reads and saves one defect row identified by eight text fields: shift
 * date, area, work station, shift type, supplier, cell size, cell type and module size. Save works
 * as an upsert. An existing row gets new counts and recomputed totals. A new row is mapped from
 * the request and given the line of its work station. Both the lookup and the save build raw SQL
 * text through SqlText.
 */
using AutoMapper;
using Lib.Extension;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.DB.DBContext;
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
        private readonly IMapper _mapper;
        private readonly IOptionService _optionService;

        public FragmentEntryService(IMasterSupplierRepository masterSupplierRepository, IConfigMatCellAttrRepository configMatCellAttrRepository, IDefectFragmentImportRepository defectFragmentImportRepository, IMapper mapper, IOptionService optionService)
        {
            _masterSupplierRepository = masterSupplierRepository;
            _configMatCellAttrRepository = configMatCellAttrRepository;
            _defectFragmentImportRepository = defectFragmentImportRepository;
            _mapper = mapper;
            _optionService = optionService;
        }

        /// <summary>
        /// Suppliers come only from records with v_flag_cell equal to 1, labelled by description
        /// with supplier_code as value. Cell type and size use attr_value as both label and value.
        /// </summary>
        public FragmentEntryCellInfo GetCellSuppliers()
        {
            List<SelectItem> suppliers = new List<SelectItem>();
            List<SelectItem> cellType  = new List<SelectItem>();
            List<SelectItem> cellSize  = new List<SelectItem>();

            string[] codes = new string[] { "cell_type", "cell_size" };

            _masterSupplierRepository.QueryList(x => x.v_flag_cell == 1)
                .ForEach(x => suppliers.Add(new SelectItem() { Label = x.descriptions, Value = x.supplier_code }));

            // One repository call fetches both attribute codes, and the results are then split by
            // attr_code in memory.
            List<config_mat_cell_attr> attrs = _configMatCellAttrRepository.GetByAttrCode(codes);

            attrs.FindAll(x => x.attr_code == "cell_type")
                .ForEach(x => cellType.Add(new SelectItem() { Label = x.attr_value, Value = x.attr_value }));

            attrs.FindAll(x => x.attr_code == "cell_size")
                .ForEach(x => cellSize.Add(new SelectItem() { Label = x.attr_value, Value = x.attr_value }));

            return new FragmentEntryCellInfo() { CellSupplier = suppliers, CellSize = cellSize, CellType = cellType };
        }

        public FragmentResponseModel FragmentQuery(FragmentQueryRequestModel model)
        {
            // A null field goes through SqlText as null and is written into the string as nothing.
            // It therefore compares against an empty string, not against NULL.
            string query = $@"select * from defect_fragment_import  where 
                ShiftDate = '{SqlText(model.ShiftDate)}' and AreaCode = '{SqlText(model.AreaCode)}' and WksId = '{SqlText(model.WksId)}' and ShiftType = '{SqlText(model.ShiftType)}' and CellSupplier = '{SqlText(model.CellSupplier)}' and CellSize = '{SqlText(model.CellSize)}' and CellType = '{SqlText(model.CellType)}' and ModSize = '{SqlText(model.ModSize)}'";

            List<DefectFragmentImport> list = _defectFragmentImportRepository.GetDataBySQL(query).ToList();
            if (list.Count == 0)
            {
                // No match returns null, not an empty response model.
                return null;
            }

            // If several rows match the eight fields, only the first one returned is used.
            DefectFragmentImport data = list.FirstOrDefault();

            return new FragmentResponseModel()
            {
                CellInput = data.CellInput,
                PurchaseDefect = data.PurchaseDefect,
                MachineDefect = data.MachineDefect,
                ArtificialDefect = data.ArtificialDefect,
                BunchBackDefect = data.BunchBackDefect,
                LaminateDefect = data.LaminateDefect,
            };
        }

        /// <summary>
        /// The select is the same as in FragmentQuery, so one key decides whether this call updates
        /// or inserts.
        /// </summary>
        public string PutFragment(DefectFragmentImportRequestModel model)
        {
            string selectSql = $@"select * from defect_fragment_import  where 
                ShiftDate = '{SqlText(model.ShiftDate)}' and AreaCode = '{SqlText(model.AreaCode)}' and WksId = '{SqlText(model.WksId)}' and ShiftType = '{SqlText(model.ShiftType)}' and CellSupplier = '{SqlText(model.CellSupplier)}' and CellSize = '{SqlText(model.CellSize)}' and CellType = '{SqlText(model.CellType)}' and ModSize = '{SqlText(model.ModSize)}'";

            List<DefectFragmentImport> list = _defectFragmentImportRepository.GetDataBySQL(selectSql).ToList();

            if (list.Count > 0)
            {
                DefectFragmentImport data = list.FirstOrDefault();
                data.CellInput = model.CellInput;
                data.PurchaseDefect = model.PurchaseDefect;
                data.MachineDefect = model.MachineDefect;
                data.ArtificialDefect = model.ArtificialDefect;
                data.BunchBackDefect = model.BunchBackDefect;
                data.LaminateDefect = model.LaminateDefect;
                // Totals are recomputed from the new counts. For example, purchase 1, machine 2
                // and artificial 3 give WeldBefore 6; bunch back 4 and laminate 5 give WeldAfter
                // 9; TotalDefect becomes 15.
                data.WeldBefore = data.PurchaseDefect + data.MachineDefect + data.ArtificialDefect;
                data.WeldAfter = data.BunchBackDefect + data.LaminateDefect;
                data.TotalDefect = data.WeldBefore + data.WeldAfter;

                return _defectFragmentImportRepository.Update(data);
            }

            // On the insert path, every value, totals included, comes from the mapping of the
            // request model.
            var ss = _mapper.Map<DefectFragmentImport>(model);

            // LineCode is taken from the first work station of the area whose wks_id matches. It
            // stays null when there is no match.
            var station = _optionService.GetWorkStationOption(model.AreaCode).FirstOrDefault(a => a.wks_id == model.WksId);
            ss.LineCode = station?.line_id;

            // An empty Insert result is returned as an empty string. Any other result is replaced
            // by the translated "保存失败" message.
            return _defectFragmentImportRepository.Insert(ss).IsEmpty() ? "" : Lang.Tran("保存失败");
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
        /// O'Brien becomes O''Brien.
        /// </summary>
        private static string SqlText(object value)
        {
            return value?.ToString()?.Replace("'", "''");
        }
    }
}
