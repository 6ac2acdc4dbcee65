/*
 * Gathers what a pending-inspection screen shows for one serial within a given process: the newest
 * EL image path, turned into an HTTP URL through StorageService, and a text summary of this year's
 * defects for that serial. It also returns the latest serial requested at a station, the process
 * code configured for a station, and active workstations filtered by area, line and process. Visit
 * imports and process lists go straight to the injected IELTestDataService. GetDhjPic runs
 * PrivateGetDhjPic under a lock keyed by the vid. That method runs two queries in order, because
 * the level-2 EL lookup supplies the virtual_id that the main-database defect query filters on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Apewer;
using Apewer.Source;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.Production
{
    public class DhjService : IDhjService
    {


        /// <summary>
        /// Injected service used only for the visit import and the process list.
        /// </summary>
        private readonly IELTestDataService _ielTestDataService;
        public DhjService(IELTestDataService eLTestDataService)
        {
            _ielTestDataService = eLTestDataService;
        }

        public DhjPic GetDhjPic(string vid, string processCode)
        {
            // The lock key holds only the vid, not the process code, so calls for the same vid
            // with different process codes still wait on each other.
            return StringLocker.InLock("DhjService.GetDhjPic : " + vid, () =>
            {
                return PrivateGetDhjPic(vid, processCode);
            });
        }

        private DhjPic PrivateGetDhjPic(string vid, string processCode)
        { 
            // Only the newest EL record for this serial within the given process is read, chosen
            // by wks_visit_date.
            var sql = "SELECT top 1 serial_nbr,el_path FROM mes_level2_iface.dbo.el WHERE serial_nbr = @vid " +
                "AND process_code = @processCode ORDER BY wks_visit_date DESC";
            // Null arguments are sent as empty strings so each parameter always has a value.
            var parameters = new IDataParameter[]
            {
                new global::System.Data.SqlClient.SqlParameter("@vid", vid ?? ""),
                new global::System.Data.SqlClient.SqlParameter("@processCode", processCode ?? "")
            };
            var reVal = new DhjPic();
            var virtualId = "";
            var singlePath = "";
            using (SqlClient sqlClient = Config.MesLevel2())
            {
                using (var rs = sqlClient.Query(sql, parameters))
                {
                    // Only an exactly one-row result is read; otherwise virtualId and singlePath
                    // stay empty, and the defect query below then runs with an empty virtual_id.
                    if (rs.Rows == 1)
                    {
                        virtualId = rs.Text(0, 0) ?? "";
                        singlePath = rs.Text(0, 1) ?? "";
                    }
                }
            }

            string message = null;

            // An empty path skips URL building, so el_path is returned empty.
            if (singlePath.NotEmpty())
            {
                // Each segment is encoded on its own so the '/' separators survive, and any '+' is
                // rewritten as '%20'.
                var path = singlePath.Split('/').Select(x => x.EncodeUrl().Replace("+", "%20")).ToArray().Join("/");
                // The path is made to start with '/' before it is handed to StorageService.
                path = path.AssureStarts("/");
                // The raw relative path is replaced by the value StorageService returns for the
                // DHPHOTOUPLOAD key and the encoded path.
                singlePath = StorageService.GetImageHttpUrl("DHPHOTOUPLOAD", path);
            }

            //已经查询到图片路径
            //开始获取该ID的缺陷统计
            DateTime yearStart = new DateTime(day: 1, month: 1, year: DateTime.Now.Year);//获取今年数据
            var defect_txt = "";
            // Rows are matched by the virtual_id from the EL lookup and limited to those created
            // on or after midnight, 1 January of the current local year.
            var sql1 = $@"SELECT virtual_id,stringcode,defectname,defectnum FROM [mes_main].[dbo].[dh_defects]
                                WHERE virtual_id = @virtualId AND create_date >= @createDate ";
            var parameters1 = new IDataParameter[]
            {
                new global::System.Data.SqlClient.SqlParameter("@virtualId", virtualId),
                new global::System.Data.SqlClient.SqlParameter("@createDate", yearStart)
            };
            using (SqlClient sqlClient = Config.MesMain())
            {
                var query = sqlClient.Query(sql1, parameters1);
                var qrows = query.Rows;
                if (qrows > 0)
                {
                    for (int i = 0; i < qrows; i++)
                    {
                        //缺陷位置stringcode，缺陷名，缺陷数量

                        defect_txt += "位置：" + query.Text(i, 1) + "，类型：" + query.Text(i, 2) + "，数量：" + query.Text(i, 3) + "；";
                    }
                    // The ID prefix is added only when at least one defect row exists; with no
                    // rows, defects stays empty.
                    defect_txt = "ID：" + virtualId + "；" + defect_txt;
                }
            }


            reVal.virtual_id = virtualId;
            reVal.el_path = singlePath;
            reVal.message = message;
            reVal.defects = defect_txt;
            return reVal;
        }


        public string GetVid(string station)
        {
            var reVal = string.Empty;
            var sql = @"SELECT
                            top 1 vid
                        FROM
                            mes_level2_iface.dbo.vid_sel_request_log
                        WHERE
                            wks_id = @station
                        ORDER BY
                            visit_time DESC";
            var parameters = new IDataParameter[]
            {
                new global::System.Data.SqlClient.SqlParameter("@station", station ?? "")
            };
            using (SqlClient sqlClient = Config.MesLevel2())
            {
                var rs = sqlClient.Query(sql, parameters);
                // A failed query throws an exception whose message is the SQL text, while a
                // successful query with no rows returns string.Empty.
                if (!rs.Success)
                {
                    throw new Exception(sql);
                }

                if (rs.Rows > 0)
                    reVal = rs.Text(0, "vid");
            } 
            return reVal;
        }

        public string GetProcessCodeByStation(string station)
        {
            var reVal = string.Empty;
            // There is no ORDER BY, so if a station id appears on several rows, the process_code
            // of whichever row comes back first is used.
            var sql = @"SELECT process_code FROM [dbo].[config_workstation] WHERE wks_id = @station";
            var parameters = new IDataParameter[]
            {
                new global::System.Data.SqlClient.SqlParameter("@station", station ?? "")
            };
            using (SqlClient sqlClient = Config.MesMain())
            {
                var rs = sqlClient.Query(sql, parameters);
                if (!rs.Success)
                {
                    throw new Exception(sql);
                }
                // An unconfigured station yields string.Empty, and passing that to GetDhjPic
                // matches only EL rows with an empty process_code.
                if (rs.Rows > 0)
                    reVal = rs.Text(0, "process_code");
            }
            return reVal;
        }

        public string InserttwoDhvisit(string vid, string area_code, string line, string result, string createuser)
        {
            // The record copies the arguments unchanged and is stamped from the current local
            // time; the method returns whatever string ImportDHvisit returns.
            var dhvisit = new dhqc_visit()
            {
                vid = vid,
                areacode = area_code,
                line = line,
                result = result,
                create_user = createuser,
                create_date = DateTime.Now.Lucid()
            };

            return _ielTestDataService.ImportDHvisit(dhvisit);
        }



        public List<df_processes> getProcessList()
        {
            return _ielTestDataService.getProcessList();
        }

        public List<config_workstation> GetWksList(string area, string line, string process)
        {
            var reVal = new List<config_workstation>();
            // All active workstations are loaded, and the filtering happens in memory below.
            var sql = $@"SELECT * FROM [dbo].[config_workstation] WHERE active_flag = 1";
            using (SqlClient sqlClient = Config.MesMain())
            {
                var rs = sqlClient.Query(sql);
                var rsQuery = SourceUtility.Fill<config_workstation>(rs);
                // Matching uses exact, case-sensitive equality on all three fields, so a null
                // argument matches only rows whose column is null.
                var list = rsQuery.Where(x => x.area_code == area && x.line_id == line && x.process_code == process).ToList();
                reVal = list;
            }
            return reVal;
        }

        public class DhjPic
        {
            /// <summary>
            /// Holds the URL from StorageService when an image path was found; otherwise it is
            /// empty.
            /// </summary>
            public string el_path { get; set; }
            public string virtual_id { get; set; }
            public string message { get; set; }
            public string defects { get; set; }
        }
    }
}
