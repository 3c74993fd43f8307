// Stand-in for System.Data.OleDb.OleDbCommand, OleDbDataReader and OleDbDataAdapter, which Mono
// does not implement: the SQL runs on the Mono.Data.Sqlite connection behind the OleDbConnection.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public partial class OleDbCommand : IDisposable
	{
		internal string CommandText;
		internal OleDbConnection Connection;

		public OleDbCommand()
		{
		}

		public OleDbCommand(string cmdText, OleDbConnection connection)
		{
			CommandText = cmdText;
			Connection = connection;
		}

		internal SqliteCommand CreateInner()
		{
			var inner = Connection.CreateInnerCommand(CommandText);
			BindParameters(inner);
			return inner;
		}

		/// <summary>Hands the command's parameters on to the SQLite command (LedgerSource.cs).</summary>
		partial void BindParameters(SqliteCommand inner);

		public OleDbDataReader ExecuteReader()
		{
			return new OleDbDataReader(CreateInner().ExecuteReader());
		}

		public void Dispose()
		{
		}
	}

	public partial class OleDbDataReader
	{
		private readonly SqliteDataReader inner;

		internal OleDbDataReader(SqliteDataReader inner)
		{
			this.inner = inner;
		}

		public bool Read()
		{
			return inner.Read();
		}

		public void Close()
		{
			inner.Close();
		}
	}

	public partial class OleDbDataAdapter : IDisposable
	{
		internal OleDbCommand SelectCommand;

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
		}

		public bool AcceptChangesDuringFill { get; set; } = true;

		/// <summary>Adds the result as the DataSet's table "Table" and returns the number of rows.</summary>
		public int Fill(DataSet dataSet)
		{
			using (var command = SelectCommand.CreateInner())
			using (var adapter = new SqliteDataAdapter(command))
			{
				adapter.AcceptChangesDuringFill = AcceptChangesDuringFill;
				return adapter.Fill(dataSet);
			}
		}

		public void Dispose()
		{
		}
	}
}
