/*
 * Issues an inspection-request number for a batch of pallets and returns the modules on those
 * pallets. It checks every pallet before it writes anything. It then advances a per-day counter
 * held in the seq_ctrl_checknbr row with area_code '1', builds the number from the date code and
 * the counter, stamps that number on the pallets and records the request in pallets_check. The
 * counter update only succeeds if the stored value is still the one that was read, so a caller
 * that read a value another caller has already moved gets an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        #region 报检
        /// <summary>
        /// 托盘报检：为录入的托盘（逗号或换行分隔）生成报检单号，写入 pallets_check 并回写 pack_pallets.check_nbr，
        /// 返回这些托盘中的组件列表。托盘不存在或在未审核的报检单中时抛出异常。
        /// (The body follows UpdateCheckStatePallets in QualityControlService.SecondConstructor.cs.)
        /// </summary>
        public List<object> getPalletListbyPalletnbr(string palletsstr, string username)
        {
            // Carriage returns are dropped and newlines become commas, so "P1\r\nP2,P3" splits
            // into P1, P2 and P3. Empty pieces from doubled separators or a trailing comma are
            // removed. Only the whole string is trimmed, so spaces inside an entry stay, and
            // repeated entries are kept.
            var pallets = palletsstr.Trim().Replace("\r", "").Replace("\n", ",").Split(",").Where(s => s != "").ToList();
            foreach (var t in pallets)
            {
                var info = _qcVisitRepository.Query<Infrastructure.Entity.L8.pack_pallets>("select * from mes_main.dbo.pack_pallets where pallet_nbr = @pallet_nbr", new[] { _qcVisitRepository.Parameter("pallet_nbr", t) });
                if (info.Length == 0)
                {
                    // Any unknown pallet aborts the whole batch before the counter or any pallet
                    // is touched.
                    throw new Exception(Lang.KH2(131179L, "查询不到托盘【{0}】信息", t));
                }

                // A pallet that already has a check number is refused only when that request's
                // status is 'W'. Any other status, or a number with no pallets_check row, lets the
                // pallet be given the new number.
                if (!string.IsNullOrEmpty(info[0].check_nbr))
                {
                    dynamic checkinfo = _qcVisitRepository.GetBySQL($@"select * from mes_main.dbo.pallets_check where check_nbr = '{info[0].check_nbr.Replace("'", "''")}' ").FirstOrDefault();
                    if (checkinfo != null && checkinfo.check_status == "W")
                    {
                        throw new Exception(Lang.KH2(131180L, "托盘【{0}】在未审核的报检单【{1}】中，生成报检单失败", t, info[0].check_nbr));
                    }
                }
            }

            // Two-digit year, month and day joined into a six-character date code, compared with
            // the stored date_code to decide between the two branches below.
            string timeStr = DateTime.Now.ToString("yy") + DateTime.Now.ToString("MM") + DateTime.Now.ToString("dd");
            var scc = _sccRepository.QuerySingle(it => it.area_code == "1");
            if (scc == null)
            {
                throw new Exception(Lang.KH2(131182L, "表seq_ctrl_checknbr中缺少配置信息"));
            }

            int currentCheckNbr;
            // Same day: the new number is the stored counter plus one. The WHERE on the old
            // seq_nbr and date_code acts as a compare-and-set, so if another request already moved
            // the counter, zero rows change and this call throws instead of reusing a number.
            if (scc.date_code == timeStr)
            {
                currentCheckNbr = scc.seq_nbr + 1;
                if (_qcVisitRepository.Execute("UPDATE dbo.seq_ctrl_checknbr SET seq_nbr = " + (scc.seq_nbr + 1).ToString() + @" where area_code = '1' and seq_nbr = @seq_nbr and date_code = @date_code", new[] { _qcVisitRepository.Parameter("seq_nbr", scc.seq_nbr), _qcVisitRepository.Parameter("date_code", timeStr) }).Rows < 1)
                {
                    throw new Exception(Lang.KH2(131183L, "更新流水号失败"));
                }
            }
            else
            {
                // New day: the counter restarts at 1. Only a row whose date_code differs from
                // today's, with null treated as '', is reset, so a second caller on the same new
                // day matches zero rows and throws.
                currentCheckNbr = 1;
                if (_qcVisitRepository.Execute(@"UPDATE dbo.seq_ctrl_checknbr SET seq_nbr =1,date_code = '" + timeStr + @"'  where area_code = '1' and isnull(date_code,'') <> @date_code", new[] { _qcVisitRepository.Parameter("date_code", timeStr) }).Rows < 1)
                {
                    throw new Exception(Lang.KH2(131183L, "更新流水号失败"));
                }
            }

            // Default form is prefix, date code and counter; for example, counter 7 gives
            // BJ1-<date code>-7. Two profiles replace it, and one of them puts the first entered
            // pallet at the end in place of a prefix.
            string checkNO = $"BJ1-{timeStr}-{currentCheckNbr}";
            switch (Config.Profile)
            {
                case "晶旭":
                    checkNO = $"LFJX-{timeStr}-{currentCheckNbr}";
                    break;
                case "seg":
                    checkNO = $"{timeStr}-{currentCheckNbr}-{pallets.FirstOrDefault()}";
                    break;
            }

            // Each pallet's single quotes are doubled and the list is joined into the body of an
            // IN list, so P1 and P2 become P1', 'P2, which the surrounding quotes close.
            string inList = string.Join("', '", pallets.Select(p => p?.Replace("'", "''")));
            // Fails only when no pallet row changed at all; if some entries match and others
            // don't, the call still proceeds.
            if (_qcVisitRepository.ExecuteSql(@"UPDATE dbo.pack_pallets  SET check_nbr='" + checkNO.Replace("'", "''") + @"'  WHERE pallet_nbr IN ( '" + inList + "' )") < 1)
            {
                throw new Exception(Lang.KH2(131184L, "更新托盘报检单号信息失败"));
            }

            // A null username becomes empty text in the concatenated SQL, so the operator column
            // gets ''.
            if (_qcVisitRepository.ExecuteSql("INSERT INTO dbo.pallets_check(check_nbr,operator,create_date) VALUES('" + checkNO.Replace("'", "''") + @"','" + username?.Replace("'", "''") + @"',GETDATE())") < 1)
            {
                throw new Exception(Lang.KH2(131185L, "记录报检单失败"));
            }

            // The inner join to assembly_status yields one row per module, so a pallet with no
            // modules adds no rows. The left join keeps pallets whose status has no description.
            string sqlresult = @"select b.serial_nbr,b.workorder,b.power_grade,b.current_grade,b.exterior_grade,b.el_grade,a.pallet_nbr,a.product_code,a.end_time,a.check_nbr,c.pallet_status_desc
                    from mes_main.dbo.pack_pallets a
                    inner join mes_main.dbo.assembly_status b  on a.pallet_nbr=b.pallet_nbr
                    left join mes_main.dbo.df_pallet_status c on a.pallet_status=c.pallet_status
                    where a.pallet_nbr in ( '" + inList + "' )";

            return _qcVisitRepository.GetBySQL(sqlresult);
        }
        #endregion
    }
}
