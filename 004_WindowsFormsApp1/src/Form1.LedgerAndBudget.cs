/*
 * Loads a month's ledger entries and a year's budget rows from per-user OLE DB tables into
 * dataGridView1, and posts report status and log records to web endpoints under
 * easyNoteWebBaseAddress. loadData reads account-code names, sums earlier entries into an opening
 * balance, then adds a carry-over row and one row per entry with a running balance. LoadBudget
 * fills the grid with budget rows; for each new code, AnalysisIncome splits the basis text into
 * lines, CalculIncomeTotalInRow evaluates each line left to right, and SumSCodeIncome puts the
 * code's total on its first row. Both loaders need ii_year, ii_month, userID and userTableID set
 * beforehand.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;

namespace reportToGovs
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns the same fixed literal on every call and reads no fields or settings.
        /// </summary>
        private string displayOuterMIniName()
        {
            string name = "충청남";

            return name;
        }
        
        /// <summary>
        /// Posts the report result for the current user, period and managerID to
        /// updateReportAccountDate.php as form fields, and attaches the same fields as the query
        /// string. The reply text, or a shortened exception message, reaches only the local result.
        /// A network or HTTP failure is caught here and never reaches the caller.
        /// </summary>
        private void updateReportAccountDateForManager(string as_result)
        {
            // Period and ids are read from the form's fields at call time, so they must be set
            // before this runs.
            int li_year = this.ii_year;
            int li_month = this.ii_month;
            string url = this.easyNoteWebBaseAddress + "updateReportAccountDate.php";
            string result = "";
            string manager = this.managerID;
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("userSN", this.userID);
            nvc.Add("year", li_year.ToString());
            nvc.Add("month", li_month.ToString());
            nvc.Add("managerID", manager);
            nvc.Add("ipj", "Y");
            nvc.Add("reportResult", as_result);

            WebClient WC = new WebClient();
            // DefaultCredentials lets the server authenticate the request with the Windows
            // identity the program runs under.
            WC.Credentials = CredentialCache.DefaultCredentials;
            WC.QueryString = nvc;
            try
            {                
                // UploadValues sends nvc as an application/x-www-form-urlencoded POST body and
                // blocks the calling thread until the reply arrives; the reply bytes are decoded
                // as UTF-8.
                Byte[] arrResult = WC.UploadValues(url, "POST", nvc);
                result = Encoding.UTF8.GetString(arrResult);
            }
            catch (Exception ex)
            {
                result = ex.Message;
                // Exception messages are cut to 255 characters: a 300-character message keeps
                // characters 0 through 254.
                if (result.Length > 255)
                    result = result.Substring(0, 255);
            }
            // The catch doesn't rethrow, so the client is disposed on both the success path and
            // the failure path.
            WC.Dispose();
            return;
        }

        /// <summary>
        /// Posts userSN, r_type and managerID to LogReportAccount.php as a hand-built form body,
        /// with ai_type sent as its decimal text. Any exception, including a WebException for an
        /// error status, is swallowed. The finally block closes the response if one was obtained,
        /// so the caller never learns whether the log was stored.
        /// </summary>
        private void SaveReportLog(int ai_type)
        {
            WebResponse response = null;
            string apiUrl = this.easyNoteWebBaseAddress + "LogReportAccount.php";
            // The delimiters mark the boundaries between names and values in postData; the copy
            // loop below splits on them.
            char[] delimiters = { '?', '=', '&' };
            byte[] arrBytes = null;
            int testIndex = 0;
            int attributeIndex;
            string manager = this.managerID;
            string postData = "userSN=" + this.userID + "&r_type=" + ai_type + "&managerID=" + manager;

            try
            {
                WebRequest request = WebRequest.Create(apiUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                StringBuilder encodedPostData = new StringBuilder();

                if (postData != null)
                {
                    // Copies postData across in pieces, stopping at each delimiter. For
                    // "userSN=7&r_type=1", the first '=' is at index 6, so "userSN" and "=" are
                    // appended and testIndex becomes 7. Then "7" and "&" follow, and so on until
                    // no delimiter is left and the tail is appended. Every character is copied
                    // once and in order, so the built text always equals postData.
                    while (testIndex < postData.Length)
                    {
                        attributeIndex = postData.IndexOfAny(delimiters, testIndex);

                        if (attributeIndex == -1)
                        {
                            encodedPostData.Append(postData.Substring(testIndex, postData.Length - testIndex));
                            break;
                        }

                        encodedPostData.Append(postData.Substring(testIndex, attributeIndex - testIndex));
                        encodedPostData.Append(postData.Substring(attributeIndex, 1));
                        testIndex = attributeIndex + 1;
                    }

                    // Encoding.Default is the system ANSI code page on .NET Framework, so
                    // non-ASCII ids are encoded that way and not as UTF-8.
                    arrBytes = Encoding.Default.GetBytes(encodedPostData.ToString());
                    // ContentLength has to be set before GetRequestStream opens the body, and it
                    // must be the byte count, not the character count.
                    request.ContentLength = arrBytes.Length;

                    Stream requestStream = request.GetRequestStream();
                    requestStream.Write(arrBytes, 0, arrBytes.Length);
                    requestStream.Close();
                }
                else
                {
                    request.ContentLength = 0;
                }

                // GetResponse sends the request; a non-success HTTP status throws a WebException,
                // which the empty catch absorbs.
                response = request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                Encoding responseEncoding = Encoding.Default;
                StreamReader responseReader = new StreamReader(responseStream, responseEncoding);

                // The break ends the loop after its first pass, so at most one chunk of up to 256
                // characters of the reply is read.
                char[] readBuffer = new char[256];
                int count = responseReader.Read(readBuffer, 0, 256);
                while (count > 0)
                {
                    String outputData = new String(readBuffer, 0, count);
                    outputData.Trim();
                    break;
                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Closing the response also releases its stream and connection, whether or not
                // reading succeeded.
                if (response != null) response.Close();
            }
            return;
        }

        /// <summary>
        /// Moves progressBar1 forward by one. ProgressBar.Value throws ArgumentOutOfRangeException
        /// when set above Maximum, so once the bar is full, further calls pin it at Maximum instead
        /// of failing.
        /// </summary>
        private void AddStep()
        {
            int value = this.progressBar1.Value + 1;
            if (value > this.progressBar1.Maximum)
            {
                this.progressBar1.Value = this.progressBar1.Maximum;
                return;
            }
            this.progressBar1.Value = value;
        }

        private void AddNoteIdParameter(OleDbCommand command)
        {
            command.Parameters.AddWithValue("@noteid", this.userID ?? "");
        }

        /// <summary>
        /// Builds the ledger grid for ii_year and ii_month. The steps run in this order: the
        /// starting amount, the account-code names, the opening balance from earlier entries, then
        /// the month's entries. The first row is a carry-over row holding the opening balance.
        /// Every later row records its amount as income or outgo and the running balance in remain.
        /// The finished DataTable replaces dataGridView1's source.
        /// </summary>
        public void loadData()
        {
            // The method runs synchronously on the UI thread, so Refresh repaints the status label
            // now instead of after loading ends.
            this.labelStatus.Text = "월 회계 자료 준비 중";
            this.labelStatus.Refresh();
            string sql = "";
            string monthKey = "";
            string accountName = "";
            int year = this.ii_year;
            int codeIndex = 0;
            long rawAmount = 0L;
            long amount = 0L;
            long balance = 0L;
            int ii_month = this.ii_month;
            ArrayList codeKeys = new ArrayList();
            ArrayList codeNames = new ArrayList();
            // Rows are added below as positional object arrays, so each array must hold 25 values
            // in exactly this column order. Adding or moving a column means editing all three
            // Rows.Add calls.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("notedate", typeof(string));
            dataTable.Columns.Add("notedateshort", typeof(string));
            dataTable.Columns.Add("datatype", typeof(string));
            dataTable.Columns.Add("scode", typeof(string));
            dataTable.Columns.Add("scodetext", typeof(string));
            dataTable.Columns.Add("sdcode", typeof(string));
            dataTable.Columns.Add("notememo", typeof(string));
            dataTable.Columns.Add("minus", typeof(string));
            dataTable.Columns.Add("groupindex", typeof(int));
            dataTable.Columns.Add("realincome", typeof(int));
            dataTable.Columns.Add("realoutput", typeof(int));
            dataTable.Columns.Add("nuri", typeof(string));
            dataTable.Columns.Add("bankby", typeof(string));
            dataTable.Columns.Add("bankclient", typeof(string));
            dataTable.Columns.Add("accgg_sd", typeof(string));
            dataTable.Columns.Add("receiptfile", typeof(string));
            dataTable.Columns.Add("remain", typeof(int));
            dataTable.Columns.Add("row_status", typeof(string));
            dataTable.Columns.Add("total_1", typeof(int));
            dataTable.Columns.Add("total_2", typeof(int));
            dataTable.Columns.Add("print_page", typeof(int));
            dataTable.Columns.Add("status", typeof(int));
            dataTable.Columns.Add("bank_gb", typeof(string));
            dataTable.Columns.Add("bank_money", typeof(int));
            dataTable.Columns.Add("bank_io", typeof(string));
            // From 2016, months below 3, including month 0, pass the previous year to
            // getStartMoney, and March onward passes the report year. Example: 2024 month 2 passes
            // 2023, and month 3 passes 2024.
            if (year >= 2016 && ii_month < 3)
            {
                this.getStartMoney(year - 1);
            }
            else
            {
                this.getStartMoney(year);
            }
            // ib_loading stays true until the grid is bound at the end of the method.
            this.ib_loading = true;
            // The connection is opened only when it is closed, so a connection left open by an
            // earlier call is reused.
            if (this.oleDbConnection1.State == ConnectionState.Closed)
            {
                this.oleDbConnection1.Open();
            }
            sql = " select ";
            sql += "\t\ttype, sCode, sCodeText, mcode  ";
            sql += "\tfrom ";
            // Table names carry userTableID as a suffix, so each user's code, note and budget data
            // lives in its own set of tables.
            sql = sql + "\t\t[codeTable" + this.userTableID + "] ";
            sql += "\twhere ";
            // Account codes come from a code-table year chosen by the report period. 2024, 2022,
            // 2020, 2017 and 2012 codes each apply from March of their year. Month 0 counts as the
            // whole year and takes the newer set. Years before 2010 use 2009 codes and 2010–2011 use
            // 2010 codes.
            if (year > 2024)
            {
                sql += "\t\tc_year = '2024' and ";
            }
            else if (year == 2024 && (ii_month >= 3 || ii_month == 0))
            {
                sql += "\t\tc_year = '2024' and ";
            }
            else if (year > 2022)
            {
                sql += "\t\tc_year = '2022' and ";
            }
            else if (year == 2022 && (ii_month >= 3 || ii_month == 0))
            {
                sql += "\t\tc_year = '2022' and ";
            }
            else if (year > 2020)
            {
                sql += "\t\tc_year = '2020' and ";
            }
            else if (year == 2020 && (ii_month >= 3 || ii_month == 0))
            {
                sql += "\t\tc_year = '2020' and ";
            }
            else if (year > 2017)
            {
                sql += "\t\tc_year = '2017' and ";
            }
            else if (year == 2017 && (ii_month >= 3 || ii_month == 0))
            {
                sql += "\t\tc_year = '2017' and ";
            }
            else if (year > 2012)
            {
                // Years 2013 to 2016, and January and February of 2017, end up here and use the
                // 2012 codes.
                sql += "\t\tc_year = '2012' and ";
            }
            else if (year < 2010)
            {
                sql += "\t\tc_year = '2009' and ";
            }
            else if (year < 2012)
            {
                sql += "\t\tc_year = '2010' and ";
            }
            else if (ii_month < 3 && ii_month > 0)
            {
                // Only year 2012 reaches these last two branches: January and February take the
                // 2010 codes, while March onward and month 0 take the 2012 codes.
                sql += "\t\tc_year = '2010' and ";
            }
            else
            {
                sql += "\t\tc_year = '2012' and ";
            }
            // Rows whose sCode is 999 are left out of the lookup lists.
            sql += "\t\tsCode <> '999' ";
            sql += "\t\tand noteid = ?";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            try
            {
                OleDbDataReader codeReader = oleDbCommand1.ExecuteReader();
                while (codeReader.Read())
                {
                    // Each key joins type and sCode, so type 2 with sCode 110 gives "2110". Every
                    // branch below adds exactly one name per row, which keeps the two lists
                    // index-aligned: a key's position in codeKeys is its name's position in
                    // codeNames.
                    codeKeys.Add(codeReader.GetString(0) + codeReader.GetString(1));
                    if (year > 2017 || (year == 2017 && (ii_month >= 3 || ii_month == 0)))
                    {
                        if (codeReader.GetString(0) == "2")
                        {
                            if (codeReader.GetString(3) == "110")
                            {
                                codeNames.Add(codeReader.GetString(2));
                            }
                            else if (codeReader.GetString(3) == "120")
                            {
                                codeNames.Add(codeReader.GetString(2));
                            }
                            else if (codeReader.GetString(3) == "130")
                            {
                                codeNames.Add(codeReader.GetString(2));
                            }
                            else
                            {
                                codeNames.Add(codeReader.GetString(2));
                            }
                        }
                        else
                        {
                            codeNames.Add(codeReader.GetString(2));
                        }
                    }
                    else
                    {
                        codeNames.Add(codeReader.GetString(2));
                    }
                }
                // If reading fails, the empty catch leaves codeKeys and codeNames as far as they
                // got. Entries whose key is then missing get the unset-account label below.
                codeReader.Close();
                this.oleDbCommand1.Dispose();
            }
            catch (Exception)
            {
            }
            // Chooses the carry-over row's label. One text is used for the first month of the
            // accounting year (January or month 0 before 2016, March from 2016), and another for
            // every other month.
            string carryOverText = "";
            string prevMonthKey = "";
            int prevYear = year - 1;
            // prevMonth is one less than the report month, so January gives 0.
            int prevMonth = this.ii_month - 1;
            long yearIncome = 0L;
            long yearOutput = 0L;
            // yearStartKey is the previous year followed by "00"; for example, 2024 gives
            // "202300", which sorts before any real month of 2023.
            string yearStartKey = prevYear.ToString() + "00";
            if ((year < 2016 && ii_month < 2) || (year >= 2016 && ii_month == 3))
            {
                carryOverText = "전년도 이월금";
            }
            else
            {
                carryOverText = "지난달 이월 잔액";
            }
            // prevMonthKey is the year plus the zero-padded previous month: 2024 month 3 gives
            // "202402", and month 11 gives "202410". For January it gives "202400", so the
            // cumulative sums below take in nothing from the report year itself.
            prevMonthKey = year.ToString();
            if (prevMonth < 10)
            {
                prevMonthKey = prevMonthKey + "0" + prevMonth.ToString();
            }
            else
            {
                prevMonthKey += prevMonth.ToString();
            }
            // The opening balance is built from four cumulative sums up to prevMonthKey. Income
            // adds, income reversals (minus = 'Y') subtract, outgo subtracts, and outgo reversals
            // add back. Example: income 1,000,000, an income reversal of 50,000, outgo 300,000 and
            // an outgo reversal of 20,000 give 1,000,000 - 50,000 - 300,000 + 20,000 = 670,000.
            // The key comparisons are text comparisons on year plus month, which order correctly
            // only when both parts are fixed width.
            balance = 0L;
            sql = " select ";
            // CONVERT to BIGINT makes each sum come back as a 64-bit value, which GetInt64 reads.
            sql += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            sql += "\tfrom ";
            sql = sql + "\t\t[noteData" + this.userTableID + "] ";
            sql += "\twhere ";
            sql = sql + "\t\tnoteDateYear + noteDateMonth <= '" + prevMonthKey + "' ";
            sql += "\t\tand dataType = '1' ";
            sql += "\t\tand minus = 'N' ";
            sql += "\t\tand noteid = ?";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            try
            {
                OleDbDataReader balanceReader = oleDbCommand1.ExecuteReader();
                while (balanceReader.Read())
                {
                    // SUM over no rows returns NULL, and this check then leaves the running value
                    // unchanged instead of reading NULL with GetInt64.
                    if (balanceReader.IsDBNull(0))
                    {
                        break;
                    }
                    balance += balanceReader.GetInt64(0);
                }
                balanceReader.Close();
            }
            catch (Exception)
            {
            }
            this.oleDbCommand1.Dispose();
            sql = " select ";
            sql += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            sql += "\tfrom ";
            sql = sql + "\t\t[noteData" + this.userTableID + "] ";
            sql += "\twhere ";
            sql = sql + "\t\t(noteDateYear + noteDateMonth between '" + yearStartKey + "' and '" + prevMonthKey + "') ";
            sql += "\t\tand dataType = '1' ";
            sql += "\t\tand minus = 'N' ";
            sql += "\t\tand noteid = ?";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            // yearIncome covers the window from yearStartKey to prevMonthKey. For 2024 month 5
            // that is '202300' to '202404', which takes in all of 2023 and January through April
            // 2024.
            OleDbDataReader incomeReader = this.oleDbCommand1.ExecuteReader();
            while (incomeReader.Read())
            {
                if (incomeReader.IsDBNull(0))
                {
                    break;
                }
                yearIncome = incomeReader.GetInt64(0);
            }
            incomeReader.Close();
            this.oleDbCommand1.Dispose();
            sql = " select ";
            sql += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            sql += "\tfrom ";
            sql = sql + "\t\t[noteData" + this.userTableID + "] ";
            sql += "\twhere ";
            sql = sql + "\t\tnoteDateYear + noteDateMonth <= '" + prevMonthKey + "' ";
            sql += "\t\tand dataType = '1' ";
            sql += "\t\tand minus = 'Y' ";
            sql += "\t\tand noteid = ?";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            OleDbDataReader incomeMinusReader = this.oleDbCommand1.ExecuteReader();
            while (incomeMinusReader.Read())
            {
                if (incomeMinusReader.IsDBNull(0))
                {
                    break;
                }
                balance -= incomeMinusReader.GetInt64(0);
            }
            incomeMinusReader.Close();
            this.oleDbCommand1.Dispose();
            sql = " select ";
            sql += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            sql += "\tfrom ";
            sql = sql + "\t\t[noteData" + this.userTableID + "] ";
            sql += "\twhere ";
            sql = sql + "\t\t(noteDateYear + noteDateMonth between '" + yearStartKey + "' and '" + prevMonthKey + "') ";
            sql += "\t\tand dataType = '1' ";
            sql += "\t\tand minus = 'Y' ";
            sql += "\t\tand noteid = ?";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            incomeMinusReader = this.oleDbCommand1.ExecuteReader();
            while (incomeMinusReader.Read())
            {
                if (incomeMinusReader.IsDBNull(0))
                {
                    break;
                }
                // Income reversals in the same window are taken off yearIncome, just as they are
                // taken off balance.
                yearIncome -= incomeMinusReader.GetInt64(0);
            }
            incomeMinusReader.Close();
            this.oleDbCommand1.Dispose();
            sql = " select ";
            sql += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            sql += "\tfrom ";
            sql = sql + "\t\t[noteData" + this.userTableID + "] ";
            sql += "\twhere ";
            sql = sql + "\t\tnoteDateYear + noteDateMonth <= '" + prevMonthKey + "' ";
            sql += "\t\tand dataType = '2' ";
            sql += "\t\tand minus = 'N' ";
            sql += "\t\tand noteid = ?";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            OleDbDataReader outputReader = this.oleDbCommand1.ExecuteReader();
            while (outputReader.Read())
            {
                if (outputReader.IsDBNull(0))
                {
                    break;
                }
                // Outgo up to the previous month lowers the opening balance.
                balance -= outputReader.GetInt64(0);
            }
            outputReader.Close();
            this.oleDbCommand1.Dispose();
            sql = " select ";
            sql += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            sql += "\tfrom ";
            sql = sql + "\t\t[noteData" + this.userTableID + "] ";
            sql += "\twhere ";
            sql = sql + "\t\t(noteDateYear + noteDateMonth between '" + yearStartKey + "' and '" + prevMonthKey + "') ";
            sql += "\t\tand dataType = '2' ";
            sql += "\t\tand minus = 'N' ";
            sql += "\t\tand noteid = ?";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            outputReader = this.oleDbCommand1.ExecuteReader();
            while (outputReader.Read())
            {
                if (outputReader.IsDBNull(0))
                {
                    break;
                }
                // yearOutput uses the same window as yearIncome; outgo reversals are taken off it
                // below.
                yearOutput = outputReader.GetInt64(0);
            }
            outputReader.Close();
            this.oleDbCommand1.Dispose();
            sql = " select ";
            sql += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            sql += "\tfrom ";
            sql = sql + "\t\t[noteData" + this.userTableID + "] ";
            sql += "\twhere ";
            sql = sql + "\t\tnoteDateYear + noteDateMonth <= '" + prevMonthKey + "' ";
            sql += "\t\tand dataType = '2' ";
            sql += "\t\tand minus = 'Y' ";
            sql += "\t\tand noteid = ?";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            outputReader = this.oleDbCommand1.ExecuteReader();
            while (outputReader.Read())
            {
                if (outputReader.IsDBNull(0))
                {
                    break;
                }
                // Outgo reversals are added back to balance, the opposite of their effect on
                // yearOutput.
                balance += outputReader.GetInt64(0);
            }
            outputReader.Close();
            this.oleDbCommand1.Dispose();
            sql = " select ";
            sql += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            sql += "\tfrom ";
            sql = sql + "\t\t[noteData" + this.userTableID + "] ";
            sql += "\twhere ";
            sql = sql + "\t\t(noteDateYear + noteDateMonth between '" + yearStartKey + "' and '" + prevMonthKey + "') ";
            sql += "\t\tand dataType = '2' ";
            sql += "\t\tand minus = 'Y' ";
            sql += "\t\tand noteid = ?";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            outputReader = this.oleDbCommand1.ExecuteReader();
            while (outputReader.Read())
            {
                if (outputReader.IsDBNull(0))
                {
                    break;
                }
                yearOutput -= outputReader.GetInt64(0);
            }
            outputReader.Close();
            this.oleDbCommand1.Dispose();
            sql = " select ";
            sql += "\t\tcashNoteMonth ";
            sql += "\tfrom ";
            sql += "\t\teasyNoteInformation ";
            sql += "\twhere ";
            sql += "\t\tnoteid = ?";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            // The flag is true only when the stored cashNoteMonth value, once trimmed, is exactly
            // Y.
            bool isCashNoteMonth = this.oleDbCommand1.ExecuteScalar().ToString().Trim() == "Y";
            this.oleDbCommand1.Dispose();
            sql = " select ";
            sql += "\t\tnoteNo, noteDateYear, noteDateMonth, noteDateDay, noteMemo, ";
            // Later reads use column positions from this list: 0 noteNo; 1-3 year, month and day;
            // 4 memo; 5 sCode; 7 noteMoney; 8 minus; 9 dataType; 14 sdcode; 15 groupIndex; 16
            // nuri; 17 bankby; 18 bankClient; 19 accgg_sd; 20 receiptFile. Inserting a column
            // shifts every later index. bankby and bankClient are converted to NVARCHAR so that
            // GetString can read them.
            sql += "\t\tsCode, proofNo, noteMoney, minus, dataType, printDate, noteType, noteOrder, reportMemo, sdcode, groupIndex, nuri, CONVERT(NVARCHAR,bankby), CONVERT(NVARCHAR,bankClient), accgg_sd, receiptFile ";
            sql += "\tfrom ";
            sql = sql + "\t\t[noteData" + this.userTableID + "] ";
            sql += "\twhere ";
            int ii_month2 = this.ii_month;
            if (ii_month2 < 10)
            {
                // monthKey is the year plus the zero-padded month; for example, 2024 month 7 gives
                // "202407". It is matched exactly against noteDateYear + noteDateMonth.
                monthKey = year.ToString() + "0" + ii_month2.ToString();
            }
            else
            {
                monthKey = year.ToString() + ii_month2.ToString();
            }
            sql = sql + "\t\tnoteDateYear + noteDateMonth = '" + monthKey + "' ";
            sql += "\t\tand noteid = ? ";
            sql += " order by ";
            // This order fixes the order of rows in the grid, and so the sequence in which the
            // running balance builds up.
            sql += "\t\tnoteDateYear asc, noteDateMonth asc, noteDateDay asc, noteOrder asc, noteNo asc ";
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            OleDbDataReader noteReader = this.oleDbCommand1.ExecuteReader();
            int monthChangeCount = 0;
            long totalIncome = 0L;
            long totalOutput = 0L;
            string lastMonth = "";
            // Receipt lookups run on oleDbConnection3 because noteReader keeps oleDbConnection1
            // busy: an OleDbConnection can't execute another command while a data reader on it is
            // still open.
            this.oleDbConnection3.Open();
            int rowCount = 0;
            while (noteReader.Read())
            {
                // Before the first entry, a carry-over row is inserted. It is dated the first day
                // of the entries' month and has sCode 911, the label as both code text and memo,
                // the opening balance as income and as remain, and the first entry's groupIndex. A
                // month with no entries gets no carry-over row, and the grid stays empty.
                if (rowCount == 0)
                {
                    dataTable.Rows.Add(new object[]
                    {
                        noteReader.GetString(1) + noteReader.GetString(2) + "01",
                        noteReader.GetString(2) + "01",
                        "1",
                        "911",
                        carryOverText,
                        "",
                        carryOverText,
                        "N",
                        noteReader.GetInt32(15),
                        balance,
                        0,
                        "N",
                        "기타",
                        "",
                        "",
                        "",
                        balance,
                        "N",
                        0,
                        0,
                        0,
                        0,
                        "1",
                        0,
                        ""
                    });
                    // rowCount is raised here and again below, so after the first entry it also
                    // counts the carry-over row; only its zero test matters.
                    rowCount++;
                }
                rowCount++;

                string noteDate = noteReader.GetString(1) + noteReader.GetString(2) + noteReader.GetString(3);
                string noteDateShort = noteReader.GetString(2) + noteReader.GetString(3);
                string dataType = noteReader.GetString(9);
                string sCode = noteReader.GetString(5);
                string noteMemo = noteReader.GetString(4);
                string minus = noteReader.GetString(8);
                int groupIndex = noteReader.GetInt32(15);
                string reportmemo = noteReader.GetString(16);
                string bankBy = noteReader.GetString(17);
                string accggSd = noteReader.GetString(19);
                string receiptFile = noteReader.GetString(20).Trim();
                string bankClient = noteReader.GetString(18);
                string sdcode = noteReader.GetString(14);
                // An sdcode made only of spaces becomes empty, so padded blank values compare
                // equal to empty ones later.
                if (sdcode.Replace(" ", "") == "")
                {
                    sdcode = "";
                }
                if (lastMonth != noteReader.GetString(2) && lastMonth != "")
                {
                    monthChangeCount++;
                }
                lastMonth = noteReader.GetString(2);

                if (dataType == "1")
                {
                    // The account name is found by putting the entry's dataType in front of its
                    // sCode; for example, income with sCode 110 looks up "1110". A missing key
                    // gives index -1, and codeNames[-1] throws ArgumentOutOfRangeException, which
                    // turns into the unset-account label. sCode "0" always gets that label.
                    codeIndex = codeKeys.IndexOf("1" + noteReader.GetString(5));
                    try
                    {
                        accountName = codeNames[codeIndex].ToString();
                    }
                    catch (Exception)
                    {
                        accountName = "[계정 미설정]";
                    }
                    if (noteReader.GetString(5) == "0")
                    {
                        accountName = "[계정 미설정]";
                    }
                }
                else
                {
                    // Entries use the "2" prefix whenever dataType isn't 1, so any other dataType
                    // is treated as outgo here and in the amounts below.
                    codeIndex = codeKeys.IndexOf("2" + noteReader.GetString(5));
                    try
                    {
                        accountName = codeNames[codeIndex].ToString();
                    }
                    catch (Exception)
                    {
                        accountName = "[계정 미설정]";
                    }
                    if (noteReader.GetString(5) == "0")
                    {
                        accountName = "[계정 미설정]";
                    }
                }
                // The raw sdcode column, not the blank-normalised sdcode above, is passed to
                // getSDCodeText. Its text follows the account name before
                // replaceLongSCodeTextToShort receives it.
                string sCodeText = this.replaceLongSCodeTextToShort(accountName + this.getSDCodeText(noteReader.GetString(14)));
                if (noteReader.GetString(9) == "1")
                {
                    // noteMoney is read here as a 32-bit int, unlike the BIGINT sums. Reversals
                    // (minus = 'Y') turn negative, so an income reversal of 20,000 lowers both
                    // balance and totalIncome by 20,000.
                    rawAmount = noteReader.GetInt32(7);
                    if (noteReader.GetString(8) == "Y")
                    {
                        amount = -rawAmount;
                    }
                    else
                    {
                        amount = rawAmount;
                    }
                    totalIncome += amount;
                    balance += amount;
                }
                else
                {
                    // Outgo is subtracted from balance. With balance 670,000, an outgo of 100,000
                    // leaves 570,000, and an outgo reversal of 20,000 then brings it back to
                    // 590,000.
                    rawAmount = noteReader.GetInt32(7);
                    if (noteReader.GetString(8) == "Y")
                    {
                        amount = -rawAmount;
                    }
                    else
                    {
                        amount = rawAmount;
                    }
                    totalOutput += amount;
                    balance -= amount;
                }
                // Income rows put amount in realincome and 0 in realoutput, and remain gets the
                // balance after this entry. The local reportmemo holds column 16, nuri, and goes
                // into the nuri column.
                if (dataType == "1")
                {
                    dataTable.Rows.Add(new object[]
                    {
                        noteDate,
                        noteDateShort,
                        dataType,
                        sCode,
                        sCodeText,
                        sdcode,
                        noteMemo,
                        minus,
                        groupIndex,
                        amount,
                        0,
                        reportmemo,
                        bankBy,
                        bankClient,
                        accggSd,
                        receiptFile,
                        balance,
                        "N",
                        0,
                        0,
                        0,
                        0,
                        "1",
                        0,
                        ""
                    });
                }
                else
                {
                    // For outgo rows, receipt names are gathered from the receipt table unless
                    // receiptFile is "." or longer than 10 characters. Each name, with spaces
                    // removed, replaces a value shorter than 4 characters and is otherwise
                    // appended after ";". Example: a stored "" with receipts "a.jpg" and "b.jpg"
                    // becomes "a.jpg", then "a.jpg;b.jpg".
                    if ( !receiptFile.Equals("."))
                    {
                        if (receiptFile.Length <= 10)
                        {
                            sql = " select ";
                            sql += "\t\tntable.noteNo, rtable.receiptFile  ";
                            sql += "\tfrom ";
                            // These table names are qualified with database and schema, unlike the
                            // queries on oleDbConnection1.
                            sql = sql + "\t\teasyNoteWebServerDB.dbo.[noteData" + this.userTableID + "] ntable, ";
                            sql = sql + "\t\teasyNoteWebServerDB.dbo.[receiptTable" + this.userTableID + "] rtable ";
                            sql += "\twhere ";
                            sql += "\t\tntable.noteNo = rtable.noteNo ";
                            // noteNo comes from the reader as an int and is formatted straight
                            // into the SQL text.
                            sql += "       and ntable.noteNo = " + noteReader.GetInt32(0);
                            this.oleDbCommand3 = new OleDbCommand(sql, this.oleDbConnection3);
                            OleDbDataReader receiptReader = this.oleDbCommand3.ExecuteReader();
                            while (receiptReader.Read())
                            {
                                if (receiptFile.Length < 4)
                                {
                                    receiptFile = receiptReader.GetString(1).Replace(" ", "");
                                }
                                else
                                {
                                    receiptFile = receiptFile + ";" + receiptReader.GetString(1).Replace(" ", "");
                                }
                            }
                            receiptReader.Close();
                            this.oleDbCommand3.Dispose();
                        }
                    }
                    // Outgo rows put 0 in realincome and amount in realoutput. They carry dataType
                    // in bank_gb, where income rows carry "1".
                    dataTable.Rows.Add(new object[]
                    {
                        noteDate,
                        noteDateShort,
                        dataType,
                        sCode,
                        sCodeText,
                        sdcode,
                        noteMemo,
                        minus,
                        groupIndex,
                        0,
                        amount,
                        reportmemo,
                        bankBy,
                        bankClient,
                        accggSd,
                        receiptFile,
                        balance,
                        "N",
                        0,
                        0,
                        0,
                        0,
                        dataType,
                        0,
                        ""
                    });
                }
            }
            // Both connections are closed here, so a later loadData or LoadBudget call reopens
            // oleDbConnection1 itself.
            noteReader.Close();
            this.oleDbCommand1.Dispose();
            this.oleDbConnection1.Close();
            this.oleDbConnection3.Close();
            // Binding replaces whatever the grid showed before, including budget rows from
            // LoadBudget.
            this.dataGridView1.DataSource = dataTable;
            this.ib_loading = false;

        }

        /// <summary>
        /// Loads income budget rows ("i"), or outgo budget rows for any other value, for ii_year
        /// into dataGridView1, then works out each code's budget from its basis text. sendType
        /// picks the budget step: 1 reads the base tables, and higher values read the supplementary
        /// tables filtered by budgetStep = sendType - 1. The body contains no await, so it runs to
        /// the end on the caller's thread before the returned Task completes.
        /// </summary>
        public async Task LoadBudget(string dataType)
        {
            int budgetStep = this.sendType - 1;

            if (dataType == "i")
            {
                // The status text names the budget kind and, for a supplementary step, its step
                // number; for example, sendType 3 shows step 2.
                if (budgetStep == 0)
                    this.labelStatus.Text = "세입 예산 자료 로딩";
                else
                    this.labelStatus.Text = "추경 세입 " + budgetStep + " 차 예산 자료 로딩";
                this.labelStatus.Refresh();
            }
            else
            {
                if (budgetStep == 0)
                    this.labelStatus.Text = "세출 예산 자료 로딩";
                else
                    this.labelStatus.Text = "추경 세출 " + budgetStep + " 차 예산 자료 로딩";
                this.labelStatus.Refresh();
            }
            string sql = "";
            int year = this.ii_year;
            int ii_month = this.ii_month;
            ArrayList codeKeys = new ArrayList();
            ArrayList codeNames = new ArrayList();
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("scode", typeof(string));
            dataTable.Columns.Add("budget", typeof(long));
            dataTable.Columns.Add("budgetproof", typeof(string));
            dataTable.Columns.Add("totalmoney", typeof(long));
            dataTable.Columns.Add("bdata", typeof(string));
            dataTable.Columns.Add("sdcode", typeof(string));
            this.ib_loading = true;
            if (this.oleDbConnection1.State == ConnectionState.Closed)
            {
                this.oleDbConnection1.Open();
            }
            sql = " select ";
            sql += "\t\tbudget, budgetProof, scode, sdcode ";
            sql += "\tfrom ";
            if (budgetStep == 0)
            {
                if (dataType == "i")
                {
                    sql = sql + "\t\t[budgetIncomeTable" + this.userTableID + "] ";
                }
                else
                {
                    sql = sql + "\t\t[budgetOutputTable" + this.userTableID + "] ";
                }
            }
            else if (dataType == "i")
            {
                sql = sql + "\t\t[budgetAddIncomeTable" + this.userTableID + "] ";
            }
            else
            {
                sql = sql + "\t\t[budgetAddOutputTable" + this.userTableID + "] ";
            }
            sql += "\twhere ";
            sql = sql + "\t\tbudgetYear = " + ii_year.ToString();
            sql += "\t\tand noteid = ?";
            // Only the supplementary tables are filtered by step; the base tables return every row
            // for the year.
            if (budgetStep > 0)
            {
                sql = sql + "     and budgetStep = " + budgetStep;
            }
            this.oleDbCommand1 = new OleDbCommand(sql, this.oleDbConnection1);
            this.AddNoteIdParameter(this.oleDbCommand1);
            OleDbDataReader budgetReader = this.oleDbCommand1.ExecuteReader();
            int rowCount = 0;
            while (budgetReader.Read())
            {
                rowCount++;
                string sCode = budgetReader.GetString(2);
                string proof = budgetReader.GetString(1); ;
                // budget is read with GetInt64, so the column must hold a 64-bit integer.
                // totalmoney starts at 0 and bdata empty until AnalysisIncome fills them.
                long budget = budgetReader.GetInt64(0);
                long totalMoney = 0L;
                string json = "";
                string sdcode = budgetReader.GetString(3);
                dataTable.Rows.Add(new object[]
                {
                    sCode,
                    budget,
                    proof,
                    totalMoney,
                    json,
                    sdcode
                });
            }
            budgetReader.Close();
            this.oleDbCommand1.Dispose();
            // The connection closes before the analysis, which works only on the grid.
            this.oleDbConnection1.Close();

            this.dataGridView1.DataSource = dataTable;
            string lastKey = "";
            // Only the first row of each run of consecutive rows with the same key is analysed.
            // Before 2024 the key is scode alone; from 2024 it is scode and sdcode joined by "-",
            // such as "110-01". RowCount is re-read on each pass, so rows added by AnalysisIncome
            // are included, and RowCount counts the blank new-row line when the grid lets users
            // add rows.
            for (int i = 0; i < this.dataGridView1.RowCount - 1; i++)
            {
                if (this.ii_year < 2024)
                {
                    if (this.dataGridView1["scode", i].Value.ToString() == lastKey)
                    {
                        continue;
                    }
                }
                else if (this.dataGridView1["scode", i].Value.ToString() + "-" + this.dataGridView1["sdcode", i].Value.ToString() == lastKey)
                {
                    continue;
                }
                if (this.ii_year < 2024)
                {
                    lastKey = this.dataGridView1["scode", i].Value.ToString();
                }
                else
                {
                    lastKey = this.dataGridView1["scode", i].Value.ToString() + "-" + this.dataGridView1["sdcode", i].Value.ToString();
                }
                // A failed analysis closes the form and leaves at once, without clearing
                // ib_loading.
                if ( !this.AnalysisIncome(i))
                {
                    this.Close();
                    return;
                }
            }
            this.ib_loading = false;
        }

        /// <summary>
        /// Splits one row's budgetproof text into lines at CRLF. The first line stays on ai_row.
        /// For each later line, AddNewRow(1, ll_newrow) is called and the line goes to the next row
        /// index. Each line is cut at its first "=", stripped of trailing spaces, stored in bdata
        /// and evaluated by CalculIncomeTotalInRow. If any step throws, it shows a message, closes
        /// the form and returns false. Blank text returns true with no changes.
        /// </summary>
        private bool AnalysisIncome(int ai_row)
        {
            string proof = this.dataGridView1["budgetproof", ai_row].Value.ToString();
            // X and x become *, which CalculIncomeTotalInRow then turns into x, so all three
            // spellings mean multiply.
            proof = proof.Replace("X", "*").Replace("x", "*");
            if (proof.Trim() != "")
            {
                try
                {
                    ArrayList lines = new ArrayList();
                    int lineEnd = 1;
                    int lineStart = 0;
                    // Trace for "A\r\nB": the first pass finds CRLF at 1 and adds "A". The second
                    // finds none, takes the rest, "B", and ends because lineEnd is now 4. Text
                    // ending in CRLF adds a final empty line. Because lineEnd starts at 1, the
                    // loop body doesn't run for text of one or two characters, and no line is
                    // added.
                    while (lineEnd > 0 && lineEnd < proof.Length - 1)
                    {
                        lineEnd = proof.IndexOf("\r\n", lineStart);
                        if (lineEnd < 0)
                        {
                            lineEnd = proof.Length;
                        }
                        lines.Add(proof.Substring(lineStart, lineEnd - lineStart));
                        lineStart = lineEnd + 2;
                    }
                    string as_data = "";
                    int ll_newrow = -1;
                    for (int i = 0; i < lines.Count; i++)
                    {
                        as_data = lines[i].ToString();
                        if (ll_newrow == -1)
                        {
                            ll_newrow = ai_row;
                        }
                        else
                        {
                            this.AddNewRow(1, ll_newrow);
                            ll_newrow++;
                        }
                        // Everything from the first "=" on is dropped, so a line such as "3 x 1000
                        // = 3000" keeps only "3 x 1000 " before trimming.
                        lineEnd = as_data.IndexOf("=");
                        if (lineEnd > -1)
                        {
                            as_data = as_data.Substring(0, lineEnd);
                        }
                        this.dataGridView1["bdata", ll_newrow].Value = this.trimEndString(as_data);
                        // An empty as_data makes CalculIncomeTotalInRow read bdata from the row
                        // and then update the code's budget total.
                        this.CalculIncomeTotalInRow(ll_newrow, "");
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("회계 보고 중 산출 기초 확인에 문제가 있습니다.\r\n\r\n고객 센터로 문의주십시오.");
                    this.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Evaluates the arithmetic in as_data, or in the row's bdata when as_data is blank, and
        /// writes the floored result to totalmoney. Operators run strictly left to right with no
        /// precedence, so "100 + 2 x 3" gives 306, not 106. When called with blank as_data, it also
        /// recomputes the code's budget through SumSCodeIncome.
        /// </summary>
        private void CalculIncomeTotalInRow(int ai_row, string as_data)
        {
            int li_prev_row = ai_row;
            if (ai_row < 0)
            {
                return;
            }
            string data = "";
            as_data = as_data.Trim();
            if (as_data.Length > 0)
            {
                data = as_data;
            }
            else
            {
                data = this.dataGridView1["bdata", ai_row].Value.ToString();
            }
            data = data.Replace("*", "x");
            data = data.Replace("X", "x");
            data = data.Replace("÷", "/");
            // Percent signs become a multiplication by 0.01, padded with word text that holds no
            // operator. Example: "1000 x 10%" reads as 1000 x 10 x 0.01 = 100.
            data = data.Replace("퍼센트", " 구분 x 0.01 구분");
            data = data.Replace("%", " 구분 x 0.01 구분");

            double total = 0.0;
            double result = 0.0;
            double operand = 0.0;
            // Evaluation starts at the colon when there is one. "Wages: 3 x 1,000,000" skips
            // "Wages", and because commas are removed it gives 3,000,000. Without a colon the text
            // must start with a number; otherwise the first read finds none and result stays 0.
            int position = data.IndexOf(":");
            if (position < 0)
            {
                position = 0;
            }
            int operatorIndex = position;
            bool isFirst = true;
            string numberText = "";
            bool isMultiply = false;
            bool isDivide = false;
            bool isAdd = false;
            bool isSubtract = false;
            while (operatorIndex > -1)
            {
                try
                {
                    // The first number may carry a leading minus. After it is read, continue
                    // returns to the loop test, which passes because operatorIndex still holds the
                    // start position, which is 0 or more.
                    if (isFirst)
                    {
                        numberText = this.GetOnlyNumbersFromText(true, data.Substring(position));
                        if (numberText != "")
                        {
                            operand = Convert.ToDouble(numberText);
                            result = operand;
                            isFirst = false;
                            continue;
                        }
                        break;

                    }
                    isMultiply = false;
                    isDivide = false;
                    isAdd = false;
                    isSubtract = false;
                    // Finds the operator nearest after the current position. Each of x, /, + and -
                    // replaces the choice only if it is strictly closer, and 10000 stands for none
                    // found. Trace for "1000 x 3 + 500": from 0 the nearest is x at 5, and from 6
                    // it is + at 9, giving 3000, then 3500.
                    int distance = 10000;
                    int foundIndex = -1;
                    foundIndex = data.IndexOf("x", position + 1);
                    if (foundIndex > -1 && foundIndex - position < distance)
                    {
                        isMultiply = false;
                        isDivide = false;
                        isAdd = false;
                        isSubtract = false;
                        isMultiply = true;
                        operatorIndex = foundIndex;
                        distance = operatorIndex - position;
                    }
                    foundIndex = data.IndexOf("/", position + 1);
                    if (foundIndex > -1 && foundIndex - position < distance)
                    {
                        isMultiply = false;
                        isDivide = false;
                        isAdd = false;
                        isSubtract = false;
                        isDivide = true;
                        operatorIndex = foundIndex;
                        distance = operatorIndex - position;
                    }
                    foundIndex = data.IndexOf("+", position + 1);
                    if (foundIndex > -1 && foundIndex - position < distance)
                    {
                        isMultiply = false;
                        isDivide = false;
                        isAdd = false;
                        isSubtract = false;
                        isAdd = true;
                        operatorIndex = foundIndex;
                        distance = operatorIndex - position;
                    }
                    foundIndex = data.IndexOf("-", position + 1);
                    if (foundIndex > -1 && foundIndex - position < distance)
                    {
                        isMultiply = false;
                        isDivide = false;
                        isAdd = false;
                        isSubtract = false;
                        isSubtract = true;
                        operatorIndex = foundIndex;
                        distance = operatorIndex - position;
                    }
                    if (distance == 10000)
                    {
                        break;
                    }
                    // The number after an operator may not start with a minus, so "5 x -3" finds
                    // no number and sets result to 0. A trailing operator with nothing after it
                    // also gives 0.
                    position = operatorIndex + 1;
                    numberText = this.GetOnlyNumbersFromText(false, data.Substring(position));
                    if (numberText == "")
                    {
                        result = 0.0;
                        break;
                    }
                    operand = Convert.ToDouble(numberText);
                    if (isMultiply)
                    {
                        result *= operand;
                    }
                    else if (isDivide)
                    {
                        // A result of 0 ignores later division and addition, and subtraction
                        // applies only while result is above 0. So "0 + 5" stays 0, "3 - 5" gives
                        // -2, and "3 - 5 - 1" stays -2.
                        if (result != 0.0)
                        {
                            result /= operand;
                        }
                    }
                    else if (isAdd)
                    {
                        if (result != 0.0)
                        {
                            result += operand;
                        }
                    }
                    else if (isSubtract && result > 0.0)
                    {
                        result -= operand;
                    }
                }
                catch (Exception)
                {
                    // A conversion error, such as "1.2.3" from a number with two dots, ends
                    // evaluation and keeps the result computed so far.
                    break;
                }
            }
            try
            {
                // Math.Floor rounds down, so 2.5 gives 2 and -2.5 gives -3. A value outside the
                // Int64 range, including the infinity that dividing by 0 produces, makes
                // Convert.ToInt64 throw OverflowException. That shows the too-large-number message
                // and returns before totalmoney or the budget sum is updated.
                this.dataGridView1["totalmoney", li_prev_row].Value = Convert.ToInt64(Math.Floor(result));
            }
            catch (Exception ex)
            {
                MessageBox.Show("[보고 중 확인] 너무 큰 숫자로 입력되었으니 조정을 해주십시오.");
                return;
            }
            total += result;
            if (as_data.Trim() == "")
            {
                // Only a call that evaluated the row's own bdata updates the budget; evaluating
                // passed-in text leaves budget totals alone.
                this.SumSCodeIncome(this.dataGridView1["scode", ai_row].Value.ToString(), this.dataGridView1["sdcode", ai_row].Value.ToString());
            }
        }

        /// <summary>
        /// Adds up totalmoney over rows with the given scode, and from 2024 also the same sdcode.
        /// It writes the sum to the budget of the first such row and sets the others to 0. Example:
        /// matching rows with totals 3,000,000 and 500,000 get budgets 3,500,000 and 0. totalmoney
        /// cells must hold integer text, since Int64.Parse reads them.
        /// </summary>
        private void SumSCodeIncome(string as_code, string sdcode)
        {
            double sum = 0.0;
            bool assigned = false;
            string bdataText = "";
            for (int i = 1; i < this.dataGridView1.RowCount - 1; i++)
            {
                if (this.ii_year < 2024)
                {
                    if (this.dataGridView1["scode", i].Value.ToString() != as_code)
                    {
                        continue;
                    }
                }
                else if (this.dataGridView1["scode", i].Value.ToString() != as_code || this.dataGridView1["sdcode", i].Value.ToString() != sdcode)
                {
                    continue;
                }

                sum += Int64.Parse(this.dataGridView1["totalmoney", i].Value.ToString());
                bdataText += this.dataGridView1["bdata", i].Value.ToString();
            }
            bdataText = bdataText.Replace(" ", "");
            for (int i = 1; i < this.dataGridView1.RowCount - 1; i++)
            {
                if (this.ii_year < 2024)
                {
                    if (this.dataGridView1["scode", i].Value.ToString() != as_code)
                    {
                        continue;
                    }
                }
                else if (this.dataGridView1["scode", i].Value.ToString() != as_code || this.dataGridView1["sdcode", i].Value.ToString() != sdcode)
                {
                    continue;
                }
                // The sum goes on the first matching row and zero on the rest, so adding up the
                // budget column counts each code once.
                if (assigned)
                {
                    this.dataGridView1["budget", i].Value = 0;
                }
                else
                {
                    this.dataGridView1["budget", i].Value = sum;
                    assigned = true;
                }
            }
        }
       
        /// <summary>
        /// Strips spaces, commas and colons, then takes the leading run of digits and dots. With
        /// includeMinus, a '-' is taken only while nothing has been taken yet. Example: "1,234.5
        /// kg" gives "1234.5", and " -7" gives "-7" with includeMinus and "" without it. Text that
        /// doesn't start with a digit, a dot or an allowed minus gives "", which callers treat as
        /// no number.
        /// </summary>
        private string GetOnlyNumbersFromText(bool includeMinus, string as_data)
        {
            string numbers = "";
            as_data = as_data.Replace(" ", "").Replace(",", "").Replace(":", "");
            for (int i = 0; i < as_data.Length; i++)
            {
                if (includeMinus && as_data[i] == '-' && numbers == "")
                {
                    numbers += as_data[i].ToString();
                }
                else
                {
                    if (as_data[i] != '.' && (as_data[i] < '0' || as_data[i] > '9'))
                    {
                        break;
                    }
                    numbers += as_data[i].ToString();
                }
            }
            return numbers;
        }

        /// <summary>
        /// Returns the text up to the start of its final run of spaces, or the text unchanged if it
        /// doesn't end in a space. Example: "1000 x 3  " gives "1000 x 3". An all-space string gives
        /// "".
        /// </summary>
        private string trimEndString(string textValue)
        {
            // Empty text is returned as is.
            int r = textValue.Length; if (r < 1) { return textValue; }
            string d;

            // Only text whose last character is a space is scanned; anything else is returned
            // unchanged.
            d = textValue.Substring(r - 1, 1);
            int findex = -1;
            if (d == " ")
            {
                for (int i = 0; i < r; i++)
                {
                    // findex ends at the last index where a space follows a non-space, which is
                    // where the final run of spaces starts. Because d starts as the last
                    // character, a space, index 0 is never taken. Trace for "a b  ": findex
                    // becomes 1, then 3, and "a b" is returned.
                    if (textValue.Substring(i, 1) == " " && d != " ") { findex = i; }
                    d = textValue.Substring(i, 1);
                }
                return findex < 0 ? "" : textValue.Substring(0, findex);
            }
            else
                return textValue;
        }
    }
}
