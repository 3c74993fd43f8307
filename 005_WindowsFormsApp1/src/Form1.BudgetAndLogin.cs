/*
 * Turns the free-text calculation notes in a budget grid into row amounts and per-account budget
 * totals, computes an opening balance from a note table, remaps account codes by year, and drives
 * a certificate login page inside a WebView2 control. AnalysisIncome and AnalysisOutput split a
 * row's budgetProof text into lines and spread them over that row plus inserted copies of it. Each
 * line then goes through CalculIncomeTotalInRow or CalculOutputTotalInRow, which evaluates it into
 * totalmoney and calls SumSCodeIncome or SumSCodeOutput to roll every row with the same scode into
 * one budget cell. All of these read and write dataGridView1 cells by column name. The two login
 * methods share devToolsContext, certID and certPW; the iframe variant hands control back to
 * timer1 after setting timerTime and processStep.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;

namespace WindowsFormsApp1
{
    public partial class Form1 : Form
    {

        #region ----------------_> 제산 처리 <--------------

        /// <summary>
        /// Spreads a multi-line income proof over the grid: line one stays in ai_row and each
        /// further line gets its own inserted copy of the row directly below. Returns false only
        /// after an exception, and by then the form has already been closed, so callers should stop
        /// processing when they see false.
        /// </summary>
        private bool AnalysisIncome(int ai_row)
        {
            // A row with no proof gets an empty bdata and counts as success; no amount is
            // calculated and no account total is refreshed for it.
            if (dataGridView1.Rows[ai_row].Cells["budgetProof"].Value == null)
            {
                dataGridView1.Rows[ai_row].Cells["bdata"].Value = "";
                return true;
            }

            String ls_data = dataGridView1.Rows[ai_row].Cells["budgetProof"].Value.ToString();

            // 악필로 쓴 경우 다시 대입해 보자
            ls_data = ls_data.Replace("X", "*");
            ls_data = ls_data.Replace("x", "*");
            if (ls_data.Trim() != "")
            {
                try
                {
                    ArrayList aList = new ArrayList();
                    int o = 1;
                    int i = 0;
                    // Splits on CRLF only, so a lone LF leaves the text in one piece. For example
                    // "a\r\nb" finds CRLF at 1 and adds "a", then finds none from 3, so it takes
                    // the rest as "b"; at that point o (4) is not below Length - 1 (3) and the
                    // loop ends.
                    while (o > 0 && o < ls_data.Length - 1)
                    {
                        o = ls_data.IndexOf("\r\n", i);  // 줄바꿈 코드
                        if (o < 0)
                        {
                            o = ls_data.Length;  // \r, \n 없을 경우 대비
                        }
                        aList.Add(ls_data.Substring(i, o - i));
                        i = o + 2;   // 줄바꿈 코드 를 2개 대입한 공간만큼 계속 움직여라.
                    }

                    String ls_tmp = "";
                    int ii_insertRowCnt = 0;
                    for (int i2 = 0; i2 < aList.Count; i2++)
                    {
                        ls_tmp = aList[i2].ToString();
                        // The first line reuses ai_row itself. Because ii_insertRowCnt is
                        // incremented after every line, it is nonzero from the second line on,
                        // even when ai_row is 0.
                        if (ii_insertRowCnt == 0)
                        {
                            ii_insertRowCnt = ai_row;
                        }
                        else
                        {
                            // AddNewRow inserts below the row it is given, so passing
                            // ii_insertRowCnt - 1 puts the copy exactly at ii_insertRowCnt. The
                            // next statement writes into that new row, and later grid rows shift
                            // down by one.
                            AddNewRow(1, ii_insertRowCnt - 1);
                        }
                        // Anything from the first '=' onward is dropped, so "1000 x 12 = 12000"
                        // keeps only "1000 x 12 " and trimEndString then removes the trailing
                        // space. The stated result is never trusted; it is always recomputed.
                        o = ls_tmp.IndexOf("=");
                        if (o > -1)
                        {
                            ls_tmp = ls_tmp.Substring(0, o);
                        }
                        dataGridView1.Rows[ii_insertRowCnt].Cells["bdata"].Value = trimEndString(ls_tmp);
                        // Passing an empty string makes the calculator read this row's bdata and
                        // then refresh the account total for the row's scode.
                        CalculIncomeTotalInRow(ii_insertRowCnt, "");
                        ii_insertRowCnt++;
                    }
                }
                catch (Exception)
                {
                    // Any exception in splitting, row insertion or calculation ends up here. The
                    // form is closed before returning false.
                    MessageBox.Show("산출 기초 확인에 문제가 있습니다.\r\n\r\n고객 센터로 문의주십시오.");
                    this.Close();
                    return false;
                }
            }

            return true;
        }

        // scode (계정과목 변경, 년도별, type=0:budget(소득세)/type=1:복식부기(양도/증여세)
        private String checkScodeByYear(String as_code, int ai_nowYear, int ai_type)
        {
            // Converts an account code for years before 2017, choosing one of two tables by
            // ai_type. Codes a table does not list, and some that it does, come back as "-". From
            // 2017 on the code is returned unchanged.
            if (ai_nowYear < 2017)
            {
                // For example, year 2016 with type 0 turns "111" into "411" and "911" into "711",
                // while "112" and "611" give "-".
                if (ai_type == 0)
                {
                    if (as_code == "111")
                    {  //매출액
                        return "411";
                    }
                    else if (as_code == "112")
                    {  //매출원가
                        return "-";
                    }
                    else if (as_code == "211")
                    {  //매출원가
                        return "112";
                    }
                    else if (as_code == "221")
                    {  //매출액
                        return "111";
                    }
                    else if (as_code == "311")
                    {  //매출액
                        return "511";
                    }
                    else if (as_code == "321")
                    {  //매출액
                        return "512";
                    }
                    else if (as_code == "323")
                    {  //매출액
                        return "513";
                    }
                    else if (as_code == "331")
                    {  //매출액
                        return "521";
                    }
                    else if (as_code == "411")
                    {  //매출액
                        return "611";
                    }
                    else if (as_code == "421")
                    {  //매출액
                        return "612";
                    }
                    else if (as_code == "511")
                    {  //매출액
                        return "312";
                    }
                    else if (as_code == "611")
                    {  //매출액
                        return "-";
                    }
                    else if (as_code == "711")
                    {  //매출액
                        return "211";
                    }
                    else if (as_code == "811")
                    {  //매출액
                        return "311";
                    }
                    else if (as_code == "812")
                    {  //매출액
                        return "313";
                    }
                    else if (as_code == "911")
                    {  //매출액
                        return "711";
                    }
                    else if (as_code == "912")
                    {  //매출액
                        return "712";
                    }
                    else
                        return "-";
                }
                else
                {
                    // For example, year 2016 with type 1 turns "121" into "111" and "623" into
                    // "411", while "111", "212" and "511" give "-".
                    if (as_code == "111")
                    {
                        return "-";
                    }
                    else if (as_code == "112")
                    {  //매출원가
                        return "-";
                    }
                    else if (as_code == "121")
                    {
                        return "111";
                    }
                    else if (as_code == "122")
                    {
                        return "113";
                    }
                    else if (as_code == "131")
                    {
                        return "112";
                    }
                    else if (as_code == "141")
                    {
                        return "115";
                    }
                    else if (as_code == "142")
                    {
                        return "114";
                    }
                    else if (as_code == "211")
                    {
                        return "132";
                    }
                    else if (as_code == "212")
                    {
                        return "-";
                    }
                    else if (as_code == "213")
                    {
                        return "134";
                    }
                    else if (as_code == "214")
                    {
                        return "131";
                    }
                    else if (as_code == "215")
                    {
                        return "133";
                    }
                    else if (as_code == "216")
                    {
                        return "116";
                    }
                    else if (as_code == "217")
                    {
                        return "135";
                    }
                    else if (as_code == "221")
                    {
                        return "121";
                    }
                    else if (as_code == "222")
                    {
                        return "122";
                    }
                    else if (as_code == "223")
                    {
                        return "123";
                    }
                    else if (as_code == "311")
                    {
                        return "-";
                    }
                    else if (as_code == "312")
                    {
                        return "212";
                    }
                    else if (as_code == "313")
                    {
                        return "213";
                    }
                    else if (as_code == "314")
                    {
                        return "-";
                    }
                    else if (as_code == "315")
                    {
                        return "211";
                    }
                    else if (as_code == "411")
                    {
                        return "215";
                    }
                    else if (as_code == "421")
                    {
                        return "214";
                    }
                    else if (as_code == "511")
                    {
                        return "-";
                    }
                    else if (as_code == "611")
                    {
                        return "412";
                    }
                    else if (as_code == "612")
                    {
                        return "-";
                    }
                    else if (as_code == "621")
                    {
                        return "413";
                    }
                    else if (as_code == "622")
                    {
                        return "414";
                    }
                    else if (as_code == "623")
                    {
                        return "411";
                    }
                    else if (as_code == "711")
                    {
                        return "311";
                    }
                    else if (as_code == "712")
                    {
                        return "313";
                    }
                    else if (as_code == "721")
                    {
                        return "312";
                    }
                    else if (as_code == "811")
                    {
                        return "511";
                    }
                    else if (as_code == "911")
                    {
                        return "611";
                    }
                    else if (as_code == "1011")
                    {
                        return "711";
                    }
                    else
                        return "-";
                }
            }
            else if (ai_nowYear == 2010)
            {
                if (ai_type == 1)   // 복식부기의 경우 수정이 필요없다.
                    return as_code;

                if (as_code == "712")
                {
                    return "612";  // 중고차 매각시 처분손실
                }
                else if (as_code == "711")
                {
                    return "611";  // 중고차 수입금액
                }
                else if (as_code == "611")
                {
                    return "511";
                }
                else if (as_code == "612")
                {
                    return "512"; //소득세법에서 중고차 매각시 처분손실 이거 복식부기 코드처럼 쓰면 없는 코드라 계산 안됨
                }
                else if (as_code == "511")
                {
                    return "411";
                }
                else if (as_code == "512")
                {
                    return "413";
                }
                else if (as_code == "513")
                {
                    return "414";
                }
                else if (as_code == "521")
                {
                    return "421";
                }
                else if (as_code == "111")
                {
                    return "112";
                }
                else if (as_code == "411")
                {
                    return "111";
                }
                return as_code;//그외에는 동일
            }
            else
                return as_code;//그외에는 동일
        }

        // 지출계산 만들기
        private bool AnalysisOutput(int ai_row)
        {
            // Same splitting and row spreading as AnalysisIncome, but it inserts rows with type 2
            // and evaluates each line with the expense calculator. The false result again follows
            // closing the form.
            if (dataGridView1.Rows[ai_row].Cells["budgetProof"].Value == null)
            {
                dataGridView1.Rows[ai_row].Cells["bdata"].Value = "";
                return true;
            }

            String ls_data = dataGridView1.Rows[ai_row].Cells["budgetProof"].Value.ToString();

            // 악필로 쓴 경우 다시 대입해 보자
            ls_data = ls_data.Replace("X", "*");
            ls_data = ls_data.Replace("x", "*");
            if (ls_data.Trim() != "")
            {
                try
                {
                    ArrayList aList = new ArrayList();
                    int o = 1;
                    int i = 0;
                    // Same CRLF split as the income version: each piece before a CRLF becomes one
                    // entry, and the remainder after the last CRLF becomes the final entry.
                    while (o > 0 && o < ls_data.Length - 1)
                    {
                        o = ls_data.IndexOf("\r\n", i);  // 줄바꿈 코드
                        if (o < 0)
                        {
                            o = ls_data.Length;  // \r, \n 없을 경우 대비
                        }
                        aList.Add(ls_data.Substring(i, o - i));
                        i = o + 2;   // 줄바꿈 코드 를 2개 대입한 공간만큼 계속 움직여라.
                    }

                    String ls_tmp = "";
                    int ii_insertRowCnt = 0;
                    for (int i2 = 0; i2 < aList.Count; i2++)
                    {
                        ls_tmp = aList[i2].ToString();
                        if (ii_insertRowCnt == 0)
                        {
                            ii_insertRowCnt = ai_row;
                        }
                        else
                        {
                            // The copy lands at ii_insertRowCnt, and later rows shift down by one,
                            // exactly as in the income path.
                            AddNewRow(2, ii_insertRowCnt - 1);
                        }
                        // The text from '=' onward is discarded here too, so only the left-hand
                        // expression is evaluated.
                        o = ls_tmp.IndexOf("=");
                        if (o > -1)
                        {
                            ls_tmp = ls_tmp.Substring(0, o);
                        }
                        dataGridView1.Rows[ii_insertRowCnt].Cells["bdata"].Value = trimEndString(ls_tmp);
                        CalculOutputTotalInRow(ii_insertRowCnt, "");
                        ii_insertRowCnt++;
                    }
                }
                catch (Exception)
                {
                    // Any failure while splitting or calculating shows this message, closes the
                    // form and reports failure.
                    MessageBox.Show("산출 기초 확인에 문제가 있습니다.\r\n\r\n고객 센터 1500-0000 로 문의주십시오.");
                    this.Close();
                    return false;
                }
            }

            return true;
        }


        //지출계산
        private void CalculOutputTotalInRow(int ai_row, String as_data)
        {
            // Evaluates an expense expression into this row's totalmoney. When as_data is
            // non-empty, that text is evaluated instead of the row's bdata and the account roll-up
            // at the end is skipped. A negative row index does nothing.
            int rows = ai_row;

            if (rows < 0)
                return;

            String ls_data = "";
            as_data = as_data.Trim();
            if (as_data.Length > 0)
            {
                ls_data = as_data;
            }
            else
            {
                // This bdata is trimmed before parsing; the income version reads it untrimmed.
                ls_data = dataGridView1.Rows[ai_row].Cells["bdata"].Value.ToString().Trim();
            }
            // Normalises every multiply sign to lowercase x and the division sign to '/'. Because
            // of this, any lowercase x anywhere in the text, even inside a word, is taken as
            // multiplication.
            ls_data = ls_data.Replace("*", "x");
            ls_data = ls_data.Replace("X", "x");
            ls_data = ls_data.Replace("÷", "/");
            // A percent becomes a multiplication by 0.01, wrapped in non-numeric markers so that
            // number scanning stops around it. For example "1200 x 10%" becomes "1200 x 10 구분 x
            // 0.01 구분", which evaluates to 1200 × 10 × 0.01 = 120.
            ls_data = ls_data.Replace("퍼센트", " 구분 x 0.01 구분");
            ls_data = ls_data.Replace("%", " 구분 x 0.01 구분");
            double di_totalmoneyAll = 0;   //총합 테스트

            double di_totalmoney = 0;

            double di_plus = 0;
            // Text before the first ':' works as a label. The scan starts at the colon, so "rent:
            // 500,000 x 12" yields 6,000,000 and the label is ignored. Without a colon the scan
            // starts at position 0.
            int ii_start = ls_data.IndexOf(":");
            int ii_end = 0;
            Boolean checkFirst = true;
            String ls_tmp = "";
            Boolean multiplication = false;
            Boolean division = false;
            Boolean addition = false;
            Boolean subtraction = false;
            if (ii_start < 0)   // :이 없는 경우
            {
                ii_start = 0;
                ii_end = 0;
            }

            // Evaluates strictly left to right with no operator precedence: "2 + 3 x 4" gives (2 +
            // 3) × 4 = 20, not 14. The loop stops on a break: no leading number, no further
            // operator, a missing operand or an exception.
            while (ii_end > -1)
            {
                try
                {
                    if (checkFirst)
                    {
                        // Only the first operand may carry a minus sign. GetOnlyNumbersFromText
                        // strips the colon, spaces and commas, so ":1,000x12" yields "1000". With
                        // no leading number the total stays 0.
                        ls_tmp = GetOnlyNumbersFromText(true, ls_data.Substring(ii_start));
                        if (ls_tmp == "")
                        {
                            break;
                        }
                        di_totalmoney = Convert.ToDouble(ls_tmp);
                        di_plus = di_totalmoney;
                        checkFirst = false;
                    }
                    else // checkFirst = false, 사칙연산 종류 확인
                    {
                        multiplication = false;
                        division = false;
                        addition = false;
                        subtraction = false;

                        // Looks for each of the four operators after ii_start and keeps whichever
                        // is nearest. The flags are reset each time so only that one operator is
                        // active. An operator 10000 or more characters away counts as not found.
                        const int cii_maxLimit = 10000;
                        int ii_min = cii_maxLimit;
                        int ii_find = -1;
                        ii_find = ls_data.IndexOf("x", ii_start + 1);
                        if (ii_find > -1 && ii_find - ii_start < ii_min)
                        {
                            multiplication = false;
                            division = false;
                            addition = false;
                            subtraction = false;
                            multiplication = true;
                            ii_end = ii_find;
                            ii_min = ii_end - ii_start;
                        }

                        ii_find = ls_data.IndexOf("/", ii_start + 1);
                        if (ii_find > -1 && ii_find - ii_start < ii_min)
                        {
                            multiplication = false;
                            division = false;
                            addition = false;
                            subtraction = false;
                            division = true;
                            ii_end = ii_find;
                            ii_min = ii_end - ii_start;
                        }

                        ii_find = ls_data.IndexOf("+", ii_start + 1);
                        if (ii_find > -1 && ii_find - ii_start < ii_min)
                        {
                            multiplication = false;
                            division = false;
                            addition = false;
                            subtraction = false;
                            addition = true;
                            ii_end = ii_find;
                            ii_min = ii_end - ii_start;
                        }

                        ii_find = ls_data.IndexOf("-", ii_start + 1);
                        if (ii_find > -1 && ii_find - ii_start < ii_min)
                        {
                            multiplication = false;
                            division = false;
                            addition = false;
                            subtraction = false;
                            subtraction = true;
                            ii_end = ii_find;
                            ii_min = ii_end - ii_start;
                        }

                        // ii_min still at its limit means no operator remains, so the running
                        // total is final.
                        if (ii_min == cii_maxLimit)
                        {
                            break;
                        }

                        // Moves past the chosen operator. Operands after an operator never keep a
                        // leading minus, so "5 x -2" reads 2 as the operand.
                        ii_start = ii_end + 1;
                        ls_tmp = GetOnlyNumbersFromText(false, ls_data.Substring(ii_start));

                        if (ls_tmp == "")  // ls_tmp에 숫자가 없네
                        {
                            // An operator with no digits after it wipes the whole result to 0. For
                            // example "1000 x abc" stores 0, not 1000.
                            di_totalmoney = 0;
                            break;
                        }
                        di_plus = Convert.ToDouble(ls_tmp);
                        if (multiplication == true)
                        {
                            di_totalmoney *= di_plus;
                        }
                        else if (division == true)
                        {
                            // Dividing a zero total is skipped. Dividing by 0 leaves the double at
                            // infinity, which later makes the Int64 conversion throw and shows the
                            // COT-1 message.
                            if (di_totalmoney != 0)
                                di_totalmoney /= di_plus;
                        }
                        else if (addition == true)
                        {
                            // Addition is applied only to a non-zero total, so "0 x 5 + 300" stays
                            // 0 rather than becoming 300.
                            if (di_totalmoney != 0)//적립률효과처럼 차이가 있어 빼고 계산식에 *0이 섞여들어가 그부분 계산 에러나는 것 수정
                            {
                                di_totalmoney += di_plus;
                            }
                        }
                        else if (subtraction == true)
                        {
                            // Subtraction is applied only while the total is positive. So "3 - 5"
                            // gives -2, but "0 - 5" stays 0, and a negative total is never reduced
                            // further.
                            if (di_totalmoney > 0)
                            {
                                di_totalmoney -= di_plus;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A parse failure, for example from an operand like "1.2.3", ends the
                    // evaluation and keeps whatever total had been built up to that point.
                    break;
                }
            }

            try
            {
                // Floors before converting, so 12.7 is stored as 12 and -3.2 as -4. An infinite or
                // out-of-range value throws here and shows the COT-1 message instead.
                dataGridView1.Rows[rows].Cells["totalmoney"].Value = Convert.ToInt64(Math.Floor(di_totalmoney));

            }
            catch (Exception)
            {
                MessageBox.Show("고객 센터로 문의주십시오. COT-1");
                return;
            }

            di_totalmoneyAll = di_totalmoneyAll + di_totalmoney;
            // 코드 합기 입력
            if (as_data.Trim() == "")
            {
                // The roll-up runs only when the row's own bdata was evaluated. It expects scode
                // to be filled, because ToString is called on the cell value.
                SumSCodeOutput(dataGridView1.Rows[rows].Cells["scode"].Value.ToString().Trim());
            }
        }

        //소득세
        private void CalculIncomeTotalInRow(int ai_row, String as_data)
        {
            // Income twin of CalculOutputTotalInRow. It uses the same left-to-right evaluation,
            // zero guards and flooring, but finishes with SumSCodeIncome and reports CIT-1 when
            // the conversion fails.
            int rows = ai_row;

            if (rows < 0)
                return;

            String ls_data = "";
            as_data = as_data.Trim();
            if (as_data.Length > 0)
            {
                ls_data = as_data;
            }
            else
            {
                // This bdata is not trimmed here, unlike the expense path. Spaces are removed
                // during number scanning anyway.
                ls_data = dataGridView1.Rows[ai_row].Cells["bdata"].Value.ToString();
            }
            ls_data = ls_data.Replace("*", "x");
            ls_data = ls_data.Replace("X", "x");
            ls_data = ls_data.Replace("÷", "/");
            ls_data = ls_data.Replace("퍼센트", " 구분 x 0.01 구분");
            ls_data = ls_data.Replace("%", " 구분 x 0.01 구분");

            double di_totalmoneyAll = 0;   //총합 테스트

            double di_totalmoney = 0;
            double di_plus = 0;
            int ii_start = ls_data.IndexOf(":");
            int ii_end = 0;
            Boolean checkFirst = true;
            String ls_tmp = "";
            Boolean multiplication = false;
            Boolean division = false;
            Boolean addition = false;
            Boolean subtraction = false;

            if (ii_start < 0)   // :이 없는 경우
            {
                ii_start = 0;
                ii_end = 0;
            }

            // Runs the same left-to-right evaluation as the expense calculator: the first operand
            // may be negative, the nearest operator is applied next, and the loop stops when no
            // operator or no operand remains.
            while (ii_end > -1)
            {
                try
                {
                    if (checkFirst)
                    {
                        ls_tmp = GetOnlyNumbersFromText(true, ls_data.Substring(ii_start));
                        if (ls_tmp == "")
                        {
                            break;
                        }
                        di_totalmoney = Convert.ToDouble(ls_tmp);
                        di_plus = di_totalmoney;
                        checkFirst = false;
                    }
                    else // checkFirst = false, 사칙연산 종류 확인
                    {
                        multiplication = false;
                        division = false;
                        addition = false;
                        subtraction = false;

                        const int cii_maxLimit = 10000;
                        int ii_min = cii_maxLimit;
                        int ii_find = -1;
                        // The search order decides nothing, because each operator character sits
                        // at a different position and only the nearest one wins.
                        ii_find = ls_data.IndexOf("x", ii_start + 1);
                        if (ii_find > -1 && ii_find - ii_start < ii_min)
                        {
                            multiplication = false;
                            division = false;
                            addition = false;
                            subtraction = false;
                            multiplication = true;
                            ii_end = ii_find;
                            ii_min = ii_end - ii_start;
                        }

                        ii_find = ls_data.IndexOf("/", ii_start + 1);
                        if (ii_find > -1 && ii_find - ii_start < ii_min)
                        {
                            multiplication = false;
                            division = false;
                            addition = false;
                            subtraction = false;
                            division = true;
                            ii_end = ii_find;
                            ii_min = ii_end - ii_start;
                        }

                        ii_find = ls_data.IndexOf("+", ii_start + 1);
                        if (ii_find > -1 && ii_find - ii_start < ii_min)
                        {
                            multiplication = false;
                            division = false;
                            addition = false;
                            subtraction = false;
                            addition = true;
                            ii_end = ii_find;
                            ii_min = ii_end - ii_start;
                        }

                        ii_find = ls_data.IndexOf("-", ii_start + 1);
                        if (ii_find > -1 && ii_find - ii_start < ii_min)
                        {
                            multiplication = false;
                            division = false;
                            addition = false;
                            subtraction = false;
                            subtraction = true;
                            ii_end = ii_find;
                            ii_min = ii_end - ii_start;
                        }

                        if (ii_min == cii_maxLimit)
                        {
                            break;
                        }

                        ii_start = ii_end + 1;
                        ls_tmp = GetOnlyNumbersFromText(false, ls_data.Substring(ii_start));

                        if (ls_tmp == "")  // ls_tmp에 숫자가 없네
                        {
                            // A missing operand after an operator resets the row's amount to 0,
                            // the same as in the expense path.
                            di_totalmoney = 0;
                            break;
                        }

                        di_plus = Convert.ToDouble(ls_tmp);
                        if (multiplication == true)
                        {
                            di_totalmoney *= di_plus;
                        }
                        else if (division == true)
                        {
                            if (di_totalmoney != 0)
                                di_totalmoney /= di_plus;
                        }
                        else if (addition == true)
                        {
                            // Adding to a zero total is skipped, so any expression that has
                            // reached 0 stays at 0 for the rest of the line.
                            if (di_totalmoney != 0)//적립률효과처럼 차이가 있어 빼고 계산식에 *0이 섞여들어가 그부분 계산 에러나는 것 수정
                            {
                                di_totalmoney += di_plus;
                            }
                        }
                        else if (subtraction == true)
                        {
                            if (di_totalmoney > 0)
                            {
                                di_totalmoney -= di_plus;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    break;
                }
            }

            try
            {
                // The floored result is stored as Int64. An infinite result from dividing by 0
                // fails here and shows the CIT-1 message.
                dataGridView1.Rows[rows].Cells["totalmoney"].Value = Convert.ToInt64(Math.Floor(di_totalmoney));
            }
            catch (Exception)
            {
                MessageBox.Show("고객 센터로 문의주십시오. CIT-1");
                return;
            }

            di_totalmoneyAll = di_totalmoneyAll + di_totalmoney;
            // 코드 합기 입력
            if (as_data.Trim() == "")
            {
                // Refreshes the budget roll-up for this row's account code, but only when the
                // row's own bdata was evaluated.
                SumSCodeIncome(dataGridView1.Rows[rows].Cells["scode"].Value.ToString().Trim());
            }
        }

        /// <summary>
        /// Totals totalmoney over every row whose scode equals as_code and writes the sum into the
        /// first matching row's budget cell. All other matching rows get 0, so summing the budget
        /// column counts each account once.
        /// </summary>
        private void SumSCodeIncome(String as_code)  // 복식부기 코드 조견표 및 계산 세부항목
        {
            // 코드 합기 입력

            double sumGetCode = 0;   //같은 코드를 합하기 위해 추가 as_code ~ end 까지
            String accggCalcText = "";
            // Stops before the last grid row, so that row never adds to or receives a total.
            // SumSCodeOutput scans every row.
            for (int i4 = 0; i4 < dataGridView1.Rows.Count - 1; i4++)
            {
                if (dataGridView1.Rows[i4].Cells["scode"].Value != null && dataGridView1.Rows[i4].Cells["scode"].Value.ToString() == as_code)
                {
                    // Every matching row must hold a numeric totalmoney, because double.Parse
                    // throws on anything else.
                    sumGetCode = sumGetCode + double.Parse(dataGridView1.Rows[i4].Cells["totalmoney"].Value.ToString());
                    accggCalcText += dataGridView1.Rows[i4].Cells["bdata"].Value.ToString();
                }
            }

            accggCalcText = accggCalcText.Replace(" ", "");

            // 금액입력
            Boolean firstGetCode2 = false;
            for (int i5 = 0; i5 < dataGridView1.Rows.Count - 1; i5++)
            {
                if (dataGridView1.Rows[i5].Cells["scode"].Value != null && dataGridView1.Rows[i5].Cells["scode"].Value.ToString() == as_code)
                {
                    if (firstGetCode2)
                    {
                        // Later rows with the same code get 0 so that the account's total is not
                        // shown more than once.
                        dataGridView1.Rows[i5].Cells["budget"].Value = 0;
                    }
                    else
                    {
                        if (ii_budgetBase == 1000)
                        {
                            // With a base of 1000, the sum is cast to int and then divided as
                            // integers, so 12,345,678 becomes 12345 and the remainder is dropped.
                            dataGridView1.Rows[i5].Cells["budget"].Value = (int)sumGetCode / 1000;
                        }
                        else
                        {
                            dataGridView1.Rows[i5].Cells["budget"].Value = sumGetCode;
                        }
                        firstGetCode2 = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same roll-up as SumSCodeIncome, except that it scans every grid row, including the last
        /// one.
        /// </summary>
        private void SumSCodeOutput(String as_code)
        {
            // 코드 합기 입력

            double sumGetCode = 0;   //같은 코드를 합하기 위해 추가 as_code ~ end 까지
            String accggCalcText = "";
            for (int i4 = 0; i4 < dataGridView1.Rows.Count; i4++)
            {
                if (dataGridView1.Rows[i4].Cells["scode"].Value != null && dataGridView1.Rows[i4].Cells["scode"].Value.ToString() == as_code)
                {
                    // Rows that share as_code must have a parsable totalmoney; the sum is a double
                    // until it is written.
                    sumGetCode = sumGetCode + double.Parse(dataGridView1.Rows[i4].Cells["totalmoney"].Value.ToString());
                    accggCalcText += dataGridView1.Rows[i4].Cells["bdata"].Value.ToString();
                }
            }

            accggCalcText = accggCalcText.Replace(" ", "");

            // 금액입력
            Boolean firstGetCode2 = false;
            for (int i5 = 0; i5 < dataGridView1.Rows.Count; i5++)
            {
                if (dataGridView1.Rows[i5].Cells["scode"].Value != null && dataGridView1.Rows[i5].Cells["scode"].Value.ToString() == as_code)
                {
                    if (firstGetCode2)
                    {
                        // Only the first matching row shows the account total; the rest are forced
                        // to 0.
                        dataGridView1.Rows[i5].Cells["budget"].Value = 0;
                    }
                    else
                    {
                        if (ii_budgetBase == 1000)
                        {
                            // Thousand units use truncating integer division, for example 9,999
                            // becomes 9.
                            dataGridView1.Rows[i5].Cells["budget"].Value = (int)sumGetCode / 1000;
                        }
                        else
                        {
                            dataGridView1.Rows[i5].Cells["budget"].Value = sumGetCode;
                        }
                        firstGetCode2 = true;
                    }
                }
            }
        }

        // 앞부분의 숫자와 부호만 추출
        private String GetOnlyNumbersFromText(Boolean includeMinus, String as_data)
        {
            // Returns the leading run of digits and dots, plus minus signs when includeMinus is
            // set, from the text after spaces, commas and colons have been removed everywhere. For
            // example "1,234.5 x 2" becomes "1234.5x2" and yields "1234.5". Text that starts with
            // any other character yields "".
            String ls_returnData = "";
            as_data = as_data.Replace(" ", "");   // 계속 공백으로 안되고 숫자가 여러번 들어가는 오류 발생
            as_data = as_data.Replace(",", "");   // 입력 오류로 숫자에 구분문자가 끼어드는 현상 방지
            as_data = as_data.Replace(":", "");
            // Scanning stops at the first character outside the allowed set, so "1000원" gives
            // "1000". Minus signs are kept anywhere inside the run, not only at its start.
            for (int i = 0; i < as_data.Length; i++)
            {
                if (includeMinus && as_data[i] == '-')
                {
                    ls_returnData += as_data[i].ToString();
                }
                else if (as_data[i] == '.' || (as_data[i] >= '0' && as_data[i] <= '9'))
                {
                    ls_returnData += as_data[i].ToString();
                }
                else
                {
                    break;
                }
            }
            return ls_returnData;
        }

        private void AddNewRow(int ai_type, int ai_row)
        {
            // Inserts a copy of row ai_row just below it in the bound DataTable and clears bdata
            // in the copy. This requires DataSource to be a DataTable and grid row indexes to
            // match table row indexes.
            int rows = ai_row + 1;
            DataTable dt = (DataTable)dataGridView1.DataSource;
            DataRow drSave = dt.NewRow();
            DataRow dr = dt.Rows[ai_row];
            // Copying every field keeps the new row's scode equal to the original's, which is what
            // lets the SumSCode methods group the split lines under one account.
            drSave.ItemArray = dr.ItemArray.Clone() as object[];
            dt.Rows.InsertAt(drSave, rows);
            // The DataTable is reassigned as DataSource after the insert, so the grid row at index
            // rows exists before bdata is cleared.
            dataGridView1.DataSource = dt;
            dataGridView1.Rows[rows].Cells["bdata"].Value = "";
        }

        //문자열변수 오른쪽 공백 제거
        private String trimEndString(String textValue)
        {
            // Removes trailing spaces only; tabs and other whitespace stay. A string that does not
            // end in a space is returned as it is.
            int ii_end = textValue.Length;  // 문자열 길이
            if (ii_end < 1)
            {  // 오른쪽 기준 문자열 길이가 1 보다 작을 경우
                return textValue;
            }

            String ls_char = textValue.Substring(ii_end - 1);
            int ii_find = -1;

            if (ls_char == " ")
            {  // 문자열 마지막 문자가 공백 문자일 경우
                // Records each position where a space follows a non-space. ls_char starts as the
                // last character, which is a space, so a space at index 0 is never recorded. The
                // last recorded position is where the trailing run of spaces begins.
                for (int i = 0; i < ii_end; i++)
                {
                    if (textValue.Substring(i, 1) == " " && ls_char != " ")
                    {
                        ii_find = i;
                    }
                    ls_char = textValue.Substring(i, 1);
                }
                // For example "a b  " records 1 and then 3 and returns "a b". A string made only
                // of spaces records nothing and returns "".
                return ii_find < 0 ? "" : textValue.Substring(0, ii_find);
            }
            return textValue;
        }
        #endregion

        #region -----------------> 시작 금액 산출 <--------------

        // 시작 금액 산출
        public Int64 getStartMoney(int ai_year)   // 12월 결산의 전기이월(1월 1일) 금액 확인
        {
            // Works out the carry-forward balance from noteData rows dated up to a cutoff, using
            // four signed SUM queries on one connection. The connection is opened if closed and
            // closed at the end.
            String ls_query = "";


            Int64 mny = 0;

            if (oleDbConnection1.State == ConnectionState.Closed)
                oleDbConnection1.Open();

            String as_year_month;

            // Sets the cutoff. Up to 2015 it is the previous year followed by "99" (2015 gives
            // 201499). Later years use the given year followed by "02" (2020 gives 202002). The
            // cutoff is compared with noteDateYear + noteDateMonth.
            int i_year_last = ai_year - 1;

            // 이월시한 설정
            if (ai_year <= 2015)
                as_year_month = i_year_last.ToString() + "99";
            else
                as_year_month = ai_year.ToString() + "02";

            mny = 0;

            // Doubling ']' keeps userTableID inside the bracketed table name. Only the table name
            // is built by concatenation; the values go in as parameters.
            String ls_table = (userTableID ?? "").Replace("]", "]]");
            String ls_noteid = userID ?? "";

            // Type 1 rows with minus 'N' add to the balance.
            ls_query = " select ";
            ls_query += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            ls_query += "\tfrom ";
            ls_query += "\t\t[noteData" + ls_table + "] ";
            ls_query += "\twhere ";
            ls_query += "\t\tnoteDateYear + noteDateMonth <= ? ";
            ls_query += "\t\tand dataType = '1' ";
            ls_query += "\t\tand minus = 'N' ";
            ls_query += "\t\tand noteid = ?";

            oleDbCommand1 = new OleDbCommand(ls_query, oleDbConnection1);
            // OleDb binds '?' placeholders by position, so the year-month value must be added
            // before noteid to match the order in the query text.
            oleDbCommand1.Parameters.AddWithValue("@yearMonth", as_year_month);
            oleDbCommand1.Parameters.AddWithValue("@noteid", ls_noteid);

            try
            {
                // SUM returns DBNull when no row matches. Convert.ToInt64 then throws
                // InvalidCastException, which is caught, so that query simply adds nothing.
                mny = mny + Convert.ToInt64(oleDbCommand1.ExecuteScalar());
            }
            catch (InvalidCastException e)
            {
                String errorLog = e.Message;
            }

            oleDbCommand1.Dispose();


            // Type 1 rows with minus 'Y' reduce the balance.
            ls_query = " select ";
            ls_query += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            ls_query += "\tfrom ";
            ls_query += "\t\t[noteData" + ls_table + "] ";
            ls_query += "\twhere ";
            ls_query += "\t\tnoteDateYear + noteDateMonth <= ? ";
            ls_query += "\t\tand dataType = '1' ";
            ls_query += "\t\tand minus = 'Y' ";
            ls_query += "\t\tand noteid = ?";


            oleDbCommand1 = new OleDbCommand(ls_query, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@yearMonth", as_year_month);
            oleDbCommand1.Parameters.AddWithValue("@noteid", ls_noteid);

            try
            {
                // A DBNull sum again throws InvalidCastException and is skipped, leaving mny
                // unchanged.
                mny = mny - Convert.ToInt64(oleDbCommand1.ExecuteScalar());
            }
            catch (InvalidCastException e)
            {
                String errorLog = e.Message;
            }

            oleDbCommand1.Dispose();


            // Type 2 rows with minus 'N' reduce the balance.
            ls_query = " select ";
            ls_query += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            ls_query += "\tfrom ";
            ls_query += "\t\t[noteData" + ls_table + "] ";
            ls_query += "\twhere ";
            ls_query += "\t\tnoteDateYear + noteDateMonth <= ? ";
            ls_query += "\t\tand dataType = '2' ";
            ls_query += "\t\tand minus = 'N' ";
            ls_query += "\t\tand noteid = ?";


            oleDbCommand1 = new OleDbCommand(ls_query, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@yearMonth", as_year_month);
            oleDbCommand1.Parameters.AddWithValue("@noteid", ls_noteid);

            try
            {
                mny = mny - Convert.ToInt64(oleDbCommand1.ExecuteScalar());
            }
            catch (InvalidCastException e)
            {
                String errorLog = e.Message;
            }

            oleDbCommand1.Dispose();


            // Type 2 rows with minus 'Y' add to it. The result is type1(N) − type1(Y) − type2(N) +
            // type2(Y).
            ls_query = " select ";
            ls_query += "\t\tsum (Convert(BIGINT, noteMoney)) ";
            ls_query += "\tfrom ";
            ls_query += "\t\t[noteData" + ls_table + "] ";
            ls_query += "\twhere ";
            ls_query += "\t\tnoteDateYear + noteDateMonth <= ? ";
            ls_query += "\t\tand dataType = '2' ";
            ls_query += "\t\tand minus = 'Y' ";
            ls_query += "\t\tand noteid = ?";


            oleDbCommand1 = new OleDbCommand(ls_query, oleDbConnection1);
            oleDbCommand1.Parameters.AddWithValue("@yearMonth", as_year_month);
            oleDbCommand1.Parameters.AddWithValue("@noteid", ls_noteid);

            try
            {
                mny = mny + Convert.ToInt64(oleDbCommand1.ExecuteScalar());
            }
            catch (InvalidCastException e)
            {
                String errorLog = e.Message;
            }

            oleDbCommand1.Dispose();

            // The connection is closed only on this path; an exception other than
            // InvalidCastException leaves this method before this line.
            oleDbConnection1.Close();


            // 작년 이월금액
            return Convert.ToInt64(mny);
        }
        #endregion -----------------> 시작 금액 산출 <-------

        #region -----------------> 계정 세부 코드 처리 <-------

        private String removeSDCodeText(String as_data)
        {
            return as_data;
        }

        // 세부계정 명칭 줄이기
        private String replaceLongSCodeTextToShort(String as_data)
        {
            // Only names containing '-' are shortened; anything else comes back unchanged.
            if (as_data.IndexOf("-") > -1)
            {
                // The longer phrase must be replaced first. Otherwise "기타필요경비지출" would match the
                // shorter phrase and become "기타필요지출".
                as_data = as_data.Replace("기타필요경비지출", "기타필요");
                as_data = as_data.Replace("기타필요경비", "기타필요");
                return as_data;
            }
            return as_data;
        }

        private String getSDCodeText(String as_code)
        {
            return "";
        }

        #endregion -----------------> 계정 세부 코드 처리 <-------

        #region -----------------> 전자신고(홈텍스) 웹뷰 <-------


        private void webView21_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // During the login-only flow it just records that WebView2 is ready and skips the
            // popup and dialog handlers below.
            if (justLogin == true)
            {
                isWebView2Loaded = true;
                return;
            }  // 로그인 과정 중 넘김 위해 사용

            // Subscribes once per completed initialization, so completing initialization again
            // would add the handlers a second time.
            webView21.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
            webView21.CoreWebView2.ScriptDialogOpening += CoreWebView2_ScriptDialogOpening;
        }

        private void CoreWebView2_ScriptDialogOpening(object sender, CoreWebView2ScriptDialogOpeningEventArgs e)
        {
            // Only writes a line to the console; the event arguments are left untouched.
            System.Console.WriteLine("다이얼로그 오픈됨");
        }

        private async void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Takes a deferral and marks the event handled, then points NewWindow at this same
            // CoreWebView2. Pages that try to open a popup therefore navigate inside webView21
            // instead of opening a separate window.
            CoreWebView2Deferral d = e.GetDeferral();
            e.Handled = true;

            webView21.CoreWebView2.Settings.AreDefaultContextMenusEnabled = true;
            if (d != null)
            {
                // The deferral must be completed, or the new-window request stays pending.
                e.NewWindow = webView21.CoreWebView2;
                d.Complete();
            }
        }

        private async void InputPasswordAndClickLogin()
        {
            // Selects a certificate whose listed name contains certID, types certPW into the
            // password field and clicks confirm, all on the top-level page. Being async void, it
            // returns to its caller at the first await and the caller cannot wait for it.
            bool checkCertName = false;
            AddLog("InputPasswordAndClickLogin-1");
            labelStatus.Text = "인증서 로딩";
            labelStatus.Refresh();
            // 최대 999개의 인증서 내역을 검색해 본다.
            int i = 1;
            // Probes list entries 1, 2, 3 and so on by id, stopping at the first missing entry or
            // after 999 entries.
            while (i < 1000)
            {
                HtmlElement selectCertName = await devToolsContext.QuerySelectorAsync("#us-list-data-element" + i.ToString() + "-3");
                if (selectCertName == null)
                {
                    break;
                }
                // Every matching entry is clicked, each followed by a 2-second wait, and the scan
                // goes on afterwards. An empty certID matches every entry, because IndexOf of ""
                // is 0.
                if ((await selectCertName.GetInnerHtmlAsync()).IndexOf(certID.Trim()) > -1)
                {
                    await selectCertName.ClickAsync();
                    checkCertName = true;
                    await Task.Delay(2000);
                }
                i++;
            }

            AddLog("InputPasswordAndClickLogin-2");

            // With no match it only shows a message and returns, so nothing continues the login.
            if (checkCertName == false)
            {
                MessageBox.Show("[" + certID.Trim() + "] 가 포함된 공인인증서명을 찾을 수 없습니다.");
                return;
            }
            labelStatus.Text = "인증서 선택";
            labelStatus.Refresh();
            AddLog("InputPasswordAndClickLogin-3");

            HtmlElement passwordInput = await devToolsContext.QuerySelectorAsync("#us-pw-text");
            AddLog("InputPasswordAndClickLogin-4");

            // Focusing and clicking the field comes first because Keyboard.TypeAsync sends keys to
            // whatever has focus.
            await passwordInput.FocusAsync();
            await passwordInput.ClickAsync();
            await Task.Delay(500);
            await devToolsContext.Keyboard.TypeAsync(certPW);
            AddLog("InputPasswordAndClickLogin-5");


            labelStatus.Text = "인증서 로그인";
            labelStatus.Refresh();
            // Waits until the confirm button exists; its markup is logged before the click.
            HtmlElement loginButton = await devToolsContext.WaitForSelectorAsync("#us-confirm-btn");
            AddLog("InputPasswordAndClickLogin-6");

            string ls_html = await loginButton.GetOuterHtmlAsync();
            AddLog(ls_html);
            AddLog("로그인");
            await loginButton.ClickAsync();
            AddLog("InputPasswordAndClickLogin-7");
        }

        private async void InputPasswordAndClickLoginWithIFrame(String frameName)
        {
            // Iframe version of the certificate login. It looks up the frame by name, searches and
            // types inside it, and after the confirm click restarts timer1 with processStep 3.
            bool checkCertName = false;
            AddLog("InputPasswordAndClickLogin-1");
            labelStatus.Text = "인증서 로딩";
            labelStatus.Refresh();

            WebView2.DevTools.Dom.Frame iframe = null;

            // Takes the first frame whose Name equals frameName.
            foreach (var frame in devToolsContext.Frames)
            {
                if (frame.Name == frameName)
                {
                    iframe = frame;
                    break;
                }
            }

            // If the frame is not there yet, it waits briefly and restarts timer1 so that a later
            // tick calls this method again.
            if (iframe == null)
            {
                await Task.Delay(500);
                timer1.Start();  // 다음 타이머에서 다시 시도
                return;
            }

            labelStatus.Text = "인증서 검색";
            labelStatus.Refresh();

            // 최대 999개의 인증서 내역을 검색해 본다.
            int i = 1;
            // Probes the frame's list entries by id, up to 999, and clicks every entry whose text
            // contains certID, pausing 2 seconds after each click.
            while (i < 1000)
            {
                HtmlElement selectCertName = await iframe.QuerySelectorAsync("#us-list-data-element" + i.ToString() + "-3");
                if (selectCertName == null)
                {
                    break;
                }
                if ((await selectCertName.GetInnerHtmlAsync()).IndexOf(certID.Trim()) > -1)
                {
                    await selectCertName.ClickAsync();
                    checkCertName = true;

                    await Task.Delay(2000);
                }

                i++;
            }

            AddLog("InputPasswordAndClickLogin-2");

            // When nothing matches, it returns without restarting timer1, so the timer-driven
            // sequence stops here.
            if (checkCertName == false)
            {
                MessageBox.Show("[" + certID.Trim() + "] 가 포함된 공인인증서명을 찾을 수 없습니다.");
                return;
            }

            labelStatus.Text = "인증서 선택(A)";
            labelStatus.Refresh();

            AddLog("InputPasswordAndClickLogin-3");

            HtmlElement passwordInput = await iframe.QuerySelectorAsync("#us-pw-text");


            labelStatus.Text = "인증서 선택(B)";
            labelStatus.Refresh();

            AddLog("InputPasswordAndClickLogin-4");

            // The field is inside the iframe, but typing goes through the page-level keyboard, so
            // focusing and clicking the field first is what routes the password into it.
            await passwordInput.FocusAsync();

            labelStatus.Text = "인증서 선택(C)";
            labelStatus.Refresh();

            await passwordInput.ClickAsync();


            labelStatus.Text = "인증서 선택(D)";
            labelStatus.Refresh();

            await devToolsContext.Keyboard.TypeAsync(certPW);


            labelStatus.Text = "인증서 선택(E)";
            labelStatus.Refresh();

            labelStatus.Text = "인증서 로그인";
            labelStatus.Refresh();

            // Waits inside the frame until the confirm button appears, then clicks it.
            HtmlElement loginButton = await iframe.WaitForSelectorAsync("#us-confirm-btn");
            await loginButton.ClickAsync();

            AddLog("InputPasswordAndClickLogin-7");


            labelStatus.Text = "인증서 로그인 중";
            labelStatus.Refresh();
            await Task.Delay(2000);
            // timerTime and processStep are reset before Start so that the next tick sees the
            // post-login step with a fresh counter.
            timerTime = 0;
            processStep = 3;
            timer1.Start();  //timer1의 Tick 에서 로그인 이후 작업 진행
        }

        //2023년 귀속 연결계정 코드 조정
        private String adjustAccggCode(int year, String scode)
        {
            // Remaps a few linked account codes, only for year 2023 and only for codes that
            // contain '-'. Every other input comes back unchanged.
            if (year != 2023)
                return scode;
            if (scode.IndexOf("-") < 0) return scode;
            // The mapping is applied once, not chained: "221-141" becomes "221-121" and is not
            // changed again into "221-112".
            if (scode == "221-121")
            {
                return "221-112";
            }
            else if (scode == "221-131")
            {
                return "221-113";
            }
            else if (scode == "221-141")
            {
                return "221-121";
            }
            else if (scode == "221-151")
            {
                return "221-131";
            }
            else if (scode == "221-161")
            {
                return "221-141";
            }
            return scode;
        }
        #endregion
    }
}
