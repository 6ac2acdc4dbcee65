/*
 * Extension methods over NPOI that turn a DataTable into an .xls or .xlsx workbook, serialize a
 * workbook to a stream or byte array, and read a cell back as text. ToExcel builds a single sheet
 * by calling AddRow once for the header and once for each data row. AddRow hands each row to
 * AddCells, which maps every CLR value to a typed cell.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Data;
using System.IO;

namespace WebMes_L8
{
    public static class Extensions
    {
        /// <summary>
        /// Creates a new row under the sheet's last row and fills it through AddCells. Returns that
        /// new row.
        /// </summary>
        public static IRow AddRow(this ISheet sheet, object[] items, ICellStyle style = null)
        {
            if (sheet == null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            // The new row index is one past LastRowNum, so existing rows are never overwritten. On
            // a sheet with no rows LastRowNum is also 0, so there the first row gets index 0.
            return sheet.CreateRow(sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 1).AddCells(items, style);
        }

        /// <summary>
        /// New cells go after the ones the row already has, so a second call continues to the
        /// right. For example, a row holding 2 cells that is given 3 items gets cells at indexes 2,
        /// 3 and 4.
        /// </summary>
        public static IRow AddCells(this IRow row, object[] items, ICellStyle style = null)
        {
            if (row == null)
            {
                throw new ArgumentNullException(nameof(row));
            }

            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            var nCellIndex = row.Cells.Count;

            for (var i = 0; i < items.Length; ++i)
            {
                var cell = row.CreateCell(nCellIndex + i);
                var value = items[i];

                // Null, and the DBNull a DataTable holds for missing values, still create a cell
                // but leave it empty; the style is applied to it anyway.
                if (value != null && !value.Equals(DBNull.Value))
                {
                    if (value is string text)
                    {
                        cell.SetCellValue(text);
                    }
                    else if (value is bool boolValue)
                    {
                        cell.SetCellValue(boolValue);
                    }
                    else if (value is byte byteValue)
                    {
                        // The integer types reach the double overload through implicit conversion,
                        // so they become numeric cells. Long and ulong values beyond 2^53 lose
                        // precision.
                        cell.SetCellValue(byteValue);
                    }
                    else if (value is sbyte sbyteValue)
                    {
                        cell.SetCellValue(sbyteValue);
                    }
                    else if (value is short shortValue)
                    {
                        cell.SetCellValue(shortValue);
                    }
                    else if (value is ushort ushortValue)
                    {
                        cell.SetCellValue(ushortValue);
                    }
                    else if (value is int intValue)
                    {
                        cell.SetCellValue(intValue);
                    }
                    else if (value is uint uintValue)
                    {
                        cell.SetCellValue(uintValue);
                    }
                    else if (value is long longValue)
                    {
                        cell.SetCellValue(longValue);
                    }
                    else if (value is ulong ulongValue)
                    {
                        cell.SetCellValue(ulongValue);
                    }
                    else if (value is float floatValue)
                    {
                        cell.SetCellValue(floatValue);
                    }
                    else if (value is double doubleValue)
                    {
                        cell.SetCellValue(doubleValue);
                    }
                    else if (value is decimal decimalValue)
                    {
                        // Decimal has no implicit conversion to double, so it is converted
                        // explicitly, rounding to the nearest double.
                        cell.SetCellValue(Convert.ToDouble(decimalValue));
                    }
                    else
                    {
                        // Any other type, such as DateTime, is written as its ToString text rather
                        // than as a date cell. If ToString throws, the cell stays empty.
                        try
                        {
                            cell.SetCellValue(value.ToString());
                        }
                        catch { }
                    }
                }

                if (style != null)
                {
                    cell.CellStyle = style;
                }
            }

            return row;
        }

        public static string Text(this ICell cell, string @default = default, bool trim = true)
        {
            if (cell == null)
            {
                return @default;
            }

            string s = null;

            try
            {
                switch (cell.CellType)
                {
                    case CellType.Unknown:
                        s = cell.ToString() ?? @default;
                        break;

                    case CellType.Numeric:
                        var dn = cell.NumericCellValue;
                        // Uses the current culture's default format, so 3.0 gives "3" and the
                        // decimal separator follows the culture.
                        s = dn.ToString();
                        break;

                    case CellType.String:
                        s = cell.StringCellValue ?? @default;
                        break;

                    case CellType.Formula:
                        // Returns the formula text, not its computed result.
                        s = cell.CellFormula ?? @default;
                        break;

                    case CellType.Blank:
                        s = @default ?? @default;
                        break;

                    case CellType.Boolean:
                        var db = cell.BooleanCellValue;
                        s = db.ToString();
                        break;

                    case CellType.Error:
                        // Returns the raw error code as digits.
                        var de = cell.ErrorCellValue;
                        s = de.ToString();
                        break;
                }
            }
            catch { }

            if (s == null)
            {
                s = @default;
            }

            // A whitespace-only string trims to empty, not to @default.
            if (trim && (!string.IsNullOrEmpty(s)))
            {
                s = s.Trim();
            }

            return s;
        }

        /// <summary>
        /// Creates a workbook of type T with a single sheet named sheet1. Column names go in row 0,
        /// then each table row in order. A table with no rows still gets its header row.
        /// </summary>
        private static IWorkbook ToExcel<T>(this DataTable table)
            where T : IWorkbook, new()
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            var workbook = new T();
            var sheet = workbook.CreateSheet("sheet1");
            var cells = table.Columns.Count;

            var headers = new object[cells];

            for (int i = 0; i < table.Columns.Count; ++i)
            {
                headers[i] = table.Columns[i].ColumnName;
            }

            sheet.AddRow(headers);

            var rows = table.Rows.Count;

            for (int i = 0; i < rows; i++)
            {
                var items = new object[cells];

                for (int j = 0; j < cells; j++)
                {
                    items[j] = table.Rows[i][j];
                }

                sheet.AddRow(items);
            }

            return workbook;
        }


        /// <summary>
        /// HSSF writes the legacy binary .xls format; ToXlsx uses XSSF for .xlsx.
        /// </summary>
        public static IWorkbook ToXls(this DataTable table) => table.ToExcel<HSSFWorkbook>();


        public static IWorkbook ToXlsx(this DataTable table) => table.ToExcel<XSSFWorkbook>();


        /// <summary>
        /// The caller owns the returned stream and must dispose it. Rewinding to 0 lets it be read
        /// at once; otherwise the position stays at the end of the written data.
        /// </summary>
        public static MemoryStream ToStrem(this IWorkbook workbook, bool resetPosition = true)
        {
            if (workbook == null)
            {
                throw new ArgumentNullException(nameof(workbook));
            }

            var stream = new MemoryStream();

            workbook.Write(stream);

            if (resetPosition)
            {
                stream.Position = 0L;
            }

            return stream;
        }


        /// <summary>
        /// ToArray copies the whole buffer regardless of position, so no rewind is needed before
        /// the temporary stream is disposed.
        /// </summary>
        public static byte[] ToBytes(this IWorkbook workbook)
        {
            if (workbook == null)
            {
                throw new ArgumentNullException(nameof(workbook));
            }

            using (var stream = new MemoryStream())
            {
                workbook.Write(stream);
                return stream.ToArray();
            }
        }
    }
}
