/*
 * Links the voucher rows in dataGridView1 to bank transactions held in eight parallel lists
 * (bankIDX, bankROW, bankDATE, bankGB, bankIO, bankMONEY, bankSYNC_DONE, bankTRANS_REMAIN) by date
 * and amount. When bank data exists, setBankIDX first marks each data row "D" and clears its link
 * columns. It then runs a chain of matching passes: lone rows, whole groups, same-date running
 * outflow totals, same-date net totals, and several passes that merge, move and split fee rows so
 * a same-date total meets a bank amount. A match writes the bank entry's index, row and io into
 * total_1, total_2 and bank_io, normally sets row_status to "N", and removes that entry from all
 * eight lists at one position, so the lists stay aligned and the entry cannot match twice. The
 * method ends by writing per-link totals to print_page, copying bank gb and money onto linked
 * rows, setting sendBankWithSomeDirect when a row stays "D", and recoding bank_gb as "I" or "O".
 */
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace reportToGovs
    {
	public partial class Form1 : Form
	{
		/// <summary>
		/// Changes both the grid and the form's bank lists: rows gain link values and may be
		/// merged, split, inserted or removed, and bank entries are dropped as they are consumed.
		/// Every loop stops before index RowCount - 1, so the grid's last row is never read, and
		/// the bound is read again wherever rows may have been added or removed.
		/// </summary>
		private void setBankIDX()
		{
			//dataGridView1 : 결과 전표리스트
			int dataGridView1_lastrowindex = dataGridView1.RowCount - 1;

			//bank* : 웹뷰에서 조회한은행자료
			if (bankDataCount == 0) //전송된은행자료 없으면 
			{
				// With no bank data the method only marks rows from index 1 up to the one before
				// the grid's last row as "D" and returns; row 0 and the link columns keep their
				// values, and sendBankWithSomeDirect is not set.
				for (int i = 1; i < dataGridView1_lastrowindex; i++)
				{
					dataGridView1.Rows[i].Cells["row_status"].Value = "D"; //기초전표 -> 삭제대상
				}
				return;
			}

			double string_sum = 0;
			double GroupIndex = 0;

			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				// Resets the link columns so each row starts unlinked: later passes read total_1
				// of 0 as "not matched yet" (they test total_1 > 0 or <= 0), and print_page 0 lets
				// the group-sum loop below tell summed groups from unsummed ones.
				dataGridView1.Rows[i].Cells["total_1"].Value = 0;
				dataGridView1.Rows[i].Cells["total_2"].Value = 0;
				dataGridView1.Rows[i].Cells["print_page"].Value = 0;
				// Each row starts as "D"; only a match sets "N", so rows still "D" at the end are
				// what the flag logic near the bottom treats as unmatched.
				dataGridView1.Rows[i].Cells["row_status"].Value = "D";
			}

			// arryaGroupList records the group keys that the group pass failed to match, so that
			// pass tries each such group only once; the other four lists store the group's type,
			// sum, date and bank_io alongside, at the same position.
			ArrayList arryaGroupList = new ArrayList();
			ArrayList arryaGroupBalance = new ArrayList();
			ArrayList arryaGroupMoneyGB = new ArrayList();
			ArrayList arryaGroupNotedate = new ArrayList();
			ArrayList arryaGroupMemo = new ArrayList();

			// b_found and i_found_index carry a match out of the bank-list loop, so the entry is
			// removed from the lists after that loop ends rather than while it is still being
			// indexed.
			bool b_found = false;
			int i_found_index = -1;

			// 그룹별 합계 표기 S
			labelStatus.Text = "분할된 자료 그룹중";
			// Refresh forces the status label to repaint now, before the long loops below run; the
			// sleep then pauses the thread for 100 ms.
			labelStatus.Refresh();
			Thread.Sleep(100);

			// Holds grid row indexes as strings; each pass clears it and fills it with the rows
			// that will share one bank link.
			ArrayList grouping_index = new ArrayList();



			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				// Rows with group key 0 take no part in group sums.
				GroupIndex = double.Parse(dataGridView1.Rows[i].Cells["groupIndex"].Value.ToString());
				if (GroupIndex == 0)
					continue;
				// A positive print_page means an earlier member already summed this row's group,
				// so the sum is not recomputed; a group whose sum is 0 or negative is summed again
				// for each member.
				if (double.Parse(dataGridView1.Rows[i].Cells["print_page"].Value.ToString()) > 0)
					continue;

				string_sum = 0;

				grouping_index.Clear();
				// Sums every row with this group key, whatever its type: income rows add
				// realincome and other rows add realoutput, so a group of income 10000 and outflow
				// 2500 sums to 12500, not 7500. Keys are compared as parsed doubles.
				for (int j = 0; j < dataGridView1_lastrowindex; j++)
				{
					if (double.Parse(dataGridView1.Rows[j].Cells["groupindex"].Value.ToString()) == GroupIndex)
					{
						if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
						{
							string_sum += double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
						}
						else
						{
							string_sum += double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
						}
						grouping_index.Add(j.ToString());
					}
				}
				// Row i is itself a member, so the loop below writes it again with the same sum.
				dataGridView1.Rows[i].Cells["print_page"].Value = string_sum; //그룹에 합계 입력
				for (int j = 0; j < grouping_index.Count; j++)
				{
					dataGridView1.Rows[int.Parse(grouping_index[j].ToString())].Cells["print_page"].Value = string_sum; //그룹에 합계 입력
				}

			}
			// Both accumulators are cleared before pass 1, which reuses them for a single row's
			// amount.
			string_sum = 0;
			GroupIndex = 0;
			// 그룹별 합계 표기 E

			labelStatus.Text = "계좌 전표 분석중";
			labelStatus.Refresh();
			Thread.Sleep(100);

			//기본형 거래일자 검색 S
			double totalIndex = 0;
			int tempcnt = 0;
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				// Pass 1 handles rows that stand alone in their group; a row already linked
				// (total_1 above 0) or with a null notedate is skipped.
				if (double.Parse(dataGridView1.Rows[i].Cells["total_1"].Value.ToString()) > 0)
					continue; //이미 매칭된 전표는 패스

				if (arryaGroupList.Contains(GroupIndex.ToString()))
					continue; //이미 매칭된 전표는 패스

				if (dataGridView1.Rows[i].Cells["notedate"].Value == null)
					continue; //거래 일자가 없음 패스

				string_sum = 0;
				// The row's own amount: realincome for datatype "1", otherwise realoutput.
				if (dataGridView1.Rows[i].Cells["datatype"].Value.ToString() == "1")
				{
					string_sum += double.Parse(dataGridView1.Rows[i].Cells["realincome"].Value.ToString());
				}
				else
				{
					string_sum += double.Parse(dataGridView1.Rows[i].Cells["realoutput"].Value.ToString());
				}


				tempcnt = 0;
				// Counts rows from index 1 that share row i's group key, row i included when i is
				// 1 or more; only a count of exactly 1 goes on to matching, so multi-row groups
				// are left for the group pass below.
				for (int j = 1; j < dataGridView1_lastrowindex; j++)
				{
					if (double.Parse(dataGridView1.Rows[j].Cells["groupindex"].Value.ToString()) == double.Parse(dataGridView1.Rows[i].Cells["groupindex"].Value.ToString())
						)
					{
						tempcnt++;
					}
				}

				if (tempcnt == 1) //단독 전표만 매칭
				{
					b_found = false;
					i_found_index = -1;
					// Takes the first bank entry with the same date text whose amount fits and
					// that is not marked "Y".
					for (int j = 0; j < bankDATE.Count; j++)
					{
						if (bankDATE[j].ToString() != dataGridView1.Rows[i].Cells["notedate"].Value.ToString())
							continue; //일자 불일치 다음으로

						// An entry fits when its amount is the negation of the row amount, or
						// equals it and bankGB equals the row's datatype text. With a row amount
						// of 5000, a bank amount of -5000 fits for any type, while 5000 fits only
						// when bankGB matches the datatype.
						if (-double.Parse(bankMONEY[j].ToString()) != string_sum &&
							!(double.Parse(bankMONEY[j].ToString()) == string_sum && bankGB[j].ToString() == dataGridView1.Rows[i].Cells["datatype"].Value.ToString())
							)
							continue; //금액 불일치 다음으로

						if (bankSYNC_DONE[j].ToString() == "Y")
							continue; //이미 연계된 은행전표 다음으로

						//매칭 완료로 인식하고,
						for (int k = 0; k < dataGridView1_lastrowindex; k++)
						{
							// Writes the link onto every row carrying row i's group key.
							if (double.Parse(dataGridView1.Rows[i].Cells["groupindex"].Value.ToString()) == double.Parse(dataGridView1.Rows[k].Cells["groupindex"].Value.ToString()))
							{
								dataGridView1.Rows[k].Cells["total_1"].Value = double.Parse(bankIDX[j].ToString());
								dataGridView1.Rows[k].Cells["total_2"].Value = double.Parse(bankROW[j].ToString());
								dataGridView1.Rows[k].Cells["bank_io"].Value = bankIO[j].ToString();
								// In month 3, row 0 receives the link values but keeps its
								// row_status.
								if (ii_month == 3 && k == 0)//전기이월 전표 수정처리를 위해
								{
									//ok
								}
								else
								{
									dataGridView1.Rows[k].Cells["row_status"].Value = "N";
								}
							}
						}
						bankSYNC_DONE[j] = "Y";
						b_found = true;
						i_found_index = j;
						break;
					}
					if (b_found)
					{
						// Removes the consumed entry at the same index from all eight parallel
						// lists; dropping it from only some would shift later entries and pair
						// dates with the wrong amounts.
						bankIDX.RemoveAt(i_found_index);
						bankROW.RemoveAt(i_found_index);
						bankDATE.RemoveAt(i_found_index);
						bankGB.RemoveAt(i_found_index);
						bankIO.RemoveAt(i_found_index);
						bankMONEY.RemoveAt(i_found_index);
						bankSYNC_DONE.RemoveAt(i_found_index);
						bankTRANS_REMAIN.RemoveAt(i_found_index);
					}
				}
			}
			//기본형 거래일자 검색 E

			//그룹 합계로 거래일자 검색 S
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				// Pass 2 matches whole groups: each non-zero group that is not yet "N" and not
				// already tried is summed over all members (income as realincome, others as
				// realoutput, all added) and looked up against bank entries with row i's date,
				// under the same amount rule as pass 1.
				GroupIndex = double.Parse(dataGridView1.Rows[i].Cells["groupindex"].Value.ToString());
				if (GroupIndex == 0)
					continue;
				if (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "N")
					continue;
				if (arryaGroupList.Contains(GroupIndex.ToString()))
					continue; //이미 매칭된 전표는 패스

				string_sum = 0;
				for (int j = 0; j < dataGridView1_lastrowindex; j++)
				{
					if (double.Parse(dataGridView1.Rows[j].Cells["groupindex"].Value.ToString()) == GroupIndex)
					{
						if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
						{
							string_sum += double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
						}
						else
						{
							string_sum += double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
						}
					}
				}

				// Unlike pass 1, this pass does not require the group to have a single member, so
				// any group left after pass 1 gets one try here.
				b_found = false;
				i_found_index = -1;
				for (int j = 0; j < bankDATE.Count; j++)
				{
					if (bankDATE[j].ToString() != dataGridView1.Rows[i].Cells["notedate"].Value.ToString())
						continue; //일자 불일치 다음으로

					if (-double.Parse(bankMONEY[j].ToString()) != string_sum
						&& !(
							double.Parse(bankMONEY[j].ToString()) == string_sum &&
							bankGB[j].ToString() == dataGridView1.Rows[i].Cells["datatype"].Value.ToString()
							)

						)
						continue; //금액 불일치 다음으로

					if (bankSYNC_DONE[j].ToString() == "Y")
						continue; //이미 연계된 은행전표 다음으로

					//매칭 완료로 인식하고,
					for (int k = 0; k < dataGridView1_lastrowindex; k++)
					{
						if (double.Parse(dataGridView1.Rows[i].Cells["groupindex"].Value.ToString()) == double.Parse(dataGridView1.Rows[k].Cells["groupindex"].Value.ToString()))
						{
							dataGridView1.Rows[k].Cells["total_1"].Value = double.Parse(bankIDX[j].ToString());
							dataGridView1.Rows[k].Cells["total_2"].Value = double.Parse(bankROW[j].ToString());
							dataGridView1.Rows[k].Cells["bank_io"].Value = bankIO[j].ToString();
							if (ii_month == 3 && k == 0)//전기이월 전표 수정처리를 위해
							{
								//ok
							}
							else
							{
								dataGridView1.Rows[k].Cells["row_status"].Value = "N";
							}
						}
					}
					bankSYNC_DONE[j] = "Y";
					b_found = true;
					i_found_index = j;
					break;
				}
				// A group with no match is remembered so that its later members fail the Contains
				// test; a matched group's members are "N" and fail the earlier test instead.
				if (!b_found)
				{
					arryaGroupList.Add(GroupIndex.ToString());
					arryaGroupMoneyGB.Add(dataGridView1.Rows[i].Cells["datatype"].Value.ToString());
					arryaGroupBalance.Add(string_sum.ToString());
					arryaGroupNotedate.Add(dataGridView1.Rows[i].Cells["notedate"].Value.ToString());
					arryaGroupMemo.Add(dataGridView1.Rows[i].Cells["bank_io"].Value.ToString());
				}
				else
				{
					bankIDX.RemoveAt(i_found_index);
					bankROW.RemoveAt(i_found_index);
					bankDATE.RemoveAt(i_found_index);
					bankGB.RemoveAt(i_found_index);
					bankIO.RemoveAt(i_found_index);
					bankMONEY.RemoveAt(i_found_index);
					bankSYNC_DONE.RemoveAt(i_found_index);
					bankTRANS_REMAIN.RemoveAt(i_found_index);
				}
			}
			//그룹 합계로 거래일자 검색 E

			//같은 일자 출금 누계로 검색
			totalIndex = 0;
			string date_for_total = "";
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				// Pass 3 starts at each outflow row (datatype other than "1") whose notedate is 8
				// characters and does not end in "00", and adds realoutput over same-date outflow
				// rows from i onward that are not yet "N".
				if (
					dataGridView1.Rows[i].Cells["notedate"].Value != null
					&& dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length == 8
					&& !(dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					&& (dataGridView1.Rows[i].Cells["datatype"].Value.ToString() != "1")
					)
				{
					date_for_total = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
					totalIndex = 0;
					b_found = false;
					i_found_index = -1;
					grouping_index.Clear();
					for (int j = 0; j < dataGridView1_lastrowindex; j++)
					{
						if (j >= i
							&& dataGridView1.Rows[j].Cells["notedate"].Value != null
							&& dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length == 8
							&& !(dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
							&& (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() != "1")
							&& date_for_total == dataGridView1.Rows[j].Cells["notedate"].Value.ToString()
							&& (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() != "N")
						)
						{
							totalIndex += double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
							grouping_index.Add(j.ToString());
							// After each added row the running total is compared with bank entries
							// of that date, so the first prefix whose sum equals a bank amount
							// wins. With outflows 3000 then 2000 and a bank amount of 5000, the
							// check fails at 3000 and succeeds at 5000, linking both rows. The
							// amount is compared as is, without the sign rule of pass 1, and
							// bankMONEY must parse as an int here.
							for (int k = 0; k < bankMONEY.Count; k++)
							{
								if (
									bankDATE[k].ToString() == date_for_total
									&& int.Parse(bankMONEY[k].ToString()) == totalIndex)
								{
									for (int l = 0; l < grouping_index.Count; l++)
									{
										int m = int.Parse(grouping_index[l].ToString());

										dataGridView1.Rows[m].Cells["total_1"].Value = double.Parse(bankIDX[k].ToString());
										dataGridView1.Rows[m].Cells["total_2"].Value = double.Parse(bankROW[k].ToString());
										dataGridView1.Rows[m].Cells["bank_io"].Value = bankIO[k].ToString();

										if (ii_month == 3 && m == 0)//전기이월 전표 수정처리를 위해
										{
											//ok
										}
										else
										{
											dataGridView1.Rows[m].Cells["row_status"].Value = "N";
										}

									}
									b_found = true;
									i_found_index = k;
									// Setting j to the loop limit also ends the row scan once the
									// bank loop breaks, so one start row yields at most one match.
									j = dataGridView1_lastrowindex;
									break;
								}

							}
							if (b_found)
							{
								bankIDX.RemoveAt(i_found_index);
								bankROW.RemoveAt(i_found_index);
								bankDATE.RemoveAt(i_found_index);
								bankGB.RemoveAt(i_found_index);
								bankIO.RemoveAt(i_found_index);
								bankMONEY.RemoveAt(i_found_index);
								bankSYNC_DONE.RemoveAt(i_found_index);
								bankTRANS_REMAIN.RemoveAt(i_found_index);
								j = dataGridView1_lastrowindex;
								break;

							}
						}
					}
				}
			}




			//같은 일자 입출금 누계로 검색
			totalIndex = 0;
			date_for_total = "";
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			// Pass 4 is pass 3 with a net total: same-date rows from i onward that are not "N", of
			// any type, add realincome or subtract realoutput. In row order, income 10000 then
			// outflow 3000 give totals of 10000 and 7000, and a bank amount of 7000 links both
			// rows.
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				if (
					dataGridView1.Rows[i].Cells["notedate"].Value != null
					&& dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length == 8
					&& !(dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					)
				{
					date_for_total = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
					totalIndex = 0;
					b_found = false;
					i_found_index = -1;
					grouping_index.Clear();
					for (int j = 0; j < dataGridView1_lastrowindex; j++)
					{
						if (j >= i
							&& dataGridView1.Rows[j].Cells["notedate"].Value != null
							&& dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length == 8
							&& !(dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
							&& date_for_total == dataGridView1.Rows[j].Cells["notedate"].Value.ToString()
							&& (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() != "N")
						)
						{
							if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
							{
								totalIndex += double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
							}
							else
							{
								totalIndex -= double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
							}
							grouping_index.Add(j.ToString());
							for (int k = 0; k < bankMONEY.Count; k++)
							{
								if (
									bankDATE[k].ToString() == date_for_total
									&& int.Parse(bankMONEY[k].ToString()) == totalIndex)
								{
									for (int l = 0; l < grouping_index.Count; l++)
									{
										int m = int.Parse(grouping_index[l].ToString());
										dataGridView1.Rows[m].Cells["total_1"].Value = double.Parse(bankIDX[k].ToString());
										dataGridView1.Rows[m].Cells["total_2"].Value = double.Parse(bankROW[k].ToString());
										dataGridView1.Rows[m].Cells["bank_io"].Value = bankIO[k].ToString();

										if (ii_month == 3 && m == 0)//전기이월 전표 수정처리를 위해
										{
											//ok
										}
										else
										{
											dataGridView1.Rows[m].Cells["row_status"].Value = "N";
										}
									}
									b_found = true;
									i_found_index = k;
									j = dataGridView1_lastrowindex;
									break;
								}
							}
							if (b_found)
							{
								bankIDX.RemoveAt(i_found_index);
								bankROW.RemoveAt(i_found_index);
								bankDATE.RemoveAt(i_found_index);
								bankGB.RemoveAt(i_found_index);
								bankIO.RemoveAt(i_found_index);
								bankMONEY.RemoveAt(i_found_index);
								bankSYNC_DONE.RemoveAt(i_found_index);
								bankTRANS_REMAIN.RemoveAt(i_found_index);
								j = dataGridView1_lastrowindex;
								break;

							}
						}
					}
				}
			}
			double totalIndex_for_refine = 0;
			string date_for_total_for_refine = "";
			int index_time_for_refine = 0;
			string str_for_refine = "";
			//필요경비수수료 필요수수료 섞여 있는 경우
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			// Pass 5 tidies fee rows, meaning datatype "2", scode "211" and a notememo that, with
			// spaces removed, contains one of the two fee texts. index_time_for_refine tracks the
			// first index of the current run of qualifying rows (from row 1) that share one
			// notedate.
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				if (
					i >= 1
					&& dataGridView1.Rows[i].Cells["notedate"].Value != null
					&& dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length == 8
					&& !(dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					&& (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() != "N")
					)
				{
					// A new date starts a new run, so the run start moves to row i.
					if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString() != str_for_refine)
					{
						index_time_for_refine = i;
						str_for_refine = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
					}

					if (
				 dataGridView1.Rows[i].Cells["datatype"].Value.ToString() == "2"
					&& dataGridView1.Rows[i].Cells["scode"].Value.ToString() == "211"
					&& (
						dataGridView1.Rows[i].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1
						|| dataGridView1.Rows[i].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요수수료") > -1

						)
						)
					{
						date_for_total_for_refine = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
						totalIndex_for_refine = 0;
						//거래대상을 찾는다.
						grouping_index.Clear();
						// Collects, from the top of the grid, unlinked outflow rows with scode
						// "211" that are not "N", whatever their memo; the scan stops at the first
						// such row whose date differs from this fee row's, so a qualifying row of
						// another date that comes first ends the scan with nothing collected.
						for (int j = 0; j < dataGridView1_lastrowindex; j++)
						{
							if (
								dataGridView1.Rows[j].Cells["notedate"].Value != null
								&& dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length == 8
								&& !(dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
								&& (double.Parse(dataGridView1.Rows[j].Cells["total_1"].Value.ToString()) <= 0)
								&& (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() != "1")
								&& (dataGridView1.Rows[j].Cells["scode"].Value.ToString() == "211")
								&& (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() != "N")
							)
							{
								if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString() != date_for_total_for_refine)
									break;
								grouping_index.Add(j.ToString());
								totalIndex_for_refine += double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
							}
						}
						if (grouping_index.Count > 1)
						{
							// Merges same-date fee rows into the first one and deletes the others,
							// last first, by their stored row indexes.
							dataGridView1.Rows[int.Parse(grouping_index[0].ToString())].Cells["realoutput"].Value = totalIndex_for_refine;
							dataGridView1.Rows[int.Parse(grouping_index[0].ToString())].Cells["notememo"].Value = "필요경비수수료";
							for (int j = grouping_index.Count - 1; j > 0; j--)
							{
								RemoveRow(int.Parse(grouping_index[j].ToString()));
							}
							dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
						}
						if (grouping_index.Count >= 1)
						{
							// Moves the fee row to the start of its date run. CopyRow places
							// the copy at index_time_for_refine, and the +1 removal assumes that
							// insert point lies at or before the original row.
							CopyRow(int.Parse(grouping_index[0].ToString()), index_time_for_refine);
							RemoveRow(int.Parse(grouping_index[0].ToString()) + 1);
						}

						// Removing and moving rows changes the grid size, so the loop bound is
						// read again.
						dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
					}
				}
			}

			//카드 결제분과 필요경비 수수료가 같은 일자에 있는 경우
			totalIndex = 0;
			date_for_total = "";
			double fee_for_total = 0;
			int fee_index = 0;
			string card_for_total = "";
			ArrayList card_names = new ArrayList();
			// Card suffixes searched for in non-fee memos of pass 6.
			card_names.Add("_BC");
			card_names.Add("_삼성");
			card_names.Add("_KB");
			card_names.Add("_신한");
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			// Pass 6 handles a fee row and card payments on one date. fee_for_total holds the
			// amount of the last fee row seen in the scan (a later one replaces it rather than
			// adding), fee_index its row, and card_for_total the first card suffix found in a
			// non-fee memo.
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				if (
					dataGridView1.Rows[i].Cells["notedate"].Value != null
					&& dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length == 8
					&& !(dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					)
				{
					date_for_total = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
					totalIndex = 0;
					b_found = false;
					i_found_index = -1;
					grouping_index.Clear();
					fee_for_total = 0;
					fee_index = 0;
					card_for_total = "";
					for (int j = 0; j < dataGridView1_lastrowindex; j++)
					{
						if (j >= i
							&& dataGridView1.Rows[j].Cells["notedate"].Value != null
							&& dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length == 8
							&& !(dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
							&& date_for_total == dataGridView1.Rows[j].Cells["notedate"].Value.ToString()
							&& (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() != "N")
						)
						{
							bool is_fee = dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "2"
								&& dataGridView1.Rows[j].Cells["scode"].Value.ToString() == "211"
								&& (
									dataGridView1.Rows[j].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1
									|| dataGridView1.Rows[j].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요수수료") > -1
									);
							if (is_fee)
							{
								fee_for_total = double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
								fee_index = j;
							}
							else
							{
								if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
								{
									totalIndex += double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
								}
								else
								{
									totalIndex -= double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
								}
								grouping_index.Add(j.ToString());
								if (card_for_total == "")
								{
									for (int k = 0; k < card_names.Count; k++)
									{
										// IndexOf > 1 needs the suffix to start at position 2 or
										// later, so a memo with the suffix at position 0 or 1 does
										// not set the card.
										if (dataGridView1.Rows[j].Cells["notememo"].Value.ToString().IndexOf(card_names[k].ToString()) > 1)
										{
											card_for_total = card_names[k].ToString();
											break;
										}
									}
								}
							}

							// Once a fee is known and the net total tops 1000, part of the fee may
							// be folded in, sized by the first same-date bank entry that lies
							// below the total by no more than the fee. With a net of 50000, a fee
							// of 1500 and a bank amount of 49000, the part is 1000, the total
							// drops to 49000, 500 of fee is left, and the fee row joins the group;
							// its realoutput is not changed in this pass.
							if (fee_for_total > 0 && totalIndex > 1000)
							{
								// RowCount - 2 keeps j + 1 off the empty last grid row. When
								// card_for_total is empty, IndexOf("") returns 0, which fails the
								// > 1 test, so no deferral happens.
								if (j < dataGridView1.RowCount - 2
									&& dataGridView1.Rows[j + 1].Cells["notememo"].Value.ToString().IndexOf(card_for_total) > 1
									&& dataGridView1.Rows[j + 1].Cells["notedate"].Value.ToString() == date_for_total)
									continue; //같은 카드 결제분이 이어지면 다음으로

								// Reached only when the next row does not continue the same card
								// on this date; a deferral via continue also skipped the
								// exact-match check below for that row.
								for (int k = 0; k < bankMONEY.Count; k++)
								{
									if (
										bankDATE[k].ToString() == date_for_total
										&& totalIndex > int.Parse(bankMONEY[k].ToString())
										&& totalIndex - int.Parse(bankMONEY[k].ToString()) <= fee_for_total)
									{
										double fee_part = totalIndex - int.Parse(bankMONEY[k].ToString());
										double fee_rest = fee_for_total - fee_part;
										totalIndex -= fee_part;
										fee_for_total = fee_rest;
										grouping_index.Add(fee_index.ToString());
										break;
									}
								}
							}

							// An exact match links every collected row, including a folded fee
							// row, stores the bank amount in print_page, and resets totalIndex to
							// 0.
							for (int k = 0; k < bankMONEY.Count; k++)
							{
								if (
									bankDATE[k].ToString() == date_for_total
									&& int.Parse(bankMONEY[k].ToString()) == totalIndex)
								{
									for (int l = 0; l < grouping_index.Count; l++)
									{
										int m = int.Parse(grouping_index[l].ToString());
										dataGridView1.Rows[m].Cells["total_1"].Value = double.Parse(bankIDX[k].ToString());
										dataGridView1.Rows[m].Cells["total_2"].Value = double.Parse(bankROW[k].ToString());
										dataGridView1.Rows[m].Cells["bank_io"].Value = bankIO[k].ToString();
										dataGridView1.Rows[m].Cells["print_page"].Value = double.Parse(bankMONEY[k].ToString());

										if (ii_month != 3 || m != 0)//전기이월 전표 수정처리를 위해
										{
											dataGridView1.Rows[m].Cells["row_status"].Value = "N";
										}
									}
									b_found = true;
									i_found_index = k;
									j = dataGridView1_lastrowindex;
									totalIndex = 0;
									break;
								}
							}
							if (b_found)
							{
								bankIDX.RemoveAt(i_found_index);
								bankROW.RemoveAt(i_found_index);
								bankDATE.RemoveAt(i_found_index);
								bankGB.RemoveAt(i_found_index);
								bankIO.RemoveAt(i_found_index);
								bankMONEY.RemoveAt(i_found_index);
								bankSYNC_DONE.RemoveAt(i_found_index);
								bankTRANS_REMAIN.RemoveAt(i_found_index);
								j = dataGridView1_lastrowindex;
								totalIndex = 0;
							}
						}
					}
				}
			}

			//필요경비 수수료를 나눠서 같은 일자 누계에 맞춘다
			totalIndex = 0;
			date_for_total = "";
			fee_for_total = 0;
			fee_index = 0;
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			// Pass 7 repeats pass 6 without the card deferral, and splits the fee row itself when
			// only part of it is used.
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				if (
					dataGridView1.Rows[i].Cells["notedate"].Value != null
					&& dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length == 8
					&& !(dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					)
				{
					date_for_total = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
					totalIndex = 0;
					b_found = false;
					i_found_index = -1;
					grouping_index.Clear();
					fee_for_total = 0;
					fee_index = 0;
					for (int j = 0; j < dataGridView1_lastrowindex; j++)
					{
						if (j >= i
							&& dataGridView1.Rows[j].Cells["notedate"].Value != null
							&& dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length == 8
							&& !(dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
							&& date_for_total == dataGridView1.Rows[j].Cells["notedate"].Value.ToString()
							&& (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() != "N")
						)
						{
							bool is_fee = dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "2"
								&& dataGridView1.Rows[j].Cells["scode"].Value.ToString() == "211"
								&& (
									dataGridView1.Rows[j].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1
									|| dataGridView1.Rows[j].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요수수료") > -1
									);
							if (is_fee)
							{
								fee_for_total = double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
								fee_index = j;
							}
							else
							{
								if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
								{
									totalIndex += double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
								}
								else
								{
									totalIndex -= double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
								}
								grouping_index.Add(j.ToString());
							}

							if (fee_for_total > 0 && totalIndex > 1000)
							{
								for (int k = 0; k < bankMONEY.Count; k++)
								{
									if (
										bankDATE[k].ToString() == date_for_total
										&& totalIndex > int.Parse(bankMONEY[k].ToString())
										&& totalIndex - int.Parse(bankMONEY[k].ToString()) <= fee_for_total)
									{
										// With a net of 30500, a fee of 2000 and a bank amount of
										// 30000, the part is 500 and the rest 1500: a copy of the
										// fee row is inserted after row j, the original keeps 500
										// and joins the group, and the copy carries 1500. When the
										// rest is 0 the fee row joins whole, with its amount
										// unchanged.
										double fee_part = totalIndex - int.Parse(bankMONEY[k].ToString());
										double fee_rest = fee_for_total - fee_part;
										if (fee_rest > 0)
										{
											// CopyRow shifts every later row down by one. Row
											// indexes in grouping_index that lie after j + 1 would
											// then be off by one, so only earlier rows are safe to
											// list.
											CopyRow(fee_index, j + 1);
											dataGridView1.Rows[fee_index].Cells["realoutput"].Value = fee_part;
											dataGridView1.Rows[j + 1].Cells["realoutput"].Value = fee_rest;
										}
										totalIndex -= fee_part;
										fee_for_total = fee_rest;
										grouping_index.Add(fee_index.ToString());
										break;
									}
								}
							}

							for (int k = 0; k < bankMONEY.Count; k++)
							{
								if (
									bankDATE[k].ToString() == date_for_total
									&& int.Parse(bankMONEY[k].ToString()) == totalIndex)
								{
									for (int l = 0; l < grouping_index.Count; l++)
									{
										int m = int.Parse(grouping_index[l].ToString());
										dataGridView1.Rows[m].Cells["total_1"].Value = double.Parse(bankIDX[k].ToString());
										dataGridView1.Rows[m].Cells["total_2"].Value = double.Parse(bankROW[k].ToString());
										// In this pass row_status becomes "N" for every linked
										// row, row 0 included; the ii_month test guards only
										// print_page.
										dataGridView1.Rows[m].Cells["row_status"].Value = "N";
										dataGridView1.Rows[m].Cells["bank_io"].Value = bankIO[k].ToString();
										if (ii_month != 3 || m != 0)
										{
											dataGridView1.Rows[m].Cells["print_page"].Value = double.Parse(bankMONEY[k].ToString());
										}
									}
									b_found = true;
									i_found_index = k;
									j = dataGridView1_lastrowindex;
									totalIndex = 0;
									break;
								}
							}
							if (b_found)
							{
								bankIDX.RemoveAt(i_found_index);
								bankROW.RemoveAt(i_found_index);
								bankDATE.RemoveAt(i_found_index);
								bankGB.RemoveAt(i_found_index);
								bankIO.RemoveAt(i_found_index);
								bankMONEY.RemoveAt(i_found_index);
								bankSYNC_DONE.RemoveAt(i_found_index);
								bankTRANS_REMAIN.RemoveAt(i_found_index);
								j = dataGridView1_lastrowindex;
								totalIndex = 0;
							}
						}
					}
				}
			}

			//남은 필요경비 수수료를 한 줄로 모아 끝으로 옮긴다
			totalIndex = 0;
			date_for_total = "";
			fee_for_total = 0;
			fee_index = 0;
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			// Pass 8 pools leftover fee rows (unlinked, not "N", datatype "2", scode "211", fee
			// memo): the first one found stays, later ones are removed, and fee_for_total keeps
			// the sum of all their realoutput values for the next pass, while the kept row's own
			// realoutput is not changed.
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				if (
					dataGridView1.Rows[i].Cells["notedate"].Value != null
					&& dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length == 8
					&& !(dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					&& (double.Parse(dataGridView1.Rows[i].Cells["total_1"].Value.ToString()) <= 0)
					&& (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() != "N")
					&& dataGridView1.Rows[i].Cells["datatype"].Value.ToString() == "2"
					&& dataGridView1.Rows[i].Cells["scode"].Value.ToString() == "211"
					)
				{
					if (
						dataGridView1.Rows[i].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1
						|| dataGridView1.Rows[i].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요수수료") > -1
						)
					{
						fee_for_total += double.Parse(dataGridView1.Rows[i].Cells["realoutput"].Value.ToString());
						// fee_index 0 stands for "none yet", so a qualifying row 0 would not stay
						// as the kept row.
						if (fee_index == 0)
						{
							fee_index = i;
						}
						else
						{
							RemoveRow(i);
							dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
							// Decrementing i re-reads index i, which after the removal holds the
							// row that was below it.
							i--;
						}
					}
				}
			}
			if (fee_index > 0)
			{
				// Moves the kept row to the bottom: with RowCount 10 and the kept row at 4, the
				// copy is inserted at 9 and RowCount becomes 11, removing row 4 brings it back to
				// 10, and the moved row sits at 8, which is RowCount - 2.
				CopyRow(fee_index, dataGridView1_lastrowindex);
				RemoveRow(fee_index);
				dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
				fee_index = dataGridView1.RowCount - 2;
				dataGridView1.Rows[fee_index].Cells["notememo"].Value = "필요경비 수수료";
			}

			//모아진 필요경비 수수료를 나눠서 미매칭 전표의 같은 일자 누계에 맞춘다
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			// Pass 9 spends the pooled fee on unlinked same-date net totals, using the
			// part-and-rest rule of pass 7 while fee_for_total stays above 0.
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				if (
					dataGridView1.Rows[i].Cells["notedate"].Value != null
					&& dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length == 8
					&& !(dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					&& (double.Parse(dataGridView1.Rows[i].Cells["total_1"].Value.ToString()) <= 0)
					&& (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() != "N")
					)
				{
					date_for_total = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
					totalIndex = 0;
					b_found = false;
					i_found_index = -1;
					grouping_index.Clear();
					dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
					for (int j = 0; j < dataGridView1_lastrowindex; j++)
					{
						if (j >= i
							&& dataGridView1.Rows[j].Cells["notedate"].Value != null
							&& dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length == 8
							&& !(dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
							&& date_for_total == dataGridView1.Rows[j].Cells["notedate"].Value.ToString()
							&& (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() != "N")
						)
						{
							if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
							{
								totalIndex += double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
							}
							else
							{
								totalIndex -= double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
							}
							grouping_index.Add(j.ToString());

							if (fee_for_total > 0 && totalIndex > 1000)
							{
								for (int k = 0; k < bankMONEY.Count; k++)
								{
									if (
										bankDATE[k].ToString() == date_for_total
										&& totalIndex > int.Parse(bankMONEY[k].ToString())
										&& totalIndex - int.Parse(bankMONEY[k].ToString()) <= fee_for_total)
									{
										double fee_part = totalIndex - int.Parse(bankMONEY[k].ToString());
										double fee_rest = fee_for_total - fee_part;
										// When some fee remains, a copy of the pooled row is
										// inserted at j + 1 to carry the part, and fee_index moves
										// down by one, which assumes the pooled row lies below the
										// insert point; the pooled row keeps the rest. The copy
										// takes row j's date fields, since next_index - 1 is j.
										// With a net of 30500, a bank amount of 30000 and a pool
										// of 2000, the copy holds 500 and the pool 1500.
										int next_index = j + 1;
										if (fee_rest > 0)
										{
											CopyRow(fee_index, j + 1);
											fee_index++;
											dataGridView1.Rows[next_index].Cells["realoutput"].Value = fee_part;
											dataGridView1.Rows[fee_index].Cells["realoutput"].Value = fee_rest;
											dataGridView1.Rows[next_index].Cells["notedate"].Value = dataGridView1.Rows[next_index - 1].Cells["notedate"].Value.ToString();
											dataGridView1.Rows[next_index].Cells["notedateshort"].Value = dataGridView1.Rows[next_index - 1].Cells["notedateshort"].Value.ToString();
											grouping_index.Add(next_index.ToString());
										}
										else
										{
											// When the part uses up the pool, the pooled row
											// itself takes row j's date fields and the part and
											// joins the group; fee_for_total then reaches 0, so no
											// later split happens.
											dataGridView1.Rows[fee_index].Cells["notedate"].Value = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
											dataGridView1.Rows[fee_index].Cells["notedateshort"].Value = dataGridView1.Rows[j].Cells["notedateshort"].Value.ToString();
											dataGridView1.Rows[fee_index].Cells["realoutput"].Value = fee_part;
											grouping_index.Add(fee_index.ToString());
										}
										totalIndex -= fee_part;
										fee_for_total = fee_rest;
										break;
									}
								}
							}

							for (int k = 0; k < bankMONEY.Count; k++)
							{
								if (
									bankDATE[k].ToString() == date_for_total
									&& int.Parse(bankMONEY[k].ToString()) == totalIndex)
								{
									for (int l = 0; l < grouping_index.Count; l++)
									{
										int m = int.Parse(grouping_index[l].ToString());
										dataGridView1.Rows[m].Cells["total_1"].Value = double.Parse(bankIDX[k].ToString());
										dataGridView1.Rows[m].Cells["total_2"].Value = double.Parse(bankROW[k].ToString());
										dataGridView1.Rows[m].Cells["bank_io"].Value = bankIO[k].ToString();

										if (ii_month != 3 || m != 0)//전기이월 전표 수정처리를 위해
										{
											dataGridView1.Rows[m].Cells["row_status"].Value = "N";
										}
									}
									b_found = true;
									i_found_index = k;
									j = dataGridView1_lastrowindex;
									totalIndex = 0;
									break;
								}
							}
							if (b_found)
							{
								bankIDX.RemoveAt(i_found_index);
								bankROW.RemoveAt(i_found_index);
								bankDATE.RemoveAt(i_found_index);
								bankGB.RemoveAt(i_found_index);
								bankIO.RemoveAt(i_found_index);
								bankMONEY.RemoveAt(i_found_index);
								bankSYNC_DONE.RemoveAt(i_found_index);
								bankTRANS_REMAIN.RemoveAt(i_found_index);
								j = dataGridView1_lastrowindex;
								totalIndex = 0;
							}
							// Inserts grow the grid, so the bound is read again after each scanned
							// row.
							dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
						}
					}
				}
			}

			// Collects the last two characters of notedate and the memo of each "D" row from index
			// 1 whose notedate is 8 characters long.
			ArrayList arryaNotedate = new ArrayList();
			ArrayList arryaMemo = new ArrayList();

			string s_temp = "";
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				if (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "D")
				{
					if (i >= 1)
					{
						s_temp = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
						if (s_temp.Length == 8)
						{
							arryaNotedate.Add(s_temp.Substring(6, 2));
							arryaMemo.Add(dataGridView1.Rows[i].Cells["notememo"].Value.ToString());
						}
					}
				}
			}

			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			// From row 2, each row whose status is not yet 10000 starts a set made of itself and
			// the later unmarked rows with the same total_1; their net amount (income added,
			// outflow subtracted), as an absolute value, goes into print_page of each of them, and
			// status 10000 marks them done. Income 10000 and outflow 3000 under one total_1 give
			// 7000 on both. Rows still at total_1 0 share that value and so form one set.
			for (int i = 1; i < dataGridView1_lastrowindex; i++)
			{
				if (i >= 2)
				{
					if (double.Parse(dataGridView1.Rows[i].Cells["status"].Value.ToString()) != 10000)
					{
						double temp = 0;
						for (int j = i; j < dataGridView1_lastrowindex; j++)
						{
							if (double.Parse(dataGridView1.Rows[j].Cells["status"].Value.ToString()) != 10000)
							{
								if (double.Parse(dataGridView1.Rows[i].Cells["total_1"].Value.ToString()) == double.Parse(dataGridView1.Rows[j].Cells["total_1"].Value.ToString()))
								{
									if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
									{
										temp += double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
									}
									else
									{
										temp -= double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
									}
								}
							}
						}
						if (temp < 0)
							temp = -temp;
						for (int j = i; j < dataGridView1_lastrowindex; j++)
						{
							if (double.Parse(dataGridView1.Rows[j].Cells["status"].Value.ToString()) != 10000)
							{
								if (double.Parse(dataGridView1.Rows[i].Cells["total_1"].Value.ToString()) == double.Parse(dataGridView1.Rows[j].Cells["total_1"].Value.ToString()))
								{
									dataGridView1.Rows[j].Cells["print_page"].Value = temp;
									dataGridView1.Rows[j].Cells["status"].Value = 10000; //임시값
								}
							}
						}
					}
				}
			}
			dataGridView1_lastrowindex = dataGridView1.RowCount - 1;
			// Only bank entries that no pass consumed are still in the lists here. For each "N"
			// row from index 1, every such entry with the same date and a TRANS_REMAIN equal to
			// the row's remain text gives its bankGB and bankMONEY to the row and has TRANS_REMAIN
			// set to -99999. The loop stops at the first "D" row, so rows below it get no bank_gb
			// or bank_money here.
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				if (i >= 1)
				{
					if (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "N")
					{
						for (int j = 0; j < bankDATE.Count; j++)
						{
							if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString() == bankDATE[j].ToString()
							&& dataGridView1.Rows[i].Cells["remain"].Value.ToString() == bankTRANS_REMAIN[j].ToString())
							{
								bankTRANS_REMAIN[j] = "-99999";
								dataGridView1.Rows[i].Cells["bank_gb"].Value = bankGB[j].ToString();
								dataGridView1.Rows[i].Cells["bank_money"].Value = bankMONEY[j].ToString();
							}
						}
					}

					if (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "D")
					{
						sendBankWithSomeDirect = true; //나머지는 미매칭된 외부전표 이므로 지출입결의번호가 필요한 은행전표는 전체 저장을 해야한다.
						break;
					}
				}
			}

			// Repeats the "D" check from row 0 with a null guard, so the flag is also set when the
			// only "D" row is row 0.
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				if (dataGridView1.Rows[i].Cells["row_status"].Value != null)
				{
					if (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "D")
					{
						sendBankWithSomeDirect = true; //전체 저장을 해야한다.
						break;
					}
				}
			}

			// Recodes bank_gb from row 1: "1" becomes "I" and any other text "O"; each of these
			// rows needs a non-null bank_gb value, or ToString throws.
			for (int i = 0; i < dataGridView1_lastrowindex; i++)
			{
				if (i >= 1)
				{
					if (dataGridView1.Rows[i].Cells["bank_gb"].Value.ToString() == "1")
					{
						dataGridView1.Rows[i].Cells["bank_gb"].Value = "I";
					}
					else
					{
						dataGridView1.Rows[i].Cells["bank_gb"].Value = "O";
					}
				}
			}
		}
	}
}
