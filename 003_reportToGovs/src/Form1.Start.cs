/*
 * Builds the main window and fills its run settings before any browser or timer work starts. The
 * constructor first lets InitializeComponent create the controls, then reads name=value
 * command-line arguments into a case-insensitive dictionary. ArgumentText and ArgumentNumber take
 * values from that dictionary, with a default for each name that is absent. Connection strings and
 * addresses come from the application configuration last. The many fields declared here hold
 * shared state for the partial class's other methods: the browser context, step counters, frame
 * indexes, and the batches of vouchers, bank rows and receipts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WebView2.DevTools.Dom;

namespace reportToGovs
{
    /// <summary>
    /// The fields of the window and its start: the inputs that the parent ledger program hands
    /// over come from the command line as name=value arguments, the ledger connection string and
    /// the addresses from reportToGovs.exe.config.
    /// </summary>
    public partial class Form1 : Form
    {
        // Controls created by InitializeComponent.
        private System.ComponentModel.IContainer components = null;
        private Microsoft.Web.WebView2.WinForms.WebView2 webView21;
        private Microsoft.Web.WebView2.WinForms.WebView2 webView22;
        private Timer timer1;
        private Timer timer2;
        private Timer timer3;
        private OleDbConnection oleDbConnection1;
        private OleDbCommand oleDbCommand1;
        private OleDbConnection oleDbConnection2;
        private OleDbCommand oleDbCommand2;
        private OleDbConnection oleDbConnection3;
        private OleDbCommand oleDbCommand3;
        private Button buttonCancel;
        private Label labelStatus;
        private Panel panelReportResultTop;
        private Label labelReportResult2;
        private Button buttonRefreshWeb;
        private Label labelEzRemain;
        private Button button39;
        private Label label5;
        private Label labelReportTitle;
        private Label label10;
        private Label labelReportOutputTotal;
        private Label label11;
        private Label labelReportIncomeTotal;
        private Label labelReportIncomeTitle;
        private Label labelEzOutputTotal;
        private Label labelReportOutputTitle;
        private Label labelEzIncomeTotal;
        private Panel panelTop;
        private TextBox textBoxResult;
        private Button button1;
        private TextBox textBox1;
        private ProgressBar progressBar1;
        private DataGridView dataGridView1;
        private Panel panelWeb;

        // Inputs from the parent ledger program (see README).
        private int ii_year;
        private int ii_month;
        private string userID = "";
        private string userTableID = "";
        private string userNo = "";
        private string managerID = "";
        private string certID = "";
        private string certPW = "";
        private int comboBoxOuterSelectedIndex;
        /// <summary>
        /// Starts at 1 so the value is already 1 before the constructor runs, and the constructor's
        /// fallback for a missing budgetBase argument is also 1.
        /// </summary>
        private int ii_budgetBase = 1;
        private int sendType;
        private bool sendJP;
        private bool sendBudget;
        private bool sendReceipt;
        private bool sendDataToReport;
        private bool sendPDF;
        private string savePDFFilePath = "";
        private bool justLogin;
        private bool ib_batchWork;
        private int stepLength;
        private int stepAmount;
        private bool isMultifyCalcul;

        // Settings from reportToGovs.exe.config.
        private string siteStartAddress;
        private string easyNoteWebBaseAddress;
        private string receiptServerBaseAddress;

        // The step machine and the browser.
        private WebView2DevToolsContext devToolsContext;
        private int processStep;
        private int timerTime;
        private int timer2Count;
        private int step;
        private int i_accountYear;
        private string monthRemainMoney = "";
        private bool ib_loading;
        private bool ib_webView2Load;
        private bool isWebView2Loaded;
        private bool isShowReportResult;
        private bool isThreadWorking;
        private bool stopSend;
        private bool ib_skipBankCheck;
        private bool ib_startSaveBank;
        private bool ib_reloadAfterSave;
        private bool saveRemain;
        private bool isDeleted;
        private string answerText = "";
        private string is_dataType = "";

        // Vouchers and bank transactions sent in batches.
        private int sendAccggType;
        private bool sendWithougDirect;
        private bool sendBankWithSomeDirect;
        private bool addWithExistringData;
        private int savedIndex;
        private int startNo;
        private int endNo;
        private int lastSaveRow;
        private int continueStartRow;
        private int dwRowNumber;
        private int ii_totalSaveCount;
        private string saveCheckDate = "";
        private string bankSumStatus = "";
        private int bankDataCount;
        /// <summary>
        /// These lists and the collections below start empty rather than null, so code that counts
        /// or clears them before the first load has something to work on.
        /// </summary>
        private ArrayList bankIDX = new ArrayList();
        private ArrayList bankDATE = new ArrayList();
        private ArrayList bankGB = new ArrayList();
        private ArrayList bankIO = new ArrayList();
        private ArrayList bankMONEY = new ArrayList();
        private ArrayList bankROW = new ArrayList();
        private ArrayList bankSYNC_DONE = new ArrayList();
        private ArrayList bankTRANS_REMAIN = new ArrayList();
        private ArrayList al_bankNos = new ArrayList();
        private List<AccgCcnDlngChit> accggDlngDataArr = new List<AccgCcnDlngChit>();
        private List<AccgCcnDlngChit> accggDlngOriginalDataArr = new List<AccgCcnDlngChit>();
        private List<string> accggDlngDataMatchResult = new List<string>();
        private JArray accggEstimateJsonData = new JArray();
        private string accggCellStatusArr = "";
        private string accggRowStatusArr = "";
        private string accggFilteredRowIndexArr = "";
        private string accggFilteredRowIndexMap = "";
        private string accggDlngCellStatusArr = "";
        private string accggDlngRowStatusArr = "";
        private string accggDlngFilteredRowIndexArr = "";
        private string accggDlngFilteredRowIndexMap = "";

        // Budget entry.
        private int budgetCount;
        private int budgetDwLisRow;
        private int budgetDwTotalCount;
        private int budgetGridRowNumber;
        private string budgetDwPrevScode = "";
        private int popupCount;

        // Frames of the site's pages, found by scanning devToolsContext.Frames.
        private int i_bankFrameIndex;
        private int i_billFrameIndex;
        private int i_printPopupFrameIndex;
        private int i_receiptFrameIndex;
        private int i_reportFrameIndex;
        private int i_uploadReceiptFrameIndex;

        // Receipts and the printed PDF.
        private bool sendingReceipt;
        private bool fileNameIsSended;
        private ArrayList sendReceiptFiles = new ArrayList();
        private string localReceiptDir = "";
        private string downloadedDir = "";
        private string downloadedPath = "";
        /// <summary>
        /// Starts as an empty array, not null, so its Length is 0 until files are listed.
        /// </summary>
        private string[] downloadFiles = new string[0];
        private int i_receiptCount;
        private int i_receiptTotalCount;
        private int ir_i;
        private int ir_row;
        private int ir_realRow_i;
        private int ir_totalCount;
        private int ir_nowCount;
        private string ir_filePath = "";
        private string ir_date = "";
        private string ir_money = "";
        private string ir_client = "";

        /// <summary>
        /// Order matters here: InitializeComponent must run first, because the timers, OLE DB
        /// connections and components container it creates are used in the lines after it. The
        /// accounting year is worked out after year and month are parsed. For year=2020 and month=2
        /// it is 2019. For month=3 it stays 2020. For year=2015 and month=1 it stays 2015, because
        /// the shift only applies from 2016 on.
        /// </summary>
        public Form1(string[] args)
        {
            InitializeComponent();
            // timer3 is created here rather than in InitializeComponent. Passing the components
            // container adds it to that container, so it is disposed with the form.
            this.timer3 = new Timer(this.components);
            // Only timer2 and timer3 get Tick handlers here; timer1's handler, if any, is not
            // attached in this constructor.
            this.timer2.Tick += new EventHandler(this.timer2_Tick);
            this.timer3.Tick += new EventHandler(this.timer3_Tick);

            // Argument names match without regard to case, so "Year=2020" and "year=2020" both set
            // the year. Values are still compared exactly, so a flag is on only for "Y", not "y".
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                // The split is at the first '=', so a value may itself contain '='. For example,
                // "pdfPath=a=b" gives the name "pdfPath" and the value "a=b".
                int equals = arg.IndexOf('=');
                // An argument with no '=' (equals is -1) or with an empty name (equals is 0) is
                // skipped without an error.
                if (equals > 0)
                {
                    // Assigning through the indexer means a repeated name keeps its last value
                    // instead of throwing on a duplicate key.
                    values[arg.Substring(0, equals)] = arg.Substring(equals + 1);
                }
            }
            ii_year = ArgumentNumber(values, "year", 0);
            ii_month = ArgumentNumber(values, "month", 0);
            userID = ArgumentText(values, "noteid", "");
            userTableID = ArgumentText(values, "table", "");
            userNo = ArgumentText(values, "userNo", "");
            managerID = ArgumentText(values, "manager", "");
            certID = ArgumentText(values, "certID", "");
            certPW = ArgumentText(values, "certPW", "");
            comboBoxOuterSelectedIndex = ArgumentNumber(values, "outer", 0);
            ii_budgetBase = ArgumentNumber(values, "budgetBase", 1);
            sendType = ArgumentNumber(values, "sendType", 0);
            // Each flag is true only when its argument is exactly "Y". A missing argument falls
            // back to "N", and any other value, such as "yes" or "1", is treated as off.
            sendJP = ArgumentText(values, "sendJP", "N") == "Y";
            sendBudget = ArgumentText(values, "sendBudget", "N") == "Y";
            sendReceipt = ArgumentText(values, "sendReceipt", "N") == "Y";
            sendDataToReport = ArgumentText(values, "sendDataToReport", "N") == "Y";
            sendPDF = ArgumentText(values, "sendPDF", "N") == "Y";
            savePDFFilePath = ArgumentText(values, "pdfPath", "");
            justLogin = ArgumentText(values, "justLogin", "N") == "Y";
            ib_batchWork = ArgumentText(values, "batch", "N") == "Y";
            stepLength = ArgumentNumber(values, "stepLength", 0);
            stepAmount = ArgumentNumber(values, "stepAmount", 0);
            isMultifyCalcul = ArgumentText(values, "multiply", "N") == "Y";
            // January and February belong to the accounting year that began the March before.
            i_accountYear = (ii_year >= 2016 && ii_month < 3) ? ii_year - 1 : ii_year;

            // If the configuration has no "ledger" entry, ledger is null and both connections get
            // an empty connection string. Any failure then appears only when a connection is
            // opened.
            ConnectionStringSettings ledger = ConfigurationManager.ConnectionStrings["ledger"];
            string connectionString = ledger == null ? "" : ledger.ConnectionString;
            oleDbConnection1.ConnectionString = connectionString;
            oleDbConnection3.ConnectionString = connectionString;
            // The ?? fallback applies only when the key is absent. A key that is present but empty
            // yields an empty address.
            siteStartAddress = ConfigurationManager.AppSettings["SiteStartAddress"] ?? "http://127.0.0.1:15018/";
            easyNoteWebBaseAddress = ConfigurationManager.AppSettings["EasyNoteWebBaseAddress"] ?? "http://service.example/EasyNoteWeb/";
            receiptServerBaseAddress = ConfigurationManager.AppSettings["ReceiptServerBaseAddress"] ?? "http://203.0.113.10/";
        }

        /// <summary>
        /// Returns the raw argument text, with no trimming, or the fallback when the name was not
        /// given. "noteid=" therefore yields an empty string, not the fallback.
        /// </summary>
        private static string ArgumentText(Dictionary<string, string> values, string name, string fallback)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : fallback;
        }

        /// <summary>
        /// A missing name gives the fallback, but a name that is present is always passed to
        /// int.Parse. For example, "month=" or "month=03x" throws a FormatException inside the
        /// constructor, so the form is never created.
        /// </summary>
        private static int ArgumentNumber(Dictionary<string, string> values, string name, int fallback)
        {
            string value;
            return values.TryGetValue(name, out value) ? int.Parse(value) : fallback;
        }
    }
}
