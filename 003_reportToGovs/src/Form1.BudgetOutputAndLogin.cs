using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Media;
using WebView2.DevTools.Dom;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;

namespace reportToGovs
{
    public partial class Form1 : Form
    {
        private string checkScodeByYear(string as_code, int ai_nowYear, int ai_type)
        {
            if (ai_nowYear >= 2017)
            {
                return as_code;
            }

            if (ai_type == 0)
            {
                switch (as_code)
                {
                    case "111": return "411";
                    case "211": return "112";
                    case "221": return "111";
                    case "311": return "511";
                    case "321": return "512";
                    case "323": return "513";
                    case "331": return "521";
                    case "411": return "611";
                    case "421": return "612";
                    case "511": return "312";
                    case "711": return "211";
                    case "811": return "311";
                    case "812": return "313";
                    case "911": return "711";
                    case "912": return "712";
                    default: return "-";
                }
            }

            switch (as_code)
            {
                case "121": return "111";
                case "122": return "113";
                case "131": return "112";
                case "141": return "115";
                case "142": return "114";
                case "211": return "132";
                case "213": return "134";
                case "214": return "131";
                case "215": return "133";
                case "216": return "116";
                case "217": return "135";
                case "221": return "121";
                case "222": return "122";
                case "223": return "123";
                case "312": return "212";
                case "313": return "213";
                case "315": return "211";
                case "411": return "215";
                case "421": return "214";
                case "611": return "412";
                case "621": return "413";
                case "622": return "414";
                case "623": return "411";
                case "711": return "311";
                case "712": return "313";
                case "721": return "312";
                case "811": return "511";
                case "911": return "611";
                case "1011": return "711";
                default: return "-";
            }
        }

