/*
 * Turns the data grid and two lists of AccgCcnDlngChit records into JSON array texts, built by
 * hand with string concatenation. For grid rows, it builds a flat data array, a placeholder
 * original array and status arrays of "C" flags. For dealing records, it builds two data arrays
 * and per-cell and per-row status flags chosen by the codes in accggDlngDataMatchResult. Every
 * array is flat: each grid row adds 39 values and each record adds 30, with no per-row sub-arrays.
 * Status arrays and index maps are stored in fields, while data arrays are returned.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;

using System.Security.Cryptography;
using System.Net.Security;

using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace reportToGovs {
    public partial class Form1 : Form {
        /// <summary>
        /// Builds four JSON texts for the grid rows that MakeAccggDataArr sends (IsAccggChitRow) and stores them in
        /// accggCellStatusArr, accggRowStatusArr, accggFilteredRowIndexArr and
        /// accggFilteredRowIndexMap. Only the index map is returned.
        /// </summary>
        private string MakeAccggChitsRowStatus() {
            // The loop runs i from 1 to rows-1, so grid row 0 and the last grid row are never
            // visited. For example, RowCount 10 gives rows 9 and visits rows 1 to 8.
            int rows = this.dataGridView1.RowCount - 1;
            string row_status_arr = "";

            // 셀 상태 설정
            row_status_arr = "[";
            // The cell flags form one flat array, not one array per row: 39 "C" entries (the fields
            // of AccgChit, as MakeAccggDataArr writes them) for each row sent, so three such rows
            // give 117 entries.
            for(int i=1; i<rows; i++) {
                if(IsAccggChitRow(i)) {
                    // A comma is added only once something follows the opening bracket, so the
                    // first entry has no leading comma. The same test is used in each loop below.
                    if(row_status_arr != "[") {
                        row_status_arr += ",";
                    }
                    for(int j=0; j<39; j++) {
                        if(j == 0) {
                            row_status_arr += "\"C\"";
                        } else {
                            row_status_arr += ",\"C\"";
                        }
                    }
                }
            }
            row_status_arr += "]";
            this.accggCellStatusArr = row_status_arr;

            // 행 상태 [행번호] 설정
            row_status_arr = "[";
            for(int i=1; i<rows; i++) {
                if(IsAccggChitRow(i)) {
                    if(row_status_arr != "[") {
                        row_status_arr += ",";
                    }
                    row_status_arr += "\"C\"";
                }
            }
            row_status_arr += "]";
            this.accggRowStatusArr = row_status_arr;

            // 필터링 행 인덱스 [원본행번호] 설정
            row_status_arr = "[";
            // j1 counts only the rows sent, starting at 0. The values are therefore 0 to n-1 in
            // send order, not grid row indexes: if grid rows 2, 5 and 7 qualify, the array is
            // [0,1,2].
            int j1 = -1;
            for(int i=1; i<rows; i++) {
                if (IsAccggChitRow(i))
                {
                    j1++;
                    if (row_status_arr != "[")
                    {
                        row_status_arr += ",";
                    }
                    row_status_arr += j1.ToString();
                }
            }
            row_status_arr += "]";
            this.accggFilteredRowIndexArr = row_status_arr;

            // The map pairs each send position with itself as a string key, so two rows give
            // {"0":0,"1":1}.
            row_status_arr = "{";
            j1 = -1;
            for (int i=1; i<rows; i++)
            {
                if(IsAccggChitRow(i))
                {
                    j1++;
                    if(row_status_arr != "{")
                    {
                        row_status_arr += ",";
                    }
                    row_status_arr += "\"" + j1.ToString() + "\":" + j1.ToString();
                }
            }
            row_status_arr += "}";
            this.accggFilteredRowIndexMap = row_status_arr;

            // At this point row_status_arr holds the map text, so the map is both stored and
            // returned.
            return row_status_arr;
        }
        /// <summary>
        /// Builds the status texts for dealing records, driven by accggDlngDataMatchResult. Each
        /// code adds 30 cell flags, matching the 30 values per record written by
        /// MakeAccggDlngDataArr. "R", "U" and "C" are the only flags used. The method stores the
        /// cell flags, row flags, index array and index map in fields, and returns the map.
        /// </summary>
        private string MakeAccggDlngChitsRowStatus() {
            string row_status_arr = "";

            // 셀 상태 설정
            row_status_arr = "[";
            // accggDlngDataMatchResult is read in parallel with accggDlngDataArr. For codes "2"
            // and "3", the record at the same index must exist. A code other than "1" to "5" adds
            // no cell flags for that record.
            for (int i = 0; i < this.accggDlngDataMatchResult.Count; i++)
            {
                // Code "1" writes 30 "R" flags. The comma after the group separates it from the
                // next record's flags.
                if(this.accggDlngDataMatchResult[i] == "1") {
                    for (int j=0; j<30; j++)
                    {
                        if (j == 0)
                        {
                            row_status_arr += "\"R\"";
                        }
                        else
                        {
                            row_status_arr += ",\"R\"";
                        }
                    }
                    row_status_arr += ",";
                } else if(this.accggDlngDataMatchResult[i] == "2") {
                    // For code "2", positions 13, 14 and 19 (0-based) are always "U". SubsidyFlag
                    // "Y" adds "U" at position 24, DonorSampleFlag "Y" adds "U" at 25, and both
                    // flags together mark both positions. Only exact "Y" and "" are tested, so any
                    // other value falls to the last branch.
                    if (this.accggDlngDataArr[i].SubsidyFlag == "Y" && this.accggDlngDataArr[i].DonorSampleFlag == "")
                    {
                        row_status_arr += "\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"U\",\"U\",\"R\",\"R\",\"R\",\"R\",\"U\",\"R\",\"R\",\"R\",\"R\",\"U\",\"R\",\"R\",\"R\",\"R\",\"R\",";
                    }
                    else if (this.accggDlngDataArr[i].SubsidyFlag == "" && this.accggDlngDataArr[i].DonorSampleFlag == "Y")
                    {
                        row_status_arr += "\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"U\",\"U\",\"R\",\"R\",\"R\",\"R\",\"U\",\"R\",\"R\",\"R\",\"R\",\"R\",\"U\",\"R\",\"R\",\"R\",\"R\",";
                    }
                    else if (this.accggDlngDataArr[i].SubsidyFlag == "Y" && this.accggDlngDataArr[i].DonorSampleFlag == "Y")
                    {
                        row_status_arr += "\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"U\",\"U\",\"R\",\"R\",\"R\",\"R\",\"U\",\"R\",\"R\",\"R\",\"R\",\"U\",\"U\",\"R\",\"R\",\"R\",\"R\",";
                    }
                    else
                    {
                        row_status_arr += "\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"U\",\"U\",\"R\",\"R\",\"R\",\"R\",\"U\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",";
                    }
                } else if(this.accggDlngDataMatchResult[i] == "3") {
                    // Code "3" marks the same positions as code "2" and also marks positions 16
                    // and 20 as "U". The 24/25 choice is made from the two flags in the same way.
                    if (this.accggDlngDataArr[i].SubsidyFlag == "Y" && this .accggDlngDataArr[i].DonorSampleFlag == "")
                    {
                        row_status_arr += "\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"U\",\"U\",\"R\",\"U\",\"R\",\"R\",\"U\",\"U\",\"R\",\"R\",\"R\",\"U\",\"R\",\"R\",\"R\",\"R\",\"R\",";
                    }
                    else if (this.accggDlngDataArr[i].SubsidyFlag == "" && this .accggDlngDataArr[i].DonorSampleFlag == "Y")
                    {
                        row_status_arr += "\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"U\",\"U\",\"R\",\"U\",\"R\",\"R\",\"U\",\"U\",\"R\",\"R\",\"R\",\"R\",\"U\",\"R\",\"R\",\"R\",\"R\",";
                    }
                    else if (this.accggDlngDataArr[i].SubsidyFlag == "Y" && this .accggDlngDataArr[i].DonorSampleFlag == "Y")
                    {
                        row_status_arr += "\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"U\",\"U\",\"R\",\"U\",\"R\",\"R\",\"U\",\"U\",\"R\",\"R\",\"R\",\"U\",\"U\",\"R\",\"R\",\"R\",\"R\",";
                    }
                    else
                    {
                        row_status_arr += "\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"U\",\"U\",\"R\",\"U\",\"R\",\"R\",\"U\",\"U\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",";
                    }
                } else if(this.accggDlngDataMatchResult[i] == "4") {
                    // Code "4" writes 30 "C" flags, the same flag MakeAccggChitsRowStatus uses for
                    // every grid cell.
                    for (int j=0; j<30; j++)
                    {
                        if (j == 0)
                        {
                            row_status_arr += "\"C\"";
                        }
                        else
                        {
                            row_status_arr += ",\"C\"";
                        }
                    }
                    row_status_arr += ",";
                } else if(this.accggDlngDataMatchResult[i] == "5") {
                    // Code "5" marks only position 10 as "U" and does not look at the subsidy or
                    // donor flags.
                    row_status_arr += "\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"U\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",\"R\",";
                }
            }
            row_status_arr += "]";
            this.accggDlngCellStatusArr = row_status_arr;

            // 행 상태 [행번호] 설정
            row_status_arr = "[";
            // Row flags are "R" for code "1", "C" for code "4" and "U" for codes "2", "3" and "5",
            // so any record with at least one "U" cell is marked "U".
            for (int i=0; i<this.accggDlngDataMatchResult.Count; i++)
            {
                if(i > 0)
                {
                    row_status_arr += ",";
                }
                if (this.accggDlngDataMatchResult[i] == "1") {
                    row_status_arr += "\"R\"";
                } else if(this.accggDlngDataMatchResult[i] == "2") {
                    row_status_arr += "\"U\"";
                } else if(this.accggDlngDataMatchResult[i] == "3") {
                    row_status_arr += "\"U\"";
                } else if(this.accggDlngDataMatchResult[i] == "4") {
                    row_status_arr += "\"C\"";
                } else if(this.accggDlngDataMatchResult[i] == "5") {
                    row_status_arr += "\"U\"";
                }
            }
            row_status_arr += "]";
            this.accggDlngRowStatusArr = row_status_arr;

            // 필터링 행 인덱스 [원본행번호] 설정
            row_status_arr = "[";
            // Unlike the grid version, nothing is filtered here: the array is simply 0 to Count-1,
            // one entry per match result.
            for (int i=0; i<this.accggDlngDataMatchResult.Count; i++)
            {
                if(i > 0)
                {
                    row_status_arr += ",";
                }
                row_status_arr += i.ToString();
            }
            row_status_arr += "]";
            this.accggDlngFilteredRowIndexArr = row_status_arr;

            row_status_arr = "{";
            // The map's size comes from bankDataCount, while the array above uses the match-result
            // count. With bankDataCount 3 the text is {"0":0,"1":1,"2":2}.
            for (int i=0; i<this.bankDataCount; i++)
            {
                if(i > 0)
                {
                    row_status_arr += ",";
                }
                row_status_arr += "\"" + i.ToString() + "\":" + i.ToString();
            }
            row_status_arr += "}";
            this.accggDlngFilteredRowIndexMap = row_status_arr;

            return row_status_arr;
        }
        /// <summary>
        /// Writes each record of accggDlngDataArr as 30 consecutive values in one flat array, in a
        /// fixed field order that the status flags above index into. Two records give 60 values.
        /// Values written without quotes go into the JSON as literal text, so they must already be
        /// valid JSON numbers.
        /// </summary>
        private async Task<string> MakeAccggDlngDataArr() {
            string data = "";

            data = "[";
            for (int i=0; i<this.accggDlngDataArr.Count; i++)
            {
                if(i > 0)
                {
                    data += ",";
                }

                // CcnDealSerialNo, TransactionAmount and ccnBlce are written unquoted with no
                // empty check. MakeAccggDlngOriginalDataArr replaces empty values of these fields
                // with "".
                data += accggDlngDataArr[i].CcnDealSerialNo;
                data += ",";

                // An empty optional numeric field is written as the empty string "" so that the
                // value count stays at 30.
                if (this.accggDlngDataArr[i].CcnDealCampaignSerialNo == "")
                {
                    data += "\"\"";
                } else
                {
                    data += this.accggDlngDataArr[i].CcnDealCampaignSerialNo;
                }
                data += ",\"";

                data += this.accggDlngDataArr[i].CcnTransactionDate;
                data += "\",\"";
                data += this.accggDlngDataArr[i].ippSecd;
                data += "\",";

                data += this.accggDlngDataArr[i].TransactionAmount;
                data += ",";

                if (this.accggDlngDataArr[i].ReceiptAmount == "")
                {
                    data += "\"\"";
                } else
                {
                    data += this.accggDlngDataArr[i].ReceiptAmount;
                }
                data += ",";

                if (this.accggDlngDataArr[i].dfryAmt == "")
                {
                    data += "\"\"";
                } else
                {
                    data += this.accggDlngDataArr[i].dfryAmt;
                }
                data += ",";
                data += this.accggDlngDataArr[i].ccnBlce;
                data += ",\"";

                // Memo text is cleaned for placement inside a JSON string. Double quotes become
                // single quotes, and CR, LF and backslashes are removed, so a memo of a"b\c
                // becomes a'bc.
                data += this.accggDlngDataArr[i].dlngMemo.Replace("\"", "'").Replace("\r", "").Replace("\n", "").Replace("\\", "");
                data += "\",\"";

                data += this.accggDlngDataArr[i].copyChkAt;
                data += "\",\"";

                data += this.accggDlngDataArr[i].ndtdChitAt;
                data += "\",\"";

                data += this.accggDlngDataArr[i].sortOrdr;
                data += "\",\"";

                data += this.accggDlngDataArr[i].chitSn;
                data += "\",";

                if (this.accggDlngDataArr[i].AccountSerialNo == "") {
                    data += "\"\"";
                } else {
                    data += this.accggDlngDataArr[i].AccountSerialNo;
                }
                data += ",\"";

                data += this.accggDlngDataArr[i].AccountName;
                data += "\",\"";

                data += this.accggDlngDataArr[i].chitAmt;
                data += "\",";
                data += this.accggDlngDataArr[i].PartialAmount;
                data += ",\"";

                data += this.accggDlngDataArr[i].chitSortTmprOrdr;
                data += "\",\"";
                data += this.accggDlngDataArr[i].prufNo;
                data += "\",\"";
                data += this.accggDlngDataArr[i].accgIppSecd;
                data += "\",\"";

                data += this.accggDlngDataArr[i].chitMemo.Replace("\"", "'").Replace("\r", "").Replace("\n", "").Replace("\\", "");
                data += "\",\"";

                data += this.accggDlngDataArr[i].editChitMemo.Replace("\"", "'").Replace("\r", "").Replace("\n", "").Replace("\\", "");
                data += "\",\"";

                data += this.accggDlngDataArr[i].chitRm;
                data += "\",\"";

                // The subsidy and donor flags are written as they are. These are the same two
                // fields that choose the "U" positions 24 and 25 in the cell flags.
                data += this.accggDlngDataArr[i].SubsidyFlag;
                data += "\",\"";

                data += this.accggDlngDataArr[i].DonorSampleFlag;
                data += "\",\"";

                data += this.accggDlngDataArr[i].sbsdExclRprtAt;
                data += "\",\"";

                data += this.accggDlngDataArr[i].RevolvingFundAccountSerialNo;
                data += "\",\"";

                data += this.accggDlngDataArr[i].SettlementCode;
                data += "\",\"";

                data += this.accggDlngDataArr[i].BusinessSerialNo;
                data += "\",\"";

                data += this.accggDlngDataArr[i].BusinessContractSerialNo;
                data += "\"";

            }
            data += "]";

            return data;
        }
        /// <summary>
        /// Changes account codes for the year 2023 only. Any other year, or a code without a
        /// hyphen, is returned unchanged.
        /// </summary>
        string adjustAccggCode(int year, string scode)
        {
            if (year != 2023)
            {
                return scode; 
            }

            // Codes without a hyphen come from rows whose sdcode was "999", "0" or empty, so they
            // are never remapped.
            if (scode.IndexOf("-") < 0)
            {
                return scode; ;
            }

            // Each code is mapped once, with no chaining. "221-141" becomes "221-121" and is not
            // then turned into "221-112". Codes not listed pass through unchanged.
            if(scode == "221-121")
            {
                return "221-112";
            } else if (scode == "221-131")
            {
                return "221-113";
            } else if (scode == "221-141")
            {
                return "221-121";
            } else if (scode == "221-151")
            {
                return "221-131";
            } else if (scode == "221-161")
            {
                return "221-141";
            } else
            {
                return scode;
            }
        }

        /// <summary>
        /// Writes each chosen grid row as 39 consecutive values in one flat array. A row is chosen
        /// only if it is marked "D", matches an entry in accggEstimateJsonData, and is not the
        /// month-3 exception. The value count matches the 39 "C" flags per row in
        /// MakeAccggChitsRowStatus.
        /// </summary>
        private async Task<string> MakeAccggDataArr() {
            int rows = this.dataGridView1.RowCount - 1;
            string data = "";

            data = "[";

            for(int i=1; i<rows; i++) {
                // Only rows whose row_status cell is "D" are written, and any other status is
                // skipped.
                if(this.dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "D") {
                    string accgSn = "";
                    string accgNm = "";

                    for(int j=0; j<this.accggEstimateJsonData.Count; j++) {
                        // The code to look up is scode alone, or scode-sdcode when sdcode is
                        // something other than "999", "0" or empty. For example, scode "221" and
                        // sdcode "141" give "221-141", and in 2023 this becomes "221-121".
                        string scode = this.dataGridView1.Rows[i].Cells["scode"].Value.ToString();
                        string sdcode = this.dataGridView1.Rows[i].Cells["sdcode"].Value.ToString();
                        
                        if(sdcode != "999" && sdcode != "0" && sdcode != "") {
                            scode = scode + "-" + sdcode;
                        }

                        scode = adjustAccggCode(this.i_accountYear, scode);
                        
                        // The direction is "I" when datatype is "1" and "O" otherwise. An estimate
                        // entry must match both this direction and the code.
                        var cd = "O";

                        if(this.dataGridView1.Rows[i].Cells["datatype"].Value.ToString() == "1") {
                            cd = "I";
                        }
                        // The first estimate entry that matches wins, and its accgSn and accgNm
                        // are copied for the row.
                        if(this.accggEstimateJsonData[j]["accgIppSecd"].ToString() == cd && this.accggEstimateJsonData[j]["scrnNdctAccgVal"].ToString() == scode) {
                            accgSn = this.accggEstimateJsonData[j]["accgSn"].ToString();
                            accgNm = this.accggEstimateJsonData[j]["accgNm"].ToString();
                            break;
                        }
                    }

                    // A row with no matching estimate entry leaves accgSn empty and adds nothing
                    // to the array.
                    if(accgSn == "") {
                    } else {
                        // In month 3, grid row 1 is left out when its realincome reads exactly
                        // "0".
                        if(this.ii_month == 3 && i == 1 && this.dataGridView1.Rows[i].Cells["realincome"].Value.ToString() == "0") {
                        } else {
                            if(data != "[") {
                                data += ",";
                            }

                            // Value 1 is the literal false, followed by three empty strings
                            // (values 2 to 4).
                            data += "false";

                            data += ",";
                            data += "\"\"";

                            data += ",";
                            data += "\"\"";

                            data += ",";
                            data += "\"\"";

                            // notedate is written twice, as value 5 and again as value 10.
                            data += ",\"";
                            data += this.dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
                            data += "\",";

                            // accgSn is inserted unquoted, so it enters the JSON as a number or
                            // literal. accgNm follows as a quoted string.
                            data += accgSn;

                            data += ",\"";
                            data += accgNm;
                            data += "\",\"";

                            if(this.dataGridView1.Rows[i].Cells["datatype"].Value.ToString() == "1") {
                                data += "I";
                            } else {
                                data += "O";
                            }
                            data += "\",\"";
                            // The amount is realincome for income rows and realoutput otherwise,
                            // written as a quoted string with thousands separators removed:
                            // "1,250,000" becomes "1250000".
                            if(this.dataGridView1.Rows[i].Cells["datatype"].Value.ToString() == "1") {
                                data += this.dataGridView1.Rows[i].Cells["realincome"].Value.ToString().Replace(",", "");
                            } else {
                                data += this.dataGridView1.Rows[i].Cells["realoutput"].Value.ToString().Replace(",", "");
                            }
                            data += "\",";

                            data += "\"" + this.dataGridView1.Rows[i].Cells["notedate"].Value.ToString() + "\"";

                            data += ",\"";
                            // Double quotes become single quotes and line breaks are removed.
                            // Backslashes are kept here, unlike in the dealing memos.
                            data += this.dataGridView1.Rows[i].Cells["notememo"].Value.ToString().Replace("\"", "'").Replace("\r", "").Replace("\n", "");
                            data += "\",";
                            data += "\"\"";

                            data += ",";
                            data += "\"" + "" + "\"";
                            
                            data += ",\"";

                            // nuri fills values 14 and 15. An empty or other value gives "Y","N";
                            // "Y" gives "N","Y"; and "N" gives "N","N".
                            if(this.dataGridView1.Rows[i].Cells["nuri"].Value.ToString() != "Y" && this.dataGridView1.Rows[i].Cells["nuri"].Value.ToString() != "N") {
                                data += "Y";
                            } else {
                                data += "N";
                            }

                            data += "\",";
                            data += "\"";
                            if(this.dataGridView1.Rows[i].Cells["nuri"].Value.ToString() == "Y") {
                                data += "Y";
                            } else {
                                data += "N";
                            }


                            data += "\"";

                            data += ",";
                            data += "\"N\"";
                            data += ",";
                            data += "\"N\"";

                            data += ",";
                            // Value 18 is whatever GetAccggStlmMtcd returns for the bankby cell,
                            // placed inside quotes.
                            data += "\"" + GetAccggStlmMtcd(this.dataGridView1.Rows[i].Cells["bankby"].Value.ToString()) + "\"";
                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "\"\"";

                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "0";
                            data += ",";
                            data += "0";
                            data += ",";
                            data += "\"nofile\"";

                            // The remaining values are fixed constants. They pad the row out to
                            // exactly 39 values so that the flat array stays aligned with the cell
                            // flags.
                            data += ",";
                            data += "\"N\"";
                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "\"\"";

                            data += ",";
                            data += "\"\"";

                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "\"\"";

                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "\"\"";
                            data += ",";
                            data += "\"\"";

                            data += ",";
                            data += "\"\"";
                        }
                    }
                }
            }

            data += "]";

            return data;
        }

        /// <summary>
        /// Writes accggDlngOriginalDataArr using the same 30-field order as MakeAccggDlngDataArr,
        /// as one flat array. Exceptions are caught for each record, so the loop continues with the
        /// next index.
        /// </summary>
        private async Task<string> MakeAccggDlngOriginalDataArr() {
            string data = "";

            data = "[";

            for (int i=0; i<this.accggDlngOriginalDataArr.Count; i++)
            {
                try
                {
                    if (i > 0)
                    {
                        // Records here are separated by ", " rather than ",". JSON ignores the
                        // space.
                        data += ", ";
                    }

                    // In this version, more fields are guarded. CcnDealSerialNo,
                    // TransactionAmount, ccnBlce and PartialAmount also become "" when empty,
                    // which keeps the value count at 30.
                    if (this.accggDlngOriginalDataArr[i].CcnDealSerialNo == "")
                    {
                        data += "\"\"";
                    }
                    else
                    {
                        data += this.accggDlngOriginalDataArr[i].CcnDealSerialNo;
                    }
                    data += ",";

                    if (this.accggDlngOriginalDataArr[i].CcnDealCampaignSerialNo == "")
                    {
                        data += "\"\"";
                    }
                    else
                    {
                        data += this.accggDlngOriginalDataArr[i].CcnDealCampaignSerialNo;
                    }
                    data += ",\"";

                    data += this.accggDlngOriginalDataArr[i].CcnTransactionDate;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].ippSecd;
                    data += "\",";

                    if (this.accggDlngOriginalDataArr[i].TransactionAmount == "")
                    {
                        data += "\"\"";
                    }
                    else
                    {
                        data += this.accggDlngOriginalDataArr[i].TransactionAmount;
                    }
                    data += ",";

                    if (this.accggDlngOriginalDataArr[i].ReceiptAmount == "")
                    {
                        data += "\"\"";
                    }
                    else
                    {
                        data += this.accggDlngOriginalDataArr[i].ReceiptAmount;
                    }
                    data += ",";

                    if (this.accggDlngOriginalDataArr[i].dfryAmt == "")
                    {
                        data += "\"\"";
                    }
                    else
                    {
                        data += this.accggDlngOriginalDataArr[i].dfryAmt;
                    }
                    data += ",";

                    if (this.accggDlngOriginalDataArr[i].ccnBlce == "")
                    {
                        data += "\"\"";
                    }
                    else
                    {
                        data += this.accggDlngOriginalDataArr[i].ccnBlce;
                    }
                    data += ",\"";

                    // Memos are cleaned as in MakeAccggDlngDataArr: double quotes become single
                    // quotes, and CR, LF and backslashes are removed.
                    data += this.accggDlngOriginalDataArr[i].dlngMemo.Replace("\"", "'").Replace("\r", "").Replace("\n", "").Replace("\\", "");
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].copyChkAt;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].ndtdChitAt;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].sortOrdr;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].chitSn;
                    data += "\",";

                    if (this.accggDlngOriginalDataArr[i].AccountSerialNo == "")
                    {
                        data += "\"\"";
                    }
                    else
                    {
                        data += this.accggDlngOriginalDataArr[i].AccountSerialNo;
                    }
                    data += ",\"";

                    data += this.accggDlngOriginalDataArr[i].AccountName;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].chitAmt;
                    data += "\",";

                    if (this.accggDlngOriginalDataArr[i].PartialAmount == "")
                    {
                        data += "\"\"";
                    }
                    else
                    {
                        data += this.accggDlngOriginalDataArr[i].PartialAmount;
                    }
                    data += ",\"";

                    data += this.accggDlngOriginalDataArr[i].chitSortTmprOrdr;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].prufNo;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].accgIppSecd;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].chitMemo.Replace("\"", "'").Replace("\r", "").Replace("\n", "").Replace("\\", "");
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].editChitMemo.Replace("\"", "'").Replace("\r", "").Replace("\n", "").Replace("\\", "");
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].chitRm;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].SubsidyFlag;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].DonorSampleFlag;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].sbsdExclRprtAt;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].RevolvingFundAccountSerialNo;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].SettlementCode;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].BusinessSerialNo;
                    data += "\",\"";

                    data += this.accggDlngOriginalDataArr[i].BusinessContractSerialNo;
                    data += "\"";
                }
                catch(Exception e3)
                {
                }
            }

            data += "]";

            return data;
        }
        /// <summary>
        /// Inserts at index a copy of the record at index-1 into both the original list and the
        /// working list, so the two lists keep the same length and order. index must be from 1 to
        /// Count; otherwise the List indexer or Insert throws ArgumentOutOfRangeException. For
        /// example, index 3 copies record 2 into position 3, and the old record 3 moves to 4.
        /// </summary>
        private void insertNewAccggDlngData(int index)
        {
            AccgCcnDlngChit accgData = new AccgCcnDlngChit();

            accgData.accgIppSecd = "";
            accgData.AccountName = "";
            accgData.AccountSerialNo = "";
            accgData.BusinessContractSerialNo = "";
            accgData.BusinessSerialNo = "";
            accgData.ccnBlce = "";
            accgData.CcnDealCampaignSerialNo = "";
            accgData.CcnDealSerialNo = "";
            accgData.CcnTransactionDate = "";
            accgData.chitAmt = "";
            accgData.chitMemo = "";
            accgData.chitRm = "";
            accgData.chitSn = "";
            accgData.chitSortTmprOrdr = "";
            accgData.copyChkAt = "";
            accgData.dfryAmt = "";
            accgData.TransactionAmount = "";
            accgData.dlngMemo = "";
            accgData.DonorSampleFlag = "";
            accgData.editChitMemo = "";
            accgData.ippSecd = "";
            accgData.ndtdChitAt = "";
            accgData.PartialAmount = "";
            accgData.prufNo = "";
            accgData.ReceiptAmount = "";
            accgData.RevolvingFundAccountSerialNo = "";
            accgData.SubsidyFlag = "";
            accgData.sbsdExclRprtAt = "";
            accgData.sortOrdr = "";
            accgData.SettlementCode = "";

            // The clone of the preceding original record replaces the object built above, so the
            // original list receives an unchanged copy.
            accgData = (AccgCcnDlngChit)this.accggDlngOriginalDataArr[index - 1].Clone();

            this.accggDlngOriginalDataArr.Insert(index, accgData);

            AccgCcnDlngChit accgData2 = new AccgCcnDlngChit();

            // The working copy differs from its source in two fields: CcnDealCampaignSerialNo is
            // cleared and sbsdExclRprtAt is set to "N". MakeAccggDlngDataArr then writes the
            // campaign number as "".
            accgData2 = (AccgCcnDlngChit)this.accggDlngDataArr[index - 1].Clone();
            accgData2.CcnDealCampaignSerialNo = "";
            accgData2.sbsdExclRprtAt = "N";

            this.accggDlngDataArr.Insert(index, accgData2);
        }

        /// <summary>
        /// Writes 39 empty strings for each grid row sent as original-row placeholders, in one flat
        /// array. 39 is the same count as the cell flags in MakeAccggChitsRowStatus.
        /// </summary>
        private async Task<string> MakeAccggOriginalDataArr() {
            int rows = this.dataGridView1.RowCount-1;
            string data = "";

            // make original data
            data = "[";

            for(int i=1; i<rows; i++) {
                if(IsAccggChitRow(i)) {
                    // Grid row 1 in month 3 with realincome "0" is left out, the same test
                    // MakeAccggDataArr applies before writing a row.
                    if(this.ii_month == 3 && i == 1 && this.dataGridView1.Rows[i].Cells["realincome"].Value.ToString() == "0") {
                    } else {
                        if(data != "[") {
                            data += ",";
                        }

                        // Each row sent adds 39 empty strings directly to the flat array, so two
                        // rows give 78 entries.
                        for(int j=0; j<39; j++) {
                            if(j == 0) {
                                data += "\"\"";
                            } else {
                                data += ",\"\"";
                            }
                        }
                    }
                }
            }
            data += "]";

            return data;
        }
    }
}
