/*
 * Manages sample records (the fields are named with 标板号 and the IV values Pmax, VOC, ISC and so
 * on), passing single-record reads, writes, searches and deletes straight to the injected sample
 * repository. It also supports a spreadsheet round trip: GenerateTemplate builds an xlsx header
 * row, ParseTemplate turns a filled xlsx back into Sample objects by column position, and Import
 * inserts those objects one by one. Import collects per-record problems into one message instead
 * of stopping at the first failure.
 */
using AutoMapper;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces;
using System;
using System.IO;
using System.Collections.Generic;
using Apewer;
using Apewer.Source;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using System.Linq;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public class SampleService : ISampleService
    {
        private IUnitOfWork _unitOfWork;
        /// <summary>
        /// Every data operation in this class goes through this repository.
        /// </summary>
        private ISampleRepository _repository;
        public SampleService(IUnitOfWork unitOfWork,
            ISampleRepository repository)
        {
            _unitOfWork = unitOfWork; _repository = repository;
        }

        public string Insert(Sample record)
        {
            return _repository.Insert(record);
        }
    
        public string Update(Sample record)
        {
            return _repository.Update(record);
        }

        public Sample Get(string key)
        {
            // The second argument is passed to the repository's generic lookup unchanged.
            return _repository.Get<Sample>(key, 1); 
        }

        public Sample[] Search(string sn)
        {
            return _repository.Search(sn);
        }

        public Sample[] Searchkey(string key)
        {
            return _repository.Searchkey(key);
        }

        public Sample[] List()
        {
            return _repository.List();
        }

        /// <summary>
        /// 假删除。
        /// </summary>

        public string Delete(string key)
        {
            return this._repository.Delete(key);
        }

        /// <summary>
        /// 生成Excel模板文件。
        /// </summary>
        /// <returns></returns>
        public byte[] GenerateTemplate()
        {
            // Builds one sheet whose row 0 holds 13 headers. ParseTemplate reads data from row 1
            // onward by column index, so adding, removing or reordering headers here must be
            // matched there.
            var foundation = new XSSFWorkbook();
            var sheet = foundation.CreateSheet();
            sheet.CreateRow(0).AddCells(new object[] {
                Lang.First2(50563, "标板号"), // 标板号
                "Pmax",
                "VOC",
                "ISC",
                "VPM",
                "IPM",
                "FF",
                Lang.First2(50564, "光强"), // 光强
                Lang.First2(50508, "订单号"), // 订单号
                Lang.First2(50641, "上线时间(日期输入格式:yyyy/MM/dd hh:mm:ss)"),  // 上线时间
                Lang.First2(50642, "到期时间(日期输入格式:yyyy/MM/dd hh:mm:ss)"),  // 到期时间
                Lang.First2(50567, "组件工艺类型"),  //组件工艺类型
                Lang.First2(50568, "组件版型")  //组件版型
                });
            return foundation.ToBytes();

        }
        ///<summary>
        ///随工模板
        ///</summary>

        public byte[] IVhistImportTemplate()
        {
            // Builds a different 14-column header layout. ParseTemplate does not use this column
            // order.
            var foundation = new XSSFWorkbook();
            var sheet = foundation.CreateSheet("sheet1");
            sheet.CreateRow(0).AddCells(new object[] {
                Lang.First2(20254, "组件序列号"),//组件序列号
                Lang.First2(80254, "测试机台号"), //测试机台号
                Lang.First2(40533, "VOC"),//VOC
                Lang.First2(40534, "ISC"), // ISC
                Lang.First2(40532, "Pmax"),
                Lang.First2(40535, "VPM"),
                Lang.First2(40536, "IPM"),
                Lang.First2(40537, "FF"),
                Lang.First2(20448, "RS"),
                Lang.First2(20449, "RSH"),
                Lang.First2(20450, "EFF"),
                Lang.First2(20451, "Envtmp"),
                Lang.First2(20452, "Tmod"),
                Lang.First2(20453, "SUN_REF")
              });
            return foundation.ToBytes();

        }

        /// <summary>
        /// 批量导入
        /// </summary>
        /// <param name="samples"></param>
        /// <returns></returns>
        public string Import(Sample[] samples)
        {
            if (samples == null)
            {
                throw new ArgumentNullException(nameof(samples));
            }
            var count = samples.Length; // 总量

            // An empty batch returns a localized message, not null, so callers do not treat it as
            // success.
            if (count < 1)
            {
                return Lang.KH2(130986, "未导入"); // 未导入
            }
            var databaseSNs =new List<string>();

            // Loads the existing serial numbers once. The loop then appends each newly inserted sn
            // to this list, so a duplicate inside the same batch is rejected as well.
            databaseSNs.AddRange(_repository.AllSN());

            var insert = 0;
            var errors = new List<string>();
            foreach (var record in samples)
            {
                record.sn = record.sn.ToTrim();
                if (record.sn.IsEmpty())
                {
                    errors.Add(Lang.KH2(20459, "导入标板失败：缺少标板号")); // 导入标板失败：缺少标板号
                    continue;
                }
                // When Config.Profile equals either of these two values, the duplicate check is
                // skipped and an existing sn can be inserted again.
                if(Config.Profile != "valbenex" && Config.Profile != "solvovex") { 
                    if (databaseSNs.Contains(record.sn))
                    {
                        errors.Add("标板号 " + record.sn + " 已存在。");
                        continue;
                    }
                }
                // Each imported record gets a fresh key and Flag 1, whatever values it already
                // carried.
                record.ResetKey();
                record.Flag = 1;
                // A non-empty return from Insert is treated as error text. The record is reported
                // and the loop continues with the next one.
                var add = _repository.Insert(record);
                if (add.NotEmpty())
                {
                    errors.Add("导入 " + record.sn + " 失败：" + add);
                    continue;
                }
                insert++;
                databaseSNs.Add(record.sn);
            }
            // Example: 3 records where one has a blank sn and one already exists gives insert = 1
            // and two errors, so the merged error text is returned. If all 3 are inserted, null is
            // returned.
            if (insert == count)
            {
                return null;
            }
            if (errors.Count < 1)
            {
                return null;
            }
            // Joins every collected message into one string for the caller.
            return TextUtility.Merge(errors);
        }

        /// <summary>
        /// 解析导入的Excel模板。
        /// </summary>
        public Sample[] ParseTemplate(byte[] bytes)
        {
            if (bytes.IsEmpty())
            {
                throw new ArgumentNullException("bytes", "未提供有效的文件。");
            }
            using (var stream = new MemoryStream(bytes))
            {
                stream.Position = 0;
                // Only the xlsx format is parsed. Other content makes this constructor throw.
                var workbook = new XSSFWorkbook(stream);
                if (workbook.NumberOfSheets < 1)
                {
                    throw new Exception("文件中不包含工作表。");
                }
                var sheet = workbook.GetSheetAt(0);// 获取第0个sheet页
                // LastRowNum is zero-based, so 0 means the sheet has at most the header row and no
                // data.
                if (sheet.LastRowNum < 1) // 最后一行的索引（从0开始）
                {
                    return new Sample[] { }; // 空行
                }
                var list = new List<Sample>(sheet.LastRowNum);// 创建泛型集合对象 LastRowNum:最后一行的索引（从0开始）
                // Row 0 is the header, so data starts at index 1. Rows that were never created
                // come back as null and are skipped.
                for (int i = 1; i <= sheet.LastRowNum; i++)// 从第2行开始解析数据
                {
                    var row = sheet.GetRow(i);
                    if (row == null)
                    {
                        continue;
                    }
                    // LastCellNum is one past the last cell index and is -1 for a row without
                    // cells, so Math.Max keeps the range valid. GetCell gives null for blank
                    // positions, which is why each column below checks NotNull.
                    var cells = Enumerable.Range(0, Math.Max((int)row.LastCellNum, 0)).Select(c => row.GetCell(c)).ToList();
                    var columns = cells.Count;
                    if (columns < 1)
                    {
                        continue;
                    }
                    var record = new Sample();
                    // Columns map by position. For example, a row with LastCellNum 4 fills only
                    // sn, pmax, voc and isc, and the other fields keep their defaults.
                    if (columns > 0 && cells[0].NotNull())// 解析某行某列的值
                    {
                        record.sn = cells[0].Text();
                    }
                    if (columns > 1 && cells[1].NotNull())// 解析某行某列的值
                    {
                        record.pmax = cells[1].Double();
                    }
                    if (columns > 2 && cells[2].NotNull())// 解析某行某列的值
                    {
                        record.voc = cells[2].Double();
                    }
                    if (columns > 3 && cells[3].NotNull())// 解析某行某列的值
                    {
                        record.isc = cells[3].Double();
                    }
                    if (columns > 4 && cells[4].NotNull())// 解析某行某列的值
                    {
                        record.vpm = cells[4].Double();
                    }
                    if (columns > 5 && cells[5].NotNull())// 解析某行某列的值
                    {
                        record.ipm = cells[5].Double();
                    }
                    if (columns > 6 && cells[6].NotNull())// 解析某行某列的值
                    {
                        record.ff = cells[6].Double();
                    }
                    if (columns > 7 && cells[7].NotNull())// 解析某行某列的值
                    {
                        // Column 7 is stored in tmod.
                        record.tmod = cells[7].Double();
                    }
                    if (columns > 8 && cells[8].NotNull())// 解析某行某列的值
                    {
                        record.ord = cells[8].Text();
                    }
                    if (columns > 9 && cells[9].NotNull())// 解析某行某列的值
                    {
                        // The online and end time columns are read as Excel date values and passed
                        // through Lucid before being stored.
                        record.onlinetime = cells[9].DateCellValue.Value.Lucid();
                    }
                    if (columns > 10 && cells[10].NotNull())// 解析某行某列的值
                    {
                        record.endtime = cells[10].DateCellValue.Value.Lucid();
                    }
                    if (columns > 11 && cells[11].NotNull())// 解析某行某列的值
                    {
                        record.productiontype  = cells[11].Text();
                    }
                    if (columns > 12 && cells[12].NotNull())// 解析某行某列的值
                    {
                        record.moduletype = cells[12].Text();
                    }

                    // Rows without a serial number are dropped here without any message, so Import
                    // never sees or reports them.
                    if (record.sn.IsEmpty())
                    {
                        continue;
                    }
                    list.Add(record);
                }
                // The result holds only rows that had a serial number, in sheet order.
                return list.ToArray();
            }
        }
    }
}