        /// <summary>
        /// Does the same job as AnalysisIncome for output rows. Inserted rows use AddNewRow type 2,
        /// and totals go through CalculOutputTotalInRow.
        /// </summary>
        private bool AnalysisOutput(int ai_row)
        {
            if (dataGridView1.Rows[ai_row].Cells["budgetProof"].Value == null)
            {
                dataGridView1.Rows[ai_row].Cells["bdata"].Value = "";
                return true;
            }

            string proofText = dataGridView1.Rows[ai_row].Cells["budgetProof"].Value.ToString();
            proofText = proofText.Replace("X", "*").Replace("x", "*");

            if (proofText.Trim() != "")
            {
                try
                {
                    List<string> lines = new List<string>();
                    int lineEnd = 1;
                    int lineStart = 0;
                    while (lineEnd > 0 && lineEnd < proofText.Length - 1)
                    {
                        lineEnd = proofText.IndexOf("\r\n", lineStart);
                        if (lineEnd < 0) { lineEnd = proofText.Length; }
                        lines.Add(proofText.Substring(lineStart, lineEnd - lineStart));
                        lineStart = lineEnd + 2;
                    }

                    int targetRow = 0;
                    foreach (string line in lines)
                    {
                        string formula = line;
                        if (targetRow == 0)
                        {
                            targetRow = ai_row;
                        }
                        else
                        {
                            AddNewRow(2, targetRow - 1);
                        }

                        int equalPos = formula.IndexOf("=");
                        if (equalPos > -1)
                        {
                            formula = formula.Substring(0, equalPos);
                        }

                        dataGridView1.Rows[targetRow].Cells["bdata"].Value = trimEndString(formula);
                        CalculOutputTotalInRow(targetRow, "");
                        targetRow++;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("산출 기초 확인에 문제가 있습니다.\r\n\r\n고객 센터 1500-0000 로 문의주십시오.");
                    Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Evaluates the formula in bdata, or in as_data when that is not blank, and writes the
        /// floored result to totalmoney. The scode budget is summed again only when as_data is
        /// blank.
        /// </summary>
        private void CalculOutputTotalInRow(int ai_row, string as_data)
        {
            if (ai_row < 0) { return; }

            string formula = "";
            as_data = as_data.Trim();
            if (as_data.Length > 0)
            {
                formula = as_data;
            }
            else
            {
                formula = dataGridView1.Rows[ai_row].Cells["bdata"].Value.ToString().Trim();
            }

            formula = formula.Replace("*", "x");
            formula = formula.Replace("X", "x");
            formula = formula.Replace("÷", "/");
            // A percent sign becomes a multiply by 0.01. The surrounding filler word stops number
            // scanning on both sides. For example, "50%" becomes "50 구분 x 0.01 구분", which
            // evaluates to 0.5.
            formula = formula.Replace("퍼센트", " 구분 x 0.01 구분");
            formula = formula.Replace("%", " 구분 x 0.01 구분");

            double result = 0d;
            double number = 0d;
            // Anything before the first ':' is treated as a label and skipped. With no colon,
            // scanning starts at index 0.
            int position = formula.IndexOf(":");
            int operatorPosition = 0;
            bool isFirstNumber = true;
            string numberText = "";

            if (position < 0)
            {
                position = 0;
            }

            // Evaluation runs strictly left to right with no precedence. For example, "2 + 3 x 4"
            // gives 20, not 14. The loop only ends through one of the breaks.
            while (operatorPosition > -1)
            {
                try
                {
                    if (isFirstNumber)
                    {
                        // Only the first number may carry a '-' sign.
                        numberText = GetOnlyNumbersFromText(true, formula.Substring(position));
                        if (numberText == "") { break; }
                        number = Convert.ToDouble(numberText);
                        result = number;
                        isFirstNumber = false;
                    }
                    else
                    {
                        char operatorChar = '\0';
                        // The operator closest to the current position wins. An operator 10000 or
                        // more characters away is never found.
                        int nearest = 10000;
                        foreach (char candidate in new[] { 'x', '/', '+', '-' })
                        {
                            int found = formula.IndexOf(candidate.ToString(), position + 1);
                            if (found > -1 && found - position < nearest)
                            {
                                operatorChar = candidate;
                                operatorPosition = found;
                                nearest = found - position;
                            }
                        }
                        if (operatorChar == '\0') { break; }

                        position = operatorPosition + 1;
                        numberText = GetOnlyNumbersFromText(false, formula.Substring(position));
                        if (numberText == "")
                        {
                            // An operator with no number after it makes the whole row total zero.
                            // For example, "100 x" gives 0.
                            result = 0d;
                            break;
                        }
                        number = Convert.ToDouble(numberText);

                        switch (operatorChar)
                        {
                            case 'x':
                                result *= number;
                                break;
                            case '/':
                                // Division is applied only to a nonzero result, and addition only
                                // to a nonzero result. Subtraction is applied only while the
                                // result is above zero.
                                if (result != 0d) { result /= number; }
                                break;
                            case '+':
                                if (result != 0d) { result += number; }
                                break;
                            case '-':
                                if (result > 0d) { result -= number; }
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    // A number that does not parse, such as "1.2.3", ends the evaluation and keeps
                    // the value built so far.
                    break;
                }
            }

            try
            {
                // Fractions are floored, so 12.9 becomes 12 and -0.5 becomes -1. A NaN or infinite
                // result, for example from dividing by zero, throws here. The row total and the
                // scode sum are then left unchanged.
                dataGridView1.Rows[ai_row].Cells["totalmoney"].Value = Convert.ToInt64(Math.Floor(result));
            }
            catch (Exception)
            {
                MessageBox.Show("고객 센터로 문의주십시오. COT-1");
                return;
            }

            if (as_data == "")
            {
                SumSCodeOutput(dataGridView1.Rows[ai_row].Cells["scode"].Value.ToString().Trim());
            }
        }

        /// <summary>
        /// Adds up totalmoney over all rows that share as_code, leaving out the last grid row. The
        /// whole sum goes into the budget cell of the first matching row, and every other match
        /// gets 0, so the budget column counts each code only once.
        /// </summary>
        private void SumSCodeIncome(string as_code)
        {
            double sum = 0d;
            bool isBudgetSet = false;

            for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
            {
                object code = dataGridView1.Rows[i].Cells["scode"].Value;
                if (code != null && code.ToString() == as_code)
                {
                    sum += double.Parse(dataGridView1.Rows[i].Cells["totalmoney"].Value.ToString());
                }
            }

            for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
            {
                object code = dataGridView1.Rows[i].Cells["scode"].Value;
                if (code == null || code.ToString() != as_code) { continue; }

                if (isBudgetSet)
                {
                    dataGridView1.Rows[i].Cells["budget"].Value = 0;
                }
                else
                {
                    if (ii_budgetBase == 1000)
                    {
                        // The cast binds before the division, so the sum is truncated twice. For
                        // example, 1,234,567 becomes 1234.
                        dataGridView1.Rows[i].Cells["budget"].Value = (int)sum / 1000;
                    }
                    else
                    {
                        dataGridView1.Rows[i].Cells["budget"].Value = sum;
                    }
                    isBudgetSet = true;
                }
            }
        }

        /// <summary>
        /// Does the same job as SumSCodeIncome, but scans every grid row, including the last one.
        /// </summary>
        private void SumSCodeOutput(string as_code)
        {
            double sum = 0d;
            bool isBudgetSet = false;

            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                object code = dataGridView1.Rows[i].Cells["scode"].Value;
                if (code != null && code.ToString() == as_code)
                {
                    sum += double.Parse(dataGridView1.Rows[i].Cells["totalmoney"].Value.ToString());
                }
            }

            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                object code = dataGridView1.Rows[i].Cells["scode"].Value;
                if (code == null || code.ToString() != as_code) { continue; }

                if (isBudgetSet)
                {
                    dataGridView1.Rows[i].Cells["budget"].Value = 0;
                }
                else
                {
                    if (ii_budgetBase == 1000)
                    {
                        dataGridView1.Rows[i].Cells["budget"].Value = (int)sum / 1000;
                    }
                    else
                    {
                        dataGridView1.Rows[i].Cells["budget"].Value = sum;
                    }
                    isBudgetSet = true;
                }
            }
        }

        /// <summary>
        /// Inserts a copy of the DataTable row ai_row at ai_row + 1 and clears bdata on the copy.
        /// Grid indexes are used as DataTable indexes, so the grid must not be sorted or filtered.
        /// </summary>
        private void AddNewRow(int ai_type, int ai_row)
        {
            int newRowIndex = ai_row + 1;
            DataTable table = (DataTable)dataGridView1.DataSource;
            DataRow newRow = table.NewRow();
            DataRow sourceRow = table.Rows[ai_row];
            // Copying the ItemArray carries scode and the other columns into the new row, which is
            // what places it in the same scode group.
            newRow.ItemArray = sourceRow.ItemArray.Clone() as object[];
            table.Rows.InsertAt(newRow, newRowIndex);
            dataGridView1.DataSource = table;
            dataGridView1.Rows[newRowIndex].Cells["bdata"].Value = "";
        }

        /// <summary>
        /// Nets noteMoney for userID up to a cutoff period. The connection is always left closed on
        /// return.
        /// </summary>
        public long getStartMoney(int ai_year)
        {
            long startMoney = 0L;

            if (oleDbConnection1.State == ConnectionState.Closed)
            {
                oleDbConnection1.Open();
            }

            string dateLimit = "";
            // The cutoff is compared as the string year + month. Up to 2015 it covers the whole
            // previous year, for example 2015 gives "201499". From 2016 on it runs through month
            // 02 of the same year, for example 2016 gives "201602".
            if (ai_year <= 2015)
            {
                dateLimit = (ai_year - 1).ToString() + "99";
            }
            else
            {
                dateLimit = ai_year.ToString() + "02";
            }

            string[] dataTypes = { "1", "1", "2", "2" };
            string[] minusFlags = { "N", "Y", "N", "Y" };
            // Sign for each pair: dataType 1 counts up and dataType 2 counts down, and minus = 'Y'
            // reverses that sign.
            int[] signs = { 1, -1, -1, 1 };

            for (int i = 0; i < dataTypes.Length; i++)
            {
                string sql = " select ";
                sql += "\t\tsum (Convert(BIGINT, noteMoney)) ";
                sql += "\tfrom ";
                sql += "\t\t[noteData" + userTableID + "] ";
                sql += "\twhere ";
                sql += "\t\tnoteDateYear + noteDateMonth <= ? ";
                sql += "\t\tand dataType = '" + dataTypes[i] + "' ";
                sql += "\t\tand minus = '" + minusFlags[i] + "' ";
                sql += "\t\tand noteid = ?";

                oleDbCommand1 = new OleDbCommand(sql, oleDbConnection1);
                // OLE DB parameters are bound by position, so the date must be added before
                // noteid.
                oleDbCommand1.Parameters.AddWithValue("?", dateLimit);
                oleDbCommand1.Parameters.AddWithValue("?", userID ?? "");
                try
                {
                    // When no rows match, SUM returns DBNull, the conversion throws, and the catch
                    // lets that term count as 0.
                    startMoney += signs[i] * Convert.ToInt64(oleDbCommand1.ExecuteScalar());
                }
                catch (InvalidCastException)
                {
                }
                oleDbCommand1.Dispose();
            }

            oleDbConnection1.Close();
            return startMoney;
        }

        private string removeSDCodeText(string as_data)
        {
            return as_data;
        }

        /// <summary>
        /// The longer phrase must be replaced first, because the shorter one is its prefix.
        /// Otherwise "기타필요경비지출" would become "기타필요지출". Nothing is replaced unless the text contains
        /// '-'.
        /// </summary>
        private string replaceLongSCodeTextToShort(string as_data)
        {
            if (as_data.IndexOf("-") > -1)
            {
                as_data = as_data.Replace("기타필요경비지출", "기타필요");
                as_data = as_data.Replace("기타필요경비", "기타필요");
            }
            return as_data;
        }

        private string getSDCodeText(string as_code)
        {
            return "";
        }

        private void webView21_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // In login-only mode, the load is only recorded and no popup or dialog handlers are
            // attached.
            if (justLogin)
            {
                isWebView2Loaded = true;
                return;
            }
            webView21.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
            webView21.CoreWebView2.ScriptDialogOpening += CoreWebView2_ScriptDialogOpening;
        }

        private void CoreWebView2_ScriptDialogOpening(object sender, CoreWebView2ScriptDialogOpeningEventArgs e)
        {
            // nothing
        }

        private async void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            CoreWebView2Deferral deferral = e.GetDeferral();
            // The event is considered handled and the app process won't be launched.
            e.Handled = true;
            webView21.CoreWebView2.Settings.AreDefaultContextMenusEnabled = true;

            if (deferral != null)
            {
                // Setting NewWindow to the same CoreWebView2 loads the popup into the existing
                // view instead of a separate window.
                e.NewWindow = webView21.CoreWebView2;
                deferral.Complete();
            }

        }

        private async void InputPasswordAndClickLogin()
        {
            bool checkCertName = false;
            AddLog("InputPasswordAndClickLogin-1");
            labelStatus.Text = "인증서 로딩";
            labelStatus.Refresh();

            // Certificate list entries are numbered from 1, and scanning stops at the first
            // missing index or at 999. Every entry containing certID is clicked, with a 2 s pause
            // after each click.
            int tempIndex = 1;
            while (true)
            {
                HtmlElement selectCertName = await devToolsContext.QuerySelectorAsync("#us-list-data-element" + tempIndex.ToString() + "-3");
                if (selectCertName == null) { break; }
                string temps = await (selectCertName as Element).GetInnerHtmlAsync();

                if (temps.IndexOf(certID.Trim()) > -1)
                {
                    await selectCertName.ClickAsync();
                    checkCertName = true;
                    await Task.Delay(2000);
                }

                tempIndex++;
                if (tempIndex >= 1000) { break; }
            }
            AddLog("InputPasswordAndClickLogin-2");

            if (checkCertName != true)
            {
                MessageBox.Show("[" + certID.Trim() + "] 가 포함된 공인인증서명을 찾을 수 없습니다.");
                return;
            }
            else
            {
                labelStatus.Text = "인증서 선택";
                labelStatus.Refresh();
            }

            AddLog("InputPasswordAndClickLogin-3");
            HtmlElement passwordInput = await devToolsContext.QuerySelectorAsync("#us-pw-text");
            AddLog("InputPasswordAndClickLogin-4");

            // Focusing and clicking the field first makes the keystrokes typed below land in it as
            // real key events.
            await passwordInput.FocusAsync();
            await passwordInput.ClickAsync();
            await Task.Delay(500);

            await devToolsContext.Keyboard.TypeAsync(certPW);

            AddLog("InputPasswordAndClickLogin-5");

            labelStatus.Text = "인증서 로그인";
            labelStatus.Refresh();

            HtmlElement loginButton = await devToolsContext.WaitForSelectorAsync("#us-confirm-btn");
            AddLog("InputPasswordAndClickLogin-6");

            AddLog(await loginButton.GetOuterHtmlAsync());
            AddLog("로그인");
            await loginButton.ClickAsync();
            AddLog("InputPasswordAndClickLogin-7");
        }

        private async void InputPasswordAndClickLoginWithIFrame(string frameName)
        {
            bool checkCertName = false;
            AddLog("InputPasswordAndClickLogin-1");
            labelStatus.Text = "인증서 로딩";
            labelStatus.Refresh();

            Frame iframe = null;
            foreach (Frame tempFrame in devToolsContext.Frames)
            {
                if (tempFrame.Name == frameName)
                {
                    iframe = tempFrame;
                    break;
                }
            }
            // If the frame is not there yet, timer1 is restarted without changing processStep.
            if (iframe == null)
            {
                await Task.Delay(500);
                timer1.Start();
            }
            else
            {
                labelStatus.Text = "인증서 검색";
                labelStatus.Refresh();

                int tempIndex = 1;

                while (true)
                {
                    HtmlElement selectCertName = await iframe.QuerySelectorAsync("#us-list-data-element" + tempIndex.ToString() + "-3");
                    if (selectCertName == null) { break; }

                    string temps = await (selectCertName as Element).GetInnerHtmlAsync();
                    Debug.Write("=====[" + tempIndex.ToString() + "]====");
                    Debug.Write(temps);

                    if (temps.IndexOf(certID.Trim()) > -1)
                    {
                        await selectCertName.ClickAsync();
                        checkCertName = true;

                        await Task.Delay(2000);
                    }

                    tempIndex++;
                    if (tempIndex >= 1000) { break; }
                }

                AddLog("InputPasswordAndClickLogin-2");

                if (checkCertName != true)
                {
                    MessageBox.Show("[" + certID.Trim() + "] 가 포함된 공인인증서명을 찾을 수 없습니다.");
                    return;
                }
                else
                {
                    labelStatus.Text = "인증서 선택(A)";
                    labelStatus.Refresh();
                }

                AddLog("InputPasswordAndClickLogin-3");
                HtmlElement passwordInput = await iframe.QuerySelectorAsync("#us-pw-text");

                labelStatus.Text = "인증서 선택(B)";
                labelStatus.Refresh();


                AddLog("InputPasswordAndClickLogin-4");
                await passwordInput.FocusAsync();

                labelStatus.Text = "인증서 선택(C)";
                labelStatus.Refresh();

                await passwordInput.ClickAsync();

                labelStatus.Text = "인증서 선택(D)";
                labelStatus.Refresh();

                // Keystrokes go to whichever element has focus, which is the password field inside
                // the frame that was focused above.
                await devToolsContext.Keyboard.TypeAsync(certPW);

                labelStatus.Text = "인증서 선택(E)";
                labelStatus.Refresh();

                labelStatus.Text = "인증서 로그인";
                labelStatus.Refresh();


                HtmlElement loginButton = await iframe.WaitForSelectorAsync("#us-confirm-btn");
                await loginButton.ClickAsync();
                AddLog("InputPasswordAndClickLogin-7");


                labelStatus.Text = "인증서 로그인 중";
                labelStatus.Refresh();

                await Task.Delay(2000);
                // Resetting timerTime and setting processStep to 3 passes the next stage to
                // timer1.
                timerTime = 0;
                processStep = 3;
                timer1.Start();

            }
        }

        private async void SendAnswer()
        {
            labelStatus.Text = "경기도 퀴즈 답변 (A)";
            labelStatus.Refresh();
            HtmlElement passwordInput = await devToolsContext.QuerySelectorAsync("#U_PT004_wframe_txtipCnsrVal");

            labelStatus.Text = "경기도 퀴즈 답변 (B)";
            labelStatus.Refresh();
            // The answer is written both as inner text and as the Value attribute.
            await passwordInput.SetInnerTextAsync(answerText.Trim());
            await passwordInput.SetAttributeAsync("Value", answerText.Trim());

            labelStatus.Text = "경기도 퀴즈 답변 (C)";
            labelStatus.Refresh();
            HtmlElement loginButton = await devToolsContext.QuerySelectorAsync("#U_PT004_wframe_btnCnfm");

            labelStatus.Text = "경기도 퀴즈 답변 (D)";
            labelStatus.Refresh();
            await loginButton.ClickAsync();

            labelStatus.Text = "경기도 퀴즈 답변 (E)";
            labelStatus.Refresh();
            // answerText is cleared once it has been submitted, and processStep 503 hands control
            // back to timer1.
            answerText = "";

            processStep = 503;
            timer1.Start();
        }
    }
}
