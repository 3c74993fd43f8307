/*
 * Reads a bank statement file exported by one of many banks and turns it into five parallel lists:
 * date, memo, income, output and remaining balance. getDataByExcel picks a per-bank reader from
 * the prefix of the bank name. Each reader sets the shared connection's connection string, opens
 * the file through the Jet OLE DB provider in Excel 8.0 or HTML Import mode, fills a DataSet from
 * one table found by a schema query, and walks its rows by fixed column positions. Several readers
 * first rewrite the file into a temporary Unicode copy, sometimes cut down to one HTML table, and
 * some choose between two layouts by scanning the raw text for a marker string. The five lists and
 * ib_sendFile are instance state that the readers append to or set, and getDataByExcel then packs
 * the row count and the lists into one ArrayList.
 */
using System;
using System.Text;
using System.Data.Odbc;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms.VisualStyles;
using System.Collections;

namespace BankStatementImport
{
    /// <summary>
    /// Holds the results of one import. In every reader the five lists grow by one entry per
    /// accepted row, so the same index across them describes one transaction. Nothing in this class
    /// clears them, so an instance serves one file. A second getDataByExcel call on the same
    /// instance appends to the earlier rows, and in readers that reverse, it reverses those earlier
    /// rows again.
    /// </summary>
    public class BankStatementReader
    {
        /// <summary>
        /// Creates the lists, plus the one connection and command that the readers reuse. A reader
        /// replaces oleDbCommand1 with its own command but keeps using oleDbConnection1, changing
        /// only its connection string.
        /// </summary>
        public BankStatementReader()
        {
            // All five lists start empty. Index k in each of them will belong to the same
            // statement row.
            ial_date = new ArrayList();
            ial_memo = new ArrayList();
            ial_income = new ArrayList();
            ial_output = new ArrayList();
            ial_remain = new ArrayList();
            
            ib_sendFile = false;
            
            // The connection has no connection string yet. Each reader assigns one for the file it
            // reads before calling Open.
            oleDbConnection1 = new OleDbConnection();
            oleDbCommand1 = new OleDbCommand();
        }
        /// <summary>
        /// 문제가 되는 파일을 보내야 하는지 알려줍니다
        /// </summary>
        public bool checkSendFile()
        {
            // Read this after getDataByExcel. A reader reports a provider failure or a row failure
            // only by setting this flag and returning false, and the dispatcher does not look at
            // that bool.
            return ib_sendFile;
        }
        /// <summary>
        /// Returned unchanged by getVersion. Because it is static, every instance shares it.
        /// </summary>
        private static string is_version = "1.0#";
        
        /// <summary>
        /// 버전 정보를 알려줍니다.
        /// </summary>
        public static string getVersion()
        {
            return is_version;
        }

        /// <summary>
        /// Every reader reuses this one connection in turn. OleDbConnection accepts a new
        /// ConnectionString only while it is closed, so a reader has to leave it closed before the
        /// next one assigns its own.
        /// </summary>
        private OleDbConnection oleDbConnection1;
        
        /// <summary>
        /// Each reader replaces this with a command for its select statement and disposes it after
        /// the fill. Only getFromNH_Person executes it. In the other readers the adapter builds its
        /// own command from the same SQL text, and that command is what produces the rows.
        /// </summary>
        private OleDbCommand oleDbCommand1;

        /// <summary>
        /// Dates are strings built by stripping separators from the date cell, normally eight
        /// characters of year, month and day. The three amount lists hold boxed ints.
        /// </summary>
        private ArrayList ial_date;    // 거래일
        private ArrayList ial_memo;    // 적요
        private ArrayList ial_income;  // 입금액
        private ArrayList ial_output;  // 지출액
        private ArrayList ial_remain;  // 잔액

        /// <summary>
        /// Path of the statement file, set by getDataByExcel before it dispatches. Readers that
        /// take a file parameter receive this same value from their dispatcher.
        /// </summary>
        private string is_fileName = "";

        /// <summary>
        /// Set to true when the data provider cannot open the file, finds too few tables, cannot
        /// read the table, or a row throws outside the amount blocks. Nothing sets it back to false after construction, so
        /// once true it stays true for this instance.
        /// </summary>
        private bool ib_sendFile = false;

        /// <summary>
        /// Dispatches on the start of the bank name. StartsWith tests only the beginning, so text
        /// after a matching prefix does not matter, and the branches are tried top to bottom so the
        /// first match wins. An unmatched name shows a message and returns null, so callers must
        /// handle null. The chosen reader's bool is discarded, and the result is built from
        /// whatever the lists hold, including rows appended before a failure.
        /// </summary>
        public ArrayList getDataByExcel(string as_bankName, string as_fileName)
        {
            // This must be set before dispatch, because the readers take the path from this field,
            // not from a parameter.
            is_fileName = as_fileName;
            if (as_bankName.StartsWith("우리은행") == true)
            {
                getFromWoori();
            }
            else if (as_bankName.StartsWith("광주은행") == true)
            {
                getFromKJ();
            }
            else if (as_bankName.StartsWith("농협") == true)
            {          
                getFromNH();
             }
            else if (as_bankName.StartsWith("국민") == true)
            {          
                getFromKB();
             }
            else if (as_bankName.StartsWith("씨티은행") == true)
            {          
                getFromCiti();
             }
            else if (as_bankName.StartsWith("신한은행") == true)
            {          
                getFromSH();
             }
            else if (as_bankName.StartsWith("외환은행") == true)
            {          
                getFromKEB();
             }
            else if (as_bankName.StartsWith("경남은행") == true)
            {
                    
                getFromKN();
             }
            else if (as_bankName.StartsWith("하나은행") == true)
            {          
                getFromHana();
             }
            else if (as_bankName.StartsWith("기업은행") == true)
            {          
                getFromIBK();
             }
            else if (as_bankName.StartsWith("대구은행") == true)
             {
                getFromDGB();
             }
            else if (as_bankName.StartsWith("제일은행") == true)
            {          
                getFromSCFirst();
             }
            else if (as_bankName.StartsWith("우체국") == true)
            {          
                getFromEPost();
             }
            else if (as_bankName.StartsWith("신협") == true)
            {          
                getFromCU();
             }
            else if (as_bankName.StartsWith("새마을금고") == true)
            {          
                getFromKFCC();
             }
            else if (as_bankName.StartsWith("전북은행") == true)
            {          
                getFromJB();
             }
            else if (as_bankName.StartsWith("수협") == true)
            {          
                getFromSuHyup();
             }
            else if (as_bankName.StartsWith("부산") == true)
            {          
                getFromPusan();
             }
            else
            {
                // A null return means no reader ran and the lists are untouched.
                MessageBox.Show("고객센터 1500-0000 로 문의주십시오.", "알림");
                return null;
            }
            // Result layout by index: 0 is the row count as a boxed int, 1 dates, 2 memos, 3
            // income, 4 output, 5 remaining balance. Callers index into this, so the order must
            // not change. Income comes before output here, although most readers fill output
            // first.
            ArrayList lal_return = new ArrayList();
            
            // The count is taken from the date list. The lists themselves are added by reference,
            // not copied, so later appends on this instance show through the returned ArrayList.
            int li_cnt = ial_date.Count;
            lal_return.Add(li_cnt);

            lal_return.Add(ial_date);
            lal_return.Add(ial_memo);
            lal_return.Add(ial_income);
            lal_return.Add(ial_output);
            lal_return.Add(ial_remain);

            return lal_return;
        }
        public ArrayList getDataByOnline(string as_bankName, string as_type, string as_from, string as_to)
        {

            ial_date.Add("20120504");
            ial_date.Add("20120504");
            ial_date.Add("20120503");
            ial_date.Add("20120502");
            ial_date.Add("20120501");
            ial_date.Add("20120501");

            
            // Packs the lists in the same six-entry layout that getDataByExcel returns.
            ArrayList lal_return = new ArrayList();

            int li_cnt = ial_date.Count;
            lal_return.Add(li_cnt);

            lal_return.Add(ial_date);
            lal_return.Add(ial_memo);
            lal_return.Add(ial_income);
            lal_return.Add(ial_output);
            lal_return.Add(ial_remain);

            return lal_return;
        }

        /// <summary>
        /// Copies the file into a Unicode tmpFile.htm, opens the copy with HTML Import and reads
        /// the second table the schema lists. Column map: 0 date, 2 memo, 3 output, 4 income, 5
        /// balance. Column 1 is not read. Rows are reversed at the end.
        /// </summary>
        private bool getFromWoori()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";


            // The name is relative, so it resolves against the process's current directory.
            // Several other readers use the same name, so two imports running at once in one
            // directory would write into the same file.
            string ls_tmpFile = "tmpFile.htm";
            string ls_tmpStr = "";

            try
            {

                // The delete is needed because OpenOrCreate does not truncate. Writing a shorter
                // copy over an older, longer tmpFile.htm would leave the old file's tail after the
                // new text. File.Delete does not throw when the file is absent.
                File.Delete(ls_tmpFile);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                // The copy changes only the encoding. Each line is read in the system ANSI code
                // page and written back as UTF-16 with a byte-order mark. ReadLine drops the
                // original line endings and WriteLine writes CR LF in their place.
                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);

                // Peek returns -1 only at end of stream, so the loop copies every line, blank ones
                // included.
                while (lsr_file.Peek() > -1)
                {
                    ls_tmpStr = lsr_file.ReadLine();

                    lsr_tmpFile.WriteLine(ls_tmpStr);                    
                }
                // The writer must be closed before the provider opens the copy, because closing
                // flushes its buffer to disk. The later FileStream closes find the streams already
                // closed and do nothing.
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

            }
            catch (Exception e)
            {
                // Any IO failure in the copy lands here, and the warning tells the user the
                // workbook is open and must be closed before reading again. The half-written copy
                // is removed. ib_sendFile is left unchanged on this path.
                File.Delete(ls_tmpFile);
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // HTML Import exposes each table in the HTML file as a table. HDR=YES takes a table's
            // first row as column names, so that row is not returned as data, and IMEX=1 puts the
            // driver in import mode, where mixed columns are read as text. The Jet 4.0 provider is
            // available only to 32-bit processes.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";

            try
            {
                // A failed Open sets ib_sendFile and returns false. Close on a connection that
                // never opened does nothing.
                oleDbConnection1.Open(); 
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }           

               
            // Lists the provider's tables. The restriction array filters on the fourth schema
            // column, TABLE_TYPE, so only entries of type TABLE come back.
            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, 
                    new object[] { null, null, null, "TABLE" });
            try
            {
                // Index 1 selects the second entry the schema query returns. If the file yields
                // fewer than two tables, Rows[1] throws and the read is abandoned with ib_sendFile
                // set.
                ls_curtName = lst_book.Rows[1]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }              
            
