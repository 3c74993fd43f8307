/*
 * Loads ledger and budget data for the signed-in user from an OLE DB database and hands it to the
 * form through dataGridView1. loadData rebuilds a month of income and expense entries, opening
 * with a carried-over balance row, and keeps a running remaining amount on every row.
 * readBudgetCode fills the grid with empty budget rows for the income or expense accounts of the
 * code-table year that GetCYear selects. loadBudget then reads that grid back and writes stored
 * budget amounts into matching rows, so readBudgetCode must run first for the same type and year.
 * The methods share oleDbConnection1 and oleDbCommand1, and each closes the connection when it
 * finishes normally.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using Microsoft.Web.WebView2.Core;
using System.Text.Json;
using Microsoft.Extensions.Logging.Abstractions;
using static System.Net.Mime.MediaTypeNames;
using Application = System.Windows.Forms.Application;

namespace reportToGovs
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds the grid table for the month held in ii_year and ii_month. It first computes the
        /// balance carried in from every earlier month, then reads the month's entries in date
        /// order. Each entry gets a signed amount and the updated running balance. The finished
        /// DataTable is bound to dataGridView1.
        /// </summary>
        public void loadData()
        {
            // When justLogin is set, nothing is queried and the grid keeps whatever it showed
            // before.
            if (justLogin) return;

            // Refresh repaints the label right away, so the status shows before the synchronous
            // queries below hold the UI thread.
            labelStatus.Text = "월 회계 자료 준비 중";
            labelStatus.Refresh();

            string ls_sql = "";
            string ls_scode = "";
            string ls_caccount = "";

            int li_year = ii_year;
            int li_index = 0;
            long ll_money = 0;
            long ll_sum = 0;
            long ll_total = 0;
            int li_month = ii_month;

            // 계정 배열
            ArrayList asCode = new ArrayList();
            ArrayList asCodeText = new ArrayList();
            // Rows.Add below passes values by position, so the order of these 22 columns must
            // match every Rows.Add call in this method.
            DataTable dt = new DataTable();

            dt.Columns.Add("noteno", typeof(Int32));
            dt.Columns.Add("notedate", typeof(String));
            dt.Columns.Add("datatype", typeof(String));
            dt.Columns.Add("scode", typeof(String));
            dt.Columns.Add("scodetext", typeof(String));
            dt.Columns.Add("sdcode", typeof(String));
            dt.Columns.Add("notememo", typeof(String));
            dt.Columns.Add("minus", typeof(String));
            dt.Columns.Add("groupindex", typeof(Int32));
            dt.Columns.Add("realincome", typeof(Int32));
            dt.Columns.Add("realoutput", typeof(Int32));
            dt.Columns.Add("nuri", typeof(String));
            dt.Columns.Add("bankby", typeof(String));
            dt.Columns.Add("bankclient", typeof(String));
            dt.Columns.Add("accgg_sd", typeof(String));
            dt.Columns.Add("receiptfile", typeof(String));
            dt.Columns.Add("remain", typeof(Int32));
            dt.Columns.Add("row_status", typeof(String));
            dt.Columns.Add("total_1", typeof(Int32));
            dt.Columns.Add("total_2", typeof(Int32));
            dt.Columns.Add("print_page", typeof(Int32));
            dt.Columns.Add("status", typeof(Int32));

            // From 2016 onward, January and February take the start money of the previous year.
            // For example, (2017, 2) calls getStartMoney(2016) and (2017, 3) calls
            // getStartMoney(2017). Before 2016 the current year is always used.
            if (li_year >= 2016)
            {
                if (li_month < 3) {
                    getStartMoney(li_year - 1);
                }
                else
                {
                    getStartMoney(li_year);
                }
            }
            else
            {
                getStartMoney(li_year);
            }

            // The flag stays true for the whole load and is cleared only at the end of the method.
            ib_loading = true;

            if (oleDbConnection1.State == ConnectionState.Closed)
            {
                oleDbConnection1.Open();
            }

            // Reads every account of the user's code table except sCode '999', for the code-table
            // year picked by the chain below. That chain maps the same way as GetCYear(li_year,
            // li_month).
            ls_sql = " select ";
            ls_sql += "		type, sCode, sCodeText, mcode  ";
            ls_sql += "	from ";
            ls_sql += "		[codeTable" + userTableID + " ";
            ls_sql += "	where ";

            // Months 1 and 2 still use the previous band, and month 0 takes the new one. For
            // example, 2024 with month 2 gives '2022', while 2024 with month 3 or month 0 gives
            // '2024'.
            if (li_year > 2024) { ls_sql += "		c_year = '2024' and "; }
            else if ((li_year == 2024) && ((li_month >= 3) || (li_month == 0))) { ls_sql += "		c_year = '2024' and "; }
            else if (li_year > 2022) { ls_sql += "		c_year = '2022' and "; }
            else if ((li_year == 2022) && ((li_month >= 3) || (li_month == 0))) { ls_sql += "		c_year = '2022' and "; }
            else if (li_year > 2020) { ls_sql += "		c_year = '2020' and "; }
            else if ((li_year == 2020) && ((li_month >= 3) || (li_month == 0))) { ls_sql += "		c_year = '2020' and "; }
            else if (li_year > 2017) { ls_sql += "		c_year = '2017' and "; }
            else if ((li_year == 2017) && ((li_month >= 3) || (li_month == 0))) { ls_sql += "		c_year = '2017' and "; }
            else if (li_year > 2012) { ls_sql += "		c_year = '2012' and "; }
            else { if (li_year < 2010) { ls_sql += "		c_year = '2009' and "; } else if (li_year < 2012) { ls_sql += "		c_year = '2010' and "; } else { if ((li_month < 3) && (li_month > 0)) { ls_sql += "		c_year = '2010' and "; } else { ls_sql += "		c_year = '2012' and "; } } }
            ls_sql += "		sCode <> '999' ";
            ls_sql += "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);

            OleDbDataReader oleDbDataReader1;

            // If this query fails, both lists stay empty and every entry below shows the
            // placeholder account label.
            try
            {
                oleDbDataReader1 = oleDbCommand1.ExecuteReader();

                while (oleDbDataReader1.Read())
                {
                    // The key is type plus sCode, for example "2" + "110" gives "2110". Every
                    // branch below adds column 2, so asCode and asCodeText stay aligned index by
                    // index.
                    asCode.Add(oleDbDataReader1.GetString(0) + oleDbDataReader1.GetString(1));
                    if ((li_year > 2017) || ((li_year == 2017) && ((li_month >= 3) || (li_month == 0))))
                    {
                        if (oleDbDataReader1.GetString(0) == "2") {
                            if (oleDbDataReader1.GetString(3) == "110") {
                                asCodeText.Add(oleDbDataReader1.GetString(2));;
                            } else if (oleDbDataReader1.GetString(3) == "120") {
                                asCodeText.Add(oleDbDataReader1.GetString(2));
                            } else if (oleDbDataReader1.GetString(3) == "130") {
                                asCodeText.Add(oleDbDataReader1.GetString(2));
                            } else {
                                asCodeText.Add(oleDbDataReader1.GetString(2));
                            }
                        } else {
                            asCodeText.Add(oleDbDataReader1.GetString(2));
                        }
                        
                    }
                    else
                    {
                        asCodeText.Add(oleDbDataReader1.GetString(2));
                    }                    
                }
                oleDbDataReader1.Close();
                oleDbCommand1.Dispose();
            }
            catch (Exception sqlEx) { }

            // 전월이월
            string ls_sdCode = "";
            string ls_note_yymm = "";
            int li_note_year = li_year - 1;
            int li_note_month = ii_month - 1;
            long ll_calc1 = 0;
            long ll_calc2 = 0;

            // Lower bound of the window queries, for example 2023 gives "202200".
            ls_sdCode = li_note_year.ToString() + "00";
            // Before 2016, months 0 and 1 use the prior-year carry-over label and later months use
            // the previous-month balance label. From 2016, only month 3 uses the prior-year label.
            if (li_year < 2016)
            {
                if (li_month < 2) ls_caccount = "전년도 이월금";
                else ls_caccount = "지난달 이월 잔액";
            }
            else
            {
                if (li_month == 3)
                    ls_caccount = "전년도 이월금";
                else
                    ls_caccount = "지난달 이월 잔액";
            }

            // Previous-month key: year plus the zero-padded month before ii_month. For example,
            // 2023 with month 5 gives "202304", and month 1 gives "202300".
            ls_note_yymm = li_year.ToString();
            if (li_note_month < 10)
            {
                ls_note_yymm += ("0" + li_note_month.ToString());
            }
            else
                ls_note_yymm += li_note_month.ToString();

            // The four queries that touch ll_sum combine into the balance through the previous
            // month: income minus income reductions minus expenses plus expense reductions.
            ll_sum = 0;

            // 수입 전전월
            ls_sql = " select ";
            // Adds up income entries not marked as reductions, from every year and month up to the
            // previous-month key. The comparison is on the concatenated year and month strings.
            ls_sql += "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql += "	from ";
            ls_sql += "		[noteData" + userTableID + " ";
            ls_sql += "	where ";
            ls_sql += "		noteDateYear + noteDateMonth <= '" + ls_note_yymm + "' ";
            ls_sql += "		and dataType = '1' ";
            ls_sql += "		and minus = 'N' ";
            ls_sql += "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);

            // This first query is the only one wrapped in try. If it fails, ll_sum stays 0 and
            // loading continues.
            try
            {
                oleDbDataReader1 = oleDbCommand1.ExecuteReader();

                while (oleDbDataReader1.Read())
                {
                    // SUM over no matching rows returns a single NULL row, so the break leaves the
                    // running value unchanged.
                    if (oleDbDataReader1.IsDBNull(0)) break;
                    ll_sum = oleDbDataReader1.GetInt64(0);
                }
                oleDbDataReader1.Close();
            }
            catch (Exception sqlEx) { }
            oleDbCommand1.Dispose();

            // 수입 전월
            ls_sql = " select ";
            ls_sql += "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql += "	from ";
            ls_sql += "		[noteData" + userTableID + " ";
            ls_sql += "	where ";
            // Same income total, limited to the range from "(year-1)00" through the previous-month
            // key. For 2023 with month 5, that is "202200" to "202304".
            ls_sql += "		(noteDateYear + noteDateMonth between '" + ls_sdCode + "' and '" + ls_note_yymm + "') ";
            ls_sql += "		and dataType = '1' ";
            ls_sql += "		and minus = 'N' ";
            ls_sql += "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.IsDBNull(0)) break;
                ll_calc1 = oleDbDataReader1.GetInt64(0);
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            ls_sql = " select ";
            ls_sql += "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql += "	from ";
            ls_sql += "		[noteData" + userTableID + " ";
            ls_sql += "	where ";
            ls_sql += "		noteDateYear + noteDateMonth <= '" + ls_note_yymm + "' ";
            ls_sql += "		and dataType = '1' ";
            // Income entries marked as reductions are subtracted from the carried balance.
            ls_sql += "		and minus = 'Y' ";
            ls_sql += "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.IsDBNull(0)) break;
                ll_sum = ll_sum - oleDbDataReader1.GetInt64(0);
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            // 수입 전월
            ls_sql = " select ";
            ls_sql += "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql += "	from ";
            ls_sql += "		[noteData" + userTableID + " ";
            ls_sql += "	where ";
            ls_sql += "		(noteDateYear + noteDateMonth between '" + ls_sdCode + "' and '" + ls_note_yymm + "') ";
            ls_sql += "		and dataType = '1' ";
            ls_sql += "		and minus = 'Y' ";
            ls_sql += "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.IsDBNull(0)) break;
                ll_calc1 = ll_calc1 - oleDbDataReader1.GetInt64(0);
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            // 지출 전전월
            ls_sql = " select ";
            ls_sql += "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql += "	from ";
            ls_sql += "		[noteData" + userTableID + " ";
            ls_sql += "	where ";
            ls_sql += "		noteDateYear + noteDateMonth <= '" + ls_note_yymm + "' ";
            // Expenses reduce the carried balance.
            ls_sql += "		and dataType = '2' ";
            ls_sql += "		and minus = 'N' ";
            ls_sql += "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.IsDBNull(0)) break;
                ll_sum = ll_sum - oleDbDataReader1.GetInt64(0);
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            // 지출 전월
            ls_sql = " select ";
            ls_sql += "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql += "	from ";
            ls_sql += "		[noteData" + userTableID + " ";
            ls_sql += "	where ";
            ls_sql += "		(noteDateYear + noteDateMonth between '" + ls_sdCode + "' and '" + ls_note_yymm + "') ";
            ls_sql += "		and dataType = '2' ";
            ls_sql += "		and minus = 'N' ";
            ls_sql += "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.IsDBNull(0)) break;
                ll_calc2 = oleDbDataReader1.GetInt64(0);
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            // 지출 전전월
            ls_sql = " select ";
            ls_sql += "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql += "	from ";
            ls_sql += "		[noteData" + userTableID + " ";
            ls_sql += "	where ";
            ls_sql += "		noteDateYear + noteDateMonth <= '" + ls_note_yymm + "' ";
            ls_sql += "		and dataType = '2' ";
            // Expense reductions are added back to the carried balance. For example, income
            // 500000, income reductions 20000, expenses 300000 and expense reductions 10000 leave
            // ll_sum at 190000.
            ls_sql += "		and minus = 'Y' ";
            ls_sql += "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.IsDBNull(0)) break;
                ll_sum = ll_sum + oleDbDataReader1.GetInt64(0);
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            // 지출 전월
            ls_sql = " select ";
            ls_sql += "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql += "	from ";
            ls_sql += "		[noteData" + userTableID + " ";
            ls_sql += "	where ";
            ls_sql += "		(noteDateYear + noteDateMonth between '" + ls_sdCode + "' and '" + ls_note_yymm + "') ";
            ls_sql += "		and dataType = '2' ";
            ls_sql += "		and minus = 'Y' ";
            ls_sql += "		and noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.IsDBNull(0)) break;
                ll_calc2 = ll_calc2 - oleDbDataReader1.GetInt64(0);
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            // 전월 마감 체크
            ls_sql = " select ";
            // ExecuteScalar returns the first column of the first row. A trimmed value of "Y" sets
            // bIsCash.
            ls_sql += "		cashNoteMonth ";
            ls_sql += "	from ";
            ls_sql += "		easyNoteInformation ";
            ls_sql += "	where ";
            ls_sql += "		noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            bool bIsCash;
            if (oleDbCommand1.ExecuteScalar().ToString().Trim() == "Y") bIsCash = true;
            else bIsCash = false;
            oleDbCommand1.Dispose();

            ls_sql = " select ";
            // The loop below reads this result by ordinal. 0 is noteNo, 1 to 3 are year, month and
            // day, 4 is noteMemo, 5 is sCode, 7 is noteMoney, 8 is minus, and 9 is dataType. 14 is
            // sdcode, 15 is groupIndex, 16 is nuri, 17 is bankby, 18 is bankClient, 19 is accgg_sd
            // and 20 is receiptFile.
            ls_sql += "		noteNo, noteDateYear, noteDateMonth, noteDateDay, noteMemo, ";
            ls_sql += "		sCode, proofNo, noteMoney, minus, dataType, printDate, noteType, noteOrder, reportMemo, sdcode, groupIndex, nuri, CONVERT(NVARCHAR,bankby), CONVERT(NVARCHAR,bankClient), accgg_sd, receiptFile ";
            ls_sql += "	from ";
            ls_sql += "		[noteData" + userTableID + " ";
            ls_sql += "	where ";

            // Target-month key, for example 2023 with month 4 gives "202304".
            li_index = ii_month;
            if (li_index < 10) ls_note_yymm = li_year.ToString() + "0" + li_index.ToString();
            else ls_note_yymm = li_year.ToString() + li_index.ToString();
            ls_sql += "		noteDateYear + noteDateMonth = '" + ls_note_yymm + "' ";
            ls_sql += "		and noteid = ? ";

            // This order fixes the sequence in which the running balance accumulates: date first,
            // then noteOrder, then noteNo.
            ls_sql += " order by ";
            ls_sql += "		noteDateYear asc, noteDateMonth asc, noteDateDay asc, noteOrder asc, noteNo asc ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            // 대상년월 수입지출내역
            int li_notefactor = 0;
            long ll_inTotal = 0;
            long ll_outTotal = 0;

            // Receipt queries run on this connection because the month reader stays open on
            // oleDbConnection1 during the loop. It is opened only when it is closed.
            if (oleDbConnection3.State == ConnectionState.Closed)
            {
                oleDbConnection3.Open();
            }

            // li_allCount is zero only before the first entry, which makes it the trigger for the
            // carry-over rows.
            int li_allCount = 0;
            string strCode = "";
            string nuri = "";
            string accgg_sd = "";
            string proofNo_old = "";
            string bankby = "";
            string bankClient = "";
            string groupIndex = "";

            while (oleDbDataReader1.Read())
            {
                // Carry-over rows are added only when the month has at least one entry, so an
                // empty month binds an empty table. The row uses noteno 0, the first entry's year
                // and month with day "01", type "1", sCode "911", and the carried ll_sum as both
                // income and remain.
                if (li_allCount == 0)
                {
                    dt.Rows.Add(0, oleDbDataReader1.GetString(1) + oleDbDataReader1.GetString(2) + "01", "1", "911", ls_caccount, "", ls_caccount, "N", oleDbDataReader1.GetInt32(15), ll_sum, 0, "N", "기타", "", "", "", ll_sum, "N", 0, 0, 0, 0);
                    li_allCount++;

                    // With the outer combo at index 0 and month 3, a second carry-over row dated
                    // the first of March is added with the same balance.
                    if (comboBoxOuterSelectedIndex == 0)
                    {
                        if (ii_month == 3)
                        {
                            dt.Rows.Add(0, ii_year.ToString() + "0301", "1", "911", ls_caccount, "", ls_caccount, "N", oleDbDataReader1.GetInt32(15), ll_sum, 0, "N", "기타", "", "", "", ll_sum, "N", 0, 0, 0, 0);
                            li_allCount++;
                        }
                    }
                }
                li_allCount++;
                int noteIndex = oleDbDataReader1.GetInt32(0);
                string eachNoteDate = oleDbDataReader1.GetString(1) + oleDbDataReader1.GetString(2) + oleDbDataReader1.GetString(3);
                string dataType = oleDbDataReader1.GetString(9);
                strCode = oleDbDataReader1.GetString(5);
                string noteMemoName = oleDbDataReader1.GetString(4).Replace("\\", " ");
                string minusCheck = oleDbDataReader1.GetString(8);
                // Several local names do not match the ordinals they read. noteMoney reads
                // groupIndex, noteOrder reads nuri, nuri reads bankby, bankby reads receiptFile,
                // and groupIndex reads sdcode. Each value still lands in the table column named
                // after its source column.
                int noteMoney = oleDbDataReader1.GetInt32(15);
                string noteOrder = oleDbDataReader1.GetString(16);
                nuri = oleDbDataReader1.GetString(17);
                accgg_sd = oleDbDataReader1.GetString(19);
                bankby = oleDbDataReader1.GetString(20).Trim();
                bankClient = oleDbDataReader1.GetString(18);
                groupIndex = oleDbDataReader1.GetString(14);
                // An sdcode made only of spaces is stored as an empty string.
                if (groupIndex.Replace(" ", "") == "") groupIndex = "";

                // li_notefactor grows each time column 2 differs from the previous row's value,
                // but not on the first row.
                if (proofNo_old != oleDbDataReader1.GetString(2))
                {
                    if (proofNo_old != "") li_notefactor++;
                }

                proofNo_old = oleDbDataReader1.GetString(2);
                if (oleDbDataReader1.GetString(9) == "1")
                {
                    // Income entries look up "1" plus sCode. A code missing from the list gives
                    // -1, the ArrayList indexer then throws ArgumentOutOfRangeException, and the
                    // catch substitutes the placeholder label.
                    li_index = asCode.IndexOf("1" + oleDbDataReader1.GetString(5));
                    try
                    {
                        ls_scode = asCodeText[li_index].ToString();
                    }
                    catch (Exception e) {
                        ls_scode = "[계정 미설정]";
                    }

                    // sCode "0" always shows the placeholder, even if the lookup found text.
                    if (oleDbDataReader1.GetString(5) == "0") ls_scode = "[계정 미설정]";
                }
                else
                { 
                    // Expense entries look up "2" plus sCode, with the same -1 fallback to the
                    // placeholder.
                    li_index = asCode.IndexOf("2" + oleDbDataReader1.GetString(5));

                    try
                    {
                        ls_scode = asCodeText[li_index].ToString();
                    }
                    catch (Exception e) {
                        ls_scode = "[계정 미설정]";
                    }

                    if (oleDbDataReader1.GetString(5) == "0") ls_scode = "[계정 미설정]";
                }

                // The account text and the text that getSDCodeText returns for the entry's sdcode
                // are joined before replaceLongSCodeTextToShort receives them.
                string sCodeName = replaceLongSCodeTextToShort(ls_scode + getSDCodeText(oleDbDataReader1.GetString(14)));

                // 지출 감액 부분 반영
                if (oleDbDataReader1.GetString(9) == "1")
                {
                    // Reduction entries (minus "Y") are negated before they are added up. For
                    // example, a balance of 100000 followed by income 50000 gives 150000. An
                    // expense reduction of 20000 then gives ll_total -20000, and ll_sum -=
                    // ll_total raises the balance to 170000.
                    ll_money = oleDbDataReader1.GetInt32(7);
                    if (oleDbDataReader1.GetString(8) == "Y") ll_total = -ll_money;
                    else ll_total = ll_money;
                    ll_inTotal += ll_total;
                    ll_sum += ll_total;
                }
                else
                {
                    ll_money = oleDbDataReader1.GetInt32(7);
                    if (oleDbDataReader1.GetString(8) == "Y") ll_total = -ll_money;
                    else ll_total = ll_money;
                    ll_outTotal += ll_total;
                    ll_sum -= ll_total;
                }

                // Datagridview
                if (dataType == "1")
                {
                    dt.Rows.Add(noteIndex, eachNoteDate, dataType, strCode, sCodeName, groupIndex, noteMemoName, minusCheck, noteMoney, ll_total, 0, noteOrder, nuri, bankClient, accgg_sd, bankby, ll_sum, "N", 0, 0, 0, 0);
                }
                else
                {
                    // Receipt lookup runs only for expense rows whose receiptFile value is not "."
                    // and is at most 10 characters long.
                    if (bankby != "." && bankby.Length <= 10)
                    {
                        // Joins the user's note and receipt tables on noteNo for this single
                        // entry. It runs on oleDbConnection3 because the month reader is still
                        // open on oleDbConnection1.
                        ls_sql = " select ";
                        ls_sql += "		ntable.noteNo, rtable.receiptFile  ";
                        ls_sql += "	from ";
                        ls_sql += "		easyNoteWebServerDB.dbo.[noteData" + userTableID + " ntable, ";
                        ls_sql += "		easyNoteWebServerDB.dbo.[receiptTable" + userTableID + " rtable ";
                        ls_sql += "	where ";
                        ls_sql += "		ntable.noteNo = rtable.noteNo ";
                        ls_sql += "       and ntable.noteNo = " + oleDbDataReader1.GetInt32(0);

                        oleDbCommand3 = new OleDbCommand(ls_sql, oleDbConnection3);
                        OleDbDataReader oleDbDataReader3 = oleDbCommand3.ExecuteReader();

                        while (oleDbDataReader3.Read())
                        {
                            // A value shorter than 4 characters is replaced by the first receipt
                            // file name, and later names are appended after ";". For example, ""
                            // followed by "a.jpg" and "b.jpg" becomes "a.jpg;b.jpg". Spaces are
                            // removed from each name.
                            if (bankby.Length < 4)
                            {
                                bankby = oleDbDataReader3.GetString(1).Replace(" ", "");
                            }
                            else
                            {
                                bankby += (";" + oleDbDataReader3.GetString(1).Replace(" ", ""));
                            }
                        }
                        oleDbDataReader3.Close();
                        oleDbCommand3.Dispose();
                    }
                    dt.Rows.Add(noteIndex, eachNoteDate, dataType, strCode, sCodeName, groupIndex, noteMemoName, minusCheck, noteMoney, 0, ll_total, noteOrder, nuri, bankClient, accgg_sd, bankby, ll_sum, "N", 0, 0, 0, 0);
                }
            }
            // Both connections are closed here, so the next load reopens them through the State
            // checks.
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            oleDbConnection1.Close();
            oleDbConnection3.Close();

            // Binding replaces the grid's previous data source with this month's table.
            dataGridView1.DataSource = dt;

            ib_loading = false;
        }

        #region 계산식

        /// <summary>
        /// Maps a year and month to the code-table year stored in c_year. Months 1 and 2 stay in
        /// the previous band, and month 0 counts as already in the new band. For example, (2024, 2)
        /// gives 2022, (2024, 0) gives 2024, (2023, 7) gives 2022 and (2017, 1) gives 2012.
        /// </summary>
        public static int GetCYear(int li_year, int li_month)
        {
            int ret = 0;

            if (li_year > 2024)
            {
                ret = 2024;
            }
            else if ((li_year == 2024) && ((li_month >= 3) || (li_month == 0)))
            {
                ret = 2024;
            }
            else if (li_year > 2022)
            {
                ret = 2022;
            }
            else if ((li_year == 2022) && ((li_month >= 3) || (li_month == 0)))
            {
                ret = 2022;
            }
            else if (li_year > 2020)
            {
                ret = 2020;
            }
            else if ((li_year == 2020) && ((li_month >= 3) || (li_month == 0)))
            {
                ret = 2020;
            }
            else if (li_year > 2017)
            {
                ret = 2017;
            }
            else if ((li_year == 2017) && ((li_month >= 3) || (li_month == 0)))
            {
                ret = 2017;
            }
            else if (li_year > 2012)
            {
                ret = 2012;
            }
            else
            {
                // Years before 2010 give 2009 and 2010–2011 give 2010. For 2012, months 1 and 2
                // give 2010 and any other month, including 0, gives 2012.
                if (li_year < 2010)
                {
                    ret = 2009;
                }
                else if (li_year < 2012)
                {
                    ret = 2010;
                }
                else
                {
                    if ((li_month < 3) && (li_month > 0))
                    {
                        ret = 2010;
                    }
                    else
                    {
                        ret = 2012;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds the grid skeleton for the income (ai_budgetType 0) or expense (any other value)
        /// accounts of a year, with one empty budget row per account. It uses the code-table year
        /// GetCYear(ai_year, 0), which is the band that applies for the whole year. The L and M
        /// level names are looked up from two earlier queries, and loadBudget later fills in the
        /// amounts.
        /// </summary>
        public void readBudgetCode(int ai_year, int ai_budgetType)
        {
            string ls_sql = "";
            string ls_scode = "";

            int li_pos = 0;
            int li_year = ai_year;

            if (oleDbConnection1.State == ConnectionState.Closed)
            {
                oleDbConnection1.Open();
            }

            ArrayList asCode = new ArrayList();
            ArrayList asCodeText = new ArrayList();

            // L-level names are the rows whose mcode and scode are both '999'. From 2024 their
            // sdcode is '0', and before that '999'.
            ls_sql = " select ";
            ls_sql += "		LCode, LCodeText ";
            ls_sql += " from ";
            ls_sql += "		[codeTable" + userTableID + " ";
            ls_sql += "	where ";
            ls_sql += "		noteid = ? and ";

            ls_sql += "		c_year = '" + GetCYear(li_year, 0) + "' and ";

            ls_sql += "		mcode = '999' and scode = '999'  ";
            if (ai_budgetType == 0) ls_sql += "		and type = '1' ";
            else ls_sql += "		and type = '2' ";

            if (li_year >= 2024)
            {
                ls_sql += "		and sdcode = '0' ";
            }
            else
            {
                ls_sql += "		and sdcode = '999' ";
            }

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            OleDbDataReader oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            // Rows with blank names are skipped, so their codes cannot be found in the lookup
            // later.
            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.GetString(1).Trim().Length > 0)
                {
                    asCode.Add(oleDbDataReader1.GetString(0));
                    asCodeText.Add(oleDbDataReader1.GetString(1));
                }
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            // M-level names are added to the same lists as the L-level names. IndexOf returns the
            // first match, so an L code that equals an M code string resolves to the L name.
            ls_sql = " select ";
            ls_sql += "		MCode, MCodeText ";
            ls_sql += " from ";
            ls_sql += "		[codeTable" + userTableID + " ";
            ls_sql += "	where ";
            ls_sql += "		noteid = ? and ";

            ls_sql += "		c_year = '" + GetCYear(li_year, 0) + "' and ";
            ls_sql += "		MCode <> '999' ";
            ls_sql += "		and mcode <> '999' and scode = '999' ";
            if (ai_budgetType == 0) ls_sql += "		and type = '1'";
            else ls_sql += "		and type = '2'";

            if (li_year >= 2024)
            {
                ls_sql += "		and sdcode = '0' ";
            }
            else
            {
                ls_sql += "		and sdcode = '999' ";
            }

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            while (oleDbDataReader1.Read())
            {
                if (oleDbDataReader1.GetString(1).Trim().Length > 0)
                {
                    asCode.Add(oleDbDataReader1.GetString(0));
                    asCodeText.Add(oleDbDataReader1.GetString(1));
                }
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            // Reads the leaf accounts in code order. Before 2024 only sdcode '999' rows count, and
            // from 2024 only rows with hassemok 'N'.
            ls_sql = " select ";
            ls_sql += "		ACode, LCode, LCodeText, MCode, MCodeText, SCode, SCodeText, content, sdcode, hassemok";
            ls_sql += " from ";
            ls_sql += "		[codeTable" + userTableID + " ";
            ls_sql += "	where ";
            ls_sql += "		noteid = ? and ";
            ls_sql += "		c_year = '" + GetCYear(li_year, 0) + "' and ";

            if (ai_budgetType == 0) ls_sql += "		type = '1' ";
            else ls_sql += "		type = '2' ";

            ls_sql += "		and sCode <> '999' ";

            if (li_year < 2024)
            {
                ls_sql += "		and sdcode = '999' ";
            }
            else
            {
                ls_sql += "		and hassemok = 'N' ";
            }

            ls_sql += "	order by LCode asc, MCode asc, SCode asc, sdcode asc ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            // The schema is the same for both budget types. loadBudget reads these columns back by
            // name, so renaming scode, budget, budgetproof or biindex affects it.
            DataTable dt = new DataTable();
            if (ai_budgetType == 0)
            {
                dt.Columns.Add("bdata", typeof(String));
                dt.Columns.Add("b_money1", typeof(Int32));
                dt.Columns.Add("b_money2", typeof(Int32));
                dt.Columns.Add("b_money3", typeof(Int32));
                dt.Columns.Add("b_money4", typeof(Int32));
                dt.Columns.Add("b_cal1", typeof(String));
                dt.Columns.Add("b_cal2", typeof(String));
                dt.Columns.Add("b_cal3", typeof(String));
                dt.Columns.Add("b_gubun1", typeof(String));
                dt.Columns.Add("b_gubun2", typeof(String));
                dt.Columns.Add("b_gubun3", typeof(String));
                dt.Columns.Add("b_gubun4", typeof(String));
                dt.Columns.Add("totalmoney", typeof(Int32));
                dt.Columns.Add("scode", typeof(String));

                dt.Columns.Add("budget", typeof(Int32));
                dt.Columns.Add("prevbudget", typeof(Int32));
                dt.Columns.Add("increase", typeof(Int32));
                dt.Columns.Add("budgetproof", typeof(String));
                dt.Columns.Add("lcode", typeof(String));
                dt.Columns.Add("mcode", typeof(string));
                dt.Columns.Add("lcodetext", typeof(string));
                dt.Columns.Add("mcodetext", typeof(string));
                dt.Columns.Add("scodetext", typeof(string));
                dt.Columns.Add("biindex", typeof(int));

                dt.Columns.Add("acode", typeof(string));
                dt.Columns.Add("row_status", typeof(string));
                dt.Columns.Add("realincrease", typeof(int));

                dt.Columns.Add("sdcode", typeof(string));
                dt.Columns.Add("hassemok", typeof(string));
            }

            // dt is new at this point and has no rows, so Clear removes nothing before the columns
            // are added.
            if (ai_budgetType == 1)
            {
                dt.Clear();
                dt.Columns.Add("bdata", typeof(String));
                dt.Columns.Add("b_money1", typeof(Int32));
                dt.Columns.Add("b_money2", typeof(Int32));
                dt.Columns.Add("b_money3", typeof(Int32));
                dt.Columns.Add("b_money4", typeof(Int32));
                dt.Columns.Add("b_cal1", typeof(String));
                dt.Columns.Add("b_cal2", typeof(String));
                dt.Columns.Add("b_cal3", typeof(String));
                dt.Columns.Add("b_gubun1", typeof(String));
                dt.Columns.Add("b_gubun2", typeof(String));
                dt.Columns.Add("b_gubun3", typeof(String));
                dt.Columns.Add("b_gubun4", typeof(String));
                dt.Columns.Add("totalmoney", typeof(Int32));
                dt.Columns.Add("scode", typeof(String));

                dt.Columns.Add("budget", typeof(Int32));
                dt.Columns.Add("prevbudget", typeof(Int32));
                dt.Columns.Add("increase", typeof(Int32));
                dt.Columns.Add("budgetproof", typeof(String));
                dt.Columns.Add("lcode", typeof(String));
                dt.Columns.Add("mcode", typeof(string));
                dt.Columns.Add("lcodetext", typeof(string));
                dt.Columns.Add("mcodetext", typeof(string));
                dt.Columns.Add("scodetext", typeof(string));
                dt.Columns.Add("biindex", typeof(int));

                dt.Columns.Add("acode", typeof(string));
                dt.Columns.Add("row_status", typeof(string));
                dt.Columns.Add("realincrease", typeof(int));

                dt.Columns.Add("sdcode", typeof(string));
                dt.Columns.Add("hassemok", typeof(string));
            }

            string temp = "";
            string acode = "";
            string scode = "";
            string lcode = "";
            string lcodetext = "";
            string mcode = "";
            string mcodetext = "";
            string scodetext = "";
            int li_count = 0;

            while (oleDbDataReader1.Read())
            {
                acode = oleDbDataReader1.GetString(0);
                lcode = oleDbDataReader1.GetString(1);
                temp = oleDbDataReader1.GetString(1);
                // The LCode lookup has no fallback. A code missing from the lists gives -1, and
                // the indexer throws out of the method.
                li_pos = asCode.IndexOf(temp);
                ls_scode = asCodeText[li_pos].ToString();
                lcodetext = oleDbDataReader1.GetString(1) + " " + ls_scode;
                temp = oleDbDataReader1.GetString(3);
                li_pos = asCode.IndexOf(temp);

                // A missing MCode gives -1, and the catch shows the placeholder text instead.
                try
                {
                    ls_scode = asCodeText[li_pos].ToString();
                }
                catch (Exception ex)
                {
                    string msg = ex.Message;

                    ls_scode = "내용없음";
                }

                mcode = oleDbDataReader1.GetString(3);
                mcodetext = oleDbDataReader1.GetString(3) + " " + ls_scode;
                scode = oleDbDataReader1.GetString(5);
                scodetext = oleDbDataReader1.GetString(6);

                // A meaningful sdcode is appended to the key. For example, scode "110" with sdcode
                // "2" becomes "110-2", while "0", "999" or "" leave "110" unchanged. loadBudget
                // builds the same key to find this row.
                if ((oleDbDataReader1.GetString(8) != "0") && (oleDbDataReader1.GetString(8) != "999") && (oleDbDataReader1.GetString(8) != ""))
                {
                    scode = scode + "-" + oleDbDataReader1.GetString(8);
                }

                // Each row starts with zero amounts, "X" calculation fields, "원" as the first
                // unit, row_status "N" and biindex 0, plus the account codes, names, sdcode and
                // hassemok.
                dt.Rows.Add("", 0, 0, 0, 0, "X", "X", "X", "원", "", "", "", 0, scode, 0, 0, 0, "", lcode, mcode, lcodetext, mcodetext, scodetext, 0, acode, "N", 0, oleDbDataReader1.GetString(8), oleDbDataReader1.GetString(9));

                li_count += 1;
            }

            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            oleDbConnection1.Close();

            // Binding here is what loadBudget later reads through dataGridView1.Rows.
            dataGridView1.DataSource = dt;
        }

        /// <summary>
        /// Overlays stored budgets on the rows that readBudgetCode bound, then runs the income or
        /// expense analysis once for each group of rows with the same scode. If an analysis returns
        /// false, the method closes the connection and the form.
        /// </summary>
        private void loadBudget(int ai_year, int ai_budgetType, int ai_budgetStep)
        {
            string ls_sql = "";
            int li_code = ai_year;
            string lastScode = "";
            int li_pos = 0;
            // ai_budgetStep 1 reads the base budget table. Any other value reads the additional
            // table, filtered to budgetStep = ai_budgetStep - 1 when that is positive. For
            // example, 3 reads step 2.
            int li_budgetStep = ai_budgetStep - 1;
            DataTable dt = new DataTable();

            if (oleDbConnection1.State == ConnectionState.Closed)
            {
                oleDbConnection1.Open();
            }

            ls_sql = " select ";
            ls_sql += "		biindex, budget, budgetProof, scode, sdcode ";
            ls_sql += "	from ";

            if (ai_budgetType == 0)
            {
                if (li_budgetStep == 0) ls_sql += "		[budgetIncomeTable" + userTableID + " ";
                else ls_sql += "		[budgetAddIncomeTable" + userTableID + " ";
            }
            else
            {
                if (li_budgetStep == 0) ls_sql += "		[budgetOutputTable" + userTableID + " ";
                else ls_sql += "		[budgetAddOutputTable" + userTableID + " ";
            }

            ls_sql += "	where ";
            ls_sql += "		budgetYear = " + li_code.ToString();
            ls_sql += "		and noteid = ?";

            if (li_budgetStep > 0) ls_sql += "     and budgetStep = " + li_budgetStep;
            ls_sql += " order by scode asc, biindex asc";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("noteid", userID);
            OleDbDataReader oleDbDataReader1 = oleDbCommand1.ExecuteReader();

            // Each budget row is matched against the grid by scanning for the first grid row whose
            // trimmed scode equals the rebuilt key. Budget rows come in scode and biindex order,
            // so a later row with the same key overwrites the earlier values.
            while (oleDbDataReader1.Read())
            {
                li_pos = -1;
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    if (dataGridView1.Rows[i].Cells["scode"] != null && dataGridView1.Rows[i].Cells["scode"].Value != null)
                    {
                        string oleDbScode = oleDbDataReader1.GetString(3);
                        // Builds the same "scode-sdcode" key as readBudgetCode, adding the suffix
                        // only when sdcode is not "0", "" or "999".
                        if ((oleDbDataReader1.GetString(4) != "0") && (oleDbDataReader1.GetString(4) != "") && (oleDbDataReader1.GetString(4) != "999"))
                        {
                            oleDbScode = oleDbScode + "-" + oleDbDataReader1.GetString(4);
                        }
                        if (dataGridView1.Rows[i].Cells["scode"].Value.ToString().Trim() == oleDbScode)
                        {
                            li_pos = i;
                            break;
                        }
                    }
                }

                // Budget rows with no matching grid row are ignored.
                if (li_pos >= 0)
                {
                    dataGridView1.Rows[li_pos].Cells["budgetProof"].Value = trimEndString(oleDbDataReader1.GetString(2).Trim());
                    dataGridView1.Rows[li_pos].Cells["biindex"].Value = oleDbDataReader1.GetInt32(0);
                    dataGridView1.Rows[li_pos].Cells["budget"].Value = oleDbDataReader1.GetInt64(1);
                }
            }
            oleDbDataReader1.Close();
            oleDbCommand1.Dispose();

            // 예산금액 계산
            for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
            {
                if (dataGridView1.Rows[i].Cells["scode"].Value != null)
                {
                    // The analysis runs only at the first row of each run of equal scode values.
                    // For scodes "110", "110" and "120" it runs at rows 0 and 2. The loop stops
                    // before the last grid row.
                    if (dataGridView1.Rows[i].Cells["scode"].Value.ToString().Trim() != lastScode)
                    {
                        lastScode = dataGridView1.Rows[i].Cells["scode"].Value.ToString().Trim();

                        if (ai_budgetType == 0)
                        {
                            // If an analysis returns false, the connection is closed, the form is
                            // closed and the remaining rows are not analysed.
                            if (!this.AnalysisIncome(i))
                            {
                                oleDbConnection1.Close();
                                this.Close();
                                return;
                            }
                        }
                        else
                        {
                            if (!this.AnalysisOutput(i))
                            {
                                oleDbConnection1.Close();
                                this.Close();
                                return;
                            }
                        }
                    }
                }
            }
            // On the normal path the connection closes only after every analysis call, which
            // allows those calls to use oleDbConnection1 while it is still open.
            oleDbConnection1.Close();
        }
        #endregion
    }
}
