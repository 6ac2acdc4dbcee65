/*
 * Keeps dicing production records. Add and edit go through AutoMapper between the view models and
 * the DicingInfoInput entity. Delete only clears Flag, so the row stays in place. The repository
 * does all the storage, and its string result is handed straight back to the caller.
 * HandleFileImput turns each row of the first sheet into an entity and inserts the whole batch in
 * one call.
 */
using AutoMapper;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public class DicingService : IDicingService
    {
        private readonly IDicingRepository _dicingRepository;
        private readonly IMapper _mapper;

        public DicingService(IDicingRepository dicingRepository,IMapper mapper)
        {
            _dicingRepository = dicingRepository;
            _mapper = mapper;
        }


        public string DicingInfoAddHS(DicingInfoModel model)
        {
            var entity=_mapper.Map<DicingInfoInput>(model);
            return _dicingRepository.Insert(entity);
        }

        public string DicingInfoDeleteHS(string key)
        {
            // This is a soft delete: the record is loaded, its Flag is set to 0 and it is written
            // back. If no record has the key, the method returns an empty string and writes
            // nothing.
            var info = _dicingRepository.Get<DicingInfoInput>(key);
            if (info == null)
                return "";
            info.Flag = 0;
            return _dicingRepository.Update(info);
        }

        public string DicingInfoEditHS(DicingEditModel model)
        {
            var info = _dicingRepository.Get<DicingInfoInput>(model.key);
            if(info == null)
                return Lang.KH2(130944, "查询不到该记录，可能已被删除");
            // Map(model, info) copies the edit model onto the loaded entity, so any field the
            // mapping does not cover keeps its stored value.
            info=_mapper.Map(model, info);
            return _dicingRepository.Update(info);
        }

        public List<DicingInfoResposne> DicingInfoQueryHS(string begin, string end)
        {
            // Both bounds go through DateTime.Parse, so text that does not parse throws before the
            // repository is called. Results are sorted newest first by Created.
            var BeginStampime=DateTime.Parse(begin).Stamp();
            var EndStampime = DateTime.Parse(end).Stamp();
            var list=_dicingRepository.DicingInfoQueryHS(BeginStampime,EndStampime).OrderByDescending(a=>a.Created).ToList();
            return _mapper.Map<List<DicingInfoResposne>>(list);
        }

        public string HandleFileImput(Stream stream)
        {
            var list = new List<DicingInfoInput>();
            var sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
            if (sheet != null)
            {
                var endNum = sheet.LastRowNum;
                // Row numbers start at 0, so starting at 2 skips the first two sheet rows. Rows
                // that do not exist are skipped. Every other row must have a date in column 0 and
                // cells in columns 0 to 11, which are read in this fixed order.
                for (int i =2;i<= endNum;i++)
                {
                    var row=sheet.GetRow(i);
                    if(row == null)
                        continue;
                    var info = new DicingInfoInput();
                    info.input_date = row.GetCell(0).DateCellValue.Value.Stamp();
                    info.wks_id = row.GetCell(1).ToString();
                    info.class_type = row.GetCell(2).ToString();
                    info.cell_supplier = row.GetCell(3).ToString();
                    info.cell_size = row.GetCell(4).ToString();
                    info.production_number = row.GetCell(5).Double();
                    info.rework_receive_number = row.GetCell(6).Double();
                    info.machine_defect = row.GetCell(7).Double();
                    info.ng_defect = row.GetCell(8).Double();
                    info.purchase_defect = row.GetCell(9).Double();
                    info.recorder = row.GetCell(10).ToString();
                    info.remark = row.GetCell(11).ToString();
                    info.Created = DateTime.Now.Stamp();
                    info.Updated = DateTime.Now.Stamp();
                    list.Add(info);
                }
                // All rows go to the repository in one call. A sheet with no data rows sends an
                // empty array.
                return _dicingRepository.MultiInsertToMesMain(list.ToArray());
            }
            return "";
        }
    }
}