            // The square brackets let a table name containing spaces or punctuation be used
            // exactly as the schema reported it.
            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            // The adapter builds and runs its own select from the SQL text. The connection is
            // already open, so Fill leaves it open, and it adds one DataTable to lds_data.
            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                // A Fill error is shown with the provider's own message, then the flag is set and
                // the connection closed.
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                // The adapter is disposed whether Fill succeeded or not. The DataSet it filled
                // stays usable after that.
                if (lda != null)
                    lda.Dispose();
            }
            // Fill created exactly one table here, so Tables[0] is the statement.
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            ls_tmpStr = "";
            
            oleDbCommand1.Dispose();
            
            // The connection is closed before the row loop, so only the in-memory DataTable is
            // read from here on. This is what lets the copy be deleted afterwards.
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            try
            {
                // Columns are read by position. A row with fewer than six columns throws
                // IndexOutOfRangeException, and the outer catch turns that into a failed read.
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;

                    // A row with a blank first cell is skipped before anything is appended, so all
                    // five lists stay the same length. A DBNull cell also converts to an empty
                    // string and is skipped.
                    if (dr[0].ToString().Trim() == "")
                    {
                        continue;
                    }
                    // Separators are removed, and the result is cut to eight characters only when
                    // it is longer. For example, "2013/11/30 14:05" becomes "20131130 14:05" and
                    // then "20131130". A value of eight characters or fewer is kept as it stands,
                    // so this reader does not throw on a short date.
                    ls_date = dr[0].ToString().Replace("-", "").Replace(".", "").Replace("/", "");

                    if (ls_date.Length > 8)
                        ls_date = ls_date.Substring(0, 8);

                    ial_date.Add(ls_date);
                 
                    ls_memo = dr[2].ToString();
                    ial_memo.Add(ls_memo);
                    
                    // li_temp is reset before each parse so a failed conversion records 0 rather
                    // than the previous column's amount. Commas, spaces and the 원 suffix are
                    // stripped, so "1,250,000원" becomes 1250000. A blank cell, a decimal point or
                    // a value beyond int range makes ToInt32 throw, and the cell counts as 0.
                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        ls_temp = "0";
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;                    
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        ls_temp = "0";
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[5].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        ls_temp = "0";
                    }
                    ial_remain.Add(li_temp);

                   
                }
            }
            catch (Exception e)
            {
                // A failure inside the row loop keeps every row appended before it. The caller
                // still receives those rows through getDataByExcel.
                File.Delete(ls_tmpFile);

                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            // The copy is removed only after the DataTable has been read and the connection
            // closed.
            File.Delete(ls_tmpFile);

            // All five lists are reversed together, so index k still describes one transaction,
            // now in the opposite order to the table's rows.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }
        /// <summary>
        /// Opens an Excel 8.0 workbook in place, without a temporary copy, and reads the first
        /// table the schema lists. Data rows start at the eighth row after the header. Column map:
        /// 0 date, 2 memo, 6 output, 7 income, 8 balance. Rows are reversed at the end.
        /// </summary>
        private bool getFromKJ()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            // Excel 8.0 with HDR=YES but without IMEX, so the first sheet row names the columns
            // and the driver infers each column's type from its cells.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "Excel 8.0;HDR=YES" + "\"";
            try
            {
                oleDbConnection1.Open(); 
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }           

               
            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type, 
                    new object[] { null, null, null, "TABLE" });
            try
            {
                // Index 0 is the first entry in the schema result. An empty result throws here and
                // the read is abandoned with ib_sendFile set.
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }              
            
            // The bracketed name is the sheet name exactly as the schema returned it, so no
            // quoting or suffixing is done here.
            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            // Fill runs the select on the connection opened above and leaves that connection open
            // for the Close that follows.
            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            try
            {
                // A row that throws outside the amount blocks, for example at the date cut, ends
                // the whole loop. The rows appended before it stay in the lists.
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // i is incremented first, so i < 8 skips data rows 1 to 7. The eighth row
                    // after the header is the first one read.
                    if (i < 8)
                        continue;

                    // A row whose income or balance cell reads "NaN" is skipped as a whole, before
                    // any list grows.
                    if (dr[7].ToString().Trim() == "NaN" || dr[8].ToString().Trim() == "NaN")
                        continue;

                    // Only slashes are removed before the cut, so "2013/11/30" becomes "20131130".
                    // Fewer than eight characters left makes Substring throw, which ends the read.
                    ls_date = dr[0].ToString().Replace("/", "").Substring(0, 8);
                    ial_date.Add(ls_date);

                    ls_memo = dr[2].ToString();
                    ial_memo.Add(ls_memo);

                    // Each amount block resets li_temp and catches its own conversion error, so a
                    // bad amount cell never ends the loop. It just records 0.
                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[6].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[7].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[8].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        // Only the balance column turns a blank cell into "0" before converting.
                        // The stored result is 0 either way, because the catch also records 0.
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                // The row loop's catch sets ib_sendFile but shows no message. The rows read so far
                // stay in the lists.
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }

        /// <summary>
        /// Chooses between two HTML layouts by scanning the raw text, read in the system ANSI code
        /// page, for a title string. Finding it sends the file to getFromNH_Person. Not finding it,
        /// or failing to read the file at all, sends it to getFromNH_Company. The method returns
        /// true in every case, whatever the chosen reader returns.
        /// </summary>
        private bool getFromNH()
        {
            string ls_file = is_fileName;
            string ls_temp;
            bool lb_company = false;

            try
            {
                // The file is opened here only to scan it. The chosen reader opens it again
                // through the provider.
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);

                while (lsr_file.Peek() > -1)
                {
                    ls_temp = lsr_file.ReadLine();

                    // The scan stops at the first line containing the marker, and the rest of the
                    // file is not read.
                    if (ls_temp.IndexOf("입출금거래내역조회") > -1)
                    {
                        lb_company = true;

                        break;
                    }
                }
                lsr_file.Close();

                lfsr_file.Close();
            }
            catch (Exception e)
            {
                // A read error here counts as "not found", so the other reader then tries the same
                // file and reports its own failure through ib_sendFile.
                lb_company = false;
            }

            // lb_company is false here, either because the marker was absent or because the scan
            // failed, and that routes the file to getFromNH_Company.
            if (lb_company == false)
            {
                getFromNH_Company(ls_file);
            }
            else
            {
                getFromNH_Person(ls_file);
            }
            return true;
        }
        /// <summary>
        /// Opens the statement file directly with HTML Import and reads the first table the schema
        /// lists. Rows are read until the first row whose first cell is empty. Column map: 1 date,
        /// 6 memo, 2 output, 3 income, 4 balance. Rows are reversed at the end.
        /// </summary>
        private bool getFromNH_Company(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";
            DataTable ldt_data;

            // No temporary copy is made here, so the provider reads the downloaded file in its own
            // encoding.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                // Index 0 is the first table. An empty schema result throws and the read is
                // abandoned.
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();            

            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            try
            {
                // The row number i is counted but does not limit which rows are read. Only the
                // empty-cell test below ends the loop.
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // This is break, not continue: the first row with an empty first cell ends the
                    // loop, so rows after it are never read. A DBNull cell also converts to an
                    // empty string and ends it.
                    if (dr[0].ToString() == "")
                        break;

                    // Dots, spaces, dashes and slashes are all removed before the cut. For
                    // example, "2013.11.30 14:05:10" becomes "2013113014:05:10" and then
                    // "20131130". Fewer than eight characters left makes Substring throw, which
                    // ends the read.
                    ls_date = dr[1].ToString().Replace(".", "").Replace(" ", "");

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    ls_date = ls_date.Replace(" ", "").Trim();
                    
                    int li_pos = ls_date.IndexOf("오");
                    ls_date = ls_date.Substring(0, 8);

                    ial_date.Add(ls_date);

                    // The memo comes from column 6, past the three amount columns read below.
                    ls_memo = dr[6].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        // A blank output cell is turned into "0" before conversion. The value
                        // stored is 0 in both that case and the catch.
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);

                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);
                    
                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                // Rows read before the failing row stay in the lists, and ib_sendFile records that
                // the file could not be read completely.
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            
            // All five lists are reversed together, keeping each index on one transaction.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }
        /// <summary>
        /// Reads the second table the schema lists, with HTML Import, and passes every row through
        /// without skipping any. Column map: 1 date, 6 memo, 2 output, 3 income, 4 balance. Rows
        /// are reversed at the end.
        /// </summary>
        private bool getFromNH_Person(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";


            String infile = as_file + "d2";
            String outfile = as_file + "d3";

            int li_cnt = 0;

            

            // The file is opened directly, without a temporary copy.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
                
            }
            catch (Exception e)
            {
                
                File.Delete(infile);
                File.Delete(outfile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                // Rows[1] is the second table. A file that yields only one table throws here and
                // the read is abandoned.
                ls_curtName = lst_book.Rows[1]["Table_Name"].ToString();


            }
            catch (Exception e)
            {
                File.Delete(infile);
                File.Delete(outfile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            
    
            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);


            // The reader is stepped to its end and closed before Fill. An OleDb connection serves
            // one open data reader at a time, so the adapter's query could not run on it while
            // this reader was still open.
            OleDbDataReader reader = oleDbCommand1.ExecuteReader();
            
            do
            {
                

            } while (reader.Read());
            reader.Close();
            oleDbCommand1.Dispose();
            
                DataSet lds_data = new DataSet();

                // The adapter runs the same select again, on the same still-open connection, and
                // loads the rows into a DataTable.
                OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
                try
                {
                    lda.AcceptChangesDuringFill = true;
                    lda.Fill(lds_data);

                }
                catch (Exception e)
                {

                    File.Delete(infile);
                    File.Delete(outfile);
                    ib_sendFile = true;
                    oleDbConnection1.Close();
                    return false;
                }
                finally
                {
                    if (lda != null)
                        lda.Dispose();
                }
                DataTable ldt_data = lds_data.Tables[0];

                int li_year = System.DateTime.Now.Year;

                oleDbCommand1.Dispose();

                oleDbConnection1.Close();

                li_cnt = 0;
                string ls_date = "";
                try
                {
                    // There is no header or blank-row check, so every row of the table goes
                    // through. A row whose column 1 holds fewer than eight characters after
                    // stripping throws at Substring, which ends the read and keeps the rows added
                    // before it.
                    foreach (DataRow dr in ldt_data.Rows)
                    {
                        li_cnt++;


                        // Dots, dashes and spaces are removed, so "2013-11-30 09:12" becomes
                        // "2013113009:12" and then "20131130". Slashes are not removed in this
                        // reader.
                        ls_date = dr[1].ToString().Replace(".", "").Replace("-", "").Replace(" ", "").Substring(0, 8);

                        ial_date.Add(ls_date);

                        // Same column positions as getFromNH_Company: memo from column 6, and
                        // amounts from columns 2, 3 and 4.
                        ls_memo = dr[6].ToString();
                        ial_memo.Add(ls_memo);

                        li_temp = 0;
                        try
                        {
                            ls_temp = dr[2].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            if (ls_temp.Trim() == "")
                            {
                                ls_temp = "0";
                            }
                            li_temp = System.Convert.ToInt32(ls_temp);

                        }
                        catch (Exception e)
                        {
                            string ls_msg = e.Message;

                            li_temp = 0;
                        }
                        ial_output.Add(li_temp);

                        li_temp = 0;
                        try
                        {
                            ls_temp = dr[3].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            li_temp = System.Convert.ToInt32(ls_temp);
                        }
                        catch (Exception e)
                        {
                            string ls_msg = e.Message;

                            li_temp = 0;
                        }
                        ial_income.Add(li_temp);

                        li_temp = 0;
                        try
                        {
                            ls_temp = dr[4].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            if (ls_temp.Trim() == "")
                            {
                                ls_temp = "0";
                            }
                            li_temp = System.Convert.ToInt32(ls_temp);
                        }
                        catch (Exception e)
                        {
                            string ls_msg = e.Message;

                            li_temp = 0;
                        }
                        ial_remain.Add(li_temp);
                    }
                }
                catch (Exception e)
                {
                    File.Delete(infile);
                    File.Delete(outfile);
                    ib_sendFile = true;
                    oleDbConnection1.Close();

                    return false;
                }
                
                // All five lists are reversed together after the loop completes. A failure inside
                // the loop returns before this point, so the rows stay in table order in that
                // case.
                ial_date.Reverse();
                ial_memo.Reverse();
                ial_output.Reverse();
                ial_income.Reverse();
                ial_remain.Reverse();

            return true;
        }

        /// <summary>
        /// Reads the file as UTF-8 looking for a column-heading string. If found, the file goes to
        /// getFromKB_Person, otherwise to getFromKB_Company. Unlike getFromNH, a read error here
        /// stops the import with the close-the-file warning.
        /// </summary>
        private bool getFromKB()
        {
            string ls_file = is_fileName;
            string ls_temp = "";
            bool lb_company = false;

            try
            {
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);

                // The scan decodes the file as UTF-8, so the marker matches only when the file's
                // bytes are UTF-8 text.
                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.UTF8);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);

                while (lsr_file.Peek() > -1)
                {
                    ls_temp = lsr_file.ReadLine();
                    Console.WriteLine(ls_temp);
                    if (ls_temp.IndexOf("보낸분/받는분") > -1)
                    {
                        lb_company = true;
                        // The streams are closed here and again after the loop. Closing a closed
                        // stream does nothing.
                        lsr_file.Close();
                        lfsr_file.Close();

                        break;
                    }
                }
                lsr_file.Close();
                lfsr_file.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // lb_company true means the heading marker was present, and that routes to
            // getFromKB_Person. The return value of either reader is not looked at.
            if (lb_company == true)
            {
                getFromKB_Person(ls_file);
            }
            else
            {
                getFromKB_Company(ls_file);
            }
            
            return true;
        }
        /// <summary>
        /// Opens the first sheet of an Excel 8.0 workbook, retrying with other extended properties
        /// if the first Open fails. Reading starts at the seventh row returned. Column map: 1 date,
        /// 7 (or 6) memo, 2 output, 3 income, 4 balance. Rows are reversed at the end.
        /// </summary>
        private bool getFromKB_Company(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";
            DataTable ldt_data;
            
            string ls_tmpFile = "tmpFile.htm";
            string ls_tmpStr = "";

            // First attempt: HDR=NO, so the first sheet row comes back as data with generic column
            // names. The row skip below counts that row.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "Excel 8.0;HDR=NO;IMEX=1"+ "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                // Fallback when the first Open throws: HDR=YES without IMEX. The header row is
                // then not returned, so the same six-row skip lands one sheet row further down.
                // Only a second failure sets ib_sendFile.
                oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                "Data Source=\"" + ls_file + "\";" +
                "Extended Properties=" + "\"" + "Excel 8.0;HDR=YES" + "\"";

                try
                {
                    oleDbConnection1.Open();
                }
                catch (Exception e2)
                {
                    ib_sendFile = true;

                    oleDbConnection1.Close();

                    return false;
                }
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                // The first table in the schema result is read. An empty result throws and ends
                // the read.
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;

                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            ldt_data = lds_data.Tables[0];

            ls_tmpStr = "";
            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // The first six rows returned are skipped (i runs 1 to 6). Under HDR=NO these
                    // are sheet rows 1 to 6, so reading starts at sheet row 7.
                    if (i < 7)
                        continue;

                    // Rows with a blank first cell are skipped, even though the date comes from
                    // column 1.
                    if (dr[0].ToString().Trim() == "")
                        continue;
                    
                    // Spaces, dashes and dots are removed before the cut. For example, "2013.11.30
                    // 14:05" becomes "2013113014:05" and then "20131130". Fewer than eight
                    // characters left makes Substring throw, which ends the read.
                    ls_date = dr[1].ToString().Trim().Replace(" ", "");

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    ls_date = ls_date.Substring(0, 8);

                    ial_date.Add(ls_date);

                    // Column 7 supplies the memo. When it holds nothing but spaces, column 6 is
                    // used instead.
                    ls_memo = dr[7].ToString();
                    if (ls_memo.Replace(" ", "") == "")
                        ls_memo = dr[6].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        // The output amount comes from column 2 and the income from column 3. Each
                        // conversion failure records 0 and the row is kept.
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;

                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;

                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        // The balance in column 4 is read as "0" when blank, so an empty balance
                        // cell records 0 without going through the catch.
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;

                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                File.Delete(ls_tmpFile);

                ib_sendFile = true;

                oleDbConnection1.Close();
                return false;
            }

            File.Delete(ls_tmpFile);

            // The lists are reversed only when the loop finished. A failure returns earlier with
            // the rows in table order.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }
        /// <summary>
        /// Cuts one HTML table out of the export in two passes through temporary files, then reads
        /// that table with HTML Import. Column map: 0 date, 3 (or 2) memo, 4 output, 5 income, 6
        /// balance. Rows are reversed at the end.
        /// </summary>
        private bool getFromKB_Person(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            bool lb_start = false;
            string ls_memo = "";
            
            // Both temporaries use relative names in the current directory. tmpFile.htm is shared
            // with other readers.
            string ls_tmpFile = "tmpFile.htm";
            string ls_tmpFile2 = "tmpFile2.htm";
            


            string ls_tmpStr = "";
            try
            {
                // Both temporaries are removed first, because OpenOrCreate reuses an existing file
                // without truncating it.
                File.Delete(ls_tmpFile);
                File.Delete(ls_tmpFile2);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                // The source is read as UTF-8 here, and the first copy is written as UTF-16.
                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.UTF8);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);

                while (lsr_file.Peek() > -1)
                {
                    ls_tmpStr = lsr_file.ReadLine();

                    // A line break goes after every '>', so each written line ends at the first
                    // tag close it holds. This lets the second pass find the table's opening tag
                    // and its "</table" on separate lines, however the export wrapped its HTML.
                    // Example: "<tr><td>1</td>" becomes the lines "<tr>", "<td>", "1</td>" and an
                    // empty line.
                    ls_tmpStr = ls_tmpStr.Replace(">", ">\r\n");
                    lsr_tmpFile.WriteLine(ls_tmpStr);                    
                }
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

                // The second pass reads the first copy and writes only the wanted table into
                // tmpFile2.htm.
                File.Delete(ls_tmpFile2);
                FileStream lfsr_file2 = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile2 = new FileStream(ls_tmpFile2, FileMode.OpenOrCreate, FileAccess.Write);

                // This StreamReader constructor detects a byte-order mark, so the UTF-16 copy
                // written above is read as UTF-16 even though Encoding.Default is passed.
                StreamReader lsr_file2 = new StreamReader(lfsr_file2, Encoding.Default);
                StreamWriter lsr_tmpFile2 = new StreamWriter(lfsr_tmpFile2, Encoding.Unicode);

                lsr_file2.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile2.BaseStream.Seek(0, SeekOrigin.Begin);
                int li_cnt = 0;
                while (lsr_file2.Peek() > -1)
                {
                    ls_tmpStr = lsr_file2.ReadLine();
                    
                    // This counts lines carrying this exact table opening tag, with its attributes
                    // single-quoted and in this order. Any difference in the export's attribute
                    // text means the count never reaches two and the copy stays empty.
                    if (ls_tmpStr.IndexOf("<table width='605' border='1' cellspacing='1' cellpadding='4'>") > -1)
                        li_cnt++;

                    // The second matching tag turns copying on, and that line is itself written.
                    // Once on, copying stays on, even if a third such tag follows.
                    if (li_cnt == 2)
                    {
                        lb_start = true;
                    }
                    if (lb_start)
                    {
                        lsr_tmpFile2.WriteLine(ls_tmpStr);
                    }

                    if (lb_start)
                    {
                        // Copying stops at the first line containing "</table" from the start
                        // point on, and that line is written before the break. tmpFile2.htm
                        // therefore runs from the second table's opening tag to the first closing
                        // tag after it.
                        if (ls_tmpStr.IndexOf("</table") > -1)
                        {                          
                            break;
                        }
                    }
                    
                }
                lsr_file2.Close();
                lsr_tmpFile2.Close();
                lfsr_file2.Close();
                lfsr_tmpFile2.Close();

            }
            catch (Exception e)
            {
                // Both temporaries are removed before the warning. ib_sendFile is not set for file
                // errors.
                File.Delete(ls_tmpFile);
                File.Delete(ls_tmpFile2);
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // HTML Import opens the single-table copy, so Rows[0] below is that table.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile2 + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";

            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                // An empty schema result means the copy held no recognizable table, and the read
                // is abandoned with ib_sendFile set.
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];
            
            int li_year = System.DateTime.Now.Year;

            ls_tmpStr = "";
            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            lb_start = false;

            string ls_date = "";
            string ls_date1 = "";
            int li_pos = 0;
                try
                {
                    foreach (DataRow dr in ldt_data.Rows)
                    {
                        // Rows with a blank first cell are skipped. The first cell also holds the
                        // date in this layout.
                        if (dr[0].ToString().Trim() == "") continue;
                        

                        ls_date = dr[0].ToString().Trim().Replace(" ", "");

                        ls_date = ls_date.Replace("-", "").Trim();
                        ls_date = ls_date.Replace("/", "").Trim();
                        ls_date = ls_date.Replace(".", "").Trim();


                        // The date format is chosen by where 오 (the first letter of the AM/PM
                        // marker) falls once spaces, dashes, slashes and dots are gone.
                        // "2012.05.04 오후 3:10" becomes "20120504오후3:10"; 오 is at index 8, so
                        // "20120504" is kept. "12.05.04 오전 9:00" becomes "120504오전9:00"; 오 is at
                        // index 6, so "20" + "120504" is stored. A date of eight characters without 오
                        // ("20120504") is kept as it is. Fewer than six characters left
                        // throws, and the read fails.
                        li_pos = ls_date.IndexOf("오");

                        
                        if (li_pos > 7 || ls_date.Length == 8)
                        {
                            ls_date1 = ls_date.Substring(0, 8);
                        }
                        else
                        {
                            ls_date1 = "20" + ls_date.Substring(0, 6);
                        }



                        ial_date.Add(ls_date1);

                        // Column 3 gives the memo. When it is blank after trimming, column 2 is
                        // used.
                        ls_memo = dr[3].ToString().Trim();

                        if (ls_memo.Trim() == "")
                        {
                            ls_memo = dr[2].ToString().Trim();
                        }
                        ial_memo.Add(ls_memo);

                        li_temp = 0;
                        try
                        {
                            // The output amount is in column 4 and the income in column 5. A
                            // failed conversion records 0 and the row is kept.
                            ls_temp = dr[4].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            li_temp = System.Convert.ToInt32(ls_temp);
                        }
                        catch (Exception e)
                        {
                            string ls_msg = e.Message;

                            li_temp = 0;
                        }

                        ial_output.Add(li_temp);

                        li_temp = 0;
                        try
                        {
                            ls_temp = dr[5].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            li_temp = System.Convert.ToInt32(ls_temp);
                        }
                        catch (Exception e)
                        {

                        li_temp = 0;
                        }
                        ial_income.Add(li_temp);

                        li_temp = 0;
                        try
                        {
                            ls_temp = dr[6].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            if (ls_temp.Trim() == "")
                            {
                                ls_temp = "0";
                            }
                            li_temp = System.Convert.ToInt32(ls_temp);
                        }
                        catch (Exception e)
                        {

                        li_temp = 0;
                        }
                        ial_remain.Add(li_temp);
                    }
                }
                catch (Exception e)
                {
                    ib_sendFile = true;
                    oleDbConnection1.Close();

                    return false;
                }
            
            // The lists are reversed together once the loop completes.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }

        /// <summary>
        /// Opens the first sheet of an Excel 8.0 workbook in place and keeps the rows in table
        /// order, without reversing. A row with a blank date cell gets the date of the row before
        /// it. Column map: 0 date, 3 memo, 4 output, 5 income, 6 balance.
        /// </summary>
        private bool getFromCiti()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            string ls_tmpFile = ls_file + "tmp";
            string ls_tmpStr = "";

            // HDR=YES without IMEX, so the first sheet row becomes the column names.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "Excel 8.0;HDR=YES" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                // The first table in the schema result is read. An empty result throws and ends
                // the read.
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            ls_tmpStr = "";
            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            string ls_date1 = "";
            try
            {
                // No row is skipped for being blank. A row without a date still adds an entry to
                // all five lists.
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // i < 2 skips only the first data row after the header.
                    if (i < 2)
                        continue;                                        

                    // Dashes, slashes and dots are removed, so "2013-11-30" becomes "20131130".
                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();

                    // ls_date1 lives outside the loop and is only reassigned for a non-blank date.
                    // A blank date cell therefore repeats the previous stored date, and before any
                    // dated row it keeps its initial value.
                    if(ls_date.Trim() != "")
                        ls_date1 = ls_date.Substring(0, 8); 
                    ial_date.Add(ls_date1);

                    // The memo comes from column 3, so columns 1 and 2 are not read.
                    ls_memo = dr[3].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        // Backslashes are stripped from the two amount columns along with commas
                        // and spaces. For example, "\12,000" gives 12000, not 0.
                        ls_temp = dr[4].ToString().Replace(",", "").Replace("\\", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[5].ToString().Replace(",", "").Replace("\\", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[6].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        // A blank balance cell is read as "0" before the conversion.
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);

                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            File.Delete(ls_tmpFile);

            // The rows stay in the order the sheet lists them, because no Reverse is applied in
            // this reader.
            return true;
        }
        
        /// <summary>
        /// Scans the file, in the ANSI code page, for an authoring-tag string. If found,
        /// getFromSH_Excel reads it. Otherwise getFromSH_HTML does, and that is also the path when
        /// the scan itself fails. Both readers open the file with the Excel 8.0 driver, with
        /// different row skips and columns.
        /// </summary>
        private bool getFromSH()
        {
            string ls_file = is_fileName;            
            string ls_temp;
            bool lb_company = false;

            try
            {
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);

                while (lsr_file.Peek() > -1)
                {
                    ls_temp = lsr_file.ReadLine();

                    // The scan stops at the first line containing the marker.
                    if (ls_temp.IndexOf("Microsoft Office9 User") > -1)
                    {
                        lb_company = true;

                        break;
                    }
                }
                lsr_file.Close();

                lfsr_file.Close();
            }
            catch (Exception e)
            {
                lb_company = false;
            }

            // lb_company false covers both an absent marker and a failed scan. The method returns
            // true whichever reader ran.
            if (lb_company == false)
            {
                getFromSH_HTML(ls_file);
            }
            else 
            {
                getFromSH_Excel(ls_file);
            }
            return true;
        }
        /// <summary>
        /// Opens the first sheet with HDR=YES and reads every data row. Column map: 0 date, 4 memo,
        /// 3 output, 2 income, 5 balance. Rows are reversed at the end.
        /// </summary>
        private bool getFromSH_Excel(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            // No IMEX here, so column types are inferred from the cells.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "Excel 8.0;HDR=YES" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            try
            {
                // No rows are skipped. A row whose date cell yields fewer than eight characters, a
                // blank one included, throws at Substring and ends the read, leaving earlier rows
                // in the lists.
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                                    
                    // Dashes, slashes and dots are removed, so "2013.11.30" becomes "20131130".
                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    ls_date = ls_date.Substring(0, 8);

                    ial_date.Add(ls_date);

                    ls_memo = dr[4].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        // Output comes from column 3 and income from column 2, the reverse of the
                        // order of many other layouts.
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[5].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            // The lists are reversed together after a complete loop.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }
        /// <summary>
        /// Opens the file with the Excel 8.0 driver and IMEX=1, and reads the first table the
        /// schema lists. Rows start at the seventh data row, and blank rows and rows repeating the
        /// date heading are passed over. Column map: 0 date, 5 memo, 3 output, 4 income, 6 balance.
        /// Rows are reversed at the end.
        /// </summary>
        private bool getFromSH_HTML(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            // IMEX=1 puts the driver in import mode, so mixed columns come back as text.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "Excel 8.0;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // i < 7 skips the first six data rows.
                    if (i < 7)
                        continue;
                    if (dr[0].ToString().Trim() == "")
                        continue;
                    // A row whose first cell is exactly the date column's heading text is skipped,
                    // so a heading row appearing among the data is not read as a transaction.
                    if (dr[0].ToString().Trim() == "거래일자")
                        continue;

                    // Dashes, slashes and dots are removed before the eight-character cut. For
                    // example, "2013/11/30 14:05" becomes "20131130 14:05" and then "20131130".
                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    ls_date = ls_date.Substring(0, 8);

                    ial_date.Add(ls_date);


                    // The memo comes from column 5, and the amounts from columns 3, 4 and 6.
                    ls_memo = dr[5].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[6].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            // The lists are reversed together once the loop completes.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }

        /// <summary>
        /// Scans the file, in the ANSI code page, for a title string. If found, getFromKEB_Year
        /// reads it, otherwise getFromKEB_Standard does. A read error here stops the import with
        /// the close-the-file warning.
        /// </summary>
        private bool getFromKEB()
        {
            string ls_file = is_fileName;
            string ls_temp = "";

            bool lb_year = false;

            try
            {
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);

                while (lsr_file.Peek() > -1)
                {
                    ls_temp = lsr_file.ReadLine();

                    // The scan closes both streams and leaves the loop at the first line
                    // containing the title.
                    if (ls_temp.IndexOf("최근1년이내거래내역조회") > -1)
                    {
                        lb_year = true;
                        lsr_file.Close();
                        lfsr_file.Close();

                        break;
                    }
                }
                lsr_file.Close();

                lfsr_file.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }


            // The method returns true whichever reader ran and whatever that reader returned.
            if (lb_year == true)
            {
                getFromKEB_Year(ls_file);
            }
            else
            {
                getFromKEB_Standard(ls_file);
            }
            return true;
        }
        /// <summary>
        /// Reads the second table the schema lists through HTML Import, opening the file directly.
        /// It skips the first four data rows and the total row, and keeps rows in table order
        /// without reversing. Column map: 0 date, 5 memo, 2 output, 3 income, 4 balance.
        /// </summary>
        private bool getFromKEB_Year(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            // HTML Import with HDR=YES, so each table's first row supplies the column names.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                // Rows[1] is the second table. Fewer than two tables throws and ends the read.
                ls_curtName = lst_book.Rows[1]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();            
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            int li_pos = 0;
            try
            {
                // A row that throws outside the amount blocks ends the loop, and the rows appended
                // before it stay in the lists.
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // i < 5 skips the first four rows returned after the header row.
                    if (i < 5)
                        continue;
                    // Only a row whose first cell is exactly the total label is skipped. A cell
                    // that merely contains that label goes through.
                    if (dr[0].ToString().Trim() == "합계")
                        continue;

                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();   

                    
                    // A space after index 7 means the value starts with a four-digit year.
                    // "2012-05-04 10:23" becomes "20120504 10:23"; the space is at 8, so
                    // "20120504" is stored. "12/05/04 10:23" becomes "120504 10:23"; the space is
                    // at 6, so "20" + "120504" is stored. A value of eight characters with no
                    // space ("20120504") is kept as it is.
                    li_pos = ls_date.IndexOf(" ");

                    
                    if (li_pos > 7 || ls_date.Length == 8)
                    {
                        ls_date = ls_date.Substring(0, 8);  
                    }
                    else
                        ls_date = "20" + ls_date.Substring(0, 6);

                    ial_date.Add(ls_date);


                    // The memo comes from column 5, after the three amount columns.
                    ls_memo = dr[5].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            // Rows stay in table order because no Reverse is applied here.
            return true;
        }
        /// <summary>
        /// Rewrites the export into a cleaner HTML copy beside the source file, then reads the
        /// second table of that copy through HTML Import. Rows that are blank or the total row are
        /// skipped. Column map: 0 date, 2 memo, 3 output, 4 income, 5 balance. Rows stay in table
        /// order.
        /// </summary>
        private bool getFromKEB_Standard(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";
            DataTable ldt_data;

            // The copy's path is the source path with "tmp" appended, so it sits in the source
            // file's folder, not in the current directory.
            string ls_tmpFile = ls_file + "tmp";
            bool lb_start = false;
            string ls_tmpStr = "";
            int li_pos = 0;
            try
            {
                // The copy is deleted first, because OpenOrCreate would not truncate a longer
                // leftover file.
                File.Delete(ls_tmpFile);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);

                while (lsr_file.Peek() > -1)
                {
                    li_pos = 0;
                    ls_tmpStr = lsr_file.ReadLine();

                    // Lines before the one holding "<body" are not written. That line and every
                    // line after it are. The clean-up replacements below run on every line,
                    // whether or not it is written.
                    li_pos = ls_tmpStr.IndexOf("<body");
                    if (li_pos > -1)
                        lb_start = true;

                    // Spreadsheet-specific attributes and markers are blanked out. The longer
                    // "x:str=" and "x:num=" are replaced before the bare "x:str" and "x:num". In
                    // the other order the bare form would match first and leave a stray "="
                    // behind.
                    ls_tmpStr = ls_tmpStr.Replace("x:str=", " ").Replace("x:num=", " ").Replace("x:str", " ").Replace("x:num", " ").Replace("</body></html>", " ");
                    ls_tmpStr = ls_tmpStr.Replace("<![if supportMisalignedColumns]>", " ").Replace("<![endif]>", " ");                    
                    // Double quotes become single quotes before the style replacements, whose
                    // patterns are written with single quotes. In the other order those
                    // replacements would find nothing to match.
                    ls_tmpStr = ls_tmpStr.Replace("\"", "'");                    
                    ls_tmpStr = ls_tmpStr.Replace("style='mso-number-format:'\\@';' x:str", " ");
                    ls_tmpStr = ls_tmpStr.Replace("style='border-collapse:collapse;table-layout:fixed;'"," ");
                    ls_tmpStr = ls_tmpStr.Replace("style='mso-number-format:'\\@';'", " ");
                    // An empty style attribute, which the quote conversion turns from style=""
                    // into style='', is blanked as well.
                    ls_tmpStr = ls_tmpStr.Replace("style=''", " ");
                               
                    if (lb_start)
                    {
                       lsr_tmpFile.WriteLine(ls_tmpStr);                            
                    }
                }
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // The provider opens the cleaned copy, not the original file.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open(); 
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }            


            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {

                // The second table listed in the copy is read. Fewer than two tables throws, and
                // the copy is deleted.
                ls_curtName = lst_book.Rows[1]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_table = lds_data.Tables[0];
            ldt_data = ldt_table;

            li_pos = 0;
            int li_year = System.DateTime.Now.Year;

            ls_tmpStr = "";
            oleDbCommand1.Dispose();       
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            int li_pos1 = 0;
            try
            {
                // Each row is checked before any list grows, so a skipped row leaves all five
                // lists unchanged.
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // The total row and rows with a blank first cell are skipped.
                    if (dr[0].ToString().Trim() == "합계")
                        continue;
                    if (dr[0].ToString().Trim() == "")
                        continue;

                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    // The date is split on its first space. For example, "2013.11.30 14:05"
                    // becomes "20131130 14:05", the space is at 8, and "20131130" is kept.
                    // "13/11/30" becomes "131130", with no space and six characters, so "20" +
                    // "131130" gives "20131130".
                    li_pos1 = ls_date.IndexOf(" ");

                    if (li_pos1 > 7 || ls_date.Length == 8)
                    {
                        ls_date = ls_date.Substring(0, 8);
                    }
                    else
                        ls_date = "20" + ls_date.Substring(0, 6);

                    ial_date.Add(ls_date);


                    // Column 2 gives the memo in this layout, ahead of the amount columns.
                    ls_memo = dr[2].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[5].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);

                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            // Rows stay in table order because no Reverse is applied here.
            return true;
        }
        /// <summary>
        /// Opens the first sheet of an Excel 8.0 workbook with IMEX=1 in place. Each row carries
        /// one amount in column 3 and a type label in column 2, and the label decides whether the
        /// amount is income or output. Rows stay in table order.
        /// </summary>
        private bool getFromKN()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            // IMEX=1 puts the driver in import mode, so the label and amount columns come back as
            // text.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "Excel 8.0;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            try
            {
                // A row that throws outside the amount blocks, for example at the date cut, ends
                // the read with the earlier rows kept.
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // IndexOf skips any row whose first cell contains the total label anywhere in
                    // it, not only an exact match.
                    if (dr[0].ToString().IndexOf("합계") > -1)
                        continue;


                    // Only dots are removed. For example, "2013.11.30 14:05" gives "20131130". A
                    // shorter value throws at Substring and ends the read.
                    ial_date.Add(dr[0].ToString().Replace(".", "").Substring(0,8));

                    // The memo comes from column 5.
                    ls_memo = dr[5].ToString();
                    ial_memo.Add(ls_memo);

                    // The amount goes to income, with 0 in output, only when the label is exactly
                    // the deposit label after trimming. Any other label, blank included, sends it
                    // to output with 0 in income. Both lists grow by one either way, which keeps
                    // them aligned.
                    if (dr[2].ToString().Trim() == "입금")
                    {
                        li_temp = 0;
                        try
                        {
                            ls_temp = dr[3].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            li_temp = System.Convert.ToInt32(ls_temp);
                        }
                        catch (Exception e)
                        {
                            string ls_msg = e.Message;
                            li_temp = 0;
                        }
                        ial_income.Add(li_temp);
                        ial_output.Add(0);
                    }
                    else
                    {
                        // In this branch a blank amount is turned into "0" first. The stored value
                        // is 0 in that case either way.
                        li_temp = 0;
                        try
                        {
                            ls_temp = dr[3].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            if (ls_temp.Trim() == "")
                            {
                                ls_temp = "0";
                            }
                            li_temp = System.Convert.ToInt32(ls_temp);
                        }
                        catch (Exception e)
                        {
                            string ls_msg = e.Message;
                            li_temp = 0;
                        }
                        ial_output.Add(li_temp);
                        ial_income.Add(0);
                    }

                    // The balance comes from column 4, whichever branch handled the amount.
                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        li_temp = 0;
                    }                    
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            // Rows stay in table order because no Reverse is applied here.
            return true;
        }

        /// <summary>
        /// Scans the file, in the ANSI code page, for a title string. If found, getFromHana_Company
        /// reads the file, otherwise getFromHana_Pesron does. A read error here stops the import
        /// with the close-the-file warning.
        /// </summary>
        private bool getFromHana()
        {
            string ls_file = is_fileName;
            
            string ls_temp;
            bool lb_company = false;

            try
            {
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);

                while (lsr_file.Peek() > -1)
                {
                    ls_temp = lsr_file.ReadLine();

                    // The scan stops at the first line containing the title.
                    if (ls_temp.IndexOf("거래내역조회") > -1)
                    {
                        lb_company = true;

                        break;
                    }
                }
                lsr_file.Close();

                lfsr_file.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // lb_company false routes to getFromHana_Pesron. The method returns true whichever
            // reader ran.
            if (lb_company == false)
            {
                getFromHana_Pesron(ls_file);
            }
            else
            {
                getFromHana_Company(ls_file);
            }
            return true;
        }
        /// <summary>
        /// Reads the second table the schema lists through HTML Import, opening the file directly.
        /// Rows with a blank first cell are skipped. Column map: 1 date, 2 memo, 4 output, 3
        /// income, 5 balance. Rows are reversed at the end.
        /// </summary>
        private bool getFromHana_Company(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                // Rows[1] is the second table. Fewer than two throws and ends the read.
                ls_curtName = lst_book.Rows[1]["Table_Name"].ToString();          
                
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // The blank test looks at column 0, while the date comes from column 1.
                    if (dr[0].ToString().Trim() == "")
                        continue;

                    // Spaces, dashes, slashes and dots are removed before the cut. For example,
                    // "2013-11-30 14:05:09" becomes "2013113014:05:09" and then "20131130".
                    ls_date = dr[1].ToString().Trim().Replace(" ","");

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    
                    int li_pos = ls_date.IndexOf("오");
                    ls_date = ls_date.Substring(0, 8);

                    ial_date.Add(ls_date);

                    // The memo comes from column 2.
                    ls_memo = dr[2].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        // Output is read from column 4 and income from column 3.
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[5].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            
            // The lists are reversed together after a complete loop.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }
        /// <summary>
        /// Opens the first sheet of an Excel 8.0 workbook. Column 3 is tried as income and column 4
        /// as output, and only one of them is kept per row. Column map: 0 date, 2 memo, 5 balance.
        /// Rows stay in table order.
        /// </summary>
        private bool getFromHana_Pesron(string as_file)
        {            
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            // HDR=YES without IMEX, so column types are inferred from the cells.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "Excel 8.0;HDR=YES" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // Skips the first five data rows, rows with a blank first cell and the total
                    // row.
                    if (i < 6)
                        continue;
                    if (dr[0].ToString().Trim() == "")
                        continue;
                    if (dr[0].ToString().Trim() == "합계")
                        continue;

                    // Slashes and dashes are removed before the cut, so "2013/11/30" gives
                    // "20131130". Fewer than eight characters left throws and ends the read.
                    ial_date.Add(dr[0].ToString().Replace("/", "").Replace("-", "").Substring(0,8));

                    // The memo comes from column 2.
                    ls_memo = dr[2].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    // A non-zero column 3 is taken as income, and column 4 is not read at all.
                    // Only when column 3 gives 0 (blank, zero or unparsable) is column 4 read as
                    // output. Example: "50,000" and "" give income 50000 and output 0, while ""
                    // and "12,000" give income 0 and output 12000.
                    if (li_temp != 0)
                    {
                        ial_income.Add(li_temp);
                        ial_output.Add(0);
                    }
                    else
                    {
                        // In this branch the income entry is 0 and the output comes from column 4.
                        li_temp = 0;
                        try
                        {
                            ls_temp = dr[4].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            li_temp = System.Convert.ToInt32(ls_temp);
                        }
                        catch (Exception e)
                        {
                            string ls_msg = e.Message;
                            li_temp = 0;
                        }
                        ial_output.Add(li_temp);
                        ial_income.Add(0);
                    }
                    
                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[5].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            // Rows stay in table order because no Reverse is applied here.
            return true;
        }

        /// <summary>
        /// Keeps only the part of the HTML export from the heading line onward, puts a table
        /// opening in front of it, and reads the result through HTML Import. Column map: 1 date, 5
        /// memo, 2 output, 3 income, 4 balance. Rows are reversed at the end.
        /// </summary>
        private bool getFromIBK()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            // This is the shared relative tmpFile.htm in the current directory.
            string ls_tmpFile = "tmpFile.htm";
            string lb_num = "";
            int li_pos = 0;
            bool lb_staet = false;
            try
            {
                // The copy is deleted first because OpenOrCreate would not truncate a longer
                // leftover file.
                File.Delete(ls_tmpFile);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);



                while (lsr_file.Peek() > -1)
                {
                    li_pos = 0;
                    lb_num = lsr_file.ReadLine();

                    // The trigger is the first line containing the date-time heading text followed
                    // by a closing tag.
                    li_pos = lb_num.IndexOf("거래일시</");

                    if (li_pos > -1)
                    {
                        // The prefix gives the import a table and a row to start from, since
                        // nothing before this line is copied. The row opens with one extra empty
                        // cell ahead of the heading line's own cells.
                        lb_num = "<table><TR><TD style='border-top:none'></TD>" + lb_num;
                        lb_staet = true;
                    }

                    // Once lb_staet is set it stays true, so copying continues to the end of the
                    // file.
                    if (lb_staet)
                    {
                        lsr_tmpFile.WriteLine(lb_num);
                    }


                }
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // HTML Import opens the trimmed copy, with HDR=YES and IMEX=1.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                // The first table of the copy is read. An empty schema result ends the read.
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];
            li_pos = 0;
            int li_year = System.DateTime.Now.Year;

            lb_num = "";
            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            int li_date = 0;
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // Rows with a blank first cell are skipped, while the date comes from column
                    // 1.
                    if (dr[0].ToString().Trim() == "")
                        continue;

                    ls_date = dr[1].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    
                    // The date is split on its first space and checked for a leading "2". For
                    // example, "2013.11.30 09:41" becomes "20131130 09:41", the space is at 8, and
                    // the first eight characters are kept. "20131130" has no space but starts with
                    // "2", so the first eight are kept. "13-11-30" becomes "131130", so "20" +
                    // "131130" is stored.
                    li_date = ls_date.IndexOf(" ");

                    if(li_date > 7)
                    {
                        ls_date = ls_date.Substring(0, 8);
                    }
                    else
                    {
                        if (ls_date.StartsWith("2"))
                        {   
                            ls_date = ls_date.Substring(0, 8);
                        }
                        else
                            ls_date = "20" + ls_date.Substring(0, 6);
                    }
                    ial_date.Add(ls_date);

                    // The memo comes from column 5, after the amounts in columns 2 to 4.
                    ls_memo = dr[5].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
        
            // The lists are reversed together after a complete loop.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }
        /// <summary>
        /// Does the same HTML preparation as getFromIBK, writing the same tmpFile.htm, but with a
        /// different column map: 1 date, 6 memo, 3 output, 4 income, 5 balance. Rows stay in table
        /// order.
        /// </summary>
        private bool getFromDGB()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            string ls_tmpFile = "tmpFile.htm";
            string lb_num = "";
            int li_pos = 0;
            bool lb_staet = false;
            try
            {
                File.Delete(ls_tmpFile);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);



                while (lsr_file.Peek() > -1)
                {
                    li_pos = 0;
                    lb_num = lsr_file.ReadLine();

                    // Copying starts at the line containing the date-time heading text followed by
                    // a closing tag, and continues to the end of the file.
                    li_pos = lb_num.IndexOf("거래일시</");

                    if (li_pos > -1)
                    {
                        lb_num = "<table><TR><TD style='border-top:none'></TD>" + lb_num;
                        lb_staet = true;
                    }

                    if (lb_staet)
                    {
                        lsr_tmpFile.WriteLine(lb_num);
                    }


                }
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

            }
            catch (Exception e)
            {
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // HTML Import opens the trimmed copy, not the source file.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];
            li_pos = 0;
            int li_year = System.DateTime.Now.Year;

            lb_num = "";
            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            int li_date = 0;
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    if (i < 1)
                        continue;
                    // Every row is read, with no blank-row test. The date cut below throws on a
                    // value too short for it, which ends the read.
                    ls_date = dr[1].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();

                    // The date handling is the same as in getFromIBK: split on the first space,
                    // then check for a leading "2".
                    li_date = ls_date.IndexOf(" ");

                    if (li_date > 7)
                    {
                        ls_date = ls_date.Substring(0, 8);
                    }
                    else
                    {
                        if (ls_date.StartsWith("2"))
                        {
                            ls_date = ls_date.Substring(0, 8);
                        }
                        else
                            ls_date = "20" + ls_date.Substring(0, 6);
                    }
                    ial_date.Add(ls_date);

                    // The memo comes from column 6, one column further right than in getFromIBK,
                    // and each amount is also one column further right.
                    ls_memo = dr[6].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[5].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            // Rows stay in table order because no Reverse is applied here.
            return true;
        }
        /// <summary>
        /// Scans the file, in the ANSI code page, for a main-content div. If found, the file is an
        /// HTML page read by getFromSCFirst2. Otherwise it is opened as a workbook by
        /// getFromSCFirst1.
        /// </summary>
        private bool getFromSCFirst()
        {
            string ls_file = is_fileName;
            string ls_temp;
            bool lb_company = false;

            try
            {
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);

                while (lsr_file.Peek() > -1)
                {
                    ls_temp = lsr_file.ReadLine();

                    // The marker is matched with its double quotes, exactly as written in the
                    // page.
                    if (ls_temp.IndexOf("<div id=\"mainContent\">") > -1)
                    {
                        lb_company = true;

                        break;
                    }
                }
                lsr_file.Close();

                lfsr_file.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // The method returns true whichever reader ran and whatever that reader returned.
            if (lb_company == true)
            {
                getFromSCFirst2(ls_file);
            }
            else
            {
                getFromSCFirst1(ls_file);
            }
            
            return true;
        }
        /// <summary>
        /// Replaces the data table's opening line with a bare &lt;table&gt; and the closing line
        /// with a bare &lt;/table&gt;, copies from that point on, and reads the copy through HTML
        /// Import with HDR=NO. Column map: 0 date, 5 memo, 1 output, 2 income, 3 balance. Rows stay
        /// in table order.
        /// </summary>
        private bool getFromSCFirst2(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            string ls_tmpFile = "tmpFile.htm";
            string lb_num = "";
            int li_pos = 0;
            bool lb_staet = false;
            try
            {
                File.Delete(ls_tmpFile);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);



                while (lsr_file.Peek() > -1)
                {
                    li_pos = 0;
                    lb_num = lsr_file.ReadLine();

                    // The full opening-tag text is matched, spacing included. If the export's
                    // attribute text differs, copying never starts and the copy is empty.
                    li_pos = lb_num.IndexOf("<table cellSpacing='0' cellPadding='0' style=' border-spacing:0; border-collapse:collapse; '>");

                    if (li_pos > -1)
                    {
                        // The whole line is replaced, so anything else on it is dropped. The bare
                        // tag is what the import sees as the table's start.
                        lb_num = "<table>";
                        lb_staet = true;
                    }

                    // A line starting with this run of closing tags is cut down to a single
                    // </table>, so the copy closes only the one table it opened.
                    if (lb_num.StartsWith("</table></div></td></tr></table>"))
                    {
                        lb_num = "</table>";
                    }

                    if (lb_staet)
                    {
                        lsr_tmpFile.WriteLine(lb_num);
                    }


                }
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // HDR=NO means the table's first row comes back as data, with generic column names, so
            // the loop sees it too.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=NO;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];
            li_pos = 0;
            int li_year = System.DateTime.Now.Year;

            lb_num = "";
            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            int li_date = 0;
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    
                    i++;
                    // Rows whose columns 1 and 2 both read "0" are skipped. A blank cell does not
                    // match "0", so rows with empty amount cells go through.
                    if (dr[1].ToString().Trim() == "0" && dr[2].ToString().Trim() == "0")
                        continue;                   

                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();

                    // Same date rule as in getFromIBK: cut at the first space, otherwise a leading
                    // "2" keeps eight characters and anything else gets "20" in front of six.
                    li_date = ls_date.IndexOf(" ");
                  
                    if (li_date > 7)
                    {
                        ls_date = ls_date.Substring(0, 8);
                    }
                    else
                    {
                        if (ls_date.StartsWith("2"))
                        {
                            ls_date = ls_date.Substring(0, 8);
                        }
                        else
                            ls_date = "20" + ls_date.Substring(0, 6);
                    }
                    ial_date.Add(ls_date);

                    // The memo comes from column 5, after the balance in column 3.
                    ls_memo = dr[5].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[1].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            // The copy is deleted only after the rows are read and the connection closed.
            File.Delete(ls_tmpFile);
            return true;
        }
        /// <summary>
        /// Asks the user to confirm, reminding them to re-save the workbook in the Excel 97/2003
        /// format first. Otherwise it reads the first sheet, skipping eight rows and the
        /// deposit-total row. Column map: 0 date, 5 memo, 1 output, 2 income, 3 balance. Rows stay
        /// in table order.
        /// </summary>
        private bool getFromSCFirst1(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            string ls_tmpFile = ls_file + "d";
            // Answering No returns false before any file or connection is touched. ib_sendFile is
            // not set on that path.
            if (MessageBox.Show("제일 은행 엑셀은 엑셀 프로그램에서 [다른 이름으로 저장] -> [엑셀 97/2003 양식으로 저장] 후 다시 불러오셔야 합니다.\r\n\r\n계속 진행하시겠습니까 ?", "obsatec 유치원장부", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return false;
            }


            // Excel 8.0 with HDR=YES and IMEX=1, opening the selected file in place.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "Excel 8.0;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // i < 9 skips the first eight rows after the header.
                    if (i < 9)
                        continue;

                    // Only an exact match on the deposit-total label in the first cell is skipped.
                    if (dr[0].ToString().Trim() == "입금합계")
                        continue;

                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();

                    // The eight-character cut throws on a shorter value, and that ends the read
                    // with the earlier rows kept.
                    ls_date = ls_date.Substring(0, 8);

                    ial_date.Add(ls_date);

                    // The memo comes from column 5. The amounts are in columns 1 to 3.
                    ls_memo = dr[5].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[1].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            // The delete runs after the loop, once the DataTable has been read.
            File.Delete(ls_tmpFile);
            return true;
        }
        /// <summary>
        /// Scans the file, in the ANSI code page, for a heading string. If found,
        /// getFromEPost_In3Month reads the file, otherwise getFromEPost_Over3Month. The two differ
        /// in how they build the copy, how many rows they skip and which column holds the memo.
        /// </summary>
        private bool getFromEPost()
        {
            string ls_file = is_fileName;
            string ls_temp = "";

            bool lb_year = false;

            try
            {
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);

                while (lsr_file.Peek() > -1)
                {
                    ls_temp = lsr_file.ReadLine();

                    // The scan closes both streams and stops at the first line containing the
                    // heading.
                    if (ls_temp.IndexOf("지급가능금액") > -1)
                    {
                        lb_year = true;
                        lsr_file.Close();
                        lfsr_file.Close();

                        break;
                    }
                }
                lsr_file.Close();

                lfsr_file.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }


            // lb_year false routes to getFromEPost_Over3Month. The method returns true whichever
            // reader ran.
            if (lb_year == false)
            {
                getFromEPost_Over3Month(ls_file);
            }
            else
            {
                getFromEPost_In3Month(ls_file);
            }
            return true;
        }
        /// <summary>
        /// Rewrites the file into tmpFile.htm, removing x:num attributes and their values so each
        /// cell keeps only its displayed text, then reads the first table through HTML Import.
        /// Column map: 0 date, 6 memo, 3 output, 2 income, 4 balance. Rows are reversed at the end.
        /// </summary>
        private bool getFromEPost_Over3Month(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            string ls_tmpFile = "tmpFile.htm";
            string ls_tmpStr = "";
            try
            {
                // The copy is deleted first because OpenOrCreate would not truncate a longer
                // leftover file.
                File.Delete(ls_tmpFile);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);

                bool lb_start = false;

                // lb_start is set before the loop, so every line of the source is written to the
                // copy.
                lb_start = true;
                while (lsr_file.Peek() > -1)
                {
                    ls_tmpStr = lsr_file.ReadLine();
                    
                    // Lines that contain "0000" are copied unchanged. On other lines, <td
                    // x:num="0">0</td> first becomes <td x:num="0</td> and then <td >0</td>. An
                    // empty <td x:num=""></td> first becomes <td x:num="</td> and then <td ></td>.
                    // The first two replacements must run before the third, which turns x:num="
                    // into '>', taking a value and its closing quote with it: <td
                    // x:num="15000">15,000</td> becomes <td >15,000</td>.
                    if (ls_tmpStr.IndexOf("0000") < 0)
                    {
                        ls_tmpStr = ls_tmpStr.Replace("\">0</td>", "</td>");
                        ls_tmpStr = ls_tmpStr.Replace("\"></td>", "</td>");
                        ls_tmpStr = System.Text.RegularExpressions.Regex.Replace(ls_tmpStr, "x:num=\"([-0-9.]*\">)?", ">");
                    }
                    if (lb_start)
                    {
                        lsr_tmpFile.WriteLine(ls_tmpStr);
                    }                    
                }
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }


            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            ls_tmpStr = "";
            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            string ls_date1 = "";
            int li_date = 0;
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // Skips the first seven rows after the header, then any row whose columns 2
                    // and 3 are both the text "0".
                    if (i < 8)
                        continue;

                    if(dr[2].ToString().Trim() == "0" && dr[3].ToString().Trim() == "0")
                        continue;

                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    // The date is split on its first space and checked for a leading "2". For
                    // example, "2013.11.30" becomes "20131130", which has no space and starts with
                    // "2", so it is kept. "13.11.30" becomes "131130", so "20" is put in front.
                    li_date = ls_date.IndexOf(" ");
                  
                    if (li_date > 7)
                    {
                        ls_date1 = ls_date.Substring(0, 8);
                    }
                    else
                    {
                        if (ls_date.StartsWith("2"))
                        {
                            ls_date1 = ls_date.Substring(0, 8);
                        }
                        else
                        ls_date1 = "20" + ls_date.Substring(0, 6);
                    }
                    ial_date.Add(ls_date1);

                    // The memo comes from column 6 in this layout.
                    ls_memo = dr[6].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        // Output comes from column 3 and income from column 2.
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            // The lists are reversed together after a complete loop.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }
        /// <summary>
        /// Copies the file to tmpFile.htm unchanged apart from the Unicode re-encoding, and reads
        /// the first table through HTML Import. It skips nine rows and rows that read zero in both
        /// amount columns. Column map: 0 date, 5 memo, 3 output, 2 income, 4 balance. Rows are
        /// reversed at the end.
        /// </summary>
        private bool getFromEPost_In3Month(string as_file)
        {
            string ls_file = as_file;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            string ls_tmpFile = "tmpFile.htm";
            string ls_tmpStr = "";
            try
            {
                File.Delete(ls_tmpFile);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);

                bool lb_start = false;

                lb_start = true;
                // Every line is copied, with no replacements.
                while (lsr_file.Peek() > -1)
                {
                    ls_tmpStr = lsr_file.ReadLine();
                    if (lb_start)
                    {
                        lsr_tmpFile.WriteLine(ls_tmpStr);
                    }                    
                }
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // HTML Import opens the re-encoded copy.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }


            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            ls_tmpStr = "";
            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            string ls_date1 = "";
            int li_date = 0;
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // i < 10 skips the first nine rows after the header, two more than
                    // getFromEPost_Over3Month.
                    if (i < 10)
                        continue;

                    // A row whose columns 2 and 3 both read "0" is skipped. Blank cells do not
                    // match.
                    if (dr[2].ToString().Trim() == "0" && dr[3].ToString().Trim() == "0")
                        continue;

                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    li_date = ls_date.IndexOf(" ");

                    if (li_date > 7)
                    {
                        ls_date1 = ls_date.Substring(0, 8);
                    }
                    else
                    {
                        if (ls_date.StartsWith("2"))
                        {
                            ls_date1 = ls_date.Substring(0, 8);
                        }
                        else
                            ls_date1 = "20" + ls_date.Substring(0, 6);
                    }
                    ial_date.Add(ls_date1);

                    // The memo comes from column 5 here, one column left of the other layout.
                    ls_memo = dr[5].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            // The lists are reversed together after a complete loop.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }
        /// <summary>
        /// Copies only the second table that opens with a width attribute, strips some class and
        /// style attributes, and reads the copy through HTML Import. Reading starts at the second
        /// data row. Column map: 1 date, 7 memo, 2 output, 3 income, 4 balance. Rows are reversed
        /// at the end.
        /// </summary>
        private bool getFromCU()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            string ls_tmpFile = "tmpFile.htm";
            string lb_num = "";
            int li_pos = 0;
            bool lb_staet = false;
            try
            {
                File.Delete(ls_tmpFile);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);
                li_pos = 0;
                int li_cnt = 0;
                lb_staet = false;
                while (lsr_file.Peek() > -1)
                {                                        
                    lb_num = lsr_file.ReadLine();
                    // Counts lines that open a table with a width attribute, and the second one
                    // turns copying on. A third such line does not match li_cnt == 2, so copying
                    // is not turned back on after the table closes.
                    if (lb_num.IndexOf("<table width=") > -1)
                    {
                        li_cnt++;
                        if (li_cnt == 2)
                        {
                            lb_staet = true;
                        }
                    }
                    // The class attributes are removed from every line, whether or not it is
                    // written.
                    lb_num = lb_num.Replace("class=\"td_M3\"", "");
                    lb_num = lb_num.Replace("class=\"td_L1\"", "");
                    lb_num = lb_num.Replace("class=\"td_L6\"", "");
                    lb_num = lb_num.Replace("class=\"td_won\"", "");
                    lb_num = lb_num.Replace("class=\"td_M11\"", "");
                    lb_num = lb_num.Replace("class=\"td_M2\"", "");
                    // The number-format style is removed along with the classes, so the copied
                    // cells carry fewer formatting attributes.
                    lb_num = lb_num.Replace("style=\"mso-number-format:\\@\"", "");
                    lb_num = lb_num.Replace("class=\"td_M2\"", "");

                    if (lb_staet)
                    {
                        lsr_tmpFile.WriteLine(lb_num);
                    }
                    // Copying turns off after the first line holding "</table>" has been written,
                    // so the copy ends with that table's closing tag. The loop keeps reading to
                    // the end of the file.
                    if (lb_num.IndexOf("</table>") > -1)
                    {
                        lb_staet = false;
                    }
                }
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
               MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // HTML Import opens the single-table copy, so Rows[0] below is that table.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];
            li_pos = 0;
            int li_year = System.DateTime.Now.Year;

            lb_num = "";
            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            int li_date = 0;
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // Skips the first data row after the header.
                    if (i < 2)
                        continue;


                    // The date comes from column 1 and follows the same space and leading-"2" rule
                    // as in getFromIBK.
                    ls_date = dr[1].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();

                    li_date = ls_date.IndexOf(" ");

                    if (li_date > 7)
                    {
                        ls_date = ls_date.Substring(0, 8);
                    }
                    else
                    {
                        if (ls_date.StartsWith("2"))
                        {
                            ls_date = ls_date.Substring(0, 8);
                        }
                        else
                            ls_date = "20" + ls_date.Substring(0, 6);
                    }
                    ial_date.Add(ls_date);

                    // The memo comes from column 7, past the amount columns.
                    ls_memo = dr[7].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            // The lists are reversed together after a complete loop.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();

            return true;
        }
        /// <summary>
        /// Opens the first sheet of an Excel 8.0 workbook in place and keeps only rows whose first
        /// cell is an eight-character date once dots are removed. Column map: 0 date, 3 memo, 6
        /// income, 4 output, 7 balance. Rows stay in table order.
        /// </summary>
        private bool getFromKFCC()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            // IMEX=1 puts the driver in import mode, so the date column comes back as text and the
            // dot test below works on it.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "Excel 8.0;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;

                    // The length test runs before the row-number test, so header text and totals
                    // are filtered out wherever they sit. For example, "2013.11.30" becomes
                    // "20131130", eight characters, and passes. "2013.11.30 14:05" becomes
                    // fourteen characters and is skipped.
                    if (dr[0].ToString().Replace(".", "").Trim().Length != 8)
                        continue;
                    // The first data row is also skipped, even when its date passes the length
                    // test.
                    if (i < 2)
                        continue;

                    if (dr[0].ToString().Replace(".", "").Trim().Length != 8)
                        continue;

                    // This Substring cannot throw, since the untrimmed value is at least as long
                    // as the trimmed one that passed the test.
                    ial_date.Add(dr[0].ToString().Replace(".", "").Substring(0, 8));

                    // The memo comes from column 3.
                    ls_memo = dr[3].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[6].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    // Income is read first here, from column 6. Output follows from column 4.
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[7].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            // Rows stay in table order because no Reverse is applied here.
            return true;
        }
        /// <summary>
        /// Shows a notice, then selects five named columns from the first sheet of an Excel 8.0
        /// workbook. Rows are reversed at the end.
        /// </summary>
        private bool getFromJB()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            // The notice is shown on every call, before the file is opened. It tells the user to
            // re-save the file in the spreadsheet program, or the last row will not be read. It
            // has only an OK button, so reading always continues.
            MessageBox.Show("전북 은행 엑셀 파일의 규격 문제로 엑셀 프로그램에서 해당 파일을 새로 저장 후 불러와야 합니다.\r\n\r\n그렇지 않은 경우 제일 마지막줄이 인식되지 않습니다.", "알림");

            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_file + "\";" +
            "Extended Properties=" + "\"" + "Excel 8.0;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();

                
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            // Naming the columns fixes their order in the result, so the indexes below follow this
            // list: 0 date, 1 output, 2 income, 3 balance, 4 memo. A sheet whose header row lacks
            // any of these names makes Fill throw, which shows the provider's message and sets
            // ib_sendFile.
            ls_sql = " select [거래일자], [출금금액], [입금금액], [거래후잔액], [적요] from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            try
            {
                // No rows are skipped. A row whose date yields fewer than eight characters, a
                // blank one included, throws at Substring and ends the read.
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    ls_date = ls_date.Substring(0, 8);

                    ial_date.Add(ls_date);

                    // The memo is the fifth selected column, so it is at index 4 even though it is
                    // the first value appended for the row after the date.
                    ls_memo = dr[4].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                       ls_temp = dr[1].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[2].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[3].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            
            // The lists are reversed together after a complete loop.
            ial_date.Reverse();
            ial_memo.Reverse();
            ial_output.Reverse();
            ial_income.Reverse();
            ial_remain.Reverse();
            return true;
        }
        /// <summary>
        /// Copies the file to tmpFile.htm as Unicode and reads the first table through HTML Import.
        /// Each row's single amount goes to output or income according to the type label in column
        /// 1. Column map: 0 date, 2 memo, 3 amount, 4 balance. Rows stay in table order.
        /// </summary>
        private bool getFromSuHyup()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            string ls_tmpStr = "";
            string ls_tmpFile = "tmpFile.htm";
            try
            {
                File.Delete(ls_tmpFile);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);

                // Every line is copied unchanged apart from the re-encoding.
                while (lsr_file.Peek() > -1)
                {
                    ls_tmpStr = lsr_file.ReadLine(); 
                    

                    lsr_tmpFile.WriteLine(ls_tmpStr);                    
                }
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "obsatec", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // HTML Import opens the copy, with HDR=YES and IMEX=1.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {

                // The first table of the copy is read. An empty schema result ends the read.
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];

            string ls_date = "";
            int li_year = System.DateTime.Now.Year;

            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            try
            {
                foreach (DataRow dr in ldt_data.Rows)
                {
                    i++;
                    // Rows with a blank first cell are skipped before anything is appended.
                    if (dr[0].ToString().Trim() == "")
                        continue;

                    ls_date = dr[0].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();
                    // Dashes, slashes and dots are removed before the cut, so "2013-11-30" gives
                    // "20131130". A shorter value throws and ends the read.
                    ls_date = ls_date.Substring(0, 8);

                    ial_date.Add(ls_date);


                    ls_memo = dr[2].ToString();
                    ial_memo.Add(ls_memo);

                    // Spaces are removed from the label before comparing, so the withdrawal label
                    // still matches when written with spacing. Every other label, blank included,
                    // is booked as income.
                    if (dr[1].ToString().Replace(" ", "").Trim() == "출금")
                    {

                        li_temp = 0;
                        try
                        {
                            ls_temp = dr[3].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            li_temp = System.Convert.ToInt32(ls_temp);
                        }
                        catch (Exception e)
                        {
                            string ls_msg = e.Message;
                            li_temp = 0;
                        }
                        ial_output.Add(li_temp);
                        ial_income.Add(0);
                    }
                    else
                    {
                        li_temp = 0;
                        try
                        {
                            ls_temp = dr[3].ToString().Replace(",", "");
                            ls_temp = ls_temp.Replace(" ", "");
                            ls_temp = ls_temp.Replace("원", "");
                            li_temp = System.Convert.ToInt32(ls_temp);
                        }
                        catch (Exception e)
                        {
                            string ls_msg = e.Message;
                            li_temp = 0;
                        }
                        ial_income.Add(li_temp);
                        ial_output.Add(0);
                    }

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[4].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            // Rows stay in table order because no Reverse is applied here.
            return true;
        }

        /// <summary>
        /// Splits the HTML at every '&gt;' into tmpFile.htm, copies the second table from there
        /// into tmpFile.htm2, and reads that through HTML Import. Column map: 1 date, 4 memo, 6
        /// output, 5 income, 7 balance. Rows stay in table order.
        /// </summary>
        private bool getFromPusan()
        {
            string ls_file = is_fileName;
            string ls_sql = "";
            string ls_curtName = "";
            string ls_temp = "";

            int li_temp = 0;
            string ls_memo = "";

            string ls_tmpFile = "tmpFile.htm";
            string ls_tmpStr = "";
            int li_pos = 0;
            bool lb_true = false;

            string ls_tmpFile2 = "tmpFile.htm2";

            int li_begCnt = 0;
            int li_cnt = 0;
            try
            {
                // Both temporaries are removed first, because OpenOrCreate does not truncate an
                // existing file.
                File.Delete(ls_tmpFile);
                File.Delete(ls_tmpFile2);
                FileStream lfsr_file = new FileStream(ls_file, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Write);

                StreamReader lsr_file = new StreamReader(lfsr_file, Encoding.Default);
                StreamWriter lsr_tmpFile = new StreamWriter(lfsr_tmpFile, Encoding.Unicode);

                lsr_file.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile.BaseStream.Seek(0, SeekOrigin.Begin);

                while (lsr_file.Peek() > -1)
                {
                    ls_tmpStr = lsr_file.ReadLine();

                    // Same tag-per-line split as in getFromKB_Person, so the table opening and
                    // closing tags can be found line by line.
                    ls_tmpStr = ls_tmpStr.Replace(">", ">\r\n");
                    lsr_tmpFile.WriteLine(ls_tmpStr);
                }
                lsr_file.Close();
                lsr_tmpFile.Close();
                lfsr_file.Close();
                lfsr_tmpFile.Close();

                File.Delete(ls_tmpFile2);
                FileStream lfsr_file2 = new FileStream(ls_tmpFile, FileMode.OpenOrCreate, FileAccess.Read);
                FileStream lfsr_tmpFile2 = new FileStream(ls_tmpFile2, FileMode.OpenOrCreate, FileAccess.Write);

                StreamReader lsr_file2 = new StreamReader(lfsr_file2, Encoding.Default);
                StreamWriter lsr_tmpFile2 = new StreamWriter(lfsr_tmpFile2, Encoding.Unicode);

                lsr_file2.BaseStream.Seek(0, SeekOrigin.Begin);
                lsr_tmpFile2.BaseStream.Seek(0, SeekOrigin.Begin);
                // The second pass reads the first copy and writes only the wanted table into
                // tmpFile.htm2.
                while (lsr_file2.Peek() > -1)
                {
                    li_pos = 0;

                    ls_tmpStr = lsr_file2.ReadLine();

                    // Any line containing "<table" counts, whatever its attributes.
                    li_pos = ls_tmpStr.IndexOf("<table");

                    if (li_pos > -1)
                    {
                        li_cnt++;
                        
                    }
                    // Copying starts at the second table tag, and lb_true never goes back to
                    // false.
                    if (li_cnt > 1)
                        lb_true = true;
                    
                    
                   
                    if (lb_true)
                    {
                        lsr_tmpFile2.WriteLine(ls_tmpStr);
                    }
                    
                    // The first line with "</table" after copying began ends the loop, so only the
                    // second table, up to its first closing tag, reaches the copy.
                    if (ls_tmpStr.IndexOf("</table") > -1)
                    {
                        if (lb_true)
                        {
                            lsr_tmpFile2.WriteLine(ls_tmpStr);
                            break;
                        }
                       
                    }


                }
                lsr_file2.Close();
                lsr_tmpFile2.Close();
                lfsr_file2.Close();
                lfsr_tmpFile2.Close();

            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                File.Delete(ls_tmpFile2);
                MessageBox.Show("해당 엑셀 파일이 열려있습니다.\r\n\r\n해당 엑셀 파일을 닫은 후 다시 읽어주십시오.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                return false;
            }

            // HTML Import opens the single-table copy, so Rows[0] below is that table.
            oleDbConnection1.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
            "Data Source=\"" + ls_tmpFile2 + "\";" +
            "Extended Properties=" + "\"" + "HTML Import;HDR=YES;IMEX=1" + "\"";
            try
            {
                oleDbConnection1.Open();
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                File.Delete(ls_tmpFile2);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            Guid lguid_type = OleDbSchemaGuid.Tables;

            DataTable lst_book = oleDbConnection1.GetOleDbSchemaTable(lguid_type,
                    new object[] { null, null, null, "TABLE" });
            try
            {
                ls_curtName = lst_book.Rows[0]["Table_Name"].ToString();
            }
            catch (Exception e)
            {
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }

            ls_sql = " select * from [" + ls_curtName + "] ";

            oleDbCommand1 = new OleDbCommand(ls_sql, oleDbConnection1);

            DataSet lds_data = new DataSet();

            OleDbDataAdapter lda = new OleDbDataAdapter(ls_sql, oleDbConnection1);
            try
            {
                lda.Fill(lds_data);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ib_sendFile = true;
                oleDbConnection1.Close();
                return false;
            }
            finally
            {
                if (lda != null)
                    lda.Dispose();
            }
            DataTable ldt_data = lds_data.Tables[0];
            li_pos = 0;
            int li_year = System.DateTime.Now.Year;

            ls_tmpStr = "";
            oleDbCommand1.Dispose();
            oleDbConnection1.Close();

            int i = 0;
            string ls_date = "";
            int li_date = 0;
            try
            {                
                // li_cnt is reused here to count the rows that get past the blank test.
                li_cnt = 0;
                foreach (DataRow dr in ldt_data.Rows)
                {

                    // Rows with a blank first cell are skipped. The date itself is in column 1.
                    if (dr[0].ToString().Trim() == "")
                        continue;
                    li_cnt++;
                    

                    ls_date = dr[1].ToString().Trim();

                    ls_date = ls_date.Replace("-", "").Trim();
                    ls_date = ls_date.Replace("/", "").Trim();
                    ls_date = ls_date.Replace(".", "").Trim();

                    li_date = ls_date.IndexOf(" ");

                    // Same date rule as in getFromIBK. For example, "2013/11/30 10:02" becomes
                    // "20131130 10:02", the space is at 8, and "20131130" is kept.
                    if (li_date > 7)
                    {
                        ls_date = ls_date.Substring(0, 8);
                    }
                    else
                    {
                        if (ls_date.StartsWith("2"))
                        {
                            ls_date = ls_date.Substring(0, 8);
                        }
                        else
                            ls_date = "20" + ls_date.Substring(0, 6);
                    }
                    ial_date.Add(ls_date);

                    // The memo comes from column 4. Output is read from column 6 and income from
                    // column 5.
                    ls_memo = dr[4].ToString();
                    ial_memo.Add(ls_memo);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[6].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_output.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[5].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_income.Add(li_temp);

                    li_temp = 0;
                    try
                    {
                        ls_temp = dr[7].ToString().Replace(",", "");
                        ls_temp = ls_temp.Replace(" ", "");
                        ls_temp = ls_temp.Replace("원", "");
                        if (ls_temp.Trim() == "")
                        {
                            ls_temp = "0";
                        }
                        li_temp = System.Convert.ToInt32(ls_temp);
                    }
                    catch (Exception e)
                    {
                        string ls_msg = e.Message;
                        li_temp = 0;
                    }
                    ial_remain.Add(li_temp);
                }
            }
            catch (Exception e)
            {
                File.Delete(ls_tmpFile);
                File.Delete(ls_tmpFile2);
                ib_sendFile = true;
                oleDbConnection1.Close();

                return false;
            }
            // Both temporaries are removed after the rows are read and the connection closed.
            File.Delete(ls_tmpFile);
            File.Delete(ls_tmpFile2);
            return true;
        }        
    }
}
