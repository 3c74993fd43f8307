using System;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WebView2.DevTools.Dom;

namespace reportToGovs
{
    /// <summary>
    /// The window's own events and the helpers that the step machine and the voucher code call.
    /// </summary>
    public partial class Form1 : Form
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Loads what the chosen mode needs (a month of vouchers, or the budget), sets up the
        /// browser and its DevTools context and opens the site's start page. The step machine is
        /// entered from webView21_NavigationCompleted when the start page has loaded.
        /// </summary>
        private async void Form1_Load(object sender, EventArgs e)
        {
            if (!justLogin)
            {
                if (sendType == 0)
                {
                    loadData();
                    ShowLedgerTotals();
                }
                else
                {
                    is_dataType = "세입";
                    await LoadBudget("i");
                }
            }

            labelStatus.Text = "회계 시스템 접속";
            await webView21.EnsureCoreWebView2Async();
            devToolsContext = await webView21.CoreWebView2.CreateDevToolsContextAsync();
            processStep = 0;
            timerTime = 0;
            timer3.Start();
            webView21.Source = new Uri(siteStartAddress);
        }

        /// <summary>
        /// Shows the month's income, expenditure and closing balance of the ledger, which the
        /// report's totals are compared with at the end.
        /// </summary>
        private void ShowLedgerTotals()
        {
            long income = 0;
            long output = 0;
            // Row 0 is the carried-over balance, not an entry of the month.
            for (int i = 1; i < dataGridView1.RowCount; i++)
            {
                if (dataGridView1.Rows[i].IsNewRow)
                {
                    continue;
                }
                income += Convert.ToInt64(dataGridView1.Rows[i].Cells["realincome"].Value);
                output += Convert.ToInt64(dataGridView1.Rows[i].Cells["realoutput"].Value);
                monthRemainMoney = dataGridView1.Rows[i].Cells["remain"].Value.ToString();
            }
            labelEzIncomeTotal.Text = income.ToString("#,0");
            labelEzOutputTotal.Text = output.ToString("#,0");
            labelEzRemain.Text = monthRemainMoney;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            timer1.Stop();
            timer2.Stop();
            timer3.Stop();
            oleDbConnection1.Close();
            oleDbConnection3.Close();
        }

