/*
 * Gathers what a pending-inspection screen shows for one serial: the newest EL image path, turned
 * into an HTTP URL from FTP settings, and a text summary of this year's defects for that serial.
 * It also returns the latest serial requested at a station and lists active workstations. Visit
 * imports and process lists go straight to the injected IELTestDataService. GetDhjPic runs
 * PrivateGetDhjPic under a lock keyed by the vid. That method runs two queries in order, because
 * the level-2 EL lookup supplies the virtual_id that the main-database defect query filters on.
 * Each query opens and disposes its own connection from Config.
 */
using Apewer;
using Apewer.Source;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.Production
{
    /// <summary>
    /// 待混检服务
    /// </summary>
    public class DhjService : IDhjService
    {
        /// <summary>
        /// Injected service that supplies the FTP settings used to build image URLs, the process
        /// list and the visit import.
        /// </summary>
        private readonly IELTestDataService _ielTestDataService;
        /// <summary>
        /// 待混检服务构造函数
        /// </summary>
        /// <param name="eLTestDataService"></param>
        public DhjService(IELTestDataService eLTestDataService)
        {
            _ielTestDataService = eLTestDataService;
        }

        /// <summary>
        /// 获取待混检照片
        /// </summary>
        /// <returns></returns>
        public DhjPic GetDhjPic(string vid)
        {
            // The lock key contains the vid, so calls for the same serial run one at a time while
            // calls for different serials do not share a key.
            return StringLocker.InLock<DhjPic>("DhjService.GetDhjPic : " + vid, () => PrivateGetDhjPic(vid));
        }

        private DhjPic PrivateGetDhjPic(string vid)
        {
            // Only the most recent EL record for the serial is read, chosen by wks_visit_date.
            var sql = @"SELECT top 1 serial_nbr,el_path FROM mes_level2_iface.dbo.el WHERE serial_nbr = @vid ORDER BY wks_visit_date DESC";

            DhjPic tmp = new DhjPic();
            string virtual_id = "", el_path = "";
            using (SqlClient db = Config.MesLevel2())
            {
                // A null vid is sent as an empty string so the parameter always has a value.
                using (IQuery query = db.Query(sql, new IDataParameter[] { new SqlParameter("@vid", vid ?? "") }))
                {
                    // Any row count other than exactly one leaves virtual_id and el_path empty,
                    // and the defect query below then runs with an empty virtual_id.
                    if (query.Rows == 1)
                    {
                        virtual_id = query.Text(0, 0) ?? "";
                        el_path = query.Text(0, 1) ?? "";
                    }
                }
            }
            string Message = null;
            // With no image path, no settings are read, no message is set and el_path is returned
            // empty.
            if (el_path.NotEmpty())
            {
                // 拼接显示路径
                string url_path = string.Join("/", el_path.Split('/').Select(x => x.EncodeUrl().Replace("+", "%20")).ToArray());
                // A leading '/' lets the path be appended directly after the host and port text.
                url_path = Apewer.TextUtility.AssureStarts(url_path, "/", true);

                // 取网站地址
                var ftpsetting = _ielTestDataService.GetFtpSetting();
                // Empty settings only set the message and do not stop the method; neither entry
                // below can then be found, so el_path keeps its raw stored value.
                if (ftpsetting.Count == 0)
                {
                    Message = Lang.KH2(130602L, "未获取服务器配置数据，请检查FTPSetting表");
                }
                string text = "";
                // If an ELHTTPPORT entry exists, its Port plus ':' is inserted between the address
                // and the path; otherwise nothing is inserted.
                var httpport = ftpsetting.Find(s => s.Sort == "ELHTTPPORT");
                if (httpport != null)
                {
                    text = httpport.Port + ":";
                }
                // Without a DHPHOTOUPLOAD entry the URL is never built, and el_path stays the
                // original unencoded relative path rather than url_path.
                var photoupload = ftpsetting.Find(s => s.Sort == "DHPHOTOUPLOAD");
                if (photoupload != null)
                {
                    var Url = "http://" + photoupload.Address + text + url_path;
                    el_path = Url;
                }
            }

            // Midnight on 1 January of the current local year, so only defects created this year
            // are summarized.
            var tt = new DateTime(DateTime.Now.Year, 1, 1);
            string defects = "";
            var sql2 = @"SELECT virtual_id,stringcode,defectname,defectnum FROM [mes_main].[dbo].[dh_defects]
                                WHERE virtual_id = @virtual_id AND create_date >= @create_date ";
            using (SqlClient db = Config.MesMain())
            {
                var query2 = db.Query(sql2, new IDataParameter[] { new SqlParameter("@virtual_id", virtual_id), new SqlParameter("@create_date", tt) });
                var count = query2.Rows;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Columns 1–3 are stringcode, defectname and defectnum, and each row
                        // appends one location/type/count segment ending in '；'.
                        defects += "位置：" + query2.Text(i, 1) + "，类型：" + query2.Text(i, 2) + "，数量：" + query2.Text(i, 3) + "；";
                    }
                    // The ID prefix is added only when at least one defect row exists; with no
                    // rows, defects stays empty.
                    defects = "ID：" + virtual_id + "；" + defects;
                }
            }
            tmp.virtual_id = virtual_id;
            tmp.el_path = el_path;
            tmp.message = Message;
            tmp.defects = defects;
            return tmp;
        }

        /// <summary>
        /// 获取待混检序列号
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        public string GetVid(string station)
        {
            string serial = string.Empty;
            var sql = @"SELECT
                            top 1 vid
                        FROM
                            mes_level2_iface.dbo.vid_sel_request_log
                        WHERE
                            wks_id = @station
                        ORDER BY
                            visit_time DESC";
            using (SqlClient db = Config.MesLevel2())
            {
                var query = db.Query(sql, new IDataParameter[] { new SqlParameter("@station", station ?? "") });
                // A failed query throws an exception whose message is the SQL text, while a
                // successful query with no rows returns string.Empty.
                if (!query.Success)
                {
                    throw new Exception(sql);
                }
                if (query.Rows> 0)
                {
                    serial = query.Text(0, "vid");
                }
            }
            return serial;
        }

        /// <summary>
        /// 待混检数据导入
        /// </summary>
        /// <param name="vid"></param>
        /// <param name="area_code"></param>
        /// <param name="line"></param>
        /// <param name="result"></param>
        /// <param name="createuser"></param>
        /// <returns></returns>
        public string InserttwoDhvisit(string vid, string area_code, string line, string result, string createuser)
        {
            // The record copies the arguments unchanged and is stamped from the current local
            // time; the method returns whatever string ImportDHvisit returns.
            dhqc_visit dhqc_visit = new dhqc_visit()
            {
                vid = vid,
                areacode = area_code,
                line = line,
                result = result,
                create_user = createuser,
                create_date = DateTime.Now.Lucid()
            };
            return _ielTestDataService.ImportDHvisit(dhqc_visit);
        }

        /// <summary>
        /// 获取制程list
        /// </summary>
        /// <returns></returns>
        public List<df_processes> getProcessList()
        {
            return _ielTestDataService.getProcessList();
        }

        /// <summary>
        /// 工作站集合
        /// </summary>
        /// <param name="area"></param>
        /// <param name="line"></param>
        /// <param name="process"></param>
        /// <returns></returns>
        public List<config_workstation> GetWksList(string area, string line, string process)
        {
            // All active workstations are loaded and then filtered in memory by exact,
            // case-sensitive equality on area, line and process, so a null argument matches only
            // rows whose column is null.
            var sql = @"SELECT * FROM [dbo].[config_workstation] WHERE active_flag = 1";
            using (SqlClient db = Config.MesMain())
            {
                return db.Query(sql).Fill<config_workstation>().Where(x => x.area_code == area && x.line_id == line && x.process_code == process).ToList();
            }
        }

        /// <summary>
        /// 待混检照片
        /// </summary>
        public class DhjPic
        {
            /// <summary>
            /// Holds a full HTTP URL when the settings allow one; otherwise it holds the raw stored
            /// path or an empty string.
            /// </summary>
            public string el_path { get; set; }

            public string virtual_id { get; set; }

            public string message { get; set; }

            public string defects { get; set; }
        }
    }
}
