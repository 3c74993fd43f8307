/*
 * Matches the ledger rows in dataGridView1 against the bank entries held in seven parallel lists
 * (bankIDX, bankROW, bankDATE, bankGB, bankMONEY, bankSYNC_DONE, bankTRANS_REMAIN). setBankIDX
 * runs a fixed series of passes: by group, by same-notedate running sums, and by fee-row
 * splitting. A matched row gets the bank entry's bankIDX and bankROW values in total_1 and total_2
 * and row_status "N". The matched entry is then removed at the same index from all seven lists so
 * they stay aligned. Each later pass skips rows already marked "N", so the order of passes decides
 * which match wins. The method ends by writing set totals into print_page and raising
 * sendBankWithSomeDirect when unmatched rows remain.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Timers;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using System.Collections;

namespace WindowsFormsApp1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Runs on the UI thread and awaits only the short delays that let the status label
        /// repaint, so the grid is never touched concurrently. Every row below cnt must hold
        /// non-null values in the columns it parses (groupindex, print_page, datatype, realincome,
        /// realoutput, total_1, row_status, status, scode, notememo), or ToString or double.Parse
        /// throws and the remaining passes never run.
        /// </summary>
        private async Task setBankIDX()
        {
            // cnt is RowCount - 1, so the grid's last row (checked with IsNewRow further down)
            // lies outside every loop. The passes that delete rows lower cnt to keep it in step.
            int cnt = dataGridView1.RowCount - 1;
            double qty = 0;
            // With no bank data there is nothing to match. Rows 1 to cnt-1 get the same "D"
            // default the full path gives, and the method returns. Row 0, the total columns and
            // sendBankWithSomeDirect are left as they were.
            if (bankDataCount == 0)
            {
                for (int i = 1; i < cnt; i++)
                {
                    dataGridView1.Rows[i].Cells["row_status"].Value = "D";
                }
                return;
            }
            double groupIndex = 0;

            // Clears any earlier result. The later passes treat total_1 <= 0, print_page <= 0 and
            // row_status != "N" as "not yet handled", so this reset must come before them.
            for (int i = 0; i < cnt; i++)
            {
                dataGridView1.Rows[i].Cells["total_1"].Value = 0;
                dataGridView1.Rows[i].Cells["total_2"].Value = 0;
                dataGridView1.Rows[i].Cells["print_page"].Value = 0;
                dataGridView1.Rows[i].Cells["row_status"].Value = "D";
            }
            // Group indexes are stored as strings, so Contains only finds a group when it is
            // looked up with the same groupIndex.ToString() text.
            ArrayList unfoundGroupIDX = new ArrayList();
            ArrayList unfoundGroupMoney = new ArrayList();
            ArrayList unfoundGroupGB = new ArrayList();
            ArrayList unfoundGroupDATE = new ArrayList();
            bool bfound = false;
            int found_index = -1;
            // Refresh paints the label at once, and the awaited delay hands control back to the
            // message loop before the long synchronous loops that follow.
            labelStatus.Text = "분할된 자료 그룹중";
            this.labelStatus.Refresh();
            await Task.Delay(100);
            ArrayList groupIDs = new ArrayList();
            // Writes each group's total amount into print_page for every row of the group.
            for (int m=0; m<cnt; m++)
            {
                groupIndex = double.Parse(dataGridView1.Rows[m].Cells["groupIndex"].Value.ToString());
                // A print_page above zero means the group was already totaled from an earlier row,
                // so the inner scan is skipped. A group whose total comes out 0 or below is
                // rescanned each time one of its rows is reached.
                if (groupIndex != 0 && double.Parse(dataGridView1.Rows[m].Cells["print_page"].Value.ToString()) <= 0)
                {
                    qty = 0;
                    groupIDs.Clear();
                    for (int m2 = 0; m2 < cnt; m2++)
                    {
                        if (double.Parse(dataGridView1.Rows[m2].Cells["groupindex"].Value.ToString()) == groupIndex)
                        {
                            // datatype "1" takes the amount from realincome, and every other
                            // datatype takes it from realoutput. Both are added, so the total is
                            // the sum of magnitudes, not a net figure.
                            if (dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() == "1")
                            {
                                qty += double.Parse(dataGridView1.Rows[m2].Cells["realincome"].Value.ToString());
                            }
                            else
                            {
                                qty += double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                            }
                            groupIDs.Add(m2.ToString());
                        }
                    }
                    // Example: group 7 has rows with realincome 30000 and realoutput 20000. qty
                    // becomes 50000, and all rows listed in groupIDs get print_page 50000.
                    dataGridView1.Rows[m].Cells["print_page"].Value = qty;
                    for (int m2 = 0; m2 < groupIDs.Count; m2++)
                    {
                        dataGridView1.Rows[int.Parse(groupIDs[m2].ToString())].Cells["print_page"].Value = qty;
                    }
                }
            }

            qty = 0;
            groupIndex = 0;
            labelStatus.Text = "계좌 전표 분석중";
            this.labelStatus.Refresh();
            await Task.Delay(100);
            int found_money_int = 0;
            // First matching pass. It only handles rows whose groupindex is shared by no other row
            // in the scanned range.
            for (int m = 0; m < cnt; m++)
            {
                // total_1 <= 0 means the row has no bank index yet. The notedate null check guards
                // the ToString comparisons below.
                if (double.Parse(dataGridView1.Rows[m].Cells["total_1"].Value.ToString()) <= 0 && !unfoundGroupIDX.Contains(groupIndex.ToString()))
                {
                    if (dataGridView1.Rows[m].Cells["notedate"].Value != null)
                    {
                        qty = 0;
                        if (dataGridView1.Rows[m].Cells["datatype"].Value.ToString() == "1")
                        {
                            qty += double.Parse(dataGridView1.Rows[m].Cells["realincome"].Value.ToString());
                        }
                        else
                        {
                            qty += double.Parse(dataGridView1.Rows[m].Cells["realoutput"].Value.ToString());
                        }
                        found_money_int = 0;
                        // Counts the rows sharing row m's groupindex. The scan starts at row 1, so
                        // row 0 is never counted here.
                        for (int m3 = 1; m3 < cnt; m3++)
                        {
                            if (double.Parse(dataGridView1.Rows[m3].Cells["groupindex"].Value.ToString()) == double.Parse(dataGridView1.Rows[m].Cells["groupindex"].Value.ToString()))
                            {
                                found_money_int++;
                            }
                        }
                        if (found_money_int == 1)
                        {
                            bfound = false;
                            found_index = -1;

                            for (int m2 = 0; m2 < bankDATE.Count; m2++)
                            {
                                if (bankDATE[m2].ToString() == dataGridView1.Rows[m].Cells["notedate"].Value.ToString())
                                {
                                    // A bank entry matches when it has the same notedate and
                                    // either its money is the negated row amount, or it has the
                                    // same money and a bankGB equal to the row's datatype.
                                    // Example: for a row amount of 50000, an entry of -50000
                                    // matches whatever its bankGB, while an entry of 50000 matches
                                    // only with the same bankGB.
                                    if ((-double.Parse(bankMONEY[m2].ToString()) == qty || (double.Parse(bankMONEY[m2].ToString()) == qty && bankGB[m2].ToString() == dataGridView1.Rows[m].Cells["datatype"].Value.ToString())))
                                    {
                                        // Only entries still not flagged "Y" can be taken. The
                                        // flag is set just before the entry is removed, and the
                                        // break ends the search at the first match.
                                        if (bankSYNC_DONE[m2].ToString() != "Y")
                                        {
                                            for (int m3 = 0; m3 < cnt; m3++)
                                            {
                                                if (double.Parse(dataGridView1.Rows[m].Cells["groupindex"].Value.ToString()) == double.Parse(dataGridView1.Rows[m3].Cells["groupindex"].Value.ToString()))
                                                {
                                                    // Every row of the group, not only row m, receives
                                                    // the entry's bankIDX and bankROW values and status
                                                    // "N".
                                                    dataGridView1.Rows[m3].Cells["total_1"].Value = double.Parse(bankIDX[m2].ToString());
                                                    dataGridView1.Rows[m3].Cells["total_2"].Value = double.Parse(bankROW[m2].ToString());
                                                    dataGridView1.Rows[m3].Cells["row_status"].Value = "N";
                                                }
                                            }
                                            bankSYNC_DONE[m2] = "Y";
                                            bfound = true;
                                            found_index = m2;
                                            break;
                                        }
                                    }
                                }
                            }
                            // The removal happens after the search loop has broken out, so no
                            // index shifts while bankDATE is being iterated. All seven lists lose
                            // the same index so their entries stay aligned.
                            if (bfound)
                            {
                                bankIDX.RemoveAt(found_index);
                                bankROW.RemoveAt(found_index);
                                bankDATE.RemoveAt(found_index);
                                bankGB.RemoveAt(found_index);
                                bankMONEY.RemoveAt(found_index);
                                bankSYNC_DONE.RemoveAt(found_index);
                                bankTRANS_REMAIN.RemoveAt(found_index);
                            }
                        }
                    }
                }
            }
            // Second group pass, for groups with more than one row. It uses the same match rule as
            // before, applied to the group's total amount.
            for (int m = 0; m < cnt; m++)
            {
                groupIndex = double.Parse(dataGridView1.Rows[m].Cells["groupindex"].Value.ToString());
                // Rows already matched, and groups recorded as unfound, are skipped. Once a group
                // is matched or recorded, its other rows are passed over when the loop reaches
                // them.
                if (groupIndex != 0 && dataGridView1.Rows[m].Cells["row_status"].Value.ToString() != "N" && !unfoundGroupIDX.Contains(groupIndex.ToString()))
                {
                    qty = 0;
                    for (int m2 = 0; m2 < cnt; m2++)
                    {
                        if (double.Parse(dataGridView1.Rows[m2].Cells["groupindex"].Value.ToString()) == groupIndex)
                        {
                            if (dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() == "1")
                            {
                                qty += double.Parse(dataGridView1.Rows[m2].Cells["realincome"].Value.ToString());
                            }
                            else
                            {
                                qty += double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                            }
                        }
                    }

                    bfound = false;
                    found_index = -1;

                    // The bank search uses row m's notedate. In a group whose rows carry different
                    // notedates, this is the notedate of the first unmatched row reached.
                    for (int m2 = 0; m2 < bankDATE.Count; m2++)
                    {
                        if (bankDATE[m2].ToString() == dataGridView1.Rows[m].Cells["notedate"].Value.ToString())
                        {
                            if ((-double.Parse(bankMONEY[m2].ToString()) == qty || (double.Parse(bankMONEY[m2].ToString()) == qty && bankGB[m2].ToString() == dataGridView1.Rows[m].Cells["datatype"].Value.ToString())))
                            {
                                if (bankSYNC_DONE[m2].ToString() != "Y")
                                {
                                    for (int m3=0; m3<cnt; m3++)
                                    {
                                        if (double.Parse(dataGridView1.Rows[m].Cells["groupindex"].Value.ToString()) == double.Parse(dataGridView1.Rows[m3].Cells["groupindex"].Value.ToString()))
                                        {
                                            dataGridView1.Rows[m3].Cells["total_1"].Value = double.Parse(bankIDX[m2].ToString());
                                            dataGridView1.Rows[m3].Cells["total_2"].Value = double.Parse(bankROW[m2].ToString());
                                            dataGridView1.Rows[m3].Cells["row_status"].Value = "N";
                                        }
                                    }
                                    bankSYNC_DONE[m2] = "Y";
                                    bfound = true;
                                    found_index = m2;
                                    break;
                                }
                            }
                        }
                    }
                    // An unmatched group is recorded with its datatype, total and notedate.
                    // Because unfoundGroupIDX is checked in the condition above, the group is
                    // searched only once.
                    if (!bfound)
                    {
                        unfoundGroupIDX.Add(groupIndex.ToString());
                        unfoundGroupGB.Add(dataGridView1.Rows[m].Cells["datatype"].Value.ToString());
                        unfoundGroupMoney.Add(qty.ToString());
                        unfoundGroupDATE.Add(dataGridView1.Rows[m].Cells["notedate"].Value.ToString());
                    }
                    else
                    {
                        bankIDX.RemoveAt(found_index);
                        bankROW.RemoveAt(found_index);
                        bankDATE.RemoveAt(found_index);
                        bankGB.RemoveAt(found_index);
                        bankMONEY.RemoveAt(found_index);
                        bankSYNC_DONE.RemoveAt(found_index);
                        bankTRANS_REMAIN.RemoveAt(found_index);
                    }
                }
            }
            double qty2 = 0;
            string found_date = "";
            // Same-notedate outflow pass. Starting from each outflow row, it adds later unmatched
            // outflows of the same notedate in grid order until the running sum equals one bank
            // entry.
            for (int m = 0; m < cnt; m++)
            {
                // Only notedates exactly 8 characters long and not ending in "00" take part in
                // this pass and the notedate-based passes after it.
                if (dataGridView1.Rows[m].Cells["notedate"].Value != null && dataGridView1.Rows[m].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m].Cells["notedate"].Value.ToString().EndsWith("00") )
                {
                    if (dataGridView1.Rows[m].Cells["datatype"].Value.ToString() != "1")
                    {
                        found_date = dataGridView1.Rows[m].Cells["notedate"].Value.ToString();
                        qty2 = 0;
                        bfound = false;
                        found_index = -1;
                        groupIDs.Clear();
                        for (int m2 = 0; m2 < cnt; m2++)
                        {
                            // m2 >= m limits the sum to row m and the rows after it, so each
                            // starting row produces a different run of totals.
                            if (m2 >= m && dataGridView1.Rows[m2].Cells["notedate"].Value != null && dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().EndsWith("00") && dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() != "1" && found_date == dataGridView1.Rows[m2].Cells["notedate"].Value.ToString() && dataGridView1.Rows[m2].Cells["row_status"].Value.ToString() != "N")
                            {
                                qty2 += double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                                groupIDs.Add(m2.ToString());
                                for (int m3 = 0; m3 < bankMONEY.Count; m3++)
                                {
                                    // The test runs after every addition. Example: outflows 10000,
                                    // 20000 and 5000 on one notedate against an entry of 30000
                                    // match after the second row, so only the first two rows are
                                    // marked. int.Parse requires bankMONEY to hold whole-number
                                    // text.
                                    if (bankDATE[m3].ToString() == found_date && int.Parse(bankMONEY[m3].ToString()) == qty2)
                                    {
                                        for (int m4 = 0; m4 < groupIDs.Count; m4++)
                                        {
                                            int m5 = int.Parse(groupIDs[m4].ToString());
                                            dataGridView1.Rows[m5].Cells["total_1"].Value = double.Parse(bankIDX[m3].ToString());
                                            dataGridView1.Rows[m5].Cells["total_2"].Value = double.Parse(bankROW[m3].ToString());
                                            dataGridView1.Rows[m5].Cells["row_status"].Value = "N";
                                        }
                                        bfound = true;
                                        found_index = m3;
                                        // Setting m2 to cnt and breaking leaves the bank loop. The
                                        // bfound block below then breaks the m2 loop, so each
                                        // starting row consumes at most one bank entry.
                                        m2 = cnt;
                                        break;
                                    }
                                }
                                if (bfound)
                                {
                                    bankIDX.RemoveAt(found_index);
                                    bankROW.RemoveAt(found_index);
                                    bankDATE.RemoveAt(found_index);
                                    bankGB.RemoveAt(found_index);
                                    bankMONEY.RemoveAt(found_index);
                                    bankSYNC_DONE.RemoveAt(found_index);
                                    bankTRANS_REMAIN.RemoveAt(found_index);
                                    m2 = cnt;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            qty2 = 0;
            found_date = "";
            // Net pass. It works like the outflow pass but includes income rows, adding realincome
            // and subtracting realoutput, so the running figure can be compared with a net bank
            // amount.
            for (int m = 0; m < cnt; m++)
            {
                if (dataGridView1.Rows[m].Cells["notedate"].Value != null && dataGridView1.Rows[m].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m].Cells["notedate"].Value.ToString().EndsWith("00"))
                {
                    found_date = dataGridView1.Rows[m].Cells["notedate"].Value.ToString();
                    qty2 = 0;
                    bfound = false;
                    found_index = -1;
                    groupIDs.Clear();
                    for (int m2 = 0; m2 < cnt; m2++)
                    {
                        if (m2 >= m && dataGridView1.Rows[m2].Cells["notedate"].Value != null && dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().EndsWith("00") && found_date == dataGridView1.Rows[m2].Cells["notedate"].Value.ToString() && dataGridView1.Rows[m2].Cells["row_status"].Value.ToString() != "N")
                        {
                            if (dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() == "1")
                            {
                                qty2 += double.Parse(dataGridView1.Rows[m2].Cells["realincome"].Value.ToString());
                            }
                            else
                            {
                                // Example: an income of 100000 followed by an outflow of 3000 on
                                // one notedate gives 97000, which matches an entry of 97000 after
                                // the second row.
                                qty2 -= double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                            }
                            groupIDs.Add(m2.ToString());
                            for (int m3 = 0; m3 < bankMONEY.Count; m3++)
                            {
                                if (bankDATE[m3].ToString() == found_date && int.Parse(bankMONEY[m3].ToString()) == qty2)
                                {
                                    for (int m4 = 0; m4 < groupIDs.Count; m4++)
                                    {
                                        int m5 = int.Parse(groupIDs[m4].ToString());
                                        dataGridView1.Rows[m5].Cells["total_1"].Value = double.Parse(bankIDX[m3].ToString());
                                        dataGridView1.Rows[m5].Cells["total_2"].Value = double.Parse(bankROW[m3].ToString());
                                        dataGridView1.Rows[m5].Cells["row_status"].Value = "N";
                                    }
                                    bfound = true;
                                    found_index = m3;
                                    m2 = cnt;
                                    break;
                                }
                            }
                            if (bfound)
                            {
                                bankIDX.RemoveAt(found_index);
                                bankROW.RemoveAt(found_index);
                                bankDATE.RemoveAt(found_index);
                                bankGB.RemoveAt(found_index);
                                bankMONEY.RemoveAt(found_index);
                                bankSYNC_DONE.RemoveAt(found_index);
                                bankTRANS_REMAIN.RemoveAt(found_index);
                                m2 = cnt;
                                break;
                            }
                        }
                    }
                }
            }

            double co_sungsil = 0;
            int rowposition = 0;
            string found_notedate = "";
            // Merges unmatched fee rows of one notedate into a single row and moves it to the
            // first unmatched row of that notedate.
            for (int m = 0; m < cnt; m++)
            {
                if (m >= 1 && dataGridView1.Rows[m].Cells["notedate"].Value != null && dataGridView1.Rows[m].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m].Cells["notedate"].Value.ToString().EndsWith("00")
                        && dataGridView1.Rows[m].Cells["row_status"].Value.ToString() != "N")
                {
                    // rowposition follows the first unmatched row of each new notedate run in grid
                    // order, starting at row 1. This is where a merged fee row is moved.
                    if (dataGridView1.Rows[m].Cells["notedate"].Value.ToString()!=found_notedate)
                    {
                        rowposition = m;
                        found_notedate = dataGridView1.Rows[m].Cells["notedate"].Value.ToString();
                    }

                    // A fee row has datatype "2", scode "211" and a memo containing 필요경비수수료 once
                    // spaces are removed.
                    if (dataGridView1.Rows[m].Cells["datatype"].Value.ToString()=="2" && dataGridView1.Rows[m].Cells["scode"].Value.ToString() == "211" && dataGridView1.Rows[m].Cells["notememo"].Value.ToString().Replace(" ","").IndexOf("필요경비수수료") > -1)
                    {
                        found_date = dataGridView1.Rows[m].Cells["notedate"].Value.ToString();
                        co_sungsil = 0;
                        ArrayList found_index2 = new ArrayList();
                        for (int m2=0; m2<cnt; m2++)
                        {
                            // Collects every unmatched non-income scode "211" row from the top of
                            // the grid, with or without the memo keyword.
                            if (dataGridView1.Rows[m2].Cells["notedate"].Value != null && dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().EndsWith("00")
                                && double.Parse(dataGridView1.Rows[m2].Cells["total_1"].Value.ToString()) <= 0 && dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() != "1"
                                && dataGridView1.Rows[m2].Cells["scode"].Value.ToString() == "211" && dataGridView1.Rows[m2].Cells["row_status"].Value.ToString() != "N")
                            {
                                // The scan stops at the first qualifying row with another
                                // notedate. If such a row comes before those of found_date,
                                // nothing is collected for this fee row.
                                if (found_date!= dataGridView1.Rows[m2].Cells["notedate"].Value.ToString())
                                {
                                    break;
                                }
                                else
                                {
                                    found_index2.Add(m2.ToString());
                                    co_sungsil += double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                                }
                            }
                        }
                        // The first collected row takes the summed realoutput and the memo
                        // keyword. Example: fee rows of 1200 and 800 become one row of 2000.
                        if (found_index2.Count > 1)
                        {
                            dataGridView1.Rows[int.Parse(found_index2[0].ToString())].Cells["realoutput"].Value = co_sungsil;
                            dataGridView1.Rows[int.Parse(found_index2[0].ToString())].Cells["notememo"].Value = "필요경비수수료";
                            // Removing from the highest index down keeps the indexes still stored
                            // in found_index2 valid. cnt is lowered once per removed row.
                            for (int m2=found_index2.Count-1; m2>0; m2--)
                            {
                                dataGridView1.Rows.RemoveAt(int.Parse(found_index2[m2].ToString()));
                                cnt--;
                            }
                        }
                        if (found_index2.Count >= 1)
                        {
                            // InsertCopy adds a row shaped like the source at rowposition, and
                            // copyRowCells copies its values. When rowposition is at or before the
                            // source, the source shifts to index + 1, so that is where the values
                            // are read from and where the old row is removed.
                            dataGridView1.Rows.InsertCopy(int.Parse(found_index2[0].ToString()), rowposition);
                            copyRowCells(int.Parse(found_index2[0].ToString())+1, rowposition);
                            dataGridView1.Rows.RemoveAt(int.Parse(found_index2[0].ToString())+1);
                        }
                    }
                }
            }
            // Fee-split pass with a card-company tag lookahead. found_company holds the four memo
            // tags that are checked.
            qty = 0; found_date = "";
            double total_shapf = 0; int total_shapf_index = 0; string kor_bank_name = "";
            ArrayList found_company = new ArrayList();
            found_company.Add("_BC");
            found_company.Add("_삼성");
            found_company.Add("_KB");
            found_company.Add("_신한");
            for (int m = 0; m < cnt; m++)
            {
                if (dataGridView1.Rows[m].Cells["notedate"].Value != null && dataGridView1.Rows[m].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m].Cells["notedate"].Value.ToString().EndsWith("00"))
                {
                    found_date = dataGridView1.Rows[m].Cells["notedate"].Value.ToString();
                    qty = 0;
                    bfound = false;
                    found_index = -1;
                    groupIDs.Clear();
                    total_shapf = 0;
                    total_shapf_index = 0; kor_bank_name = "";
                    for (int m2 = 0; m2 < cnt; m2++)
                    {
                        if (m2 >= m && dataGridView1.Rows[m2].Cells["notedate"].Value != null && dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().EndsWith("00") && found_date == dataGridView1.Rows[m2].Cells["notedate"].Value.ToString() && dataGridView1.Rows[m2].Cells["row_status"].Value.ToString() != "N")
                        {
                            // The fee row is not added to the running net. Its amount and index
                            // are kept so that part of it can be split off later.
                            if (dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() == "2" && dataGridView1.Rows[m2].Cells["scode"].Value.ToString() == "211" && dataGridView1.Rows[m2].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1)
                            {
                                total_shapf = double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                                total_shapf_index = m2;
                            }
                            else
                            {
                                if (dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() == "1")
                                {
                                    qty += double.Parse(dataGridView1.Rows[m2].Cells["realincome"].Value.ToString());
                                }
                                else
                                {
                                    qty -= double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                                }
                                groupIDs.Add(m2.ToString());
                                // The first non-fee row whose memo contains one of the tags fixes
                                // kor_bank_name for this starting row.
                                if (kor_bank_name=="")
                                {
                                    for (int i = 0; i<found_company.Count; i++)
                                    {
                                        // IndexOf > 1 accepts a tag only when it starts at index 2
                                        // or later in the memo.
                                        if (dataGridView1.Rows[m2].Cells["notememo"].Value.ToString().IndexOf(found_company[i].ToString()) > 1)
                                        {
                                            kor_bank_name = found_company[i].ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            // A split is tried only when a fee amount is known and the running net
                            // exceeds 1000.
                            if (total_shapf>0 && qty > 1000)
                            {
                                // Accumulation goes on while the next row shares the same tag and
                                // notedate, so the split is not tried on a partial sum. When
                                // kor_bank_name is empty, IndexOf returns 0, and the lookahead
                                // never continues.
                                if (m2 < dataGridView1.RowCount - 1 && !dataGridView1.Rows[m2 + 1].IsNewRow)
                                {
                                    if (dataGridView1.Rows[m2 + 1].Cells["notememo"].Value.ToString().IndexOf(kor_bank_name) > 1)
                                    {
                                        if (dataGridView1.Rows[m2 + 1].Cells["notedate"].Value.ToString() == found_date)
                                        {
                                            continue;
                                        }
                                    }
                                }
                                for (int m3 = 0; m3 < bankMONEY.Count; m3++)
                                {
                                    // The entry must be smaller than the net by no more than the
                                    // fee amount. The difference is treated as the part of the fee
                                    // inside this bank amount.
                                    if (bankDATE[m3].ToString() == found_date && qty > int.Parse(bankMONEY[m3].ToString()) && (qty - int.Parse(bankMONEY[m3].ToString())) <= total_shapf)
                                    {
                                        double hakgongdan_filter = qty - int.Parse(bankMONEY[m3].ToString());
                                        double hakgongdan_filter2 = total_shapf - hakgongdan_filter;
                                        // Example: net 100000, fee 5000 and entry 97000 give a
                                        // difference of 3000 and a remainder of 2000. The fee row
                                        // is set to 3000 and a copy inserted at m2+1 holds 2000.
                                        // The fee row was seen at an index no later than m2, so
                                        // the insertion does not move it.
                                        if (hakgongdan_filter2 > 0)
                                        {
                                            dataGridView1.Rows.InsertCopy(total_shapf_index, m2 + 1);
                                            copyRowCells(total_shapf_index, m2 + 1);
                                            dataGridView1.Rows[total_shapf_index].Cells["realoutput"].Value = hakgongdan_filter;
                                            dataGridView1.Rows[m2 + 1].Cells["realoutput"].Value = hakgongdan_filter2;
                                        }
                                        // After subtracting the difference, qty equals the bank
                                        // amount, so the exact-match loop below succeeds with the
                                        // fee row included in groupIDs.
                                        qty -= hakgongdan_filter;
                                        total_shapf = hakgongdan_filter2;
                                        groupIDs.Add(total_shapf_index.ToString());
                                        break;
                                    }
                                }
                            }
                            // Exact match of the running net against an entry with the same
                            // notedate. All collected rows get the entry's values and status "N".
                            for (int m3 = 0; m3 < bankMONEY.Count; m3++)
                            {
                                if (bankDATE[m3].ToString() == found_date && int.Parse(bankMONEY[m3].ToString()) == qty)
                                {
                                    for (int m4 = 0; m4 < groupIDs.Count; m4++)
                                    {
                                        int m5 = int.Parse(groupIDs[m4].ToString());
                                        dataGridView1.Rows[m5].Cells["total_1"].Value = double.Parse(bankIDX[m3].ToString());
                                        dataGridView1.Rows[m5].Cells["total_2"].Value = double.Parse(bankROW[m3].ToString());
                                        // In this pass and the next one, print_page is also set to
                                        // the matched bank amount.
                                        dataGridView1.Rows[m5].Cells["print_page"].Value = double.Parse(bankMONEY[m3].ToString());
                                        dataGridView1.Rows[m5].Cells["row_status"].Value = "N";
                                    }
                                    bfound = true;
                                    found_index = m3;
                                    m2 = cnt;
                                    qty = 0;
                                    break;
                                }
                            }
                            if (bfound)
                            {
                                bankIDX.RemoveAt(found_index);
                                bankROW.RemoveAt(found_index);
                                bankDATE.RemoveAt(found_index);
                                bankGB.RemoveAt(found_index);
                                bankMONEY.RemoveAt(found_index);
                                bankSYNC_DONE.RemoveAt(found_index);
                                bankTRANS_REMAIN.RemoveAt(found_index);
                                m2 = cnt;
                                qty = 0;
                                break;
                            }
                        }
                    }
                }
            }
            qty = 0; found_date = "";
            total_shapf = 0; total_shapf_index = 0;
            // Repeats the fee-split pass without the tag lookahead, for rows the previous pass
            // left unmatched.
            for (int m = 0; m < cnt; m++)
            {
                if (dataGridView1.Rows[m].Cells["notedate"].Value != null && dataGridView1.Rows[m].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m].Cells["notedate"].Value.ToString().EndsWith("00"))
                {
                    found_date = dataGridView1.Rows[m].Cells["notedate"].Value.ToString();
                    qty = 0;
                    bfound = false;
                    found_index = -1;
                    groupIDs.Clear();
                    total_shapf = 0;
                    total_shapf_index = 0;
                    for (int m2 = 0; m2 < cnt; m2++)
                    {
                        if (m2 >= m && dataGridView1.Rows[m2].Cells["notedate"].Value != null && dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().EndsWith("00") && found_date == dataGridView1.Rows[m2].Cells["notedate"].Value.ToString() && dataGridView1.Rows[m2].Cells["row_status"].Value.ToString() != "N")
                        {
                            if (dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() == "2" && dataGridView1.Rows[m2].Cells["scode"].Value.ToString() == "211" && dataGridView1.Rows[m2].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1)
                            {
                                total_shapf = double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                                total_shapf_index = m2;
                            }
                            else
                            {
                                if (dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() == "1")
                                {
                                    qty += double.Parse(dataGridView1.Rows[m2].Cells["realincome"].Value.ToString());
                                }
                                else
                                {
                                    qty -= double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                                }
                                groupIDs.Add(m2.ToString());
                            }
                            if (total_shapf > 0 && qty > 1000)
                            {
                                for (int m3 = 0; m3 < bankMONEY.Count; m3++)
                                {
                                    if (bankDATE[m3].ToString() == found_date && qty > int.Parse(bankMONEY[m3].ToString()) && (qty - int.Parse(bankMONEY[m3].ToString())) <= total_shapf)
                                    {
                                        double hakgongdan_filter = qty - int.Parse(bankMONEY[m3].ToString());
                                        double hakgongdan_filter2 = total_shapf - hakgongdan_filter;

                                        if (hakgongdan_filter2 > 0)
                                        {
                                            dataGridView1.Rows.InsertCopy(total_shapf_index, m2 + 1);
                                            copyRowCells(total_shapf_index, m2 + 1);
                                            dataGridView1.Rows[total_shapf_index].Cells["realoutput"].Value = hakgongdan_filter;
                                            dataGridView1.Rows[m2 + 1].Cells["realoutput"].Value = hakgongdan_filter2;
                                        }
                                        qty -= hakgongdan_filter;
                                        total_shapf = hakgongdan_filter2;
                                        groupIDs.Add(total_shapf_index.ToString());
                                        break;
                                    }
                                }
                            }
                            for (int m3 = 0; m3 < bankMONEY.Count; m3++)
                            {
                                if (bankDATE[m3].ToString() == found_date && int.Parse(bankMONEY[m3].ToString()) == qty)
                                {
                                    for (int m4 = 0; m4 < groupIDs.Count; m4++)
                                    {
                                        int m5 = int.Parse(groupIDs[m4].ToString());
                                        dataGridView1.Rows[m5].Cells["total_1"].Value = double.Parse(bankIDX[m3].ToString());
                                        dataGridView1.Rows[m5].Cells["total_2"].Value = double.Parse(bankROW[m3].ToString());
                                        dataGridView1.Rows[m5].Cells["row_status"].Value = "N";
                                        dataGridView1.Rows[m5].Cells["print_page"].Value = double.Parse(bankMONEY[m3].ToString());
                                    }
                                    bfound = true;
                                    found_index = m3;
                                    m2 = cnt;
                                    qty = 0;
                                    break;
                                }
                            }
                            if (bfound)
                            {
                                bankIDX.RemoveAt(found_index);
                                bankROW.RemoveAt(found_index);
                                bankDATE.RemoveAt(found_index);
                                bankGB.RemoveAt(found_index);
                                bankMONEY.RemoveAt(found_index);
                                bankSYNC_DONE.RemoveAt(found_index);
                                bankTRANS_REMAIN.RemoveAt(found_index);
                                m2 = cnt;
                                qty = 0;
                                break;
                            }
                        }
                    }
                }
            }
            qty = 0; found_date = "";
            total_shapf = 0; total_shapf_index = 0;
            // Gathers every fee row still unmatched into one total. The first one found is kept
            // and the rest are deleted.
            for (int m = 0; m < cnt; m++)
            {
                if (dataGridView1.Rows[m].Cells["notedate"].Value != null && dataGridView1.Rows[m].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m].Cells["notedate"].Value.ToString().EndsWith("00")
                    && double.Parse(dataGridView1.Rows[m].Cells["total_1"].Value.ToString()) <= 0 && dataGridView1.Rows[m].Cells["row_status"].Value.ToString() != "N"
                    && dataGridView1.Rows[m].Cells["datatype"].Value.ToString() == "2" && dataGridView1.Rows[m].Cells["scode"].Value.ToString() == "211" && dataGridView1.Rows[m].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1)
                {
                    total_shapf += double.Parse(dataGridView1.Rows[m].Cells["realoutput"].Value.ToString());
                    // An index of 0 counts as "no fee row kept yet", so row 0 cannot serve as the
                    // kept row.
                    if (total_shapf_index == 0)
                    {
                        total_shapf_index = m;
                    } else
                    {
                        dataGridView1.Rows.RemoveAt(m);
                        // Stepping m back after RemoveAt rechecks the row that has moved into this
                        // index. cnt is lowered to match.
                        m--;
                        cnt--;
                    }
                }
            }
            if (total_shapf_index>0)
            {
                // The merged fee row is moved to position cnt by copy-then-remove.
                // total_shapf_index is then set to cnt - 1, where the row lands, and the memo is set
                // to its spaced form.
                dataGridView1.Rows.InsertCopy(total_shapf_index, cnt);
                copyRowCells(total_shapf_index, cnt);
                dataGridView1.Rows.RemoveAt(total_shapf_index);
                total_shapf_index = cnt - 1;
                dataGridView1.Rows[total_shapf_index].Cells["notememo"].Value = "필요경비 수수료";
            }
            //하나의 전표가 여러개 처리된 경우.SHAPF...
            for (int m = 0; m < cnt; m++)
            {
                if (dataGridView1.Rows[m].Cells["notedate"].Value != null && dataGridView1.Rows[m].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m].Cells["notedate"].Value.ToString().EndsWith("00")
                    && double.Parse(dataGridView1.Rows[m].Cells["total_1"].Value.ToString()) <= 0 && dataGridView1.Rows[m].Cells["row_status"].Value.ToString() != "N")
                {
                    found_date = dataGridView1.Rows[m].Cells["notedate"].Value.ToString();
                    qty = 0;
                    bfound = false;
                    found_index = -1;
                    groupIDs.Clear();
                    for (int m2 = 0; m2 < cnt; m2++)
                    {
                        if (m2 >= m && dataGridView1.Rows[m2].Cells["notedate"].Value != null && dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().Length == 8 && !dataGridView1.Rows[m2].Cells["notedate"].Value.ToString().EndsWith("00") && found_date == dataGridView1.Rows[m2].Cells["notedate"].Value.ToString() && dataGridView1.Rows[m2].Cells["row_status"].Value.ToString() != "N")
                        {
                            if (dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() == "1")
                            {
                                qty += double.Parse(dataGridView1.Rows[m2].Cells["realincome"].Value.ToString());
                            }
                            else
                            {
                                qty -= double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                            }
                            groupIDs.Add(m2.ToString());
                            if (total_shapf > 0 && qty > 1000)
                            {
                                for (int m3 = 0; m3 < bankMONEY.Count; m3++)
                                {
                                    if (bankDATE[m3].ToString() == found_date && qty > int.Parse(bankMONEY[m3].ToString()) && (qty - int.Parse(bankMONEY[m3].ToString())) <= total_shapf)
                                    {
                                        double hakgongdan_filter = qty - int.Parse(bankMONEY[m3].ToString());
                                        double hakgongdan_filter2 = total_shapf - hakgongdan_filter;
                                        // The inserted row lands at m2+1. When the fee row lies at
                                        // or after that position, it moves down one, and
                                        // total_shapf_index++ follows it.
                                        int insert_row = m2 + 1;
                                        if (hakgongdan_filter2 > 0)
                                        {
                                            dataGridView1.Rows.InsertCopy(total_shapf_index, m2 + 1);
                                            total_shapf_index++;
                                            // The copy keeps the difference and takes the notedate
                                            // and notedateshort of row m2 so it joins this run.
                                            // The fee row keeps the remainder. Example: net 60000,
                                            // fee 4000, entry 58500 give 1500 in the copy and 2500
                                            // left in the fee row.
                                            copyRowCells(total_shapf_index, insert_row);
                                            dataGridView1.Rows[insert_row].Cells["realoutput"].Value = hakgongdan_filter;
                                            dataGridView1.Rows[total_shapf_index].Cells["realoutput"].Value = hakgongdan_filter2;
                                            dataGridView1.Rows[insert_row].Cells["notedate"].Value = dataGridView1.Rows[insert_row - 1].Cells["notedate"].Value.ToString();
                                            dataGridView1.Rows[insert_row].Cells["notedateshort"].Value = dataGridView1.Rows[insert_row - 1].Cells["notedateshort"].Value.ToString();
                                            groupIDs.Add(insert_row.ToString());
                                        }
                                        else
                                        {
                                            // A remainder of 0 or below means the difference used
                                            // up the whole fee. The fee row itself then takes row
                                            // m2's notedate and the difference, and joins the
                                            // matched rows.
                                            dataGridView1.Rows[total_shapf_index].Cells["notedate"].Value = dataGridView1.Rows[m2].Cells["notedate"].Value.ToString();
                                            dataGridView1.Rows[total_shapf_index].Cells["notedateshort"].Value = dataGridView1.Rows[m2].Cells["notedateshort"].Value.ToString();
                                            dataGridView1.Rows[total_shapf_index].Cells["realoutput"].Value = hakgongdan_filter;
                                            groupIDs.Add(total_shapf_index.ToString());
                                        }
                                        qty -= hakgongdan_filter;
                                        total_shapf = hakgongdan_filter2;
                                        break;
                                    }
                                }
                            }
                            for (int m3 = 0; m3 < bankMONEY.Count; m3++)
                            {
                                if (bankDATE[m3].ToString() == found_date && int.Parse(bankMONEY[m3].ToString()) == qty)
                                {
                                    for (int m4 = 0; m4 < groupIDs.Count; m4++)
                                    {
                                        int m5 = int.Parse(groupIDs[m4].ToString());
                                        dataGridView1.Rows[m5].Cells["total_1"].Value = double.Parse(bankIDX[m3].ToString());
                                        dataGridView1.Rows[m5].Cells["total_2"].Value = double.Parse(bankROW[m3].ToString());
                                        dataGridView1.Rows[m5].Cells["row_status"].Value = "N";
                                    }
                                    bfound = true;
                                    found_index = m3;
                                    m2 = cnt;
                                    qty = 0;
                                    break;
                                }
                            }
                            if (bfound)
                            {
                                bankIDX.RemoveAt(found_index);
                                bankROW.RemoveAt(found_index);
                                bankDATE.RemoveAt(found_index);
                                bankGB.RemoveAt(found_index);
                                bankMONEY.RemoveAt(found_index);
                                bankSYNC_DONE.RemoveAt(found_index);
                                bankTRANS_REMAIN.RemoveAt(found_index);
                                m2 = cnt;
                                qty = 0;
                                break;
                            }
                        }
                    }
                }
            }

            // For unmatched rows from index 1 that have an 8-character notedate, collects the
            // notedate's last two characters and the row's memo. Convert.ToString turns a null
            // notedate into an empty string, which fails the length check.
            ArrayList unfoundChannel = new ArrayList();
            ArrayList unfoundChannelMemo = new ArrayList();
            string found_memo = "";
            for (int m = 0; m < cnt; m++)
            {
                if (dataGridView1.Rows[m].Cells["row_status"].Value.ToString() == "D" && m >= 1)
                {
                    found_memo = Convert.ToString(dataGridView1.Rows[m].Cells["notedate"].Value);
                    if (found_memo.Length == 8)
                    {
                        unfoundChannel.Add(found_memo.Substring(6, 2));
                        unfoundChannelMemo.Add(dataGridView1.Rows[m].Cells["notememo"].Value.ToString());
                    }
                }
            }
            // Writes into print_page the absolute net of each set of rows that share a total_1
            // value, starting from row 2. Rows still at total_1 0 all fall into one shared set.
            for (int m = 1; m < cnt; m++)
            {
                if (m >= 2 && double.Parse(dataGridView1.Rows[m].Cells["status"].Value.ToString()) != 10000)
                {
                    double sangyeo = 0;
                    for (int m2 = m; m2 < cnt; m2++)
                    {
                        // Only rows from m onward without status 10000 are summed. Income adds and
                        // outflow subtracts, so example rows of 100000 income and 3000 outflow
                        // give 97000.
                        if (double.Parse(dataGridView1.Rows[m2].Cells["status"].Value.ToString()) != 10000 && double.Parse(dataGridView1.Rows[m].Cells["total_1"].Value.ToString()) == double.Parse(dataGridView1.Rows[m2].Cells["total_1"].Value.ToString()))
                        {
                            if (dataGridView1.Rows[m2].Cells["datatype"].Value.ToString() == "1")
                            {
                                sangyeo += double.Parse(dataGridView1.Rows[m2].Cells["realincome"].Value.ToString());
                            }
                            else
                            {
                                sangyeo -= double.Parse(dataGridView1.Rows[m2].Cells["realoutput"].Value.ToString());
                            }
                        }
                    }
                    // A negative net is stored as its magnitude: -5000 becomes 5000.
                    if (sangyeo < 0)
                    {
                        sangyeo = 0 - sangyeo;
                    }
                    for (int m2 = m; m2 < cnt; m2++)
                    {
                        if (double.Parse(dataGridView1.Rows[m2].Cells["status"].Value.ToString()) != 10000 && double.Parse(dataGridView1.Rows[m].Cells["total_1"].Value.ToString()) == double.Parse(dataGridView1.Rows[m2].Cells["total_1"].Value.ToString()))
                        {
                            dataGridView1.Rows[m2].Cells["print_page"].Value = sangyeo;
                            // Status 10000 marks the set as done, so later rows of the same set
                            // skip both the outer test and these inner loops.
                            dataGridView1.Rows[m2].Cells["status"].Value = 10000;
                        }
                    }
                }
            }
            // Any row from index 1 still marked "D" raises sendBankWithSomeDirect. This method
            // only ever sets the flag to true.
            for (int m = 0; m < cnt; m++)
            {
                if (m >= 1 && dataGridView1.Rows[m].Cells["row_status"].Value.ToString() == "D")
                {
                    sendBankWithSomeDirect = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Copies every column's Value from row "from" to row "to" by column position. Both indexes
        /// must be valid rows, and the values are assigned as they are, so reference-type values
        /// end up shared.
        /// </summary>
        private void copyRowCells(int from, int to)
        {
            for (int c = 0; c < dataGridView1.ColumnCount; c++)
            {
                dataGridView1.Rows[to].Cells[c].Value = dataGridView1.Rows[from].Cells[c].Value;
            }
        }
    }
}
