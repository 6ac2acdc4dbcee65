/*
 * Converts a DataTable into an xlsx workbook with EPPlus and returns the workbook as bytes.
 * ExportExcel can filter and reorder the columns, write an optional bold heading row, write a bold
 * header row, and then write one sheet row per DataRow. GetExcelByPath opens a file that is
 * already on disk so it can be streamed.
 */
using System.Data;
using System.IO;
using System.Linq;
using OfficeOpenXml;

namespace WebMes_L8.Application.Services
{
    /// <summary>
    /// 导出Excel（EPPlus）：报表控制器把查询结果转成 DataTable 后写成 xlsx 工作簿。
    /// </summary>
    public static class ExcelExportHelper
    {
        /// <summary>
        /// MIME type for the bytes that ExportExcel returns, used when the workbook is sent as a
        /// response.
        /// </summary>
        public const string ExcelContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

        /// <summary>
        /// 写出工作簿：有标题时第一行为标题；showSrNo 时首列为序号；columnsToTake 非空时只取这些列（按其顺序）。
        /// </summary>
        public static byte[] ExportExcel(DataTable dataTable, string heading = "", bool showSrNo = false, params string[] columnsToTake)
        {
            // With no filter, every column is kept. Names in columnsToTake that match no column
            // are dropped without any error.
            var columns = dataTable.Columns.Cast<DataColumn>()
                .Where(c => columnsToTake == null || columnsToTake.Length == 0 || columnsToTake.Contains(c.ColumnName)).ToList();
            // Orders the kept columns by their position in columnsToTake. For example, {"B","A"}
            // puts column B first.
            if (columnsToTake != null && columnsToTake.Length > 0)
                columns = columns.OrderBy(c => System.Array.IndexOf(columnsToTake, c.ColumnName)).ToList();
            using (var package = new ExcelPackage())
            {
                // The worksheet is named after the heading, or "Sheet1" when there is no heading.
                var sheet = package.Workbook.Worksheets.Add(string.IsNullOrEmpty(heading) ? "Sheet1" : heading);
                int row = 1;
                if (!string.IsNullOrEmpty(heading))
                {
                    sheet.Cells[row, 1].Value = heading;
                    sheet.Cells[row, 1].Style.Font.Bold = true;
                    row++;
                }
                // When showSrNo is set, column 1 holds the serial number and the data columns
                // shift one column to the right.
                int first = showSrNo ? 2 : 1;
                if (showSrNo) sheet.Cells[row, 1].Value = "#";
                for (int c = 0; c < columns.Count; c++)
                {
                    sheet.Cells[row, first + c].Value = columns[c].ColumnName;
                    sheet.Cells[row, first + c].Style.Font.Bold = true;
                }
                int n = 0;
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Data starts on the row after the header row. With a heading, the heading is
                    // on row 1, the header on row 2 and the data from row 3, and n counts 1, 2, 3
                    // and so on.
                    row++; n++;
                    if (showSrNo) sheet.Cells[row, 1].Value = n;
                    for (int c = 0; c < columns.Count; c++)
                    {
                        var value = dr[columns[c]];
                        // DBNull is written as null so the cell stays empty.
                        sheet.Cells[row, first + c].Value = value == System.DBNull.Value ? null : value;
                    }
                }
                // The bytes are taken before the using block disposes the package.
                return package.GetAsByteArray();
            }
        }

        /// <summary>打开已导出的文件供下载。</summary>
        public static FileStream GetExcelByPath(string path)
        {
            // FileMode.Open throws if the file does not exist. The caller owns the returned stream
            // and must dispose it.
            return new FileStream(path, FileMode.Open, FileAccess.Read);
        }
    }
}
