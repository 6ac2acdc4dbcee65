/*
 * Builds an image's HTTP URL from mes_main FTPSetting rows. The row whose Sort is the process code
 * gives the host, the ELHTTPPORT row gives an optional port, and path is appended unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace WebMes_L8.Application.Services.Service
{
    /// <summary>
    /// 图片的 HTTP 地址：图片服务器地址取 FTPSetting 中 Sort 为工序代码的记录，端口取 Sort 为 ELHTTPPORT 的记录
    /// （与 ELTestDataController 的 getpicurl 相同）。
    /// </summary>
    public static class StorageService
    {
        public static string GetImageHttpUrl(string processCode, string path)
        {
            using (var db = Config.MesMain())
            {
                var address = Setting(db, processCode, "Address");
                if (string.IsNullOrEmpty(address))
                {
                    throw new Exception("未获取到工序【" + processCode + "】的图片服务器配置，请检查FTPSetting表");
                }
                var port = Setting(db, "ELHTTPPORT", "Port");
                return "http://" + address + (string.IsNullOrEmpty(port) ? "" : ":" + port) + path;
            }
        }

        /// <summary>
        /// Runs a parameterized query, with null sort sent as "", and returns null when no row
        /// matches.
        /// </summary>
        private static string Setting(Apewer.Source.SqlClient db, string sort, string column)
        {
            var sql = "select top 1 Address, Port from mes_main.dbo.FTPSetting where Sort = @sort";
            using (var query = db.Query(sql, new IDataParameter[] { new SqlParameter("@sort", sort ?? "") }))
            {
                return query.Rows > 0 ? query.Text(0, column) : null;
            }
        }
    }
}
