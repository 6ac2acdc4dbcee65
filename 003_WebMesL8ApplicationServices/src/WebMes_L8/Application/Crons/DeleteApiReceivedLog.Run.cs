using System;
using System.Data;
using System.Data.SqlClient;
using Apewer;

namespace WebMes_L8.Application.Crons
{
    public partial class DeleteApiReceivedLog
    {
        /// <summary>
        /// API 接收日志的保留天数，与日志文件的保留天数（Logger.Default.FileReserved）相同。
        /// </summary>
        private const int ReservedDays = 30;

        /// <summary>
        /// 删除超过保留天数的 API 接收日志（api_recived_log）；错误只写日志，不抛出。
        /// </summary>
        public static void Run()
        {
            try
            {
                using (var mesmain = Config.MesMain())
                {
                    var sql = "delete from api_recived_log where create_time < @time";
                    var parameters = new IDataParameter[] { new SqlParameter("@time", DateTime.Now.AddDays(-ReservedDays)) };
                    var result = mesmain.Execute(sql, parameters);
                    if (!result.Success)
                    {
                        Logger.Write(LogSender, "删除 API 接收日志失败。", result.Message);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogSender, "删除 API 接收日志失败。", ex.Message);
            }
        }
    }
}