        /// <summary>
        /// Counts timer2Count down to 0, one a tick; the receipt steps wait for it.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            timer2Count--;
            if (timer2Count <= 0)
            {
                timer2.Stop();
            }
        }

        /// <summary>
        /// Drives the certificate login while the site shows its certificate list (step 2);
        /// step 3 stops it.
        /// </summary>
        private void timer3_Tick(object sender, EventArgs e)
        {
            if (processStep == 2)
            {
                timer3.Stop();
                InputPasswordAndClickLogin();
            }
        }

        private void AddLog(string text)
        {
            System.Console.WriteLine(text);
        }

        /// <summary>
        /// Ends a run: the steps stop and the result panel shows.
        /// </summary>
        private void ShowReportResult()
        {
            isShowReportResult = true;
            timer1.Stop();
            timer3.Stop();
            progressBar1.Value = progressBar1.Maximum;
            panelReportResultTop.Visible = true;
        }

        private string GetOnlyNumbersFromText(string as_data)
        {
            return GetOnlyNumbersFromText(false, as_data);
        }

        /// <summary>
        /// The position of the next operator (*, /, + or -) from start on, or -1.
        /// </summary>
        private int getNextOperator(string text, int start)
        {
            if (start >= text.Length)
            {
                return -1;
            }
            return text.IndexOfAny(new[] { '*', '/', '+', '-' }, start);
        }

        /// <summary>
        /// Inserts a copy of the grid's row from at position to, in the DataTable the grid shows.
        /// </summary>
        private void CopyRow(int from, int to)
        {
            DataTable table = (DataTable)dataGridView1.DataSource;
            DataRow row = table.NewRow();
            row.ItemArray = (object[])table.Rows[from].ItemArray.Clone();
            table.Rows.InsertAt(row, to);
        }

        /// <summary>
        /// Removes the grid's row at index from the DataTable the grid shows.
        /// </summary>
        private void RemoveRow(int index)
        {
            ((DataTable)dataGridView1.DataSource).Rows.RemoveAt(index);
        }

        /// <summary>
        /// The site's settlement-method code for the ledger's way of payment (bankby).
        /// </summary>
        private string GetAccggStlmMtcd(string bankBy)
        {
            if (bankBy == "아이행복카드")
            {
                return "200";
            }
            if (bankBy.IndexOf("카드") > -1 || bankBy.IndexOf("체크") > -1)
            {
                return "100";
            }
            if (bankBy == "자동이체")
            {
                return "400";
            }
            if (bankBy == "지로")
            {
                return "500";
            }
            if (bankBy == "현금결제")
            {
                return "600";
            }
            if (bankBy == "기타")
            {
                return "700";
            }
            return "300";
        }

        /// <summary>
        /// The index of the estimate entry with this direction ("I" or "O") and account code, or
        /// -1.
        /// </summary>
        private int FindAccggEstimateIndex(string dataType, string scode)
        {
            scode = adjustAccggCode(i_accountYear, scode);
            for (int i = 0; i < accggEstimateJsonData.Count; i++)
            {
                if (accggEstimateJsonData[i]["accgIppSecd"].ToString() == dataType && accggEstimateJsonData[i]["scrnNdctAccgVal"].ToString() == scode)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Whether grid row i goes to the site as a voucher of its own: unmatched ("D"), with an
        /// estimate entry for its code, and not March's first row with no income. The voucher
        /// array and its status arrays take the same rows.
        /// </summary>
        private bool IsAccggChitRow(int i)
        {
            DataGridViewRow row = dataGridView1.Rows[i];
            if (row.Cells["row_status"].Value.ToString() != "D" || ii_month == 3 && i == 1 && row.Cells["realincome"].Value.ToString() == "0")
            {
                return false;
            }
            string scode = row.Cells["scode"].Value.ToString();
            string sdcode = row.Cells["sdcode"].Value.ToString();
            if (sdcode != "999" && sdcode != "0" && sdcode != "")
            {
                scode = scode + "-" + sdcode;
            }
            return FindAccggEstimateIndex(row.Cells["datatype"].Value.ToString() == "1" ? "I" : "O", scode) >= 0;
        }

        private Frame FindAccggFrame()
        {
            foreach (Frame frame in devToolsContext.Frames)
            {
                if (frame.Name == "windowGumAccContainer_subWindow2_iframe")
                {
                    return frame;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the site's estimate (account) list into accggEstimateJsonData, then hands on to
        /// step 61, which checks it. The list is a DataList of the page, as dl_bankTransList is,
        /// so its rows are read with getAllJSON.
        /// </summary>
        private async void GetAccggEstimateJson()
        {
            timer1.Stop();
            Frame frame = FindAccggFrame();
            if (frame != null)
            {
                JsonElement list = await frame.EvaluateExpressionAsync("JSON.stringify(dl_estimateList.getAllJSON())");
                if (list.ValueKind == JsonValueKind.String)
                {
                    accggEstimateJsonData = JArray.Parse(list.GetString());
                }
            }
            processStep = 61;
            timerTime = 0;
            timer1.Start();
        }

        private void ConfirmCN_EstimateJson()
        {
            AddLog("accggEstimateJsonData.Count:" + accggEstimateJsonData.Count);
            if (accggEstimateJsonData.Count == 0)
            {
                labelStatus.Text = "예산 과목을 읽지 못했습니다";
                labelStatus.Refresh();
            }
        }

        /// <summary>
        /// Sets the estimate entry estiIndex on the site's bill billNumber.
        /// </summary>
        private async void SelectAccggEstimate(int billNumber, int estiIndex)
        {
            if (estiIndex < 0)
            {
                return;
            }
            JToken estimate = accggEstimateJsonData[estiIndex];
            await devToolsContext.Frames[i_billFrameIndex].EvaluateExpressionAsync("dl_billList[" + billNumber + "].accgSn = '" + estimate["accgSn"] + "'; dl_billList[" + billNumber + "].accgNm = '" + estimate["accgNm"] + "'");
        }

        /// <summary>
        /// The script that sets the estimate entry estiIndex on the copied bank entry dataCount.
        /// </summary>
        private string SelectAccggEstimateBank(int dataCount, int estiIndex)
        {
            if (estiIndex < 0)
            {
                return "";
            }
            JToken estimate = accggEstimateJsonData[estiIndex];
            string map = "cp_data_map" + dataCount;
            return map + ".accgSn = \"" + estimate["accgSn"] + "\"; " + map + ".accgNm = \"" + estimate["accgNm"] + "\"; ";
        }

        /// <summary>
        /// The row of the site's budget list that holds this code.
        /// </summary>
        private Task<int> getRowNumberInCnccm(string scode, string sdcode)
        {
            return Task.FromResult(GetAcggEstimate_jsonIndex(is_dataType == "세출" ? "O" : "I", scode, sdcode, ""));
        }

        /// <summary>
        /// Leaves the bank voucher check and goes on with the report.
        /// </summary>
        private void StartSkipBank()
        {
            ib_skipBankCheck = true;
            processStep = 10001;
            timerTime = 0;
        }

        /// <summary>
        /// Records at EasyNoteWeb that the month's receipts have been sent. No endpoint of its own
        /// is named: the report log takes it as a report of type 2 (the monthly report is type 1).
        /// </summary>
        private void updateReceiptDatetime()
        {
            SaveReportLog(2);
        }

        /// <summary>
        /// Double-clicks cell (row, column) of the site's voucher grid.
        /// </summary>
        private async void DoubleClickColumn(int row, int column)
        {
            await devToolsContext.Frames[i_billFrameIndex].EvaluateExpressionAsync("$('#grid_3020 tr').eq(" + row + ").find('td').eq(" + column + ").dblclick()");
        }

        private string GetDownloadFolderPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }

        /// <summary>
        /// Types text into a window by posting one WM_CHAR message a character.
        /// </summary>
        private void PostString(IntPtr hWnd, string text)
        {
            foreach (char c in text)
            {
                PostMessage(hWnd, 0x0102, new IntPtr(c), IntPtr.Zero);
            }
        }
    }
}
