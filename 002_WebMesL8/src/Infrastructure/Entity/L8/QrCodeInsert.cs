/*
 * Maps QrCodeInsert in mes_main, which records an imported QR code together with the importing
 * user and a text timestamp.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("QrCodeInsert", "mes_main", AllProperties = true)]
    [Caption("二维码导入")]
    [SqlSugar.SugarTable("QrCodeInsert", "mes_main")]
    public class QrCodeInsert
    {
        /// <summary>
        /// Key for the Apewer mapping only; SqlSugar sees no key on this class.
        /// </summary>
        [Caption("二维码")]
        [Source.PrimaryKey]
        public string qrCode { get; set; }

        [Caption("用户名")]
        public string username { get; set; }

        [Caption("时间")]
        public string createDate { get; set; }
    }
}
