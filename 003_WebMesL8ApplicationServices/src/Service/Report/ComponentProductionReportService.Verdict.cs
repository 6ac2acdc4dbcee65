/*
 * Writes uploaded IV test rows and component verdict rows into SQL Server tables, reads verdicts
 * back with optional filters, and passes cell defect list, save and delete calls through to
 * repositories. Each import builds one literal INSERT per row from the model list and runs it
 * through _elHistControlRepository. A failed row does not stop the loop: its message is collected,
 * and an empty return string means no row failed. EscapeSql and SqlNumber turn row values into SQL
 * literals for every generated statement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// Returns the concatenated failure text, which is empty when every row succeeded or when
        /// model.list has no rows.
        /// </summary>
        public string IVInport(IVInportModel model)
        {
            string strMessage = "";
            foreach (var item in model.list)
            {
                // Numeric fields go through SqlNumber, so they become bare numbers or quoted text.
                // temp, ivfile_path and std_isc are NULL, dlbz and operator are empty, Insol is 0,
                // createtype is 'import', and wks_visit_date comes from the server's GETDATE().
                string strSql = @"INSERT INTO [mes_level2_iface].[dbo].[iv_hist] ([serial_nbr], [wks_id], [pmax], [voc], [isc], [ff], [vpm], [ipm], [rs], [rsh], [eff], [env_temp], [surf_temp], [temp], [ivfile_path], [sun_ref], [std_isc], [dlbz], [Insol], [operator],[createtype],[wks_visit_date]) 
VALUES (N'"+EscapeSql(item.组件序列号)+"', N'"+EscapeSql(item.测试机台号)+"',  "+SqlNumber(item.Pmax)+", "+SqlNumber(item.VOC)+", "+SqlNumber(item.ISC)+", "+SqlNumber(item.FF)+", "+SqlNumber(item.VPM)+", "+SqlNumber(item.IPM)+", "+SqlNumber(item.RS)+", "+SqlNumber(item.RSH)+", "+SqlNumber(item.EFF)+", "+SqlNumber(item.Envtmp)+", "+SqlNumber(item.Tmod)+", NULL, NULL, N'"+EscapeSql(item.SUN_REF)+"', N'', NULL, 0, N'',N'import',GETDATE())";
                var res = _elHistControlRepository.Execute(strSql);
                if (!res.Success)
                {
                    // Failure texts are appended with no separator between rows.
                    strMessage += item.组件序列号 + Lang.KH2(20479L, "导入失败") + res.Message;
                }

            }
            return strMessage;

        }
        public string ComponentVerdict(ComponentVerdictModel model)
        {
            string strMessage = "";
            foreach (var item in model.list)
            {
                // Every column, including the 时间 date, is sent as an N'' text literal, so SQL
                // Server converts it on insert and rejects the row if the text cannot be
                // converted.
                var strSql = @"INSERT INTO [mes_main].[dbo].[ComponentVerdict] ([serial_nbr],[module_type],[problem],[slice_position],[grade],[responsible_team],[judge],[create_date],[remarks],[review_results],[summary]) 
VALUES (N'"+EscapeSql(item.序列号)+"', N'"+EscapeSql(item.规格)+"',N'"+EscapeSql(item.问题)+"', N'"+EscapeSql(item.片位)+"', N'"+EscapeSql(item.等级)+"', N'"+EscapeSql(item.责任班组)+"', N'"+EscapeSql(item.判定人)+"', N'"+EscapeSql(item.时间)+"', N'"+EscapeSql(item.备注)+"', N'"+EscapeSql(item.评审结果)+"', N'"+EscapeSql(item.小结)+"')";
                var res = _elHistControlRepository.Execute(strSql);
                if (!res.Success)
                {
                    strMessage += Lang.KH2(20958L, "【{0}】导入失败【{1}】", item.序列号, res.Message);
                }
            }
            return strMessage;
        }

        /// <summary>
        /// Each non-empty argument appends one filter, and "where 1=1" lets every filter start with
        /// "and". For example, grade "A" alone gives "where 1=1 and grade='A'".
        /// </summary>
        public List<searchComponentVerdictList> GetComponentVerdict(string serial_nbr, string grade, string create_date, string endtime)
        {
            var sqlWhere = string.Empty;
            if (serial_nbr.NotEmpty())
            {
                sqlWhere = $"{sqlWhere}and serial_nbr='{EscapeSql(serial_nbr)}'";
            }

            if (grade.NotEmpty())
            {
                sqlWhere = $"{sqlWhere}and grade='{EscapeSql(grade)}'";
            }
            if (create_date.NotEmpty())
            {
                // Together with the endtime filter, this makes an inclusive range on create_date,
                // with both bounds passed as text for the server to compare.
                sqlWhere = $"{sqlWhere}and create_date>='{EscapeSql(create_date)}'";
            }
            if (endtime.NotEmpty())
            {
                sqlWhere = $"{sqlWhere}and create_date<='{EscapeSql(endtime)}'";
            }
            // The aliases give the result columns the same Chinese names that ComponentVerdict
            // reads from its rows.
            string strSql = $@"select serial_nbr 序列号,module_type 规格,problem 问题,slice_position 片位,grade 等级,responsible_team 责任班组,
                            judge 判定人,create_date 时间,remarks 备注,review_results 评审结果,summary 小结
                            from mes_main.dbo.ComponentVerdict
                            where 1=1 {sqlWhere}    
                    ";
            return _elHistControlRepository.Query<searchComponentVerdictList>(strSql).ToList();

        }

        public List<SetELSiteModel> GetElSiteList(GetELSiteModel model)
        {
            return _dfSourceRepository.ListGetElSiteList(model);
        }

        public List<cell_defect_detail> ListGetCellDefectDetail(CellDefecListResquest requst, string userName)
        {
            return _cellDefectDetailRepository.ListGetCellDefectInfo(requst, userName);
        }

        /// <summary>
        /// The repository returns an error text, and null or whitespace counts as success. msg
        /// receives that text either way.
        /// </summary>
        public bool AddOrEditCellDefectDetail(CellDefectAddOrEditRequest request, string userName, ref string msg)
        {
            var tempMsg= _cellDefectDetailRepository.OperateCellDefect(request, userName);
            msg = tempMsg;
            return string.IsNullOrWhiteSpace(tempMsg);
        }

        /// <summary>
        /// Follows the same rule: success when the repository returns null or whitespace, and msg
        /// carries the repository text.
        /// </summary>
        public bool DelelteCellDefectDetail(CellDefectDetailDeleteRequest request, ref string msg)
        {
            var tempMsg = _cellDefectDetailRepository.DeleteCellDefect(request);
            msg = tempMsg;
            return string.IsNullOrWhiteSpace(tempMsg);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Neil
        /// becomes O''Neil. A null value yields null, which string concatenation turns into empty,
        /// giving N''.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Text that parses as a decimal is emitted unquoted in invariant form: " 3.20 " gives
        /// 3.20, and "1e3" gives 1000 because NumberStyles.Float allows exponents. Anything else,
        /// such as "12,3", becomes a quoted N'12,3'. A null value yields N''.
        /// </summary>
        private static string SqlNumber(object value)
        {
            var text = Convert.ToString(value, CultureInfo.InvariantCulture)?.Trim();
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return "N'" + EscapeSql(text) + "'";
        }
    }

    public class Material
    {
        public string 物料类型 { get; set; }
        public string 属性名 { get; set; }
        public string 属性值 { get; set; }
        public string 子批号 { get; set; }
        public string 母批号 { get; set; }
        public string 站点 { get; set; }
        public string 厂商 { get; set; }
    }
}
