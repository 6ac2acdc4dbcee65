/*
 * Maps a license record onto the config_license_cert table in the mes_main schema through Apewer
 * attributes, keeping a numeric save stamp and the license content text.
 */
using System;
using Apewer;
using Apewer.Source;
using One.MesPortal.License;
namespace WebMes_L8.Infrastructure.Entity.MesMain
{
    /// <summary> 许可证 </summary> 
    [Caption("许可证")]
    [Table("config_license_cert", "mes_main")]
    public sealed class ConfigLicenseCert : Record, IRecordPrimaryKey
    {
        /// <summary> 保存时间 </summary>
        [Caption("保存时间")]
        [Column("stamp", ColumnType.NVarChar, 191)]
        public Int64 Stamp
        {
            get;
            set;
        }
        /// <summary> 许可证内容 </summary>
        [Caption("许可证内容")]
        [Column("content", ColumnType.NVarChar255, 191)]
        public String Content
        {
            get;
            set;
        }
        /// <summary> 存储时间字符串 </summary>
        public String StampDesc
        {
            get
            {
                // Derived on every read from Stamp through the Apewer DateTime and Lucid
                // extensions, so it follows any change to Stamp.
                return Stamp.DateTime().Lucid();
            }
        }
        /// <summary> 许可证实例 </summary>
        public LicenseCert Cert
        {
            // Has no Column attribute, unlike Stamp and Content, and holds a LicenseCert object
            // beside the stored text.
            get;
            set;
        }
    }
}
