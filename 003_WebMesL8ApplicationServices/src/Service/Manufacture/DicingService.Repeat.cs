/*
 * Manages cutting ("下料") records over a repository that stores them in a timestamp form produced
 * by Stamp(). It adds and edits records through AutoMapper conversions, soft-deletes by clearing a
 * flag, and lists records in a date range. It also bulk-imports rows from the first sheet of an
 * Excel workbook through NPOI. Every method except the query returns the repository's string
 * result unchanged.
 */
using AutoMapper;
using Lib.Extension;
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

        public DicingService(IDicingRepository dicingRepository, IMapper mapper)
        {
            _dicingRepository = dicingRepository;
            _mapper = mapper;

        }

        /// <summary>
        /// 新增下料信息
        /// </summary>
        public string DicingInfoAddHS(DicingInfoModel model)
        {
            var info = _mapper.Map<DicingInfoInput>(model);
            return _dicingRepository.Insert(info);
        }

        /// <summary>
        /// 删除下料信息
        /// </summary>
        public string DicingInfoDeleteHS(string key)
        {
            // A key with no matching record returns an empty string, and nothing is updated.
            var info = _dicingRepository.Get<DicingInfoInput>(key);
            if (info == null)
            {
                return "";
            }

            // The row is kept and only Flag is set to 0, so this is a soft delete done through
            // Update.
            info.Flag = 0;
            return _dicingRepository.Update(info);
        }

        /// <summary>
        /// 修改下料信息
        /// </summary>
        public string DicingInfoEditHS(DicingEditModel model)
        {

            // The stored record is only checked for presence; its values are not carried into the
            // update.
            var oldIft = _dicingRepository.Get<DicingInfoInput>(model.key);
            if (oldIft == null)
            {
                return Lang.Tran("查询不到该记录，可能已被删除");
            }

            // The update is built entirely from the mapped edit model, so every field comes from
            // what the mapping produces.
            var ssIft = _mapper.Map<DicingInfoInput>(model);
            return _dicingRepository.Update(ssIft);
        }

        /// <summary>
        ///查询下料信息
        /// </summary>
        public List<DicingInfoResposne> DicingInfoQueryHS(string begin, string end)
        {
            // DateTime.Parse throws on text it cannot read, so a bad begin or end fails before any
            // query runs.
            var start = ((DateTime)DateTime.Parse(begin)).Stamp();
            var endtime = ((DateTime)DateTime.Parse(end)).Stamp();
            // Results are sorted newest first by Created before mapping.
            var infos = _dicingRepository.DicingInfoQueryHS(start, endtime).OrderByDescending(a => a.Created);
            return _mapper.Map<List<DicingInfoResposne>>(infos.ToList());
        }

        /// <summary>
        /// 处理excel文件导入
        /// </summary>
        public string HandleFileImput(Stream stream)
        {
            List<DicingInfoInput> list = new List<DicingInfoInput>();
            IWorkbook wk    = WorkbookFactory.Create(stream);
            ISheet    sheet = wk.GetSheetAt(0);
            if (sheet != null)
            {
                // LastRowNum is the zero-based index of the last row, so the loop bound is
                // inclusive.
                int rowLength = sheet.LastRowNum;
                // Starting at index 2 skips the first two sheet rows, so data begins on the third
                // row.
                for (int i = 2; i <= rowLength; i++)
                {
                    IRow row = sheet.GetRow(i); //读取当前行数据
                    // Rows that GetRow returns as null are skipped, not stopped on.
                    if (row != null)
                    {
                        // Columns 0 to 11 are read by fixed position: a date in column 0, text in
                        // 1 to 4 and 10 to 11, and numbers in 5 to 9. Each of these cells must be
                        // present in the row.
                        DicingInfoInput data = new DicingInfoInput()
                        {
                            input_date = row.GetCell(0).DateCellValue.Stamp(),
                            wks_id = row.GetCell(1).ToString(),
                            class_type = row.GetCell(2).ToString(),
                            cell_supplier = row.GetCell(3).ToString(),
                            cell_size = row.GetCell(4).ToString(),
                            production_number = row.GetCell(5).Double(),
                            rework_receive_number = row.GetCell(6).Double(),
                            machine_defect = row.GetCell(7).Double(),
                            ng_defect = row.GetCell(8).Double(),
                            purchase_defect = row.GetCell(9).Double(),
                            recorder = row.GetCell(10).ToString(),
                            remark = row.GetCell(11).ToString(),
                            Created = DateTime.Now.Stamp(),
                            Updated = DateTime.Now.Stamp()
                        };

                        list.Add(data);
                    }
                }

                // All rows go to the repository in one batch call, and only after the whole sheet
                // has been read.
                return _dicingRepository.MultiInsertToMesMain(list.ToArray());
            }

            // A missing first sheet returns an empty string and inserts nothing.
            return "";
        }
    }
}
