/*
 * Starts an endless background loop that calls Run again and again with a long pause between
 * calls.
 */
using Apewer;
using Apewer.Source;
using System.Data.Common;
using System.Data.SqlClient;

namespace WebMes_L8.Application.Crons
{
    public partial class DeleteApiReceivedLog
    {
        private const string LogSender = "Cron";


        public static void InBackground()
        {
            RuntimeUtility.InBackground(() =>
            {
                while (true)
                {
                    // The sleep of 1000*3600*8 = 28,800,000 ms begins only after Run returns, so
                    // passes are that far apart plus the time Run takes.
                    Run();
                    // 每8小时执行一次
                    RuntimeUtility.Sleep(1000 * 3600 * 8);
                }
            });
        }
    }
}
