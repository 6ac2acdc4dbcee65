/*
 * Builds a two-sheet Excel template, one sheet for label-form electrical parameters and one for
 * energy-efficiency area codes, and parses an uploaded workbook in the same layout into a
 * nameplate model that holds one array per sheet. That parsed model is the input ImportNameplate
 * expects. Import inserts each row through the repository and collects a message for each failed
 * row. Update and delete check or delete by id and return an empty string on success or a message
 * on failure. The list methods pass straight through to the repository.
 */
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Core;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// Service behind INameplateCheckService that works on nameplate_check rows (label-form
    /// electrical parameters) and nx_parameter rows (energy-efficiency codes).
    /// </summary>
    public class NameplateCheckService : INameplateCheckService
    {
        private IUnitOfWork _unitOfWork;
        /// <summary>
        /// Used for inserting both row kinds, for nameplate_check update and delete, and for all
        /// three list queries.
        /// </summary>
        private readonly INameplateCheckRepository NameplateCheckRepository;
        /// <summary>
        /// Used only for updating and deleting nx_parameter rows.
        /// </summary>
        private readonly INxNameplateCheckRepository NxNameplateCheckRepository;

        /// <summary>
        /// All dependencies come in through the constructor and are kept for the life of the
        /// service.
        /// </summary>
        public NameplateCheckService(
              IUnitOfWork unitOfWork,
              INameplateCheckRepository nameplateCheckRepository,
              INxNameplateCheckRepository nxNameplateCheckRepository
            )
        {
            _unitOfWork = unitOfWork;
            NameplateCheckRepository = nameplateCheckRepository;
            NxNameplateCheckRepository = nxNameplateCheckRepository;
        }


        /// <summary>
        /// 生成参数模板。
        /// </summary>
        /// <returns></returns>
        public byte[] GenerateNameplateCheck()
        {
            // The workbook is built in memory and serialized to bytes at the end, so no file is
            // written.
            XSSFWorkbook template = new XSSFWorkbook();

            // 工作表 1 - 标签形式导入模板
            ISheet sheet0 = template.CreateSheet("电性能参数");
            // Row 0 is the header. ParseNameplate reads data from row 1 by column index, so column
            // 0 (label form) maps to family_code and column 14 (BSI-Isc) maps to bsi_isc.
            IRow row0 = sheet0.CreateRow(0);
            // Fifteen headers, indexes 0 to 14. Reordering them here without changing
            // ParseNameplate would store values in the wrong fields.
            Extensions.AddCells(row0, new object[] {
            Lang.First2(1,"标签形式"),
            "Module Size(尺寸)",
            "Series Fuse(电流，例：25A)",
            "Weigh(重量)",
            "STC-Pmax",
            "STC-Vmp",
            "STC-Imp",
            "STC-Voc",
            "STC-iSC",
            "BNPI-Pmax",
            "BNPI-Vmp",
            "BNPI-Imp",
            "BNPI-Voc",
            "BNPI-Isc",
            "BSI-Isc"
            });



            // 工作表 2 - 能效参数
            ISheet sheet2 = template.CreateSheet("能效参数");
            // The three area columns map by index to Acode, Bcode and Ccode when parsed.
            IRow row2 = sheet2.CreateRow(0);
            Extensions.AddCells(row2, new object[] {
               "A区域",
               "B区域",
               "C区域"
            });






            // The caller receives the xlsx content as a byte array, for example to send as a
            // download.
            return template.ToBytes();
        }



        /// <summary>
        /// 解析铭牌参数。
        /// </summary>
        /// <returns></returns>
        public nameplate ParseNameplate(byte[] bytes)
        {
            // The first sheet must be the label-form sheet and the second, if any, the energy-efficiency
            // sheet. The layout matches GenerateNameplateCheck, with row 0 as the header and data
            // from row 1.
            if (bytes.IsEmpty()) throw new ArgumentNullException("bytes", "未提供有效的文件。");

            // The stream is disposed when parsing ends; the returned model holds only strings
            // copied out of the cells.
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                // Reading starts from the beginning of the buffer.
                stream.Position = 0;
                XSSFWorkbook workbook = new XSSFWorkbook(stream);
                // A workbook with no sheets is rejected before any row is read.
                if (workbook.NumberOfSheets < 1) throw new Exception("文件中不包含工作表。");

                nameplate model = new nameplate();

                // 第一张工作表为标签形式
                var LabelForm = workbook.GetSheetAt(0);
                // LastRowNum is the zero-based index of the last row, so a value below 1 means the
                // sheet is empty or holds only the header. An empty array, not null, keeps later
                // Length checks simple.
                if (LabelForm.LastRowNum < 1) // 索引 1 开始读录入，0 为标记或者列表头
                {
                    model.nameplate_check = new nameplate_check[0];
                }
                else
                {
                    // With the header at row 0, LastRowNum 3000 means rows 1 to 3000, which is
                    // exactly 3000 data rows and is accepted. LastRowNum 3001 throws.
                    if (LabelForm.LastRowNum > 3000) throw new Exception("铭牌参数一次导入不能超过3000条数据。");

                    List<nameplate_check> datas = new List<nameplate_check>(LabelForm.LastRowNum);
                    // One timestamp is taken per batch, so every row parsed from this sheet gets
                    // the same createTime.
                    string time = DateTime.Now.Lucid();
                    for (int row = 1; row <= LabelForm.LastRowNum; row++)
                    {
                        IRow item = LabelForm.GetRow(row);
                        // Rows that were never created in the sheet come back as null and are
                        // skipped.
                        if (item == null) continue;
                        // LastCellNum is one past the last cell index and is -1 for a row with no
                        // cells, so Math.Max clamps the range to zero. Missing cells inside the
                        // range come back as null, which is why every read below checks NotNull.
                        var cells = Enumerable.Range(0, Math.Max(0, (int)item.LastCellNum)).Select(i => item.GetCell(i)).ToList();
                        int count = cells.Count;
                        if (count < 1) continue;

                        nameplate_check data = new nameplate_check();
                        // The count guards let short rows through. Columns past the row's last
                        // cell simply leave their fields null.
                        if (count > 0 && cells[0].NotNull()) data.family_code = cells[0].Text(trim: true);
                        if (count > 1 && cells[1].NotNull()) data.module_size = cells[1].Text(trim: true);
                        if (count > 2 && cells[2].NotNull()) data.series_fuse = cells[2].Text(trim: true);
                        if (count > 3 && cells[3].NotNull()) data.weight = cells[3].Text(trim: true);
                        if (count > 4 && cells[4].NotNull()) data.stc_power = cells[4].Text(trim: true);
                        if (count > 5 && cells[5].NotNull()) data.stc_vmp = cells[5].Text(trim: true);
                        if (count > 6 && cells[6].NotNull()) data.stc_imp = cells[6].Text(trim: true);
                        if (count > 7 && cells[7].NotNull()) data.stc_voc = cells[7].Text(trim: true);
                        if (count > 8 && cells[8].NotNull()) data.stc_isc = cells[8].Text(trim: true);
                        if (count > 9 && cells[9].NotNull()) data.bnpi_pmax = cells[9].Text(trim: true);
                        if (count > 10 && cells[10].NotNull()) data.bnpi_vmp = cells[10].Text(trim: true);
                        if (count > 11 && cells[11].NotNull()) data.bnpi_imp = cells[11].Text(trim: true);
                        if (count > 12 && cells[12].NotNull()) data.bnpi_voc = cells[12].Text(trim: true);
                        if (count > 13 && cells[13].NotNull()) data.bnpi_isc = cells[13].Text(trim: true);
                        if (count > 14 && cells[14].NotNull()) data.bsi_isc = cells[14].Text(trim: true);

                        // The "***" in the label form is replaced by the STC power. For example,
                        // "AB***-C" with power "550" gives "AB550-C". With no power, the
                        // placeholder is removed.
                        if (data.family_code != null) data.family_code_power = data.family_code.Replace(@"***", data.stc_power ?? "");

                        data.createTime = time;

                        // Rows with no label form are dropped here, so blank or partial lines in
                        // the sheet do not reach import.
                        if (!data.family_code.IsEmpty()) datas.Add(data);
                    }

                    model.nameplate_check = datas.ToArray();
                }

                // 第二张工作表为能效参数
                var NxParameter = workbook.NumberOfSheets > 1 ? workbook.GetSheetAt(1) : null;
                if (NxParameter == null || NxParameter.LastRowNum < 1) // 索引 1 开始读录入，0 为标记或者列表头
                {
                    model.nx_parameter = new nx_parameter[0];
                }
                else
                {
                    if (NxParameter.LastRowNum > 3000) throw new Exception("能效参数一次导入不能超过3000条数据。");

                    List<nx_parameter> datas = new List<nx_parameter>(NxParameter.LastRowNum);
                    string time = DateTime.Now.Lucid();
                    for (int row = 1; row <= NxParameter.LastRowNum; row++)
                    {
                        IRow item = NxParameter.GetRow(row);
                        if (item == null) continue;
                        var cells = Enumerable.Range(0, Math.Max(0, (int)item.LastCellNum)).Select(i => item.GetCell(i)).ToList();
                        int count = cells.Count;
                        if (count < 1) continue;

                        nx_parameter data = new nx_parameter();
                        if (count > 0 && cells[0].NotNull()) data.Acode = cells[0].Text(trim: true);
                        if (count > 1 && cells[1].NotNull()) data.Bcode = cells[1].Text(trim: true);
                        if (count > 2 && cells[2].NotNull()) data.Ccode = cells[2].Text(trim: true);

                        data.createTime = time;

                        // Unlike the label sheet, every non-null row is kept even if all three
                        // codes are empty. ImportNameplate later rejects rows whose Ccode is
                        // empty.
                        datas.Add(data);
                    }

                    model.nx_parameter = datas.ToArray();
                }

                return model;
            }
        }

        /// <summary>
        /// 导入铭牌参数。
        /// </summary>
        /// <param name="nameplate"></param>
        /// <returns></returns>
        public string ImportNameplate(nameplate nameplate)
        {
            // It throws only when both arrays are null. A single null array is treated as zero
            // rows below.
            if (nameplate.nameplate_check == null && nameplate.nx_parameter == null) throw new ArgumentNullException("nameplate");

            int nameplate_check_Count = nameplate.nameplate_check?.Length ?? 0;
            int nx_parameter_Count = nameplate.nx_parameter?.Length ?? 0;

            // When both arrays are empty, a localized notice is returned instead of null, so the
            // caller sees it the way it sees an error message.
            if (nameplate_check_Count < 1 && nx_parameter_Count < 1) return Lang.KH2(130986, "标签形式电性能参数，能效参数未导入");

            // 存储已插入的SN
            List<string> inserted = new List<string>();
            // The list starts with all SNs the repository already holds and gains each code
            // inserted successfully below.
            inserted.AddRange(NameplateCheckRepository.AllSN());

            var errors = new List<string>();

            // The success counts are compared with the input counts at the end. Null is returned
            // when every row was inserted. Otherwise the collected errors are merged into one
            // string.
            int nameplate_check_success = 0;
            if (nameplate_check_Count > 0)
                foreach (var model in nameplate.nameplate_check)
                {
                    // Trimming before the emptiness check makes a whitespace-only label count as
                    // missing and report an error.
                    model.family_code = model.family_code.ToTrim();
                    if (model.family_code.IsEmpty())
                    {
                        errors.Add(Lang.KH2(20459, "导入标签形式失败：缺少标签形式信息"));
                        continue;
                    }

                    var profile = Config.Profile;



                    // Insert returns a string. An empty result means success, and any text is the
                    // failure reason added to errors.
                    var result = NameplateCheckRepository.Insert(model);

                    if (result.NotEmpty())
                    {
                        errors.Add($"导入 {model.family_code} 失败：{result}");
                        continue;
                    }
                    else
                    {
                        nameplate_check_success++;
                        inserted.Add(model.family_code);
                    }
                }

            // ---
            int nx_parameter_success = 0;
            if (nx_parameter_Count > 0)
                foreach (var model in nameplate.nx_parameter)
                {
                    // Energy-efficiency rows are keyed on Ccode alone. Acode and Bcode are not
                    // checked before insert.
                    model.Ccode = model.Ccode.ToTrim();
                    if (model.Ccode.IsEmpty())
                    {
                        errors.Add(Lang.KH2(20459, "导入能效参数失败：缺少能效参数信息"));
                        continue;
                    }

                    var profile = Config.Profile;



                    // Rows that fail do not stop the loop. Each failure adds one message naming
                    // its Ccode.
                    var result = NameplateCheckRepository.Insert(model);

                    if (result.NotEmpty())
                    {
                        errors.Add($"导入 {model.Ccode} 失败：{result}");
                        continue;
                    }
                    else
                    {
                        nx_parameter_success++;
                        inserted.Add(model.Ccode);
                    }
                }

            // 返回：如果是全部成功。
            if (nameplate_check_success == nameplate_check_Count && nx_parameter_success == nx_parameter_Count) return null;

            // 没有错误信息时：
            if (errors.Count < 1) return null;
            // 返回错误信息。
            return Apewer.TextUtility.Merge(new object[] { errors });
        }

        /// <summary>
        /// 修改铭牌参数。
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateNameplate(nameplate_check model)
        {
            // 查询数据是否存在
            if (NameplateCheckRepository.QueryList(x => x.id == model.id).Count == 0) return "数据不存在";
            // This is reached only when a row with model.id exists. An empty string signals
            // success to the caller.
            if (!NameplateCheckRepository.UpdateSingle(model)) return "修改失败";
            return "";
        }

        /// <summary>
        /// 修改能效参数。
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateNxParameter(nx_parameter model)
        {
            // 查询数据是否存在
            if (NxNameplateCheckRepository.QueryList(x => x.id == model.id).Count == 0) return "数据不存在";
            // Same contract as UpdateNameplate: "数据不存在" for an unknown id, "修改失败" when the update
            // reports false, and an empty string on success.
            if (!NxNameplateCheckRepository.UpdateSingle(model)) return "修改失败";
            return "";
        }

        /// <summary>
        /// 删除铭牌参数。
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteNameplate(nameplate model)
        {
            // 删除铭牌参数。
            foreach (var item in model.nameplate_check)
            {
                // Rows are deleted one id at a time. The first failed delete returns immediately,
                // so later label rows and all energy-efficiency rows are not attempted.
                if (!NameplateCheckRepository.Delete(x => x.id == item.id))
                {
                    // The message identifies the failed row by label, size, current, weight and
                    // power, not by id.
                    return "标签【" + item.family_code + "】-尺寸【" + item.module_size + "】-电流【" + item.series_fuse + "】-重量【" + item.weight + "】-功率【" + item.stc_power + "】信息删除失败";
                }
            }

            // 删除能效参数信息。
            foreach (var item in model.nx_parameter)
            {
                // Energy-efficiency rows are deleted only after every label-form delete has
                // succeeded.
                if (!NxNameplateCheckRepository.Delete(x => x.id == item.id))
                {
                    return "C区域【" + item.Ccode + "】信息删除失败";
                }
            }
            // An empty string means every requested row was deleted.
            return "";
        }

        /// <summary>
        /// 获取电性能参数列表。
        /// </summary>
        /// <returns></returns>
        public nameplate_check[] ListNameplateCheck()
        {
            // The query is handled entirely by the repository and no filtering is applied here.
            return NameplateCheckRepository.ListNameplateCheck();
        }

        /// <summary>
        /// 获取电性能参数尺寸列表。
        /// </summary>
        /// <returns></returns>
        public nameplate_check_size[] ListNameplateCheckSize()
        {
            // Size rows come back as their own nameplate_check_size type from the same repository.
            return NameplateCheckRepository.ListNameplateCheckSize();
        }

        /// <summary>
        /// 获取能效参数列表。
        /// </summary>
        /// <returns></returns>
        public nx_parameter[] ListNxParameter()
        {
            // The energy-efficiency list is read through NameplateCheckRepository, while updates
            // and deletes of these rows go through NxNameplateCheckRepository.
            return NameplateCheckRepository.ListNxParameter();
        }
    }
}
