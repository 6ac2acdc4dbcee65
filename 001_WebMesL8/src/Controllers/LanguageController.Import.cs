/*
 * Reads the first sheet of an uploaded xls or xlsx workbook into LanguageString objects and passes
 * them to OneLanguage.ImportDict. Header cells are matched to LanguageString properties by name,
 * trimmed and compared case-insensitively. Each later row fills the matched properties and is kept
 * only when its Id is above zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Apewer;
using Apewer.Source;
using NPOI.SS.UserModel;
using One;

namespace WebMes_L8.Controllers
{
	public partial class LanguageController
	{
		/// <summary>
		/// 读取字典工作簿（xls/xlsx，第一张表，首行为列名 id、description、variables、zh、en、km、gsw），导入语言串。
		/// </summary>
		void ImportDict(byte[] bytes, IDbClient client)
		{
			if (bytes == null || bytes.Length < 1) throw new ArgumentException("没有上传字典文件。");
			var props = OneLanguage.LanguageString.GetProperties();
			var strings = new List<OneLanguage.LanguageString>();
			using (var stream = new MemoryStream(bytes))
			{
				var sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
				var formatter = new DataFormatter();
				var header = sheet.GetRow(sheet.FirstRowNum);
				if (header == null) throw new ArgumentException("字典文件没有列名。");
				// The map is keyed by column index. A header cell that matches no property maps to
				// null, and its column is ignored for every row.
				var columns = header.Cells.ToDictionary(c => c.ColumnIndex, c => props.FirstOrDefault(p => p.Name.Lower() == formatter.FormatCellValue(c).ToTrim().Lower()));
				// Without an id column no row could reach a positive Id, so the file is rejected
				// before any row is read.
				if (!columns.Values.Any(p => p != null && p.Name == "Id")) throw new ArgumentException("字典文件缺少 id 列。");
				for (var r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
				{
					var row = sheet.GetRow(r);
					// Rows that were never written to the sheet have no row object.
					if (row == null) continue;
					var item = new OneLanguage.LanguageString();
					foreach (var column in columns)
					{
						if (column.Value == null) continue;
						var text = formatter.FormatCellValue(row.GetCell(column.Key)).ToTrim();
						// Only long-typed properties are parsed. Every other matched property
						// receives the trimmed cell text as a string.
						if (column.Value.PropertyType == typeof(long)) column.Value.SetValue(item, text.Int64());
						else column.Value.SetValue(item, text);
					}
					// A row whose Id is not above 0 is not imported.
					if (item.Id > 0) strings.Add(item);
				}
			}
			OneLanguage.ImportDict(strings.ToArray(), client);
		}
	}
}
