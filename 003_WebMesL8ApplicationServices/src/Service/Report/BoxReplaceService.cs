/*
 * Looks up and reassigns cell-lot box numbers for a batch of module serial numbers that are typed
 * or scanned as one block of text. Query and Replace both pass that text through ParseSerialNbrs.
 * They then fetch the matching rows from the repository and treat any serial without a row as not
 * found, ignoring case. Query only reports the matches and misses. Replace also checks the batch
 * size, that every serial was found, that all rows share one non-blank work order, and that every
 * row has NewLotExists equal to 1, and only then calls the update. Replace returns an empty string
 * on success and a localized message otherwise.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IProduce;

namespace WebMes_L8.Application.Services.Service.Report
{
    public class BoxReplaceService : IBoxReplaceService
    {
        private readonly ILogger<BoxReplaceService> _logger;
        private readonly IBoxReplaceRepository _boxReplaceRepository;

        /// <summary>
        /// 单次最多组件数
        /// </summary>
        private const int MaxSerialCount = 500;

        /// <summary>
        /// 错误提示中展示的详情条数
        /// </summary>
        private const int MaxDetailCount = 3;

        /// <summary>
        /// 组件号输入分隔符（逗号/分号/空白/换行...，兼容手持枪扫入）
        /// </summary>
        private static readonly char[] SerialSplitters = new char[] { '\r', '\n', '\t', ',', '，', ';', '；', ' ' };

        public BoxReplaceService(ILogger<BoxReplaceService> logger, IBoxReplaceRepository boxReplaceRepository)
        {
            _logger = logger;
            _boxReplaceRepository = boxReplaceRepository;
        }

        /// <summary>
        /// Null input, or text that yields no serials, gets a fresh BoxReplaceQueryModel back
        /// without any repository call.
        /// </summary>
        public BoxReplaceQueryModel Query(BoxReplaceModel model)
        {
            var result = new BoxReplaceQueryModel();
            if (model == null)
            {
                return result;
            }

            var serialNbrs = ParseSerialNbrs(model.SerialNbrs);
            if (serialNbrs.Count == 0)
            {
                return result;
            }

            var list = _boxReplaceRepository.GetCellLotList(serialNbrs, null);
            result.List = list;

            // Matching ignores case, like the parsing, so a typed "ab1" is found by a stored
            // "AB1".
            var exists = new HashSet<string>(list.Select(x => x.SerialNbr), StringComparer.OrdinalIgnoreCase);
            result.NotFound = serialNbrs.Where(x => !exists.Contains(x)).ToList();

            _logger.LogInformation($"箱号替换-查询：录入 {serialNbrs.Count} 个组件号，查到电池片箱号 {list.Count} 条。");
            return result;
        }

        /// <summary>
        /// rows is set to 0 first, so every early validation return reports zero updated rows.
        /// </summary>
        public string Replace(BoxReplaceModel model, out int rows)
        {
            rows = 0;
            if (model == null)
            {
                return Lang.First2(21593, "参数无效");
            }

            var newLotNbr = (model.NewLotNbr ?? "").Trim();
            if (newLotNbr.Length == 0)
            {
                return Lang.First2(21594, "新箱号不能为空");
            }

            var serialNbrs = ParseSerialNbrs(model.SerialNbrs);
            if (serialNbrs.Count == 0)
            {
                return Lang.First2(40215, "请输入组件序列号");
            }
            if (serialNbrs.Count > MaxSerialCount)
            {
                return Lang.First2(21595, "单次最多 {0} 个组件号", MaxSerialCount.ToString());
            }

            // Unlike Query, this call passes the new box number, and the NewLotExists check below
            // reads the rows it returns.
            var list = _boxReplaceRepository.GetCellLotList(serialNbrs, newLotNbr);

            //传入的组件号在过站中必须全部存在，不允许对不存在/全部为空的组件号先更新，防止污染数据
            var foundSerials = new HashSet<string>(list.Select(x => x.SerialNbr), StringComparer.OrdinalIgnoreCase);
            var notFoundSerials = serialNbrs.Where(x => !foundSerials.Contains(x)).ToList();
            if (notFoundSerials.Count > 0)
            {
                return Lang.First2(21590, "{0} 个组件号没有电池片过站记录：{1}", notFoundSerials.Count.ToString(), BuildDetails(notFoundSerials));
            }

            //一次替换仅限同一工单下的组件
            var workOrders = list.Select(x => (x.WorkOrder ?? "").Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            // list cannot be empty here: serialNbrs has at least one entry, and any serial without
            // a row has already returned above, so workOrders[0] exists. Rows from two or more
            // work orders fail, and so does a single blank work order.
            if (workOrders.Count > 1 || workOrders[0].Length == 0)
            {
                return Lang.KH2(130904, "操作失败");
            }

            // Every matched row must carry NewLotExists equal to 1; one other value anywhere
            // blocks the whole update.
            if (list.Any(x => x.NewLotExists != 1))
            {
                return Lang.First2(21596, "物料类型异常");
            }

            rows = _boxReplaceRepository.UpdateCellLotBySerials(serialNbrs, newLotNbr, model.UserName);
            _logger.LogInformation($"箱号替换-替换：操作人 {model.UserName}，组件 {serialNbrs.Count} 个，新箱号 {newLotNbr}，更新 {rows} 行，已写入替换日志。");
            return "";
        }

        /// <summary>
        /// 按分隔符拆分、去空、去重组件序列号
        /// </summary>
        private static List<string> ParseSerialNbrs(string text)
        {
            // Null or empty text gives an empty list, which both callers treat as nothing entered.
            var result = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in text.Split(SerialSplitters, StringSplitOptions.RemoveEmptyEntries))
            {
                var serial = item.Trim();
                // For example, "A1, a1\nB2" splits into "A1", "a1" and "B2". The second entry
                // matches "A1" without regard to case, so the result is ["A1", "B2"] and keeps the
                // first spelling seen.
                if (serial.Length > 0 && set.Add(serial))
                {
                    result.Add(serial);
                }
            }
            return result;
        }

        /// <summary>
        /// 生成错误提示中的详情串，最多保留 MaxDetailCount 项
        /// </summary>
        private static string BuildDetails(List<string> details)
        {
            if (details == null || details.Count == 0)
            {
                return "";
            }
            // With 5 items this joins the first 3 with "；" and appends the localized suffix
            // carrying the full count 5. With 3 or fewer items only the joined text is returned.
            var text = string.Join("；", details.Take(MaxDetailCount));
            if (details.Count > MaxDetailCount)
            {
                return text + Lang.First2(21597, " 等 {0} 项", details.Count.ToString());
            }
            return text;
        }
    }

}
