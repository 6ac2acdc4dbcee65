/*
 * Every five minutes, a background loop fills OrderData.FactoryProfile with Config.Profile
 * wherever it is null or empty, and logs failures instead of throwing.
 */
using Apewer;
using Apewer.Source;
using System;
using System.Data;
using System.Data.SqlClient;

namespace WebMes_L8.Application.Crons
{
    public class UpdateOrderDataProfile
    {
        private const string LogSender = "Cron";

        public static void Run()
        {
            try
            {
                using (var mesmain = Config.MesMain())
                {
                    // ISNULL maps null to an empty string, so both null and empty rows match, and
                    // rows that already carry a profile are left alone.
                    var sql = "update OrderData set FactoryProfile = @profile where ISNULL(FactoryProfile, '') = '' ";
                    // Config.Profile goes in as a SqlParameter instead of being spliced into the
                    // SQL text, and the interpolation turns it into a string first.
                    var parameters = new IDataParameter[] { new SqlParameter("@profile", $"{Config.Profile}") };
                    var result = mesmain.Execute(sql, parameters);
                    if (!result.Success)
                    {
                        Logger.Write("Cron", "自动更新订单Profile数据。", result.Message);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Cron", "自动更新订单Profile数据。", ex.Message);
            }
        }

        public static void InBackground()
        {
            RuntimeUtility.InBackground(() =>
            {
                new UpdateOrderDataProfile();
                while (true)
                {
                    Run();
                    // 1000 * 300 ms is 300 seconds, the five-minute interval, counted from when
                    // Run returns.
                    RuntimeUtility.Sleep(1000 * 300);
                }
            });
        }

    }
}
