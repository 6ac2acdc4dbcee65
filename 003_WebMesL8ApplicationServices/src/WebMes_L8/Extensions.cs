/*
 * Extension methods that move data between ADO.NET DataTables and NPOI Excel workbooks, and read
 * single cells back as text or numbers. ToXls and ToXlsx both run ToExcel, which writes a header
 * row of column names and then one row per data row through AddRow. AddRow appends after the
 * sheet's last row and fills the row through AddCells. A finished workbook is then serialized with
 * ToStrem or ToBytes.
 */
using System;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using Apewer;

namespace WebMes_L8
{

    /// <summary>
    /// 为 NPOI 工作簿及相关类型提供扩展。
    /// </summary>
    public static partial class Extensions
    {

        /// <summary>
        /// 插入新行。
        /// </summary>
        /// <param name="sheet">工作表 ISheet 。</param>
        /// <param name="items">行数据。</param>
        /// <param name="style">单元格样式。传入 null 不做处理。</param>
        public static IRow AddRow(this ISheet sheet, object[] items, ICellStyle style = null)
        {
            if (sheet == null) throw new ArgumentNullException("sheet");
            // Each call appends exactly one row after the last existing one. On a sheet with no
            // rows NPOI reports LastRowNum as 0, so the first appended row is placed at index 0.
            var row = sheet.CreateRow(sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 1);
            return row.AddCells(items, style);
        }

        /// <summary>
        /// 为行插入单元格。
        /// </summary>
        /// <param name="row">行 IRow 。</param>
        /// <param name="items">单元格。</param>
        /// <param name="style">单元格样式。传入 null 不做处理。</param>
        public static IRow AddCells(this IRow row, object[] items, ICellStyle style = null)
        {
            if (row == null) throw new ArgumentNullException("row");
            if (items == null) throw new ArgumentNullException("items");
            // New cells start after the row's existing cells, so on a row already holding 3 cells,
            // two items land at column indexes 3 and 4.
            int count = row.Cells.Count;
            for (var i = 0; i < items.Length; i++)
            {
                var cell = row.CreateCell(count + i);
                object o = items[i];
                // Null and DBNull items still get a cell, left blank but styled, so later items
                // keep their column positions.
                if (o != null && !o.Equals(DBNull.Value))
                {
                    switch (o)
                    {
                        case string s: cell.SetCellValue(s); break;
                        case bool s: cell.SetCellValue(s); break;
                        case byte s: cell.SetCellValue(s); break;
                        case sbyte s: cell.SetCellValue(s); break;
                        case short s: cell.SetCellValue(s); break;
                        case ushort s: cell.SetCellValue(s); break;
                        case int s: cell.SetCellValue(s); break;
                        case uint s: cell.SetCellValue(s); break;
                        case long s: cell.SetCellValue(s); break;
                        case ulong s: cell.SetCellValue(s); break;
                        case float s: cell.SetCellValue(s); break;
                        case double s: cell.SetCellValue(s); break;
                        // NPOI stores numbers as double, so a decimal is converted, and any
                        // precision beyond a double's is lost.
                        case decimal s: cell.SetCellValue(Convert.ToDouble(s)); break;
                        default:
                            // Other types, for example DateTime or Guid, are written as their
                            // ToString text; if that throws, the cell stays blank.
                            try { cell.SetCellValue(o.ToString()); }
                            catch { }
                            break;
                    }
                }
                if (style != null) cell.CellStyle = style;
            }
            return row;
        }

