// Stand-in for the ledger database that the window program reads through System.Data.OleDb: SQL
// Server's database easyNoteWebServerDB, here a SQLite file named by the connection string's Data
// Source (relative to the program's folder), opened with Mono.Data.Sqlite. Only the T-SQL that
// the program's SQL uses and SQLite lacks is mapped: Convert(BIGINT|NVARCHAR, x), + between two
// text columns, the three-part name easyNoteWebServerDB.dbo.x, and ? parameters by position.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public partial class OleDbConnection
	{
		private static readonly Regex Convert_ = new Regex(@"\bconvert\s*\(\s*(bigint|nvarchar)\s*,\s*([^()]+?)\s*\)", RegexOptions.IgnoreCase);
		private static readonly Regex ThreePartName = new Regex(@"\b\w+\.dbo\.", RegexOptions.IgnoreCase);
		private static readonly Regex Sum = new Regex(@"([\w.]+)\s*\+\s*([\w.]+)");

		// Columns of every table whose type is text, by name: + between two of them joins text.
		private HashSet<string> textColumns;

		public ConnectionState State
		{
			get { return Inner == null ? ConnectionState.Closed : ConnectionState.Open; }
		}

		partial void OpenLedger(DbConnectionStringBuilder settings, ref SqliteConnection inner)
		{
			object source;
			if (!settings.TryGetValue("Data Source", out source))
				return;
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Convert.ToString(source));
			if (!File.Exists(path))
				throw new InvalidOperationException("The ledger database does not exist: " + path);
			inner = new SqliteConnection("Data Source=" + path);
			inner.Open();
			textColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var tables = new List<string>();
			using (var command = new SqliteCommand("select name from sqlite_master where type = 'table'", inner))
			using (var reader = command.ExecuteReader())
				while (reader.Read())
					tables.Add(reader.GetString(0));
			foreach (var table in tables)
				using (var command = new SqliteCommand("pragma table_info([" + table + "])", inner))
				using (var reader = command.ExecuteReader())
					while (reader.Read())
						if (Convert.ToString(reader["type"]).IndexOf("char", StringComparison.OrdinalIgnoreCase) >= 0
							|| Convert.ToString(reader["type"]).IndexOf("text", StringComparison.OrdinalIgnoreCase) >= 0)
							textColumns.Add(Convert.ToString(reader["name"]));
		}

		partial void RewriteLedgerSql(ref string sql)
		{
			sql = Convert_.Replace(sql, m => "cast(" + m.Groups[2].Value + (m.Groups[1].Value.Equals("bigint", StringComparison.OrdinalIgnoreCase) ? " as integer)" : " as text)"));
			sql = ThreePartName.Replace(sql, "");
			sql = Sum.Replace(sql, m => IsTextColumn(m.Groups[1].Value) && IsTextColumn(m.Groups[2].Value)
				? m.Groups[1].Value + " || " + m.Groups[2].Value
				: m.Value);
		}

		private bool IsTextColumn(string name)
		{
			int dot = name.LastIndexOf('.');
			return textColumns.Contains(dot < 0 ? name : name.Substring(dot + 1));
		}
	}

	public partial class OleDbCommand
	{
		public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

		public object ExecuteScalar()
		{
			using (var inner = CreateInner())
				return inner.ExecuteScalar();
		}

		// OLE DB binds parameters by position, whatever their names: each ? takes the next one.
		partial void BindParameters(SqliteCommand inner)
		{
			foreach (OleDbParameter parameter in Parameters)
				inner.Parameters.Add(new SqliteParameter { Value = parameter.Value ?? DBNull.Value });
		}
	}

	public class OleDbParameter
	{
		public object Value { get; set; }
	}

	public class OleDbParameterCollection : IEnumerable
	{
		private readonly List<OleDbParameter> parameters = new List<OleDbParameter>();

		public OleDbParameter AddWithValue(string parameterName, object value)
		{
			var parameter = new OleDbParameter { Value = value };
			parameters.Add(parameter);
			return parameter;
		}

		public IEnumerator GetEnumerator()
		{
			return parameters.GetEnumerator();
		}
	}

	public partial class OleDbDataReader
	{
		public string GetString(int ordinal)
		{
			return inner.GetString(ordinal);
		}

		public int GetInt32(int ordinal)
		{
			return inner.GetInt32(ordinal);
		}

		public long GetInt64(int ordinal)
		{
			return inner.GetInt64(ordinal);
		}

		public bool IsDBNull(int ordinal)
		{
			return inner.IsDBNull(ordinal);
		}
	}
}
