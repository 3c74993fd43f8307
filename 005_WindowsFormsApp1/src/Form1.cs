/*
 * Builds the accounting screens of the form from an OLE DB database and binds each result to
 * dataGridView1. Every query names per-user tables by appending userTableID and filters rows by a
 * noteid parameter bound to userID, or to an empty string when userID is null. loadData lists one
 * month's ledger: it maps account codes to texts, sums all earlier entries into a carried-over
 * balance, then adds the month's entries with a running balance. readBudgetCode fills the grid
 * with the income or expense code rows of a year's code set, and loadBudget then writes stored
 * budget amounts into those rows by matching scode, so readBudgetCode must bind the grid first.
 * Each method opens oleDbConnection1 when it is closed, reuses the oleDbCommand1 field for each
 * query, and closes the connection at the end.
 */
namespace WindowsFormsApp1
{
    using Microsoft.Web.WebView2.WinForms;
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.OleDb;
    using System.Text;
    using System.Windows.Forms;

    public partial class Form1 : Form
    {
        /// <summary>
        /// Rebuilds the ledger grid for the month in the ii_year and ii_month fields, and does
        /// nothing while justLogin is set. The DataTable built here gets exactly 23 columns, and
        /// every Rows.Add call passes its 23 values by position in that column order. ib_loading
        /// stays true from before the first query until the grid is bound at the end.
        /// </summary>
        public void loadData()
        {

            // 앱이 처음 실행되면 "로딩가능" 버튼을 클릭하기 전에는 일단 loadData를 실행하지 마십시요.
            if (justLogin)
            {
                return;
            }

            // Refresh repaints the label at once, because the queries below run on the UI thread
            // and no normal repaint happens until the method returns.
            labelStatus.Text = "월 회계 자료 준비 중";
            labelStatus.Refresh();

            string ls_sql;
            string ls_code;
            string ls_fiscalText = "";
            string ls_codetext;

            long ll_IU;
            long ll_Diff;
            long ll_total;

            int li_month2;

            ArrayList codeArray = new ArrayList();
            ArrayList codeTextArray = new ArrayList();    // sCodeText

            // datagridview object
            DataTable table = new DataTable();
            // The order of these columns is relied on: the three Rows.Add calls below fill the row
            // by position, so inserting or moving a column means changing each call.
            table.Columns.Add(new DataColumn("noteno", typeof(System.Int32)));
            table.Columns.Add(new DataColumn("notedate", typeof(System.String)));
            table.Columns.Add(new DataColumn("datatype", typeof(System.String)));
            table.Columns.Add(new DataColumn("scode", typeof(System.String)));
            table.Columns.Add(new DataColumn("scodetext", typeof(System.String)));
            table.Columns.Add(new DataColumn("sdcode", typeof(System.String)));
            table.Columns.Add(new DataColumn("notememo", typeof(System.String)));
            table.Columns.Add(new DataColumn("minus", typeof(System.String)));
            table.Columns.Add(new DataColumn("groupindex", typeof(System.Int32)));
            table.Columns.Add(new DataColumn("realincome", typeof(System.Int32)));
            table.Columns.Add(new DataColumn("realoutput", typeof(System.Int32)));
            table.Columns.Add(new DataColumn("nuri", typeof(System.String)));
            table.Columns.Add(new DataColumn("bankby", typeof(System.String)));
            table.Columns.Add(new DataColumn("bankclient", typeof(System.String)));
            table.Columns.Add(new DataColumn("accgg_sd", typeof(System.String)));
            table.Columns.Add(new DataColumn("receiptfile", typeof(System.String)));
            table.Columns.Add(new DataColumn("remain", typeof(System.Int32)));
            table.Columns.Add(new DataColumn("row_status", typeof(System.String)));
            table.Columns.Add(new DataColumn("total_1", typeof(System.Int32)));
            table.Columns.Add(new DataColumn("total_2", typeof(System.Int32)));
            table.Columns.Add(new DataColumn("print_page", typeof(System.Int32)));
            table.Columns.Add(new DataColumn("status", typeof(System.Int32)));
            table.Columns.Add(new DataColumn("noteorder", typeof(System.Int32)));

            // From 2016 on, months 1 and 2 take their start money from the previous year, so for
            // example 2018 with month 2 calls getStartMoney(2017). Month 0 is also below 3 and
            // takes that branch. Before 2016 the current year is always used.
            if ((ii_year >= 2016) && (ii_month < 3))
            {
                getStartMoney(ii_year - 1);
            }
            else
            {
                getStartMoney(ii_year);
            }

            // Cleared again only at the very end of the method, after the grid is bound.
            ib_loading = true;

            // The connection is opened only when it is closed and is closed again near the end,
            // after both readers are done.
            if (oleDbConnection1.State == ConnectionState.Closed)
            {
                oleDbConnection1.Open();
            }

            // 회계항목 코드를 ArrayList에 담는다.
            ls_sql = " select " +
                     "		type, sCode, sCodeText, mcode  " +
                     "	from " +
                     "		[codeTable" + userTableID + " " +
                     "	where " +
                     "";

            // Selects which c_year code set applies. A new code set takes effect from March of its
            // year, and month 0 counts as that year too. This mirrors GetCYear, which supplies
            // the code set from 2020 on.
            if (GetCYear(ii_year, ii_month) >= 2020)
            {
                // GetCYear gives the code-set year for this month, for example 2023 with month 5
                // gives '2022', and 2024 with month 2 also gives '2022'.
                ls_sql += "		c_year = '" + GetCYear(ii_year, ii_month) + "' and ";
            }
            else if ((ii_year == 2020) && ((ii_month >= 3) || ii_month == 0))
            {
                ls_sql += "		c_year = '2020' and ";
            }
            else if (ii_year > 2017)
            {
                // For years after 2017 that fall below the 2020 case, the 2017 code set applies,
                // for example 2019 with any month.
                ls_sql += "		c_year = '2017' and ";
            }
            else if ((ii_year == 2017) && ((ii_month >= 3) || ii_month == 0))
            {
                // In 2017 the new code set starts in March, and month 0 counts as the whole year,
                // so 2017 with month 2 falls through to the 2012 case.
                ls_sql += "		c_year = '2017' and ";
            }
            else if (ii_year > 2012)
            {
                // Years 2013 to 2016, and 2017 before March, use the 2012 set.
                ls_sql += "		c_year = '2012' and ";
            }
            else if (ii_year < 2010)
            {
                // Years before 2010 all share the 2009 code set.
                ls_sql += "		c_year = '2009' and ";
            }
            else if (ii_year < 2012)
            {
                // Only 2010 and 2011 reach this branch, because earlier years were caught above.
                ls_sql += "		c_year = '2010' and ";
            }
            else
            {
                // Only 2012 reaches here: months 1 and 2 keep the 2010 set, while March onward and
                // month 0 use the 2012 set.
                if (ii_month < 3 && ii_month > 0)
                {
                    ls_sql += "		c_year = '2010' and ";
                }
                else
                {
                    ls_sql += "		c_year = '2012' and ";
                }
            }

            // Rows with sCode '999' are the heading rows that readBudgetCode reads on their own,
            // so they are left out of the code-to-text map.
            ls_sql += "		sCode <> '999' ";
            // The user id is passed as a positional OLE DB parameter; the name given in
            // AddWithValue is ignored for the ? placeholder, and only the order of parameters
            // matters.
            ls_sql += "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            OleDbDataReader returnDataReader;
            try
            {
                returnDataReader = oleDbCommand1.ExecuteReader();

                while (returnDataReader.Read())
                {
                    // The key joins type and sCode, for example type "2" with sCode "110" gives
                    // "2110". Each row adds exactly one entry here and one to codeTextArray, so
                    // the two lists stay parallel and an index found in one is valid in the other.
                    codeArray.Add(returnDataReader.GetString(0) + returnDataReader.GetString(1));

                    // Every branch of this test adds the same sCodeText column, so the text stored
                    // does not depend on the year, the type or the mcode.
                    if ((ii_year > 2017) || ((ii_year == 2017) && ((ii_month >= 3) || ii_month == 0)))
                    {
                        if (returnDataReader.GetString(0) == "2")
                        {
                            if (returnDataReader.GetString(3) == "110")
                            {
                                codeTextArray.Add(returnDataReader.GetString(2));
                            }
                            else if (returnDataReader.GetString(3) == "120")
                            {
                                codeTextArray.Add(returnDataReader.GetString(2));
                            }
                            else if (returnDataReader.GetString(3) == "130")
                            {
                                codeTextArray.Add(returnDataReader.GetString(2));
                            }
                            else
                            {
                                codeTextArray.Add(returnDataReader.GetString(2));
                            }
                        }
                        else
                        {
                            codeTextArray.Add(returnDataReader.GetString(2));
                        }
                    }
                    else
                    {
                        codeTextArray.Add(returnDataReader.GetString(2));
                    }
                }

                // The reader is closed before the next command runs on the same connection.
                returnDataReader.Close();
                oleDbCommand1.Dispose();
            }
            catch (Exception)
            {
            }

            //==============================================================================
            // 지난달 이월 잔액을 구한다.
            //==============================================================================
            string ls_last_bill_text;

            // Year plus two-digit previous month, the upper bound used by the carried-over sums
            // below.
            string ls_last_data_date;

            // Holds the previous year here, and later in the row loop it holds each row's noteNo.
            int li_month_temp = ii_year - 1;
            // The previous month number; month 1 gives 0, so the bound becomes the year followed
            // by "00".
            int li_month_temp2 = ii_month - 1;

            long ll_last_ung = 0;
            long ll_last_year_ung = 0;

            // Start of the window for the year-to-date sums, for example ii_year 2023 gives
            // "202200".
            string ls_bill_text = li_month_temp.ToString() + "00";

            // Chooses the label of the opening-balance row: the previous-year carry-over text
            // before 2016 for months 0 and 1, and from 2016 on for March, otherwise the
            // previous-month balance text.
            if (((ii_year < 2016) && ii_month < 2) || ((ii_year >= 2016) && (ii_month == 3)))
            {
                ls_last_bill_text = "전년도 이월금";
            }
            else
            {
                ls_last_bill_text = "지난달 이월 잔액";
            }

            // The bound is compared as a string with noteDateYear + noteDateMonth, so the order is
            // right only while noteDateMonth is stored as two digits. For example 2023 with month
            // 5 gives "202304", and October gives "202309".
            ls_last_data_date = ii_year.ToString();
            if (li_month_temp2 < 10)
            {
                ls_last_data_date += "0" + li_month_temp2.ToString();
            }
            else
            {
                ls_last_data_date += li_month_temp2.ToString();
            }

            // ll_Diff becomes the all-time balance up to the end of the previous month:
            // non-reversed income is added, reversed income (minus 'Y') is subtracted,
            // non-reversed expense is subtracted and reversed expense is added back. For example
            // income 500, reversed income 20, expense 300 and reversed expense 10 give 500 - 20 -
            // 300 + 10 = 190.
            ll_Diff = 0;

            // SUM returns a single row, which is NULL when nothing matches; the IsDBNull check
            // then leaves the running value unchanged.
            ls_sql = " select " +
                     "		sum (Convert(BIGINT, noteMoney)) " +
                     "	from " +
                     "		[noteData" + userTableID + " " +
                     "	where " +
                     "		noteDateYear + noteDateMonth <= '" + ls_last_data_date + "' " +
                     "		and dataType = '1' " +
                     "		and minus = 'N' " +
                     "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            // Only this first sum runs inside a try; a failure here leaves ll_Diff at 0, while a
            // failure in the later sums is not caught here.
            try
            {
                returnDataReader = oleDbCommand1.ExecuteReader();

                while (returnDataReader.Read())
                {
                    if (returnDataReader.IsDBNull(0)) break;
                    ll_Diff += returnDataReader.GetInt64(0);
                }

                returnDataReader.Close();
            }
            catch (Exception)
            {
            }

            oleDbCommand1.Dispose();

            // Income in the window from the previous year's "00" month through the previous month,
            // both ends included by BETWEEN; for 2023 with month 5 the window is '202200' to
            // '202304'. It is assigned rather than added.
            ls_sql = " select " +
                     "		sum (Convert(BIGINT, noteMoney)) " +
                     "	from " +
                     "		[noteData" + userTableID + " " +
                     "	where " +
                     "		(noteDateYear + noteDateMonth between '" + ls_bill_text + "' and '" + ls_last_data_date + "') " +
                     "		and dataType = '1' " +
                     "		and minus = 'N' " +
                     "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            returnDataReader = oleDbCommand1.ExecuteReader();

            while (returnDataReader.Read())
            {
                if (returnDataReader.IsDBNull(0)) break;
                ll_last_ung = returnDataReader.GetInt64(0);
            }

            returnDataReader.Close();
            oleDbCommand1.Dispose();

            //==============================================================================
            // 수입만 마이너스가 된 지출액을 알아 낸다.
            //==============================================================================
            ls_sql = " select " +
                     "		sum (Convert(BIGINT, noteMoney)) " +
                     "	from " +
                     "		[noteData" + userTableID + " " +
                     "	where " +
                     "		noteDateYear + noteDateMonth <= '" + ls_last_data_date + "' " +
                     "		and dataType = '1' " +
                     "		and minus = 'Y' " +
                     "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            returnDataReader = oleDbCommand1.ExecuteReader();

            while (returnDataReader.Read())
            {
                if (returnDataReader.IsDBNull(0)) break;
                // Reversed income lowers the carried-over balance.
                ll_Diff -= returnDataReader.GetInt64(0);
            }

            returnDataReader.Close();
            oleDbCommand1.Dispose();

            ls_sql = " select " +
                     "		sum (Convert(BIGINT, noteMoney)) " +
                     "	from " +
                     "		[noteData" + userTableID + " " +
                     "	where " +
                     "		(noteDateYear + noteDateMonth between '" + ls_bill_text + "' and '" + ls_last_data_date + "') " +
                     "		and dataType = '1' " +
                     "		and minus = 'Y' " +
                     "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            returnDataReader = oleDbCommand1.ExecuteReader();

            while (returnDataReader.Read())
            {
                if (returnDataReader.IsDBNull(0)) break;
                // Reversed income within the window is taken off the windowed income total.
                ll_last_ung -= returnDataReader.GetInt64(0);
            }

            returnDataReader.Close();
            oleDbCommand1.Dispose();

            //==============================================================================
            // 지출만 마이너스가 된 지출액을 알아 낸다.
            //==============================================================================
            ls_sql = " select " +
                     "		sum (Convert(BIGINT, noteMoney)) " +
                     "	from " +
                     "		[noteData" + userTableID + " " +
                     "	where " +
                     "		noteDateYear + noteDateMonth <= '" + ls_last_data_date + "' " +
                     "		and dataType = '2' " +
                     "		and minus = 'N' " +
                     "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            returnDataReader = oleDbCommand1.ExecuteReader();

            while (returnDataReader.Read())
            {
                if (returnDataReader.IsDBNull(0)) break;
                // Expenses lower the carried-over balance.
                ll_Diff -= returnDataReader.GetInt64(0);
            }

            returnDataReader.Close();
            oleDbCommand1.Dispose();

            ls_sql = " select " +
                     "		sum (Convert(BIGINT, noteMoney)) " +
                     "	from " +
                     "		[noteData" + userTableID + " " +
                     "	where " +
                     "		(noteDateYear + noteDateMonth between '" + ls_bill_text + "' and '" + ls_last_data_date + "') " +
                     "		and dataType = '2' " +
                     "		and minus = 'N' " +
                     "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            returnDataReader = oleDbCommand1.ExecuteReader();

            while (returnDataReader.Read())
            {
                if (returnDataReader.IsDBNull(0)) break;
                // Starts the windowed expense total, which the reversed expenses below then
                // reduce.
                ll_last_year_ung = returnDataReader.GetInt64(0);
            }

            returnDataReader.Close();
            oleDbCommand1.Dispose();

            ls_sql = " select " +
                     "		sum (Convert(BIGINT, noteMoney)) " +
                     "	from " +
                     "		[noteData" + userTableID + " " +
                     "	where " +
                     "		noteDateYear + noteDateMonth <= '" + ls_last_data_date + "' " +
                     "		and dataType = '2' " +
                     "		and minus = 'Y' " +
                     "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            returnDataReader = oleDbCommand1.ExecuteReader();

            while (returnDataReader.Read())
            {
                if (returnDataReader.IsDBNull(0)) break;
                // A reversed expense is added back to the balance.
                ll_Diff += returnDataReader.GetInt64(0);
            }

            returnDataReader.Close();
            oleDbCommand1.Dispose();

            ls_sql = " select " +
                     "		sum (Convert(BIGINT, noteMoney)) " +
                     "	from " +
                     "		[noteData" + userTableID + " " +
                     "	where " +
                     "		(noteDateYear + noteDateMonth between '" + ls_bill_text + "' and '" + ls_last_data_date + "') " +
                     "		and dataType = '2' " +
                     "		and minus = 'Y' " +
                     "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            returnDataReader = oleDbCommand1.ExecuteReader();

            while (returnDataReader.Read())
            {
                if (returnDataReader.IsDBNull(0)) break;
                ll_last_year_ung -= returnDataReader.GetInt64(0);
            }

            returnDataReader.Close();
            oleDbCommand1.Dispose();

            //===================================================================================
            // 세출외현금 및 금고현금여부 상태 구하기
            //===================================================================================
            ls_sql = " select " +
                     "		cashNoteMonth ";
            ls_sql += "	from ";
            ls_sql += "		easyNoteInformation ";
            ls_sql += "	where ";
            ls_sql += "		noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");
            // Only the trimmed value "Y" counts as true; any other stored value gives false.
            bool cashNoteMonth_value = oleDbCommand1.ExecuteScalar().ToString().Trim() == "Y";
            oleDbCommand1.Dispose();