        /// <summary>
        /// 将单元格的值取出为文本。
        /// </summary>
        /// <param name="cell">单元格。</param>
        /// <param name="trim">处理头尾多余空格。</param>
        public static string Text(this ICell cell, string @default = null, bool trim = true)
        {
            // A null cell returns @default as given, without the trimming applied further down.
            if (cell == null) return @default;
            string result = null;
            try
            {
                // Any exception while reading is swallowed, and the result then falls back to
                // @default.
                switch (cell.CellType)
                {
                    case CellType.Unknown: result = cell.ToString() ?? @default; break;
                    // Date cells are numeric in Excel, so they come out as serial numbers
                    // formatted with the current culture, not as date text.
                    case CellType.Numeric: result = cell.NumericCellValue.ToString(); break;
                    case CellType.String: result = cell.StringCellValue ?? @default; break;
                    // Formula cells yield the formula text, not its computed value.
                    case CellType.Formula: result = cell.CellFormula ?? @default; break;
                    case CellType.Blank: result = @default; break;
                    case CellType.Boolean: result = cell.BooleanCellValue.ToString(); break;
                    case CellType.Error: result = cell.ErrorCellValue.ToString(); break;
                }
            }
            catch { }
            // Also covers cell types that no case handles.
            if (result == null) result = @default;
            // Trimming also applies when @default was chosen here.
            if (trim && !string.IsNullOrEmpty(result)) result = result.Trim();
            return result;
        }

        /// <summary>
        /// 获取数值。如果无法取到则会报错。
        /// </summary>
        public static double Double(this ICell cell)
        {
            if (cell == null) throw new ArgumentNullException("cell");
            // Only Numeric, String and Boolean cells produce a read value; Blank, Formula, Error
            // and other types return 0.
            switch (cell.CellType)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    // The string is converted by the global Extensions.Double helper.
                    return global::Extensions.Double(cell.StringCellValue);
                case CellType.Boolean:
                    var b = cell.BooleanCellValue;
                    // true maps to 1 and false to 0.
                    return b ? 1 : 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// T picks the file format, HSSFWorkbook for .xls or XSSFWorkbook for .xlsx. For a table
        /// with 2 columns and 3 rows, sheet1 gets row 0 with the column names and data rows at
        /// sheet rows 1 to 3.
        /// </summary>
        private static IWorkbook ToExcel<T>(System.Data.DataTable table) where T : NPOI.SS.UserModel.IWorkbook, new()
        {
            if (table == null) throw new ArgumentNullException("table");

            var workbook = new T();
            var sheet = workbook.CreateSheet("sheet1");
            int columnCount = table.Columns.Count;
            var titles = new object[columnCount];
            for (int i = 0; i < table.Columns.Count; i++) titles[i] = table.Columns[i].ColumnName;
            sheet.AddRow(titles);
            for (int i = 0, count = table.Rows.Count; i < count; i++)
            {
                var row = new object[columnCount];
                // Values are copied as they stand, so DBNull entries become blank cells in
                // AddCells.
                for (int j = 0; j < columnCount; j++) row[j] = table.Rows[i][j];
                sheet.AddRow(row);
            }
            return workbook;
        }

        /// <summary>
        /// 将 DataTable 转为 Excel 工作簿 (.xls)。
        /// </summary>
        /// <param name="table">DataTable 数据集合。</param>
        public static IWorkbook ToXls(this DataTable table) => ToExcel<NPOI.HSSF.UserModel.HSSFWorkbook>(table);

        /// <summary>
        /// 将 DataTable 转为 Excel 工作簿 (.xlsx)。
        /// </summary>
        public static IWorkbook ToXlsx(this DataTable table) => ToExcel<NPOI.XSSF.UserModel.XSSFWorkbook>(table);

        /// <summary>
        /// 将工作簿转为 MemoryStream。
        /// </summary>
        public static MemoryStream ToStrem(this IWorkbook workbook, bool resetPosition = true)
        {
            if (workbook == null) throw new ArgumentNullException("workbook");
            var stream = new MemoryStream();
            workbook.Write(stream);
            // Rewinding lets the caller read or send the stream straight away; with false the
            // position stays at the end of the written data.
            if (resetPosition) stream.Position = 0;
            return stream;
        }


        /// <summary>
        /// 将工作簿转为 Byte[]。
        /// </summary>
        public static byte[] ToBytes(this IWorkbook workbook)
        {
            if (workbook == null) throw new ArgumentNullException("workbook");
            using (var stream = new MemoryStream())
            {
                workbook.Write(stream);
                // ToArray copies the whole buffer regardless of position, so the bytes stay valid
                // after the stream is disposed.
                return stream.ToArray();
            }
        }
    }
}
