/*
 * Runs forever in the background and, about once a second, deletes rows of
 * mes_main.dbo.batches_OriginBatches whose workorder is empty or null.
 */
using Apewer;
using Apewer.Source;
using System.Data.Common;
using System.Data.SqlClient;

namespace WebMes_L8.Application.Crons
{
    public class DeleteOriginalBatches
    {
        private const string LogSender = "Cron";


        public static void Run()
        {
            var sql = $"delete mes_main.dbo.batches_OriginBatches where (workorder = '' or workorder is null)";

            // The using block disposes the Config.MesMain connection once the delete has run.
            using (var mesmain = Config.MesMain())
            {
                var result = mesmain.Execute(sql);
            }

        }
        public static void InBackground()
        {
            RuntimeUtility.InBackground(() =>
            {
                while (true)
                {
                    // Any exception from Run is swallowed so the loop keeps going, and the
                    // one-second sleep still follows.
                    try
                    {
                        Run();
                    }
                    catch { }
                    RuntimeUtility.Sleep(1000);
                }
            });
        }

    }
}
