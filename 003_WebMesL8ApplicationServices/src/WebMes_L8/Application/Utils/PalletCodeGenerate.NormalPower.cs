/*
 * Finds the power gear label for a module serial number. It reads the serial's measured pmax and
 * its work order through raw SQL queries. It then loads that work order's gear rows of the type
 * chosen by the pack type and returns the Gear of a row whose bounds contain pmax. An empty string
 * comes back when no row matches.
 */
using System;
using System.Linq;
using WebMes_L8.Domain.Enum;

namespace WebMes_L8.Application.Utils
{
    public partial class PalletCodeGenerate
    {
        private string GetNormalPower(string serial_nbr, int packType)
        {
            var normalPower = "";
            // Single quotes are doubled so that a quote inside the serial stays within the SQL
            // string literal; for example, A'1 becomes A''1.
            var safeSerialNbr = serial_nbr?.Replace("'", "''");
            var sql = "select pmax from mes_level2_iface.dbo.iv where serial_nbr = '" + safeSerialNbr + "'";
            decimal pmax = _workOrderRepository.GetBySQL(sql).ToList<dynamic>()?.FirstOrDefault()?.pmax;
            var sql2 = @"
                                        select b.customer 
                                        from mes_main.dbo.assembly_status a
                                        left join mes_main.dbo.wo_mfg b on a.workorder = b.workorder
                                        where a.serial_nbr = '" + safeSerialNbr + @"'";

            string customer = _workOrderRepository.GetBySQL(sql2).ToList<dynamic>()?.FirstOrDefault()?.customer;

            var sql3 = "select workorder from mes_main.dbo.assembly_status where serial_nbr = '" + safeSerialNbr + "'";
            string workOrder = _workOrderRepository.GetBySQL(sql3).ToList<dynamic>()?.FirstOrDefault()?.workorder;

            var sql4 = @"SELECT top 1000 a.WorkOrder,a.Gear,a.Max,a.Min,a.Type,b.Value
                            FROM NormalGear a
                            left join WoSettingOption b on a.OptionId = b.Id
                            where a.WorkOrder = '" + workOrder?.Replace("'", "''") + @"'";
            // Normal packing reads NormalPowerGear rows, and every other pack type reads
            // FallPowerGear rows.
            if (packType == (int)PackTypeEnum.正常包装)
            {
                sql4 += "and a.Type = 'NormalPowerGear'";
            }
            else
            {
                sql4 += "and a.Type = 'FallPowerGear'";
            }

            var normalGears = _workOrderRepository.GetBySQL(sql4);
            if (normalGears.Any())
            {
                foreach (dynamic gear in normalGears)
                {
                    string gearSqlType = gear.Value as string;
                    // Value says which bounds are inclusive: ≤Pmax< keeps Min and drops Max, so
                    // with Min 400 and Max 405 a pmax of 405 misses that row but matches a <Pmax≤
                    // row with the same bounds.
                    switch (gearSqlType)
                    {
                        case "≤Pmax<":
                            if (gear.Max > pmax && gear.Min <= pmax)
                            {
                                // The loop does not stop at a match, so when several rows match,
                                // the last one in query order wins.
                                normalPower = gear.Gear;
                            }
                            break;
                        case "<Pmax≤":
                            if (gear.Max >= pmax && gear.Min < pmax)
                            {
                                normalPower = gear.Gear;
                            }
                            break;
                        case "≤Pmax≤":
                            if (gear.Max >= pmax && gear.Min <= pmax)
                            {
                                normalPower = gear.Gear;
                            }
                            break;
                        default:
                            // Rows whose Value is null or any other text are skipped.
                            continue;
                    }
                }
            }
            return normalPower;
        }
    }
}
