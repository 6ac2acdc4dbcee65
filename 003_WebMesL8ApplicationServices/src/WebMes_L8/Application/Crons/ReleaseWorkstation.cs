/*
 * Every ten seconds, a background loop marks config_workstation_idle rows idle again when they
 * have gone 30 seconds without an update. It stamps them as changed by 'system' and logs failures
 * instead of throwing.
 */
using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Application.Crons
{
    public class ReleaseWorkstation
    {
        private const string LogSender = "Cron";

        public static void Run()
        {
            try
            {
                using (var mesmain = Config.MesMain())
                {
                    // Example: a row last updated 35 s ago gets idle_flag = 1 and a fresh
                    // last_update, while one updated 20 s ago waits. With the 10 s loop, a row is
                    // released about 30 to 40 s after its last update.
                    var result = mesmain.Execute($"update config_workstation_idle set idle_flag = 1, last_update = getdate(), last_user = 'system' where last_update < DATEADD(second, -30, GETDATE())");
                    if (!result.Success)
                    {
                        Logger.Write("Cron", "释放机台失败。", result.Message);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Cron", "释放机台失败。", ex.Message);
            }
        }

        public static void InBackground()
        {
            RuntimeUtility.InBackground(() =>
            {
                new ReleaseWorkstation();
                while (true)
                {
                    // Run catches exceptions from the update itself, so a database error does not
                    // end this loop.
                    Run();
                    RuntimeUtility.Sleep(1000 * 10);
                }
            });
        }

    }
}