            // The reads in the row loop use these positions: 0 noteNo, 1 to 3 year, month and day,
            // 4 noteMemo, 5 sCode, 7 noteMoney, 8 minus, 9 dataType, 14 sdcode, 15 groupIndex, 16
            // nuri, 17 bankby, 18 bankClient, 19 accgg_sd, 20 receiptFile. Changing this list
            // shifts every GetString and GetInt32 index below.
            ls_sql = " select " +
                     "		noteNo, noteDateYear, noteDateMonth, noteDateDay, noteMemo, ";
            // bankby and bankClient are converted to NVARCHAR here, so that GetString can read
            // them.
            ls_sql += "		sCode, proofNo, noteMoney, minus, dataType, printDate, noteType, noteOrder, reportMemo, sdcode, groupIndex, nuri, CONVERT(NVARCHAR,bankby), CONVERT(NVARCHAR,bankClient), accgg_sd, receiptFile ";
            ls_sql += "	from ";
            ls_sql += "		[noteData" + userTableID + " ";
            ls_sql += "	where ";

            // Key of the month being shown, for example 2023 with month 4 gives "202304"; only
            // that month's entries are read.
            int curMonth = ii_month;
            if (curMonth < 10)
            {
                ls_last_data_date = ii_year.ToString() + "0" + curMonth.ToString();
            }
            else
            {
                ls_last_data_date = ii_year.ToString() + curMonth.ToString();
            }

