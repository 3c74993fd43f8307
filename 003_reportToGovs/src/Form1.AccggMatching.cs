/*
 * Reconciles the transaction records in accggDlngDataArr with the rows of dataGridView1. Each
 * record it pairs receives the account serial number, name, direction, memo, flags and settlement
 * code of its row, and reversals and splits also receive a partial amount. All state lives in form
 * fields: the records, the parallel result list accggDlngDataMatchResult, each row's row_status
 * cell and the sendBankWithSomeDirect flag. The grid and record list, accggEstimateJsonData and
 * i_accountYear are read as they stand when the method runs. A row is usable only if its scode and
 * sdcode, passed through adjustAccggCode, name an entry of accggEstimateJsonData for the row's
 * direction. Records are only ever inserted, never removed, and the closing loops turn rows still
 * free and records still unmatched into the leftover flag and the "5" marks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace reportToGovs
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Matches every fetched transaction in accggDlngDataArr to at most one unconsumed grid
        /// row, or splits it across several rows. Each transaction tries up to eight passes in
        /// order, and the first one that succeeds stops the rest: (1) same direction, same amount,
        /// memo contained; (2) reversal with memo; (3) a groupindex group with keyword memo whose
        /// net sum equals the amount; (4) a consecutive run of keyword-memo rows whose net sum
        /// equals the amount; then (5) to (8) repeat the same four without any memo test. Result
        /// codes in accggDlngDataMatchResult are "1" not yet matched, "2" matched to one row, "3"
        /// first part of a split, "4" a record inserted by a split, and "5" left unmatched and
        /// flagged. Grid row_status "D" means still free and "N" means consumed.
        /// </summary>
        private async Task setBankIDX_accgg()
        {
            // The body has no await, so the whole scan runs on the calling thread before the task
            // completes. Refresh paints the status text now, because the message loop gets no
            // chance until the scan ends.
            labelStatus.Text = "계좌전표 분석";
            labelStatus.Refresh();

            // The last grid row (RowCount - 1) is outside every scan because all loops stop before
            // lastrow.
            int lastrow = dataGridView1.RowCount - 1;            
            // Holds the index of the last record written for the current transaction. Each split
            // row advances it by one before inserting, so a transaction's split records stay
            // contiguous right after it.
            int insertIndex = 0;

            
            // Marks rows 1 up to lastrow - 1 as free. Row 0 keeps whatever status it already has,
            // and only the passes that start at j = 0 look at it.
            for (int i = 1; i < lastrow; i++)
            {
                // "D" marks a row as not yet used by any transaction.
                dataGridView1.Rows[i].Cells["row_status"].Value = "D";
            }

            // With no transactions the rows stay "D", and sendBankWithSomeDirect is left as it was
            // because the summary below is skipped.
            if (accggDlngDataArr.Count == 0) return;

            // One result slot per transaction, all starting as "1". This list must stay the same
            // length as accggDlngDataArr, with the same order.
            accggDlngDataMatchResult.Clear();
            for (int j = 0; j < accggDlngDataArr.Count; j++)
                accggDlngDataMatchResult.Add("1");

            // Count is read again on every iteration because splits insert records into the list
            // during the loop.
            for (int i = 0; i < accggDlngDataArr.Count; i++)
            {
                // Records inserted by a split of an earlier transaction sit after it in the list
                // and carry "4". They already hold their row's data, so they are skipped here
                // rather than matched again as transactions of their own.
                if (accggDlngDataMatchResult[i] == "4") continue;  
                // insertIndex restarts at this transaction, so its split records are inserted
                // right after it.
                insertIndex = i;

                // Scratch copy of the grid memo, which each pass writes onto the record it fills.
                string chit_memo = "";
                // bmatched gates every later pass, so a transaction is never matched twice.
                bool bmatched = false;

                // Direct pass. Rows are taken in grid order, so when several free rows share the
                // date, direction, amount and memo, the first one with a known account code wins.
                // With an empty grid lastrow is -1 and none of these scans runs.
                for (int j = 0; j < lastrow; j++)
                {
                    // Consumed rows are skipped so that each grid row is used by at most one
                    // record.
                    if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                    // Value.ToString() on a cell whose Value is null throws
                    // NullReferenceException, so every cell these scans read must hold a value in
                    // each row before lastrow.
                    string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                    // The break assumes the grid rows are ordered by notedate ascending: the first
                    // later date ends the search for this transaction. Dates are compared as whole
                    // integers, so a non-numeric notedate or ccnDlngDe throws FormatException.
                    if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                    // Earlier dates are only skipped, so a transaction dated after every grid row
                    // walks the whole grid without a break.
                    if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                    // Income rows (datatype "1") pair only with "I" transactions and output rows
                    // only with "O". A datatype other than "1" or "2" passes both tests and is
                    // compared on realoutput.
                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1" && accggDlngDataArr[i].ippSecd == "O")
                        continue;
                    
                    // A transaction whose ippSecd is neither "I" nor "O" passes both filters and
                    // is compared with whichever amount the row's datatype selects.
                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "2" && accggDlngDataArr[i].ippSecd == "I")
                        continue;

                    // Income rows compare realincome with ReceiptAmount, and every other row
                    // compares realoutput with dfryAmt.
                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                    {
                        // Amounts are compared as text with commas removed, so "1,500,000" equals
                        // "1500000", but "1500000.00" never equals "1500000".
                        if (dataGridView1.Rows[j].Cells["realincome"].Value.ToString().Replace(",", "") != accggDlngDataArr[i].ReceiptAmount.Replace(",", "")) continue;
                    }
                    else
                    {
                        // A null ReceiptAmount or dfryAmt throws on Replace; an empty one matches
                        // only a cell that is empty or holds nothing but commas.
                        if (dataGridView1.Rows[j].Cells["realoutput"].Value.ToString().Replace(",", "") != accggDlngDataArr[i].dfryAmt.Replace(",", "")) continue;
                    }

                    // The test is containment, not equality: the grid memo only has to include the
                    // transaction memo. An empty dlngMemo gives IndexOf 0 and so passes for every
                    // row; a null dlngMemo throws.
                    if (dataGridView1.Rows[j].Cells["notememo"].Value.ToString().IndexOf(accggDlngDataArr[i].dlngMemo) >= 0)
                    {
                        // accgSn staying empty is how a failed lookup is detected below, so an
                        // estimate entry whose own accgSn is empty also counts as no match.
                        string accgSn = "";
                        string accgNm = "";
                        // The row's code is rebuilt for every estimate entry even though it
                        // depends only on row j.
                        for (int k = 0; k < accggEstimateJsonData.Count; k++)
                        {
                            string kwhakmok = dataGridView1.Rows[j].Cells["scode"].Value.ToString();
                            string kwhasemok = dataGridView1.Rows[j].Cells["sdcode"].Value.ToString();
                            // The account code is scode alone when sdcode is "999", "0" or empty,
                            // and otherwise scode + "-" + sdcode. So scode "310" with sdcode "01"
                            // gives "310-01", and with sdcode "999" gives "310".
                            if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                            {
                                kwhakmok = kwhakmok + "-" + kwhasemok;
                            }
                            // Codes are passed through adjustAccggCode for the accounting year
                            // before comparison, so the estimate data is matched on the adjusted
                            // form, not the raw grid code.
                            kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);

                            // ippsecd is taken from the row, not the transaction. In this pass the
                            // two agree because of the direction filters, but in the reversal,
                            // group and run passes they differ on purpose.
                            string ippsecd = "O";
                            if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                            // The estimate entry must have the same direction as the grid row
                            // (datatype "1" gives "I", anything else "O") and the same
                            // scrnNdctAccgVal. The first such entry in accggEstimateJsonData wins.
                            if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                            {
                                accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                break;
                            }
                        }

                        // A grid row whose code has no estimate entry is never matched by any
                        // pass. The search then moves on to the next row instead of ending.
                        if (accgSn != "")
                        {
                            // These fields are overwritten with the row's values. Values left by
                            // an earlier run of this method on the same records are replaced only
                            // when the record is matched again.
                            accggDlngDataArr[i].AccountSerialNo = accgSn;
                            accggDlngDataArr[i].AccountName = accgNm;
                            // Only accgIppSecd is set here; ippSecd, the transaction's own
                            // direction that the filters read, is never changed by this method.
                            if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                            {
                                accggDlngDataArr[i].accgIppSecd = "I";
                            }
                            else
                            {
                                accggDlngDataArr[i].accgIppSecd = "O";
                            }
                            chit_memo = dataGridView1.Rows[j].Cells["notememo"].Value.ToString();
                            accggDlngDataArr[i].chitMemo = chit_memo;

                            // A nuri value other than "Y" or "N", including empty, sets sbsdAt.
                            // "Y" sets drnrSpmnAt. "N" sets neither. These flags are only ever set
                            // to "Y" here and never cleared.
                            if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "Y" && dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "N")
                                accggDlngDataArr[i].SubsidyFlag = "Y";

                            if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() == "Y")
                                accggDlngDataArr[i].DonorSampleFlag = "Y";

                            // The settlement code comes from the grid's bankby text, per matched
                            // row.
                            accggDlngDataArr[i].SettlementCode = GetAccggStlmMtcd(dataGridView1.Rows[j].Cells["bankby"].Value.ToString());

                            // Marking the row "N" at once keeps later transactions, and later
                            // passes for this one, from claiming it again.
                            accggDlngDataMatchResult[i] = "2";
                            dataGridView1.Rows[j].Cells["row_status"].Value = "N";

                            bmatched = true;
                            break;

                        }

                    }

                }

                // Reversal pass: the row direction filters are swapped, and each side is compared
                // against the other side's amount with a minus sign.
                if (bmatched == false)
                {
                    // Same date, status and code rules as the direct pass, but the direction
                    // filters below are the opposite ones.
                    for (int j = 1; j < lastrow; j++)
                    {
                        if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                        string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                        if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                        if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                        // An "I" transaction pairs here only with rows whose datatype is not "1",
                        // and an "O" transaction only with rows whose datatype is not "2".
                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1" && accggDlngDataArr[i].ippSecd == "I")
                            continue;

                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "2" && accggDlngDataArr[i].ippSecd == "O")
                            continue;

                        // Income rows are checked against "-" plus dfryAmt, and every other row
                        // against "-" plus ReceiptAmount.
                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                        {
                            // Reversal rule: the grid row runs opposite to the transaction and
                            // shows the other amount with a leading minus. For example, an "O"
                            // transaction with dfryAmt "50,000" matches an income row whose
                            // realincome reads "-50000". The text must be exactly "-" followed by
                            // the digits; "- 50000" or "(50000)" do not match.
                            if (dataGridView1.Rows[j].Cells["realincome"].Value.ToString().Replace(",", "") != "-" + accggDlngDataArr[i].dfryAmt.Replace(",", "")) continue;
                        }
                        else
                        {
                            // For an "I" transaction with ReceiptAmount "30,000", an output row
                            // must read "-30000" or "-30,000", because commas are removed on both
                            // sides.
                            if (dataGridView1.Rows[j].Cells["realoutput"].Value.ToString().Replace(",", "") != "-" + accggDlngDataArr[i].ReceiptAmount.Replace(",", "")) continue;
                        }

                        if (dataGridView1.Rows[j].Cells["notememo"].Value.ToString().IndexOf(accggDlngDataArr[i].dlngMemo) >= 0)
                        {
                            string accgSn = "";
                            string accgNm = "";

                            for (int k = 0; k < accggEstimateJsonData.Count; k++)
                            {
                                string kwhakmok = dataGridView1.Rows[j].Cells["scode"].Value.ToString();
                                string kwhasemok = dataGridView1.Rows[j].Cells["sdcode"].Value.ToString();
                                if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                {
                                    kwhakmok = kwhakmok + "-" + kwhasemok;
                                }
                                kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                string ippsecd = "O";
                                if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                {
                                    accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                    accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                    break;
                                }
                            }

                            if(accgSn != "")
                            {
                                accggDlngDataArr[i].AccountSerialNo = accgSn;
                                accggDlngDataArr[i].AccountName = accgNm;
                                if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                {
                                    accggDlngDataArr[i].accgIppSecd = "I";
                                }
                                else
                                {
                                    accggDlngDataArr[i].accgIppSecd = "O";
                                }
                                chit_memo = dataGridView1.Rows[j].Cells["notememo"].Value.ToString();
                                accggDlngDataArr[i].chitMemo = chit_memo;

                                if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "Y" && dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "N")
                                    accggDlngDataArr[i].SubsidyFlag = "Y";

                                if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() == "Y")
                                    accggDlngDataArr[i].DonorSampleFlag = "Y";

                                accggDlngDataArr[i].SettlementCode = GetAccggStlmMtcd(dataGridView1.Rows[j].Cells["bankby"].Value.ToString());

                                accggDlngDataMatchResult[i] = "2";
                                dataGridView1.Rows[j].Cells["row_status"].Value = "N";

                                // prtnAmt is the negated grid amount, so the "-50000" of a
                                // reversal is stored as 50000.
                                double dValue = 0;
                                // These parses read the raw cell text without removing commas and
                                // use the current culture. A text Double.Parse cannot read throws
                                // FormatException, which ends the whole scan with some rows
                                // already marked "N".
                                if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                {
                                    dValue = Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());

                                }
                                else
                                {
                                    // For a reversal against an output row, realoutput "-30000" is
                                    // negated below and stored as PartialAmount "30000".
                                    dValue = Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
                                }
                                dValue = dValue * (-1);
                                // double.ToString() uses the current culture and writes whole
                                // numbers without decimals, so 30000 becomes "30000".
                                accggDlngDataArr[i].PartialAmount = dValue.ToString();
                                
                                bmatched = true;
                                break;
                            }                               
                        }
                    }

                    // Group pass with memo keyword. It first collects each groupindex that has at
                    // least one free row on this date with the keyword memo and a known account
                    // code.
                    if (bmatched == false)
                    {
                        // Holds groupindex values as text, in the order they are first met in the
                        // grid.
                        List<string> groupIndex = new List<string>();
                        // The collection scan starts at row 1 and honors the same status and date
                        // rules, so groups are listed in the order their first qualifying row
                        // appears.
                        for (int j = 1; j < lastrow; j++)
                        {
                            if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                            string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                            if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                            if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;
                            // Each groupindex is collected once, so every group is summed once per
                            // transaction.
                            if (groupIndex.Contains(dataGridView1.Rows[j].Cells["groupindex"].Value.ToString()))
                                continue;

                            // Turns the transaction memo into the keyword looked for in grid
                            // memos. Memos with one of the listed prefixes, or the listed suffix,
                            // become a fixed keyword. When 사회보험 starts at index 4, only the four
                            // characters before it are kept, so "ABCD사회보험X" becomes "ABCD". Any
                            // other memo is used unchanged.
                            string dlngMemo = accggDlngDataArr[i].dlngMemo;
                            // The tests run in this order and the first hit wins, so a memo that
                            // starts with "KB" and ends with "BC" becomes "국민". StartsWith and
                            // EndsWith with a string argument compare under the current culture,
                            // and a null dlngMemo throws here.
                            if (dlngMemo.StartsWith("KB"))
                            {
                                dlngMemo = "국민";
                            }
                            else if (dlngMemo.StartsWith("SHC"))
                            {
                                dlngMemo = "신한";
                            }else if (dlngMemo.EndsWith("BC"))
                            {
                                dlngMemo = "BC";
                            }else if (dlngMemo.StartsWith("삼성"))
                            {
                                dlngMemo = "삼성";
                            }else if (dlngMemo.IndexOf("사회보험")==4)
                            {
                                // IndexOf returned 4 in this branch, so the first four characters
                                // are exactly the text before 사회보험.
                                dlngMemo = dlngMemo.Substring(0, 4);
                            }

                            // The keyword is tested against the grid memo, so a shortened keyword
                            // can match many rows of the same day.
                            if (dataGridView1.Rows[j].Cells["notememo"].Value.ToString().IndexOf(dlngMemo) >= 0)
                            {
                                string accgSn = "";
                                for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                {
                                    string kwhakmok = dataGridView1.Rows[j].Cells["scode"].Value.ToString();
                                    string kwhasemok = dataGridView1.Rows[j].Cells["sdcode"].Value.ToString();
                                    if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                    {
                                        kwhakmok = kwhakmok + "-" + kwhasemok;
                                    }
                                    kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                    string ippsecd = "O";
                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                    if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                    {
                                        accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                        string accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                        break;
                                    }
                                }                                

                                // Only accgSn decides whether the group is listed. groupindex
                                // values are compared as text, so "01" and "1" count as different
                                // groups.
                                if (accgSn != "")
                                {
                                    groupIndex.Add(dataGridView1.Rows[j].Cells["groupindex"].Value.ToString());
                                }
                            }
                        }

                        // The keyword is worked out again for each group with the same rules as
                        // above.
                        for (int p = 0; p < groupIndex.Count; p++)
                        {
                            // The net sum, the first summed row and the row count restart for
                            // every group tried.
                            double dlngAmt = 0;
                            int firstindex = 0;
                            int groupcount = 0;
                            string dlngMemo = accggDlngDataArr[i].dlngMemo;
                            if (dlngMemo.StartsWith("KB"))
                            {
                                dlngMemo = "국민";
                            }
                            else if (dlngMemo.StartsWith("SHC"))
                            {
                                dlngMemo = "신한";
                            }
                            else if (dlngMemo.EndsWith("BC"))
                            {
                                dlngMemo = "BC";
                            }
                            else if (dlngMemo.StartsWith("삼성"))
                            {
                                dlngMemo = "삼성";
                            }
                            else if (dlngMemo.IndexOf("사회보험") == 4)
                            {
                                dlngMemo = dlngMemo.Substring(0, 4);
                            }

                            // The summing scan repeats the status, date, keyword and code tests
                            // row by row, so the rows it counts are the ones the split below
                            // walks, as long as the grid has not changed in between.
                            for (int j = 1; j < lastrow; j++)
                            {
                                if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                                string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                                if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                                // Only rows with the keyword memo are counted, the same filter
                                // that was used to collect the group.
                                if (dataGridView1.Rows[j].Cells["notememo"].Value.ToString().IndexOf(dlngMemo) >= 0)
                                {
                                    string accgSn = "";
                                    for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                    {
                                        string kwhakmok = dataGridView1.Rows[j].Cells["scode"].Value.ToString();
                                        string kwhasemok = dataGridView1.Rows[j].Cells["sdcode"].Value.ToString();
                                        if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                        {
                                            kwhakmok = kwhakmok + "-" + kwhasemok;
                                        }
                                        kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                        string ippsecd = "O";
                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                        if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                        {
                                            accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                            string accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                            break;
                                        }
                                    }

                                    // Summing is restricted to the group being tested, and a row
                                    // only counts if it has a known account code.
                                    if (accgSn != "" && dataGridView1.Rows[j].Cells["groupindex"].Value.ToString() == groupIndex[p])                                    
                                    {
                                        // 0 works as "not set yet" because these scans start at
                                        // row 1, so row 0 can never be a group's first row.
                                        if (firstindex == 0) firstindex = j;
                                        
                                        // Both columns are parsed for every summed row whatever
                                        // its datatype, so each must hold a number; here commas
                                        // are stripped before parsing, unlike the PartialAmount
                                        // parses below.
                                        dlngAmt = dlngAmt + Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString().Replace(",", ""));
                                        dlngAmt = dlngAmt - Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString().Replace(",", ""));
                                        groupcount++;                                       
                                    }
                                }
                            }

                            // Only groups of two or more rows are used here, because a single row
                            // was already tried by the direct passes. The net sum is income minus
                            // output taken as an absolute value, and it may equal either rcpmAmt
                            // or dfryAmt whatever the transaction's direction. Example: income
                            // 30,000 and output 10,000 give 20000, which matches rcpmAmt "20,000".
                            if (groupcount > 1 && dlngAmt != 0)
                            {
                                if (dlngAmt < 0) dlngAmt = dlngAmt * (-1);
                                
                                // dlngAmt.ToString() prints a whole double without separators or
                                // decimals, for example 20000 as "20000", so the transaction
                                // amount must also be written without decimals to match.
                                if(accggDlngDataArr[i].ReceiptAmount.Replace(",","")== dlngAmt.ToString() || accggDlngDataArr[i].dfryAmt.Replace(",", "") == dlngAmt.ToString())
                                {
                                    // gIndex pins the group being split, so the scan below ignores
                                    // every other groupindex even if its rows carry the keyword.
                                    string gIndex = groupIndex[p];
                                    dlngAmt = 0;
                                    // The split scans the grid again from row 1 rather than
                                    // reusing the summed row numbers, and relies on the same tests
                                    // to reach the same rows in the same order.
                                    for (int j = 1; j < lastrow; j++)
                                    {
                                        if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                                        string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                                        if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                        if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                                        // The split walks the same rows that were summed: same
                                        // date, same group, keyword memo and known code. Rows
                                        // consumed meanwhile are skipped.
                                        if (dataGridView1.Rows[j].Cells["groupindex"].Value.ToString() != gIndex) continue; 

                                        if (dataGridView1.Rows[j].Cells["notememo"].Value.ToString().IndexOf(dlngMemo) >= 0)
                                        {
                                            string accgSn = "";
                                            string accgNm = "";

                                            for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                            {
                                                string kwhakmok = dataGridView1.Rows[j].Cells["scode"].Value.ToString();
                                                string kwhasemok = dataGridView1.Rows[j].Cells["sdcode"].Value.ToString();
                                                if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                                {
                                                    kwhakmok = kwhakmok + "-" + kwhasemok;
                                                }
                                                kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                                string ippsecd = "O";
                                                if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                                if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                                {
                                                    accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                                    accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                                    break;
                                                }
                                            }
                                            // A row of the group without a known account code
                                            // stays free and does not count against groupcount.
                                            if (accgSn != "")
                                            {
                                                // Caps the rows taken from the group at the number
                                                // summed above. A later row with the same groupindex
                                                // therefore ends the split instead of adding a
                                                // record the total does not include.
                                                groupcount--;
                                                if (groupcount < 0) break;
                                                // insertindex is the record written for this row: i
                                                // for the group's first row, otherwise the slot just
                                                // inserted. It is kept apart from insertIndex, which
                                                // carries from row to row.
                                                int insertindex = i;
                                                // The group's first row fills the transaction's own
                                                // record (result "3"). Each further row gets a new
                                                // record inserted after it (result "4").
                                                if (j == firstindex)
                                                {                                                    
                                                    accggDlngDataMatchResult[i] = "3";
                                                }
                                                else
                                                {
                                                    // Split records go directly after the last record
                                                    // written for this transaction, so insertIndex only
                                                    // moves forward. The result list gets its "4" at the
                                                    // same index, so accggDlngDataArr and
                                                    // accggDlngDataMatchResult stay index-aligned; every
                                                    // later read by index, including the final flagging
                                                    // loop, depends on that.
                                                    insertIndex = insertIndex + 1;
                                                    insertNewAccggDlngData(insertIndex);
                                                    
                                                    accggDlngDataMatchResult.Insert(insertIndex, "4");
                                                    insertindex = insertIndex;
                                                }

                                                // isType2 is true when the grid row runs opposite to
                                                // the record it is written to. Such a row stores the
                                                // negated grid amount in prtnAmt, and a
                                                // same-direction row stores the grid amount
                                                // unchanged. Example: an "I" record covered by
                                                // income 30000 and output 10000 gets prtnAmt 30000
                                                // and -10000.
                                                bool isType2 = false;
                                                // For an inserted record, ippSecd is whatever
                                                // insertNewAccggDlngData gave it, so the sign chosen
                                                // for a split part depends on that value as well as
                                                // on the row's datatype.
                                                if(accggDlngDataArr[insertindex].ippSecd == "I" && dataGridView1.Rows[j].Cells["datatype"].Value.ToString()=="2")
                                                {
                                                    isType2 = true;
                                                }else if(accggDlngDataArr[insertindex].ippSecd == "O" && dataGridView1.Rows[j].Cells["datatype"].Value.ToString()=="1")
                                                {
                                                    isType2 = true;
                                                }

                                                // Both datatype branches under each case assign
                                                // PartialAmount the same way; only the column read
                                                // differs.
                                                if (isType2 == false)
                                                {
                                                    double dValue = 0;                                                   
                                                    // An income row reads realincome and any other row
                                                    // reads realoutput, whichever direction the record
                                                    // has.
                                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());

                                                    }
                                                    else
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
                                                    }

                                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();

                                                    }
                                                    else
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();
                                                    }
                                                }
                                                else
                                                {
                                                    double dValue = 0;
                                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());

                                                    }
                                                    else
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
                                                    }
                                                    dValue = dValue * (-1);
                                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();

                                                    }
                                                    else
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();
                                                    }
                                                }

                                                // The record takes the code, name and direction of
                                                // its grid row, not of the transaction, so split
                                                // parts can differ in direction.
                                                accggDlngDataArr[insertindex].AccountSerialNo = accgSn;
                                                accggDlngDataArr[insertindex].AccountName = accgNm;
                                                if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                {
                                                    accggDlngDataArr[insertindex].accgIppSecd = "I";
                                                }
                                                else
                                                {
                                                    accggDlngDataArr[insertindex].accgIppSecd = "O";
                                                }
                                                chit_memo = dataGridView1.Rows[j].Cells["notememo"].Value.ToString();
                                                accggDlngDataArr[insertindex].chitMemo = chit_memo;

                                                if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "Y" && dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "N")
                                                    accggDlngDataArr[insertindex].SubsidyFlag = "Y";

                                                if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() == "Y")
                                                    accggDlngDataArr[insertindex].DonorSampleFlag = "Y";

                                                accggDlngDataArr[insertindex].SettlementCode = GetAccggStlmMtcd(dataGridView1.Rows[j].Cells["bankby"].Value.ToString());
                                                // Each row used by a split is consumed at once, so
                                                // another group or run of a later transaction cannot
                                                // claim it.
                                                dataGridView1.Rows[j].Cells["row_status"].Value = "N";
                                                
                                                bmatched = true;                                               
                                            }
                                        }
                                    }

                                    // Once a group's sum equals the amount the transaction counts
                                    // as matched, so no later group and no later pass is tried for
                                    // it, whether or not the split loop consumed any row.
                                    bmatched = true;
                                }
                                
                                // Stops trying further groups once one has covered this
                                // transaction.
                                if (bmatched == true) break;
                            }
                        }

                        // Run pass with memo keyword, tried only when no group matched.
                        if (bmatched == false)
                        {
                            // Collects the grid row indexes of the run being tried. The first
                            // entry is the run's start row.
                            List<int> searchIndex = new List<int>();
                            // totAmt holds the running net of the run being built and is reset for
                            // every start row.
                            double totAmt = 0;
                            

                            // The keyword is derived once per transaction here, with the same
                            // rules as in the group pass.
                            string dlngMemo = accggDlngDataArr[i].dlngMemo;
                            if (dlngMemo.StartsWith("KB"))
                            {
                                dlngMemo = "국민";
                            }
                            else if (dlngMemo.StartsWith("SHC"))
                            {
                                dlngMemo = "신한";
                            }
                            else if (dlngMemo.EndsWith("BC"))
                            {
                                dlngMemo = "BC";
                            }
                            else if (dlngMemo.StartsWith("삼성"))
                            {
                                dlngMemo = "삼성";
                            }
                            else if (dlngMemo.IndexOf("사회보험") == 4)
                            {
                                dlngMemo = dlngMemo.Substring(0, 4);
                            }

                            // A run can start only at a free row of the transaction's date whose
                            // memo contains the keyword; a keyword row whose code is unknown can
                            // still start one, and then the run begins at the next qualifying row.
                            for (int j = 1; j < lastrow; j++)
                            {
                                if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                                string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                                if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                                if (dataGridView1.Rows[j].Cells["notememo"].Value.ToString().IndexOf(dlngMemo) >= 0)
                                {

                                    // Every candidate start row begins a fresh run, so rows
                                    // collected for a start that failed carry no total into the
                                    // next one.
                                    int startIndex = j;
                                    searchIndex.Clear();
                                    bool isFound = false;
                                    totAmt = 0;

                                    // Only a consecutive run is tried. Starting from one keyword
                                    // row it takes each later free row of the same date in grid
                                    // order, and stops at the first prefix whose net sum equals
                                    // the amount. With rows 12,000, 8,000 and 5,000 against 20,000
                                    // it stops after the second row. Subsets that skip a row are
                                    // never tried.
                                    for (int j2 = startIndex; j2 < lastrow; j2++)
                                    {
                                        // The inner scan also skips used rows and earlier dates,
                                        // and stops at the first later date.
                                        if (dataGridView1.Rows[j2].Cells["row_status"].Value.ToString() == "N") continue;

                                        row_date = dataGridView1.Rows[j2].Cells["notedate"].Value.ToString();
                                        if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                        if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;
                                        // Rows without the keyword memo are passed over but do not
                                        // end the run.
                                        if (dataGridView1.Rows[j2].Cells["notememo"].Value.ToString().IndexOf(dlngMemo) >= 0 && searchIndex.Contains(j2)==false)
                                        {
                                            string accgSn = "";
                                            for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                            {
                                                string kwhakmok = dataGridView1.Rows[j2].Cells["scode"].Value.ToString();
                                                string kwhasemok = dataGridView1.Rows[j2].Cells["sdcode"].Value.ToString();
                                                if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                                {
                                                    kwhakmok = kwhakmok + "-" + kwhasemok;
                                                }
                                                kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                                string ippsecd = "O";
                                                if (dataGridView1.Rows[j2].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                                if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                                {
                                                    accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                                    string accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                                    break;
                                                }
                                            }                                            

                                            // A keyword row without a known account code is left
                                            // out of the run and adds nothing to the total.
                                            if (accgSn != "")
                                            {

                                                // Income adds and output subtracts, so a run that
                                                // mixes directions is netted the same way as a
                                                // group.
                                                searchIndex.Add(j2);
                                                totAmt = totAmt + Double.Parse(dataGridView1.Rows[j2].Cells["realincome"].Value.ToString().Replace(",", ""));
                                                totAmt = totAmt - Double.Parse(dataGridView1.Rows[j2].Cells["realoutput"].Value.ToString().Replace(",", ""));
                                                // checkAmt is the absolute net, so a run that nets
                                                // to -20,000 matches an amount of "20,000" just as
                                                // +20,000 would.
                                                double checkAmt = totAmt;
                                                if (checkAmt < 0) checkAmt = checkAmt * (-1);
                                                // A running total of zero is never accepted. Without
                                                // this, rows that cancel out, such as +5,000 and
                                                // -5,000, would match a transaction whose unused
                                                // direction amount is "0".
                                                if(checkAmt != 0)
                                                {
                                                    // Either amount may match whatever the transaction's
                                                    // direction, so an "O" transaction can be covered by
                                                    // a run whose net is income.
                                                    if (accggDlngDataArr[i].ReceiptAmount.Replace(",", "") == checkAmt.ToString() || accggDlngDataArr[i].dfryAmt.Replace(",", "") == checkAmt.ToString())
                                                    {
                                                        isFound = true;
                                                        // The break leaves only the inner scan; isFound
                                                        // tells the code below to apply the rows collected
                                                        // so far.
                                                        break;
                                                    }
                                                }

                                                
                                            }
                                        }
                                    }

                                    // The rows are applied in the order they were collected, so
                                    // the run's start row fills the transaction's own record.
                                    if (isFound)
                                    {
                                        // The account lookup runs again for each collected row so
                                        // that accgNm is read as well as accgSn. Nothing changes
                                        // these rows between collection and use, so every
                                        // collected row is applied.
                                        for (int q = 0; q < searchIndex.Count; q++)
                                        {
                                            int j3 = searchIndex[q];
                                            
                                            string accgSn = "";
                                            string accgNm = "";

                                            for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                            {
                                                string kwhakmok = dataGridView1.Rows[j3].Cells["scode"].Value.ToString();
                                                string kwhasemok = dataGridView1.Rows[j3].Cells["sdcode"].Value.ToString();
                                                if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                                {
                                                    kwhakmok = kwhakmok + "-" + kwhasemok;
                                                }
                                                kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                                string ippsecd = "O";
                                                if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                                if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                                {
                                                    accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                                    accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                                    break;
                                                }
                                            }
                                           
                                            if (accgSn != "")
                                            {
                                                // insertindex starts at i so the run's first row
                                                // writes the transaction's own record.
                                                int insertindex = i;
                                                // The first collected row keeps the original record
                                                // (result "3"). Every later row gets an inserted
                                                // record marked "4", as in the group split.
                                                if (j3 == searchIndex[0])
                                                {
                                                    accggDlngDataMatchResult[i] = "3";                                                    
                                                }
                                                else
                                                {
                                                    insertIndex = insertIndex + 1;
                                                    insertNewAccggDlngData(insertIndex);
                                                    
                                                    accggDlngDataMatchResult.Insert(insertIndex, "4");
                                                    insertindex = insertIndex;
                                                }

                                                bool isType2 = false;                                                
                                                // The record being written here is either the
                                                // original transaction or a newly inserted one, and
                                                // its own ippSecd decides whether the amount is
                                                // negated.
                                                if (accggDlngDataArr[insertindex].ippSecd == "I" && dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "2")
                                                {
                                                    isType2 = true;
                                                }
                                                else if (accggDlngDataArr[insertindex].ippSecd == "O" && dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                {
                                                    isType2 = true;
                                                }

                                                if (isType2 == false)
                                                {
                                                    double dValue = 0;
                                                    if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j3].Cells["realincome"].Value.ToString());

                                                    }
                                                    else
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j3].Cells["realoutput"].Value.ToString());
                                                    }

                                                    if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();

                                                    }
                                                    else
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();
                                                    }
                                                }
                                                else
                                                {
                                                    double dValue = 0;
                                                    if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j3].Cells["realincome"].Value.ToString());

                                                    }
                                                    else
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j3].Cells["realoutput"].Value.ToString());
                                                    }
                                                    dValue = dValue * (-1);
                                                    if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();

                                                    }
                                                    else
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();
                                                    }
                                                }

                                                accggDlngDataArr[insertindex].AccountSerialNo = accgSn;
                                                accggDlngDataArr[insertindex].AccountName = accgNm;
                                                if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                {
                                                    accggDlngDataArr[insertindex].accgIppSecd = "I";
                                                }
                                                else
                                                {
                                                    accggDlngDataArr[insertindex].accgIppSecd = "O";
                                                }
                                                chit_memo = dataGridView1.Rows[j3].Cells["notememo"].Value.ToString();
                                                accggDlngDataArr[insertindex].chitMemo = chit_memo;

                                                if (dataGridView1.Rows[j3].Cells["nuri"].Value.ToString() != "Y" && dataGridView1.Rows[j3].Cells["nuri"].Value.ToString() != "N")
                                                    accggDlngDataArr[insertindex].SubsidyFlag = "Y";

                                                if (dataGridView1.Rows[j3].Cells["nuri"].Value.ToString() == "Y")
                                                    accggDlngDataArr[insertindex].DonorSampleFlag = "Y";

                                                accggDlngDataArr[insertindex].SettlementCode = GetAccggStlmMtcd(dataGridView1.Rows[j3].Cells["bankby"].Value.ToString());
                                                // The row is consumed as soon as its record is
                                                // filled.
                                                dataGridView1.Rows[j3].Cells["row_status"].Value = "N";
                                                
                                                bmatched = true;
                                            }
                                        }

                                        // Once a run has been applied, no later start row is tried
                                        // for this transaction.
                                        if (bmatched == true) break;
                                    }
                                }
                            }


                            // From here on the memo is ignored. Only date, direction, amount and a
                            // known account code decide.
                            if (bmatched == false)
                            {
                                // This pass and the memo-filtered direct pass start at row 0,
                                // unlike the other scans, which start at row 1.
                                for (int j = 0; j < lastrow; j++)
                                {
                                    if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                                    string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                                    if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                    if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1" && accggDlngDataArr[i].ippSecd == "O")
                                        continue;

                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "2" && accggDlngDataArr[i].ippSecd == "I")
                                        continue;

                                    // Same amount tests as the direct pass. Two free rows of the
                                    // same date, direction and amount with known codes are
                                    // resolved in grid order, and the earlier one is taken.
                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                    {
                                        if (dataGridView1.Rows[j].Cells["realincome"].Value.ToString().Replace(",", "") != accggDlngDataArr[i].ReceiptAmount.Replace(",", "")) continue;
                                    }
                                    else
                                    {
                                        if (dataGridView1.Rows[j].Cells["realoutput"].Value.ToString().Replace(",", "") != accggDlngDataArr[i].dfryAmt.Replace(",", "")) continue;
                                    }

                                    string accgSn = "";
                                    string accgNm = "";
                                    for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                    {
                                        string kwhakmok = dataGridView1.Rows[j].Cells["scode"].Value.ToString();
                                        string kwhasemok = dataGridView1.Rows[j].Cells["sdcode"].Value.ToString();
                                        if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                        {
                                            kwhakmok = kwhakmok + "-" + kwhasemok;
                                        }
                                        kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                        string ippsecd = "O";
                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                        if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                        {
                                            accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                            accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                            break;
                                        }
                                    }
                                    if(accgSn != "")
                                    {
                                        accggDlngDataArr[i].AccountSerialNo = accgSn;
                                        accggDlngDataArr[i].AccountName = accgNm;
                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                        {
                                            accggDlngDataArr[i].accgIppSecd = "I";
                                        }
                                        else
                                        {
                                            accggDlngDataArr[i].accgIppSecd = "O";
                                        }
                                        chit_memo = dataGridView1.Rows[j].Cells["notememo"].Value.ToString();
                                        accggDlngDataArr[i].chitMemo = chit_memo;

                                        if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "Y" && dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "N")
                                            accggDlngDataArr[i].SubsidyFlag = "Y";

                                        if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() == "Y")
                                            accggDlngDataArr[i].DonorSampleFlag = "Y";

                                        accggDlngDataArr[i].SettlementCode = GetAccggStlmMtcd(dataGridView1.Rows[j].Cells["bankby"].Value.ToString());

                                        // Result "2" here cannot be told apart from a memo match;
                                        // no field records which pass succeeded.
                                        accggDlngDataMatchResult[i] = "2";
                                        dataGridView1.Rows[j].Cells["row_status"].Value = "N";

                                        bmatched = true;
                                        break;
                                    }
                                    
                                }
                            }

                            // Reversal pass without the memo test, with the same minus-sign rule
                            // and the same negated prtnAmt.
                            if (bmatched == false)
                            {
                                for (int j = 1; j < lastrow; j++)
                                {
                                    if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                                    string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                                    if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                    if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1" && accggDlngDataArr[i].ippSecd == "I")
                                        continue;

                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "2" && accggDlngDataArr[i].ippSecd == "O")
                                        continue;

                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                    {
                                        // As in the memo reversal, the grid text must be "-"
                                        // followed by exactly the transaction's other amount with
                                        // commas removed.
                                        if (dataGridView1.Rows[j].Cells["realincome"].Value.ToString().Replace(",", "") != "-"+accggDlngDataArr[i].dfryAmt.Replace(",", "")) continue;
                                    }
                                    else
                                    {
                                        // ReceiptAmount "1,000" needs realoutput "-1000" or
                                        // "-1,000" here.
                                        if (dataGridView1.Rows[j].Cells["realoutput"].Value.ToString().Replace(",", "") != "-"+ accggDlngDataArr[i].ReceiptAmount.Replace(",", "")) continue;
                                    }

                                    string accgSn = "";
                                    string accgNm = "";
                                    for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                    {
                                        string kwhakmok = dataGridView1.Rows[j].Cells["scode"].Value.ToString();
                                        string kwhasemok = dataGridView1.Rows[j].Cells["sdcode"].Value.ToString();
                                        if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                        {
                                            kwhakmok = kwhakmok + "-" + kwhasemok;
                                        }
                                        kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                        string ippsecd = "O";
                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                        if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                        {
                                            accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                            accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                            break;
                                        }
                                    }

                                    if(accgSn != "")
                                    {
                                        accggDlngDataArr[i].AccountSerialNo = accgSn;
                                        accggDlngDataArr[i].AccountName = accgNm;
                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                        {
                                            accggDlngDataArr[i].accgIppSecd = "I";
                                        }
                                        else
                                        {
                                            accggDlngDataArr[i].accgIppSecd = "O";
                                        }
                                        chit_memo = dataGridView1.Rows[j].Cells["notememo"].Value.ToString();
                                        accggDlngDataArr[i].chitMemo = chit_memo;

                                        if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "Y" && dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "N")
                                            accggDlngDataArr[i].SubsidyFlag = "Y";

                                        if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() == "Y")
                                            accggDlngDataArr[i].DonorSampleFlag = "Y";

                                        accggDlngDataArr[i].SettlementCode = GetAccggStlmMtcd(dataGridView1.Rows[j].Cells["bankby"].Value.ToString());

                                        accggDlngDataMatchResult[i] = "2";
                                        dataGridView1.Rows[j].Cells["row_status"].Value = "N";

                                        // PartialAmount is set only by the reversal and split
                                        // paths; a plain direct match leaves the record's
                                        // PartialAmount as it was.
                                        double dValue = 0;
                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                        {
                                            dValue = Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());

                                        }
                                        else
                                        {
                                            dValue = Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
                                        }
                                        dValue = dValue * (-1);
                                        accggDlngDataArr[i].PartialAmount = dValue.ToString();
                                        

                                        bmatched = true;
                                        break;
                                    }
                                    
                                }
                            }

                            // Group pass without memo. groupIndex is reused, so it is cleared of
                            // the groups collected in the memo pass.
                            if (bmatched == false)
                            {
                                groupIndex.Clear();
                                // Without the keyword test, every free same-day row with a known
                                // code can bring its group onto the list, including groups the
                                // memo pass summed and rejected.
                                for (int j = 1; j < lastrow; j++)
                                {
                                    if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                                    string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                                    if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                    if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;
                                    if (groupIndex.Contains(dataGridView1.Rows[j].Cells["groupindex"].Value.ToString()))
                                        continue;

                                    string accgSn = "";
                                    // Only a row with a known account code puts its groupindex on
                                    // the list.
                                    for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                    {
                                        string kwhakmok = dataGridView1.Rows[j].Cells["scode"].Value.ToString();
                                        string kwhasemok = dataGridView1.Rows[j].Cells["sdcode"].Value.ToString();
                                        if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                        {
                                            kwhakmok = kwhakmok + "-" + kwhasemok;
                                        }
                                        kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                        string ippsecd = "O";
                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                        if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                        {
                                            accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                            string accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                            break;
                                        }
                                    }
                                    if(accgSn != "")
                                    {
                                        groupIndex.Add(dataGridView1.Rows[j].Cells["groupindex"].Value.ToString());
                                    }
                                }

                                for (int p = 0; p < groupIndex.Count; p++)
                                {
                                    double dlngAmt = 0;
                                    int firstindex = 0;
                                    int groupcount = 0;
                                    // Any free row of this date with a known code counts toward
                                    // its group, whatever its memo.
                                    for (int j = 1; j < lastrow; j++)
                                    {
                                        if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                                        string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                                        if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                        if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                                        string accgSn = "";
                                        for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                        {
                                            string kwhakmok = dataGridView1.Rows[j].Cells["scode"].Value.ToString();
                                            string kwhasemok = dataGridView1.Rows[j].Cells["sdcode"].Value.ToString();
                                            if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                            {
                                                kwhakmok = kwhakmok + "-" + kwhasemok;
                                            }
                                            kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                            string ippsecd = "O";
                                            if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                            if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                            {
                                                accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                                string accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                                break;
                                            }
                                        }

                                        // The first row of the group that counts sets firstindex,
                                        // and that row will fill the original record.
                                        if (accgSn != "" && dataGridView1.Rows[j].Cells["groupindex"].Value.ToString() == groupIndex[p])                                     
                                        {
                                            if (firstindex == 0) firstindex = j;
                                            
                                            // Rows the memo pass left out now count as well, so
                                            // the same groupindex can give a different net here
                                            // than in the memo pass.
                                            dlngAmt = dlngAmt + Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString().Replace(",", ""));
                                            dlngAmt = dlngAmt - Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString().Replace(",", ""));
                                            groupcount++;                                           

                                        }
                                    }

                                    // Same rule as the memo-filtered group pass: at least two
                                    // rows, and the absolute net sum must equal either amount.
                                    if (groupcount > 1 && dlngAmt != 0)
                                    {
                                        if (dlngAmt < 0) dlngAmt = dlngAmt * (-1);
                                        
                                        // Commas are removed from the transaction amounts, which
                                        // are then compared with the culture-formatted absolute
                                        // net.
                                        if (accggDlngDataArr[i].ReceiptAmount.Replace(",","") == dlngAmt.ToString() || accggDlngDataArr[i].dfryAmt.Replace(",","") == dlngAmt.ToString())
                                        {
                                            string gIndex = groupIndex[p];
                                            dlngAmt = 0;
                                            // The split scan has no memo test either, so it walks
                                            // the same rows that were summed, in the same order.
                                            for (int j = 1; j < lastrow; j++)
                                            {
                                                if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                                                string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                                                if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                                if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                                                if (dataGridView1.Rows[j].Cells["groupindex"].Value.ToString() != gIndex) continue;


                                                string accgSn = "";
                                                string accgNm = "";

                                                for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                                {
                                                    string kwhakmok = dataGridView1.Rows[j].Cells["scode"].Value.ToString();
                                                    string kwhasemok = dataGridView1.Rows[j].Cells["sdcode"].Value.ToString();
                                                    if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                                    {
                                                        kwhakmok = kwhakmok + "-" + kwhasemok;
                                                    }
                                                    kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                                    string ippsecd = "O";
                                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                                    if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                                    {
                                                        accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                                        accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                                        break;
                                                    }
                                                }

                                                if (accgSn != "")
                                                {
                                                    // The cap, the first-row rule and the record
                                                    // insertion work exactly as in the memo-filtered
                                                    // group split.
                                                    groupcount--;
                                                    if (groupcount < 0) break;
                                                    int insertindex = i;
                                                    if (j == firstindex)
                                                    {
                                                        accggDlngDataMatchResult[i] = "3";
                                                    }
                                                    else
                                                    {
                                                        insertIndex = insertIndex + 1;
                                                        insertNewAccggDlngData(insertIndex);
                                                        
                                                        accggDlngDataMatchResult.Insert(insertIndex, "4");
                                                        insertindex = insertIndex;
                                                    }


                                                    bool isType2 = false;
                                                    if (accggDlngDataArr[insertindex].ippSecd == "I" && dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "2")
                                                    {
                                                        isType2 = true;
                                                    }
                                                    else if (accggDlngDataArr[insertindex].ippSecd == "O" && dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        isType2 = true;
                                                    }

                                                    if (isType2 == false)
                                                    {
                                                        double dValue = 0;
                                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                        {
                                                            dValue = Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());

                                                        }
                                                        else
                                                        {
                                                            dValue = Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
                                                        }

                                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                        {
                                                            accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();

                                                        }
                                                        else
                                                        {
                                                            accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        double dValue = 0;
                                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                        {
                                                            dValue = Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());

                                                        }
                                                        else
                                                        {
                                                            dValue = Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
                                                        }
                                                        dValue = dValue * (-1);
                                                        if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                        {
                                                            accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();

                                                        }
                                                        else
                                                        {
                                                            accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();
                                                        }
                                                    }

                                                    accggDlngDataArr[insertindex].AccountSerialNo = accgSn;
                                                    accggDlngDataArr[insertindex].AccountName = accgNm;
                                                    if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        accggDlngDataArr[insertindex].accgIppSecd = "I";
                                                    }
                                                    else
                                                    {
                                                        accggDlngDataArr[insertindex].accgIppSecd = "O";
                                                    }
                                                    chit_memo = dataGridView1.Rows[j].Cells["notememo"].Value.ToString();
                                                    accggDlngDataArr[insertindex].chitMemo = chit_memo;

                                                    if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "Y" && dataGridView1.Rows[j].Cells["nuri"].Value.ToString() != "N")
                                                        accggDlngDataArr[insertindex].SubsidyFlag = "Y";

                                                    if (dataGridView1.Rows[j].Cells["nuri"].Value.ToString() == "Y")
                                                        accggDlngDataArr[insertindex].DonorSampleFlag = "Y";

                                                    accggDlngDataArr[insertindex].SettlementCode = GetAccggStlmMtcd(dataGridView1.Rows[j].Cells["bankby"].Value.ToString());
                                                    // A row used here is no longer "D", so the leftover
                                                    // check at the end does not count it.
                                                    dataGridView1.Rows[j].Cells["row_status"].Value = "N";
                                                    
                                                    bmatched = true;
                                                }
                                            }

                                            // The transaction is matched as soon as a group's sum
                                            // agrees, even before its rows are assigned.
                                            bmatched = true;
                                        }

                                        if (bmatched == true) break;
                                    }
                                }
                            }

                            // Last pass: a consecutive run of any free rows of this date with
                            // known codes, memo ignored.
                            if (bmatched == false)
                            {
                                // Cleared again inside the loop for every start row.
                                searchIndex.Clear();
                                totAmt = 0;

                                // Any free row of the date can start a run, whatever its memo or
                                // code. A start row with no known code adds nothing, so the run
                                // really begins at the next row that has one, and searchIndex[0]
                                // can then differ from startIndex.
                                for (int j = 1; j < lastrow; j++)
                                {
                                    if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N") continue;

                                    string row_date = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
                                    if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                    if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                                    // Every free row of the date may start a run, so a long day
                                    // costs one forward scan per start row.
                                    int startIndex = j;
                                    searchIndex.Clear();
                                    bool isFound = false;
                                    totAmt = 0;

                                    for (int j2 = startIndex; j2 < lastrow; j2++)
                                    {
                                        if (dataGridView1.Rows[j2].Cells["row_status"].Value.ToString() == "N") continue;

                                        row_date = dataGridView1.Rows[j2].Cells["notedate"].Value.ToString();
                                        if (Int32.Parse(row_date) > Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) break;
                                        if (Int32.Parse(row_date) < Int32.Parse(accggDlngDataArr[i].CcnTransactionDate)) continue;

                                        // A row can appear only once in a run.
                                        if (searchIndex.Contains(j2) == false)
                                        {
                                            string accgSn = "";
                                            for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                            {
                                                string kwhakmok = dataGridView1.Rows[j2].Cells["scode"].Value.ToString();
                                                string kwhasemok = dataGridView1.Rows[j2].Cells["sdcode"].Value.ToString();
                                                if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                                {
                                                    kwhakmok = kwhakmok + "-" + kwhasemok;
                                                }
                                                kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                                string ippsecd = "O";
                                                if (dataGridView1.Rows[j2].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                                if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                                {
                                                    accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                                    string accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                                    break;
                                                }
                                            }
                                            
                                            // A row without a known account code is passed over
                                            // and does not end the run.
                                            if (accgSn != "")
                                            {

                                                searchIndex.Add(j2);
                                                totAmt = totAmt + Double.Parse(dataGridView1.Rows[j2].Cells["realincome"].Value.ToString().Replace(",", ""));
                                                totAmt = totAmt - Double.Parse(dataGridView1.Rows[j2].Cells["realoutput"].Value.ToString().Replace(",", ""));
                                                double checkAmt = totAmt;
                                                if (checkAmt < 0) checkAmt = checkAmt * (-1);
                                                // The same zero-total guard as in the memo-filtered
                                                // run, for the same reason.
                                                if (checkAmt != 0)
                                                {
                                                    // The run stops growing at the first total that
                                                    // equals either amount, so a longer run with the
                                                    // same total is never considered.
                                                    if (accggDlngDataArr[i].ReceiptAmount.Replace(",", "") == checkAmt.ToString() || accggDlngDataArr[i].dfryAmt.Replace(",", "") == checkAmt.ToString())
                                                    {
                                                        isFound = true;
                                                        break;
                                                    }
                                                }


                                            }
                                        }
                                    }

                                    // A start row whose run never reaches the amount leaves all
                                    // rows free, and the next start row is tried.
                                    if (isFound)
                                    {
                                        for (int q = 0; q < searchIndex.Count; q++)
                                        {
                                            int j3 = searchIndex[q];
                                            
                                            string accgSn = "";
                                            string accgNm = "";

                                            for (int k = 0; k < accggEstimateJsonData.Count; k++)
                                            {
                                                string kwhakmok = dataGridView1.Rows[j3].Cells["scode"].Value.ToString();
                                                string kwhasemok = dataGridView1.Rows[j3].Cells["sdcode"].Value.ToString();
                                                if (kwhasemok != "999" && kwhasemok != "0" && kwhasemok != "")
                                                {
                                                    kwhakmok = kwhakmok + "-" + kwhasemok;
                                                }
                                                kwhakmok = adjustAccggCode(i_accountYear, kwhakmok);
                                                string ippsecd = "O";
                                                if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1") ippsecd = "I";
                                                if (accggEstimateJsonData[k]["accgIppSecd"].ToString() == ippsecd && accggEstimateJsonData[k]["scrnNdctAccgVal"].ToString() == kwhakmok)
                                                {
                                                    accgSn = accggEstimateJsonData[k]["accgSn"].ToString();
                                                    accgNm = accggEstimateJsonData[k]["accgNm"].ToString();
                                                    break;
                                                }
                                            }
                                            
                                            if (accgSn != "")
                                            {
                                                int insertindex = i;
                                                // The run's first row fills the original record and
                                                // the rest go into inserted records, as above.
                                                if (j3 == searchIndex[0])
                                                {
                                                    accggDlngDataMatchResult[i] = "3";
                                                }
                                                else
                                                {
                                                    insertIndex = insertIndex + 1;
                                                    insertNewAccggDlngData(insertIndex);
                                                    
                                                    accggDlngDataMatchResult.Insert(insertIndex, "4");
                                                    insertindex = insertIndex;
                                                }

                                                bool isType2 = false;                                                    
                                                if (accggDlngDataArr[insertindex].ippSecd == "I" && dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "2")
                                                {
                                                    isType2 = true;
                                                }
                                                else if (accggDlngDataArr[insertindex].ippSecd == "O" && dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                {
                                                    isType2 = true;
                                                }

                                                if (isType2 == false)
                                                {
                                                    double dValue = 0;
                                                    if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j3].Cells["realincome"].Value.ToString());

                                                    }
                                                    else
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j3].Cells["realoutput"].Value.ToString());
                                                    }

                                                    if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();

                                                    }
                                                    else
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();
                                                    }
                                                }
                                                else
                                                {
                                                    double dValue = 0;
                                                    if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j3].Cells["realincome"].Value.ToString());

                                                    }
                                                    else
                                                    {
                                                        dValue = Double.Parse(dataGridView1.Rows[j3].Cells["realoutput"].Value.ToString());
                                                    }
                                                    dValue = dValue * (-1);
                                                    if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();

                                                    }
                                                    else
                                                    {
                                                        accggDlngDataArr[insertindex].PartialAmount = dValue.ToString();
                                                    }
                                                }

                                                accggDlngDataArr[insertindex].AccountSerialNo = accgSn;
                                                accggDlngDataArr[insertindex].AccountName = accgNm;
                                                if (dataGridView1.Rows[j3].Cells["datatype"].Value.ToString() == "1")
                                                {
                                                    accggDlngDataArr[insertindex].accgIppSecd = "I";
                                                }
                                                else
                                                {
                                                    accggDlngDataArr[insertindex].accgIppSecd = "O";
                                                }
                                                chit_memo = dataGridView1.Rows[j3].Cells["notememo"].Value.ToString();
                                                accggDlngDataArr[insertindex].chitMemo = chit_memo;

                                                if (dataGridView1.Rows[j3].Cells["nuri"].Value.ToString() != "Y" && dataGridView1.Rows[j3].Cells["nuri"].Value.ToString() != "N")
                                                    accggDlngDataArr[insertindex].SubsidyFlag = "Y";

                                                if (dataGridView1.Rows[j3].Cells["nuri"].Value.ToString() == "Y")
                                                    accggDlngDataArr[insertindex].DonorSampleFlag = "Y";

                                                accggDlngDataArr[insertindex].SettlementCode = GetAccggStlmMtcd(dataGridView1.Rows[j3].Cells["bankby"].Value.ToString());
                                                dataGridView1.Rows[j3].Cells["row_status"].Value = "N";
                                                
                                                bmatched = true;
                                            }                                                
                                        }

                                        // Stops trying further start rows once a run has been
                                        // applied for this transaction.
                                        if (bmatched == true) break;
                                    }
                                }
                            }
                        }
                        
                    }
                }
                
            }

            // Any grid row still "D" after all transactions have been tried means some ledger
            // entries found no bank transaction, and that is recorded in sendBankWithSomeDirect.
            for (int j = 1; j < lastrow; j++)
            {
                // Only rows 1 to lastrow - 1 are checked, the same rows set to "D" at the start.
                // The flag is only ever set to true here and never reset, so a true value from an
                // earlier call survives.
                if(dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "D")
                {
                    sendBankWithSomeDirect = true;
                    break;
                }
            }

            // Transactions still at "1" after every pass get ndtdChitAt "Y" and move to "5".
            // Inserted records ("4") and matched ones ("2", "3") are left unchanged.
            for (int i = 0; i < accggDlngDataMatchResult.Count; i++)           
            {
                // Indexes here reach the records inserted by splits as well, which is why the two
                // lists must keep the same length and order. With an empty grid every record ends
                // as "5".
                if(accggDlngDataMatchResult[i] == "1")
                {
                    // ndtdChitAt is set only on records that no pass matched; matched and inserted
                    // records keep their earlier value.
                    accggDlngDataArr[i].ndtdChitAt = "Y";
                    accggDlngDataMatchResult[i] = "5";
                }
            }



        }
    }
}
