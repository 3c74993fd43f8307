/*
 * Runs the reporting window (Form1) against a fresh SQLite ledger and inspects or drives it
 * through its private fields and methods by reflection. Each test builds rows with MakeLedger,
 * Codes and Note, then starts the form with key=value arguments as the parent passes them. It then
 * reads the grid's DataTable, or seeds private state (bank lines, estimate JSON, site
 * transactions) and calls the matching or array-building methods directly. Step runs one timer
 * tick at a chosen step, and Serve starts local Python servers for the network calls. Construction
 * and Dispose both delete the shared ledger file, so no test sees another's rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

namespace reportToGovs.Tests
{
    /// <summary>
    /// Starts the window as the parent ledger program does, on a ledger file made from the shipped
    /// schema (test-ledger.db, named in this assembly's config).
    /// </summary>
    public class WindowTests : IDisposable
    {
        /// <summary>
        /// One path for every test; xUnit runs the tests of a class one at a time, so sharing this
        /// file across tests works only because each test recreates it.
        /// </summary>
        private static readonly string LedgerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-ledger.db");
        private Form1 form;
        private readonly List<Process> servers = new List<Process>();

        /// <summary>
        /// xUnit builds a new instance for each test, so this delete runs before every test;
        /// File.Delete does not throw when the file is absent.
        /// </summary>
        public WindowTests()
        {
            File.Delete(LedgerPath);
        }

        public void Dispose()
        {
            // Tests that never call Start leave form null.
            if (form != null)
            {
                form.Dispose();
            }
            // Each server started by Serve is killed and awaited so the next test can bind the
            // same port.
            foreach (Process server in servers)
            {
                server.Kill();
                server.WaitForExit();
            }
            File.Delete(LedgerPath);
        }

        /// <summary>Creates the shipped schema's tables with the table-name suffix, then runs sql.</summary>
        private static void MakeLedger(string suffix, string sql)
        {
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ledger.sql"));
            // Appends the suffix to every created table name except easyNoteInformation, which the
            // form reads without a suffix; with "_7", "create table noteData" becomes "create
            // table noteData_7".
            schema = Regex.Replace(schema, @"create table (\w+)", m => m.Value + (m.Groups[1].Value == "easyNoteInformation" ? "" : suffix));
            // The connection is disposed before the form starts, so the form opens the file on its
            // own.
            using (var connection = new SqliteConnection("Data Source=" + LedgerPath))
            {
                connection.Open();
                // Schema and inserts go in one command; SQLite runs the semicolon-separated
                // statements in order, so the tables exist before the inserts.
                using (var command = new SqliteCommand(schema + sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Takes the table suffix as {0}. Code 101 has type 1 and codes 211 and 221 have type 2;
        /// the names these codes give are what the grid's scodetext shows.
        /// </summary>
        private const string Codes =
            "insert into codeTable{0} (noteid, c_year, type, SCode, SCodeText, MCode) values " +
            "('u1', '2024', '1', '101', '보조금', '100'), ('u1', '2024', '2', '211', '인건비', '110'), ('u1', '2024', '2', '221', '운영비', '120');" +
            "insert into easyNoteInformation values ('u1', 'N');";

        /// <summary>
        /// Writes one noteData row. The date must be yyyyMMdd and is split into year, month and day
        /// columns, and no fills two columns. minus is "Y" for a returned or refunded amount, type
        /// is "1" for income and "2" for expense, and group goes into the bank-group column.
        /// </summary>
        private static string Note(string table, int no, string date, string memo, string code, int money, string minus, string type, string receipt, string noteid = "u1", int group = 0)
        {
            return string.Format("insert into noteData{0} values ({1}, '{2}', '{3}', '{4}', '{5}', '{6}', '', {7}, '{8}', '{9}', '', '', {1}, '', '', {12}, 'N', '계좌이체', '', '', '{10}', '{11}');",
                table, no, date.Substring(0, 4), date.Substring(4, 2), date.Substring(6, 2), memo, code, money, minus, type, receipt, noteid, group);
        }

        /// <summary>
        /// Reads a private instance field of the started form; an unknown name makes GetField
        /// return null and the call throws NullReferenceException.
        /// </summary>
        private object Member(string name)
        {
            return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private object Call(string name, params object[] args)
        {
            // Exceptions thrown inside the invoked method arrive wrapped in
            // TargetInvocationException.
            return typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>Fills the bank lists as the step that reads the site's bank data does: "sqno date gb money io remain" each.</summary>
        private void Bank(params string[] lines)
        {
            // The count is set first, then the six parallel lists are appended in the same order
            // as the words of each line.
            typeof(Form1).GetField("bankDataCount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, lines.Length);
            string[] lists = { "bankIDX", "bankDATE", "bankGB", "bankMONEY", "bankIO", "bankTRANS_REMAIN" };
            for (int n = 0; n < lines.Length; n++)
            {
                // "12 20240503 2 50000 O 250000" gives bankIDX 12, bankDATE 20240503, bankGB 2,
                // bankMONEY 50000, bankIO O and bankTRANS_REMAIN 250000.
                string[] values = lines[n].Split(' ');
                for (int l = 0; l < lists.Length; l++)
                {
                    ((ArrayList)Member(lists[l])).Add(values[l]);
                }
                ((ArrayList)Member("bankROW")).Add(n + 1);
                ((ArrayList)Member("bankSYNC_DONE")).Add("N");
            }
        }

        /// <summary>Starts /usr/bin/python3 with arguments, a server on 127.0.0.1, and waits until it serves.</summary>
        private void Serve(string arguments)
        {
            // -u turns off Python's output buffering, so the server's first line reaches the pipe
            // as soon as it is printed.
            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-u " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            });
            servers.Add(server);
            // Blocks until the server prints its first line, which the test takes as the sign that
            // it is listening.
            server.StandardOutput.ReadLine();
        }

        private void Step(int step, int time)
        {
            typeof(Form1).GetField("processStep", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, step);
            typeof(Form1).GetField("timerTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, time);
            // Calls the tick handler directly with a null sender, so exactly one tick of the
            // chosen step runs on the test thread.
            Call("timer1_Tick", null, EventArgs.Empty);
        }

        private Form1 Start(params string[] args)
        {
            form = new Form1(args);
            // Show raises the Load event, which reads the ledger and fills the grid before Start
            // returns.
            form.Show();
            return form;
        }

        private DataTable Grid()
        {
            // The true argument searches nested containers, so the grid is found wherever it sits.
            var grid = (DataGridView)form.Controls.Find("dataGridView1", true)[0];
            return (DataTable)grid.DataSource;
        }

        [Fact]
        public void LoadsTheMonthWithCarriedOverBalanceRunningBalanceAndNames()
        {
            // Note 2 is a return (minus Y) of April income, and note 6 is a refund of a May
            // expense; note 7 belongs to ledger u2 and must not appear.
            MakeLedger("", string.Format(Codes, "") +
                Note("", 1, "20240410", "4월 보조금", "101", 500000, "N", "1", ".") +
                Note("", 2, "20240415", "반납", "101", 20000, "Y", "1", ".") +
                Note("", 3, "20240502", "5월 보조금", "101", 300000, "N", "1", ".") +
                Note("", 4, "20240503", "급여", "211", 200000, "N", "2", "") +
                Note("", 5, "20240504", "사무용품", "221", 15000, "N", "2", ".") +
                Note("", 6, "20240505", "환불", "221", 5000, "Y", "2", ".") +
                Note("", 7, "20240506", "다른 장부", "101", 999, "N", "1", ".", "u2") +
                "insert into receiptTable values (4, 'pay-0503-a.jpg'), (4, 'pay-0503-b.jpg');");

            Start("year=2024", "month=5", "noteid=u1");
            DataTable rows = Grid();

            // The carried-balance row plus the four u1 notes dated May.
            Assert.Equal(5, rows.Rows.Count);
            DataRow carried = rows.Rows[0];
            Assert.Equal("지난달 이월 잔액", carried["notememo"]);
            // April's 500000 less its 20000 return gives 480000.
            Assert.Equal(480000, carried["remain"]);
            // From 480000: +300000 is 780000, -200000 is 580000, -15000 is 565000, and the 5000
            // refund adds back to give 570000.
            Assert.Equal(new[] { 780000, 580000, 565000, 570000 }, new[] { 1, 2, 3, 4 }.Select(i => (int)rows.Rows[i]["remain"]));
            Assert.Equal(new[] { "보조금", "인건비", "운영비", "운영비" }, new[] { 1, 2, 3, 4 }.Select(i => (string)rows.Rows[i]["scodetext"]));
            // The refund shows as a negative expense.
            Assert.Equal(-5000, rows.Rows[4]["realoutput"]);
            // Both receiptTable entries of note 4 are joined with ';' in insertion order.
            Assert.Equal("pay-0503-a.jpg;pay-0503-b.jpg", rows.Rows[2]["receiptfile"]);
            Assert.Equal("570000", ((Label)form.Controls.Find("labelEzRemain", true)[0]).Text);
        }

        [Fact]
        public void OpeningBalanceOfAYearRunsToFebruaryFrom2016AndToTheYearBeforeUntil2015()
        {
            // Notes 4 and 5 fall in February 2024 and note 6 in March, so only 4 and 5 show how
            // far the opening balance reaches in 2024.
            MakeLedger("", string.Format(Codes, "") +
                Note("", 1, "20140105", "2014", "101", 70000, "N", "1", ".") +
                Note("", 2, "20231110", "이월", "101", 100000, "N", "1", ".") +
                Note("", 3, "20231201", "지출", "211", 30000, "N", "2", ".") +
                Note("", 4, "20240210", "반납", "101", 5000, "Y", "1", ".") +
                Note("", 5, "20240215", "환불", "211", 1000, "Y", "2", ".") +
                Note("", 6, "20240302", "3월", "101", 400000, "N", "1", "."));

            Start("year=2024", "month=3", "noteid=u1");

            // The February return subtracts 5000 and the February refund adds 1000 back; the March
            // 400000 is excluded.
            Assert.Equal(70000 + 100000 - 30000 - 5000 + 1000, form.getStartMoney(2024));
            Assert.Equal("전년도 이월금", Grid().Rows[0]["notememo"]);
            // The month's first row carries the same 136000.
            Assert.Equal(136000, Grid().Rows[0]["remain"]);
            // For 2015 only the 2014 note counts.
            Assert.Equal(70000, form.getStartMoney(2015));

            // a query that fails is not taken for a sum of no rows
            typeof(Form1).GetField("userTableID", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, "_missing");
            // userTableID is the suffix appended to table names, so the query targets tables that
            // do not exist.
            Assert.ThrowsAny<Exception>(() => form.getStartMoney(2024));
        }

        [Fact]
        public void LoadsTheBudgetAndEvaluatesItsFormulas()
        {
            // Each bdata is a label, a colon and a formula; code 105 holds two formula lines
            // joined by CR LF.
            MakeLedger("", string.Format(Codes, "") +
                "insert into budgetIncomeTable values " +
                "(1, 0, '', '100', '', 2024, 'u1')," +
                "(2, 0, '단가: 1,000 x 12', '101', '', 2024, 'u1')," +
                "(3, 0, '보조금: 120000 / 12 + 500', '102', '', 2024, 'u1')," +
                "(4, 0, '자부담: 100000 - 20000', '103', '', 2024, 'u1')," +
                "(5, 0, '이자: 50000 % x 2', '104', '', 2024, 'u1')," +
                "(6, 0, '후원: 1000 x 2' || char(13, 10) || '후원: 3000 x 1', '105', '', 2024, 'u1')," +
                "(7, 0, '', '106', '', 2024, 'u1');");

            // sendType=1 makes the grid show the budget instead of the month's notes.
            Start("year=2024", "month=3", "noteid=u1", "sendType=1");
            DataTable rows = Grid();

            // The two-line entry for 105 becomes two rows; the empty formulas of 100 and 106
            // remain single rows.
            Assert.Equal(new[] { "100", "101", "102", "103", "104", "105", "105", "106" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["scode"]));
            // Thousands separators are dropped and x multiplies, so 1,000 x 12 is 12000; 120000 /
            // 12 + 500 is 10500; 50000 % x 2 is expected as 1000, the percent taking a hundredth
            // before the multiply.
            Assert.Equal(new long[] { 0, 12000, 10500, 80000, 1000, 2000, 3000, 0 }, rows.Rows.Cast<DataRow>().Select(r => (long)r["totalmoney"]));
            Assert.Equal("후원: 1000 * 2", rows.Rows[5]["bdata"]);
            Assert.Equal("후원: 3000 * 1", rows.Rows[6]["bdata"]);
            // The budget total of a split entry goes on its first row only: 2000 + 3000 = 5000,
            // and 0 on the second.
            Assert.Equal(5000L, rows.Rows[5]["budget"]);
            Assert.Equal(0L, rows.Rows[6]["budget"]);
        }

        [Fact]
        public void TheStartTakesItsArgumentsAndSettings()
        {
            // Same ledger shape under the "_7" suffix, which reaches the form through the table=
            // argument.
            MakeLedger("_7", string.Format(Codes, "_7") +
                Note("_7", 1, "20240301", "3월 보조금", "101", 1000, "N", "1", ".") +
                Note("_7", 2, "20240402", "4월 보조금", "101", 2000, "N", "1", ".") +
                Note("_7", 3, "20240403", "다른 장부", "101", 4000, "N", "1", ".", "u2"));

            Start("year=2024", "month=4", "noteid=u1", "table=_7");

            Assert.Equal(2, Grid().Rows.Count);
            // March's 1000 carried into April plus April's 2000; the u2 note is excluded.
            Assert.Equal(3000, Grid().Rows[1]["remain"]);
            var browser = (Microsoft.Web.WebView2.WinForms.WebView2)form.Controls.Find("webView21", true)[0];
            // Pumps the message loop up to 100 times until the WebView2 control has navigated away
            // from no source or about:blank.
            for (int i = 0; i < 100 && (browser.Source == null || browser.Source.AbsoluteUri == "about:blank"); i++)
            {
                Application.DoEvents();
            }
            Assert.Equal("http://127.0.0.1:15099/start", browser.Source.AbsoluteUri);
        }
    
        /// <summary>A May of eight vouchers and four bank lines, matched as step 58 does after reading them.</summary>
        private void MatchMay()
        {
            StartMay();
            // 300000 matches note 1 alone, 50000 matches the group of 30000 and 20000, 49000
            // matches a card deposit less part of the fees, and 51000 matches the other deposit
            // alone.
            Bank("11 20240502 1 300000 I 300000", "12 20240503 2 50000 O 250000", "13 20240510 1 49000 I 299000", "14 20240510 1 51000 I 350000");
            Call("setBankIDX");
        }

        /// <summary>
        /// Eight May notes, each in its own bank group except the two salary notes that share group
        /// 12.
        /// </summary>
        private void StartMay()
        {
            MakeLedger("", string.Format(Codes, "") +
                Note("", 1, "20240502", "5월 보조금", "101", 300000, "N", "1", ".", group: 11) +
                Note("", 2, "20240503", "급여 A", "221", 30000, "N", "2", ".", group: 12) +
                Note("", 3, "20240503", "급여 B", "221", 20000, "N", "2", ".", group: 12) +
                Note("", 4, "20240510", "카드매출_BC 1", "101", 50000, "N", "1", ".", group: 13) +
                Note("", 5, "20240510", "카드매출_BC 2", "101", 51000, "N", "1", ".", group: 14) +
                Note("", 6, "20240510", "필요경비 수수료", "211", 700, "N", "2", ".", group: 15) +
                Note("", 7, "20240510", "필요경비수수료", "211", 1300, "N", "2", ".", group: 16) +
                Note("", 8, "20240520", "현금 지출", "221", 9000, "N", "2", ".", group: 17));
            Start("year=2024", "month=5", "noteid=u1");
        }

        private void Estimates(string json)
        {
            // Stores the estimate list that maps a ledger code and in/out direction to the site's
            // accgSn and accgNm.
            typeof(Form1).GetField("accggEstimateJsonData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, JArray.Parse(json));
        }

        [Fact]
        public void MatchesBankLinesToSingleRowsGroupsAndSplitFees()
        {
            // The fees join the day's card deposits by amount, not by group number.
            MatchMay();

            // The two fees merge into one row of 2000 at the head of the day; 1000 of it joins
            // the first card deposit (50000 - 1000 = 49000), the other 1000 stays unmatched.
            DataTable rows = Grid();
            Assert.Equal(new[] { "5월 보조금", "급여 A", "급여 B", "필요경비수수료", "카드매출_BC 1", "카드매출_BC 2", "현금 지출", "필요경비 수수료" }, Enumerable.Range(1, 8).Select(i => (string)rows.Rows[i]["notememo"]));
            // N marks a row matched to a bank line and D one left unmatched, so only the cash
            // expense and the remaining fee are D.
            Assert.Equal("NNNNNNDD", string.Concat(Enumerable.Range(1, 8).Select(i => (string)rows.Rows[i]["row_status"])));
            // total_1 holds the bankIDX of the matched line, and 0 when none matched.
            Assert.Equal(new[] { 11, 12, 12, 13, 13, 14, 0, 0 }, Enumerable.Range(1, 8).Select(i => (int)rows.Rows[i]["total_1"]));
            // Row 4 and row 8 are the two halves of the merged fee.
            Assert.Equal(new[] { 1000, 1000 }, new[] { 4, 8 }.Select(i => (int)rows.Rows[i]["realoutput"]));
            // Expected set after a match that leaves some rows unmatched.
            Assert.True((bool)Member("sendBankWithSomeDirect"));
        }
    
        [Fact]
        public void TheVoucherArraysHoldTheUnmatchedRowsThatHaveAnEstimate()
        {
            MatchMay();
            // No estimate entry for 211: the unmatched fee row is left out of every array.
            Estimates("[{accgIppSecd:'I', scrnNdctAccgVal:'101', accgSn:5101, accgNm:'보조금'}, {accgIppSecd:'O', scrnNdctAccgVal:'221', accgSn:5221, accgNm:'운영비'}]");

            // Builds the row-status array from the unmatched rows; the voucher arrays are built
            // after it.
            Call("MakeAccggChitsRowStatus");
            JArray data = JArray.Parse(((Task<string>)Call("MakeAccggDataArr")).Result);
            JArray original = JArray.Parse(((Task<string>)Call("MakeAccggOriginalDataArr")).Result);
            JArray cells = JArray.Parse((string)Member("accggCellStatusArr"));

            // One row remains: the cash expense of 9000 under code 221.
            Assert.Equal("[\"C\"]", Member("accggRowStatusArr"));
            Assert.Equal("[0]", Member("accggFilteredRowIndexArr"));
            Assert.Equal("{\"0\":0}", Member("accggFilteredRowIndexMap"));
            // A flat array of one record; the cell-status and original arrays must have the same
            // length.
            Assert.Equal(39, data.Count);
            Assert.Equal(data.Count, cells.Count);
            Assert.Equal(data.Count, original.Count);
            // Code 221 maps to accgSn 5221 and its name through the estimate list.
            Assert.Equal(new[] { "20240520", "5221", "운영비", "O", "9000", "현금 지출", "300" }, new[] { 4, 5, 6, 7, 8, 10, 17 }.Select(i => (string)data[i]));
        }
    
        /// <summary>
        /// Looked up by name in Form1's assembly; the tests use its public fields only through
        /// reflection.
        /// </summary>
        private static readonly Type Chit = typeof(Form1).Assembly.GetType("reportToGovs.AccgCcnDlngChit");

        /// <summary>Adds the site's transactions as the step that reads them does: "serial date I|O receipt payment memo" each.</summary>
        private IList Transactions(params string[] lines)
        {
            // Appends to the form's own transaction list, so the returned list is the one the
            // matching methods change.
            var transactions = (IList)Member("accggDlngDataArr");
            foreach (string line in lines)
            {
                string[] v = line.Split(' ');
                object t = Activator.CreateInstance(Chit);
                // Every public field is first set to "", so none is left null before the six named
                // ones are set.
                foreach (FieldInfo f in Chit.GetFields())
                {
                    f.SetValue(t, "");
                }
                string[] names = { "CcnDealSerialNo", "CcnTransactionDate", "ippSecd", "ReceiptAmount", "dfryAmt", "dlngMemo" };
                for (int n = 0; n < names.Length; n++)
                {
                    Chit.GetField(names[n]).SetValue(t, v[n]);
                }
                // TransactionAmount takes the receipt for "I" and the payment otherwise: "2
                // 20240503 O 0 50000 급여" gives 50000.
                Chit.GetField("TransactionAmount").SetValue(t, v[2] == "I" ? v[3] : v[4]);
                transactions.Add(t);
                // Each transaction is also passed to AddOriginalItem, in the same order as the
                // list.
                Call("AddOriginalItem", t);
            }
            return transactions;
        }

        [Fact]
        public void MatchesTheAccggTransactionsToRowsAndGroups()
        {
            StartMay();
            Estimates("[{accgIppSecd:'I', scrnNdctAccgVal:'101', accgSn:5101, accgNm:'보조금'}, {accgIppSecd:'O', scrnNdctAccgVal:'221', accgSn:5221, accgNm:'운영비'}]");
            // 300000 and 50000 have ledger rows or groups to match; the 7777 income of the 25th
            // has none.
            IList transactions = Transactions("1 20240502 I 300000 0 보조금", "2 20240503 O 0 50000 급여", "3 20240525 I 7777 0 이자");

            ((Task)Call("setBankIDX_accgg")).Wait();
            Call("MakeAccggDlngChitsRowStatus");
            JArray data = JArray.Parse(((Task<string>)Call("MakeAccggDlngDataArr")).Result);
            JArray cells = JArray.Parse((string)Member("accggDlngCellStatusArr"));

            // One row, a group of two split over the transaction and a record inserted after it,
            // and an unmatched transaction flagged.
            Assert.Equal(new[] { "2", "3", "4", "5" }, (System.Collections.Generic.List<string>)Member("accggDlngDataMatchResult"));
            Assert.Equal("NNND", string.Concat(new[] { 1, 2, 3, 8 }.Select(i => (string)Grid().Rows[i]["row_status"])));
            // The group of 30000 and 20000 fills both the transaction and the inserted record with
            // 5221; the unmatched one keeps "".
            Assert.Equal(new[] { "5101", "5221", "5221", "" }, transactions.Cast<object>().Select(t => (string)Chit.GetField("AccountSerialNo").GetValue(t)));
            Assert.Equal("Y", Chit.GetField("ndtdChitAt").GetValue(transactions[3]));
            // C is for the inserted record; the others are U.
            Assert.Equal("[\"U\",\"U\",\"C\",\"U\"]", Member("accggDlngRowStatusArr"));
            Assert.Equal(120, data.Count);
            Assert.Equal(data.Count, cells.Count);
        }
    
        [Fact]
        public void AGroupThatNetsToZeroIsNotTakenForTheUnusedAmountOfATransaction()
        {
            MakeLedger("", string.Format(Codes, "") +
                Note("", 1, "20240520", "급여 환입", "101", 10000, "N", "1", ".", group: 21) +
                Note("", 2, "20240520", "급여 지급", "221", 10000, "N", "2", ".", group: 21));
            Start("year=2024", "month=5", "noteid=u1");
            Estimates("[{accgIppSecd:'I', scrnNdctAccgVal:'101', accgSn:5101, accgNm:'보조금'}, {accgIppSecd:'O', scrnNdctAccgVal:'221', accgSn:5221, accgNm:'운영비'}]");
            IList transactions = Transactions("1 20240520 I 7777 0 급여");

            ((Task)Call("setBankIDX_accgg")).Wait();

            // Neither row is matched to the 7777 transaction, and the transaction gets no account.
            Assert.Equal("DD", string.Concat(new[] { 1, 2 }.Select(i => (string)Grid().Rows[i]["row_status"])));
            Assert.Equal("", Chit.GetField("AccountSerialNo").GetValue(transactions[0]));
        }

        [Fact]
        public void TheMonthsLastCardDepositTakesItsFee()
        {
            MakeLedger("", string.Format(Codes, "") +
                Note("", 1, "20240510", "카드매출_BC 1", "101", 50000, "N", "1", ".", group: 13) +
                Note("", 2, "20240510", "필요경비수수료", "211", 1500, "N", "2", ".", group: 15));
            Start("year=2024", "month=5", "noteid=u1");
            Bank("13 20240510 1 49000 I 49000");

            Call("setBankIDX");

            // 1000 of the fee joins the deposit of 50000, the month's last row, to make the bank
            // line of 49000
            DataTable rows = Grid();
            Assert.Equal("NN", string.Concat(new[] { 1, 2 }.Select(i => (string)rows.Rows[i]["row_status"])));
            Assert.Equal(new[] { 13, 13 }, new[] { 1, 2 }.Select(i => (int)rows.Rows[i]["total_1"]));
        }
    
        [Fact]
        public void TheReportServicesPostToTheEasyNoteWebAddressOfTheSettings()
        {
            // The local server writes each request it receives to this file as one JSON line with
            // path and form.
            string record = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "easynoteweb.jsonl");
            File.Delete(record);
            // The test .config points EasyNoteWebBaseAddress at 127.0.0.1:15098.
            Serve("EasyNoteWeb/server.py " + record + " 15098");
            MakeLedger("", string.Format(Codes, ""));
            Start("year=2024", "month=5", "noteid=u1", "manager=m7");

            // The three calls post before returning, since the record file is read straight after
            // them.
            Call("updateReportAccountDateForManager", "[정상] 보고 수입 : 1,000");
            Call("SaveReportLog", 1);
            Call("updateReceiptDatetime");

            JObject[] posts = File.ReadAllLines(record).Select(JObject.Parse).ToArray();
            Assert.Equal("/EasyNoteWeb/updateReportAccountDate.php", posts[0]["path"]);
            Assert.Equal(JObject.Parse("{userSN:'u1', year:'2024', month:'5', managerID:'m7', ipj:'Y', reportResult:'[정상] 보고 수입 : 1,000'}"), posts[0]["form"]);
            Assert.Equal("/EasyNoteWeb/LogReportAccount.php", posts[1]["path"]);
            Assert.Equal(JObject.Parse("{userSN:'u1', r_type:'1', managerID:'m7'}"), posts[1]["form"]);
            // The third record comes from updateReceiptDatetime and differs from the second only
            // in r_type.
            Assert.Equal(JObject.Parse("{userSN:'u1', r_type:'2', managerID:'m7'}"), posts[2]["form"]);
        }

        [Fact]
        public void StepDownloadsTheMonthsReceiptsFromTheReceiptServerOfTheSettings()
        {
            // The server serves receipt-server, so these files are reachable under
            // receiptei/4/1234, the last folder matching userNo.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "receipt-server", "receiptei", "4", "1234");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "pay-0503-a.jpg"), "receipt a");
            File.WriteAllText(Path.Combine(folder, "pay-0503-b.jpg"), "receipt b");
            // The test .config points ReceiptServerBaseAddress at 127.0.0.1:15097.
            Serve("-m http.server 15097 --bind 127.0.0.1 --directory receipt-server");
            MakeLedger("", string.Format(Codes, "") +
                Note("", 1, "20240503", "급여", "211", 200000, "N", "2", "") +
                "insert into receiptTable values (1, 'pay-0503-a.jpg'), (1, 'pay-0503-b.jpg');");
            Start("year=2024", "month=5", "noteid=u1", "userNo=1234");
            string received = Path.Combine(Application.StartupPath, "sendReceipt");
            try
            {
                // One tick of step 113 downloads the receipts of the month's notes into
                // sendReceipt and moves the step on.
                Step(113, 0);

                Assert.Equal("receipt a", File.ReadAllText(Path.Combine(received, "pay-0503-a.jpg")));
                Assert.Equal("receipt b", File.ReadAllText(Path.Combine(received, "pay-0503-b.jpg")));
                Assert.Equal(114, Member("processStep"));
            }
            finally
            {
                // Removes the downloaded folder even when an assertion fails, so a later run does
                // not read old files.
                Directory.Delete(received, true);
            }
        }

        [Fact]
        public void CancelWritesCancelForTheParentAndALoginRunEndsWithOk()
        {
            string answer = Path.Combine(Application.StartupPath, "sendSetting.dat");
            MakeLedger("", string.Format(Codes, ""));
            try
            {
                // justLogin=Y makes step 3 end the run after logging in.
                Start("year=2024", "month=5", "noteid=u1", "justLogin=Y");
                // The tick writes OK to the answer file for the parent and sets processStep to -1.
                Step(3, 0);
                Assert.Equal("OK", File.ReadAllText(answer));
                Assert.Equal(-1, Member("processStep"));

                ((Button)form.Controls.Find("buttonCancel", true)[0]).PerformClick();
                // The cancel button overwrites the answer with CANCEL and closes the form; Dispose
                // later calls Dispose on the form again.
                Assert.Equal("CANCEL", File.ReadAllText(answer));
                Assert.True(form.IsDisposed);
            }
            finally
            {
                File.Delete(answer);
            }
        }
    }
}
