/*
 * Automates an accounting web site shown in the WebView2 control webView21, driven by a timer tick
 * handler that works as a state machine keyed on processStep. Each branch waits until timerTime
 * has grown past its threshold, then queries or clicks page elements through the DevTools DOM
 * context, or evaluates script in a frame it located, and sets the next processStep. Data moves
 * from the rows of dataGridView1 into page-side script arrays (dl_billList for bills, dl_dataList
 * for bank entries), then through the site's save routines, the budget input popup, the monthly
 * report screen, PDF printing and receipt uploads. State shared across ticks lives in form fields:
 * frame indexes found once and reused later, row cursors such as startNo, endNo, dwRowNumber and
 * ir_row, the bank lists built at step 58, and the flags sendJP, sendType, sendPDF,
 * sendDataToReport and sendReceipt that pick the route. GetLocalReceiptPath maps a receipt file
 * name into the local folder that step 113 fills.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;

namespace reportToGovs
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Runs one step of the automation per tick: processStep selects a branch, and that branch
        /// either returns early while its wait has not passed or does its page work and picks the
        /// next step. The handler is async void, so a tick can fire while an earlier tick is still
        /// awaiting page calls. Branches that stop timer1 before awaiting are not entered again
        /// until they restart it, and most of them reset timerTime to 0 together with the new step
        /// so the next wait is counted from that moment.
        /// </summary>
        private async void timer1_Tick(object sender, EventArgs e)
        {
            // timerTime grows by 100 on every tick, so thresholds count ticks: a test of timerTime
            // > 500 passes on the sixth tick after a reset to 0 (600), and a return while
            // timerTime < 500 lets the fifth tick through. Step 11112234 sets it to -500 to add
            // five extra ticks to the following wait.
            this.timerTime = this.timerTime + 100;
            this.Focus();
            Console.WriteLine("timer1_Tick.processStep:" + this.processStep);

            // Step 3 follows login. timer3 is stopped, and once more than 500 has passed, a
            // login-only session (justLogin) ends here. Otherwise the element with id
            // U02M01T01D000 is clicked through script and the flow moves to step 4.
            if (this.processStep == 3)
            {
                this.timer3.Stop();
                if (this.timerTime > 500)
                {
                    if (this.justLogin)
                    {
                        this.buttonRefreshWeb.Text = "새로 고침";
                        this.processStep = -1;
                        this.timer1.Stop();
                        this.ShowReportResult();
                        return;
                    }

                    // ExecuteScriptAsync returns the script's result as JSON text, so a lookup
                    // that finds no element comes back as the four-character string "null" rather
                    // than a C# null; both are tested before the click is attempted.
                    string homeButton = await this.webView21.ExecuteScriptAsync("document.getElementById('U02M01T01D000')");
                    if (homeButton == null || homeButton == "null")
                    {
                        // Resetting timerTime while processStep stays 3 repeats the lookup six
                        // ticks later, until the element exists.
                        this.timerTime = 0;
                        return;
                    }
                    try
                    {
                        // A failed click also resets timerTime and leaves processStep at 3, so the
                        // click is retried on the same schedule as a missing element.
                        await this.webView21.ExecuteScriptAsync("document.getElementById('U02M01T01D000').click();");
                        this.processStep = 4;
                    }
                    catch (Exception ex)
                    {
                        this.timerTime = 0;
                        return;
                    }
                }
                // This block is reached with justLogin set only while timerTime is still 500 or
                // less, because the login-only case above returns once the wait has passed. It
                // ends the session at once and also writes the text OK into sendSetting.dat in the
                // startup folder, the same marker the receipt steps write at the end of a batch
                // run.
                if (this.justLogin)
                {
                    this.buttonRefreshWeb.Text = "새로 고침";
                    this.ShowReportResult();
                    this.processStep = -1;
                    this.timer1.Stop();
                    File.WriteAllText(Application.StartupPath + "\\sendSetting.dat", "OK");
                    return;
                }

                return;
            }
            else if (processStep == 4)
            {
                // Step 4 waits past 4000 (41 ticks) for the menu to render, then stops the timer
                // and searches for the menu entry that starts the chosen task. A match moves to
                // step 5 with timerTime reset, so step 5 waits its own 21 ticks.
                if (timerTime > 4000)
                {
                    timer1.Stop();
                    bool lb_found = false;
                    if (sendType == 0)
                    {
                        // Voucher mode (sendType 0) matches an anchor whose markup calls
                        // _thisPage.mid_goMenu() and whose text contains 전표관리. Errors raised while
                        // walking the anchors are swallowed here; lb_found then stays false and
                        // the search is restarted below.
                        try
                        {
                            foreach (HtmlElement ele in await devToolsContext.QuerySelectorAllAsync("a"))
                            {
                                string eleInnerText = await ele.GetInnerTextAsync();
                                string outerHtml = await ele.GetOuterHtmlAsync();
                                if (outerHtml.IndexOf("_thisPage.mid_goMenu()") > -1 && eleInnerText.IndexOf("전표관리") > -1)
                                {
                                    lb_found = true;
                                    await ele.ClickAsync();
                                    processStep = 5;
                                    timerTime = 0;
                                    timer1.Start();
                                    return;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // Any other sendType is budget mode, which matches a span whose text is
                        // exactly 예산관리 and moves to step 5.
                        foreach (HtmlElement ele in await devToolsContext.QuerySelectorAllAsync("span"))
                        {
                            if (await ele.GetInnerTextAsync() == "예산관리")
                            {
                                lb_found = true;
                                await ele.ClickAsync();
                                processStep = 5;
                                timerTime = 0;
                                timer1.Start();
                            }
                        }
                    }
                    // When nothing matched, the timer is restarted with timerTime 0, so the whole
                    // menu search runs again after another 41 ticks.
                    if (!lb_found)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 5)
            {
                // Step 5 waits more than 2000 (21 ticks). In voucher mode it sets the voucher
                // period, runs the search, then opens either the print tab or the voucher
                // management tab. In budget mode it goes straight to step 11.
                if (timerTime > 2000)
                {
                    timer1.Stop();
                    bool lb_found = false;
                    timerTime = 0;
                    if (sendType == 0)
                    {
                        labelStatus.Text = ii_year + " 년 " + ii_month + " 월 계좌전표 조회 중";
                        labelStatus.Refresh();
                        // Months 1 and 2 belong to the previous accounting year, so the year
                        // select receives ii_year - 1 for them. The month value is built from
                        // ii_year itself: for ii_year 2024 and ii_month 2, yearMonth is "2024년
                        // 02", monthValue becomes "202402" after removing 년 and the spaces, and
                        // the year select gets "2023".
                        int year = ii_year;
                        if (ii_month < 3)
                        {
                            year--;
                        }
                        string yearMonth = ii_year.ToString() + "년 ";
                        if (ii_month < 10)
                        {
                            yearMonth = yearMonth + "0" + ii_month;
                        }
                        else
                        {
                            yearMonth = yearMonth + ii_month;
                        }
                        string monthValue = yearMonth.Replace("년", "").Replace(" ", "");
                        // Each select change and the search click are followed by fixed delays so
                        // the page can reload its dependent controls. These are plain awaits while
                        // timer1 is stopped, so the whole sequence takes at least 11 seconds
                        // without any tick running this step again.
                        await Task.Delay(2000);
                        // SelectAsync picks options by their value, so the year select receives a
                        // four-digit year such as "2023" and the month select a six-digit value
                        // such as "202402".
                        await (await devToolsContext.QuerySelectorAsync<HtmlSelectElement>("#sel_acgyy")).SelectAsync(new[] { year.ToString() });
                        await Task.Delay(2000);
                        await (await devToolsContext.QuerySelectorAsync<HtmlSelectElement>("#sel_acgYm")).SelectAsync(new[] { monthValue });
                        await Task.Delay(2000);
                        await (await devToolsContext.QuerySelectorAsync("#btn_ccac_search")).ClickAsync();
                        await Task.Delay(5000);

                        // After the search, each anchor is read for its text and markup; only
                        // anchors whose markup calls _thisPage.tab_goMenu() are tab links.
                        foreach (HtmlElement ele in await devToolsContext.QuerySelectorAllAsync("a"))
                        {
                            string eleInnerText = await ele.GetInnerTextAsync();
                            string outerHtml = await ele.GetOuterHtmlAsync();
                            // With sendPDF set, the wanted tab is 월 일괄출력, which leads to the print
                            // and PDF steps from 8001. Otherwise it is the 전표관리 tab, which leads
                            // to step 11. Both paths return right after the click with the timer
                            // restarted, keeping the timerTime reset made before the search.
                            if (sendPDF)
                            {
                                if (outerHtml.IndexOf("_thisPage.tab_goMenu()") > -1 && eleInnerText == "월 일괄출력")
                                {
                                    await ele.ClickAsync();
                                    processStep = 8001;
                                    lb_found = true;
                                    timer1.Start();
                                    return;
                                }
                            }
                            else if (outerHtml.IndexOf("_thisPage.tab_goMenu()") > -1 && eleInnerText == "전표관리")
                            {
                                await ele.ClickAsync();
                                processStep = 11;
                                lb_found = true;
                                timer1.Start();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Budget mode skips the voucher period search; step 11 then selects the
                        // budget year instead.
                        processStep = 11;
                        timerTime = 0;
                        timer1.Start();
                    }
                    // When no tab was found in voucher mode, the step is retried from scratch
                    // after another 21 ticks.
                    if (!lb_found)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 31)
            {
                // Step 31 dismisses a configuration popup. When the query finds no close element,
                // Enter is pressed to close the dialog instead. Both paths return to step 5, but
                // ib_skipBankCheck is set only when the close element was clicked.
                timer1.Stop();
                HtmlElement closeButton = await devToolsContext.QuerySelectorAsync("popup_Config_close");
                if (closeButton == null)
                {
                    await devToolsContext.Keyboard.PressAsync("Enter");
                    processStep = 5;
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    await closeButton.InvokeClickAsync();
                    ib_skipBankCheck = true;
                    processStep = 5;
                    timerTime = 0;
                    timer1.Start();
                }
            }
            else if (processStep == 32 || processStep == 34 || processStep == 35)
            {
                timer1.Stop();
                // Steps 32, 34 and 35 dismiss an alert. Step 35 resumes at 11 and the other two at
                // 5; nextStep is computed before the search because processStep is overwritten
                // inside the loop.
                int nextStep = processStep == 35 ? 11 : 5;
                // The alert's OK button is recognised by the class list btn btn04 cfAlertBtn in
                // its markup. If no such button exists yet, processStep is left unchanged and the
                // same search runs again on the next tick, since these steps have no wait
                // threshold.
                HtmlElement[] buttons = await devToolsContext.QuerySelectorAllAsync("button");
                if (buttons == null)
                {
                    timer1.Start();
                }
                else
                {
                    foreach (HtmlElement ele in buttons)
                    {
                        if ((await ele.GetOuterHtmlAsync()).IndexOf("btn btn04 cfAlertBtn") > -1)
                        {
                            await ele.InvokeClickAsync();
                            ib_skipBankCheck = true;
                            timerTime = 0;
                            processStep = nextStep;
                            break;
                        }
                    }
                    timer1.Start();
                }
            }
            else if (processStep == 33 || processStep == 36)
            {
                timer1.Stop();
                // Steps 33 and 36 close a popup through its close link: an anchor whose markup
                // mentions ccac_7010 and whose text contains 창닫기. Step 36 resumes at 11 and step
                // 33 at 5. When no such link exists, the step repeats on the next tick.
                int nextStep = processStep == 36 ? 11 : 5;
                HtmlElement[] anchors = await devToolsContext.QuerySelectorAllAsync("A");
                if (anchors == null)
                {
                    timer1.Start();
                }
                else
                {
                    foreach (HtmlElement ele in anchors)
                    {
                        string outerHtml = await ele.GetOuterHtmlAsync();
                        string innerText = await ele.GetInnerTextAsync();
                        if (outerHtml.IndexOf("ccac_7010") > -1 && innerText.IndexOf("창닫기") > -1)
                        {
                            await ele.InvokeClickAsync();
                            ib_skipBankCheck = true;
                            timerTime = 0;
                            processStep = nextStep;
                            break;
                        }
                    }
                    timer1.Start();
                }
            }
            else if (processStep == 60)
            {
                // Step 60 waits past 3000 (31 ticks) before reopening the task's management tab.
                if (timerTime > 3000)
                {
                    // Voucher mode matches an anchor whose markup contains MNNM and whose text
                    // contains 전표관리, then goes to step 5. If nothing matches, the timer stays
                    // stopped.
                    if (sendType == 0)
                    {
                        timer1.Stop();
                        HtmlElement[] anchors = await devToolsContext.QuerySelectorAllAsync("A");
                        if (anchors == null)
                        {
                            timer1.Start();
                        }
                        else
                        {
                            foreach (HtmlElement ele in anchors)
                            {
                                string outerHtml = await ele.GetOuterHtmlAsync();
                                string innerText = await ele.GetInnerTextAsync();
                                if (outerHtml.IndexOf("MNNM") > -1 && innerText.IndexOf("전표관리") > -1)
                                {
                                    await ele.InvokeClickAsync();
                                    timerTime = 0;
                                    processStep = 5;
                                    timer1.Start();
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Budget mode clicks #tabBudget_tab_tab_BudgetManage inside the second
                        // frame (index 1) directly. timer1 was not stopped on this path, so the
                        // following ticks already run step 5 from timerTime 0.
                        await (await devToolsContext.Frames[1].QuerySelectorAsync("#tabBudget_tab_tab_BudgetManage")).InvokeClickAsync();
                        processStep = 5;
                        timerTime = 0;
                    }
                }
            }
            else if (processStep == 6)
            {
                // Step 6 waits six ticks and prepares the bill path. Without sendJP it goes to
                // step 7 to load the estimate list only.
                if (timerTime > 500)
                {
                    if (!sendJP)
                    {
                        processStep = 7;
                        timerTime = 0;
                    }
                    else if (continueStartRow > 1)
                    {
                        // continueStartRow grows by one for every row that step 583 writes, so a
                        // value above 1 skips the count preparation and resumes through the 계좌전표
                        // tab at step 510.
                        processStep = 510;
                        timer1.Start();
                    }
                    else
                    {
                        // AddStep is called once per unit of progress throughout this handler;
                        // here it counts the preparation of a fresh run.
                        AddStep();
                        labelStatus.Text = "전표 준비 중";
                        labelStatus.Refresh();
                        // ii_totalSaveCount is the total shown in the progress texts. It is the
                        // grid row count minus one, except in March, where row 0 (the 911 row
                        // handled in the bill loops) counts too and saveRemain is set. Example: 50
                        // grid rows give 49 outside March and 50 in March.
                        ii_totalSaveCount = dataGridView1.RowCount;
                        if (ii_month != 3)
                        {
                            ii_totalSaveCount--;
                        }
                        if (ii_month == 3)
                        {
                            saveRemain = true;
                        }
                        processStep = 7;
                        timerTime = 0;
                    }
                }
            }
            else if (processStep == 510)
            {
                // Step 510 clicks each tab_goMenu anchor whose text is 계좌전표 and moves to step 51
                // on a match. timerTime is reset either way; without a match processStep stays
                // 510, and since the step has no threshold the search runs again on the next tick.
                foreach (HtmlElement ele in await devToolsContext.QuerySelectorAllAsync("a"))
                {
                    string eleInnerText = await ele.GetInnerTextAsync();
                    if ((await ele.GetOuterHtmlAsync()).IndexOf("_thisPage.tab_goMenu()") > -1 && eleInnerText == "계좌전표")
                    {
                        await ele.ClickAsync();
                        processStep = 51;
                    }
                }
                timerTime = 0;
            }
            else if (processStep == 51)
            {
                // Step 51 waits six ticks, then chooses how the bank-voucher path starts. Without
                // sendJP it goes to step 58.
                if (timerTime > 500)
                {
                    if (!sendJP)
                    {
                        processStep = 58;
                        timerTime = 0;
                    }
                    else if (continueStartRow == 1)
                    {
                        // A fresh run (continueStartRow still 1) sets the progress total to the
                        // grid row count minus 2 and loads the estimate list at step 57. For a
                        // 50-row grid the total is 48.
                        AddStep();
                        labelStatus.Text = "전표 준비 중";
                        labelStatus.Refresh();
                        ii_totalSaveCount = dataGridView1.RowCount - 2;
                        processStep = 57;
                        timerTime = 0;
                    }
                    else
                    {
                        // A resumed run skips the estimate load and goes to step 582 to rebuild
                        // the bank vouchers from where the previous pass stopped.
                        labelStatus.Text = "이어서 저장 준비 중";
                        labelStatus.Refresh();
                        processStep = 582;
                        timerTime = 0;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 57)
            {
                // Step 57 waits six ticks and calls GetAccggEstimateJson with timerTime reset.
                // This branch does not change processStep itself, so until processStep changes
                // elsewhere the call is repeated every six ticks.
                if (timerTime > 500)
                {
                    if (!sendJP)
                    {
                        processStep = 58;
                        timerTime = 0;
                    }
                    else
                    {
                        GetAccggEstimateJson();
                        timerTime = 0;
                    }
                }
            }
            else if (processStep == 61)
            {
                // Step 61 waits past 2500 (26 ticks), confirms the estimate list with
                // ConfirmCN_EstimateJson, and picks the path. sendAccggType 1 continues on the
                // bank-voucher path at step 58; any other value continues on the plain bill path
                // at step 8.
                if (timerTime > 2500)
                {
                    ConfirmCN_EstimateJson();
                    if (sendAccggType == 1)
                    {
                        processStep = 58;
                    }
                    else
                    {
                        processStep = 8;
                    }
                    timerTime = 0;
                }
            }
            else if (processStep == 58)
            {
                // Step 58 waits past 6000 (61 ticks), then reads every bank entry from the bank
                // voucher frame into the parallel bank lists.
                if (timerTime > 6000)
                {
                    if (!sendJP)
                    {
                        processStep = 582;
                        timerTime = 0;
                    }
                    else
                    {
                        // processStep is set to 99 and the timer stopped before the long read
                        // loop, so no tick can run this branch again while it awaits.
                        processStep = 99;
                        timer1.Stop();
                        // dwRowNumber is one behind the first data row in March and two behind
                        // otherwise, matching the row offsets used in step 583: for startNo 2 it
                        // is 1 in March and 0 otherwise.
                        ib_reloadAfterSave = true;
                        if (ii_month == 3)
                        {
                            dwRowNumber = startNo - 1;
                        }
                        else
                        {
                            dwRowNumber = startNo - 2;
                        }
                        // The bank voucher frame is the first frame that contains #btn_reset. Its
                        // index is kept in i_bankFrameIndex for steps 583 and 59; if no frame
                        // contains the button, the index keeps its previous value.
                        for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                        {
                            if (await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#btn_reset") != null)
                            {
                                i_bankFrameIndex = frameIndex;
                                break;
                            }
                        }

                        Frame bankFrame = devToolsContext.Frames[i_bankFrameIndex];
                        // The length read minus one is stored as bankDataCount because entries are
                        // read from index 1. A length of 5 reads entries 1 to 4 and stores 4. A
                        // length of 1 stores 0, which step 583 routes to the direct-entry steps at
                        // 5820, and a length of 0 stores -1, which it routes to 10001.
                        JsonElement lengthValue = await bankFrame.EvaluateExpressionAsync("dl_dataList.length");
                        bankDataCount = int.Parse(lengthValue.ToString()) - 1;

                        // The bank lists are rebuilt on every pass. Position i in each list
                        // describes the same dl_dataList element (index i + 1), so entries must be
                        // added to all of them together to keep the positions aligned.
                        bankIDX = new ArrayList();
                        bankDATE = new ArrayList();
                        bankGB = new ArrayList();
                        bankIO = new ArrayList();
                        bankMONEY = new ArrayList();
                        bankSYNC_DONE = new ArrayList();
                        bankTRANS_REMAIN = new ArrayList();
                        for (int i = 0; i < bankDataCount; i++)
                        {
                            int dataNo = i + 1;
                            string prefix = "dl_dataList[" + dataNo + "]";
                            // Each field is read by evaluating a property path such as
                            // dl_dataList[1].tr_dt in the frame and converting the JSON result to
                            // text.
                            JsonElement sqno = await bankFrame.EvaluateExpressionAsync(prefix + ".nsr_abrk_sqno");
                            bankIDX.Add(sqno);
                            bankROW.Add(dataNo);
                            JsonElement trDate = await bankFrame.EvaluateExpressionAsync(prefix + ".tr_dt");
                            bankDATE.Add(trDate.ToString());
                            JsonElement moneyIn = await bankFrame.EvaluateExpressionAsync(prefix + ".trans_money_in");
                            // An empty trans_money_in marks money going out: the kind is stored as
                            // "2" with the trans_money_out amount. Otherwise the kind is "1" with
                            // the incoming amount.
                            if (moneyIn.ToString() == "")
                            {
                                bankGB.Add("2");
                                JsonElement moneyOut = await bankFrame.EvaluateExpressionAsync(prefix + ".trans_money_out");
                                bankMONEY.Add(moneyOut.ToString());
                            }
                            else
                            {
                                bankGB.Add("1");
                                bankMONEY.Add(moneyIn.ToString());
                            }
                            JsonElement remain = await bankFrame.EvaluateExpressionAsync(prefix + ".bb_bac");
                            bankTRANS_REMAIN.Add(remain.ToString());
                            // Each entry starts as not yet matched ("N"), and nsr_ac_rnda_dsc is
                            // kept as the entry's direction.
                            bankSYNC_DONE.Add("N");
                            JsonElement inout = await bankFrame.EvaluateExpressionAsync(prefix + ".nsr_ac_rnda_dsc");
                            bankIO.Add(inout.ToString());
                        }
                        await Task.Delay(1000);
                        setBankIDX();
                        // stopSend ends the run at step 100. sendBankWithSomeDirect first enters
                        // the unmatched rows directly as bills (5820); otherwise step 582 goes
                        // straight to the bank voucher tab.
                        if (stopSend)
                        {
                            timer1.Stop();
                            labelStatus.Text = "전송 중단";
                            labelStatus.Refresh();
                            processStep = 100;
                        }
                        else if (sendBankWithSomeDirect)
                        {
                            processStep = 5820;
                            timerTime = 0;
                            timer1.Start();
                        }
                        else
                        {
                            processStep = 582;
                            timer1.Start();
                        }
                    }
                }
            }
            else if (processStep == 5820)
            {
                // Step 5820 waits five ticks, then opens the 전표관리 tab so step 5822 can add bills
                // directly. Without a matching anchor processStep stays 5820, and the search
                // repeats after another five ticks.
                if (timerTime < 500)
                {
                    return;
                }
                timer1.Stop();
                foreach (HtmlElement ele in await devToolsContext.QuerySelectorAllAsync("a"))
                {
                    string eleInnerText = await ele.GetInnerTextAsync();
                    if ((await ele.GetOuterHtmlAsync()).IndexOf("_thisPage.tab_goMenu()") > -1 && eleInnerText == "전표관리")
                    {
                        await ele.ClickAsync();
                        processStep = 5822;
                    }
                }
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 5822)
            {
                // Step 5822 waits ten ticks. It enters only the grid rows whose row_status is "D"
                // as ordinary bills, then saves them in one call.
                if (timerTime < 1000)
                {
                    return;
                }
                // endNo is the index of the last grid row, and the loop runs up to but not
                // including it, so the last grid row is never entered here.
                int lastRow = dataGridView1.RowCount - 1;
                timer1.Stop();
                string esti_inout = "";
                endNo = lastRow;
                // In March row 0 is marked "D" before the count, so its carry-over amount is
                // entered like any other direct row.
                if (ii_month == 3 && dataGridView1.Rows.Count > 0)
                {
                    dataGridView1.Rows[0].Cells["row_status"].Value = "D";
                }
                // directNo and directTotal feed only the progress text; directTotal counts the "D"
                // rows from row 1 up to, but not including, the last row.
                int directNo = 0;
                int directTotal = 0;
                for (int row = 1; row < lastRow; row++)
                {
                    if (dataGridView1.Rows[row].Cells["row_status"].Value.ToString() == "D")
                    {
                        directTotal++;
                    }
                }
                dwRowNumber = 0;
                progressBar1.Maximum = endNo + 20;
                int billNumber = -1;
                bool lb_found = false;
                // Bills go into the frame whose index step 1102 stored in i_billFrameIndex, the
                // frame that contains #grid_3020_nodata.
                Frame billFrame = devToolsContext.Frames[i_billFrameIndex];
                for (int li_row = startNo; li_row < endNo; li_row++)
                {
                    // Row 0 is entered only in March; in other months it is skipped.
                    if (ii_month != 3 && li_row == 0)
                    {
                        continue;
                    }
                    if (dataGridView1.Rows[li_row].Cells["row_status"].Value.ToString() != "D")
                    {
                        continue;
                    }
                    directNo++;
                    labelStatus.Text = "[계좌 미매칭] 직접 등록 (" + directNo + "/" + directTotal + ")";
                    labelStatus.Refresh();
                    int dataGridNo = li_row;
                    if (dataGridNo < 0)
                    {
                        continue;
                    }
                    DataGridViewRow gridRow = dataGridView1.Rows[dataGridNo];
                    double ldb_money;
                    // In March a row 0 with scode 911 is forced to an income row dated the first
                    // of March of ii_year (for 2024, "20240301"). A zero realincome skips the row,
                    // so no empty carry-over bill is added.
                    if (ii_month == 3 && li_row == 0 && gridRow.Cells["scode"].Value.ToString() == "911")
                    {
                        gridRow.Cells["datatype"].Value = "1";
                        gridRow.Cells["notedate"].Value = ii_year + "0301";
                        ldb_money = double.Parse(gridRow.Cells["realincome"].Value.ToString());
                        if (ldb_money == 0d)
                        {
                            continue;
                        }
                    }
                    // datatype "1" is income, read from realincome with direction "I". Any other
                    // datatype is expenditure, read from realoutput with direction "O".
                    if (gridRow.Cells["datatype"].Value.ToString() == "1")
                    {
                        esti_inout = "I";
                        ldb_money = double.Parse(gridRow.Cells["realincome"].Value.ToString());
                    }
                    else
                    {
                        esti_inout = "O";
                        ldb_money = double.Parse(gridRow.Cells["realoutput"].Value.ToString());
                    }
                    // dwRowNumber counts the bills added in this step, starting at 1, and is also
                    // the suffix of the checkbox ids clicked below.
                    AddStep();
                    dwRowNumber++;
                    lb_found = true;
                    labelStatus.Text = "전표 직접 등록 중 (" + dwRowNumber + "/" + ii_totalSaveCount + ")";
                    labelStatus.Refresh();
                    try
                    {
                        // Each page call has its own try block, so a failure on one field does not
                        // keep the remaining fields of the row from being written.
                        await billFrame.EvaluateExpressionAsync("_thisPage.add_bill(); ");
                    }
                    catch (Exception)
                    {
                    }
                    // billNumber starts at -1 and rises once per add_bill call, so the fields
                    // below address dl_billList entries 0, 1, 2 in the order the bills were added.
                    billNumber++;
                    try
                    {
                        await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].slp_dt = '" + gridRow.Cells["notedate"].Value.ToString() + "'");
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        // The amount goes into the script as a bare number built by string
                        // concatenation, using the double's default text form.
                        await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].slp_am = " + ldb_money);
                    }
                    catch (Exception)
                    {
                    }
                    string memo = "";
                    try
                    {
                        if (gridRow.Cells["notememo"].Value == null)
                        {
                            memo = "";
                        }
                        else
                        {
                            memo = gridRow.Cells["notememo"].Value.ToString();
                        }
                        // Single quotes are removed because the memo is placed inside a
                        // single-quoted script literal. Carriage returns are dropped and line
                        // feeds become spaces, so the literal stays on one line. Example:
                        // "it's\r\nfee" becomes "its fee".
                        memo = memo.Replace("'", "").Replace("\r", "").Replace("\n", " ");
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].slp_memo_cntn = '" + memo + "'");
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].slp_rmk_cntn = ' '");
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        // A nuri value that is neither "Y" nor "N" ticks the astmny checkbox of
                        // this bill's grid line. The id ends with dwRowNumber, so the second bill
                        // added uses #grid_3020_gcheck_astmny_yn_2.
                        if (gridRow.Cells["nuri"].Value.ToString() != "Y" && gridRow.Cells["nuri"].Value.ToString() != "N")
                        {
                            await (await billFrame.QuerySelectorAsync("#grid_3020_gcheck_astmny_yn_" + dwRowNumber)).InvokeClickAsync();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        // nuri "Y" ticks the drnr_sptam checkbox of the same grid line instead;
                        // "N" ticks neither box.
                        if (gridRow.Cells["nuri"].Value.ToString() == "Y")
                        {
                            await (await billFrame.QuerySelectorAsync("#grid_3020_gcheck_drnr_sptam_yn_" + dwRowNumber)).InvokeClickAsync();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        string bankBy = gridRow.Cells["bankby"].Value.ToString();
                        // bankby is mapped to a settlement code: 카드결제 gives 100, 아이행복카드 200, 자동이체
                        // 400, 지로 500, 현금결제 600 and 기타 700. Any other text keeps the default 300.
                        // The code is written into the bill's sttl_method.selVal.
                        string sttlMethod = "300";
                        if (bankBy == "카드결제")
                        {
                            sttlMethod = "100";
                        }
                        else if (bankBy == "아이행복카드")
                        {
                            sttlMethod = "200";
                        }
                        else if (bankBy == "자동이체")
                        {
                            sttlMethod = "400";
                        }
                        else if (bankBy == "지로")
                        {
                            sttlMethod = "500";
                        }
                        else if (bankBy == "현금결제")
                        {
                            sttlMethod = "600";
                        }
                        else if (bankBy == "기타")
                        {
                            sttlMethod = "700";
                        }
                        await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].sttl_method.selVal = '" + sttlMethod + "'");
                    }
                    catch (Exception)
                    {
                    }
                    // The estimate is looked up by direction, scode, sdcode and accgg_sd. A
                    // negative index means no entry was found, and the lookup is repeated with
                    // sdcode passed as empty. SelectAccggEstimate then applies the index found to
                    // the bill at billNumber.
                    int estiIndex = GetAcggEstimate_jsonIndex(esti_inout, gridRow.Cells["scode"].Value.ToString(), gridRow.Cells["sdcode"].Value.ToString(), gridRow.Cells["accgg_sd"].Value.ToString());
                    if (estiIndex < 0)
                    {
                        estiIndex = GetAcggEstimate_jsonIndex(esti_inout, gridRow.Cells["scode"].Value.ToString(), "", gridRow.Cells["accgg_sd"].Value.ToString());
                    }
                    SelectAccggEstimate(billNumber, estiIndex);
                }
                // When at least one bill was added, they are saved in one call. Otherwise the flow
                // goes on to the bank voucher tab (582), after the save's wait (5823).
                if (lb_found)
                {
                    // SaveAccggData3 is awaited while timer1 is stopped, and the timer restarts
                    // only after it returns.
                    await SaveAccggData3(false);
                    processStep = 5823;
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    processStep = 582;
                    timer1.Start();
                }
            }
            else if (processStep == 5823)
            {
                // Step 5823 waits 15 ticks, shows a waiting message, and awaits a fixed ten
                // seconds for the site's save result before moving to the bank-voucher tab at step
                // 582.
                if (timerTime < 1500)
                {
                    return;
                }
                labelStatus.Text = "계좌 미매칭 자료 저장 결과 대기 중 (몇 초 ~ 몇 분 소요 예상)";
                labelStatus.Refresh();
                await Task.Delay(10000);
                timerTime = 0;
                processStep = 582;
            }
            else if (processStep == 582)
            {
                // Step 582 waits ten ticks and opens the 계좌전표 tab. It then continues at step 583
                // whatever the anchor search found; the step set inside the loop is replaced after
                // it.
                if (timerTime < 1000)
                {
                    return;
                }
                timer1.Stop();
                foreach (HtmlElement ele in await devToolsContext.QuerySelectorAllAsync("a"))
                {
                    string eleInnerText = await ele.GetInnerTextAsync();
                    if ((await ele.GetOuterHtmlAsync()).IndexOf("_thisPage.tab_goMenu()") > -1 && eleInnerText == "계좌전표")
                    {
                        await ele.ClickAsync();
                        processStep = 51;
                    }
                }
                // timerTime is reset here, so step 583 waits 21 ticks for the tab content to load.
                timerTime = 0;
                processStep = 583;
                timer1.Start();
            }
            else if (processStep == 583)
            {
                // Step 583 builds the bank vouchers. Each grid row from startNo up to the last row
                // becomes an edited copy of its matching dl_dataList entry, carrying the grid's
                // amount, memo, date and estimate. The copies are collected in bankList2, shown in
                // grid_3010, and saved with SaveAccggData2.
                if (timerTime > 2000)
                {
                    // rowCount excludes the last grid row and is also the base for each copy's
                    // sort_sq below.
                    int rowCount = dataGridView1.RowCount - 1;
                    if (!sendJP)
                    {
                        // Without sendJP nothing is built; the stored data is saved at once.
                        processStep = 100;
                        timer1.Stop();
                        SaveAccggData2(true);
                    }
                    else if (bankDataCount == 0)
                    {
                        // A single-entry bank list (count 0) holds no entries to match, so only
                        // the directly entered rows are handled, through step 5820.
                        processStep = 5820;
                        timerTime = 0;
                        timer1.Start();
                    }
                    else if (bankDataCount == -1)
                    {
                        // A count of -1 means the list was empty, and the flow goes straight to
                        // the payment-method edit at step 10001.
                        processStep = 10001;
                        timerTime = 0;
                        timer1.Start();
                    }
                    else
                    {
                        timer1.Stop();
                        string script = "";
                        string esti_inout = "";
                        int gridRowNumber;
                        // gridRowNumber positions the estimate popup, and dwRowNumber drives the
                        // progress text. Both count from startNo with a different offset in March.
                        // Example: startNo 2 outside March starts them at -1 and 0, so the first
                        // row written opens popup row 0 and shows progress 1.
                        if (ii_month == 3)
                        {
                            gridRowNumber = startNo - 2;
                        }
                        else
                        {
                            gridRowNumber = startNo - 3;
                        }
                        int estiIndex = 0;
                        int dataCount = 0;
                        if (ii_month == 3)
                        {
                            dwRowNumber = startNo - 1;
                        }
                        else
                        {
                            dwRowNumber = startNo - 2;
                        }
                        // endNo is the last grid row index and is excluded from the loop below.
                        endNo = dataGridView1.RowCount - 1;
                        Frame bankFrame = devToolsContext.Frames[i_bankFrameIndex];
                        // bankList2 is declared with var in the frame's global scope, so later
                        // evaluations can push to it; it starts empty on every pass.
                        await bankFrame.EvaluateExpressionAsync("var bankList2 = []; ");
                        double groupRemain = 0d;
                        // Grids of 700 rows or more are saved in parts. A resumed run moves
                        // startNo to the row after lastSaveRow and shifts both counters by
                        // continueStartRow. Example: lastSaveRow 450 gives startNo 451.
                        if (rowCount >= 700)
                        {
                            if (continueStartRow > 1)
                            {
                                lastSaveRow++;
                                gridRowNumber += continueStartRow;
                                dwRowNumber += continueStartRow;
                                startNo = lastSaveRow;
                            }
                            else if (rowCount > 10000)
                            {
                                // On a first run over 10000 rows, saveCheckDate becomes the date
                                // of the first row past row 400 whose date differs from the row
                                // before. The loop below stops on that date, so the part saved
                                // first ends on a whole day.
                                string prevDate = dataGridView1.Rows[2].Cells["notedate"].Value.ToString();
                                for (int row = 1; row < rowCount; row++)
                                {
                                    if (prevDate != dataGridView1.Rows[row].Cells["notedate"].Value.ToString() && row > 400)
                                    {
                                        saveCheckDate = dataGridView1.Rows[row].Cells["notedate"].Value.ToString();
                                        break;
                                    }
                                    prevDate = dataGridView1.Rows[row].Cells["notedate"].Value.ToString();
                                }
                            }
                        }
                        string represntEsti = "";
                        int prfNo = 0;
                        // Rows are written in grid order. lastSaveRow records the last row written
                        // so that a later pass can resume after it.
                        for (int row = startNo; row < endNo; row++)
                        {
                            if (row == 0)
                            {
                                continue;
                            }
                            DataGridViewRow gridRow = dataGridView1.Rows[row];
                            // The first row dated saveCheckDate saves what was built so far with
                            // SaveAccggData2(false) and leaves the step. The rows before it are
                            // already in bankList2, and lastSaveRow holds the row before this one.
                            if (gridRow.Cells["notedate"].Value.ToString() == saveCheckDate)
                            {
                                timer1.Stop();
                                SaveAccggData2(false);
                                return;
                            }
                            // print_page is read as a number. When a new bank group starts, it
                            // seeds groupRemain below.
                            double printPage = double.Parse(gridRow.Cells["print_page"].Value.ToString());
                            string bill_esti_innout = gridRow.Cells["bank_io"].Value.ToString();
                            double ldb_money;
                            if (gridRow.Cells["datatype"].Value.ToString() == "1")
                            {
                                esti_inout = "I";
                                ldb_money = double.Parse(gridRow.Cells["realincome"].Value.ToString());
                            }
                            else
                            {
                                esti_inout = "O";
                                ldb_money = double.Parse(gridRow.Cells["realoutput"].Value.ToString());
                            }
                            // absMoney is the row amount without its sign; it is subtracted from
                            // groupRemain for each row in the group.
                            double absMoney = ldb_money;
                            if (absMoney < 0d)
                            {
                                absMoney = -absMoney;
                            }
                            // total_1 is the bank entry number that the row is written against (it
                            // becomes nsr_abrk_sqno below), so consecutive rows with the same
                            // total_1 form one group. When total_1 changes, a new group starts:
                            // groupRemain is set from print_page made positive, and represntEsti
                            // records the group's direction.
                            if (row > 1 && double.Parse(dataGridView1.Rows[row - 1].Cells["total_1"].Value.ToString()) != double.Parse(gridRow.Cells["total_1"].Value.ToString()))
                            {
                                groupRemain = printPage;
                                if (groupRemain < 0d)
                                {
                                    groupRemain = -groupRemain;
                                }
                                // A group that opens with an expenditure row of scode 211 and
                                // continues on the next row takes its direction from that next
                                // row. For example, an expenditure-211 row followed by an income
                                // row gives the group direction "I", and bill_esti_innout follows
                                // it.
                                if (row + 1 < rowCount && double.Parse(dataGridView1.Rows[row + 1].Cells["total_1"].Value.ToString()) == double.Parse(gridRow.Cells["total_1"].Value.ToString()) && gridRow.Cells["datatype"].Value.ToString() == "2" && gridRow.Cells["scode"].Value.ToString() == "211")
                                {
                                    if (dataGridView1.Rows[row + 1].Cells["datatype"].Value.ToString() == "1")
                                    {
                                        esti_inout = "I";
                                        bill_esti_innout = esti_inout;
                                    }
                                    else
                                    {
                                        esti_inout = "O";
                                        bill_esti_innout = esti_inout;
                                    }
                                }
                                represntEsti = esti_inout;
                            }
                            // The counters move once per written row. continueStartRow records how
                            // far a large save got, so step 6 can resume from there.
                            AddStep();
                            dwRowNumber++;
                            gridRowNumber++;
                            continueStartRow++;
                            labelStatus.Text = "계좌 전표 등록 중 (" + dwRowNumber + "/" + ii_totalSaveCount + ")";
                            labelStatus.Refresh();
                            // OpenAccggSelectEstiPopup is given the page grid row for this entry.
                            // Thread.Sleep then blocks the UI thread for 20 ms before the next
                            // evaluations.
                            OpenAccggSelectEstiPopup(gridRowNumber);
                            Thread.Sleep(20);
                            // rowInout is the row's own direction from datatype, before any group
                            // adjustment.
                            string rowInout = "I";
                            if (gridRow.Cells["datatype"].Value.ToString() == "2")
                            {
                                rowInout = "O";
                            }
                            estiIndex = GetAcggEstimate_jsonIndex(rowInout, gridRow.Cells["scode"].Value.ToString(), gridRow.Cells["sdcode"].Value.ToString(), gridRow.Cells["accgg_sd"].Value.ToString());
                            if (estiIndex < 0)
                            {
                                estiIndex = GetAcggEstimate_jsonIndex(rowInout, gridRow.Cells["scode"].Value.ToString(), "", gridRow.Cells["accgg_sd"].Value.ToString());
                            }
                            // bankTrandBillMoney starts as the signed row amount and is negated
                            // where the row's direction runs against its group.
                            double bankTrandBillMoney = ldb_money;
                            // For non-negative amounts, an expenditure-211 row in an income group
                            // is entered as expenditure. Otherwise, a row that continues its group
                            // with a direction opposite to represntEsti flips esti_inout. Example:
                            // in a group with direction "I", an expenditure row of 3000 changes
                            // esti_inout from "O" to "I", and bankTrandBillMoney becomes -3000.
                            if (!(ldb_money < 0d))
                            {
                                if (gridRow.Cells["datatype"].Value.ToString() == "2" && gridRow.Cells["scode"].Value.ToString() == "211" && represntEsti == "I")
                                {
                                    esti_inout = "O";
                                }
                                else if (row > 1 && double.Parse(dataGridView1.Rows[row - 1].Cells["total_1"].Value.ToString()) == double.Parse(gridRow.Cells["total_1"].Value.ToString()))
                                {
                                    string dataInout = "I";
                                    if (gridRow.Cells["datatype"].Value.ToString() == "2")
                                    {
                                        dataInout = "O";
                                    }
                                    if (represntEsti != "" && dataInout != represntEsti)
                                    {
                                        if (esti_inout == "I")
                                        {
                                            esti_inout = "O";
                                        }
                                        else
                                        {
                                            esti_inout = "I";
                                        }
                                        Console.WriteLine("esti4:" + esti_inout);
                                        bankTrandBillMoney = -ldb_money;
                                    }
                                }
                            }
                            // While the group still has an amount left, an income row with a
                            // negative amount on an outgoing bank entry is written with its sign
                            // removed.
                            if (groupRemain > 0d && gridRow.Cells["bank_io"].Value.ToString() == "O" && gridRow.Cells["datatype"].Value.ToString() == "1" && ldb_money < 0d)
                            {
                                Console.WriteLine("수입-");
                                ldb_money = -ldb_money;
                            }
                            // groupRemain falls by each row's absolute amount. Example: print_page
                            // 10000 with rows of 6000 and 4000 leaves 4000 after the first row and
                            // 0 after the second.
                            groupRemain -= absMoney;
                            // An expenditure row whose memo contains 수수료 and whose amount is under
                            // 100 is treated as a small fee. It is written as outgoing, and its
                            // amount takes the sign of the bank entry's direction. A fee of 50 on
                            // an entry whose nsr_ac_rnda_dsc is not "I" becomes -50.
                            bool smallFee = gridRow.Cells["datatype"].Value.ToString() == "2" && gridRow.Cells["notememo"].Value.ToString().IndexOf("수수료") > -1 && ldb_money < 100d;
                            if (smallFee)
                            {
                                Console.WriteLine("그룹내의 수용비");
                                bill_esti_innout = "O";
                                bankTrandBillMoney = -bankTrandBillMoney;
                                // This reads the direction from this row's dl_dataList entry,
                                // because its datainfo variable is created only after the
                                // increment below.
                                JsonElement dataInoutValue = await bankFrame.EvaluateExpressionAsync("dl_dataList[" + int.Parse(gridRow.Cells["total_2"].Value.ToString()) + "].nsr_ac_rnda_dsc");
                                if (dataInoutValue.ToString() != "I")
                                {
                                    ldb_money = -ldb_money;
                                }
                            }
                            Console.WriteLine("ldb_money4-2:" + ldb_money);
                            Console.WriteLine("bankTrandBillMoney:" + bankTrandBillMoney);
                            // dataCount numbers the page variables of this pass. datainfoN points
                            // at dl_dataList[total_2], and cp_data_mapN holds the result of
                            // acc_comm.util.mapcopy applied to it. The edits below go to
                            // cp_data_mapN, while datainfoN still gives the entry's own values.
                            dataCount++;
                            int dataListIndex = int.Parse(gridRow.Cells["total_2"].Value.ToString());
                            script = "var datainfo" + dataCount + "  = dl_dataList[" + dataListIndex + "]; ";
                            await bankFrame.EvaluateExpressionAsync(script);
                            script = "var cp_data_map" + dataCount + " = acc_comm.util.mapcopy(datainfo" + dataCount + ");";
                            await bankFrame.EvaluateExpressionAsync(script);
                            string map = "cp_data_map" + dataCount;
                            script = "";
                            // The assignments for one entry are collected in script and sent in a
                            // single evaluation further down. Each assignment ends with a
                            // semicolon so the concatenation stays valid.
                            script = script + map + ".row = " + dataCount + "; ";
                            Console.WriteLine("ldb_money4-3:" + ldb_money);
                            double slpAm = ldb_money;
                            Console.WriteLine("slp_am:" + slpAm);
                            script = script + map + ".slp_am = " + slpAm + "; ";
                            Console.WriteLine("represntEsti:" + represntEsti);
                            Console.WriteLine("esti_inout:" + esti_inout);
                            Console.WriteLine("ldb_money5:" + ldb_money);
                            // ptt_am starts from the signed amount, and its sign is adjusted in up
                            // to three places. It is flipped to positive for an outgoing estimate
                            // on an income row. It is negated for a small fee. It is forced
                            // negative when the bank entry's own amount text (tr_am_o for "O",
                            // tram for "I") starts with "-".
                            double ptt_am = ldb_money;
                            if (esti_inout == "O" && bill_esti_innout == "I" && ptt_am < 0d)
                            {
                                ptt_am = -ptt_am;
                            }
                            if (gridRow.Cells["datatype"].Value.ToString() == "2" && gridRow.Cells["notememo"].Value.ToString().IndexOf("수수료") > -1 && ldb_money < 100d)
                            {
                                ptt_am = -ptt_am;
                            }
                            Console.WriteLine("ptt_am:" + ptt_am);
                            // The bank entry's amount fields are read as text so that only their
                            // leading minus sign needs checking.
                            JsonElement value = await bankFrame.EvaluateExpressionAsync("datainfo" + dataCount + ".tram");
                            string cnccm_tram = value.ToString();
                            Console.WriteLine("javascript2.tram:" + value.ToString());
                            value = await bankFrame.EvaluateExpressionAsync("datainfo" + dataCount + ".tr_am_o");
                            string cnccm_tr_am_o = value.ToString();
                            Console.WriteLine("javascript2.tr_am_o:" + value.ToString());
                            value = await bankFrame.EvaluateExpressionAsync("datainfo" + dataCount + ".nsr_ac_rnda_dsc");
                            string bankInout = value.ToString();
                            if (bankInout == "O" && cnccm_tr_am_o.StartsWith("-"))
                            {
                                if (ptt_am > 0d)
                                {
                                    ptt_am = -ptt_am;
                                }
                            }
                            else if (bankInout == "I" && cnccm_tram.StartsWith("-") && ptt_am > 0d)
                            {
                                ptt_am = -ptt_am;
                            }
                            // The memo goes inside a double-quoted script literal. Line breaks and
                            // tabs are removed, then backslashes are doubled before quotes are
                            // escaped; in the other order, the backslash added for a quote would
                            // be doubled again. Example: a"b\c becomes a\"b\\c.
                            string memo = gridRow.Cells["notememo"].Value.ToString().Replace("\r", "").Replace("\n", " ").Replace("\t", "").Trim().Replace("\\", "\\\\").Replace("\"", "\\\"");
                            script = script + map + ".ptt_am = " + ptt_am + "; ";
                            script = script + map + ".abrk_slp_memo_cntn = \"" + memo + "\"; ";
                            script = script + map + ".tr_dt = \"" + gridRow.Cells["notedate"].Value.ToString().Trim() + "\"; ";
                            script = script + map + ".cnc_yn = \"N\"; ";
                            script = script + map + ".abrk_slp_cmb_yn = \"N\"; ";
                            script = script + map + ".mgrr_slp_yn = \"N\"; ";
                            // sort_sq continues after rowCount. With rowCount 299, the first entry
                            // of the pass gets 300 and the next 301.
                            int sortOrder = rowCount + dataCount;
                            script = script + map + ".sort_sq = " + sortOrder + "; ";
                            script = script + map + ".ndfn_slp_yn = \"N\"; ";
                            // The estimate is looked up again with the direction after group
                            // adjustment, falling back to an empty sdcode. SelectAccggEstimateBank
                            // returns script text for entry dataCount, which is appended to the
                            // same batch.
                            estiIndex = GetAcggEstimate_jsonIndex(esti_inout, gridRow.Cells["scode"].Value.ToString(), gridRow.Cells["sdcode"].Value.ToString(), gridRow.Cells["accgg_sd"].Value.ToString());
                            if (estiIndex < 0)
                            {
                                estiIndex = GetAcggEstimate_jsonIndex(esti_inout, gridRow.Cells["scode"].Value.ToString(), "", gridRow.Cells["accgg_sd"].Value.ToString());
                            }
                            script += SelectAccggEstimateBank(dataCount, estiIndex);
                            script = script + map + ".nsr_slpno = \"\"; ";
                            string bankNo = gridRow.Cells["total_1"].Value.ToString();
                            // The first row written for a bank entry marks its copy rowStatus "U".
                            // Later rows with the same total_1 are marked "C". al_bankNos records
                            // each total_1 already written and is not cleared in this step.
                            if (al_bankNos.Contains(bankNo))
                            {
                                script = script + map + ".nsr_abrk_sqno = \"" + bankNo + "\"; ";
                                script = script + map + ".rowStatus = \"C\"; ";
                            }
                            else
                            {
                                al_bankNos.Add(bankNo);
                                script = script + map + ".nsr_abrk_sqno = \"" + bankNo + "\"; ";
                                script = script + map + ".rowStatus = \"U\"; ";
                            }
                            // prf_no numbers the entries of this pass from 1 in write order.
                            prfNo++;
                            script = script + map + ".prf_no = \"" + prfNo + "\"; ";
                            // astmny_yn and drnr_sptam_yn follow the same nuri rule as the bill
                            // checkboxes: a value other than "Y" or "N" gives astmny "Y", and "Y"
                            // gives drnr_sptam "Y".
                            try
                            {
                                if (gridRow.Cells["nuri"].Value.ToString() != "Y" && gridRow.Cells["nuri"].Value.ToString() != "N")
                                {
                                    script = script + map + ".astmny_yn = \"Y\"; ";
                                }
                                else
                                {
                                    script = script + map + ".astmny_yn = \"N\"; ";
                                }
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                if (gridRow.Cells["nuri"].Value.ToString() == "Y")
                                {
                                    script = script + map + ".drnr_sptam_yn = \"Y\"; ";
                                }
                                else
                                {
                                    script = script + map + ".drnr_sptam_yn = \"N\"; ";
                                }
                            }
                            catch (Exception)
                            {
                            }
                            script = script + map + ".cell_type = \"row_data\"; ";
                            script = script + map + ".abrk_mpp_nsr_slpno = \"\"; ";
                            // The collected assignments run as one evaluation, then the edited
                            // copy is pushed onto bankList2. script is cleared so the next row
                            // starts from nothing.
                            await bankFrame.EvaluateExpressionAsync(script);
                            script = "bankList2.push(" + map + ") ;";
                            await bankFrame.EvaluateExpressionAsync(script);
                            script = "";
                            lastSaveRow = row;
                        }
                        // After the loop, dl_dataList and grid_3010 are emptied, and dl_dataList
                        // is refilled from bankList2, so both hold exactly the edited copies.
                        // set_max_rowid gets the entry count plus one: three entries give 4.
                        await bankFrame.EvaluateExpressionAsync("dl_dataList = []; ");
                        await bankFrame.EvaluateExpressionAsync("grid_3010.obj.clearGridData() ; ");
                        await bankFrame.EvaluateExpressionAsync(" var row = 1 ; bankList2.forEach(function(data) {  dl_dataList.push(data);  row++  }) ;  _thisPage.set_max_rowid(row); ");
                        // The grid's data parameter is pointed at bankList2 and the grid reloaded,
                        // so the page shows the copies that the save will use.
                        await bankFrame.EvaluateExpressionAsync("grid_3010.obj.setGridParam({ data: bankList2 }).trigger(\"reloadGrid\") ;");
                        // Unless processStep was set to 97 while the awaits above ran, the run
                        // moves to step 100 and SaveAccggData2(true) saves the bank vouchers.
                        if (processStep != 97)
                        {
                            processStep = 100;
                            timer1.Stop();
                            SaveAccggData2(true);
                        }
                    }
                }
            }
            else if (processStep == 59)
            {
                // Step 59 handles the result of the bank-voucher save. Without sendJP it goes
                // straight to the payment-method steps at 10001.
                if (!sendJP)
                {
                    processStep = 10001;
                    timerTime = 0;
                }
                else
                {
                    // The step waits 15 ticks, marks the bank save as started, and stops the timer
                    // before its long sequence of fixed waits.
                    if (timerTime < 1500)
                    {
                        return;
                    }
                    ib_startSaveBank = true;
                    timer1.Stop();
                    labelStatus.Text = "보고 시스템 저장 결과 로딩 중 (몇 초 ~ 몇 분 소요 예상)";
                    labelStatus.Refresh();
                    // Fifteen seconds are allowed for the site to finish saving before the result
                    // alert is dismissed.
                    await Task.Delay(15000);
                    foreach (HtmlElement ele in await devToolsContext.QuerySelectorAllAsync("button"))
                    {
                        string outerHtml = await ele.GetOuterHtmlAsync();
                        if (outerHtml != null && outerHtml.IndexOf("btn btn04 cfAlertBtn") > -1)
                        {
                            await ele.ClickAsync();
                            break;
                        }
                    }
                    labelStatus.Text = "계좌 전표 결과 확인";
                    labelStatus.Refresh();
                    // The bank frame's dl_dataList and grid_3010 are cleared before the 계좌전표 tab
                    // is reopened, so the reloaded tab shows the saved state rather than the
                    // edited copies.
                    await devToolsContext.Frames[i_bankFrameIndex].EvaluateExpressionAsync("dl_dataList = []; ");
                    await devToolsContext.Frames[i_bankFrameIndex].EvaluateExpressionAsync("grid_3010.obj.clearGridData() ; ");
                    await Task.Delay(1000);
                    foreach (HtmlElement ele in await devToolsContext.QuerySelectorAllAsync("a"))
                    {
                        string eleInnerText = await ele.GetInnerTextAsync();
                        if ((await ele.GetOuterHtmlAsync()).IndexOf("_thisPage.tab_goMenu()") > -1 && eleInnerText == "계좌전표")
                        {
                            await ele.ClickAsync();
                        }
                    }
                    // After five more seconds the timer restarts with timerTime 0, and
                    // StartSkipBank is called while it runs.
                    await Task.Delay(5000);
                    timerTime = 0;
                    timer1.Start();
                    StartSkipBank();
                }
            }
            else if (processStep == 5901)
            {
                // Steps 5901 to 5903 refresh the web view after five ticks, pass one tick each in
                // 5902 and 5903, and then return to step 59 with timerTime reset.
                if (timerTime < 500)
                {
                    return;
                }
                processStep = 5902;
                timerTime = 0;
                webView21.Refresh();
            }
            else if (processStep == 5902)
            {
                processStep = 5903;
            }
            else if (processStep == 5903)
            {
                timerTime = 0;
                processStep = 59;
            }
            else if (processStep == 10001)
            {
                // Step 10001 waits 20 ticks. Without sendJP it goes to step 10003; otherwise it
                // opens the 전표관리 tab so step 10002 can edit the payment method of the saved
                // vouchers.
                if (timerTime < 2000)
                {
                    return;
                }
                timer1.Stop();
                if (!sendJP)
                {
                    processStep = 10003;
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    // The first matching tab is clicked, followed by five seconds for loading.
                    // When no anchor matches, the timer is left stopped.
                    foreach (HtmlElement ele in await devToolsContext.QuerySelectorAllAsync("a"))
                    {
                        string eleInnerText = await ele.GetInnerTextAsync();
                        if ((await ele.GetOuterHtmlAsync()).IndexOf("_thisPage.tab_goMenu()") > -1 && eleInnerText == "전표관리")
                        {
                            await ele.ClickAsync();
                            labelStatus.Text = "계좌 전표로 저장된 전표들의 결제 방식 편집을 위한 로딩";
                            labelStatus.Refresh();
                            await Task.Delay(5000);
                            processStep = 10002;
                            timerTime = 0;
                            timer1.Start();
                            return;
                        }
                    }
                }
            }
            else if (processStep == 10002)
            {
                // Step 10002 waits ten ticks. It resets every bill's sttl_method to "300", writes
                // each grid row's payment method onto the bill with the same date and amount, and
                // saves with SaveAccggData3(true).
                if (timerTime < 1000)
                {
                    return;
                }
                timer1.Stop();
                string script = "";
                int foundIndex = -1;
                if (ii_month == 3)
                {
                    dwRowNumber = startNo - 1;
                }
                else
                {
                    dwRowNumber = startNo - 2;
                }
                endNo = dataGridView1.RowCount - 1;
                labelStatus.Text = "[전표 관리] 결제 방식 초기화";
                labelStatus.Refresh();
                // The bills are read from the frame stored in i_billFrameIndex.
                Frame billFrame = devToolsContext.Frames[i_billFrameIndex];
                // A length of 0 or below is replaced by the grid row count plus 100, so the reset
                // loop still runs. Indexes past the real end throw, and each failure is only
                // logged.
                double billCount = await billFrame.EvaluateExpressionAsync<double>("dl_dataList.length");
                int nowBillDataCount = int.Parse(billCount.ToString());
                Console.WriteLine("nowBillDataCount1:" + nowBillDataCount);
                if (nowBillDataCount <= 0)
                {
                    nowBillDataCount = dataGridView1.RowCount + 100;
                }
                Console.WriteLine("nowBillDataCount2:" + nowBillDataCount);
                // Every entry from index 1 gets sttl_method "300" and rowStatus "U". Rows whose
                // method is not changed below are therefore saved as account transfers too.
                for (int i = 1; i < nowBillDataCount; i++)
                {
                    try
                    {
                        script = "dl_dataList[" + i + "].sttl_method = \"300\";";
                        await billFrame.EvaluateExpressionAsync(script);
                        script = "dl_dataList[" + i + "].rowStatus = \"U\";";
                        await billFrame.EvaluateExpressionAsync(script);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("3479.e2:" + ex.Message);
                    }
                }
                // editCount counts visited grid rows for the progress text, including the skipped
                // ones.
                int editCount = 0;
                for (int row = 1; row < dataGridView1.RowCount; row++)
                {
                    editCount++;
                    DataGridViewRow gridRow = dataGridView1.Rows[row];
                    // Row 1 and rows without bankby are skipped; editing starts from row 2.
                    if (row == 1 || gridRow.Cells["bankby"].Value == null)
                    {
                        continue;
                    }
                    labelStatus.Text = "[전표 관리] 결제 방식 편집 (" + editCount + "/" + dataGridView1.RowCount + ")";
                    labelStatus.Refresh();
                    string bankBy = gridRow.Cells["bankby"].Value.ToString();
                    // This mapping differs from the one used when bills are added. 아이행복카드 is
                    // tested first and gives 200. Any other text containing 카드 or 체크 gives 100,
                    // and 계좌이체 is named explicitly with 300.
                    string sttlMethod = "300";
                    if (bankBy == "아이행복카드")
                    {
                        sttlMethod = "200";
                    }
                    else if (bankBy.IndexOf("카드") > -1 || bankBy.IndexOf("체크") > -1)
                    {
                        sttlMethod = "100";
                    }
                    else if (bankBy == "계좌이체")
                    {
                        sttlMethod = "300";
                    }
                    else if (bankBy == "자동이체")
                    {
                        sttlMethod = "400";
                    }
                    else if (bankBy == "지로")
                    {
                        sttlMethod = "500";
                    }
                    else if (bankBy == "현금결제")
                    {
                        sttlMethod = "600";
                    }
                    else if (bankBy == "기타")
                    {
                        sttlMethod = "700";
                    }
                    Console.WriteLine("save sttl_method:" + sttlMethod);
                    string noteDate = gridRow.Cells["notedate"].Value.ToString();
                    // The amount is parsed and printed back, so a value such as "12000.0" becomes
                    // "12000" before it is compared as text with the slp_am string returned by the
                    // page.
                    string noteMoney = double.Parse(gridRow.Cells["realoutput"].Value.ToString()).ToString();
                    bool lb_found = false;
                    // The search stops at the first entry whose slp_dt is null or empty, and it
                    // takes the first entry whose date and amount both equal the grid row's.
                    for (int i = 0; i < dataGridView1.RowCount; i++)
                    {
                        script = "dl_dataList[" + i + "].slp_dt";
                        object dateValue = await billFrame.EvaluateExpressionAsync<string>(script);
                        if (dateValue == null)
                        {
                            break;
                        }
                        string resultDate = dateValue.ToString();
                        Console.WriteLine("resultDate:" + resultDate);
                        if (resultDate == "")
                        {
                            break;
                        }
                        if (resultDate == noteDate)
                        {
                            script = "dl_dataList[" + i + "].slp_am";
                            string resultMoney = await billFrame.EvaluateExpressionAsync<string>(script);
                            Console.WriteLine("resultMoney:" + resultMoney);
                            if (noteMoney == resultMoney)
                            {
                                foundIndex = i;
                                lb_found = true;
                                break;
                            }
                        }
                    }
                    // A match writes the mapped code and marks the entry "U"; errors are logged
                    // and the next grid row continues.
                    if (lb_found)
                    {
                        dwRowNumber++;
                        Console.WriteLine("편집대상 찾음");
                        try
                        {
                            script = "dl_dataList[" + foundIndex + "].sttl_method = \"" + sttlMethod + "\";";
                            await billFrame.EvaluateExpressionAsync(script);
                            script = "dl_dataList[" + foundIndex + "].rowStatus = \"U\";";
                            await billFrame.EvaluateExpressionAsync(script);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("3617.e2:" + ex.Message);
                        }
                    }
                }
                // processStep is set to 10003 before the awaited save, so step 10003 runs once the
                // timer restarts.
                processStep = 10003;
                timerTime = 0;
                await SaveAccggData3(true);
            }
            else if (processStep == 10003)
            {
                // Step 10003 reports the saved vouchers and picks the next task from the flags.
                timer1.Stop();
                if (sendJP)
                {
                    labelStatus.Text = "전표 저장 완료.";
                    labelStatus.Refresh();
                }
                // Without a report to send, sendReceipt moves on to the receipt steps at 111.
                // Otherwise, after three seconds, a pending alert is dismissed when sendJP is set
                // and the result is shown. When no buttons are returned at all, the run stops here
                // with the timer stopped.
                if (!sendDataToReport)
                {
                    if (sendReceipt)
                    {
                        processStep = 111;
                        timer1.Start();
                    }
                    else
                    {
                        timer1.Stop();
                        await Task.Delay(3000);
                        if (sendJP)
                        {
                            HtmlElement[] buttons = await devToolsContext.QuerySelectorAllAsync("button");
                            if (buttons == null)
                            {
                                return;
                            }
                            foreach (HtmlElement ele in buttons)
                            {
                                if ((await ele.GetOuterHtmlAsync()).IndexOf("btn btn04 cfAlertBtn") > -1)
                                {
                                    await ele.InvokeMemberAsync("click");
                                    break;
                                }
                            }
                        }
                        ShowReportResult();
                    }
                }
                else
                {
                    // With a report to send, the span whose id is MNNM and whose text is 월회계보고
                    // opens the report menu, and step 101 continues after a two-second pause.
                    labelStatus.Text = "회계보고 준비";
                    labelStatus.Refresh();
                    timer1.Stop();
                    HtmlElement[] spans = await devToolsContext.QuerySelectorAllAsync("span");
                    if (spans == null)
                    {
                        return;
                    }
                    foreach (HtmlElement ele in spans)
                    {
                        string eleInnerText = await ele.GetInnerTextAsync();
                        if (await ele.GetAttributeAsync("id") == "MNNM" && eleInnerText == "월회계보고")
                        {
                            await ele.InvokeMemberAsync("click");
                            break;
                        }
                    }
                    await Task.Delay(2000);
                    processStep = 101;
                    timerTime = 0;
                    timer1.Start();
                }
            }
            else if (processStep == 7)
            {
                // Step 7 waits six ticks and calls GetAccggEstimateJson with timerTime reset,
                // leaving processStep unchanged.
                if (timerTime > 500)
                {
                    GetAccggEstimateJson();
                    timerTime = 0;
                }
            }
            else if (processStep == 8)
            {
                // Step 8 is the bill path used without bank matching. Without sendJP the data is
                // saved at once with SaveAccggData.
                if (timerTime > 500)
                {
                    if (!sendJP)
                    {
                        processStep = 100;
                        timer1.Stop();
                        SaveAccggData();
                    }
                    else
                    {
                        // Otherwise processStep becomes 99 and the timer stops before each grid
                        // row from startNo to endNo is turned into a new dl_billList entry.
                        processStep = 99;
                        timer1.Stop();
                        string esti_inout = "";
                        // As in step 5822, billNumber starts at -1, rises once per add_bill call,
                        // and addresses entries 0, 1, 2 in the order they were added; dwRowNumber
                        // numbers the checkbox ids from 1.
                        int billNumber = -1;
                        dwRowNumber = 0;
                        // The progress bar's maximum is set 20 above endNo, leaving headroom for
                        // the AddStep calls made outside the row loop.
                        progressBar1.Maximum = endNo + 20;
                        Frame billFrame = devToolsContext.Frames[i_billFrameIndex];
                        for (int dataNo = startNo; dataNo < endNo; dataNo++)
                        {
                            // Row 0 is entered only in March.
                            if (ii_month != 3 && dataNo == 0)
                            {
                                continue;
                            }
                            // This path reads grid row dataNo, the same row the sign check below
                            // reads.
                            int dataGridNo = dataNo;
                            if (dataGridNo < 0)
                            {
                                continue;
                            }
                            DataGridViewRow gridRow = dataGridView1.Rows[dataGridNo];
                            double ldb_money;
                            // In March a row 0 with scode 911 is forced to an income row dated the
                            // first of March of ii_year, and is skipped when its realincome is 0.
                            if (ii_month == 3 && dataNo == 0 && gridRow.Cells["scode"].Value.ToString() == "911")
                            {
                                gridRow.Cells["datatype"].Value = "1";
                                gridRow.Cells["notedate"].Value = ii_year + "0301";
                                ldb_money = double.Parse(gridRow.Cells["realincome"].Value.ToString());
                                if (ldb_money == 0d)
                                {
                                    continue;
                                }
                            }
                            if (gridRow.Cells["datatype"].Value.ToString() == "1")
                            {
                                esti_inout = "I";
                                ldb_money = double.Parse(gridRow.Cells["realincome"].Value.ToString());
                            }
                            else
                            {
                                esti_inout = "O";
                                ldb_money = double.Parse(gridRow.Cells["realoutput"].Value.ToString());
                            }
                            AddStep();
                            dwRowNumber++;
                            labelStatus.Text = "전표 등록 중 (" + dwRowNumber + "/" + ii_totalSaveCount + ")";
                            labelStatus.Refresh();
                            try
                            {
                                await billFrame.EvaluateExpressionAsync("_thisPage.add_bill(); ");
                            }
                            catch (Exception)
                            {
                            }
                            billNumber++;
                            try
                            {
                                await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].slp_dt = '" + gridRow.Cells["notedate"].Value.ToString() + "'");
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                // slp_am is written twice: first with the signed amount, then, for
                                // datatype "1" and "2" rows, with the sign removed. An expenditure
                                // of -5000 is stored as 5000.
                                await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].slp_am = " + ldb_money);
                                if (dataGridView1.Rows[dataNo].Cells["datatype"].Value.ToString() == "2")
                                {
                                    if (ldb_money < 0d)
                                    {
                                        ldb_money = -ldb_money;
                                    }
                                }
                                else if (dataGridView1.Rows[dataNo].Cells["datatype"].Value.ToString() == "1" && ldb_money < 0d)
                                {
                                    ldb_money = -ldb_money;
                                }
                                await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].slp_am = " + ldb_money);
                            }
                            catch (Exception)
                            {
                            }
                            string memo = "";
                            try
                            {
                                if (gridRow.Cells["notememo"].Value == null)
                                {
                                    memo = "";
                                }
                                else
                                {
                                    memo = gridRow.Cells["notememo"].Value.ToString();
                                }
                                // Single quotes are stripped and line breaks removed for the same
                                // reason as in step 5822: the memo goes inside a single-quoted
                                // literal.
                                memo = memo.Replace("'", "").Replace("\r", "").Replace("\n", " ");
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].slp_memo_cntn = '" + memo + "'");
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].slp_rmk_cntn = ' '");
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                // nuri handling matches step 5822: a value other than "Y" or "N"
                                // ticks the astmny box, and "Y" ticks the drnr_sptam box of grid
                                // line dwRowNumber.
                                if (gridRow.Cells["nuri"].Value.ToString() != "Y" && gridRow.Cells["nuri"].Value.ToString() != "N")
                                {
                                    await (await billFrame.QuerySelectorAsync("#grid_3020_gcheck_astmny_yn_" + dwRowNumber)).InvokeClickAsync();
                                }
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                if (gridRow.Cells["nuri"].Value.ToString() == "Y")
                                {
                                    await (await billFrame.QuerySelectorAsync("#grid_3020_gcheck_drnr_sptam_yn_" + dwRowNumber)).InvokeClickAsync();
                                }
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                // bankby maps to the same settlement codes as in step 5822, with
                                // 300 as the default.
                                string bankBy = gridRow.Cells["bankby"].Value.ToString();
                                string sttlMethod = "300";
                                if (bankBy == "카드결제")
                                {
                                    sttlMethod = "100";
                                }
                                else if (bankBy == "아이행복카드")
                                {
                                    sttlMethod = "200";
                                }
                                else if (bankBy == "자동이체")
                                {
                                    sttlMethod = "400";
                                }
                                else if (bankBy == "지로")
                                {
                                    sttlMethod = "500";
                                }
                                else if (bankBy == "현금결제")
                                {
                                    sttlMethod = "600";
                                }
                                else if (bankBy == "기타")
                                {
                                    sttlMethod = "700";
                                }
                                await billFrame.EvaluateExpressionAsync("dl_billList[" + billNumber + "].sttl_method.selVal = '" + sttlMethod + "'");
                            }
                            catch (Exception)
                            {
                            }
                            // The estimate lookup falls back to an empty sdcode when the exact
                            // lookup returns a negative index.
                            int estiIndex = GetAcggEstimate_jsonIndex(esti_inout, gridRow.Cells["scode"].Value.ToString(), gridRow.Cells["sdcode"].Value.ToString(), gridRow.Cells["accgg_sd"].Value.ToString());
                            if (estiIndex < 0)
                            {
                                estiIndex = GetAcggEstimate_jsonIndex(esti_inout, gridRow.Cells["scode"].Value.ToString(), "", gridRow.Cells["accgg_sd"].Value.ToString());
                            }
                            SelectAccggEstimate(billNumber, estiIndex);
                            // With saveRemain set, which steps 6 and 1109 do in March, only the
                            // first row that reaches this point is entered before the save.
                            if (saveRemain)
                            {
                                break;
                            }
                        }
                        // Unless processStep was set to 97 during the loop, the bills are saved
                        // with SaveAccggData and the run moves to step 100.
                        if (processStep != 97)
                        {
                            processStep = 100;
                            timer1.Stop();
                            SaveAccggData();
                        }
                    }
                }
            }
            else if (processStep == 11)
            {
                // Step 11 waits past 2000 (21 ticks) and applies the period filter for the chosen
                // mode, then picks the next step.
                if (timerTime > 2000)
                {
                    timer1.Stop();
                    if (sendType == 0)
                    {
                        labelStatus.Text = "전표 년/월 적용 중";
                    }
                    else
                    {
                        labelStatus.Text = "예산 년도 적용 중";
                    }
                    labelStatus.Refresh();
                    // Voucher mode uses the same year rule as step 5: January and February select
                    // the previous year, while the month value keeps ii_year. For example, 2024
                    // and 1 select "2023" and "202401".
                    if (sendType == 0)
                    {
                        int year = ii_year;
                        if (ii_month < 3)
                        {
                            year--;
                        }
                        string yearMonth = ii_year.ToString() + "년 ";
                        if (ii_month < 10)
                        {
                            yearMonth = yearMonth + "0" + ii_month;
                        }
                        else
                        {
                            yearMonth = yearMonth + ii_month;
                        }
                        string monthValue = yearMonth.Replace("년", "").Replace(" ", "");
                        await Task.Delay(2000);
                        await (await devToolsContext.QuerySelectorAsync<HtmlSelectElement>("#sel_acgyy")).SelectAsync(new[] { year.ToString() });
                        await Task.Delay(2000);
                        await (await devToolsContext.QuerySelectorAsync<HtmlSelectElement>("#sel_acgYm")).SelectAsync(new[] { monthValue });
                        await Task.Delay(2000);
                        await (await devToolsContext.QuerySelectorAsync("#btn_ccac_search")).ClickAsync();
                    }
                    else
                    {
                        // Budget mode selects ii_year in the frame whose URL contains
                        // ccac_2010.act?1=1.
                        Frame budgetFrame = null;
                        foreach (Frame frame in devToolsContext.Frames)
                        {
                            if (frame.Url.IndexOf("ccac_2010.act?1=1") > -1)
                            {
                                budgetFrame = frame;
                                break;
                            }
                        }
                        await (await budgetFrame.QuerySelectorAsync<HtmlSelectElement>("#sel_acgyy")).SelectAsync(new[] { ii_year.ToString() });
                    }
                    AddStep();
                    // In voucher mode with sendJP, the first pass goes through the delete steps at
                    // 1101, and isDeleted keeps them to one run. Later passes, and runs without
                    // sendJP, go to 1109. Budget mode goes to step 16.
                    if (sendType == 0)
                    {
                        if (sendJP)
                        {
                            if (!isDeleted)
                            {
                                processStep = 1101;
                                isDeleted = true;
                            }
                            else
                            {
                                processStep = 1109;
                            }
                        }
                        else
                        {
                            processStep = 1109;
                        }
                    }
                    else
                    {
                        processStep = 16;
                    }
                    timerTime = 0;
                    timer1.Start();
                }
            }
            else if (processStep == 8001)
            {
                // Step 8001 waits past 1000 (11 ticks) and sets the print period. The year follows
                // the same January and February rule as step 5.
                if (timerTime > 1000)
                {
                    timer1.Stop();
                    labelStatus.Text = "출력 년/월 적용 중";
                    labelStatus.Refresh();
                    int year = ii_year;
                    if (ii_month < 3)
                    {
                        year--;
                    }
                    // monthText is two digits, such as "03" for March. Its first use is to match
                    // the end of a month option's value.
                    string monthText = ii_month.ToString();
                    if (ii_month < 10)
                    {
                        monthText = "0" + ii_month.ToString();
                    }
                    await (await devToolsContext.QuerySelectorAsync<HtmlSelectElement>("#sel_acgyy")).SelectAsync(new[] { year.ToString() });
                    await Task.Delay(2000);
                    // When #sel_acgYm cannot be found, the DevTools context is disposed and
                    // recreated from the web view, and the step is retried with the timer running.
                    HtmlElement monthSelect = await devToolsContext.QuerySelectorAsync("#sel_acgYm");
                    if (monthSelect == null)
                    {
                        await devToolsContext.DisposeAsync();
                        devToolsContext = await webView21.CoreWebView2.CreateDevToolsContextAsync();
                        timer1.Start();
                    }
                    else
                    {
                        await Task.Delay(2000);
                        // The month is chosen by setting the selected attribute on each option
                        // whose value ends with monthText, rather than through SelectAsync.
                        Element[] options = await monthSelect.QuerySelectorAllAsync("option");
                        foreach (Element option in options)
                        {
                            if ((await option.GetAttributeAsync("value")).EndsWith(monthText))
                            {
                                await option.SetAttributeAsync("selected", "selected");
                            }
                        }
                        await Task.Delay(1000);
                        // The search button is clicked twice, once through an invoked click and
                        // once as a simulated mouse click one second later, before the print steps
                        // begin.
                        HtmlElement searchButton = await devToolsContext.QuerySelectorAsync("#btn_ccac_search");
                        await searchButton.InvokeClickAsync();
                        await Task.Delay(1000);
                        await searchButton.ClickAsync();
                        AddStep();
                        processStep = 8002;
                        timerTime = 0;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 8002)
            {
                // Step 8002 waits 30 ticks, then searches every frame for #btn_print_total_3040.
                // When none is found, processStep stays 8002 and the search repeats on the next
                // tick.
                if (timerTime < 3000)
                {
                    return;
                }
                for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                {
                    HtmlElement printButton = await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#btn_print_total_3040");
                    if (printButton != null)
                    {
                        await printButton.InvokeClickAsync();
                        processStep = 8003;
                        break;
                    }
                }
            }
            else if (processStep == 8003)
            {
                // Step 8003 waits five ticks, locates the print options popup by
                // #chk_merge_bill_i, and clicks each listed option once before starting the batch
                // print.
                if (timerTime < 500)
                {
                    return;
                }
                timer1.Stop();
                for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                {
                    if (await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#chk_merge_bill_i") != null)
                    {
                        i_printPopupFrameIndex = frameIndex;
                        break;
                    }
                }
                // A negative i_printPopupFrameIndex leads to another try after the next wait.
                if (i_printPopupFrameIndex < 0)
                {
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    Frame printFrame = devToolsContext.Frames[i_printPopupFrameIndex];
                    await (await printFrame.QuerySelectorAsync("#chk_merge_bill_i")).InvokeClickAsync();
                    await (await printFrame.QuerySelectorAsync("#chk_merge_bill_o")).InvokeClickAsync();
                    await (await printFrame.QuerySelectorAsync("#p_check_1")).InvokeClickAsync();
                    await (await printFrame.QuerySelectorAsync("#p_check_5")).InvokeClickAsync();
                    await (await printFrame.QuerySelectorAsync("#p_check_7")).InvokeClickAsync();
                    await (await printFrame.QuerySelectorAsync("#p_check_8")).InvokeClickAsync();
                    await (await printFrame.QuerySelectorAsync("#p_check_9")).InvokeClickAsync();
                    await (await printFrame.QuerySelectorAsync("#btn_batchPrint")).InvokeClickAsync();
                    processStep = 8004;
                    timerTime = 0;
                    timer1.Start();
                }
            }
            else if (processStep == 8004)
            {
                // Step 8004 waits three ticks and dismisses the alert that follows the batch
                // print. Until that alert appears, the step repeats every three ticks.
                if (timerTime < 300)
                {
                    return;
                }
                timer1.Stop();
                bool lb_found = false;
                foreach (HtmlElement button in await devToolsContext.QuerySelectorAllAsync("button"))
                {
                    if ((await button.GetOuterHtmlAsync()).IndexOf("btn btn04 cfAlertBtn") > -1)
                    {
                        await button.InvokeMemberAsync("click");
                        lb_found = true;
                        break;
                    }
                }
                if (lb_found)
                {
                    processStep = 8005;
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    timerTime = 0;
                    timer1.Start();
                }
            }
            else if (processStep == 8005)
            {
                // Step 8005 waits five ticks, then step 8006 disposes the DevTools context and
                // creates a new one from the web view before the viewer toolbar is queried.
                if (timerTime < 500)
                {
                    return;
                }
                processStep = 8006;
                timerTime = 0;
            }
            else if (processStep == 8006)
            {
                timer1.Stop();
                await devToolsContext.DisposeAsync();
                devToolsContext = await webView21.CoreWebView2.CreateDevToolsContextAsync();
                processStep = 8007;
                timer1.Start();
            }
            else if (processStep == 8007)
            {
                // Step 8007 waits three ticks, then clicks the toolbar's save button and its PDF
                // option in turn. When either element is missing, the step retries after three
                // ticks.
                if (timerTime < 300)
                {
                    return;
                }
                timer1.Stop();
                HtmlElement toolbarButton = await devToolsContext.QuerySelectorAsync("#crownix-toolbar-save");
                if (toolbarButton == null)
                {
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    await toolbarButton.InvokeClickAsync();
                    toolbarButton = await devToolsContext.QuerySelectorAsync("#crownix-toolbar-pdf");
                    if (toolbarButton == null)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                    else
                    {
                        await toolbarButton.InvokeClickAsync();
                        timerTime = 0;
                        processStep = 8008;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 8008)
            {
                // Step 8008 records the download folder's file list before the PDF arrives; step
                // 8009 compares against that list.
                timer1.Stop();
                downloadedDir = GetDownloadFolderPath();
                downloadFiles = Directory.GetFiles(downloadedDir);
                processStep = 8009;
                timer1.Start();
            }
            else if (processStep == 8009)
            {
                // Step 8009 waits five ticks, then looks for a newly added PDF in the download
                // folder.
                if (timerTime < 500)
                {
                    return;
                }
                timer1.Stop();
                string[] nowFiles = Directory.GetFiles(downloadedDir);
                bool pdfFound = false;
                if (nowFiles.Length != downloadFiles.Length)
                {
                    // A new file is found by blanking each current path that was already present,
                    // then taking the first remaining path ending in .PDF in any letter case.
                    // Example: before [a.txt], now [a.txt, r.pdf] gives r.pdf. Equal counts, or a
                    // new file that is not a PDF, repeat the check after five ticks.
                    for (int i = 0; i < downloadFiles.Length; i++)
                    {
                        for (int j = 0; j < nowFiles.Length; j++)
                        {
                            if (nowFiles[j] != "" && nowFiles[j] == downloadFiles[i])
                            {
                                nowFiles[j] = "";
                                break;
                            }
                        }
                    }
                    string pdfPath = "";
                    for (int j = 0; j < nowFiles.Length; j++)
                    {
                        if (nowFiles[j] != "" && nowFiles[j].ToUpper().EndsWith(".PDF"))
                        {
                            pdfPath = nowFiles[j];
                            pdfFound = true;
                            break;
                        }
                    }
                    if (!pdfFound)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                    else
                    {
                        if (pdfPath != "")
                        {
                            downloadedPath = pdfPath;
                        }
                        timerTime = 0;
                        processStep = 8010;
                        timer1.Start();
                    }
                }
                else
                {
                    timerTime = 0;
                    timer1.Start();
                }
            }
            else if (processStep == 8010)
            {
                // Step 8010 waits 20 ticks, copies the PDF to savePDFFilePath, overwriting any
                // existing file, disposes the DevTools context and closes the form, which ends the
                // run.
                if (timerTime < 2000)
                {
                    return;
                }
                timer1.Stop();
                if (downloadedPath != "")
                {
                    File.Copy(downloadedPath, savePDFFilePath, true);
                }
                await devToolsContext.DisposeAsync();
                Close();
            }
            else if (processStep == 1101)
            {
                // Step 1101 waits 30 ticks and then hands over to step 1102 with timerTime reset.
                if (timerTime < 3000)
                {
                    return;
                }
                labelStatus.Text = "저장된 자료가 존재하는지 확인 중";
                labelStatus.Refresh();
                timerTime = 0;
                processStep = 1102;
            }
            else if (processStep == 1102)
            {
                // Step 1102 waits 40 ticks and checks whether saved bills already exist for the
                // period.
                if (timerTime < 4000)
                {
                    return;
                }
                timer1.Stop();
                bool lb_found = false;
                // The bill frame is the first frame that contains #grid_3020_nodata. Its index is
                // kept in i_billFrameIndex for every later bill step.
                for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                {
                    if (await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#grid_3020_nodata") != null)
                    {
                        i_billFrameIndex = frameIndex;
                        break;
                    }
                }
                // A dl_billList with one or more entries leads to the delete steps at 1103. A
                // length that is missing or cannot be parsed counts as no bills and leads to 1109.
                JsonElement billLength = await devToolsContext.Frames[i_billFrameIndex].EvaluateExpressionAsync("dl_billList.length");
                try
                {
                    if (int.Parse(billLength.ToString()) > 0)
                    {
                        lb_found = true;
                        processStep = 1103;
                        timer1.Start();
                    }
                }
                catch (Exception)
                {
                }
                if (!lb_found)
                {
                    labelStatus.Text = "저장된 전표 없음. 계좌 내역 편집 확인 중.";
                    labelStatus.Refresh();
                    processStep = 1109;
                }
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 1103)
            {
                // Step 1103 waits while isThreadWorking is set, then for five ticks. It clicks the
                // grid's header checkbox and then #btn_delete in the bill frame.
                if (isThreadWorking)
                {
                    return;
                }
                if (timerTime < 500)
                {
                    return;
                }
                labelStatus.Text = "이미 저장된 전표 삭제 중 (몇 초 ~ 몇 분 소요 예상)";
                labelStatus.Refresh();
                await (await devToolsContext.Frames[i_billFrameIndex].QuerySelectorAsync("#jqg_header_grid_3020")).InvokeClickAsync();
                await (await devToolsContext.Frames[i_billFrameIndex].QuerySelectorAsync("#btn_delete")).InvokeClickAsync();
                processStep = 11032;
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 11032)
            {
                // Step 11032 waits ten ticks and confirms the deletion through the button whose
                // markup has btn btn04 cfConfirmBtn1. It then dismisses up to three alerts 1.5
                // seconds apart and continues at 1109, whether or not each dialog appeared.
                if (timerTime < 1000)
                {
                    return;
                }
                timer1.Stop();
                HtmlElement[] buttons = await devToolsContext.QuerySelectorAllAsync("button");
                if (buttons == null)
                {
                    return;
                }
                foreach (HtmlElement button in buttons)
                {
                    if ((await button.GetOuterHtmlAsync()).IndexOf("btn btn04 cfConfirmBtn1") > -1)
                    {
                        await button.InvokeMemberAsync("click");
                        break;
                    }
                }
                await Task.Delay(1500);
                foreach (HtmlElement button in await devToolsContext.QuerySelectorAllAsync("button"))
                {
                    if ((await button.GetOuterHtmlAsync()).IndexOf("btn btn04 cfAlertBtn") > -1)
                    {
                        await button.InvokeMemberAsync("click");
                        break;
                    }
                }
                await Task.Delay(1500);
                foreach (HtmlElement button in await devToolsContext.QuerySelectorAllAsync("button"))
                {
                    if ((await button.GetOuterHtmlAsync()).IndexOf("btn btn04 cfAlertBtn") > -1)
                    {
                        await button.InvokeMemberAsync("click");
                        break;
                    }
                }
                await Task.Delay(1500);
                try
                {
                    foreach (HtmlElement button in await devToolsContext.QuerySelectorAllAsync("button"))
                    {
                        if ((await button.GetOuterHtmlAsync()).IndexOf("btn btn04 cfAlertBtn") > -1)
                        {
                            await button.InvokeMemberAsync("click");
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
                processStep = 1109;
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 1109)
            {
                // Step 1109 waits 20 ticks and chooses the saving route. sendAccggType is set to
                // 1, so later steps follow the bank-voucher variants.
                if (timerTime < 2000)
                {
                    return;
                }
                sendAccggType = 1;
                sendWithougDirect = true;
                // A run that only sends receipts goes straight to step 112.
                if (!sendJP && !sendDataToReport && sendReceipt)
                {
                    processStep = 112;
                }
                else
                {
                    // Months other than March use the bank-voucher path at 510. In March, a
                    // non-zero realincome in row 0 enters that row as a bill first (step 6 with
                    // saveRemain), and a zero value goes to 510. An empty grid in March leaves
                    // processStep at 1109.
                    if (ii_month != 3)
                    {
                        processStep = 510;
                    }
                    else if (dataGridView1.RowCount > 0)
                    {
                        if (dataGridView1.Rows[0].Cells["realincome"].Value.ToString() != "0")
                        {
                            saveRemain = true;
                            processStep = 6;
                        }
                        else
                        {
                            processStep = 510;
                        }
                    }
                    else
                    {
                        return;
                    }
                    timerTime = 0;
                }
            }
            else if (processStep == 16)
            {
                // Step 16: for sendType 1 the next-page button is skipped. Otherwise #btn_setnext
                // in the ccac_2010.act?1=1 frame is clicked after timer2 has been started with
                // timer2Count 4.
                if (sendType == 1)
                {
                    processStep = 12;
                }
                else
                {
                    Frame htmlWindow = null;
                    foreach (Frame frame in devToolsContext.Frames)
                    {
                        if (frame.Url.IndexOf("ccac_2010.act?1=1") > -1)
                        {
                            htmlWindow = frame;
                            break;
                        }
                    }
                    timer1.Stop();
                    await Task.Delay(1000);
                    HtmlElement nextButton = await htmlWindow.QuerySelectorAsync("#btn_setnext");
                    timer2Count = 4;
                    processStep = 12;
                    timer2.Start();
                    await nextButton.ClickAsync();
                }
            }
            else if (processStep == 12)
            {
                // Step 12 waits six ticks and starts the budget item loop for the current side
                // (is_dataType).
                if (timerTime > 500)
                {
                    processStep = 80;
                    timer1.Stop();
                    await Task.Delay(1500);
                    budgetDwTotalCount = 0;
                    budgetDwPrevScode = "";
                    budgetDwLisRow = -1;
                    budgetCount = 0;
                    budgetGridRowNumber = 0;
                    // Budget items are counted as changes of key between consecutive rows, up to
                    // but not including the last grid row. The key is scode before 2024 and
                    // scode-sdcode from 2024. Keys 100, 100, 110, 100 count 3 items.
                    for (int row = 0; row < dataGridView1.RowCount - 1; row++)
                    {
                        string scodeKey = dataGridView1["scode", row].Value.ToString();
                        if (ii_year >= 2024)
                        {
                            scodeKey = dataGridView1["scode", row].Value.ToString() + "-" + dataGridView1["sdcode", row].Value.ToString();
                        }
                        if (scodeKey != budgetDwPrevScode)
                        {
                            budgetDwTotalCount++;
                            budgetDwPrevScode = scodeKey;
                        }
                    }
                    // budgetDwLisRow moves from -1 to 0, so the first item starts at grid row 0,
                    // and budgetCount becomes 1.
                    budgetDwLisRow++;
                    budgetCount = 1;
                    popupCount++;
                    if (ii_year < 2024)
                    {
                        budgetDwPrevScode = dataGridView1["scode", budgetDwLisRow].Value.ToString();
                    }
                    else
                    {
                        budgetDwPrevScode = dataGridView1["scode", budgetDwLisRow].Value.ToString() + "-" + dataGridView1["sdcode", budgetDwLisRow].Value.ToString();
                    }
                    AddStep();
                    labelStatus.Text = is_dataType + " 예산 등록 대기 (" + budgetCount + "/" + budgetDwTotalCount + ")";
                    labelStatus.Refresh();
                    // getRowNumberInCnccm finds the page row for the item's scode and sdcode, and
                    // the budget input popup is opened for that row; step 132 then fills it.
                    int cnccmRow = await getRowNumberInCnccm(dataGridView1["scode", budgetDwLisRow].Value.ToString(), dataGridView1["sdcode", budgetDwLisRow].Value.ToString());
                    OpenAccggInputBudgetPopup(cnccmRow);
                }
            }
            else if (processStep == 132)
            {
                // Step 132 waits six ticks and then fills the budget popup for the current item.
                // It repeats on the same schedule until a frame with a URL containing
                // ccac_2010_p2.act exists and holds #acc_text_1.
                if (timerTime > 500)
                {
                    timer1.Stop();
                    // A null frame list or a missing popup frame restarts the wait instead of
                    // failing.
                    if (devToolsContext.Frames == null)
                    {
                        timerTime = 0;
                        timer1.Start();
                        return;
                    }
                    Frame htmlWindow = null;
                    foreach (Frame frame in devToolsContext.Frames)
                    {
                        if (frame != null && frame.Url != null && frame.Url.IndexOf("ccac_2010_p2.act") > -1)
                        {
                            htmlWindow = frame;
                            break;
                        }
                    }
                    if (htmlWindow == null)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                    else if (await htmlWindow.QuerySelectorAsync("#acc_text_1") == null)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                    else
                    {
                        await Task.Delay(1000);
                        labelStatus.Text = is_dataType + " 예산 등록 중 (" + budgetCount + "/" + budgetDwTotalCount + ")";
                        labelStatus.Refresh();
                        int inputRow = 0;
                        string[] ls_datas = new string[10];
                        string[] ls_datasOperator = new string[10];
                        // The label for chk_apply7 is clicked first and the label for checkAll
                        // second, each followed by half a second.
                        HtmlElement[] labels = await htmlWindow.QuerySelectorAllAsync("label");
                        foreach (HtmlElement ele in labels)
                        {
                            string labelFor = await ele.GetAttributeAsync("for");
                            if (labelFor != null && labelFor == "chk_apply7")
                            {
                                Console.WriteLine("항목7개 적용");
                                await ele.ClickAsync();
                                await Task.Delay(500);
                                break;
                            }
                        }
                        foreach (HtmlElement ele in labels)
                        {
                            string labelFor = await ele.GetAttributeAsync("for");
                            if (labelFor != null && labelFor == "checkAll")
                            {
                                await ele.ClickAsync();
                                await Task.Delay(500);
                                break;
                            }
                        }
                        for (int i = 1; i < 100; i++)
                        {
                            inputRow = i;
                            if (await htmlWindow.QuerySelectorAsync("#acc_text_" + i) == null)
                            {
                                break;
                            }
                        }
                        inputRow--;
                        // The selected lines are removed with #btn_bscalc_delrow, and Enter
                        // answers the confirmation.
                        foreach (HtmlElement ele in await htmlWindow.QuerySelectorAllAsync("button"))
                        {
                            string buttonId = await ele.GetAttributeAsync("id");
                            if (buttonId != null && buttonId == "btn_bscalc_delrow")
                            {
                                await ele.ClickAsync();
                                await Task.Delay(500);
                                break;
                            }
                        }
                        await devToolsContext.Keyboard.PressAsync("Enter");
                        // Writes one popup line per grid row of the current item, starting at
                        // budgetDwLisRow and ending before the last grid row.
                        for (int row = budgetDwLisRow; row < dataGridView1.RowCount - 1; row++)
                        {
                            this.Focus();
                            if (row + 1 < dataGridView1.RowCount - 1)
                            {
                                string nextScode = dataGridView1["scode", row + 1].Value.ToString();
                                if (ii_year >= 2024)
                                {
                                    nextScode = dataGridView1["scode", row + 1].Value.ToString() + "-" + dataGridView1["sdcode", row + 1].Value.ToString();
                                }
                                // A row with totalmoney "0" is not written. The loop skips to the
                                // next row while that row has the same key, and stops when the key
                                // changes.
                                if (dataGridView1["totalmoney", row].Value.ToString() == "0")
                                {
                                    if (dataGridView1["scode", row + 1].Value == null || row >= dataGridView1.RowCount || nextScode == budgetDwPrevScode)
                                    {
                                        continue;
                                    }
                                    break;
                                }
                            }
                            inputRow++;
                            // bdata is a formula text such as "item : 3000 x 20". The letter x,
                            // 퍼센트 and ÷ become *, % and /. Text without a colon gets ". : " in
                            // front, so it always has a name part before the colon.
                            string bdata = dataGridView1["bdata", row].Value.ToString();
                            bdata = bdata.Replace("x", "*");
                            bdata = bdata.Replace("퍼센트", "%");
                            bdata = bdata.Replace("÷", "/");
                            int colon = bdata.IndexOf(":");
                            if (colon < 0)
                            {
                                bdata = ". : " + bdata;
                                colon = bdata.IndexOf(":");
                            }
                            string itemName = bdata.Substring(0, colon).Trim();
                            string compactName = itemName.Replace(" ", "");
                            // A space-free name that starts with [ and whose ] lies beyond index 3
                            // loses that bracket tag: "[AB12] item" becomes "item".
                            if (compactName.StartsWith("[") && compactName.IndexOf("]") > 3)
                            {
                                int closeBracket = itemName.IndexOf("]");
                                itemName = itemName.Substring(closeBracket + 1).Trim();
                            }
                            // When the line does not exist yet, #btn_bscalc_addrow adds it before
                            // the name is typed.
                            if (await htmlWindow.QuerySelectorAsync("#acc_text_" + inputRow) == null)
                            {
                                await (await htmlWindow.QuerySelectorAsync("#btn_bscalc_addrow")).ClickAsync();
                                await Task.Delay(100);
                            }
                            HtmlInputElement eleInput = await htmlWindow.QuerySelectorAsync<HtmlInputElement>("#acc_text_" + inputRow);
                            await eleInput.FocusAsync();
                            await eleInput.ClickAsync();
                            await eleInput.TypeAsync(itemName.Trim());

                            double number = 0d;
                            int position;
                            int nextOperator = 0;
                            string text = "";
                            int dataIndex = -1;
                            // ls_datas holds the unit price at index 0 and up to nine factors
                            // after it, and ls_datasOperator holds their unit labels. All values
                            // start as "0", meaning unused, and the factor labels start as 회.
                            for (int i = 0; i < 10; i++)
                            {
                                ls_datas[i] = "0";
                                ls_datasOperator[i] = i == 0 ? "" : "회";
                            }
                            // Operators and the colon are padded with spaces, runs of double
                            // spaces are collapsed three times, " 월" becomes " 개월", and "* 1 / 12"
                            // is shortened to "/ 12". Example: "item:3000*20" becomes "item : 3000
                            // * 20".
                            bdata = bdata.Replace("*", " * ");
                            bdata = bdata.Replace("/", " / ");
                            bdata = bdata.Replace("%", " % ");
                            bdata = bdata.Replace(":", " : ");
                            bdata = bdata.Replace(" 월", " 개월");
                            bdata = bdata.Replace(" 퍼센트", " %");
                            bdata = bdata.Replace("  ", " ");
                            bdata = bdata.Replace("  ", " ");
                            bdata = bdata.Replace("  ", " ");
                            bdata = bdata.Replace("* 1 / 12", "/ 12");
                            position = bdata.IndexOf(":");
                            // The first number after the colon is the unit price. A row with no
                            // number there ends the row loop.
                            text = GetOnlyNumbersFromText(bdata.Substring(position));
                            if (text == "")
                            {
                                break;
                            }
                            number = Convert.ToDouble(text);
                            dataIndex++;
                            ls_datas[dataIndex] = number.ToString();
                            nextOperator = getNextOperator(bdata, position + 1);
                            // When isMultifyCalcul is false, each further number is entered as
                            // factor 1 labelled "1/n": a 12 becomes the value 1 with the label
                            // "1/12".
                            bool multiply = isMultifyCalcul;
                            while (nextOperator > 0)
                            {
                                position = nextOperator + 1;
                                nextOperator = getNextOperator(bdata, position);
                                // space marks where the unit text after a number starts. It is
                                // ignored when it lies at or beyond the next operator.
                                int space = bdata.IndexOf(" ", position + 1);
                                if (nextOperator > 0 && space >= nextOperator)
                                {
                                    space = -1;
                                }
                                text = GetOnlyNumbersFromText(bdata.Substring(position));
                                if (text == "")
                                {
                                    break;
                                }
                                number = Convert.ToDouble(text);
                                dataIndex++;
                                // Default labels by position are 명 for the first factor, 회 for the
                                // second and 일 after that. The text between the number and the
                                // next operator, or up to the end for the last factor, replaces
                                // the default when a space is found.
                                if (dataIndex == 1)
                                {
                                    text = "명";
                                }
                                else if (dataIndex == 2)
                                {
                                    text = "회";
                                }
                                else
                                {
                                    text = "일";
                                }
                                if (nextOperator < 0)
                                {
                                    if (space > 0)
                                    {
                                        text = bdata.Substring(space);
                                    }
                                }
                                else if (space > 0)
                                {
                                    text = bdata.Substring(space, nextOperator - space);
                                }
                                if (!multiply)
                                {
                                    text = "1/" + number.ToString();
                                    number = 1d;
                                }
                                text = text.Replace(" ", "");
                                ls_datas[dataIndex] = number.ToString();
                                // From the third factor on, labels other than %, 일, 시간, 개월 or a 1/
                                // form become 일. A decimal value drops its label unless the label
                                // is % or 시간.
                                if (dataIndex > 2)
                                {
                                    if (text != "%" && text != "일" && text != "시간" && text != "개월" && text.IndexOf("1/") < 0)
                                    {
                                        text = "일";
                                    }
                                    if (number.ToString().IndexOf(".") > -1 && text != "%" && text != "시간")
                                    {
                                        text = "";
                                    }
                                }
                                ls_datasOperator[dataIndex] = text;
                                // A % label on the first or second factor moves that value and
                                // label to slot 3, and fills the slots from it up to slot 2 with 1
                                // 회. Example: if the first factor reads 10 with %, the row ends as
                                // price, 1 회, 1 회, 10 %.
                                if (text == "%" && dataIndex < 3)
                                {
                                    ls_datas[3] = ls_datas[dataIndex];
                                    ls_datasOperator[3] = ls_datasOperator[dataIndex];
                                    for (int k = dataIndex; k < 3; k++)
                                    {
                                        ls_datas[k] = "1";
                                        ls_datasOperator[k] = "회";
                                    }
                                    dataIndex = 3;
                                }
                                multiply = isMultifyCalcul;
                            }
                            // A row with a non-zero totalmoney and a non-zero price gets 1 in
                            // empty first and second factor slots.
                            if (dataGridView1["totalmoney", row].Value.ToString() != "0" && ls_datas[0] != "0")
                            {
                                if (ls_datas[1] == "0")
                                {
                                    ls_datas[1] = "1";
                                }
                                if (ls_datas[2] == "0")
                                {
                                    ls_datas[2] = "1";
                                }
                            }
                            this.Focus();
                            eleInput = await htmlWindow.QuerySelectorAsync<HtmlInputElement>("#unit_price_" + inputRow);
                            await eleInput.FocusAsync();
                            await eleInput.ClickAsync();
                            // Nineteen Delete key presses clear the old text from the caret before
                            // the price is typed; the factor fields are cleared the same way.
                            for (int d = 1; d < 20; d++)
                            {
                                await eleInput.PressAsync("Delete");
                            }
                            await eleInput.TypeAsync(ls_datas[0].Trim());
                            // The first two factors are kept to whole numbers. A decimal there is
                            // swapped with the first whole number in the following slots up to
                            // slot 5, and a zero or empty value moved by the swap becomes 1.
                            // Example: [1000, 0.5 명, 20 회] becomes [1000, 20 회, 0.5 명].
                            for (int na = 1; na < 3; na++)
                            {
                                if (ls_datas[na].IndexOf(".") > -1 && na <= 2)
                                {
                                    bool swapped = false;
                                    for (int nc = na + 1; nc < 6; nc++)
                                    {
                                        if (ls_datas[nc].IndexOf(".") < 0)
                                        {
                                            string swapData = ls_datas[na];
                                            string swapOperator = ls_datasOperator[na];
                                            if (swapData == "" || swapData == "0")
                                            {
                                                swapData = "1";
                                            }
                                            ls_datas[na] = ls_datas[nc];
                                            ls_datasOperator[na] = ls_datasOperator[nc];
                                            if (ls_datas[na] == "0" || ls_datas[na] == "")
                                            {
                                                ls_datas[na] = "1";
                                            }
                                            ls_datas[nc] = swapData;
                                            ls_datasOperator[nc] = swapOperator;
                                            swapped = true;
                                            break;
                                        }
                                    }
                                    // When no whole number exists to swap with, the factors from
                                    // this slot on shift one place right, and this slot becomes 1
                                    // with an empty label.
                                    if (!swapped)
                                    {
                                        for (int nf = dataIndex + 1; nf > na; nf--)
                                        {
                                            ls_datas[nf] = ls_datas[nf - 1];
                                            ls_datasOperator[nf] = ls_datasOperator[nf - 1];
                                            if (ls_datas[nf] == "0" || ls_datas[nf] == "")
                                            {
                                                ls_datas[nf] = "1";
                                            }
                                        }
                                        ls_datas[na] = "1";
                                        ls_datasOperator[na] = "";
                                    }
                                }
                            }
                            // Any remaining decimal factor not labelled 시간 or % is turned into a
                            // percentage: 0.5 becomes 50 labelled %. The scan stops at the first
                            // unused ("0") slot.
                            for (int ng = 1; ng < 10; ng++)
                            {
                                if (ls_datas[ng] == "0")
                                {
                                    break;
                                }
                                if (ls_datas[ng].IndexOf(".") > -1)
                                {
                                    if (ls_datasOperator[ng] != "시간" && ls_datasOperator[ng] != "%" || ls_datasOperator[ng] == "")
                                    {
                                        ls_datasOperator[ng] = "%";
                                        if (ls_datas[ng] != "")
                                        {
                                            double percent = double.Parse(ls_datas[ng]) * 100d;
                                            ls_datas[ng] = percent.ToString();
                                        }
                                    }
                                }
                            }
                            // Each used factor is typed into #unit_val_{line}_{d}. Its label is
                            // chosen by opening #unit_text_{line}_{d} and clicking the fix_option
                            // div whose text equals the label without spaces. Typing stops at the
                            // first unused slot.
                            for (int d = 1; d < 10; d++)
                            {
                                if (ls_datas[d] == "0")
                                {
                                    break;
                                }
                                eleInput = await htmlWindow.QuerySelectorAsync<HtmlInputElement>("#unit_val_" + inputRow + "_" + d);
                                await eleInput.FocusAsync();
                                await eleInput.ClickAsync();
                                for (int dx = 1; dx < 20; dx++)
                                {
                                    await eleInput.PressAsync("Delete");
                                }
                                if (ls_datas[d] == null || ls_datas[1] == "k")
                                {
                                    await eleInput.TypeAsync("1");
                                }
                                else
                                {
                                    await eleInput.TypeAsync(ls_datas[d]);
                                }
                                HtmlElement unitText = await htmlWindow.QuerySelectorAsync("#unit_text_" + inputRow + "_" + d);
                                await unitText.FocusAsync();
                                await unitText.ClickAsync();
                                foreach (HtmlElement ele in await htmlWindow.QuerySelectorAllAsync("div"))
                                {
                                    if (ele != null)
                                    {
                                        string divClass = await ele.GetAttributeAsync("class");
                                        if (divClass != null && divClass == "fix_option")
                                        {
                                            if (await ele.GetInnerTextAsync() == ls_datasOperator[d].Replace(" ", ""))
                                            {
                                                await ele.FocusAsync();
                                                try
                                                {
                                                    await ele.ClickAsync();
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The row loop ends when the next row, before the last grid row, has a
                            // different key from the current item.
                            if (row + 1 < dataGridView1.RowCount - 1)
                            {
                                string nextScode = dataGridView1["scode", row + 1].Value.ToString();
                                if (ii_year >= 2024)
                                {
                                    nextScode = dataGridView1["scode", row + 1].Value.ToString() + "-" + dataGridView1["sdcode", row + 1].Value.ToString();
                                }
                                if (row < dataGridView1.RowCount - 2 && nextScode != budgetDwPrevScode)
                                {
                                    break;
                                }
                            }
                        }
                        labelStatus.Text = is_dataType + " 예산 저장 중 (" + budgetCount + "/" + budgetDwTotalCount + ")";
                        labelStatus.Refresh();
                        // After all lines are written, the popup's #btn_save is clicked and step
                        // 82 handles the result alert.
                        processStep = 82;
                        await (await htmlWindow.QuerySelectorAsync("#btn_save")).ClickAsync();
                        timerTime = 0;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 82)
            {
                // Step 82 waits five ticks. An extra second is added unless the status text says
                // the item was passed over, and then the first button whose class is exactly btn
                // btn04 cfAlertBtn is clicked.
                if (timerTime < 500)
                {
                    return;
                }
                timer1.Stop();
                if (labelStatus.Text.IndexOf("예산 미존재로 통과") < 0)
                {
                    await Task.Delay(1000);
                }
                foreach (HtmlElement button in await devToolsContext.QuerySelectorAllAsync("button"))
                {
                    string buttonClass = await button.GetAttributeAsync("class");
                    if (buttonClass != null && buttonClass == "btn btn04 cfAlertBtn")
                    {
                        await button.ClickAsync();
                        break;
                    }
                }
                processStep = 14;
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 14)
            {
                // Step 14 waits 11 ticks and decides whether the current side is finished. Income
                // ends at the 912 item (912-0 in the 2024 key form). Expenditure (세출) ends at 1011
                // or 1011-0, or when budgetDwLisRow reaches the second-to-last grid row.
                if (timerTime > 1000)
                {
                    timer1.Stop();
                    processStep = 80;
                    await Task.Delay(500);
                    bool budgetDone = false;
                    if (is_dataType == "세출")
                    {
                        if (budgetDwPrevScode == "1011" || budgetDwPrevScode == "1011-0")
                        {
                            budgetDone = true;
                        }
                    }
                    else if (budgetDwPrevScode == "912" || budgetDwPrevScode == "912-0")
                    {
                        budgetDone = true;
                    }
                    if (is_dataType == "세출" && budgetDwLisRow >= dataGridView1.RowCount - 2)
                    {
                        budgetDone = true;
                    }
                    // A finished income side goes to step 15 to switch to expenditure. A finished
                    // expenditure side fills the progress bar and shows the result.
                    if (budgetDone)
                    {
                        labelStatus.Text = is_dataType + " 예산 등록 완료";
                        labelStatus.Refresh();
                        if (is_dataType == "세출")
                        {
                            progressBar1.Value = progressBar1.Maximum;
                            labelStatus.Text = "세입/세출 예산 등록 완료";
                            labelStatus.Refresh();
                            processStep = 101;
                            timer1.Stop();
                            ShowReportResult();
                        }
                        else
                        {
                            processStep = 15;
                            timerTime = 0;
                            timer1.Start();
                        }
                    }
                    else
                    {
                        // Otherwise the next row with a different key becomes the current item,
                        // and budgetCount and popupCount advance.
                        bool hasNext = false;
                        for (int row = budgetDwLisRow + 1; row < dataGridView1.RowCount - 1; row++)
                        {
                            string scodeKey = dataGridView1["scode", row].Value.ToString();
                            if (ii_year >= 2024)
                            {
                                scodeKey = dataGridView1["scode", row].Value.ToString() + "-" + dataGridView1["sdcode", row].Value.ToString();
                            }
                            if (scodeKey != budgetDwPrevScode)
                            {
                                budgetCount++;
                                popupCount++;
                                budgetDwLisRow = row;
                                budgetDwPrevScode = scodeKey;
                                hasNext = true;
                                break;
                            }
                        }
                        // Landing on the end key in its pre-2024 form, 912 or 1011, clears
                        // hasNext. An expenditure side then finishes here, while an income side
                        // still opens the popup below.
                        if (is_dataType == "세출")
                        {
                            if (budgetDwPrevScode == "1011")
                            {
                                hasNext = false;
                            }
                        }
                        else if (budgetDwPrevScode == "912")
                        {
                            hasNext = false;
                        }
                        if (!hasNext)
                        {
                            labelStatus.Text = is_dataType + " 예산 등록 완료";
                            labelStatus.Refresh();
                            if (is_dataType == "세출")
                            {
                                labelStatus.Text = is_dataType + "세입/세출 예산 등록 완료";
                                labelStatus.Refresh();
                                progressBar1.Value = progressBar1.Maximum;
                                timer1.Stop();
                                processStep = 101;
                                ShowReportResult();
                                return;
                            }
                        }
                        AddStep();
                        labelStatus.Text = is_dataType + " 예산 대기 (" + budgetCount + "/" + budgetDwTotalCount + ")";
                        labelStatus.Refresh();
                        // The input popup for the new item is opened, and step 132 fills it.
                        int cnccmRow = await getRowNumberInCnccm(dataGridView1["scode", budgetDwLisRow].Value.ToString(), dataGridView1["sdcode", budgetDwLisRow].Value.ToString());
                        OpenAccggInputBudgetPopup(cnccmRow);
                    }
                }
            }
            else if (processStep == 15)
            {
                // Step 15 waits six ticks, loads the expenditure budget with LoadBudget("o"),
                // selects #radio_acc_inout_o in the first frame that has it, sets is_dataType to
                // 세출, and restarts the item loop at step 12.
                if (timerTime > 500)
                {
                    processStep = 98;
                    timer1.Stop();
                    await Task.Delay(1500);
                    await LoadBudget("o");
                    await Task.Delay(1500);
                    Frame htmlWindow = null;
                    foreach (Frame frame in devToolsContext.Frames)
                    {
                        if (await frame.QuerySelectorAsync("#radio_acc_inout_o") != null)
                        {
                            htmlWindow = frame;
                            break;
                        }
                    }
                    HtmlElement outputRadio = await htmlWindow.QuerySelectorAsync("#radio_acc_inout_o");
                    is_dataType = "세출";
                    labelStatus.Text = "세출 예산 준비 중";
                    labelStatus.Refresh();
                    await outputRadio.InvokeClickAsync();
                    processStep = 12;
                    timerTime = 0;
                    timer1.Start();
                }
            }
            else if (processStep == 1012)
            {
                // Step 1012 waits five ticks and hands over to step 101 with timerTime reset.
                if (timerTime < 500)
                {
                    return;
                }
                processStep = 101;
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 101)
            {
                // Step 101 waits 30 ticks and opens the report through the anchor with id MNNM and
                // text 보육통합 월 회계보고. Because timerTime is reset before each search, a missing
                // anchor is searched again 30 ticks later.
                if (timerTime < 3000)
                {
                    return;
                }
                timerTime = 0;
                labelStatus.Text = "회계보고 시작";
                labelStatus.Refresh();
                foreach (HtmlElement anchor in await devToolsContext.QuerySelectorAllAsync("a"))
                {
                    string eleInnerText = await anchor.GetInnerTextAsync();
                    string anchorId = await anchor.GetAttributeAsync("id");
                    if (anchorId == "MNNM" && eleInnerText == "보육통합 월 회계보고")
                    {
                        await anchor.InvokeClickAsync();
                        processStep = 11112;
                        timer1.Start();
                        return;
                    }
                }
            }
            else if (processStep == 102)
            {
                // Step 102 waits ten ticks and hands over to 103, which goes on to 9998, where the
                // report history is opened.
                if (timerTime < 1000)
                {
                    return;
                }
                processStep = 103;
            }
            else if (processStep == 103)
            {
                if (timerTime < 1000)
                {
                    return;
                }
                timer1.Stop();
                processStep = 9998;
                timerTime = 0;
                timer1.Start();
                labelStatus.Text = "회계 보고 완료.";
                labelStatus.Refresh();
            }
            else if (processStep == 9998)
            {
                timer1.Stop();
                if (sendDataToReport)
                {
                    // The history button is taken from the fourth frame (index 3) only.
                    await (await devToolsContext.Frames[3].QuerySelectorAsync("#btn_history")).InvokeMemberAsync("click");
                }
                processStep = 99982;
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 11112)
            {
                // Step 11112 waits five ticks and selects the report month on the #sel_acgYm whose
                // class is exactly w130 in any frame.
                if (timerTime < 500)
                {
                    return;
                }
                timer1.Stop();
                labelStatus.Text = "회계 보고 년월 선택";
                labelStatus.Refresh();
                for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                {
                    HtmlSelectElement eleSelect = await devToolsContext.Frames[frameIndex].QuerySelectorAsync<HtmlSelectElement>("#sel_acgYm");
                    if (eleSelect != null)
                    {
                        string selectClass = await eleSelect.GetAttributeAsync("class");
                        if (selectClass != null && selectClass == "w130")
                        {
                            // The value is yyyymm built from ii_year and ii_month without the
                            // January and February rule: 2024 and 3 give "202403".
                            string yearMonth = ii_year.ToString();
                            if (ii_month < 10)
                            {
                                yearMonth = yearMonth + "0" + ii_month.ToString();
                            }
                            else
                            {
                                yearMonth += ii_month.ToString();
                            }
                            await Task.Delay(200);
                            await eleSelect.SelectAsync(new[] { yearMonth });
                            break;
                        }
                    }
                }
                await Task.Delay(500);
                labelStatus.Text = "회계 보고 년월 자료 조회";
                labelStatus.Refresh();
                bool lb_found = false;
                // The first frame that holds #btn_search is clicked, and its index becomes
                // i_reportFrameIndex. Without one, the step repeats after five ticks.
                for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                {
                    HtmlElement searchButton = await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#btn_search");
                    if (searchButton != null)
                    {
                        await searchButton.InvokeMemberAsync("click");
                        lb_found = true;
                        i_reportFrameIndex = frameIndex;
                        break;
                    }
                }
                if (!lb_found)
                {
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    labelStatus.Text = "월 회계 보고 조회 중";
                    labelStatus.Refresh();
                    processStep = 111122;
                    timer1.Start();
                }
            }
            else if (processStep == 111122)
            {
                // Step 111122 waits 25 ticks, then clicks #btn_report in the first frame that has
                // it. Until that button appears, the step repeats.
                if (timerTime < 2500)
                {
                    return;
                }
                timer1.Stop();
                bool lb_found = false;
                for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                {
                    HtmlElement reportButton = await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#btn_report");
                    if (reportButton != null)
                    {
                        await reportButton.InvokeMemberAsync("click");
                        lb_found = true;
                        i_reportFrameIndex = frameIndex;
                        break;
                    }
                }
                if (!lb_found)
                {
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    processStep = 1111223;
                    timer1.Start();
                    timerTime = 0;
                }
            }
            else if (processStep == 1111223)
            {
                // Step 1111223 waits 20 ticks and confirms the report through the cfConfirmBtn1
                // button, repeating every 20 ticks until that button exists.
                if (timerTime < 2000)
                {
                    return;
                }
                foreach (HtmlElement button in await devToolsContext.QuerySelectorAllAsync("button"))
                {
                    if ((await button.GetOuterHtmlAsync()).IndexOf("btn btn04 cfConfirmBtn1") > -1)
                    {
                        await button.InvokeMemberAsync("click");
                        timerTime = 0;
                        processStep = 11112234;
                        timer1.Start();
                        return;
                    }
                }
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 11112234)
            {
                // Step 11112234 waits five ticks, dismisses the report alert, and opens
                // #btn_history in the first frame that has it.
                if (timerTime < 500)
                {
                    return;
                }
                timer1.Stop();
                bool lb_found = false;
                HtmlElement[] buttons = await devToolsContext.QuerySelectorAllAsync("button");
                if (buttons == null)
                {
                    timer1.Start();
                }
                else
                {
                    foreach (HtmlElement button in buttons)
                    {
                        if ((await button.GetOuterHtmlAsync()).IndexOf("btn btn04 cfAlertBtn") > -1)
                        {
                            await button.InvokeMemberAsync("click");
                            await Task.Delay(1000);
                            lb_found = true;
                            break;
                        }
                    }
                    if (lb_found)
                    {
                        bool historyClicked = false;
                        for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                        {
                            HtmlElement historyButton = await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#btn_history");
                            if (historyButton != null)
                            {
                                await historyButton.InvokeMemberAsync("click");
                                i_reportFrameIndex = frameIndex;
                                historyClicked = true;
                                break;
                            }
                        }
                        if (historyClicked)
                        {
                            processStep = 99982;
                            // timerTime is set to -500, so step 99982's ten-tick wait becomes 15
                            // ticks and the history list has longer to load.
                            timerTime = -500;
                            timer1.Start();
                            return;
                        }
                    }
                    timerTime = 0;
                    timer1.Start();
                }
            }
            else if (processStep == 1111)
            {
                // Steps 1111 and 1112 wait five and 20 ticks and lead to step 110.
                if (timerTime < 500)
                {
                    return;
                }
                processStep = 1112;
                timerTime = 0;
            }
            else if (processStep == 1112)
            {
                if (timerTime < 2000)
                {
                    return;
                }
                processStep = 110;
            }
            else if (processStep == 110)
            {
                // Step 110 dismisses an alert when sendJP is set and then moves to step 111. When
                // the button query returns nothing, the timer is left stopped.
                if (timerTime < 500)
                {
                    return;
                }
                timer1.Stop();
                if (sendJP)
                {
                    HtmlElement[] buttons = await devToolsContext.QuerySelectorAllAsync("button");
                    if (buttons == null)
                    {
                        return;
                    }
                    foreach (HtmlElement button in buttons)
                    {
                        if ((await button.GetOuterHtmlAsync()).IndexOf("btn btn04 cfAlertBtn") > -1)
                        {
                            await button.InvokeMemberAsync("click");
                            break;
                        }
                    }
                }
                processStep = 111;
                timer1.Start();
            }
            else if (processStep == 111)
            {
                // Step 111: with sendAccggType 1, every span whose id is MNNM and whose text is
                // 전표관리 is clicked, to open the voucher screen for the receipt steps.
                timer1.Stop();
                if (sendAccggType == 1)
                {
                    HtmlElement[] spans = await devToolsContext.QuerySelectorAllAsync("span");
                    if (spans == null)
                    {
                        timer1.Start();
                        return;
                    }
                    foreach (HtmlElement span in spans)
                    {
                        string spanText = await span.GetInnerTextAsync();
                        if (await span.GetAttributeAsync("id") == "MNNM" && spanText == "전표관리")
                        {
                            await span.InvokeClickAsync();
                        }
                    }
                }
                processStep = 112;
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 112)
            {
                // Step 112 waits past 1000 (11 ticks) before step 113 starts downloading receipts.
                if (timerTime > 1000)
                {
                    processStep = 113;
                }
            }
            else if (processStep == 113)
            {
                // Step 113 downloads each receipt named in the grid into the sendReceipt folder
                // under the startup path, creating the folder when it is missing.
                labelStatus.Text = "영수증 전송 준비 중";
                labelStatus.Refresh();
                timer1.Stop();
                localReceiptDir = Application.StartupPath + "\\sendReceipt";
                if (!Directory.Exists(localReceiptDir))
                {
                    Directory.CreateDirectory(localReceiptDir);
                }
                localReceiptDir += "\\";
                string userCode = userNo;
                // A userNo shorter than two characters stops the run here with the timer stopped,
                // so no receipt is sent.
                if (userCode.Length < 2)
                {
                    return;
                }
                // Receipts come from receiptServerBaseAddress under receiptei/{last character of
                // userNo}/{userNo}/, or under prev_receiptei/ for periods before March 2024.
                // userNo "12345" gives receiptei/5/12345/.
                string lastDigit = userCode.Substring(userCode.Length - 1, 1);
                string receiptUrl = receiptServerBaseAddress + "receiptei/" + lastDigit + "/" + userCode + "/";
                if (ii_year < 2024 || ii_year == 2024 && ii_month < 3)
                {
                    receiptUrl = receiptServerBaseAddress + "prev_receiptei/" + lastDigit + "/" + userCode + "/";
                }
                for (int row = 1; row < dataGridView1.RowCount; row++)
                {
                    if (dataGridView1.Rows[row].Cells["receiptFile"].Value == null)
                    {
                        continue;
                    }
                    string receiptFile = dataGridView1.Rows[row].Cells["receiptFile"].Value.ToString().Trim();
                    // Only receiptFile values longer than ten characters are downloaded. A value
                    // holds one or more file names separated by ";".
                    if (receiptFile != "." && receiptFile != "" && receiptFile.Length > 10)
                    {
                        int start = 0;
                        int separator;
                        ArrayList fileNames = new ArrayList();
                        while (true)
                        {
                            // The split yields each name between separators and then the rest
                            // after the last one: "a.jpg;b.jpg" yields "a.jpg" and "b.jpg".
                            separator = receiptFile.IndexOf(";", start + 1);
                            if (separator < 0)
                            {
                                break;
                            }
                            fileNames.Add(receiptFile.Substring(start, separator - start));
                            start = separator + 1;
                        }
                        fileNames.Add(receiptFile.Substring(start));
                        for (int i = 0; i < fileNames.Count; i++)
                        {
                            string fileUrl = receiptUrl + fileNames[i].ToString();
                            // Each file is downloaded synchronously, blocking the UI thread until
                            // it is written, to the path GetLocalReceiptPath gives for its name.
                            using (WebClient client = new WebClient())
                            {
                                client.DownloadFile(fileUrl, GetLocalReceiptPath(fileNames[i].ToString()));
                            }
                        }
                    }
                }
                timerTime = 0;
                processStep = 114;
                timer1.Start();
            }
            else if (processStep == 114)
            {
                // Step 114 waits six ticks, counts the receipt rows for the progress text, and
                // sets the receipt cursors for step 115.
                if (timerTime > 500)
                {
                    labelStatus.Text = "영수증 전송 체크";
                    labelStatus.Refresh();
                    timer1.Stop();
                    i_receiptCount = 0;
                    i_receiptTotalCount = 0;
                    for (int row = 1; row < dataGridView1.RowCount; row++)
                    {
                        if (dataGridView1.Rows[row].Cells["receiptFile"].Value != null)
                        {
                            string receiptFile = dataGridView1.Rows[row].Cells["receiptFile"].Value.ToString().Trim();
                            if (receiptFile != "." && receiptFile != "")
                            {
                                i_receiptTotalCount++;
                            }
                        }
                    }
                    // ir_i starts at -1; step 115's first increment makes it 0, which is then
                    // lifted to 1.
                    ir_i = -1;
                    startNo = 1;
                    endNo = dataGridView1.RowCount;
                    // startNo is 1 here, so dwRowNumber starts at 0 in March and -1 otherwise, and
                    // ir_realRow_i starts at -1 or -2.
                    if (ii_month == 3)
                    {
                        dwRowNumber = startNo - 1;
                    }
                    else
                    {
                        dwRowNumber = startNo - 2;
                    }
                    if (ii_month == 3)
                    {
                        ir_realRow_i = startNo - 2;
                    }
                    else
                    {
                        ir_realRow_i = startNo - 3;
                    }
                    // ir_row starts at 0, and step 115 increments it before reading, so the first
                    // row examined is row 1.
                    ir_row = startNo - 1;
                    // ir_totalCount is not reset in this step, so its count is added to whatever
                    // the field already holds before it becomes the progress bar's maximum.
                    for (int row = 1; row < dataGridView1.RowCount; row++)
                    {
                        if (dataGridView1.Rows[row].Cells["receiptFile"].Value != null)
                        {
                            string receiptFile = dataGridView1.Rows[row].Cells["receiptFile"].Value.ToString().Trim();
                            if (receiptFile != "" && receiptFile != ".")
                            {
                                ir_totalCount++;
                            }
                        }
                    }
                    progressBar1.Value = 0;
                    progressBar1.Maximum = ir_totalCount;
                    processStep = 115;
                    timer1.Start();
                }
            }
            else if (processStep == 115)
            {
                // Step 115 waits five ticks and handles one receipt row per pass. It advances
                // ir_row to the next expenditure row that has receipts, matches it to a bill, and
                // on a match opens that bill's attachment popup and continues at 1152. When the
                // rows run out, the folder is removed and the run finishes.
                if (timerTime > 400)
                {
                    // sendingReceipt is set here and stays set for the rest of the receipt steps.
                    sendingReceipt = true;
                    string receiptDir = Application.StartupPath + "\\sendReceipt";
                    string receiptFiles = "";
                    timer1.Stop();
                    string expression = "";
                    int billCount = 0;
                    try
                    {
                        // The bill frame is the first frame whose dl_billList has entries. Frames
                        // without that variable throw, and the error is swallowed. When no bills
                        // are found, the step retries after five ticks.
                        for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                        {
                            try
                            {
                                billCount = int.Parse((await devToolsContext.Frames[frameIndex].EvaluateExpressionAsync("dl_billList.length")).ToString());
                            }
                            catch (Exception)
                            {
                            }
                            if (billCount > 0)
                            {
                                i_billFrameIndex = frameIndex;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        timerTime = 0;
                        timer1.Start();
                        return;
                    }
                    if (billCount < 1)
                    {
                        timerTime = 0;
                        timer1.Start();
                        return;
                    }
                    Frame billFrame = devToolsContext.Frames[i_billFrameIndex];
                    // ir_row points at the row handled last, so it is advanced before the scan and
                    // again for each skipped row.
                    ir_row++;
                    while (ir_row < endNo)
                    {
                        dwRowNumber++;
                        ir_i++;
                        ir_realRow_i++;
                        if (ir_i == 0)
                        {
                            ir_i = 1;
                        }
                        DataGridViewRow gridRow = dataGridView1.Rows[ir_row];
                        // Income rows (datatype "1"), rows without a datatype, and rows whose
                        // receiptFile is "." are skipped.
                        if (gridRow.Cells["datatype"].Value == null || gridRow.Cells["datatype"].Value.ToString() == "1")
                        {
                            ir_row++;
                            continue;
                        }
                        receiptFiles = gridRow.Cells["receiptFile"].Value.ToString().Trim();
                        if (receiptFiles == ".")
                        {
                            ir_row++;
                            continue;
                        }
                        ir_date = gridRow.Cells["notedate"].Value.ToString().Trim();
                        ir_money = gridRow.Cells["realoutput"].Value.ToString().Trim();
                        ir_client = gridRow.Cells["bankclient"].Value.ToString().Trim().Replace(" ", "");
                        Console.WriteLine(">>> 영수증 자료.ir_date:" + ir_date + ", ir_money:" + ir_money + ",memo:" + gridRow.Cells["notememo"].Value.ToString().Trim());
                        bool lb_found = false;
                        // A bill matches when its date equals the row's, its esti_display_mix
                        // starts with [세출], its comma-free amount equals realoutput, its
                        // space-free memo equals the row's with ＞ and > removed, and its
                        // bill_atch_type is "0". Only bills below billCount are checked, and the
                        // scan stops at the first empty date.
                        for (int bill = 0; bill < dataGridView1.RowCount - 1; bill++)
                        {
                            if (bill > billCount - 1)
                            {
                                continue;
                            }
                            expression = "dl_billList[" + bill + "].slp_dt";
                            object slpDate = await billFrame.EvaluateExpressionAsync(expression);
                            if (slpDate == null)
                            {
                                break;
                            }
                            string resultDate = slpDate.ToString();
                            if (resultDate == "")
                            {
                                break;
                            }
                            if (resultDate != ir_date)
                            {
                                continue;
                            }
                            expression = "dl_billList[" + bill + "].esti_display_mix;";
                            if (!(await billFrame.EvaluateExpressionAsync(expression)).ToString().StartsWith("[세출]"))
                            {
                                continue;
                            }
                            expression = "dl_billList[" + bill + "].slp_am;";
                            string resultMoney = (await billFrame.EvaluateExpressionAsync(expression)).ToString();
                            resultMoney = resultMoney.Replace(",", "");
                            if (ir_money != resultMoney)
                            {
                                continue;
                            }
                            expression = "dl_billList[" + bill + "].bill_atch_type;";
                            string resultAtch = (await billFrame.EvaluateExpressionAsync(expression)).ToString();
                            expression = "dl_billList[" + bill + "].slp_memo_cntn;";
                            string resultMemo = (await billFrame.EvaluateExpressionAsync(expression)).ToString();
                            resultMemo = resultMemo.Replace("\r", "").Replace("\n", "").Replace(" ", "").Replace("＞", "");
                            string noteMemo = gridRow.Cells["notememo"].Value.ToString();
                            noteMemo = noteMemo.Replace("\r", "").Replace("\n", "").Replace(" ", "").Replace(">", "");
                            Console.WriteLine("noteMemo:" + noteMemo);
                            Console.WriteLine("resultMemo:" + resultMemo);
                            if (resultMemo != noteMemo)
                            {
                                continue;
                            }
                            Console.WriteLine("resultAtch:" + resultAtch);
                            if (resultAtch != "0")
                            {
                                continue;
                            }
                            // ir_realRow_i becomes the matched bill's index. DoubleClickColumn is
                            // later given that index plus one, with column 13, to open the bill's
                            // attachment popup.
                            ir_realRow_i = bill;
                            lb_found = true;
                            Console.WriteLine("등록 대상 영수증 확인");
                            // The matched bill's bill_atch_type is set to "1", so a later row with
                            // the same date, amount and memo cannot match it again.
                            expression = "dl_billList[" + bill + "].bill_atch_type = '1';";
                            await billFrame.EvaluateExpressionAsync(expression);
                            break;
                        }
                        // A row without a matching bill is not counted in the receipt total, and
                        // the scan moves on to the next row.
                        if (!lb_found)
                        {
                            i_receiptTotalCount--;
                            ir_row++;
                        }
                        else
                        {
                            // The row's receipt names are split on ";" into sendReceiptFiles, the
                            // queue that steps 1162 and 118 consume one name at a time.
                            int start = 0;
                            int separator;
                            sendReceiptFiles = new ArrayList();
                            while (true)
                            {
                                separator = receiptFiles.IndexOf(";", start + 1);
                                if (separator < 0)
                                {
                                    break;
                                }
                                sendReceiptFiles.Add(receiptFiles.Substring(start, separator - start));
                                start = separator + 1;
                            }
                            sendReceiptFiles.Add(receiptFiles.Substring(start).Trim());
                            string memo = gridRow.Cells["notememo"].Value.ToString().Trim();
                            // The memo shown in the status is cut to 20 characters followed by
                            // "...".
                            if (memo.Length > 20)
                            {
                                memo = memo.Substring(0, 20) + "...";
                            }
                            i_receiptCount++;
                            string day = gridRow.Cells["notedate"].Value.ToString().Trim();
                            // An eight-character date is shown by its day only: "20240315" gives
                            // "15".
                            if (day.Length == 8)
                            {
                                day = day.Substring(6, 2);
                            }
                            labelStatus.Text = "영수증 전송 [ " + i_receiptCount + " / " + i_receiptTotalCount + " ] : " + day + " 일  " + memo + " (" + sendReceiptFiles.Count + ")";
                            labelStatus.Refresh();
                            AddStep();
                            DoubleClickColumn(ir_realRow_i + 1, 13);
                            timerTime = 0;
                            processStep = 1152;
                            timer1.Start();
                            return;
                        }
                    }
                    // Once every row has been handled, the downloaded receipts folder is deleted,
                    // and any error doing so is ignored.
                    try
                    {
                        if (Directory.Exists(receiptDir))
                        {
                            Directory.Delete(receiptDir, true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    processStep = 9999;
                    timer1.Stop();
                    updateReceiptDatetime();
                    // In a batch run, OK is written into sendSetting.dat and the form closes;
                    // otherwise the result is shown.
                    if (ib_batchWork)
                    {
                        File.WriteAllText(Application.StartupPath + "\\sendSetting.dat", "OK");
                        Close();
                    }
                    else
                    {
                        ShowReportResult();
                    }
                }
            }
            else if (processStep == 1152)
            {
                // Step 1152 waits past 600 (seven ticks) and ticks the matching line in the bill's
                // attachment popup, whose frame is found by #grid_3020_p2.
                if (timerTime > 600)
                {
                    timer1.Stop();
                    bool lb_found = false;
                    for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                    {
                        try
                        {
                            if (await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#grid_3020_p2") != null)
                            {
                                i_receiptFrameIndex = frameIndex;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    Console.WriteLine("i_receiptFrameIndex:" + i_receiptFrameIndex);
                    // A negative frame index retries the search after seven ticks.
                    if (i_receiptFrameIndex < 0)
                    {
                        timer1.Start();
                        timerTime = 0;
                        return;
                    }
                    HtmlElement receiptTable = await devToolsContext.Frames[i_receiptFrameIndex].QuerySelectorAsync("#grid_3020_p2");
                    if (receiptTable == null)
                    {
                        Console.WriteLine("6619:elementTable is null");
                        timerTime = 0;
                        timer1.Start();
                        return;
                    }
                    // trIndex counts the table rows from 0 and is used as the suffix of the row's
                    // checkbox id, #jqg_grid_3020_p2_{trIndex}.
                    int trIndex = -1;
                    foreach (Element tr in await receiptTable.QuerySelectorAllAsync("tr"))
                    {
                        int column = 0;
                        bool dateMatched = false;
                        trIndex++;
                        foreach (Element td in await tr.QuerySelectorAllAsync("td"))
                        {
                            column++;
                            string cellText = await td.GetInnerHtmlAsync();
                            // Markup is removed by deleting spaces, the words span and class,
                            // angle brackets, slashes and empty attribute values. <span
                            // class="">2024-03-15</span> becomes 2024-03-15, which is then
                            // compared with dashes removed.
                            cellText = cellText.Replace(" ", "").Replace("span", "").Replace("<", "").Replace(">", "").Replace("class", "").Replace("/", "");
                            cellText = cellText.Replace("=\"\"", "");
                            // Column 3 records whether the row's date matches. The amount in
                            // column 5 is checked only on rows whose date matched.
                            if (column == 3)
                            {
                                dateMatched = cellText != null && cellText.Replace("-", "") == ir_date;
                            }
                            else if (dateMatched)
                            {
                                if (column == 5 && cellText != null && cellText.Replace(",", "") == ir_money)
                                {
                                    HtmlElement checkBox = await devToolsContext.Frames[i_receiptFrameIndex].QuerySelectorAsync("#jqg_grid_3020_p2_" + trIndex);
                                    if (checkBox != null)
                                    {
                                        string checkHtml = await checkBox.GetOuterHtmlAsync();
                                        // Only a checkbox whose markup does not already contain
                                        // checked is clicked, so a line that is already ticked is
                                        // not toggled off.
                                        if (checkHtml != null && checkHtml.IndexOf("checked") <= 0)
                                        {
                                            await checkBox.InvokeClickAsync();
                                            lb_found = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (lb_found)
                        {
                            break;
                        }
                    }
                    if (lb_found)
                    {
                        HtmlElement saveButton;
                        // The save button, the confirm button and the alert button are each polled
                        // every half second until they appear, while timer1 stays stopped.
                        while (true)
                        {
                            saveButton = await devToolsContext.Frames[i_receiptFrameIndex].QuerySelectorAsync("#btn_save");
                            if (saveButton != null)
                            {
                                break;
                            }
                            await Task.Delay(500);
                        }
                        await saveButton.InvokeMemberAsync("click");
                        bool clicked = false;
                        while (!clicked)
                        {
                            foreach (HtmlElement button in await devToolsContext.QuerySelectorAllAsync("button"))
                            {
                                if (button != null)
                                {
                                    string buttonClass = await button.GetAttributeAsync("class");
                                    if (buttonClass != null && buttonClass == "btn btn04 cfConfirmBtn1")
                                    {
                                        await button.ClickAsync();
                                        clicked = true;
                                        break;
                                    }
                                }
                            }
                            if (!clicked)
                            {
                                await Task.Delay(500);
                            }
                        }
                        await Task.Delay(500);
                        clicked = false;
                        while (!clicked)
                        {
                            foreach (HtmlElement button in await devToolsContext.QuerySelectorAllAsync("button"))
                            {
                                if (button != null)
                                {
                                    string buttonClass = await button.GetAttributeAsync("class");
                                    if (buttonClass != null && buttonClass == "btn btn04 cfAlertBtn")
                                    {
                                        await button.ClickAsync();
                                        clicked = true;
                                        break;
                                    }
                                }
                            }
                            if (!clicked)
                            {
                                await Task.Delay(500);
                            }
                        }
                        await Task.Delay(500);
                        // After saving, the bill's popup is reopened with the same
                        // DoubleClickColumn call. The step then waits until a frame holds
                        // #grid_3020_p2 again and its #btn_save exists.
                        DoubleClickColumn(ir_realRow_i + 1, 13);
                        i_receiptFrameIndex = -1;
                        while (i_receiptFrameIndex < 0)
                        {
                            for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                            {
                                try
                                {
                                    if (await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#grid_3020_p2") != null)
                                    {
                                        i_receiptFrameIndex = frameIndex;
                                        break;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        while (await devToolsContext.Frames[i_receiptFrameIndex].QuerySelectorAsync("#btn_save") == null)
                        {
                            await Task.Delay(500);
                        }
                    }
                    // A first file name that is not "." or blank leads to the upload steps from
                    // 1161. Otherwise step 115 moves on to the next row.
                    if (sendReceiptFiles.Count > 0 && sendReceiptFiles[0].ToString() != "." && sendReceiptFiles[0].ToString().Trim() != "")
                    {
                        processStep = 1161;
                        timerTime = 0;
                        timer1.Start();
                    }
                    else
                    {
                        processStep = 115;
                        timerTime = 0;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 1160)
            {
                // Step 1160 waits five ticks, confirms and dismisses dialogs a second apart, then
                // reopens the bill popup for uploading or moves on to the next row.
                if (timerTime < 500)
                {
                    return;
                }
                timer1.Stop();
                HtmlElement[] buttons = await devToolsContext.QuerySelectorAllAsync("button");
                if (buttons == null)
                {
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    foreach (HtmlElement button in buttons)
                    {
                        if ((await button.GetOuterHtmlAsync()).IndexOf("btn btn04 cfConfirmBtn1") > -1)
                        {
                            await button.InvokeMemberAsync("click");
                            break;
                        }
                    }
                    await Task.Delay(1000);
                    buttons = await devToolsContext.QuerySelectorAllAsync("button");
                    foreach (HtmlElement button in buttons)
                    {
                        if ((await button.GetOuterHtmlAsync()).IndexOf("btn btn04 cfAlertBtn") > -1)
                        {
                            await button.InvokeMemberAsync("click");
                            break;
                        }
                    }
                    await Task.Delay(1000);
                    if (sendReceiptFiles.Count > 0 && sendReceiptFiles[0].ToString() != "." && sendReceiptFiles[0].ToString().Trim() != "")
                    {
                        DoubleClickColumn(ir_realRow_i + 1, 13);
                        timerTime = 0;
                        processStep = 1161;
                        timer1.Start();
                    }
                    else
                    {
                        processStep = 115;
                        timerTime = 0;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 1161)
            {
                // Step 1161 waits past 500 and also until timer2Count is 0 or below. It then shows
                // the receipt progress and opens the image tab #li_tab02 in the first frame that
                // has it.
                if (timerTime > 500 && timer2Count <= 0)
                {
                    timer1.Stop();
                    // The memo is cut to ten characters here, while step 115 cuts it to 20.
                    string memo = dataGridView1.Rows[ir_row].Cells["notememo"].Value.ToString().Trim();
                    if (memo.Length > 10)
                    {
                        memo = memo.Substring(0, 10) + "...";
                    }
                    string day = dataGridView1.Rows[ir_row].Cells["notedate"].Value.ToString().Trim();
                    if (day.Length == 8)
                    {
                        day = day.Substring(6, 2);
                    }
                    labelStatus.Text = "영수증 전송 [ " + i_receiptCount + " / " + i_receiptTotalCount + " ] : " + day + " 일  " + memo + " (" + sendReceiptFiles.Count + ")";
                    labelStatus.Refresh();
                    bool lb_found = false;
                    for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                    {
                        HtmlElement imageTab = await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#li_tab02");
                        if (imageTab != null)
                        {
                            lb_found = true;
                            i_receiptFrameIndex = frameIndex;
                            await imageTab.InvokeClickAsync();
                            break;
                        }
                    }
                    if (!lb_found)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                    else
                    {
                        processStep = 1162;
                        timerTime = 0;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 1162)
            {
                if (timerTime < 500)
                {
                    return;
                }
                timer1.Stop();
                // Step 1162 waits five ticks and takes the first queued file name as ir_filePath.
                // It then clicks #btn_addimage, retrying every five ticks until that button
                // exists.
                ir_nowCount++;
                ir_filePath = GetLocalReceiptPath(sendReceiptFiles[0].ToString());
                HtmlElement addImageButton = await devToolsContext.Frames[i_receiptFrameIndex].QuerySelectorAsync("#btn_addimage");
                if (addImageButton == null)
                {
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    await addImageButton.InvokeClickAsync();
                    processStep = 117;
                    timerTime = 0;
                    timer1.Start();
                }
            }
            else if (processStep == 117)
            {
                // Step 117 waits 11 ticks and clicks #btn_upload in the first frame that has it.
                // That frame's index is kept for the save in step 1173.
                if (timerTime > 1000)
                {
                    timer1.Stop();
                    bool lb_found = false;
                    HtmlElement uploadButton = null;
                    for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                    {
                        try
                        {
                            uploadButton = await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#btn_upload");
                            if (uploadButton != null)
                            {
                                i_uploadReceiptFrameIndex = frameIndex;
                                lb_found = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (!lb_found)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                    else
                    {
                        await uploadButton.InvokeClickAsync();
                        // fileNameIsSended is cleared, so step 1172 first waits for the file
                        // dialog to appear.
                        fileNameIsSended = false;
                        processStep = 1172;
                        timerTime = 0;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 1172)
            {
                if (timerTime < 1000)
                {
                    return;
                }
                // Step 1172 fills the browser's file open dialog through Win32. #32770 is the
                // window class of standard dialog boxes, and the one wanted has the title 열기.
                IntPtr openDialog = FindWindow("#32770", "열기");
                // Until the path has been sent, the step waits, ten ticks at a time, for the
                // dialog to exist.
                if (!fileNameIsSended && openDialog == IntPtr.Zero)
                {
                    timerTime = 0;
                }
                else
                {
                    timer1.Stop();
                    await Task.Delay(1000);
                    // The file name box is the Edit control inside the dialog's ComboBoxEx32 and
                    // ComboBox children, found one level at a time.
                    IntPtr fileNameEdit = FindWindowEx(FindWindowEx(FindWindowEx(openDialog, IntPtr.Zero, "ComboBoxEx32", ""), IntPtr.Zero, "ComboBox", ""), IntPtr.Zero, "Edit", "");
                    PostString(fileNameEdit, ir_filePath);
                    // The path is posted to the edit box, then Enter is posted as WM_KEYDOWN (256)
                    // and WM_KEYUP (257) with virtual key 13. If the dialog is still open 200 ms
                    // later, the step runs again after ten ticks.
                    IntPtr enterKey = new IntPtr(13);
                    PostMessage(fileNameEdit, 256u, enterKey, IntPtr.Zero);
                    PostMessage(fileNameEdit, 257u, enterKey, IntPtr.Zero);
                    fileNameIsSended = true;
                    await Task.Delay(200);
                    if (FindWindow("#32770", "열기") != IntPtr.Zero)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                    else
                    {
                        timerTime = 0;
                        processStep = 1173;
                        timer1.Start();
                    }
                }
            }
            else if (processStep == 1173)
            {
                // Step 1173 waits five ticks and clicks #btn_save in the upload frame found by
                // step 117.
                if (timerTime < 500)
                {
                    return;
                }
                await (await devToolsContext.Frames[i_uploadReceiptFrameIndex].QuerySelectorAsync("#btn_save")).InvokeClickAsync();
                processStep = 118;
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 118)
            {
                // Step 118 waits 11 ticks. It retries until #div_imageView exists and no longer
                // shows noimg.png, and the #jexjs-indicator-wrap indicator exists without active
                // in its markup.
                if (timerTime > 1000)
                {
                    timer1.Stop();
                    HtmlElement imageView = await devToolsContext.Frames[i_receiptFrameIndex].QuerySelectorAsync("#div_imageView");
                    if (imageView == null)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                    else if ((await imageView.GetInnerHtmlAsync()).IndexOf("noimg.png") > -1)
                    {
                        timerTime = 0;
                        timer1.Start();
                    }
                    else
                    {
                        HtmlElement indicator = await devToolsContext.QuerySelectorAsync("#jexjs-indicator-wrap");
                        if (indicator == null)
                        {
                            timerTime = 0;
                            timer1.Start();
                        }
                        else
                        {
                            string indicatorHtml = await indicator.GetInnerHtmlAsync();
                            if (indicatorHtml == null)
                            {
                                timerTime = 0;
                                timer1.Start();
                            }
                            else if (indicatorHtml.IndexOf("active") > -1)
                            {
                                timerTime = 0;
                                timer1.Start();
                            }
                            else
                            {
                                foreach (HtmlElement anchor in await devToolsContext.Frames[i_receiptFrameIndex].QuerySelectorAllAsync("a"))
                                {
                                    string outerHtml = await anchor.GetOuterHtmlAsync();
                                    string innerText = await anchor.GetInnerTextAsync();
                                    if (outerHtml.IndexOf("popClose") > -1 && innerText.IndexOf("창닫기") > -1)
                                    {
                                        // With more files queued, the name just sent is removed,
                                        // and step 1162 uploads the next one.
                                        if (sendReceiptFiles.Count > 1)
                                        {
                                            sendReceiptFiles.RemoveAt(0);
                                            processStep = 1162;
                                            timerTime = 0;
                                            timer1.Start();
                                            return;
                                        }
                                        // With the last file sent, the popup is closed through its
                                        // popClose link (창닫기), and step 119 returns to step 115
                                        // after three ticks.
                                        await anchor.InvokeClickAsync();
                                        processStep = 119;
                                        timerTime = 0;
                                        timer1.Start();
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (processStep == 119)
            {
                if (timerTime < 300)
                {
                    return;
                }
                processStep = 115;
                timerTime = 0;
                timer1.Start();
            }
            else if (processStep == 99982)
            {
                // Step 99982 waits ten ticks, hides the progress bar, and, when a report was sent,
                // reads its result from the history grid #grid_2110_p1.
                if (timerTime < 1000)
                {
                    return;
                }
                progressBar1.Visible = false;
                timer1.Stop();
                string reportLog = "";
                if (sendDataToReport)
                {
                    labelStatus.Text = "회계보고 결과 확인";
                    labelStatus.Refresh();
                    bool lb_found = false;
                    string month;
                    if (ii_month < 10)
                    {
                        month = "0" + ii_month;
                    }
                    else
                    {
                        month = ii_month.ToString();
                    }
                    // The history row is found by its month title: ii_month 3 gives "03월분 회계" for
                    // the whole-grid check, and "03월분회계" once spaces are removed to compare
                    // against cells.
                    string monthTitle = month + "월분 회계";
                    HtmlElement reportGrid = null;
                    bool gridFound = false;
                    // The grid's frame is the first one holding #grid_2110_p1. Without it, the
                    // step retries after ten ticks.
                    for (int frameIndex = 0; frameIndex < devToolsContext.Frames.Length; frameIndex++)
                    {
                        try
                        {
                            reportGrid = await devToolsContext.Frames[frameIndex].QuerySelectorAsync("#grid_2110_p1");
                            if (reportGrid != null)
                            {
                                i_reportFrameIndex = frameIndex;
                                gridFound = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (!gridFound)
                    {
                        timerTime = 0;
                        timer1.Start();
                        return;
                    }
                    if ((await reportGrid.GetInnerTextAsync()).IndexOf(monthTitle) < 0)
                    {
                        MessageBox.Show("회계 보고 내역에서 결과가 확인되지 않습니다.");
                    }
                    else
                    {
                        monthTitle = monthTitle.Replace(" ", "");
                        string incomeTotal = "";
                        string outputTotal = "";
                        string reportResult = "";
                        // Each row's cells are cleaned like the popup cells. Cell 0 must contain
                        // the month title, and cells 1, 2 and 4 give the income total, the
                        // expenditure total and the result text.
                        foreach (Element elementTR in await reportGrid.QuerySelectorAllAsync("tr"))
                        {
                            string rowHtml = await elementTR.GetInnerHtmlAsync();
                            if (elementTR == null || rowHtml == null)
                            {
                                break;
                            }
                            HtmlCollection<Element> tdDatas = await elementTR.GetChildrenAsync();
                            int cellCount = await tdDatas.GetLengthAsync();
                            for (int cellIndex = 0; cellIndex < cellCount; cellIndex++)
                            {
                                string cellText = (await (await tdDatas.ItemAsync(cellIndex)).GetInnerHtmlAsync()).Replace(" ", "").Replace("span", "").Replace("<", "").Replace(">", "").Replace("\"", "").Replace("class", "").Replace("=", "").Replace("/", "");
                                if (cellIndex == 0)
                                {
                                    if (cellText == null)
                                    {
                                        break;
                                    }
                                    if (cellText.IndexOf(monthTitle) >= 0)
                                    {
                                        continue;
                                    }
                                    break;
                                }
                                if (cellIndex == 1)
                                {
                                    incomeTotal = cellText;
                                }
                                else if (cellIndex == 2)
                                {
                                    outputTotal = cellText;
                                }
                                else if (cellIndex == 4)
                                {
                                    reportResult = cellText;
                                }
                            }
                            // Only a result of 성공 is compared. The report's totals are matched
                            // against labelEzIncomeTotal and labelEzOutputTotal with commas and
                            // spaces ignored, giving 일치 or 미일치.
                            if (incomeTotal != null && incomeTotal != "")
                            {
                                incomeTotal = incomeTotal.Trim();
                                outputTotal = outputTotal.Trim();
                                if (reportResult == "성공")
                                {
                                    labelReportIncomeTotal.Text = incomeTotal;
                                    labelReportOutputTotal.Text = outputTotal;
                                    labelReportIncomeTitle.Visible = true;
                                    labelReportOutputTitle.Visible = true;
                                    labelReportResult2.Visible = true;
                                    if (labelEzIncomeTotal.Text.Replace(",", "").Replace(" ", "") == incomeTotal.Replace(",", "").Replace(" ", "") && labelEzOutputTotal.Text.Replace(",", "").Replace(" ", "") == outputTotal.Replace(",", "").Replace(" ", ""))
                                    {
                                        lb_found = true;
                                        reportLog = "[정상] " + displayOuterMIniName() + " 보고 ";
                                        labelReportResult2.Text = "전송 결과 : 일치";
                                    }
                                    else
                                    {
                                        lb_found = true;
                                        reportLog = "[미일치] " + displayOuterMIniName() + " 보고 ";
                                        labelReportResult2.Text = "전송 결과 : 미일치";
                                    }
                                    // The log line records both pairs of totals and
                                    // monthRemainMoney, and it is passed on below together with
                                    // SaveReportLog(1).
                                    reportLog = reportLog + "수입 : " + labelEzIncomeTotal.Text + " (보고 : " + incomeTotal + ") | 지출 : " + labelEzOutputTotal.Text + " (보고 : " + outputTotal + ") | 장부잔액 : " + monthRemainMoney;
                                    break;
                                }
                            }
                        }
                    }
                    if (lb_found)
                    {
                        updateReportAccountDateForManager(reportLog);
                        SaveReportLog(1);
                    }
                }
                processStep = 9999;
                if (sendDataToReport && sendReceipt)
                {
                    labelStatus.Text = "회계보고 완료 후 영수증 전송 준비.";
                }
                else if (!sendDataToReport && sendReceipt)
                {
                    labelStatus.Text = "영수증 전송 준비.";
                }
                else
                {
                    labelStatus.Text = "회계보고 완료";
                }
                // With receipts to send, the run continues at step 1111; otherwise the result is
                // shown and processStep stays 9999.
                if (sendReceipt)
                {
                    processStep = 1111;
                    timerTime = 0;
                    timer1.Start();
                }
                else
                {
                    processStep = 9999;
                    ShowReportResult();
                }
            }
        }

        /// <summary>
        /// Maps a stored receipt name into localReceiptDir, which step 113 sets before any
        /// download. Path.GetFileName drops any folder part of the name, so "2024/03/a.jpg" becomes
        /// localReceiptDir followed by "a.jpg".
        /// </summary>
        private string GetLocalReceiptPath(string fileName)
        {
            return Path.Combine(localReceiptDir, Path.GetFileName(fileName.Trim()));
        }
    }
}
