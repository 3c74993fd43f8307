using System;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;

namespace BankStatementImport.Tests
{
	/// <summary>Writes small bank export files: HTML pages (UTF-8, as Mono's Encoding.Default reads them) and BIFF8 .xls workbooks.</summary>
	internal static class ExportFiles
	{
		public static string[] R(params string[] cells)
		{
			return cells;
		}

		public static string Tr(params string[] cells)
		{
			return "<tr>" + string.Concat(cells.Select(c => "<td>" + c + "</td>")) + "</tr>";
		}

		public static string Table(params string[][] rows)
		{
			return "<table>\n" + string.Join("\n", rows.Select(r => Tr(r))) + "\n</table>";
		}

		public static Action<string> Html(params string[] lines)
		{
			return path => File.WriteAllText(path, "<html><body>\n" + string.Join("\n", lines) + "\n</body></html>\n");
		}

		/// <summary>One sheet of text cells; an empty string leaves the cell out. The author goes into the summary information.</summary>
		public static Action<string> Xls(string author, params string[][] rows)
		{
			return path =>
			{
				var book = new HSSFWorkbook();
				if (author != null)
				{
					book.CreateInformationProperties();
					book.SummaryInformation.Author = author;
				}
				var sheet = book.CreateSheet("Sheet1");
				for (int r = 0; r < rows.Length; r++)
				{
					var row = sheet.CreateRow(r);
					for (int c = 0; c < rows[r].Length; c++)
						if (rows[r][c] != "")
							row.CreateCell(c).SetCellValue(rows[r][c]);
				}
				using (var file = File.Create(path))
					book.Write(file);
			};
		}
	}
}
