using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// FTP 站点。
    /// </summary>
    [Caption("FTP 站点")]
    [Table("FTPSetting", "mes_main", AllProperties = true)]
    [SugarTable("FTPSetting", "mes_main")]
    public class FTPSetting
    {
        /// <summary>
        /// ID。
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public Int32 Id { get; set; }

        /// <summary>
        /// FTP账号。
        /// </summary>
        [Caption("FTP账号")]
        public String Account { get; set; }

        /// <summary>
        /// FTP密码。
        /// </summary>
        [Caption("FTP密码")]
        public String Password { get; set; }

        /// <summary>
        /// 开始时间。
        /// </summary>
        [Caption("开始时间")]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 端口。
        /// </summary>
        [Caption("端口")]
        public String Port { get; set; }

        /// <summary>
        /// FTP服务器地址。
        /// </summary>
        [Caption("FTP服务器地址")]
        public String Address { get; set; }

        /// <summary>
        /// 前后EL区分开。
        /// </summary>
        [Caption("前后EL区分开")]
        public String Sort { get; set; }

    }
}
