/*
 * Automates the saving and page-navigation stages of an accounting website shown in an embedded
 * WebView2 browser, through a DevTools context. The save methods look up the accounting iframe by
 * its name and update labelStatus. They then run the page's own save functions or click its
 * buttons, set processStep to the next stage and restart timer1 so the timed sequence carries on
 * from there. webView21_NavigationCompleted matches each finished page address, together with the
 * current processStep, to the next stage, and webView21_SourceChanged handles two redirect cases.
 * The methods share form state: step and stepLength count batches, startNo and endNo mark a row
 * window over dataGridView1, and flags such as sendJP, saveRemain and sendReceipt pick branches,
 * while comboBoxOuterSelectedIndex picks the site variant. The remaining handlers cancel, reload,
 * list frames, and evaluate typed JavaScript for inspection.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace reportToGovs
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Ends one batch of voucher entry. On the last batch it reports completion and then moves
        /// on to receipts, the result display or the report button. Otherwise it moves the row
        /// window forward and resumes entry at processStep 8.
        /// </summary>
        private async void SaveAccggData()
        {
            System.Console.WriteLine("SaveAccggData 시작");

            // step is incremented before any test, so the final path runs on the call that brings
            // step up to stepLength. Example: stepLength 3 and step 2 on entry gives step 3, and
            // the completion branch below is taken.
            step = step + 1;

            var frames = devToolsContext.Frames;

            WebView2.DevTools.Dom.Frame iframeWindow = null;

            // For selector values 5 and 7 the frame search is skipped and iframeWindow keeps its
            // null value.
            if (comboBoxOuterSelectedIndex != 5 && comboBoxOuterSelectedIndex != 7)
            {
                // The search stops at the first frame whose Name matches exactly.
                foreach (WebView2.DevTools.Dom.Frame he in frames)
                {
                    if (he.Name == "windowGumAccContainer_subWindow2_iframe")
                    {
                        iframeWindow = he;
                        break;
                    }
                }
            }

            // sendJP controls the status text and the page-side save; without it the method goes
            // straight on to completion or the next batch.
            if (this.sendJP == true)
            {
                if (step >= this.stepLength)
                {
                    if (saveRemain == true)
                    {
                        labelStatus.Text = "전년도 이월금 체크중";
                    }
                    else
                    {
                        if (comboBoxOuterSelectedIndex == 0)
                        {
                            labelStatus.Text = "저장 중B";
                        }
                        else
                        {
                            labelStatus.Text = "저장 중 (몇 초 ~ 몇 분 소요 예상)";
                        }
                    }
                        
                    labelStatus.Refresh();
                    labelStatus.Refresh();
                }
                else
                {
                    labelStatus.Text = "중간 저장 중";
                    labelStatus.Refresh();
                }

                if (iframeWindow != null)
                {
                    // The query result is not kept; the call is only awaited.
                    await iframeWindow.QuerySelectorAsync("#wq_uuid_94");
                }

                // Only selector 2 clicks the save-bill button inside the iframe.
                if (comboBoxOuterSelectedIndex == 2)
                {
                    var textBtn = await iframeWindow.QuerySelectorAsync("#grp_saveBill");
                    await textBtn.ClickAsync(new WebView2.DevTools.Dom.Input.ClickOptions());
                }

                // With saveRemain set, the method returns here with processStep 51, before the
                // progress bar and batch logic below, and leaves timer1 in whatever state it was.
                if (saveRemain == true)
                {
                    processStep = 51;
                    return;
                }
            }

            // The bar is filled on every pass that reaches here, intermediate batches included.
            progressBar1.Value = progressBar1.Maximum;

            if (step >= this.stepLength)
            {
                if (this.sendJP == true)
                {
                    labelStatus.Text = "전표 저장 완료";
                    labelStatus.Refresh();
                }
                
                // Without report sending there are two paths. Receipts go to processStep 110 for
                // variants 5 and 7, or 111 otherwise, and the timer is restarted; if there are no
                // receipts, the timer stops and the result is shown after a three-second wait.
                if (sendDataToReport == false)
                {
                    if (sendReceipt == true)
                    {
                        labelStatus.Text = "회계 전송 완료 후 영수증 전송";
                        labelStatus.Refresh();
                        if (comboBoxOuterSelectedIndex == 5 || comboBoxOuterSelectedIndex == 7)
                        {
                            processStep = 110;
                        }
                        else
                        {
                            processStep = 111;
                        }
                        
                        timer1.Start();
                    }
                    else
                    {
                        timer1.Stop();

                        await Task.Delay(3000);

                        ShowReportResult();
                    }
                }
                else
                {
                    labelStatus.Text = "회계보고 준비";
                    labelStatus.Refresh();

                    // The timer is stopped before the report button is clicked, so no timed step
                    // runs meanwhile. For variants 5 and 7 no click is made and the timer stays
                    // stopped.
                    timer1.Stop();

                    if (comboBoxOuterSelectedIndex != 5 && comboBoxOuterSelectedIndex != 7)
                    {
                        var textBtn2 = await devToolsContext.QuerySelectorAsync("#wq_uuid_49"); //회계보고 클릭
                        await textBtn2.ClickAsync(new WebView2.DevTools.Dom.Input.ClickOptions());
                    }

                }

            }
            else
            {
                labelStatus.Text = "전표 이어서 입력";
                labelStatus.Refresh();

                // The window moves by stepAmount and endNo is clamped to the last row index.
                // Example: startNo 0, stepAmount 50, RowCount 120 gives startNo 50 and endNo 100;
                // the next pass gives startNo 100 and endNo 150, clamped to 119.
                this.startNo = startNo + stepAmount;

                this.endNo = this.startNo + stepAmount;

                if (this.endNo > this.dataGridView1.RowCount - 1)
                {
                    this.endNo = this.dataGridView1.RowCount - 1;
                }

                // This flag is set before step 8 is scheduled with a timerTime of one second.
                this.addWithExistringData = true;

                this.processStep = 8;
                this.timerTime = 1000;
                this.timer1.Start();
            }
        }

        /// <summary>
        /// Saves the bank transaction list. A true isSavedAll means the final save: it resets
        /// continueStartRow and saveCheckDate, fills the progress bar and schedules step 59 at
        /// once. A false value means an intermediate save, which waits 50 seconds before scheduling
        /// step 59.
        /// </summary>
        private async void SaveAccggData2(bool isSavedAll)
        {
            if (isSavedAll == true)
            {
                // On the final save the reset happens both before saving and again after it,
                // further down.
                continueStartRow = 1; //엔터 체크하면서 어디까지 끊어서 체크 했는지 체크하기 위해
                saveCheckDate = "";
            }

            step = step + 1;

            var frames = devToolsContext.Frames;

            WebView2.DevTools.Dom.Frame iframeWindow = null;
            // Unlike SaveAccggData, this search runs for every selector value.
            foreach (WebView2.DevTools.Dom.Frame he in frames)
            {
                if (he.Name == "windowGumAccContainer_subWindow2_iframe")
                {
                    iframeWindow = he;
                    break;
                }
            }

            string ls_script = "";
            


            ls_script = "";
            // The row count comes from the page's dl_bankTransList.getTotalRow(). Its JSON result
            // is turned into a string and parsed with int.Parse, so it must come back as plain
            // numeric text.
            ls_script = ls_script + "dl_bankTransList.getTotalRow();";
            string ls_result = (await iframeWindow.EvaluateExpressionAsync(ls_script)).ToString();

            ls_script = "";
            

            
            // When rows exist, savedIndex becomes 2 and the sum cell's inner text is read twice;
            // the second reading is the one kept in bankSumStatus.
            if (int.Parse(ls_result) > 0)//input
            {
                this.savedIndex = 2;
                var billBtn1 = await iframeWindow.QuerySelectorAsync("#grd_bankTransList_SUM_BILL_MONEY");

                var bankSum1 = await billBtn1.GetInnerTextAsync();

                bankSumStatus = bankSum1;

                billBtn1 = await iframeWindow.QuerySelectorAsync("#grd_bankTransList_SUM_BILL_MONEY");

                bankSum1 = await billBtn1.GetInnerTextAsync();

                bankSumStatus = bankSum1;
            }

            if (sendJP == true)
            {
                if (isSavedAll == true)
                {
                    labelStatus.Text = "저장 중 (몇 초 ~ 몇 분 소요 예상)";
                    labelStatus.Refresh();
                }
                else
                {
                    labelStatus.Text = "중간 저장 중";
                    labelStatus.Refresh();
                }
                // The save runs by evaluating scwin.saveBankTransList() inside the iframe, and
                // only when sendJP is set.
                await iframeWindow.EvaluateExpressionAsync("scwin.saveBankTransList()");    
            }

            if (isSavedAll == true)
            {
                continueStartRow = 1;
                progressBar1.Value = progressBar1.Maximum;
                processStep = 59;
                timer1.Start();
            }
            else
            {
                timer1.Stop();

                // The wait is 10 rounds of 5 seconds each, 50 seconds in all, with one to ten dots
                // on the label. timer1 stays stopped so no timed step starts meanwhile.
                for (int i = 1; i < 11; i++)
                {
                    string ls_dots = "";
                    for (int j = 0; j < i; j++)
                    {
                        ls_dots = ls_dots + ".";
                    }
                    labelStatus.Text = "중간 저장 대기 중" + ls_dots;
                    labelStatus.Refresh();
                    await Task.Delay(5000);
                }

                saveCheckDate = "";
                processStep = 59;
                timer1.Start();
            }
        }

        /// <summary>
        /// Saves the bill list. It stops the timer and waits for the iframe. It stores the bill sum
        /// in bankSumStatus, sets processStep to 5822, pauses four seconds and calls
        /// scwin.saveBillList(); on an exception it runs the whole method again. timer1 is not
        /// restarted in this method.
        /// </summary>
        private async Task SaveAccggData3(bool saveBankTransList)
        {
            timer1.Stop();
            AddLog("SaveAccggData3-1");
            saveBankTransList = false;

            step = step + 1;

            var frames = devToolsContext.Frames;

            WebView2.DevTools.Dom.Frame iframeWindow = null;
            foreach (WebView2.DevTools.Dom.Frame he in frames)
            {
                if (he.Name == "windowGumAccContainer_subWindow2_iframe")
                {
                    iframeWindow = he;
                    break;
                }
            }

            labelStatus.Text = "저장 중(A)";
            labelStatus.Refresh();

            // While the named frame is absent, the method waits one second, calls itself again and
            // returns, which repeats until the frame appears.
            if (iframeWindow == null)
            {
                await Task.Delay(1000);
                this.SaveAccggData3(saveBankTransList);
                return;
            }

            AddLog("SaveAccggData3-2");

            // savedIndex 3 marks a bill-list save, next to the value 2 set for the bank-list save
            // in SaveAccggData2.
            this.savedIndex = 3;

            // For selector 5 no sum cell is read and bankSumStatus is set to "-".
            if (comboBoxOuterSelectedIndex == 5)
            {
                this.bankSumStatus = "-";
            }
            else
            {
                var billBtn2 = await iframeWindow.QuerySelectorAsync("#grd_billList_SUM_BILL_MONEY");

                var bankSum2 = await billBtn2.GetInnerTextAsync();

                this.bankSumStatus = bankSum2;
            }


            AddLog("SaveAccggData3-3.bankSumStatus:" + this.bankSumStatus);

            // The step is set before the two two-second pauses and the save call.
            processStep = 5822;

            labelStatus.Text = "저장 중(B)";
            labelStatus.Refresh();
            await Task.Delay(2000);

            labelStatus.Text = "저장 중(C)";
            labelStatus.Refresh();
            await Task.Delay(2000);

            try
            {
                await iframeWindow.EvaluateExpressionAsync("scwin.saveBillList()");
            }
            catch (Exception e)
            {
                labelStatus.Text = "저장 중(D)";
                labelStatus.Refresh();
                System.Console.WriteLine("SaveAccggData3 e2:" + e.Message);
                MessageBox.Show(e.Message);
                await Task.Delay(1000);
                System.Console.WriteLine("SaveAccggData3 at 13236");
                this.SaveAccggData3(saveBankTransList);
                return;
            }

            labelStatus.Text = "저장 중(E)";
            labelStatus.Refresh();
            // Focus comes back to the form after the page-side save.
            this.Focus();
            System.Console.WriteLine("SaveAccggData3-4");
            if (saveBankTransList == true)
            {
                System.Console.WriteLine("SaveAccggData3-5");
                try
                {
                    await iframeWindow.EvaluateExpressionAsync("scwin.saveBankTransList()");

                }
                catch (Exception e)
                {
                    labelStatus.Text = "저장 중(F)";
                    labelStatus.Refresh();
                    System.Console.WriteLine("SaveAccggData3 e2:" + e.Message);
                    await Task.Delay(2000);
                    System.Console.WriteLine("SaveAccggData3 at 13265");
                    this.SaveAccggData3(saveBankTransList);
                    return;
                }

                System.Console.WriteLine("SaveAccggData3-6");
            }

            labelStatus.Text = "저장 중(G)";
            labelStatus.Refresh();

            System.Console.WriteLine("SaveAccggData3-7");



            System.Console.WriteLine("SaveAccggData3 완료");

            // Only a count of 0 changes, to -1; any other value is left as it is.
            if (this.bankDataCount == 0)
            {
                bankDataCount = -1;
            }
        }

        /// <summary>
        /// Builds the lookup key "scode-dcode", or just scode when dcode is blank, and passes it to
        /// FindAccggEstimateIndex. Before March 2022 the two-digit codes 01 to 06 are mapped to
        /// 112, 121, 131, 141, 151 and 161; any other code passes through unchanged.
        /// </summary>
        private int GetAcggEstimate_jsonIndex(string dataType, string scode, string dcode, string use_accgg_sd)
        {
            string ls_scode = "";

            // Whitespace-only dcode counts as empty and gives a key of scode alone.
            if (dcode.Trim().Length > 0)
            {
                
                // Selector 0 differs from the other selectors only in the third,
                // post-February-2022 case.
                if (comboBoxOuterSelectedIndex == 0)
                {
                    if (this.ii_year < 2022)
                    {
                        if (dcode == "01")
                        {
                            dcode = "112";
                        }
                        else if (dcode == "02")
                        {
                            dcode = "121";
                        }
                        else if (dcode == "03")
                        {
                            dcode = "131";
                        }
                        else if (dcode == "04")
                        {
                            dcode = "141";
                        }
                        else if (dcode == "05")
                        {
                            dcode = "151";
                        }
                        else if (dcode == "06")
                        {
                            dcode = "161";
                        }
                    }
                    else if (this.ii_year == 2022 && this.ii_month < 3)
                    {
                        if (dcode == "01")
                        {
                            dcode = "112";
                        }
                        else if (dcode == "02")
                        {
                            dcode = "121";
                        }
                        else if (dcode == "03")
                        {
                            dcode = "131";
                        }
                        else if (dcode == "04")
                        {
                            dcode = "141";
                        }
                        else if (dcode == "05")
                        {
                            dcode = "151";
                        }
                        else if (dcode == "06")
                        {
                            dcode = "161";
                        }
                    }
                    else
                    {
                        // From March 2022 on, with selector 0, only dataType "I" with scode "221"
                        // is remapped, each code moving one level down: 161 to 141, 151 to 131,
                        // 141 to 121, 131 to 113 and 121 to 112. The else-if chain applies at most
                        // one step. Example: dcode "151" gives the key "221-131".
                        if (dataType == "I" && scode == "221")
                        {
                            if (dcode == "161")
                            {
                                dcode = "141";
                            }
                            else if (dcode == "151")
                            {
                                dcode = "131";
                            }
                            else if (dcode == "141")
                            {
                                dcode = "121";
                            }
                            else if (dcode == "131")
                            {
                                dcode = "113";
                            }
                            else if (dcode == "121")
                            {
                                dcode = "112";
                            }
                        }
                    }

                    // Trim applies only to the key; the comparisons above use dcode untrimmed, so
                    // a padded code such as " 01" is not remapped.
                    ls_scode = scode + "-" + dcode.Trim();
                }
                else
                {
                    // Other selectors use the same older-code mapping and leave codes as they are
                    // from March 2022 on. Example: year 2021, scode "210", dcode "03" gives
                    // "210-131".
                    if (this.ii_year < 2022)
                    {
                        if (dcode == "01")
                        {
                            dcode = "112";
                        }
                        else if (dcode == "02")
                        {
                            dcode = "121";
                        }
                        else if (dcode == "03")
                        {
                            dcode = "131";
                        }
                        else if (dcode == "04")
                        {
                            dcode = "141";
                        }
                        else if (dcode == "05")
                        {
                            dcode = "151";
                        }
                        else if (dcode == "06")
                        {
                            dcode = "161";
                        }
                    }
                    else if (this.ii_year == 2022 && this.ii_month < 3)
                    {
                        if (dcode == "01")
                        {
                            dcode = "112";
                        }
                        else if (dcode == "02")
                        {
                            dcode = "121";
                        }
                        else if (dcode == "03")
                        {
                            dcode = "131";
                        }
                        else if (dcode == "04")
                        {
                            dcode = "141";
                        }
                        else if (dcode == "05")
                        {
                            dcode = "151";
                        }
                        else if (dcode == "06")
                        {
                            dcode = "161";
                        }
                    }

                    ls_scode = scode + "-" + dcode.Trim();
                }
                
            }
            else
            {
                ls_scode = scode;
            }

            return FindAccggEstimateIndex(dataType, ls_scode);
        }

        /// <summary>
        /// Opens the estimate selection popup by calling the bill grid's double-click handler for
        /// the given row and column 3. Being async void, its callers cannot await it.
        /// </summary>
        private async void OpenAccggSelectEstiPopup(int rowNumber)
        {
            var frames = devToolsContext.Frames;

            WebView2.DevTools.Dom.Frame iframeWindow = null;
            if (comboBoxOuterSelectedIndex != 5 && comboBoxOuterSelectedIndex != 7)
            {
                foreach (WebView2.DevTools.Dom.Frame he in frames)
                {
                    if (he.Name == "windowGumAccContainer_subWindow2_iframe")
                    {
                        iframeWindow = he;
                        break;
                    }
                }
            }

            string s12415 = "";

            s12415 = "";
            // rowNumber is written into the call as a bare number.
            s12415 += "scwin.grd_billList_oncelldblclick(" + rowNumber + ",3)";
            await iframeWindow.EvaluateExpressionAsync(s12415);
        }

        /// <summary>
        /// Opens the budget input popup through the budget grid's double-click handler and returns
        /// a Task, so callers can await it.
        /// </summary>
        private async Task OpenAccggInputBudgetPopup(int rowNumber)
        {
            var frames = devToolsContext.Frames;

            WebView2.DevTools.Dom.Frame iframeWindow = null;
            foreach (WebView2.DevTools.Dom.Frame he in frames)
            {
                if (he.Name == "windowGumAccContainer_subWindow2_iframe")
                {
                    iframeWindow = he;
                    break;
                }
            }
            // The half-second pause comes before the double-click on column 8. The timer restarts
            // only after the call returns, at the step that fills the popup (132).
            await Task.Delay(500);
            await iframeWindow.EvaluateExpressionAsync("scwin.grd_budgetList_oncelldblclick(" + rowNumber + ",8)");

            processStep = 132;
            timerTime = 0;
            timer1.Start();
        }

        /// <summary>
        /// Logs the finished address, returns early in several busy states, and then picks the next
        /// processStep from the address ending and the current step. The first matching branch
        /// wins, so the processStep == 1 test comes before any address test.
        /// </summary>
        private async void webView21_NavigationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            string s = webView21.Source.AbsoluteUri.ToString();

            AddLog("processStep:" + this.processStep + ", w21:"+ s);


            // The flag is set on the first completed navigation and is never cleared here.
            if (this.ib_webView2Load == false)
            {
                this.ib_webView2Load = true;
            }

            // Navigations are ignored entirely in steps 32 to 39, in steps 4 to 499 right after a
            // login, while receipts are sending and while the result is shown.
            if (this.processStep > 31 && this.processStep < 40)
            {
                return;
            }

            if (this.processStep > 3 && this.processStep < 500 && this.justLogin == true)
            {
                return;
            }

            if (this.sendingReceipt == true)
            {
                return;
            }

            if (this.isShowReportResult == true)
            {
                return;
            }
            
            // Step 1 finds the certificate login button for the selector: 0 uses #wq_uuid_72, 1
            // and 6 use #wq_uuid_77, 2 uses #wq_uuid_30 and 3 uses #wq_uuid_32. Any other value
            // leaves it null.
            if (this.processStep == 1)
            {
                timer1.Stop();

                labelStatus.Text = "공인 인증서 로딩";
                labelStatus.Refresh();

                await Task.Delay(2000);

                // 공인인증서 로그인 버튼 클릭
                WebView2.DevTools.Dom.HtmlElement textLogIn = null;
                if (comboBoxOuterSelectedIndex == 0)
                {
                    textLogIn = await devToolsContext.QuerySelectorAsync("#wq_uuid_72");
                }
                else if (comboBoxOuterSelectedIndex == 1 || comboBoxOuterSelectedIndex == 6)
                {
                    textLogIn = await devToolsContext.QuerySelectorAsync("#wq_uuid_77");
                }
                else if (comboBoxOuterSelectedIndex == 2)
                {
                    textLogIn = await devToolsContext.QuerySelectorAsync("#wq_uuid_30");
                }
                else if (comboBoxOuterSelectedIndex == 3)
                {
                    textLogIn = await devToolsContext.QuerySelectorAsync("#wq_uuid_32");
                }

                // With selector 0 no click is made here. For the others a missing button means a
                // half-second wait and a timer restart, with the step still at 1.
                if (comboBoxOuterSelectedIndex != 0)
                {
                    if (textLogIn != null)
                    {
                        WebView2.DevTools.Dom.Input.ClickOptions click_opts2 = new WebView2.DevTools.Dom.Input.ClickOptions();
                        await textLogIn.ClickAsync(click_opts2);
                    }
                    else
                    {
                        await Task.Delay(500);
                        timer1.Start();
                        return;
                    }
                }

                this.processStep = 2;

                timer1.Start();
                
            }
            else if (s.ToString().EndsWith("127.0.0.1:15018/") == true && this.processStep != 2)
            {
                // When the local start page loads, the step is reset to 1 only if it is below 2
                // and not 501.
                if (this.processStep != 501 && this.processStep < 2)
                {
                    this.processStep = 1;
                }
                
                timer1.Start();
            }
            else if (this.processStep == 501)
            {
                this.timerTime = 0;
                timer1.Start();
            }
            else if (s.ToString().ToString().EndsWith("main/intro.xml") == true ||
                     s.ToString().ToString().EndsWith("main/intro.xml#") == true ||
                     s.ToString().ToString().EndsWith("ccmc_2010.act") == true)
            {
                // The intro page or ccmc_2010.act means the certificate login has finished, so the
                // step moves to 3. Variants 5 and 7 also set a finished-login label.
                labelStatus.Text = "공인 인증서 로그인 완료 후 로딩";
                labelStatus.Refresh();
                this.timerTime = 0;

                this.processStep = 3;

                timer1.Start();

                if (comboBoxOuterSelectedIndex == 5 || comboBoxOuterSelectedIndex == 7)
                {
                    labelStatus.Text = "로그인 완료";
                    this.timerTime = 0;

                    timer1.Start();
                }
            }
            else if ((s.ToString().ToString().EndsWith("w2xPath=/ui/acc/acc/guide/acc_guide.xml") == true && this.ib_startSaveBank == false && this.processStep <= 15000) ||
                    (this.processStep == 3 && s.ToString().ToString().EndsWith("main.do?w2xPath=/ui/acc/common/main_mdi.xml") == true))
            {
                // Reached on the guide page, when no bank save has started and the step is at most
                // 15000, or on the main MDI page at step 3.
                this.processStep = 4;
                this.timerTime = 0;
                timer1.Start();
            }
            else if (s.ToString().ToString().EndsWith("ccmc_2040.act") == true)
            {
                this.processStep = 4;
                this.timerTime = 0;
                timer1.Start();
            }
            else if (this.processStep == 4 && s.ToString().ToString().EndsWith("main.do?w2xPath=/ui/acc/common/main_mdi.xml") == true || 
                    s.ToString().ToString().EndsWith("ccmc_2040.act#none") == true)
            {
                // Since && binds tighter than ||, this branch is reached at step 4 on the main MDI
                // page or on any address ending ccmc_2040.act#none; the check here moves the step
                // to 5 only when it is 4.
                if (this.processStep == 4)
                {
                    this.timerTime = 0;
                    this.processStep = 5;
                    timer1.Start();
                }
            }
            else if (this.processStep == 201)
            {
                timer1.Start();
            } 
            else if (this.processStep == 202)
            {
                // Step 202 restarts the timer only when timerTime has reached 1000, and then
                // resets timerTime to 0.
                if (this.timerTime < 1000)
                {
                    return;
                }
                this.timerTime = 0;

                timer1.Start();
            }
            else if (this.processStep == 2)
            {
                // The step 2 to 5 branches are reached only when no address branch above matched.
                // Each sets a label, zeroes timerTime and restarts the timer.
                labelStatus.Text = "공인인증서 로그인 중";
                labelStatus.Refresh();
                this.timerTime = 0;
                timer1.Start();
            }
            else if (this.processStep == 3)
            {
                labelStatus.Text = "공인인증서 로그인 완료";
                labelStatus.Refresh();
                this.timerTime = 0;
                timer1.Start();
            }
            else if (this.processStep == 4)
            {
                labelStatus.Text = "회계 관리 준비";
                labelStatus.Refresh();
                this.timerTime = 0;
                timer1.Start();
            }
            else if (this.processStep == 5)
            {
                labelStatus.Text = "회계 관리 준비..";
                labelStatus.Refresh();
                this.timerTime = 0;
                timer1.Start();
            }
            else if (s.EndsWith("w2xPath=/ui/acc/acc/guide/acc_guide.xml") == true ||
                    s.EndsWith("ccmc_2040.act") == true)
            {
                if (this.ib_startSaveBank == true)
                {
                    return;
                }

                if (this.processStep > 15000)
                {
                    return;
                }

                this.processStep = 4; //이전 화면 또는 세션 종료로 인하여 다시 이동
            } 
            else if (s.EndsWith("w2xPath=/ui/acc/acc/billManage/BillMain.xml") == true ||
                    s.EndsWith("ccmc_2040.act#none") == true ||
                    s.EndsWith("ccac_3010.act?1=1") == true)
            {
                // Reached on the bill pages; only step 4 moves on, to 5, and no timer is started
                // here.
                if (this.processStep == 4)
                {
                    this.processStep = 5;
                } 
            }
            else if (s.EndsWith("w2xPath=/ui/acc/acc/budgetManage/BudgetMain.xml&tabID=&schYear=") == true)
            {
                labelStatus.Text = "예산 등록 준비";
                labelStatus.Refresh();

                System.Console.WriteLine("20130.webView21.Size.height:" + webView21.Size.Height);

                if (this.processStep == 4)
                {
                    this.processStep = 5;
                }
            }
            else if (s.EndsWith("idx=idx10_15810670887999493.91945046127&w2xHome=/ui/acc/acc/billManage/&w2xDocumentRoot=") == true)
            {
                // On this bill page, when no budget is being sent and the selector is not 0, the
                // browser is resized to 2000 by 500 and entry begins at step 8.
                if (this.sendBudget == false && comboBoxOuterSelectedIndex != 0)
                {
                    webView21.Size = new Size(2000, 500);
                    this.processStep = 8;
                }
            }
            else if (s.EndsWith("/&w2xDocumentRoot=") == true)
            {
            }
            else if (s.EndsWith("MonthReportMain.xml&tabID=&schYear=&schYearMonth=") == true)
            {
                // The monthly report page sets step 101 without starting the timer.
                this.processStep = 101;
            }
            else
            {
                // 전표 리스트 확인 버튼이 생성될 때까지 Step101이 진행 되므로 페이지 이동 X

                if (this.processStep != 101 && comboBoxOuterSelectedIndex != 5 && comboBoxOuterSelectedIndex != 7)
                {
                    // An unmatched page sends the flow back to step 0 only when all of these hold:
                    // selector 0, a step from 3 to 99, bank check not skipped and no batch
                    // finished.
                    if (this.processStep > 2 && this.processStep < 100 && this.ib_skipBankCheck == false && comboBoxOuterSelectedIndex == 0 && step < 1)
                    {
                        this.processStep = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Two redirect cases are handled here. At step 502, an address containing sign_Login.xml
        /// returns to step 2. At step 3, one exact layout address moves on to step 4.
        /// </summary>
        private void webView21_SourceChanged(object sender, Microsoft.Web.WebView2.Core.CoreWebView2SourceChangedEventArgs e)
        {
            string s = webView21.Source.AbsoluteUri.ToString();

            if (this.processStep == 502)
            {
                if (s.ToString().IndexOf("sign_Login.xml") > -1)
                {
                    this.processStep = 2;
                    timer1.Start();
                    return;
                }
            }
            else if(this.processStep == 3)
            {
                // The comparison is exact, so any extra query or fragment fails it.
                if (s.ToString() == "https://www.accgg.co.kr/websquare/user_index.html#w2xPath=/ui/user/work/layout/layout.xml")
                {
                    this.processStep = 4;
                    timer1.Start();
                }
            }
        }

        private void webView21_WebMessageReceived(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs e)
        {
            System.Console.WriteLine("webView21_WebMessageReceived:" + e.WebMessageAsJson);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // "CANCEL" overwrites sendSetting.dat in the startup folder. timer1 is then stopped
            // and disposed before closing, so no timed step runs afterward.
            System.IO.File.WriteAllText(Application.StartupPath + "\\sendSetting.dat", "CANCEL");

            this.timer1.Stop();
            this.timer1.Dispose();

            this.Close();
        }

        private void Form1_Activated(object sender, EventArgs e)
        {
        }

        private void buttonRefreshWeb_Click(object sender, EventArgs e)
        {
            // The reload fires NavigationCompleted again, which runs the address dispatch against
            // the current processStep.
            webView21.Reload();
        }

        private void webView21_NavigationStarting(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs e)
        {
            // Logs the address and step only; the navigation is not changed.
            string s = webView21.Source.AbsoluteUri.ToString();

            System.Console.WriteLine("webView21_NavigationStarting:" + s + ", processStep:" + processStep);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Prints every frame name, which lets you check the iframe name the save methods
            // search for.
            int f_len = devToolsContext.Frames.Length;

            System.Console.WriteLine("devToolsContext.Frames.Length:" + f_len);

            for (int i = 0; i < f_len; i++)
            {
                System.Console.WriteLine(devToolsContext.Frames[i].Name);
            }
        }

        /// <summary>
        /// On Enter, evaluates textBox1's text as JavaScript in the top page and shows the result
        /// three ways. Each attempt has its own try block, so a failure appends "e:" plus the
        /// message and moves on to the next.
        /// </summary>
        private async void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
            {
                return;
            }

            textBoxResult.Text = "";
            textBoxResult.Text += ">> EvaluateExpressionAsync";
            textBoxResult.Text += "\r\n\r\n";

            System.Text.Json.JsonElement evalResult;
            try
            {
                evalResult = await devToolsContext.EvaluateExpressionAsync(textBox1.Text);
            }
            catch (Exception ex)
            {
                textBoxResult.Text += ex.Message;
                return;
            }

            textBoxResult.Text += "\r\n\r\n";
            textBoxResult.Text += ">> EnumerateArray";
            textBoxResult.Text += "\r\n\r\n";
            try
            {
                // EnumerateArray throws when the result is not a JSON array. When it succeeds,
                // ToString gives the enumerator's type name rather than the values; only
                // GetRawText below shows the JSON text itself.
                textBoxResult.Text += evalResult.EnumerateArray().ToString();
            }
            catch (Exception ex)
            {
                textBoxResult.Text = textBoxResult.Text + "e:" + ex.Message;
            }

            textBoxResult.Text += "\r\n\r\n";
            textBoxResult.Text += ">> EnumerateObject";
            textBoxResult.Text += "\r\n\r\n";
            try
            {
                textBoxResult.Text += evalResult.EnumerateObject().ToString();
            }
            catch (Exception ex)
            {
                textBoxResult.Text = textBoxResult.Text + "e:" + ex.Message;
            }

            textBoxResult.Text += "\r\n\r\n";
            textBoxResult.Text += ">> GetRawText";
            textBoxResult.Text += "\r\n\r\n";
            try
            {
                textBoxResult.Text += evalResult.GetRawText().ToString();
            }
            catch (Exception ex)
            {
                textBoxResult.Text = textBoxResult.Text + "e:" + ex.Message;
            }
        }

        /// <summary>
        /// Disposes the designer's components container, when present, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
