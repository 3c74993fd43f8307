/*
 * A WinForms user control that runs FTP transfers through one static FTP object and shows per-file
 * and overall progress on two progress bars. Callers connect with ConnectToServer, may set passive
 * mode, then call downloadFiles or uploadFiles. Those change the server directory, walk a list of
 * file names, set the file label through setLBTitle and hand each file to the private download or
 * upload method. Each of those loops on DoDownload or DoUpload while the call returns a positive
 * value, updating PBFile and pumping messages so the form repaints during the blocking loop.
 * Per-file errors are written to the console and swallowed, and ReCreate discards the shared
 * connection object and starts a new one.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FtpCtrl;

namespace FtpCtrl
{
	/// <summary>
	/// FTP transfer control with file and overall progress display.
	/// </summary>
	public class FtpCtrl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ProgressBar PBFile;
		private System.Windows.Forms.ProgressBar PBAll;
		private System.Windows.Forms.Label LBAll;
		private System.Windows.Forms.Label LBFile;
		private System.Windows.Forms.Timer Timer_Work;
		private System.Windows.Forms.CheckBox ChkPassive;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Static, so every FtpCtrl instance and every method here works on the same connection
		/// object; ReCreate assigns a new one.
		/// </summary>
		public static FTP ftplib = new FTP();
		

		public FtpCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.PBFile = new System.Windows.Forms.ProgressBar();
			this.PBAll = new System.Windows.Forms.ProgressBar();
			this.LBAll = new System.Windows.Forms.Label();
			this.LBFile = new System.Windows.Forms.Label();
			this.Timer_Work = new System.Windows.Forms.Timer(this.components);
			this.ChkPassive = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// PBFile
			// 
			this.PBFile.Location = new System.Drawing.Point(24, 34);
			this.PBFile.Name = "PBFile";
			this.PBFile.Size = new System.Drawing.Size(208, 16);
			this.PBFile.TabIndex = 0;
			// 
			// PBAll
			// 
			this.PBAll.Location = new System.Drawing.Point(24, 74);
			this.PBAll.Name = "PBAll";
			this.PBAll.Size = new System.Drawing.Size(208, 16);
			this.PBAll.TabIndex = 1;
			// 
			// LBAll
			// 
			this.LBAll.BackColor = System.Drawing.Color.Transparent;
			this.LBAll.Location = new System.Drawing.Point(24, 58);
			this.LBAll.Name = "LBAll";
			this.LBAll.Size = new System.Drawing.Size(101, 16);
			this.LBAll.TabIndex = 2;
			this.LBAll.Text = "전체 진행 현황";
			// 
			// LBFile
			// 
			this.LBFile.BackColor = System.Drawing.Color.Transparent;
			this.LBFile.Location = new System.Drawing.Point(24, 18);
			this.LBFile.Name = "LBFile";
			this.LBFile.Size = new System.Drawing.Size(208, 16);
			this.LBFile.TabIndex = 3;
			this.LBFile.Text = "현재 :";
			// 
			// Timer_Work
			// 
			this.Timer_Work.Tick += new System.EventHandler(this.Timer_Work_Tick);
			// 
			// ChkPassive
			// 
			this.ChkPassive.Location = new System.Drawing.Point(32, 152);
			this.ChkPassive.Name = "ChkPassive";
			this.ChkPassive.TabIndex = 4;
			this.ChkPassive.Text = "Passive Mode";
			this.ChkPassive.Visible = false;
			this.ChkPassive.CheckedChanged += new System.EventHandler(this.ChkPassive_CheckedChanged);
			// 
			// FtpCtrl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.ChkPassive);
			this.Controls.Add(this.LBFile);
			this.Controls.Add(this.LBAll);
			this.Controls.Add(this.PBAll);
			this.Controls.Add(this.PBFile);
			this.Name = "FtpCtrl";
			this.Size = new System.Drawing.Size(264, 96);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Function ReCreate
		/// </summary>
		/// 
		public void ReCreate()
		{
			// Any exception from Disconnect is ignored so that the new FTP object is always
			// created afterwards.
			try
			{
				// Disconnect from sever
				ftplib.Disconnect();
			}
			catch (System.Exception Ex)
			{
				// ignore
			}

			// Create a new object 
			ftplib = new FTP();
		}

		public void SetPassiveMode(bool bpassive)
		{
			// Setting Checked raises ChkPassive_CheckedChanged only when the value changes, so the
			// next line still applies the mode when the box already matched.
			ChkPassive.Checked	= bpassive;
			ftplib.PassiveMode  = bpassive;
		}

		// -----------------------------------------------------
		// Function getStatus
		// -----------------------------------------------------
		public int getStatus()
		{
			try
			{
				// Gives the current file's percentage, 0 to 100, or -1 if reading the bar throws.
				return PBFile.Value;
			}
			catch (System.Exception Ex)
			{
				// ignore
			}
			return -1;
		}

		// -------------------------------------------------
		// Function connectToServer
		// -------------------------------------------------
		public bool ConnectToServer(string strserver, int nport, string struser, string strpwd)
		{
			// Connect to the server
			ftplib.Connect(strserver, nport, struser, strpwd);

			// Returns true whenever Connect returns; nothing here catches an exception from
			// Connect, so it reaches the caller.
			return true;
		}

		// ------------------------------------------------
		// Function Disconnect
		// ------------------------------------------------
		public void Disconnect()
		{
			ftplib.Disconnect();
		}

		public bool IsConnect()
		{
			return ftplib.IsConnected;
		}

		// -----------------------------------------------
		// Function download
		// -----------------------------------------------
		private void download (string strfilename, string strlcpath)
		{
			try
			{
				PBFile.Value = 0;
				int ipercent = 0;

				if (!ftplib.IsConnected)
				{
					Console.WriteLine("Must be connected to a server.");
					return;
				}

				// open a download operation, 
				ftplib.OpenDownload(strfilename, strlcpath + strfilename, false);

				while ((ftplib.DoDownload() > 0))
				{
					ipercent = 0;
					// When the size is zero the percentage stays 0 and the bar is left untouched
					// for that pass.
					if (ftplib.FileSize != 0)
					{
						// Multiplying before dividing keeps integer precision, e.g. 512 of 2048
						// bytes gives 51200 / 2048 = 25.
						ipercent = (int)(ftplib.BytesTotal * 100 / ftplib.FileSize);
						PBFile.Value = ipercent;
						// DoEvents lets the bar repaint and the form handle input while this
						// synchronous loop runs, so other handlers can run in the middle of a
						// transfer.
						Application.DoEvents();
					}
					Console.Write(("\rDownloading: " + (ftplib.BytesTotal + ("/" + (ftplib.FileSize + (" " + (ipercent + "%")))))));
					Console.Out.Flush();
				}
				// Forced to 100 once the loop ends, whatever the last computed percentage was.
				PBFile.Value = 100;
			}
			catch (System.Exception Ex)
			{
				// The method returns normally after a failure, so the batch loop in downloadFiles
				// moves on to the next file.
				Console.WriteLine("");
				Console.WriteLine(Ex.Message);
			}
		}

		// --------------------------------------------
		// Function Upload
		// --------------------------------------------
		private void upload(string strfilename)
		{
			try
			{
				PBFile.Value = 0;
				int ipercent = 0;
				string strPath = strfilename;

				if (!ftplib.IsConnected)
				{
					Console.WriteLine("E: Must be connected to a server.");
					return;
				}

				// open an upload operation
				ftplib.OpenUpload(strPath, System.IO.Path.GetFileName(strPath));

				while (ftplib.DoUpload() > 0)
				{
					// e.g. 300 of 1200 bytes sent gives 30000 / 1200 = 25.
					ipercent = (int)(ftplib.BytesTotal * 100 / ftplib.FileSize);
					PBFile.Value = ipercent;
					Application.DoEvents();
					Console.Out.Flush();
				}
				Console.WriteLine("");
				PBFile.Value = 100;
			}
			catch (System.Exception Ex)
			{
				Console.WriteLine("");
				Console.WriteLine(Ex.Message);
			}
		}

		// --------------------------------------------
		// Function downloadFiles
		// strdir : 서버의 디렉토리 명칭
		// strlocalpath : local컴의 디렉토리 명칭
		// filename : 파일 명칭
		// --------------------------------------------
		public void downloadFiles(string strdir, string strlocalpath, ArrayList filename)
		{
			// change dir
			ftplib.ChangeDir(strdir);

			// With an empty list the loop never runs, so there is no division by isize and PBAll
			// is simply set to 100.
			int	isize	= filename.Count;
			Console.WriteLine(isize.ToString());
			int ipercent	= 0;
			int icount		= 0;

			// Start downloading
			string strfile ;
			for(int i=0; i < filename.Count; i++)
			{
				strfile      = filename[i].ToString();
				icount++;
				// download
				Console.WriteLine(strlocalpath + strfile);
				LBFile.Text	= setLBTitle(strfile);
				download(strfile, strlocalpath);
				//percentages
				ipercent	= (icount * 100) / isize;
				PBAll.Value	= ipercent;
				Application.DoEvents();
			}
			PBAll.Value = 100;
		}

		// -------------------------------------------------
		// Function uploadFiles
		// -------------------------------------------------
		public void uploadFiles(string strdir, string strlocalpath, ArrayList filename)
		{
			// change dir
			ftplib.ChangeDir(strdir);

			int	isize	= filename.Count;
			Console.WriteLine(isize.ToString());
			int ipercent	= 0;
			int icount		= 0;

			// Start uploading
			string strfile;
			for(int i=0; i < filename.Count; i++)
			{
				strfile      = filename[i].ToString();
				icount++;
				// upload
				Console.WriteLine(strfile);
				LBFile.Text		= setLBTitle(strfile);
				// upload receives the full local path, so strlocalpath must end with a separator.
				upload(strlocalpath + strfile);
				//percentages
				ipercent	= (icount * 100) / isize;
				PBAll.Value	= ipercent;
				Application.DoEvents();
			}
			PBAll.Value = 100;
		}

		public string setLBTitle(string as_file)
		{
			string ls_title = as_file;
			
			// The checks run in order and the first match wins; a name that matches none is shown
			// as given, always after the same prefix.
			if (as_file.EndsWith("smv"))
			{
				ls_title = "전송정보";
			}
			else if (as_file.IndexOf("lanrerel.mdb") > -1)
			{
				ls_title = "기초정보";
			}
			else if (as_file.IndexOf("lanrerelBook.mdb") > -1)
			{
				ls_title = "다용도 관리 자료";
			}
			else if (as_file.IndexOf("lanrerelCalendar.mdb") > -1)
			{
				ls_title = "일정 자료";
			}
			else if (as_file.IndexOf("lanrerelCarNote.mdb") > -1)
			{
				ls_title = "차계부 자료";
			}
			else if (as_file.IndexOf("yuritdata.mdb") > -1)
			{
				ls_title = "가계부 자료";
			}
			else if (as_file.IndexOf("lanrerelData.mdb") > -1)
			{
				ls_title = "가계부 자료";
			}
			else if (as_file.IndexOf("lanrerelDiary.mdb") > -1)
			{
				ls_title = "다이어리 자료";
			}
			else if (as_file.IndexOf("lanrerelLoan.mdb") > -1)
			{
				ls_title = "가계부 자료2";
			}
			else if (as_file.IndexOf("lanrerelPostIt.mdb") > -1)
			{
				ls_title = "포스트잇 자료";
			}
			else if (as_file.IndexOf("lanrerelKart.mdb") > -1)
			{
				ls_title = "장바구니 자료";
			}

			return "현재 : " + ls_title;
		}

		// ----------------------------------------------------
		// Function getFileTime
		// ----------------------------------------------------
		public DateTime getFileTime(string strdir, string filename)
		{
			// change dir
			ftplib.ChangeDir(strdir);
	
			// Leaves the server in strdir, which later transfers that skip ChangeDir will use.
			return ftplib.GetFileDate(filename);
		}

		private void Timer_Work_Tick(object sender, System.EventArgs e)
		{
			// Throws from the Tick handler, which runs on the UI thread that owns the timer.
			throw new System.Exception("ByDEV>>Timed out waiting on server to datarans.");
		}

		/// <summary>
		/// The checkbox is hidden, so in practice its state changes through SetPassiveMode, and
		/// this handler copies it to the shared connection.
		/// </summary>
		private void ChkPassive_CheckedChanged(object sender, System.EventArgs e)
		{
			// 패시브 모드 설정
			ftplib.PassiveMode = ChkPassive.Checked;
		}

	}
}
