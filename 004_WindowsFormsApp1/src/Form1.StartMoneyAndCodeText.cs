/*
 * Computes a signed total of noteMoney up to a cutoff month from the current user's note table,
 * and prepares code labels and lookup keys for accounting-code estimates. getStartMoney opens the
 * shared oleDbConnection1 if it is closed. It runs four SUM queries through the oleDbCommand1
 * field, replacing it with a new command for each query, and closes the connection before
 * returning. replaceLongSCodeTextToShort shortens long code labels. GetAcggEstimate_jsonIndex
 * builds a scode/dcode key, remaps older dcode values according to the ii_year and ii_month
 * fields, and passes the key to FindAccggEstimateIndex.
 */
namespace WindowsFormsApp1
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Adds the sums for dataType '1' with minus 'N' and for dataType '2' with minus 'Y', and
        /// subtracts the other two combinations. Every query covers the rows of noteData plus
        /// userTableID for this userID whose year and month string is at or before the cutoff.
        /// </summary>
        public long getStartMoney(int ai_year)
        {
            string ls_sql = "";
            long il_startMoney = 0;
            // 쿼리문 실행
            if (oleDbConnection1.State == System.Data.ConnectionState.Closed)
                oleDbConnection1.Open();

            string ls_yyyyMM = "";
            // The cutoff is compared as a string, so noteDateYear plus noteDateMonth must share
            // its layout. For 2015 or earlier it is the previous year followed by 99, so 2015
            // gives "201499", which sorts above any two-digit month of 2014. From 2016 on it is
            // the year itself followed by 02, so 2016 gives "201602".
            int li_year = ai_year - 1;
            if (ai_year <= 2015)
            {
                ls_yyyyMM = li_year + "99";
            }
            else
            {
                ls_yyyyMM = (ai_year.ToString()) + "02";
            }
            il_startMoney = 0;
            ls_sql = " select ";
            ls_sql = ls_sql + "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql = ls_sql + "	from ";
            ls_sql = ls_sql + "		[noteData" + this.userTableID + "] ";
            ls_sql = ls_sql + "	where ";
            ls_sql = ls_sql + "		noteDateYear + noteDateMonth <= '" + ls_yyyyMM + "' ";
            ls_sql = ls_sql + "		and dataType = '1' ";
            ls_sql = ls_sql + "		and minus = 'N' ";
            // The ? is a positional OleDb placeholder filled by the single parameter added next,
            // and the parameter's name plays no part in matching. A null userID is sent as an
            // empty string.
            ls_sql = ls_sql + "		and noteid = ?";
            this.oleDbCommand1 = new System.Data.OleDb.OleDbCommand(ls_sql, this.oleDbConnection1);
            this.oleDbCommand1.Parameters.AddWithValue("@noteid", this.userID ?? "");
            // SUM over no matching rows returns DBNull, which Convert.ToInt64 rejects with
            // InvalidCastException. The catch then leaves il_startMoney unchanged, so an empty
            // group counts as zero.
            try
            {
                il_startMoney = il_startMoney + System.Convert.ToInt64(this.oleDbCommand1.ExecuteScalar());
            }
            catch (System.InvalidCastException ioleDbException)
            {
                string ls_message = ioleDbException.Message;
            }
            this.oleDbCommand1.Dispose();

            ls_sql = " select ";
            ls_sql = ls_sql + "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql = ls_sql + "	from ";
            ls_sql = ls_sql + "		[noteData" + this.userTableID + "] ";
            ls_sql = ls_sql + "	where ";
            ls_sql = ls_sql + "		noteDateYear + noteDateMonth <= '" + ls_yyyyMM + "' ";
            ls_sql = ls_sql + "		and dataType = '1' ";
            ls_sql = ls_sql + "		and minus = 'Y' ";
            ls_sql = ls_sql + "		and noteid = ?";
            this.oleDbCommand1 = new System.Data.OleDb.OleDbCommand(ls_sql, this.oleDbConnection1);
            this.oleDbCommand1.Parameters.AddWithValue("@noteid", this.userID ?? "");
            try
            {
                // dataType '1' rows flagged minus 'Y' are subtracted.
                il_startMoney = il_startMoney - System.Convert.ToInt64(this.oleDbCommand1.ExecuteScalar());
            }
            catch (System.InvalidCastException ioleDbException)
            {
                string ls_message = ioleDbException.Message;
            }
            this.oleDbCommand1.Dispose();

            ls_sql = " select ";
            ls_sql = ls_sql + "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql = ls_sql + "	from ";
            ls_sql = ls_sql + "		[noteData" + this.userTableID + "] ";
            ls_sql = ls_sql + "	where ";
            ls_sql = ls_sql + "		noteDateYear + noteDateMonth <= '" + ls_yyyyMM + "' ";
            ls_sql = ls_sql + "		and dataType = '2' ";
            ls_sql = ls_sql + "		and minus = 'N' ";
            ls_sql = ls_sql + "		and noteid = ?";
            this.oleDbCommand1 = new System.Data.OleDb.OleDbCommand(ls_sql, this.oleDbConnection1);
            this.oleDbCommand1.Parameters.AddWithValue("@noteid", this.userID ?? "");
            try
            {
                // dataType '2' rows with minus 'N' are subtracted.
                il_startMoney = il_startMoney - System.Convert.ToInt64(this.oleDbCommand1.ExecuteScalar());
            }
            catch (System.InvalidCastException ioleDbException)
            {
                string ls_message = ioleDbException.Message;
            }
            this.oleDbCommand1.Dispose();

            ls_sql = " select ";
            ls_sql = ls_sql + "		sum (Convert(BIGINT, noteMoney)) ";
            ls_sql = ls_sql + "	from ";
            ls_sql = ls_sql + "		[noteData" + this.userTableID + "] ";
            ls_sql = ls_sql + "	where ";
            ls_sql = ls_sql + "		noteDateYear + noteDateMonth <= '" + ls_yyyyMM + "' ";
            ls_sql = ls_sql + "		and dataType = '2' ";
            ls_sql = ls_sql + "		and minus = 'Y' ";
            ls_sql = ls_sql + "		and noteid = ?";
            this.oleDbCommand1 = new System.Data.OleDb.OleDbCommand(ls_sql, this.oleDbConnection1);
            this.oleDbCommand1.Parameters.AddWithValue("@noteid", this.userID ?? "");
            try
            {
                // dataType '2' rows with minus 'Y' count back as positive.
                il_startMoney = il_startMoney + System.Convert.ToInt64(this.oleDbCommand1.ExecuteScalar());
            }
            catch (System.InvalidCastException ioleDbException)
            {
                string ls_message = ioleDbException.Message;
            }
            this.oleDbCommand1.Dispose();
            // The connection is closed here even if it was already open on entry.
            this.oleDbConnection1.Close();

            return System.Convert.ToInt64(il_startMoney);
        }

        private string removeSDCodeText(string as_data)
        {
            
            return as_data;
        }

        /// <summary>
        /// as_data must not be null. The text changes only if it contains a hyphen.
        /// </summary>
        private string replaceLongSCodeTextToShort(string as_data)
        {
            // "-" 가 포함에셔 "기타필요경비지출-기타필요경비" 이면  "기타필요경비지출-기타필요"
            if (as_data.IndexOf("-") > -1)
            {
                // The longer label is replaced first because the shorter one is its prefix. In the
                // other order, "기타필요경비지출" would become "기타필요지출".
                as_data = as_data.Replace("기타필요경비지출", "기타필요");
                as_data = as_data.Replace("기타필요경비", "기타필요");
                return as_data;
            }
            else
            {
                return as_data;
            }

            
        }

        private string getSDCodeText(string as_code)
        {
            return "";
        }

        /// <summary>
        /// Returns the result of FindAccggEstimateIndex for dataType and a key built from scode and
        /// dcode. dcode must not be null.
        /// </summary>
        private int GetAcggEstimate_jsonIndex(
            string dataType,
            string scode,
            string dcode,
            string use_accgg_sd
        )
        {
            var key = "";
            // A dcode of "0", "999" or only spaces means there is no sub-code, so the key is scode
            // alone.
            if (dcode != "0" && dcode != "999" && dcode.Replace(" ", "") != "")
            {
                // Before March 2022, meaning any earlier year or 2022 with ii_month below 3, the
                // two-digit codes 01 to 06 become three-digit codes. For example, with ii_year
                // 2021, scode "A" and dcode "03" the key is "A-131", while from March 2022 it
                // stays "A-03". The match uses the untrimmed dcode, so " 03" is not remapped.
                if (ii_year < 2022)
                {
                    if (dcode == "01")
                        dcode = "112";
                    else if (dcode == "02")
                        dcode = "121";
                    else if (dcode == "03")
                        dcode = "131";
                    else if (dcode == "04")
                        dcode = "141";
                    else if (dcode == "05")
                        dcode = "151";
                    else if (dcode == "06")
                        dcode = "161";
                }
                else if (ii_year == 2022 && ii_month < 3)
                {
                    if (dcode == "01")
                        dcode = "112";
                    else if (dcode == "02")
                        dcode = "121";
                    else if (dcode == "03")
                        dcode = "131";
                    else if (dcode == "04")
                        dcode = "141";
                    else if (dcode == "05")
                        dcode = "151";
                    else if (dcode == "06")
                        dcode = "161";
                }
                key = scode + "-" + dcode.Trim();
            }
            else
            {
                key = scode;
            }

            return FindAccggEstimateIndex(
                dataType,
                key
            );
        }
    }
}
