/*
 * Matches the ledger rows in dataGridView1 against the bank entries held in seven parallel
 * ArrayLists: bankIDX, bankROW, bankDATE, bankGB, bankMONEY, bankSYNC_DONE and bankTRANS_REMAIN.
 * These lists stay aligned by index and shrink each time an entry is claimed. setBankIDX runs a
 * fixed series of passes. They match one-to-one rows, then whole groupindex groups, then same-day
 * running totals of outputs, then same-day income-minus-output nets, and last nets in which a fee
 * row's amount is split so the net lands on a bank amount. A matched row gets bankIDX in total_1,
 * bankROW in total_2 and row_status "N", while unmatched rows keep "D"; later passes skip "N"
 * rows, so pass order decides which rows win which entry. Some passes also merge, insert or move
 * fee rows in the grid. The method ends by writing per-match totals to print_page and setting
 * sendBankWithSomeDirect if rows remain unmatched.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System.Security.Policy;

namespace reportToGovs
{
	public partial class Form1 : Form
	{
		#region [setBankIDX]
		/// <summary>
		/// Declared async void so it can await the short delays that let the status label repaint.
		/// A caller cannot await it: control returns to the caller at the first await, and the
		/// passes then continue on the UI thread.
		/// </summary>
		async private void setBankIDX()
		{
			// The grid's last row is left out of every pass below.
			int rowCount = dataGridView1.RowCount - 1;

			// With no bank data, every row from index 1 onward is marked "D" and the method
			// returns at once. Row 0 keeps its status, and total_1, total_2 and print_page are not
			// reset.
			if (bankDataCount == 0)
			{
				for (int i = 1; i < rowCount; i++)
				{
					dataGridView1.Rows[i].Cells["row_status"].Value = "D";
				}
				return;
			}

			// checkMoney is reused as the running total of every pass, and each pass resets it
			// before summing.
			double checkMoney = 0;
			double groupIndex = 0;
			// Clears the previous results so a rerun starts fresh: every row becomes "D" with a
			// zero bank index, bank row and print_page. The zero print_page is what the grouping
			// loop below tests to find groups not yet summed.
			for (int i = 0; i < rowCount; i++)
			{
				dataGridView1.Rows[i].Cells["total_1"].Value = 0;
				dataGridView1.Rows[i].Cells["total_2"].Value = 0;
				dataGridView1.Rows[i].Cells["print_page"].Value = 0;
				dataGridView1.Rows[i].Cells["row_status"].Value = "D";
			}

			// unfoundGroupIDX collects groupindex values (as strings) that found no bank entry in
			// the group pass, so that pass does not search for the same group again for each
			// member.
			ArrayList unfoundGroupIDX = new ArrayList();
			ArrayList unfoundGroupMoney = new ArrayList();
			ArrayList unfoundGroupGB = new ArrayList();
			ArrayList unfoundGroupDATE = new ArrayList();

			// blnFind and findIDX carry a hit out of each bank search, so the claimed entry can be
			// removed after the search loop ends. Each pass resets them before it searches.
			bool blnFind = false;
			int findIDX = -1;

			// Refresh repaints the label at once, because the loops below keep the UI thread busy.
			labelStatus.Text = "분할된 자료 그룹중";
			labelStatus.Refresh();

			// The await lets the message loop run pending UI work before the long synchronous
			// loops; execution then resumes on the UI thread.
			await Task.Delay(100);

			//그룹이 되어 있는 자료 분석
			ArrayList groupIDs = new ArrayList();
			// For each row in a nonzero groupindex group whose print_page is still 0, this totals
			// realincome (datatype "1") or realoutput (any other type) over every member and
			// writes the total to each member's print_page. For example, a group with income of
			// 7000 and 3000 gets 10000 on both rows. A positive print_page marks the group as
			// summed, so later members skip the scan; a group totalling 0 or less is rescanned for
			// each member.
			for (int i = 0; i < rowCount; i++)
			{
				groupIndex = Double.Parse(dataGridView1.Rows[i].Cells["groupIndex"].Value.ToString());
				if (groupIndex == 0 || Double.Parse(dataGridView1.Rows[i].Cells["print_page"].Value.ToString()) > 0)
				{
					continue;
				}

				checkMoney = 0;
				groupIDs.Clear();

				for (int j = 0; j < rowCount; j++)
				{
					if (Double.Parse(dataGridView1.Rows[j].Cells["groupindex"].Value.ToString()) == groupIndex)
					{
						if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
							checkMoney += Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
						else
							checkMoney += Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());

						groupIDs.Add(j.ToString());
					}
				}

				dataGridView1.Rows[i].Cells["print_page"].Value = checkMoney;

				for (int j = 0; j < groupIDs.Count; j++)
				{
					dataGridView1.Rows[int.Parse(groupIDs[j].ToString())].Cells["print_page"].Value = checkMoney;
				}
			}

			checkMoney = 0;
			groupIndex = 0;

			labelStatus.Text = "계좌 전표 분석중";
			labelStatus.Refresh();

			await Task.Delay(100);

			// First matching pass. A row whose groupindex value occurs once among rows 1 onward is
			// matched to the first unflagged bank entry with the same date whose bankMONEY is the
			// negated row amount, or the same amount with bankGB equal to the row's datatype. For
			// example, an output of 5000 matches a bank amount of -5000, or a bank amount of 5000
			// of the same type.
			int groupCount = 0;
			//일단 1대1 거래을 찾아 준다.
			for (int i = 0; i < rowCount; i++)
			{
				// total_1 above 0 means the row already carries a bank index.
				if (Double.Parse(dataGridView1.Rows[i].Cells["total_1"].Value.ToString()) > 0)
					continue;

				if (unfoundGroupIDX.Contains(groupIndex.ToString()))
					continue;

				// A row without a notedate cannot be compared with bankDATE.
				if (dataGridView1.Rows[i].Cells["notedate"].Value == null)
					continue;

				checkMoney = 0;
				if (dataGridView1.Rows[i].Cells["datatype"].Value.ToString() == "1")
					checkMoney += Double.Parse(dataGridView1.Rows[i].Cells["realincome"].Value.ToString());
				else
					checkMoney += Double.Parse(dataGridView1.Rows[i].Cells["realoutput"].Value.ToString());

				groupCount = 0;
				// Counting starts at row 1, so row 0 never adds to any group's count.
				for (int j = 1; j < rowCount; j++)
				{
					if (Double.Parse(dataGridView1.Rows[j].Cells["groupindex"].Value.ToString()) == Double.Parse(dataGridView1.Rows[i].Cells["groupindex"].Value.ToString()))
					{
						groupCount++;
					}
				}
				if (groupCount == 1)
				{
					blnFind = false;
					findIDX = -1;
					for (int j = 0; j < bankDATE.Count; j++)
					{
						if (bankDATE[j].ToString() == dataGridView1.Rows[i].Cells["notedate"].Value.ToString() &&
							(-Double.Parse(bankMONEY[j].ToString()) == checkMoney ||
							 (Double.Parse(bankMONEY[j].ToString()) == checkMoney && bankGB[j].ToString() == dataGridView1.Rows[i].Cells["datatype"].Value.ToString())))
						{
							// Entries flagged "Y" are passed over. The flag is set just before the
							// entry is removed below.
							if (bankSYNC_DONE[j].ToString() != "Y")
							{
								for (int k = 0; k < rowCount; k++)
								{
									if (Double.Parse(dataGridView1.Rows[i].Cells["groupindex"].Value.ToString()) == Double.Parse(dataGridView1.Rows[k].Cells["groupindex"].Value.ToString()))
									{
										dataGridView1.Rows[k].Cells["total_1"].Value = Double.Parse(bankIDX[j].ToString());
										dataGridView1.Rows[k].Cells["total_2"].Value = Double.Parse(bankROW[j].ToString());
										dataGridView1.Rows[k].Cells["row_status"].Value = "N";
									}
								}
								bankSYNC_DONE[j] = "Y";
								blnFind = true;
								findIDX = j;
								break;
							}
						}
					}
					if (blnFind)
					{
						// The same index is removed from all seven parallel lists to keep them
						// aligned. Removal waits until the j loop has ended, so the index j stays
						// valid while the rows are labelled.
						bankIDX.RemoveAt(findIDX);
						bankROW.RemoveAt(findIDX);
						bankDATE.RemoveAt(findIDX);
						bankGB.RemoveAt(findIDX);
						bankMONEY.RemoveAt(findIDX);
						bankSYNC_DONE.RemoveAt(findIDX);
						bankTRANS_REMAIN.RemoveAt(findIDX);
					}
				}
			}
			// Second matching pass. Each unmatched row in a nonzero groupindex group totals the
			// whole group and searches with the same date, amount and type rule, using this row's
			// date and datatype. On a hit every member turns "N", so the other members are
			// skipped. On a miss the groupindex goes into unfoundGroupIDX, so the group is not
			// searched again.
			for (int i = 0; i < rowCount; i++)
			{
				groupIndex = Double.Parse(dataGridView1.Rows[i].Cells["groupindex"].Value.ToString());
				if (groupIndex == 0 ||
				dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "N" ||
				unfoundGroupIDX.Contains(groupIndex.ToString()))
				{
					continue;
				}

				checkMoney = 0;
				for (int j = 0; j < rowCount; j++)
				{
					if (Double.Parse(dataGridView1.Rows[j].Cells["groupindex"].Value.ToString()) == groupIndex)
					{
						if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
							checkMoney += Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
						else
							checkMoney += Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
					}
				}

				blnFind = false;
				findIDX = -1;
				for (int j = 0; j < bankDATE.Count; j++)
				{
					if (bankDATE[j].ToString() == dataGridView1.Rows[i].Cells["notedate"].Value.ToString() &&
						(-Double.Parse(bankMONEY[j].ToString()) == checkMoney ||
						 (Double.Parse(bankMONEY[j].ToString()) == checkMoney && bankGB[j].ToString() == dataGridView1.Rows[i].Cells["datatype"].Value.ToString())))
					{
						if (bankSYNC_DONE[j].ToString() != "Y")
						{
							for (int k = 0; k < rowCount; k++)
							{
								if (Double.Parse(dataGridView1.Rows[i].Cells["groupindex"].Value.ToString()) == Double.Parse(dataGridView1.Rows[k].Cells["groupindex"].Value.ToString()))
								{
									dataGridView1.Rows[k].Cells["total_1"].Value = Double.Parse(bankIDX[j].ToString());
									dataGridView1.Rows[k].Cells["total_2"].Value = Double.Parse(bankROW[j].ToString());
									dataGridView1.Rows[k].Cells["row_status"].Value = "N";
								}
							}
							bankSYNC_DONE[j] = "Y";
							blnFind = true;

							findIDX = j;
							break;
						}
					}
				}

				if (!blnFind)
				{
					unfoundGroupIDX.Add(groupIndex.ToString());
					unfoundGroupGB.Add(dataGridView1.Rows[i].Cells["datatype"].Value.ToString());
					unfoundGroupMoney.Add(checkMoney.ToString());
					unfoundGroupDATE.Add(dataGridView1.Rows[i].Cells["notedate"].Value.ToString());

					continue;
				}
				else
				{
					bankIDX.RemoveAt(findIDX);
					bankROW.RemoveAt(findIDX);
					bankDATE.RemoveAt(findIDX);
					bankGB.RemoveAt(findIDX);
					bankMONEY.RemoveAt(findIDX);
					bankSYNC_DONE.RemoveAt(findIDX);
					bankTRANS_REMAIN.RemoveAt(findIDX);
				}
			}
			// Third matching pass. Starting at each output row, it adds the realoutput of that row
			// and each later unmatched output row on the same notedate, in grid order, checking
			// after each addition for a bank entry on that date equal to the running total. For
			// example, same-day outputs of 3000, 2000 and 5000 against a bank entry of 5000 reach
			// 5000 after the second row, so the first two rows get that entry.
			checkMoney = 0;
			string checkDate = "";
			for (int i = 0; i < rowCount; i++)
			{
				if (dataGridView1.Rows[i].Cells["notedate"].Value == null)
					continue;

				// Only eight-character notedate values that do not end in "00" take part; this
				// filter recurs in every pass below.
				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length != 8)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					continue;

				if (dataGridView1.Rows[i].Cells["datatype"].Value.ToString() == "1")
					continue;

				checkDate = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
				checkMoney = 0;
				blnFind = false;
				findIDX = -1;
				groupIDs.Clear();

				for (int j = 0; j < rowCount; j++)
				{
					// Rows before the start row are not summed, so each run begins at row i.
					if (j < i)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value == null)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length != 8)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
						continue;

					if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
						continue;

					if (checkDate != dataGridView1.Rows[j].Cells["notedate"].Value.ToString())
						continue;

					if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N")
						continue;

					checkMoney += Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
					groupIDs.Add(j.ToString());

					for (int k = 0; k < bankMONEY.Count; k++)
					{
						// bankMONEY goes through int.Parse here, so it must be an integer string
						// for the comparison to run.
						if (bankDATE[k].ToString() == checkDate &&
							int.Parse(bankMONEY[k].ToString()) == checkMoney)
						{
							for (int p = 0; p < groupIDs.Count; p++)
							{
								int xxx = int.Parse(groupIDs[p].ToString());
								dataGridView1.Rows[xxx].Cells["total_1"].Value = Double.Parse(bankIDX[k].ToString());
								dataGridView1.Rows[xxx].Cells["total_2"].Value = Double.Parse(bankROW[k].ToString());
								dataGridView1.Rows[xxx].Cells["row_status"].Value = "N";
							}
							blnFind = true;
							findIDX = k;

							// Setting j to rowCount ends both the bank search and the summing for
							// this start row. Only the shortest run whose total hits a bank amount
							// is matched.
							j = rowCount;
							break;
						}
					}
					if (blnFind)
					{
						bankIDX.RemoveAt(findIDX);
						bankROW.RemoveAt(findIDX);
						bankDATE.RemoveAt(findIDX);
						bankGB.RemoveAt(findIDX);
						bankMONEY.RemoveAt(findIDX);
						bankSYNC_DONE.RemoveAt(findIDX);
						bankTRANS_REMAIN.RemoveAt(findIDX);
						j = rowCount;
					}
				}
			}

			// Fourth matching pass. It works like the third, but income rows are added and output
			// rows subtracted, so an entry is matched on the same-day net. For example, income of
			// 10000 then output of 3000 gives 10000 and then 7000, matching a bank amount of 7000.
			// A run of outputs alone is negative here and can only meet a negative bankMONEY.
			checkMoney = 0;
			checkDate = "";
			for (int i = 0; i < rowCount; i++)
			{
				if (dataGridView1.Rows[i].Cells["notedate"].Value == null)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length != 8)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					continue;

				checkDate = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
				checkMoney = 0;
				blnFind = false;
				findIDX = -1;
				groupIDs.Clear();

				for (int j = 0; j < rowCount; j++)
				{
					if (j < i)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value == null)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length != 8)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
						continue;

					if (checkDate != dataGridView1.Rows[j].Cells["notedate"].Value.ToString())
						continue;

					if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N")
						continue;

					if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
					{
						checkMoney += Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
					}
					else
					{
						checkMoney -= Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
					}
					groupIDs.Add(j.ToString());

					for (int k = 0; k < bankMONEY.Count; k++)
					{
						if (bankDATE[k].ToString() == checkDate &&
							int.Parse(bankMONEY[k].ToString()) == checkMoney)
						{
							for (int p = 0; p < groupIDs.Count; p++)
							{
								int xxx = int.Parse(groupIDs[p].ToString());
								dataGridView1.Rows[xxx].Cells["total_1"].Value = Double.Parse(bankIDX[k].ToString());
								dataGridView1.Rows[xxx].Cells["total_2"].Value = Double.Parse(bankROW[k].ToString());
								dataGridView1.Rows[xxx].Cells["row_status"].Value = "N";
							}
							blnFind = true;
							findIDX = k;
							j = rowCount;
							break;
						}
					}
					if (blnFind)
					{
						bankIDX.RemoveAt(findIDX);
						bankROW.RemoveAt(findIDX);
						bankDATE.RemoveAt(findIDX);
						bankGB.RemoveAt(findIDX);
						bankMONEY.RemoveAt(findIDX);
						bankSYNC_DONE.RemoveAt(findIDX);
						bankTRANS_REMAIN.RemoveAt(findIDX);
						j = rowCount;
					}
				}
			}

			// Fifth pass: merges fee rows. A fee row is an output (datatype "2") with scode "211"
			// whose memo, with spaces removed, contains the fee text. prevIDX tracks the first
			// unmatched row of the current date run among the rows that pass the filters.
			int prevIDX = 0;
			string prevDate = "";
			for (int i = 0; i < rowCount; i++)
			{
				// Row 0 takes no part in this pass.
				if (i < 1)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value == null)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length != 8)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					continue;

				if (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "N")
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString() != prevDate)
				{
					prevIDX = i;
					prevDate = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
				}

				if (dataGridView1.Rows[i].Cells["datatype"].Value.ToString() == "2" &&
				dataGridView1.Rows[i].Cells["scode"].Value.ToString() == "211" &&
				dataGridView1.Rows[i].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1)
				{
					checkDate = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
					checkMoney = 0;
					ArrayList feeRowIndexes = new ArrayList();
					// The scan runs from row 0 over unmatched output rows with scode "211" and no
					// bank index. It stops at the first such row whose date differs from the fee
					// row's.
					for (int j = 0; j < rowCount; j++)
					{
						if (dataGridView1.Rows[j].Cells["notedate"].Value == null)
							continue;

						if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length != 8)
							continue;

						if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
							continue;

						if (Double.Parse(dataGridView1.Rows[j].Cells["total_1"].Value.ToString()) > 0)
							continue;

						if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
							continue;

						if (dataGridView1.Rows[j].Cells["scode"].Value.ToString() != "211")
							continue;

						if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N")
							continue;

						if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString() != checkDate)
						{
							break;
						}

						feeRowIndexes.Add(j.ToString());

						checkMoney += Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
					}

					// Two or more gathered rows are merged into the first: it takes their summed
					// realoutput and the fee memo, and the others are removed from last to first
					// so the lower indexes stay valid.
					if (feeRowIndexes.Count > 1)
					{
						dataGridView1.Rows[int.Parse(feeRowIndexes[0].ToString())].Cells["realoutput"].Value = checkMoney;
						dataGridView1.Rows[int.Parse(feeRowIndexes[0].ToString())].Cells["notememo"].Value = "필요경비수수료";

						for (int j = feeRowIndexes.Count - 1; j > 0; j--)
						{
							dataGridView1.Rows.RemoveAt(int.Parse(feeRowIndexes[j].ToString()));
						}
					}
					// InsertCopy puts a row based on the first gathered row at prevIDX. That
					// shifts the original down by one, so it is removed at its index + 1; this
					// relies on prevIDX not lying after it.
					if (feeRowIndexes.Count >= 1)
					{
						dataGridView1.Rows.InsertCopy(int.Parse(feeRowIndexes[0].ToString()), prevIDX);
						dataGridView1.Rows.RemoveAt(int.Parse(feeRowIndexes[0].ToString()) + 1);
					}
				}
			}

			checkMoney = 0;
			checkDate = "";
			double 필요경비수수료금액 = 0;
			int tempInt = 0;
			string memoString = "";
			// memoString keeps the first of these suffixes found in a run's memos, and the
			// hold-back check below relies on it.
			ArrayList contractList = new ArrayList();
			contractList.Add("_BC");
			contractList.Add("_삼성");
			contractList.Add("_KB");
			contractList.Add("_신한");
			// Sixth matching pass. It builds the same-day net as before, but a fee row is left out
			// of the net: its realoutput becomes 필요경비수수료금액 and its index becomes tempInt. When the
			// net exceeds a bank amount of that date by no more than the fee, part of the fee is
			// taken off so the net lands exactly on that amount.
			for (int i = 0; i < rowCount; i++)
			{
				if (dataGridView1.Rows[i].Cells["notedate"].Value == null)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length != 8)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					continue;

				checkDate = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
				checkMoney = 0;
				blnFind = false;
				findIDX = -1;
				groupIDs.Clear();
				필요경비수수료금액 = 0;
				tempInt = 0;
				memoString = "";

				for (int j = 0; j < rowCount; j++)
				{
					if (j < i)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value == null)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length != 8)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
						continue;

					if (checkDate != dataGridView1.Rows[j].Cells["notedate"].Value.ToString())
						continue;

					if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N")
						continue;

					// When a run holds several fee rows, the last one seen supplies the amount and
					// the index.
					if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "2" &&
					dataGridView1.Rows[j].Cells["scode"].Value.ToString() == "211" &&
					dataGridView1.Rows[j].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1)
					{
						필요경비수수료금액 = Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
						tempInt = j;
					}
					else
					{
						if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
						{
							checkMoney += Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
						}
						else
						{
							checkMoney -= Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
						}
						groupIDs.Add(j.ToString());

						if (memoString == "")
						{
							for (int x = 0; x < contractList.Count; x++)
							{
								// A suffix counts only at index 2 or later.
								if (dataGridView1.Rows[j].Cells["notememo"].Value.ToString().IndexOf(contractList[x].ToString()) > 1)
								{
									memoString = contractList[x].ToString();
									break;
								}
							}
						}
					}

					// A split is tried only after a fee row has been met in this run and while the
					// net is above 1000.
					if (필요경비수수료금액 > 0 && checkMoney > 1000)
					{
						// This holds back the split while the next row is on the same date and its
						// memo holds the same suffix, so those rows are added to the net first. j
						// < RowCount - 2 keeps j + 1 off the empty last grid row. When no suffix was found,
						// memoString is empty and IndexOf("") returns 0, so this test never holds.
						if (j < dataGridView1.RowCount - 2 &&
						dataGridView1.Rows[j + 1].Cells["notememo"].Value.ToString().IndexOf(memoString) > 1 &&
						dataGridView1.Rows[j + 1].Cells["notedate"].Value.ToString() == checkDate)
						{
							continue;
						}

						// Worked example: a net of 51000, a fee of 3000 and a bank entry of 50000
						// that day. The gap of 1000 is within 3000, so 보낸금액 = 1000 and 나머지금액 =
						// 2000. The fee row's realoutput becomes 1000, a new row after j takes
						// 2000, the net drops to 50000 and the fee row joins the group, so the
						// exact search below claims the entry.
						for (int k = 0; k < bankMONEY.Count; k++)
						{
							if (bankDATE[k].ToString() == checkDate &&
							checkMoney > int.Parse(bankMONEY[k].ToString()) &&
							checkMoney - int.Parse(bankMONEY[k].ToString()) <= 필요경비수수료금액)
							{
								double 보낸금액 = checkMoney - int.Parse(bankMONEY[k].ToString());
								double 나머지금액 = 필요경비수수료금액 - 보낸금액;

								// With no remainder, the fee row's own amount already equals 보낸금액,
								// so no extra row is needed.
								if (나머지금액 > 0)
								{
									// The fee row was met at or before j in this run, so inserting
									// at j + 1 does not shift tempInt.
									dataGridView1.Rows.InsertCopy(tempInt, j + 1);
									dataGridView1.Rows[tempInt].Cells["realoutput"].Value = 보낸금액;
									dataGridView1.Rows[j + 1].Cells["realoutput"].Value = 나머지금액;
								}

								checkMoney -= 보낸금액;
								필요경비수수료금액 = 나머지금액;
								groupIDs.Add(tempInt.ToString());
								break;
							}
						}
					}

					// The exact-match search runs after every added row. On a hit, each row in
					// groupIDs gets the bank index, bank row, "N" and the bank amount in
					// print_page.
					for (int k = 0; k < bankMONEY.Count; k++)
					{
						if (bankDATE[k].ToString() == checkDate &&
							int.Parse(bankMONEY[k].ToString()) == checkMoney)
						{
							for (int p = 0; p < groupIDs.Count; p++)
							{
								int xxx = int.Parse(groupIDs[p].ToString());
								dataGridView1.Rows[xxx].Cells["total_1"].Value = Double.Parse(bankIDX[k].ToString());
								dataGridView1.Rows[xxx].Cells["total_2"].Value = Double.Parse(bankROW[k].ToString());
								dataGridView1.Rows[xxx].Cells["row_status"].Value = "N";
								dataGridView1.Rows[xxx].Cells["print_page"].Value = Double.Parse(bankMONEY[k].ToString());
							}
							blnFind = true;
							findIDX = k;
							j = rowCount;
							checkMoney = 0;
							break;
						}
					}
					if (blnFind)
					{
						bankIDX.RemoveAt(findIDX);
						bankROW.RemoveAt(findIDX);
						bankDATE.RemoveAt(findIDX);
						bankGB.RemoveAt(findIDX);
						bankMONEY.RemoveAt(findIDX);
						bankSYNC_DONE.RemoveAt(findIDX);
						bankTRANS_REMAIN.RemoveAt(findIDX);
						j = rowCount;
						checkMoney = 0;
					}
				}
			}

			checkMoney = 0;
			checkDate = "";
			필요경비수수료금액 = 0;
			tempInt = 0;
			// Seventh matching pass. It repeats the fee-split matching of the sixth pass without
			// the suffix hold-back, for the rows still unmatched.
			for (int i = 0; i < rowCount; i++)
			{
				if (dataGridView1.Rows[i].Cells["notedate"].Value == null)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length != 8)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					continue;

				checkDate = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
				checkMoney = 0;
				blnFind = false;
				findIDX = -1;
				groupIDs.Clear();
				필요경비수수료금액 = 0;
				tempInt = 0;

				for (int j = 0; j < rowCount; j++)
				{
					if (j < i)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value == null)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length != 8)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
						continue;

					if (checkDate != dataGridView1.Rows[j].Cells["notedate"].Value.ToString())
						continue;

					if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N")
						continue;

					if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "2" &&
					dataGridView1.Rows[j].Cells["scode"].Value.ToString() == "211" &&
					dataGridView1.Rows[j].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1)
					{
						필요경비수수료금액 = Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
						tempInt = j;
					}
					else
					{
						if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
						{
							checkMoney += Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
						}
						else
						{
							checkMoney -= Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
						}
						groupIDs.Add(j.ToString());
					}

					if (필요경비수수료금액 > 0 && checkMoney > 1000)
					{
						for (int k = 0; k < bankMONEY.Count; k++)
						{
							if (bankDATE[k].ToString() == checkDate &&
							checkMoney > int.Parse(bankMONEY[k].ToString()) &&
							checkMoney - int.Parse(bankMONEY[k].ToString()) <= 필요경비수수료금액)
							{
								double 보낸금액 = checkMoney - int.Parse(bankMONEY[k].ToString());
								double 나머지금액 = 필요경비수수료금액 - 보낸금액;

								if (나머지금액 > 0)
								{
									dataGridView1.Rows.InsertCopy(tempInt, j + 1);
									dataGridView1.Rows[tempInt].Cells["realoutput"].Value = 보낸금액;
									dataGridView1.Rows[j + 1].Cells["realoutput"].Value = 나머지금액;
								}

								checkMoney -= 보낸금액;
								필요경비수수료금액 = 나머지금액;
								groupIDs.Add(tempInt.ToString());
								break;
							}
						}
					}

					for (int k = 0; k < bankMONEY.Count; k++)
					{
						if (bankDATE[k].ToString() == checkDate &&
							int.Parse(bankMONEY[k].ToString()) == checkMoney)
						{
							for (int p = 0; p < groupIDs.Count; p++)
							{
								int xxx = int.Parse(groupIDs[p].ToString());
								dataGridView1.Rows[xxx].Cells["total_1"].Value = Double.Parse(bankIDX[k].ToString());
								dataGridView1.Rows[xxx].Cells["total_2"].Value = Double.Parse(bankROW[k].ToString());
								dataGridView1.Rows[xxx].Cells["row_status"].Value = "N";
								dataGridView1.Rows[xxx].Cells["print_page"].Value = Double.Parse(bankMONEY[k].ToString());
							}
							blnFind = true;
							findIDX = k;
							j = rowCount;
							checkMoney = 0;
							break;
						}
					}
					if (blnFind)
					{
						bankIDX.RemoveAt(findIDX);
						bankROW.RemoveAt(findIDX);
						bankDATE.RemoveAt(findIDX);
						bankGB.RemoveAt(findIDX);
						bankMONEY.RemoveAt(findIDX);
						bankSYNC_DONE.RemoveAt(findIDX);
						bankTRANS_REMAIN.RemoveAt(findIDX);
						j = rowCount;
						checkMoney = 0;
					}
				}
			}

			checkMoney = 0;
			checkDate = "";
			필요경비수수료금액 = 0;
			tempInt = 0;
			// Eighth pass: pools the unmatched fee rows. Their realoutput is summed into
			// 필요경비수수료금액; the first is kept at tempInt and the rest are removed. For example, fee
			// rows of 2000 and 1500 leave one row and a pool of 3500. i and rowCount are
			// decremented so the row moving into slot i is still checked and the bound follows the
			// grid.
			for (int i = 0; i < rowCount; i++)
			{
				if (dataGridView1.Rows[i].Cells["notedate"].Value == null)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length != 8)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					continue;

				if (Double.Parse(dataGridView1.Rows[i].Cells["total_1"].Value.ToString()) > 0)
					continue;

				if (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "N")
					continue;

				if (dataGridView1.Rows[i].Cells["datatype"].Value.ToString() == "2" &&
				dataGridView1.Rows[i].Cells["scode"].Value.ToString() == "211" &&
				dataGridView1.Rows[i].Cells["notememo"].Value.ToString().Replace(" ", "").IndexOf("필요경비수수료") > -1)
				{
					필요경비수수료금액 += Double.Parse(dataGridView1.Rows[i].Cells["realoutput"].Value.ToString());
					// A tempInt of 0 stands for "no fee row kept yet".
					if (tempInt == 0)
					{
						tempInt = i;
					}
					else
					{
						dataGridView1.Rows.RemoveAt(i);
						i--;
						rowCount--;
					}
				}
			}
			if (tempInt > 0)
			{
				// The kept fee row is moved toward the end of the grid and its memo rewritten.
				// tempInt then points at the moved row, the last one the passes cover, which the
				// split in the final matching pass relies on.
				dataGridView1.Rows.InsertCopy(tempInt, rowCount);
				dataGridView1.Rows.RemoveAt(tempInt);
				tempInt = rowCount - 1;
				// The new memo contains a space, but the fee tests strip spaces before IndexOf, so
				// this row still counts as a fee row.
				dataGridView1.Rows[tempInt].Cells["notememo"].Value = "필요경비 수수료";
			}

			// Ninth matching pass. It runs the net matching once more, drawing on the pooled fee
			// for every date. 필요경비수수료금액 is not reset for each start row, so whatever one split
			// uses is no longer available for later dates.
			for (int i = 0; i < rowCount; i++)
			{
				if (dataGridView1.Rows[i].Cells["notedate"].Value == null)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().Length != 8)
					continue;

				if (dataGridView1.Rows[i].Cells["notedate"].Value.ToString().EndsWith("00"))
					continue;

				if (Double.Parse(dataGridView1.Rows[i].Cells["total_1"].Value.ToString()) > 0)
					continue;

				if (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "N")
					continue;

				checkDate = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
				checkMoney = 0;
				blnFind = false;
				findIDX = -1;
				groupIDs.Clear();

				for (int j = 0; j < rowCount; j++)
				{
					if (j < i)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value == null)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().Length != 8)
						continue;

					if (dataGridView1.Rows[j].Cells["notedate"].Value.ToString().EndsWith("00"))
						continue;

					if (checkDate != dataGridView1.Rows[j].Cells["notedate"].Value.ToString())
						continue;

					if (dataGridView1.Rows[j].Cells["row_status"].Value.ToString() == "N")
						continue;

					if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
					{
						checkMoney += Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
					}
					else
					{
						checkMoney -= Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
					}
					groupIDs.Add(j.ToString());

					if (필요경비수수료금액 > 0 && checkMoney > 1000)
					{
						for (int k = 0; k < bankMONEY.Count; k++)
						{
							if (bankDATE[k].ToString() == checkDate &&
							checkMoney > int.Parse(bankMONEY[k].ToString()) &&
							checkMoney - int.Parse(bankMONEY[k].ToString()) <= 필요경비수수료금액)
							{
								double 보낸금액 = checkMoney - int.Parse(bankMONEY[k].ToString());
								double 나머지금액 = 필요경비수수료금액 - 보낸금액;
								// tempInt2 is the slot just after j, where an inserted row lands.
								int tempInt2 = j + 1;

								// Part of the fee is left over, so a row based on the fee row is
								// inserted at j + 1; a fee row lying after j is pushed down by
								// one, hence tempInt++. The new row takes 보낸금액 and the date and
								// short date of row j, and the fee row keeps 나머지금액 for later
								// matches.
								if (나머지금액 > 0)
								{
									dataGridView1.Rows.InsertCopy(tempInt, j + 1);
									tempInt++;
									dataGridView1.Rows[tempInt2].Cells["realoutput"].Value = 보낸금액;
									dataGridView1.Rows[tempInt].Cells["realoutput"].Value = 나머지금액;
									dataGridView1.Rows[tempInt2].Cells["notedate"].Value = dataGridView1.Rows[tempInt2 - 1].Cells["notedate"].Value.ToString();
									dataGridView1.Rows[tempInt2].Cells["notedateshort"].Value = dataGridView1.Rows[tempInt2 - 1].Cells["notedateshort"].Value.ToString();
									groupIDs.Add(tempInt2.ToString());
								}
								else
								{
									// With no remainder, the fee row itself joins this group,
									// taking row j's date and short date and 보낸금액, which equals
									// the whole remaining fee.
									dataGridView1.Rows[tempInt].Cells["notedate"].Value = dataGridView1.Rows[j].Cells["notedate"].Value.ToString();
									dataGridView1.Rows[tempInt].Cells["notedateshort"].Value = dataGridView1.Rows[j].Cells["notedateshort"].Value.ToString();
									dataGridView1.Rows[tempInt].Cells["realoutput"].Value = 보낸금액;
									groupIDs.Add(tempInt.ToString());
								}

								checkMoney -= 보낸금액;
								// The pool shrinks to 나머지금액 for the start rows that follow.
								필요경비수수료금액 = 나머지금액;
								break;
							}
						}
					}

					for (int k = 0; k < bankMONEY.Count; k++)
					{
						if (bankDATE[k].ToString() == checkDate &&
							int.Parse(bankMONEY[k].ToString()) == checkMoney)
						{
							for (int p = 0; p < groupIDs.Count; p++)
							{
								int xxx = int.Parse(groupIDs[p].ToString());
								dataGridView1.Rows[xxx].Cells["total_1"].Value = Double.Parse(bankIDX[k].ToString());
								dataGridView1.Rows[xxx].Cells["total_2"].Value = Double.Parse(bankROW[k].ToString());
								dataGridView1.Rows[xxx].Cells["row_status"].Value = "N";
							}
							blnFind = true;
							findIDX = k;
							j = rowCount;
							checkMoney = 0;
							break;
						}
					}
					if (blnFind)
					{
						bankIDX.RemoveAt(findIDX);
						bankROW.RemoveAt(findIDX);
						bankDATE.RemoveAt(findIDX);
						bankGB.RemoveAt(findIDX);
						bankMONEY.RemoveAt(findIDX);
						bankSYNC_DONE.RemoveAt(findIDX);
						bankTRANS_REMAIN.RemoveAt(findIDX);
						j = rowCount;
						checkMoney = 0;
					}
				}
			}

			ArrayList tempMemo = new ArrayList();
			ArrayList tempDay = new ArrayList();
			string datePrefix = "";
			for (int i = 0; i < rowCount; i++)
			{
				if (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "D")
				{
					if (i >= 1)
					{
						datePrefix = dataGridView1.Rows[i].Cells["notedate"].Value.ToString();
						if (datePrefix.Length == 8)
						{
							tempDay.Add(datePrefix.Substring(6, 2));
							tempMemo.Add(dataGridView1.Rows[i].Cells["notememo"].Value.ToString());
						}
					}
				}
			}

			// For each set of rows that share a total_1 value, this writes the absolute net
			// (income minus output) into print_page of every member; status 10000 marks a row as
			// done so each set is summed once. For example, income of 10000 and output of 3000
			// under one bank index give 7000, and a set of outputs totalling 5000 gives 5000.
			// Unmatched rows all carry total_1 0 and form a single set from the first of them
			// onward.
			for (int i = 1; i < rowCount; i++)
			{
				// The loop starts at 1, but this skips row 1 too, so rows 0 and 1 are neither
				// summed nor written.
				if (i < 2)
				{
					continue;
				}

				if (Double.Parse(dataGridView1.Rows[i].Cells["status"].Value.ToString()) == 10000)
				{
					continue;
				}

				double groupAdd = 0;
				for (int j = i; j < rowCount; j++)
				{
					if (Double.Parse(dataGridView1.Rows[j].Cells["status"].Value.ToString()) == 10000)
					{
						continue;
					}

					if (Double.Parse(dataGridView1.Rows[i].Cells["total_1"].Value.ToString()) == Double.Parse(dataGridView1.Rows[j].Cells["total_1"].Value.ToString()))
					{
						if (dataGridView1.Rows[j].Cells["datatype"].Value.ToString() == "1")
						{
							groupAdd += Double.Parse(dataGridView1.Rows[j].Cells["realincome"].Value.ToString());
						}
						else
						{
							groupAdd -= Double.Parse(dataGridView1.Rows[j].Cells["realoutput"].Value.ToString());
						}
					}
				}

				if (groupAdd < 0)
					groupAdd = -groupAdd;

				for (int j = i; j < rowCount; j++)
				{
					if (Double.Parse(dataGridView1.Rows[j].Cells["status"].Value.ToString()) == 10000)
					{
						continue;
					}

					if (Double.Parse(dataGridView1.Rows[i].Cells["total_1"].Value.ToString()) == Double.Parse(dataGridView1.Rows[j].Cells["total_1"].Value.ToString()))
					{
						dataGridView1.Rows[j].Cells["print_page"].Value = groupAdd;
						dataGridView1.Rows[j].Cells["status"].Value = 10000;
					}
				}

			}

			// sendBankWithSomeDirect becomes true when any row from index 1 onward is still "D".
			// This method never sets it to false.
			for (int i = 0; i < rowCount; i++)
			{
				if (i < 1)
				{
					continue;
				}

				if (dataGridView1.Rows[i].Cells["row_status"].Value.ToString() == "D")
				{
					sendBankWithSomeDirect = true;
					break;
				}
			}
		}
		#endregion [setBankIDX]
	}
}
