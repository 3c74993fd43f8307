// Stand-in for System.Data.OleDb.OleDbConnection and OleDbSchemaGuid, which Mono does not
// implement. Each connection runs its SQL on a Mono.Data.Sqlite connection; the connection string
// chooses what stands behind it, in Open: Jet (Provider=Microsoft.Jet.OLEDB.*) loads the export
// file into an in-memory database (JetSource.cs); any other provider is handed to OpenLedger.
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public partial class OleDbConnection
	{
		internal SqliteConnection Inner;
		private bool isJet;

		public OleDbConnection()
		{
		}

		public string ConnectionString { get; set; }

		public void Open()
		{
			if (Inner != null)
				throw new InvalidOperationException("The connection is already open.");
			var settings = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
			object provider;
			settings.TryGetValue("Provider", out provider);
			isJet = Convert.ToString(provider).StartsWith("Microsoft.Jet.OLEDB", StringComparison.OrdinalIgnoreCase);
			if (isJet)
			{
				object properties;
				settings.TryGetValue("Extended Properties", out properties);
				Inner = JetSource.Open(Convert.ToString(settings["Data Source"]), Convert.ToString(properties));
			}
			else
				OpenLedger(settings, ref Inner);
			if (Inner == null)
				throw new InvalidOperationException("No data source for the connection string: " + ConnectionString);
		}

		/// <summary>Opens the source of a connection string that is not Jet's (the ledger database).</summary>
		partial void OpenLedger(DbConnectionStringBuilder settings, ref SqliteConnection inner);

		/// <summary>Turns the ledger's SQL into SQL that SQLite runs; Jet's SQL runs as it is.</summary>
		partial void RewriteLedgerSql(ref string sql);

		public void Close()
		{
			if (Inner != null)
				Inner.Dispose();
			Inner = null;
		}

		internal SqliteCommand CreateInnerCommand(string sql)
		{
			if (Inner == null)
				throw new InvalidOperationException("The connection is not open.");
			if (!isJet)
				RewriteLedgerSql(ref sql);
			return new SqliteCommand(sql, Inner);
		}

		/// <summary>
		/// Only OleDbSchemaGuid.Tables: one row a table (TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME,
		/// TABLE_TYPE), sorted by name; restrictions are compared by position (name 2, type 3).
		/// </summary>
		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			if (schema != OleDbSchemaGuid.Tables)
				throw new NotSupportedException("Only the Tables schema is available.");
			var names = new List<string>();
			using (var command = new SqliteCommand("select name from sqlite_master where type = 'table' and name not like 'sqlite%'", Inner))
			using (var reader = command.ExecuteReader())
				while (reader.Read())
					names.Add(reader.GetString(0));
			names.Sort(StringComparer.OrdinalIgnoreCase);
			var table = new DataTable("Tables");
			foreach (var column in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" })
				table.Columns.Add(column, typeof(string));
			foreach (var name in names)
			{
				if (restrictions != null && restrictions.Length > 2 && restrictions[2] != null && !name.Equals(restrictions[2]))
					continue;
				if (restrictions != null && restrictions.Length > 3 && restrictions[3] != null && !"TABLE".Equals(restrictions[3]))
					continue;
				table.Rows.Add(null, null, name, "TABLE");
			}
			return table;
		}
	}

	public sealed class OleDbSchemaGuid
	{
		public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
	}
}
