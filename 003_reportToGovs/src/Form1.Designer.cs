using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using System.Text.Json;

namespace reportToGovs
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Web views and grid sit at y 9000 in a fixed 521x87 window, so stay hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.webView21 = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.webView22 = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.oleDbConnection1 = new OleDbConnection();
            this.oleDbCommand1 = new OleDbCommand();
            this.oleDbConnection2 = new OleDbConnection();
            this.oleDbCommand2 = new OleDbCommand();
            this.oleDbConnection3 = new OleDbConnection();
            this.oleDbCommand3 = new OleDbCommand();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.buttonCancel = new Button();
            this.labelStatus = new Label();
            this.panelReportResultTop = new Panel();
            this.labelReportResult2 = new Label();
            this.buttonRefreshWeb = new Button();
            this.labelEzRemain = new Label();
            this.button39 = new Button();
            this.label5 = new Label();
            this.labelReportTitle = new Label();
            this.label10 = new Label();
            this.labelReportOutputTotal = new Label();
            this.label11 = new Label();
            this.labelReportIncomeTotal = new Label();
            this.labelReportIncomeTitle = new Label();
            this.labelEzOutputTotal = new Label();
            this.labelReportOutputTitle = new Label();
            this.labelEzIncomeTotal = new Label();
            this.panelTop = new Panel();
            this.textBoxResult = new TextBox();
            this.button1 = new Button();
            this.textBox1 = new TextBox();
            this.progressBar1 = new ProgressBar();
            this.dataGridView1 = new DataGridView();
            this.panelWeb = new Panel();
            ((ISupportInitialize)this.webView21).BeginInit();
            ((ISupportInitialize)this.webView22).BeginInit();
            this.panelReportResultTop.SuspendLayout();
            this.panelTop.SuspendLayout();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            this.panelWeb.SuspendLayout();
            this.SuspendLayout();
            // 
            // webView21
            // 
            this.webView21.AllowExternalDrop = true;
            this.webView21.CreationProperties = null;
            this.webView21.DefaultBackgroundColor = Color.White;
            this.webView21.Location = new Point(0, 9000);
            this.webView21.Name = "webView21";
            this.webView21.Size = new Size(1900, 540);
            this.webView21.TabIndex = 0;
            this.webView21.ZoomFactor = 1D;
            this.webView21.CoreWebView2InitializationCompleted += new EventHandler<CoreWebView2InitializationCompletedEventArgs>(this.webView21_CoreWebView2InitializationCompleted);
            this.webView21.NavigationStarting += new EventHandler<CoreWebView2NavigationStartingEventArgs>(this.webView21_NavigationStarting);
            this.webView21.NavigationCompleted += new EventHandler<CoreWebView2NavigationCompletedEventArgs>(this.webView21_NavigationCompleted);
            this.webView21.WebMessageReceived += new EventHandler<CoreWebView2WebMessageReceivedEventArgs>(this.webView21_WebMessageReceived);
            this.webView21.SourceChanged += new EventHandler<CoreWebView2SourceChangedEventArgs>(this.webView21_SourceChanged);
            // 
            // webView22
            // 
            this.webView22.AllowExternalDrop = true;
            this.webView22.CreationProperties = null;
            this.webView22.DefaultBackgroundColor = Color.White;
            this.webView22.Location = new Point(3, 9000);
            this.webView22.Name = "webView22";
            this.webView22.Size = new Size(1597, 1517);
            this.webView22.TabIndex = 1;
            this.webView22.ZoomFactor = 1D;
            // 
            // timer1
            // 
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(393, 4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(104, 31);
            this.buttonCancel.TabIndex = 110;
            this.buttonCancel.Text = "취소";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.BackColor = Color.Gainsboro;
            this.labelStatus.BorderStyle = BorderStyle.Fixed3D;
            this.labelStatus.Location = new Point(7, 6);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new Size(380, 29);
            this.labelStatus.TabIndex = 108;
            this.labelStatus.Text = "로딩";
            this.labelStatus.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panelReportResultTop
            // 
            this.panelReportResultTop.BackColor = Color.RoyalBlue;
            this.panelReportResultTop.BorderStyle = BorderStyle.FixedSingle;
            this.panelReportResultTop.Controls.Add(this.labelReportResult2);
            this.panelReportResultTop.Controls.Add(this.buttonRefreshWeb);
            this.panelReportResultTop.Controls.Add(this.labelEzRemain);
            this.panelReportResultTop.Controls.Add(this.button39);
            this.panelReportResultTop.Controls.Add(this.label5);
            this.panelReportResultTop.Controls.Add(this.labelReportTitle);
            this.panelReportResultTop.Controls.Add(this.label10);
            this.panelReportResultTop.Controls.Add(this.labelReportOutputTotal);
            this.panelReportResultTop.Controls.Add(this.label11);
            this.panelReportResultTop.Controls.Add(this.labelReportIncomeTotal);
            this.panelReportResultTop.Controls.Add(this.labelReportIncomeTitle);
            this.panelReportResultTop.Controls.Add(this.labelEzOutputTotal);
            this.panelReportResultTop.Controls.Add(this.labelReportOutputTitle);
            this.panelReportResultTop.Controls.Add(this.labelEzIncomeTotal);
            this.panelReportResultTop.Location = new Point(1142, 0);
            this.panelReportResultTop.Name = "panelReportResultTop";
            this.panelReportResultTop.Size = new Size(1273, 44);
            this.panelReportResultTop.TabIndex = 109;
            this.panelReportResultTop.Visible = false;
            // 
            // labelReportResult2
            // 
            this.labelReportResult2.BackColor = Color.Lavender;
            this.labelReportResult2.BorderStyle = BorderStyle.FixedSingle;
            this.labelReportResult2.ForeColor = Color.Black;
            this.labelReportResult2.Location = new Point(1156, 9);
            this.labelReportResult2.Name = "labelReportResult2";
            this.labelReportResult2.Size = new Size(135, 26);
            this.labelReportResult2.TabIndex = 107;
            this.labelReportResult2.Text = "결과 일치 : 일치";
            this.labelReportResult2.TextAlign = ContentAlignment.MiddleCenter;
            this.labelReportResult2.Visible = false;
            // 
            // buttonRefreshWeb
            // 
            this.buttonRefreshWeb.BackColor = Color.Gainsboro;
            this.buttonRefreshWeb.Cursor = Cursors.Hand;
            this.buttonRefreshWeb.ForeColor = Color.Black;
            this.buttonRefreshWeb.Location = new Point(13, 9);
            this.buttonRefreshWeb.Name = "buttonRefreshWeb";
            this.buttonRefreshWeb.Size = new Size(98, 25);
            this.buttonRefreshWeb.TabIndex = 98;
            this.buttonRefreshWeb.Text = "보고 완료";
            this.buttonRefreshWeb.UseVisualStyleBackColor = false;
            this.buttonRefreshWeb.Click += new EventHandler(this.buttonRefreshWeb_Click);
            // 
            // labelEzRemain
            // 
            this.labelEzRemain.ForeColor = Color.White;
            this.labelEzRemain.Location = new Point(661, 16);
            this.labelEzRemain.Name = "labelEzRemain";
            this.labelEzRemain.Size = new Size(93, 15);
            this.labelEzRemain.TabIndex = 106;
            // 
            // button39
            // 
            this.button39.BackColor = Color.Gainsboro;
            this.button39.Cursor = Cursors.Hand;
            this.button39.ForeColor = Color.Black;
            this.button39.Location = new Point(616, 111);
            this.button39.Name = "button39";
            this.button39.Size = new Size(158, 45);
            this.button39.TabIndex = 95;
            this.button39.Text = "웹페이지 새로 고침";
            this.button39.UseVisualStyleBackColor = false;
            this.button39.Visible = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ForeColor = Color.White;
            this.label5.Location = new Point(592, 16);
            this.label5.Name = "label5";
            this.label5.Size = new Size(61, 12);
            this.label5.TabIndex = 105;
            this.label5.Text = "장부 잔액:";
            // 
            // labelReportTitle
            // 
            this.labelReportTitle.ForeColor = Color.White;
            this.labelReportTitle.Location = new Point(117, 15);
            this.labelReportTitle.Name = "labelReportTitle";
            this.labelReportTitle.Size = new Size(93, 23);
            this.labelReportTitle.TabIndex = 104;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.ForeColor = Color.White;
            this.label10.Location = new Point(216, 16);
            this.label10.Name = "label10";
            this.label10.Size = new Size(81, 12);
            this.label10.TabIndex = 96;
            this.label10.Text = "장부 월수입  :";
            // 
            // labelReportOutputTotal
            // 
            this.labelReportOutputTotal.ForeColor = Color.White;
            this.labelReportOutputTotal.Location = new Point(1057, 16);
            this.labelReportOutputTotal.Name = "labelReportOutputTotal";
            this.labelReportOutputTotal.Size = new Size(93, 12);
            this.labelReportOutputTotal.TabIndex = 103;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = Color.White;
            this.label11.Location = new Point(406, 16);
            this.label11.Name = "label11";
            this.label11.Size = new Size(77, 12);
            this.label11.TabIndex = 97;
            this.label11.Text = "장부 월지출 :";
            // 
            // labelReportIncomeTotal
            // 
            this.labelReportIncomeTotal.ForeColor = Color.White;
            this.labelReportIncomeTotal.Location = new Point(859, 16);
            this.labelReportIncomeTotal.Name = "labelReportIncomeTotal";
            this.labelReportIncomeTotal.Size = new Size(93, 12);
            this.labelReportIncomeTotal.TabIndex = 102;
            // 
            // labelReportIncomeTitle
            // 
            this.labelReportIncomeTitle.AutoSize = true;
            this.labelReportIncomeTitle.ForeColor = Color.White;
            this.labelReportIncomeTitle.Location = new Point(762, 16);
            this.labelReportIncomeTitle.Name = "labelReportIncomeTitle";
            this.labelReportIncomeTitle.Size = new Size(89, 12);
            this.labelReportIncomeTitle.TabIndex = 98;
            this.labelReportIncomeTitle.Text = "보고된 월수입 :";
            this.labelReportIncomeTitle.Visible = false;
            // 
            // labelEzOutputTotal
            // 
            this.labelEzOutputTotal.ForeColor = Color.White;
            this.labelEzOutputTotal.Location = new Point(491, 16);
            this.labelEzOutputTotal.Name = "labelEzOutputTotal";
            this.labelEzOutputTotal.Size = new Size(93, 12);
            this.labelEzOutputTotal.TabIndex = 101;
            // 
            // labelReportOutputTitle
            // 
            this.labelReportOutputTitle.AutoSize = true;
            this.labelReportOutputTitle.ForeColor = Color.White;
            this.labelReportOutputTitle.Location = new Point(960, 16);
            this.labelReportOutputTitle.Name = "labelReportOutputTitle";
            this.labelReportOutputTitle.Size = new Size(89, 12);
            this.labelReportOutputTitle.TabIndex = 99;
            this.labelReportOutputTitle.Text = "보고된 월지출 :";
            this.labelReportOutputTitle.Visible = false;
            // 
            // labelEzIncomeTotal
            // 
            this.labelEzIncomeTotal.ForeColor = Color.White;
            this.labelEzIncomeTotal.Location = new Point(305, 16);
            this.labelEzIncomeTotal.Name = "labelEzIncomeTotal";
            this.labelEzIncomeTotal.Size = new Size(93, 12);
            this.labelEzIncomeTotal.TabIndex = 100;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.textBoxResult);
            this.panelTop.Controls.Add(this.button1);
            this.panelTop.Controls.Add(this.textBox1);
            this.panelTop.Controls.Add(this.progressBar1);
            this.panelTop.Controls.Add(this.labelStatus);
            this.panelTop.Controls.Add(this.buttonCancel);
            this.panelTop.Controls.Add(this.panelReportResultTop);
            this.panelTop.Dock = DockStyle.Top;
            this.panelTop.Location = new Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new Size(505, 51);
            this.panelTop.TabIndex = 112;
            // 
            // textBoxResult
            // 
            this.textBoxResult.Location = new Point(3, 82);
            this.textBoxResult.Multiline = true;
            this.textBoxResult.Name = "textBoxResult";
            this.textBoxResult.ScrollBars = ScrollBars.Vertical;
            this.textBoxResult.Size = new Size(951, 211);
            this.textBoxResult.TabIndex = 115;
            // 
            // button1
            // 
            this.button1.Location = new Point(985, 88);
            this.button1.Name = "button1";
            this.button1.Size = new Size(144, 23);
            this.button1.TabIndex = 114;
            this.button1.Text = "프레임 검색";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(985, 117);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = ScrollBars.Vertical;
            this.textBox1.Size = new Size(406, 176);
            this.textBox1.TabIndex = 113;
            this.textBox1.KeyUp += new KeyEventHandler(this.textBox1_KeyUp);
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = DockStyle.Bottom;
            this.progressBar1.Location = new Point(0, 41);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(505, 10);
            this.progressBar1.TabIndex = 112;
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new Point(0, 9000);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new Size(1466, 509);
            this.dataGridView1.TabIndex = 113;
            // 
            // panelWeb
            // 
            this.panelWeb.Controls.Add(this.webView21);
            this.panelWeb.Controls.Add(this.webView22);
            this.panelWeb.Controls.Add(this.dataGridView1);
            this.panelWeb.Dock = DockStyle.Fill;
            this.panelWeb.Location = new Point(0, 51);
            this.panelWeb.Name = "panelWeb";
            this.panelWeb.Size = new Size(505, 0);
            this.panelWeb.TabIndex = 114;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(505, 49);
            this.Controls.Add(this.panelWeb);
            this.Controls.Add(this.panelTop);
            this.MaximizeBox = false;
            this.MaximumSize = new Size(521, 87);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(521, 87);
            this.Name = "Form1";
            this.Text = "회계 시스템 연계";
            this.Activated += new EventHandler(this.Form1_Activated);
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new EventHandler(this.Form1_Load);
            ((ISupportInitialize)this.webView21).EndInit();
            ((ISupportInitialize)this.webView22).EndInit();
            this.panelReportResultTop.ResumeLayout(false);
            this.panelReportResultTop.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((ISupportInitialize)this.dataGridView1).EndInit();
            this.panelWeb.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void AddOriginalItem(AccgCcnDlngChit item)
        {
            accggDlngOriginalDataArr.Add((AccgCcnDlngChit)item.Clone());
        }
    }
}
