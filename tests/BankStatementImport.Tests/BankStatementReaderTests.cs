/*
 * Checks that BankStatementReader.getDataByExcel turns a bank's statement export into parallel
 * columns of date, memo, deposit, withdrawal and balance. Each test writes an export file with
 * ExportFiles into a fresh temporary folder, which is also made the current directory. It then
 * calls the reader inside ClosingDialogs, so a message box the reader shows is closed by a timer
 * rather than blocking the test, and compares the rows joined by "|". The theory runs once per
 * entry of Formats. The two facts cover an unknown bank name and a file with no transaction table,
 * which checkSendFile must report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static BankStatementImport.Tests.ExportFiles;

namespace BankStatementImport.Tests
{
	/// <summary>
	/// Implements IDisposable so xUnit restores the working directory and deletes the per-test
	/// temporary folder after each test.
	/// </summary>
	public class BankStatementReaderTests : IDisposable
	{
		/// <summary>
		/// One export case: Bank is the name passed to getDataByExcel, File the name the export is
		/// written under, Write the action that writes it, and Rows the expected output.
		/// </summary>
		private sealed class Format
		{
			public string Bank, File;
			/// <summary>
			/// Takes the full path to write to; the builders in ExportFiles return such actions.
			/// </summary>
			public Action<string> Write;
			/// <summary>
			/// Expected rows in the order the reader must return them. For some cases this is the
			/// file's order reversed, so the order itself is part of what is checked.
			/// </summary>
			public string[] Rows;
		}

		/// <summary>
		/// Lets each dictionary entry list its expected rows inline through params rather than
		/// building an array.
		/// </summary>
		private static Format F(string bank, string file, Action<string> write, params string[] rows)
		{
			return new Format { Bank = bank, File = file, Write = write, Rows = rows };
		}

		/// <summary>Each reader and each of its formats: the export file and the rows it must give, "date|memo|deposit|withdrawal|balance".</summary>
		private static readonly Dictionary<string, Format> Formats = new Dictionary<string, Format>
		{
			["Woori"] = F("우리은행", "woori.xls", Html(
				Table(R("계좌번호", "1002-123-456789")),
				Table(R("거래일시", "구분", "적요", "출금", "입금", "잔액"),
					R("2024.03.05 10:00:00", "입금", "급여", "", "1,500,000", "2,500,000원"),
					R("", "", "", "", "", ""),
					R("2024-03-04 09:00", "출금", "전기료", "30,000", "", "1,000,000"),
					R("2024/03/01", "입금", "이자", "", "1,234", "1,030,000"))),
				"20240301|이자|1234|0|1030000", "20240304|전기료|0|30000|1000000", "20240305|급여|1500000|0|2500000"),
			["KJ"] = F("광주은행", "kj.xls", Xls(null,
				R("광주은행 거래내역조회"), R("계좌번호", "1107-000-000000"), R("예금주", "유치원"), R("조회기간", "2024.03.01~2024.03.31"),
				R("통화", "원"), R("조회일시", "2024.04.01"), R("건수", "4"),
				R("거래일시", "구분", "적요", "", "", "", "출금액", "입금액", "잔액"),
				R("2024/03/05 14:20:11", "", "월세", "", "", "", "500,000", "", "1,200,000"),
				R("2024/03/04 09:10:00", "", "입금", "", "", "", "", "700,000", "1,700,000"),
				R("2024/03/03 11:00:00", "", "정정", "", "", "", "NaN", "NaN", "NaN"),
				R("2024/03/02 08:00:00", "", "통신비", "", "", "", "45,000", "", "1,000,000")),
				"20240302|통신비|0|45000|1000000", "20240304|입금|700000|0|1700000", "20240305|월세|0|500000|1200000"),
			["NH company"] = F("농협", "nh.xls", Html(
				Table(R("번호", "거래일시", "출금금액", "입금금액", "거래후잔액", "거래점", "거래기록사항"),
					R("3", "2024/03/05 10:11:12", "20,000", "", "980,000", "본점", "카드대금"),
					R("2", "2024/03/04 13:00:00", "", "500,000", "1,000,000", "인터넷", "보조금"),
					R("1", "2024/03/02 09:30:00", "1,000", "", "500,000", "인터넷", "수수료"),
					R("", "합계", "21,000", "500,000", "", "", ""),
					R("0", "2024/03/01 09:00:00", "9", "", "9", "", "합계 뒤"))),
				"20240302|수수료|0|1000|500000", "20240304|보조금|500000|0|1000000", "20240305|카드대금|0|20000|980000"),
			["NH person"] = F("농협", "nh.xls", Html(
				Table(R("입출금거래내역조회"), R("계좌번호", "301-0000-0000-00")),
				Table(R("순번", "거래일시", "출금금액", "입금금액", "잔액", "거래점", "거래내용"),
					R("1", "2024-03-06 11:00:00", "", "300,000", "800,000", "농협", "후원금"),
					R("2", "2024.03.05", "50,000", "", "500,000", "농협", "교재비"))),
				"20240305|교재비|0|50000|500000", "20240306|후원금|300000|0|800000"),
			["KB company"] = F("국민은행", "kb.xls", Xls(null,
				R("국민은행 거래내역"), R("계좌번호", "123-45-6789"), R("예금주", "유치원"), R("조회기간", "2024.03.01~2024.03.31"), R("건수", "3"),
				R("번호", "거래일시", "출금액", "입금액", "잔액", "거래점", "적요", "의뢰인"),
				R("1", "2024.03.05 10:11", "", "250,000", "1,250,000", "강남", "입금", "김철수"),
				R("2", "2024.03.04 16:00", "100,000", "", "1,000,000", "강남", "자동이체", " "),
				R("", "", "", "", "", "", "", ""),
				R("3", "2024.03.01 09:00", "5,000", "", "1,100,000", "강남", "수수료", "")),
				"20240301|수수료|0|5000|1100000", "20240304|자동이체|0|100000|1000000", "20240305|김철수|250000|0|1250000"),
			["KB person"] = F("국민은행", "kb.xls", Html(
				"<table width='605' border='1' cellspacing='1' cellpadding='4'>" + Tr("계좌번호", "123-456") + "</table>",
				"<table width='605' border='1' cellspacing='1' cellpadding='4'>",
				Tr("거래일시", "적요", "보낸분/받는분", "내용", "출금액", "입금액", "잔액"),
				Tr("2024.03.05 오후 3:10", "타행", "홍길동", "", "", "70,000", "570,000"),
				Tr("2024.03.04", "CMS", "관리비", "3월 관리비", "30,000", "", "500,000"),
				Tr("24.03.02 오전 9:00", "이자", "", "결산이자", "", "120", "530,000"),
				"</table>"),
				"20240302|결산이자|120|0|530000", "20240304|3월 관리비|0|30000|500000", "20240305|홍길동|70000|0|570000"),
			["Citi"] = F("씨티은행", "citi.xls", Xls(null,
				R("거래일자", "거래시간", "구분", "적요", "출금", "입금", "잔액"),
				R("조회기간: 2024.03"),
				R("2024-03-01", "09:00", "입금", "보조금", "", "\\800,000", "800,000"),
				R("", "10:00", "출금", "식자재", "\\120,000", "", "680,000"),
				R("2024-03-03", "11:00", "출금", "교구", "\\80,000", "", "600,000")),
				"20240301|보조금|800000|0|800000", "20240301|식자재|0|120000|680000", "20240303|교구|0|80000|600000"),
			["SH excel"] = F("신한은행", "sh.xls", Xls("Microsoft Office9 User",
				R("거래일자", "거래시간", "입금", "출금", "내용", "잔액"),
				R("2024-03-05", "10:00", "", "60,000", "급식비", "940,000"),
				R("2024-03-04", "09:00", "1,000,000", "", "보육료", "1,000,000")),
				"20240304|보육료|1000000|0|1000000", "20240305|급식비|0|60000|940000"),
			["SH html"] = F("신한은행", "sh.xls", Html(
				Table(R("신한은행 거래내역조회"), R("계좌번호", "110-000-000000"), R("예금주", "어린이집"), R("조회기간", "2024.03.01 ~ 2024.03.31"),
					R("조회일시", "2024.04.01"), R("건수", "2")),
				Table(R("거래일자", "거래시간", "적요", "출금(원)", "입금(원)", "내용", "잔액(원)"),
					R("2024-03-05", "10:00", "체크", "45,000", "", "문구점", "955,000"),
					R("", "", "", "", "", "", ""),
					R("거래일자", "거래시간", "적요", "출금(원)", "입금(원)", "내용", "잔액(원)"),
					R("2024-03-02", "09:00", "이체", "", "1,000,000", "보육료", "1,000,000"))),
				"20240302|보육료|1000000|0|1000000", "20240305|문구점|0|45000|955000"),
			["KEB year"] = F("외환은행", "keb.xls", Html(
				Table(R("최근1년이내거래내역조회")),
				Table(R("거래일시", "구분", "출금", "입금", "잔액", "적요"),
					R("계좌번호", "620-000000-000"), R("예금주", "유치원"), R("조회기간", "2023.04.01~2024.03.31"),
					R("거래일시", "구분", "출금액", "입금액", "잔액", "적요"),
					R("2024-03-01 09:00", "입금", "", "200,000", "1,200,000", "보조금"),
					R("24/03/02 10:30", "출금", "50,000", "", "1,150,000", "교재"),
					R("2024.03.03", "출금", "10,000", "", "1,140,000", "수수료"),
					R("합계", "", "60,000", "200,000", "", ""))),
				"20240301|보조금|200000|0|1200000", "20240302|교재|0|50000|1150000", "20240303|수수료|0|10000|1140000"),
			["KEB standard"] = F("외환은행", "keb.xls", path => File.WriteAllText(path, string.Join("\n",
				"<html xmlns:x=\"urn:schemas-microsoft-com:office:excel\">",
				"<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"><title>거래내역</title></head>",
				"<body>",
				"<table style=\"border-collapse:collapse;table-layout:fixed;\"><tr><td>계좌번호</td><td x:str=\"620-000000-000\">620-000000-000</td></tr></table>",
				"<table>",
				Tr("거래일자", "구분", "적요", "출금", "입금", "잔액"),
				"<tr><td x:str>2024-03-04</td><td>입금</td><td>보육료</td><td x:num>0</td><td x:num=\"300000\">300,000</td><td x:num=\"1300000\">1,300,000</td></tr>",
				"<![if supportMisalignedColumns]><tr><td></td></tr><![endif]>",
				"<tr><td>24-03-05 14:00</td><td>출금</td><td>급식재료</td><td x:num=\"25000\">25,000</td><td x:num>0</td><td x:num=\"1275000\">1,275,000</td></tr>",
				Tr("합계", "", "", "25,000", "300,000", ""),
				"</table></body></html>")),
				"20240304|보육료|300000|0|1300000", "20240305|급식재료|0|25000|1275000"),
			["KN"] = F("경남은행", "kn.xls", Xls(null,
				R("거래일자", "거래시간", "구분", "거래금액", "잔액", "적요"),
				R("2024.03.01", "09:00", "입금", "400,000", "400,000", "보조금"),
				R("2024.03.02", "10:00", "출금", "150,000", "250,000", "교구구입"),
				R("합계", "", "", "550,000", "", "")),
				"20240301|보조금|400000|0|400000", "20240302|교구구입|0|150000|250000"),
			["Hana company"] = F("하나은행", "hana.xls", Html(
				Table(R("거래내역조회"), R("계좌번호", "123-910000-00000")),
				Table(R("No", "거래일시", "적요", "입금", "출금", "잔액"),
					R("2", "2024-03-06 오후 3:10", "이자", "15", "", "900,015"),
					R("1", "2024-03-05 오전 9:00", "공과금", "", "100,000", "900,000"),
					R("", "", "", "", "", ""))),
				"20240305|공과금|0|100000|900000", "20240306|이자|15|0|900015"),
			["Hana person"] = F("하나은행", "hana.xls", Xls(null,
				R("하나은행 거래내역"), R("계좌번호", "123-910000-00000"), R("예금주", "유치원"), R("조회기간", "2024.03"), R("건수", "2"),
				R("거래일", "시간", "적요", "입금액", "출금액", "잔액"),
				R("2024/03/01", "09:00", "보육료", "600,000", "", "1,600,000"),
				R("", "", "", "", "", ""),
				R("2024-03-02", "10:00", "가스비", "", "40,000", "1,560,000"),
				R("합계", "", "", "600,000", "40,000", "")),
				"20240301|보육료|600000|0|1600000", "20240302|가스비|0|40000|1560000"),
			["IBK"] = F("기업은행", "ibk.xls", Html(
				Table(R("기업은행 거래내역")),
				"<table>",
				"<tr><td>No</td>",
				"<td>거래일시</td><td>출금</td><td>입금</td><td>잔액</td><td>적요</td></tr>",
				Tr("1", "2024-03-07 10:00:00", "", "90,000", "590,000", "후원금"),
				Tr("2", "2024.03.06 09:00", "10,000", "", "500,000", "우편료"),
				Tr("", "", "10,000", "90,000", "", "합계"),
				"</table>"),
				"20240306|우편료|0|10000|500000", "20240307|후원금|90000|0|590000"),
			["DGB"] = F("대구은행", "dgb.xls", Html(
				Table(R("대구은행 거래내역")),
				"<table>",
				"<tr><td>No</td>",
				"<td>거래일시</td><td>구분</td><td>출금</td><td>입금</td><td>잔액</td><td>적요</td></tr>",
				Tr("1", "2024.03.08 10:00", "입금", "", "250,000", "250,000", "입학금"),
				Tr("2", "20240309", "출금", "50,000", "", "200,000", "소모품"),
				"</table>"),
				"20240308|입학금|250000|0|250000", "20240309|소모품|0|50000|200000"),
			["SCFirst html"] = F("제일은행", "sc.xls", Html(
				"<div id=\"mainContent\">",
				Table(R("SC제일은행 거래내역")),
				"<table width='100%'><tr><td><div>",
				"<table cellSpacing='0' cellPadding='0' style=' border-spacing:0; border-collapse:collapse; '>",
				Tr("2024.03.01", "0", "0", "1,000,000", "", "이월"),
				Tr("2024.03.02 10:00", "0", "300,000", "1,300,000", "이체", "보육료"),
				Tr("2024.03.03 11:00", "80,000", "0", "1,220,000", "카드", "급식비"),
				"</table></div></td></tr></table>",
				"</div>"),
				"20240302|보육료|300000|0|1300000", "20240303|급식비|0|80000|1220000"),
			["SCFirst xls"] = F("제일은행", "sc.xls", Xls(null,
				R("SC제일은행"), R("계좌번호", "100-20-000000"), R("예금주", "유치원"), R("조회기간", "2024.03"), R("통화", "KRW"),
				R("조회일시", "2024.04.01"), R("건수", "2"), R("비고", ""),
				R("거래일", "출금", "입금", "잔액", "구분", "적요"),
				R("2024-03-10", "0", "500,000", "1,500,000", "이체", "보조금"),
				R("2024-03-11", "20,000", "0", "1,480,000", "카드", "다과"),
				R("입금합계", "", "500,000", "", "", "")),
				"20240310|보조금|500000|0|1500000", "20240311|다과|0|20000|1480000"),
			["EPost over 3 months"] = F("우체국", "epost.xls", Html(
				"<table>",
				Tr("우체국 거래내역"), Tr("계좌번호", "012345-01-000000"), Tr("예금주", "유치원"), Tr("조회기간", "2023.12.01~2024.03.31"),
				Tr("조회일시", "2024.04.01"), Tr("건수", "4"), Tr("통화", "원"),
				Tr("거래일시", "구분", "입금", "출금", "잔액", "취급점", "적요"),
				"<tr><td>2024-03-12 10:00</td><td>입금</td><td x:num=\"15000\">15,000</td><td x:num=\"0\">0</td><td x:num=\"515000\">515,000</td><td x:num=\"\"></td><td>후원</td></tr>",
				"<tr><td>2024-03-13 11:00</td><td>출금</td><td x:num=\"0\">0</td><td x:num=\"3500\">3,500</td><td x:num=\"511500\">511,500</td><td></td><td>우표</td></tr>",
				"<tr><td>2024-03-14 09:00</td><td></td><td x:num=\"0\">0</td><td x:num=\"0\">0</td><td x:num=\"511500\">511,500</td><td></td><td>조회</td></tr>",
				"<tr><td>2024-03-15 09:00</td><td>입금</td><td x:num=\"100000\">100,000</td><td x:num=\"0\">0</td><td x:num=\"611500\">611,500</td><td></td><td>보조금</td></tr>",
				"</table>"),
				"20240315|보조금|100000|0|611500", "20240313|우표|0|3500|511500", "20240312|후원|15000|0|515000"),
			["EPost in 3 months"] = F("우체국", "epost.xls", Html(
				Table(R("우체국 거래내역"), R("계좌번호", "012345-01-000000"), R("예금주", "유치원"), R("조회기간", "2024.03"),
					R("지급가능금액", "550,000"), R("조회일시", "2024.04.01"), R("건수", "3"), R("통화", "원"), R("비고", ""),
					R("거래일시", "구분", "입금", "출금", "잔액", "적요"),
					R("2024-03-20 10:00", "입금", "70,000", "0", "570,000", "보육료"),
					R("2024-03-20 12:00", "", "0", "0", "570,000", "조회"),
					R("2024-03-21 10:00", "출금", "0", "20,000", "550,000", "교재"))),
				"20240321|교재|0|20000|550000", "20240320|보육료|70000|0|570000"),
			["CU"] = F("신협", "cu.xls", Html(
				"<table width=\"100%\"><tr><td class=\"td_M3\">신협 거래내역</td></tr></table>",
				"<table width=\"100%\">",
				Tr("No", "거래일시", "출금", "입금", "잔액", "취급점", "구분", "적요"),
				"<tr><td class=\"td_M2\">-</td><td>조회기간</td><td colspan=\"6\">2024.03.01~2024.03.31</td></tr>",
				"<tr><td>1</td><td class=\"td_L1\">2024-03-22 10:00</td><td class=\"td_won\">0</td><td class=\"td_won\">120,000</td><td class=\"td_won\">620,000</td><td>본점</td><td>이체</td><td>후원금</td></tr>",
				"<tr><td>2</td><td>2024-03-23 11:00</td><td style=\"mso-number-format:\\@\">20,000</td><td>0</td><td>600,000</td><td>본점</td><td>카드</td><td>간식</td></tr>",
				"</table>"),
				"20240323|간식|0|20000|600000", "20240322|후원금|120000|0|620000"),
			["KFCC"] = F("새마을금고", "kfcc.xls", Xls(null,
				R("거래일자", "거래시간", "구분", "적요", "출금금액", "", "입금금액", "잔액"),
				R("조회기간", "2024.03"),
				R("2024.03.02", "10:00", "입금", "1004", "", "", "50,000", "1,050,000"),
				R("2024.03.03", "11:00", "출금", "관리비", "30,000", "", "", "1,020,000"),
				R("합계", "", "", "", "30,000", "", "50,000", "")),
				"20240302|1004|50000|0|1050000", "20240303|관리비|0|30000|1020000"),
			["JB"] = F("전북은행", "jb.xls", Xls(null,
				R("거래일자", "적요", "출금금액", "입금금액", "거래후잔액", "거래점"),
				R("2024-03-25", "보육료", "", "800,000", "1,800,000", "본점"),
				R("2024-03-26", "급여", "700,000", "", "1,100,000", "본점")),
				"20240326|급여|0|700000|1100000", "20240325|보육료|800000|0|1800000"),
			["SuHyup"] = F("수협", "suhyup.xls", Html(
				Table(R("거래일자", "구분", "적요", "거래금액", "잔액"),
					R("2024.03.27 10:00", "입 금", "보조금", "900,000", "900,000"),
					R("2024.03.28 11:00", "출 금", "식비", "150,000", "750,000"),
					R("", "", "", "", ""))),
				"20240327|보조금|900000|0|900000", "20240328|식비|0|150000|750000"),
			["Pusan"] = F("부산은행", "pusan.xls", Html(
				Table(R("부산은행 거래내역"), R("계좌번호", "101-2000-0000-00")),
				Table(R("No", "거래일시", "구분", "거래점", "적요", "입금", "출금", "잔액"),
					R("1", "2024-03-29 10:00", "입금", "본점", "보육료", "650,000", "", "650,000"),
					R("", "", "", "", "", "", "", ""),
					R("2", "2024-03-30 11:00", "출금", "본점", "전화요금", "", "33,000", "617,000"))),
				"20240329|보육료|650000|0|650000", "20240330|전화요금|0|33000|617000"),
		};

		/// <summary>
		/// Feeds MemberData: each key of Formats becomes one case of the theory, with the key as
		/// its only argument.
		/// </summary>
		public static IEnumerable<object[]> FormatNames => Formats.Keys.Select(k => new object[] { k });

		/// <summary>
		/// The 32 hex digits of the "N" format keep folders from different test instances apart.
		/// xUnit creates a new instance per test, so every test gets its own folder.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "bank-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Captured when the instance is built, before the constructor changes the directory, so
		/// Dispose can put it back.
		/// </summary>
		private readonly string startFolder = Environment.CurrentDirectory;

		public BankStatementReaderTests()
		{
			// The readers write their copies (tmpFile.htm ...) into the current folder.
			Directory.CreateDirectory(folder);
			// Environment.CurrentDirectory is process-wide, so every relative path the reader uses
			// during the test resolves inside this folder.
			Environment.CurrentDirectory = folder;
		}

		public void Dispose()
		{
			// The directory is restored before the delete, so the folder being removed is no
			// longer the process's current directory.
			Environment.CurrentDirectory = startFolder;
			// The recursive delete also removes the export file and any copies the reader left
			// beside it.
			Directory.Delete(folder, true);
		}

		/// <summary>Runs the read, closing every message box it shows from a timer; returns how many it closed.</summary>
		private static int ClosingDialogs(Action read)
		{
			// Counts across all ticks, so several boxes shown during one read are all included in
			// the returned total.
			int closed = 0;
			// A Windows Forms timer ticks only while a message loop is running on this thread.
			// Here that happens while read() shows a modal box, so the handler runs during the
			// box's own loop.
			using (var timer = new Timer { Interval = 300 })
			{
				timer.Tick += (s, e) =>
				{
					// The open forms are copied with ToList first, because closing a form removes
					// it from Application.OpenForms while the loop would still be enumerating it.
					foreach (var form in Application.OpenForms.Cast<Form>().ToList())
					{
						// Closing the box ends its modal loop, so read() can continue past the
						// call that showed it.
						form.Close();
						closed++;
					}
				};
				timer.Start();
				// If read() throws, the using block still disposes the timer before the exception
				// leaves.
				read();
			}
			// Zero when no form was open at any tick, as in a read that never shows a message box.
			return closed;
		}

		/// <summary>
		/// The reader's result is an ArrayList whose item 0 is the row count and whose items 1 to 5
		/// are parallel lists. This method checks that all five lists have that many entries, then
		/// turns each row into one string.
		/// </summary>
		private static string[] Rows(ArrayList result)
		{
			int count = (int)result[0];
			// A list that is shorter or longer than the count fails the test here, before any
			// indexing in the join below.
			for (int list = 1; list <= 5; list++)
				Assert.Equal(count, ((ArrayList)result[list]).Count);
			// Row i joins item i of lists 1 to 5 in order. For example, the first row of the first
			// case gives "20240301|이자|1234|0|1030000": the date as yyyyMMdd, the memo, then
			// deposit, withdrawal and balance with commas and units stripped.
			return Enumerable.Range(0, count).Select(i => string.Join("|", Enumerable.Range(1, 5).Select(list => ((ArrayList)result[list])[i]))).ToArray();
		}

		/// <summary>
		/// Across the cases, the expected rows require the reader to do several things. It must
		/// find the header among account-detail rows, skip blank and repeated header rows, and stop
		/// at totals rows. It must drop rows with NaN or zero in both amounts, and give a row with
		/// an empty date the previous row's date. It must split a single amount column by its type
		/// column, read dates such as "24.03.02 오전 9:00" and "20240309", and strip "원" and
		/// backslash prefixes from amounts.
		/// </summary>
		[Theory]
		[MemberData(nameof(FormatNames))]
		public void ReadsTheRowsOfEachBanksExport(string format)
		{
			var export = Formats[format];
			string path = Path.Combine(folder, export.File);
			// The file goes into this test's own folder under the case's file name; some cases
			// share a name such as "nh.xls", and the per-test folder keeps them apart.
			export.Write(path);
			var reader = new BankStatementReader();
			ArrayList result = null;

			// Wrapped in ClosingDialogs so a message box shown during the read cannot stall the
			// test. The count it returns is not checked for these cases.
			ClosingDialogs(() => result = reader.getDataByExcel(export.Bank, path));

			Assert.Equal(export.Rows, Rows(result));
			// A successful read must leave checkSendFile false; the file-without-table test shows
			// the true case.
			Assert.False(reader.checkSendFile());
		}

		[Fact]
		public void UnknownBankShowsTheHelpMessageAndReturnsNull()
		{
			string path = Path.Combine(folder, "any.xls");
			// Written as an HTML export, but the bank name passed next matches no case in Formats.
			Html(Table(R("거래일자"), R("2024-03-01")))(path);
			// Starts non-null so that Assert.Null proves getDataByExcel itself returned null.
			ArrayList result = new ArrayList();

			int shown = ClosingDialogs(() => result = new BankStatementReader().getDataByExcel("없는은행", path));

			Assert.Null(result);
			// Exactly one box: the help message for the unknown name, closed by the timer.
			Assert.Equal(1, shown);
		}

		[Fact]
		public void FileWithoutTheTransactionTableIsReportedForSending()
		{
			string path = Path.Combine(folder, "woori.xls");
			Html(Table(R("계좌번호", "1002-123-456789")))(path);
			var reader = new BankStatementReader();

			// The export holds only the account table and no transaction header. The reader
			// returns a result with zero rows rather than null.
			ArrayList result = reader.getDataByExcel("우리은행", path);

			Assert.Equal(0, (int)result[0]);
			// The same reader instance is reused below, so the flag and later reads show that
			// state from a failed read does not spoil the next file.
			Assert.True(reader.checkSendFile());

			// a table whose caption breaks the select is shown, reported, and the next file still reads
			Html(Table(R("계좌번호", "1002-123-456789")), "<table><caption>거래내역[보통예금]</caption>" + Tr("거래일시", "구분", "적요", "출금", "입금", "잔액") + "</table>")(path);
			Assert.Equal(1, ClosingDialogs(() => result = reader.getDataByExcel("우리은행", path)));
			// Even after the box, the result still has item 0 set to 0 rather than being null.
			Assert.Equal(0, (int)result[0]);
			Formats["Woori"].Write(path);
			// The file at the same path is overwritten with the first valid case, and the reused
			// reader must produce exactly that case's rows.
			Assert.Equal(Formats["Woori"].Rows, Rows(reader.getDataByExcel("우리은행", path)));
		}
	}
}
