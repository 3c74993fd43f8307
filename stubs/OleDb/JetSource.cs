// Stand-in for the Jet 4.0 provider (Provider=Microsoft.Jet.OLEDB.4.0) reading export files, behind
// OleDbConnection. "Excel 8.0": BIFF workbooks through ExcelDataReader 3.6.0, one table a sheet
// named "name$"; a page of HTML saved under an .xls name is one sheet named after the file, its
// table rows one after another, as Excel opens it. "HTML Import": one table a <table>, through
// HtmlAgilityPack 1.13.1, named by its caption, else by the page title (first such table), else
// "TableN" (N its place in the page). The tables are loaded into an in-memory SQLite database,
// where the SQL runs. HDR=YES (the default) takes the first row as column names (F1.. where
// blank, as with HDR=NO); Jet's type choice per column is kept: the first 8 data rows decide, a
// mixed column is text with IMEX=1, else the most frequent type wins and other cells read NULL.
// HTML cells are text.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ExcelDataReader;
using HtmlAgilityPack;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	internal static class JetSource
	{
		private const int TypeGuessRows = 8;

		internal static SqliteConnection Open(string path, string properties)
		{
			string[] parts = properties.Split(';');
			bool header = true, mixedAsText = false;
			foreach (var part in parts.Skip(1))
			{
				string[] pair = part.Split('=');
				if (pair.Length == 2 && pair[0].Trim().Equals("HDR", StringComparison.OrdinalIgnoreCase))
					header = !pair[1].Trim().Equals("NO", StringComparison.OrdinalIgnoreCase);
				if (pair.Length == 2 && pair[0].Trim().Equals("IMEX", StringComparison.OrdinalIgnoreCase))
					mixedAsText = pair[1].Trim() == "1";
			}
			List<KeyValuePair<string, List<object[]>>> tables;
			if (parts[0].Trim().StartsWith("HTML Import", StringComparison.OrdinalIgnoreCase))
				tables = HtmlTables(path);
			else if (parts[0].Trim().StartsWith("Excel", StringComparison.OrdinalIgnoreCase))
				tables = Sheets(path);
			else
				throw new InvalidOperationException("Could not find installable ISAM.");
			var connection = new SqliteConnection("Data Source=:memory:");
			// Each Open builds a separate in-memory database, so INSERT or UPDATE statements
			// change only this copy and never the file, unlike Jet, which can write rows back into
			// an Excel workbook.
			connection.Open();
			using (var transaction = connection.BeginTransaction())
			{
				foreach (var table in tables)
					Load(connection, table.Key, table.Value, header, mixedAsText);
				transaction.Commit();
			}
			return connection;
		}

		private static List<KeyValuePair<string, List<object[]>>> Sheets(string path)
		{
			var sheets = new List<KeyValuePair<string, List<object[]>>>();
			byte[] bytes = File.ReadAllBytes(path);
			if (bytes.Length < 8 || BitConverter.ToUInt64(bytes, 0) != 0xE11AB1A1E011CFD0)
			{
				var rows = Rows(LoadHtml(path).DocumentNode.SelectNodes("//tr[not(.//table)]"));
				if (rows.Count == 0)
					throw new InvalidDataException("External table is not in the expected format.");
				sheets.Add(new KeyValuePair<string, List<object[]>>(SheetName(Path.GetFileNameWithoutExtension(path)), rows));
				return sheets;
			}
			using (var stream = new MemoryStream(bytes))
			using (var reader = ExcelReaderFactory.CreateBinaryReader(stream))
				do
				{
					var rows = new List<object[]>();
					while (reader.Read())
					{
						var row = new object[reader.FieldCount];
						for (int i = 0; i < row.Length; i++)
							row[i] = reader.GetValue(i);
						rows.Add(row);
					}
					sheets.Add(new KeyValuePair<string, List<object[]>>(SheetName(reader.Name), rows));
				} while (reader.NextResult());
			return sheets;
		}

		private static string SheetName(string name)
		{
			return name.All(c => char.IsLetterOrDigit(c) || c == '_') ? name + "$" : "'" + name + "$'";
		}

		private static List<KeyValuePair<string, List<object[]>>> HtmlTables(string path)
		{
			var document = LoadHtml(path);
			var title = document.DocumentNode.SelectSingleNode("//title");
			string pageTitle = title == null ? "" : Text(title);
			var tables = new List<KeyValuePair<string, List<object[]>>>();
			var nodes = document.DocumentNode.SelectNodes("//table");
			for (int n = 0; nodes != null && n < nodes.Count; n++)
			{
				var caption = nodes[n].SelectSingleNode("caption");
				string name = caption == null ? "" : Text(caption);
				if (name == "")
				{
					name = pageTitle;
					pageTitle = "";
				}
				if (name == "" || tables.Any(t => t.Key.Equals(name, StringComparison.OrdinalIgnoreCase)))
					name = "Table" + (n + 1);
				var table = nodes[n];
				var rows = table.SelectNodes(".//tr");
				tables.Add(new KeyValuePair<string, List<object[]>>(name, Rows(rows == null ? null : rows.Where(tr => tr.Ancestors("table").First() == table))));
			}
			return tables;
		}

		private static HtmlDocument LoadHtml(string path)
		{
			var document = new HtmlDocument();
			document.Load(path, Encoding.Default, true);
			return document;
		}

		private static List<object[]> Rows(IEnumerable<HtmlNode> rows)
		{
			var result = new List<object[]>();
			foreach (var tr in rows ?? Enumerable.Empty<HtmlNode>())
			{
				var cells = new List<object>();
				foreach (var cell in tr.ChildNodes.Where(c => c.Name == "td" || c.Name == "th"))
				{
					cells.Add(Text(cell));
					for (int span = cell.GetAttributeValue("colspan", 1); span > 1; span--)
						cells.Add(null);
				}
				result.Add(cells.ToArray());
			}
			return result;
		}

		private static string Text(HtmlNode node)
		{
			return Regex.Replace(HtmlEntity.DeEntitize(node.InnerText), @"\s+", " ").Trim();
		}

		private static string ToText(object value)
		{
			if (value is DateTime)
				return ((DateTime)value).ToString(((DateTime)value).TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static string Quote(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		private static void Load(SqliteConnection connection, string name, List<object[]> rows, bool header, bool mixedAsText)
		{
			foreach (var row in rows)
				for (int i = 0; i < row.Length; i++)
					if ("".Equals(row[i]))
						row[i] = null;
			int width = rows.Count == 0 ? 1 : Math.Max(1, rows.Max(r => r.Length));
			var data = rows.Skip(header ? 1 : 0).ToList();
			var columns = new string[width];
			var types = new Type[width];
			for (int c = 0; c < width; c++)
			{
				string title = header && rows.Count > 0 && c < rows[0].Length ? ToText(rows[0][c]) : "";
				if (title == "")
					title = "F" + (c + 1);
				columns[c] = title;
				for (int k = 1; columns.Take(c).Contains(columns[c], StringComparer.OrdinalIgnoreCase); k++)
					columns[c] = title + k;
				var sampled = data.Take(TypeGuessRows).Where(r => c < r.Length && r[c] != null).Select(r => r[c].GetType()).ToList();
				types[c] = sampled.Count == 0 || (mixedAsText && sampled.Distinct().Count() > 1) ? typeof(string)
					: sampled.GroupBy(t => t).OrderByDescending(g => g.Count()).First().Key;
			}
			string declared(Type t) => t == typeof(double) ? "DOUBLE" : t == typeof(DateTime) ? "DATETIME" : t == typeof(bool) ? "BIT" : "TEXT";
			using (var create = new SqliteCommand("create table " + Quote(name) + " (" + string.Join(", ", columns.Select((c, i) => Quote(c) + " " + declared(types[i]))) + ")", connection))
				create.ExecuteNonQuery();
			using (var insert = new SqliteCommand("insert into " + Quote(name) + " values (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", connection))
			{
				for (int c = 0; c < width; c++)
					insert.Parameters.Add(new SqliteParameter("@p" + c));
				foreach (var row in data)
				{
					for (int c = 0; c < width; c++)
					{
						object value = c < row.Length ? row[c] : null;
						if (value != null && value.GetType() != types[c])
							value = types[c] == typeof(string) && mixedAsText ? ToText(value) : null;
						insert.Parameters[c].Value = value ?? DBNull.Value;
					}
					insert.ExecuteNonQuery();
				}
			}
		}
	}
}
