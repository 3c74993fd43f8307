/*
 * Command-line tool that reads one bank export through BankStatementReader and prints its rows
 * tab-separated. It returns 2 for wrong usage, 1 for an unknown bank or a file that could not be
 * read whole, and 0 otherwise.
 */
using System;
using System.Collections;
using BankStatementImport;

namespace BankStatementImportExample
{
	/// <summary>Reads one bank export file and prints its rows: date, memo, deposit, withdrawal, balance.</summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: BankStatementImportExample.exe BANK_NAME EXPORT_FILE   (for example 우리은행 statement.xls)");
				return 2;
			}
			var reader = new BankStatementReader();
			ArrayList result = reader.getDataByExcel(args[0], args[1]);
			if (result == null)
			{
				Console.Error.WriteLine("unknown bank: " + args[0]);
				return 1;
			}
			// result holds the row count first, then five lists that are all read with the same
			// index i, so each of the five needs at least count items.
			int count = (int)result[0];
			ArrayList dates = (ArrayList)result[1], memos = (ArrayList)result[2], deposits = (ArrayList)result[3], withdrawals = (ArrayList)result[4], balances = (ArrayList)result[5];
			Console.WriteLine("date\tmemo\tdeposit\twithdrawal\tbalance");
			for (int i = 0; i < count; i++)
				Console.WriteLine(dates[i] + "\t" + memos[i] + "\t" + deposits[i] + "\t" + withdrawals[i] + "\t" + balances[i]);
			Console.WriteLine(count + " rows" + (reader.checkSendFile() ? " (the file could not be read whole)" : ""));
			return reader.checkSendFile() ? 1 : 0;
		}
	}
}