            ls_sql += "		noteDateYear + noteDateMonth = '" + ls_last_data_date + "' ";
            ls_sql += "		and noteid = ? ";

            ls_sql += " order by ";
            // Date order, then noteOrder, then noteNo, so the running balance builds up in ledger
            // order.
            ls_sql += "		noteDateYear asc, noteDateMonth asc, noteDateDay asc, noteOrder asc, noteNo asc ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");
            returnDataReader = oleDbCommand1.ExecuteReader();

            li_month_temp = 0;
            // The running balance starts from the carried-over balance computed above.
            ll_total = ll_Diff;

            li_month2 = 0;

            string ls_tempNoteType = "";

            // The receipt lookups run on this second connection while the main reader is still
            // open on oleDbConnection1.
            oleDbConnection3.Open();
            int readCounter = 0;
            while (returnDataReader.Read())
            {
                // Before the first entry, an opening-balance row is added, dated the first day of
                // the month, with code "911", the chosen label, and ll_Diff as both realincome and
                // remain. If the month has no entries, the loop never runs and no opening row is
                // added.
                if (readCounter == 0)
                {
                    table.Rows.Add(0, returnDataReader.GetString(1) + returnDataReader.GetString(2) + "01", "1", "911", ls_last_bill_text, "", ls_last_bill_text, "N", returnDataReader.GetInt32(15), ll_Diff, 0, "N", "기타", "", "", "", ll_Diff, "N", 0, 0, 0, 0, 0);
                    readCounter++;

                    // When comboBoxOuterSelectedIndex is 0 and the month is March, a second
                    // carry-over row with the same amounts is added.
                    if (comboBoxOuterSelectedIndex == 0 && ii_month == 3)
                    {
                        table.Rows.Add(0, ii_year + "0301", "1", "911", ls_last_bill_text, "", ls_last_bill_text, "N", returnDataReader.GetInt32(15), ll_Diff, 0, "N", "기타", "", "", "", ll_Diff, "N", 0, 0, 0, 0, 0);
                        readCounter++;
                    }
                }
                // Counts every entry, but only the test for zero above uses it.
                readCounter++;
                li_month_temp = returnDataReader.GetInt32(0);

                string ls_noteDate = returnDataReader.GetString(1) + returnDataReader.GetString(2) + returnDataReader.GetString(3);

                // Holds position 9, dataType, which decides below whether the amount goes to the
                // income column or the expense column.
                string ls_noteMoney = returnDataReader.GetString(9);
                ls_code = returnDataReader.GetString(5);

                // Backslashes in the memo are shown as spaces.
                string ls_noteMemo = returnDataReader.GetString(4).Replace("\\", " ");
                string ls_bankby = returnDataReader.GetString(8);
                int li_noteOrder = returnDataReader.GetInt32(15);
                string ls_bankClient = returnDataReader.GetString(16);
                string ls_nuri = returnDataReader.GetString(17);
                string ls_accgggsd = returnDataReader.GetString(19);
                string ls_receiptFile = returnDataReader.GetString(20).Trim();
                int li_groupIndex = returnDataReader.GetInt32(WM_SETTEXT);
                string ls_sdcode = returnDataReader.GetString(18);
                string ls_code_temp = returnDataReader.GetString(14);

                // An sdcode of only spaces is stored as empty.
                if (ls_code_temp.Replace(" ", "") == "")
                {
                    ls_code_temp = "";
                }

                // Counts changes of noteDateMonth between rows; the query reads one month only, so
                // it stays at 0.
                if (ls_tempNoteType != returnDataReader.GetString(2) && ls_tempNoteType != "")
                {
                    li_month2++;
                }

                ls_tempNoteType = returnDataReader.GetString(2);

                // For dataType "1" the key is "1" + sCode. A code missing from the map gives
                // IndexOf -1, and indexing the ArrayList with -1 throws, which the catch turns
                // into the "unset account" text. sCode "0" always gets that text.
                if (returnDataReader.GetString(9) == "1")
                {
                    li_month_temp2 = codeArray.IndexOf("1" + returnDataReader.GetString(5));
                    try
                    {
                        ls_fiscalText = codeTextArray[li_month_temp2].ToString();
                    }
                    catch (System.Exception)
                    {
                        ls_fiscalText = "[계정 미설정]";
                    }

                    if (returnDataReader.GetString(5) == "0")
                    {
                        ls_fiscalText = "[계정 미설정]";
                    }
                }
                else
                {
                    // Any other dataType is looked up under prefix "2", with the same fallback for
                    // a missing code and for sCode "0".
                    li_month_temp2 = codeArray.IndexOf("2" + returnDataReader.GetString(5));
                    try
                    {
                        ls_fiscalText = codeTextArray[li_month_temp2].ToString();
                    }
                    catch (System.Exception)
                    {
                        ls_fiscalText = "[계정 미설정]";
                    }

                    if (returnDataReader.GetString(5) == "0")
                    {
                        ls_fiscalText = "[계정 미설정]";
                    }
                }

                // The sdcode text from getSDCodeText is appended, and replaceLongSCodeTextToShort
                // then shortens the combined text.
                ls_codetext = ls_fiscalText + getSDCodeText(returnDataReader.GetString(14));

                ls_codetext = replaceLongSCodeTextToShort(ls_codetext);

                // The sign follows minus: 'Y' negates the amount. Income adds to the running
                // balance and expense subtracts. For example, from a balance of 190, an expense of
                // 50 gives 140, and a reversed expense of 30 gives ll_Diff -30, so the balance
                // becomes 170.
                if (returnDataReader.GetString(9) == "1")
                {
                    // noteMoney is read as a 32-bit integer and widened to long.
                    ll_IU = returnDataReader.GetInt32(7);

                    if (returnDataReader.GetString(8) == "Y")
                    {
                        ll_Diff = ll_IU * (-1);
                    }
                    else
                    {
                        ll_Diff = ll_IU;
                    }

                    ll_last_ung += ll_Diff;
                    ll_total += ll_Diff;
                }
                else
                {
                    ll_IU = returnDataReader.GetInt32(7);

                    if (returnDataReader.GetString(8) == "Y")
                    {
                        ll_Diff = ll_IU * (-1);
                    }
                    else
                    {
                        ll_Diff = ll_IU;
                    }

                    ll_last_year_ung += ll_Diff;
                    ll_total -= ll_Diff;
                }

                // Income rows put ll_Diff in realincome and 0 in realoutput; expense rows below do
                // the opposite. Both carry the running balance in remain.
                if (ls_noteMoney == "1")
                {
                    table.Rows.Add(li_month_temp, ls_noteDate, ls_noteMoney, ls_code, ls_codetext, ls_code_temp, ls_noteMemo, ls_bankby, li_noteOrder, ll_Diff, 0, ls_bankClient, ls_nuri, ls_sdcode, ls_accgggsd, ls_receiptFile, ll_total, "N", 0, 0, 0, 0, li_groupIndex);
                }
                else
                {
                    // Receipt names are collected only for expense rows whose receiptFile is not
                    // "." and is at most 10 characters long. The join with receiptTable on noteNo
                    // puts the row's noteNo into the SQL text as an integer.
                    if (ls_receiptFile != "." && ls_receiptFile.Length <= 10)
                    {
                        ls_sql = " select " +
                                 "		ntable.noteNo, rtable.receiptFile  ";
                        ls_sql += "	from ";
                        ls_sql += "		easyNoteWebServerDB.dbo.[noteData" + userTableID + " ntable, ";
                        ls_sql += "		easyNoteWebServerDB.dbo.[receiptTable" + userTableID + " rtable ";
                        ls_sql += "	where ";
                        ls_sql += "		ntable.noteNo = rtable.noteNo ";
                        ls_sql += "       and ntable.noteNo = " + returnDataReader.GetInt32(0) + "";

                        oleDbCommand3 = new OleDbCommand(ls_sql, oleDbConnection3);

                        OleDbDataReader oleDbDataReader3 = oleDbCommand3.ExecuteReader();

                        while (oleDbDataReader3.Read())
                        {
                            // A value shorter than 4 characters is replaced by the first receipt
                            // name; each later name is appended after ";". For example "" becomes
                            // "a.jpg" and then "a.jpg;b.jpg". Spaces are removed from each name.
                            if (ls_receiptFile.Length < 4)
                            {
                                ls_receiptFile = oleDbDataReader3.GetString(1).Replace(" ", "");
                            }
                            else
                            {
                                ls_receiptFile = ls_receiptFile + ";" + oleDbDataReader3.GetString(1).Replace(" ", "");
                            }
                        }
                        oleDbDataReader3.Close();
                        oleDbCommand3.Dispose();
                    }

                    table.Rows.Add(li_month_temp, ls_noteDate, ls_noteMoney, ls_code, ls_codetext, ls_code_temp, ls_noteMemo, ls_bankby, li_noteOrder, 0, ll_Diff, ls_bankClient, ls_nuri, ls_sdcode, ls_accgggsd, ls_receiptFile, ll_total, "N", 0, 0, 0, 0, li_groupIndex);
                }
            }
            returnDataReader.Close();

            oleDbCommand1.Dispose();

            // Both connections are closed only after the main reader has been fully read.
            oleDbConnection1.Close();
            oleDbConnection3.Close();

            // Binding replaces any earlier grid content with the new month table.
            dataGridView1.DataSource = table;

            ib_loading = false;
        }

        /// <summary>
        /// Maps a year and month to the year of the account-code set in effect. The sets change at
        /// 2010, 2012, 2017, 2020, 2022 and 2024; from 2012 on, a new set starts in March, and
        /// month 0 stands for the whole year, which counts as the new set. Years before 2010 give
        /// 2009, and 2010 and 2011 give 2010 whatever the month. For example, (2024, 2) gives 2022,
        /// (2024, 0) gives 2024, (2012, 2) gives 2010, (2013, 1) gives 2012, and (2030, 1) gives
        /// 2024.
        /// </summary>
        public static int GetCYear(int li_year, int li_month)
        {
            int value = 0;
            
            if (li_year > 2024)
            {
                value = 2024;
            }
            else if ((li_year == 2024) && ((li_month >= 3) || li_month == 0))
            {
                value = 2024;
            }
            else if (li_year > 2022)
            {
                value = 2022;
            }
            else if ((li_year == 2022) && ((li_month >= 3) || li_month == 0))
            {
                value = 2022;
            }
            else if (li_year > 2020)
            {
                value = 2020;
            }
            else if ((li_year == 2020) && ((li_month >= 3) || li_month == 0))
            {
                value = 2020;
            }
            else if (li_year > 2017)
            {
                value = 2017;
            }
            else if ((li_year == 2017) && ((li_month >= 3) || li_month == 0))
            {
                value = 2017;
            }
            else if (li_year > 2012)
            {
                value = 2012;
            }
            else if (li_year < 2010)
            {
                value = 2009;
            }
            else if (li_year < 2012)
            {
                value = 2010;
            }
            else
            {
                if (li_month < 3 && li_month > 0)
                {
                    value = 2010;
                }
                else
                {
                    value = 2012;
                }
            }

            return value;
        }

        /// <summary>
        /// Fills the grid with one row per code of the year's code set: income codes (type '1')
        /// when ai_budgetType is 0, otherwise expense codes (type '2'). It first collects the large
        /// and middle heading texts into two parallel lists, then labels each code row with "code
        /// text" for both headings. The rows it binds are the ones loadBudget later fills with
        /// amounts.
        /// </summary>
        public void readBudgetCode(int ai_year, int ai_budgetType)
        {
            // 세입 혹은 세출 과목 코드표를 읽어들인다...    
            string row_content2;
            string row_content3;
            string query_content;

            int li_year = ai_year;

            if (oleDbConnection1.State == ConnectionState.Closed)
            {
                oleDbConnection1.Open();
            }

            ArrayList scodeCheckArray = new ArrayList();
            ArrayList scodeContentArray = new ArrayList();

            //=================================================================================================
            // 전년도 세입, 세출 코드의 작은 항목을 해당 연도의 코드에 넣기 - 시작!!
            //=================================================================================================
            query_content = " select " +
                            "		LCode, LCodeText " +
                            " from " +
                            "		[codeTable" + userTableID + " " +
                            "	where " +
                            "		noteid = ? and ";
            // Month 0 selects the code set that applies for the year as a whole, for example 2022
            // gives '2022' and 2011 gives '2010'.
            query_content += "		c_year = '" + GetCYear(li_year, 0) + "' and ";

            // Large headings are the rows whose mcode and scode are both '999'.
            query_content += "		mcode = '999' and scode = '999'  ";
            if (ai_budgetType == 0)
            {
                query_content += "		and type = '1' ";
            }
            else
            {
                query_content += "		and type = '2' ";
            }

            // Heading rows carry sdcode '0' from 2024 on and '999' before that.
            if (li_year >= 2024)
            {
                query_content += "		and sdcode = '0' ";
            }
            else
            {
                query_content += "		and sdcode = '999' ";
            }

            oleDbCommand1 = new OleDbCommand(query_content, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            OleDbDataReader oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.GetString(1).Trim().Length > 0)
                {
                    // Headings with a blank text are left out, so codes under them get the "no
                    // content" fallback below.
                    scodeCheckArray.Add(oleDbDataReader1.GetString(0));
                    scodeContentArray.Add(oleDbDataReader1.GetString(1));
                }
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            //=================================================================================================
            // 전년도 세입, 세출 코드의 중간 항목을 해당 연도의 코드에 넣기 - 시작!!
            //=================================================================================================
            query_content = " select " +
                            "		MCode, MCodeText " +
                            " from " +
                            "		[codeTable" + userTableID + " " +
                            "	where " +
                            "		noteid = ? and ";
            query_content += "		c_year = '" + GetCYear(li_year, 0) + "' and ";

            // Middle headings are the rows with scode '999' and an mcode other than '999'. They go
            // into the same lists as the large headings, after them, so a code value that occurs
            // as both an LCode and an MCode resolves to the large heading.
            query_content += "		MCode <> '999' ";

            query_content += "		and mcode <> '999' and scode = '999' ";
            if (ai_budgetType == 0)
            {
                query_content += "		and type = '1'";
            }
            else
            {
                query_content += "		and type = '2'";
            }

            if (li_year >= 2024)
            {
                query_content += "		and sdcode = '0' ";
            }
            else
            {
                query_content += "		and sdcode = '999' ";
            }

            oleDbCommand1 = new OleDbCommand(query_content, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");

            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.GetString(1).Trim().Length > 0)
                {
                    scodeCheckArray.Add(oleDbDataReader1.GetString(0));
                    scodeContentArray.Add(oleDbDataReader1.GetString(1));
                }
            }

            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();
            //=================================================================================================

            System.Data.DataTable table = new DataTable();

            //=================================================================================================
            // 실제 데이터를 지역변수에 담아 두고...
            //=================================================================================================
            query_content = " select " +
                            "		ACode, LCode, LCodeText, MCode, MCodeText, SCode, SCodeText, content, sdcode, hassemok";
            query_content += "	from ";
            query_content += "		[codeTable" + userTableID + " ";
            query_content += "	where ";
            query_content += "		noteid = ? and ";
            query_content += "		c_year = '" + GetCYear(li_year, 0) + "' and ";
            if (ai_budgetType == 0)
            {
                query_content += "		type = '1' ";
            }
            else
            {
                query_content += "		type = '2' ";
            }

            // Heading rows are left out here; they were already read above.
            query_content += "		and sCode <> '999' ";

            // Before 2024, only rows with sdcode '999' are listed; from 2024 on, the rows shown
            // are those flagged showInReport and canSelect, whatever their sdcode.
            if (li_year < 2024)
            {
                query_content += "		and sdcode = '999' ";
            }
            else
            {
                query_content += "		and showInReport = 'Y' ";
                query_content += "		and canSelect = 'Y' ";
            }

            // Ordering by LCode, MCode, SCode and sdcode keeps rows of the same heading together
            // in the grid.
            query_content += "	order by LCode asc, MCode asc, SCode asc, sdcode asc ";

            oleDbCommand1 = new OleDbCommand(query_content, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            // Both budget types build the same 29 columns, and the Rows.Add call below fills them
            // by position in this order.
            if (ai_budgetType == 0)
            {
                //=================================================================================================
                // datagridview object
                // 예산안 기준의 세입 데이터 그리드를 만들자.
                //=================================================================================================
                table.Columns.Add(new DataColumn("bdata", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_money1", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("b_money2", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("b_money3", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("b_money4", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("b_cal1", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_cal2", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_cal3", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_gubun1", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_gubun2", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_gubun3", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_gubun4", typeof(System.String)));
                table.Columns.Add(new DataColumn("totalmoney", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("scode", typeof(System.String)));
                table.Columns.Add(new DataColumn("budget", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("prevbudget", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("increase", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("budgetproof", typeof(System.String)));
                table.Columns.Add(new DataColumn("lcode", typeof(System.String)));
                table.Columns.Add(new DataColumn("mcode", typeof(System.String)));
                table.Columns.Add(new DataColumn("lcodetext", typeof(System.String)));
                table.Columns.Add(new DataColumn("mcodetext", typeof(System.String)));
                table.Columns.Add(new DataColumn("scodetext", typeof(System.String)));
                table.Columns.Add(new DataColumn("biindex", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("acode", typeof(System.String)));
                table.Columns.Add(new DataColumn("row_status", typeof(System.String)));
                table.Columns.Add(new DataColumn("realincrease", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("sdcode", typeof(System.String)));
                table.Columns.Add(new DataColumn("hassemok", typeof(System.String)));
            }

            if (ai_budgetType == 1)
            {
                table.Clear();
                //=================================================================================================
                // 예산안 기준의 세출 데이터 그리드를 만들자.
                //=================================================================================================
                table.Columns.Add(new DataColumn("bdata", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_money1", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("b_money2", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("b_money3", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("b_money4", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("b_cal1", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_cal2", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_cal3", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_gubun1", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_gubun2", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_gubun3", typeof(System.String)));
                table.Columns.Add(new DataColumn("b_gubun4", typeof(System.String)));
                table.Columns.Add(new DataColumn("totalmoney", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("scode", typeof(System.String)));
                table.Columns.Add(new DataColumn("budget", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("prevbudget", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("increase", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("budgetproof", typeof(System.String)));
                table.Columns.Add(new DataColumn("lcode", typeof(System.String)));
                table.Columns.Add(new DataColumn("mcode", typeof(System.String)));
                table.Columns.Add(new DataColumn("lcodetext", typeof(System.String)));
                table.Columns.Add(new DataColumn("mcodetext", typeof(System.String)));
                table.Columns.Add(new DataColumn("scodetext", typeof(System.String)));
                table.Columns.Add(new DataColumn("biindex", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("acode", typeof(System.String)));
                table.Columns.Add(new DataColumn("row_status", typeof(System.String)));
                table.Columns.Add(new DataColumn("realincrease", typeof(System.Int32)));
                table.Columns.Add(new DataColumn("sdcode", typeof(System.String)));
                table.Columns.Add(new DataColumn("hassemok", typeof(System.String)));
            }

            string acode = "";
            string lcode = "";
            string lcodetext = "";
            string mcode = "";
            string mcodetext = "";
            string scode = "";
            string scodetext = "";
            int li_indexof = 0;

            while (oleDbDataReader1.Read())
            {
                acode = oleDbDataReader1.GetString(0);

                lcode = oleDbDataReader1.GetString(1);
                row_content2 = oleDbDataReader1.GetString(1);

                // A missing large or middle heading gives index -1 and falls back to a fixed text.
                li_indexof = scodeCheckArray.IndexOf(row_content2);
                // A heading missing from the lists gives index -1, and indexing the list throws,
                // so the fixed "no content" text is used instead.
                try
                {
                    row_content3 = scodeContentArray[li_indexof].ToString();
                }
                catch (Exception)
                {
                    row_content3 = "내용없음";
                }
                lcodetext = oleDbDataReader1.GetString(1) + " " + row_content3;

                row_content2 = oleDbDataReader1.GetString(3);

                li_indexof = scodeCheckArray.IndexOf(row_content2);
                try
                {
                    row_content3 = scodeContentArray[li_indexof].ToString();
                }
                catch (Exception)
                {
                    row_content3 = "내용없음";
                }

                mcode = oleDbDataReader1.GetString(3);
                mcodetext = oleDbDataReader1.GetString(3) + " " + row_content3;

                scode = oleDbDataReader1.GetString(5);
                scodetext = oleDbDataReader1.GetString(6);

                // Any sdcode other than "0", "999" or empty is appended to the code, for example
                // scode "110" with sdcode "2" gives "110-2"; loadBudget builds the same key to
                // find this row.
                if (oleDbDataReader1.GetString(8) != "0" && oleDbDataReader1.GetString(8) != "999" && oleDbDataReader1.GetString(8) != "")
                {
                    scode += "-" + oleDbDataReader1.GetString(8);
                }

                // Amounts start at 0 and the calculation cells at "X", row_status is "N", and the
                // raw sdcode and hassemok values go in the last two columns.
                table.Rows.Add("", 0, 0, 0, 0, "X", "X", "X", "원", "", "", "", 0, scode, 0, 0, 0, "", lcode, mcode, lcodetext, mcodetext, scodetext, 0, acode, "N", 0, oleDbDataReader1.GetString(8), oleDbDataReader1.GetString(9));
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            oleDbConnection1.Close();

            // The bound table is what loadBudget reads and updates through dataGridView1.
            dataGridView1.DataSource = table;
        }

        /// <summary>
        /// Writes stored budget amounts into the grid that readBudgetCode bound. Step 1 reads the
        /// main income or output budget table; a higher step reads the matching additional table,
        /// filtered by budgetStep = step - 1, so step 3 reads budgetStep 2. Each stored row goes to
        /// the first grid row with the same scode key. After that, AnalysisIncome or AnalysisOutput
        /// runs once at each change of scode down the grid, and a false result closes the
        /// connection and the form.
        /// </summary>
        void loadBudget(int ai_year, int ai_budgetType, int ai_budgetStep)
        {
            string ls_sql;
            int li_year = ai_year;
            string ls_scode = "";

            int li_rw;

            int li_ai_budgetStep = ai_budgetStep - 1;

            if (oleDbConnection1.State == ConnectionState.Closed)
            {
                oleDbConnection1.Open();
            }

            ls_sql = " select " +
                     "		bt.biindex, bt.budget, bt.budgetProof, bt.scode, bt.sdcode ";
            ls_sql += "	from ";

            if (ai_budgetType == 0)
            {
                if (li_ai_budgetStep == 0)
                {
                    ls_sql += "		[budgetIncomeTable" + userTableID + " bt";
                }
                else
                {
                    ls_sql += "		[budgetAddIncomeTable" + userTableID + " bt";
                }
            }
            else
            {
                if (li_ai_budgetStep == 0)
                {
                    ls_sql += "		[budgetOutputTable" + userTableID + " bt";
                }
                else
                {
                    ls_sql += "		[budgetAddOutputTable" + userTableID + " bt";
                }
            }

            ls_sql += "	where ";

            // 연도에 따른 결과값 로드
            ls_sql += "		bt.budgetYear = " + li_year.ToString();

            ls_sql += "		and bt.noteid = ?";

            // The main tables (step 1) have no budgetStep filter; only the additional tables are
            // filtered by step.
            if (li_ai_budgetStep > 0)
            {
                ls_sql += "     and bt.budgetStep = " + li_ai_budgetStep;
            }
            ls_sql += " order by bt.scode asc, bt.biindex asc";

            Console.WriteLine(ls_sql);

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@noteid", userID ?? "");
            OleDbDataReader oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                // A linear search of the grid for each stored row; -1 means no match, and that
                // stored row is then ignored.
                li_rw = -1;
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    // Rows whose scode cell is missing or empty are skipped.
                    if (dataGridView1.Rows[i].Cells["scode"] != null && dataGridView1.Rows[i].Cells["scode"].Value != null)
                    {
                        string li_testString = oleDbDataReader1.GetString(3);

                        // Builds the same "scode-sdcode" key as readBudgetCode, leaving out sdcode
                        // "0", "999" and empty.
                        if (oleDbDataReader1.GetString(4) != "0" && oleDbDataReader1.GetString(4) != "" && oleDbDataReader1.GetString(4) != "999")
                        {
                            li_testString = li_testString + "-" + oleDbDataReader1.GetString(4);
                        }

                        // For income from 2024 on, measured by the ii_year field rather than
                        // ai_year, code "324" matches the plain "324" row whatever its sdcode, so
                        // several stored rows can land on that row, and the last one read wins.
                        if (ii_year >= 2024 && ai_budgetType == 0 && oleDbDataReader1.GetString(3) == "324")
                        {
                            li_testString = oleDbDataReader1.GetString(3);
                        }

                        // The first grid row with a matching key takes the values, and the search
                        // stops there.
                        if (dataGridView1.Rows[i].Cells["scode"].Value.ToString().Trim() == li_testString)
                        {
                            li_rw = i;
                            break;
                        }
                    }
                }

                Console.WriteLine("scode:" + oleDbDataReader1.GetString(3) + ", budget:" + oleDbDataReader1.GetInt64(1) + ", budgetProof:" + oleDbDataReader1.GetString(2));

                if (li_rw >= 0)
                {
                    // The proof text is trimmed and passed through trimEndString before it is
                    // stored.
                    dataGridView1.Rows[li_rw].Cells["budgetProof"].Value = trimEndString(oleDbDataReader1.GetString(2).Trim());
                    dataGridView1.Rows[li_rw].Cells["biindex"].Value = oleDbDataReader1.GetInt32(0);
                    dataGridView1.Rows[li_rw].Cells["budget"].Value = oleDbDataReader1.GetInt64(1);
                }
            }

            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            // The loop stops before the last grid row. Rows that share an scode in a run get one
            // analysis call, made at the first row of the run.
            for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
            {
                if (dataGridView1.Rows[i].Cells["scode"].Value != null && dataGridView1.Rows[i].Cells["scode"].Value.ToString().Trim() != ls_scode)
                {
                    ls_scode = dataGridView1.Rows[i].Cells["scode"].Value.ToString().Trim();

                    if (ai_budgetType == 0)
                    {
                        // A false result from the analysis stops the work: the connection and the
                        // form are closed, and the remaining rows are not analysed.
                        if (!AnalysisIncome(i))
                        {
                            oleDbConnection1.Close();
                            Close();
                            return;
                        }
                    }
                    else
                    {
                        if (!AnalysisOutput(i))
                        {
                            oleDbConnection1.Close();
                            Close();
                            return;
                        }
                    }
                }

            }

            // Reached only when every analysis call returned true.
            oleDbConnection1.Close();
        }
    }
}
