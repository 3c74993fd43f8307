// Puts an FtpCtrl on a form, uploads files, downloads them back into another folder and prints
// each file's time on the server.
// Usage: FtpCtrlExample.exe server port user password remoteDir localDir downloadDir file...
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;

static class Program
{
	[STAThread]
	static int Main(string[] args)
	{
		if (args.Length < 7)
		{
			Console.WriteLine("usage: FtpCtrlExample server port user password remoteDir localDir downloadDir file...");
			return 2;
		}
		string localDir = args[5].TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
		string downloadDir = args[6].TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
		var files = new ArrayList(args.Skip(7).ToArray());
		Directory.CreateDirectory(downloadDir);

		var form = new Form { Text = "FtpCtrl example" };
		var ftp = new FtpCtrl.FtpCtrl();
		form.Controls.Add(ftp);
		form.Shown += (s, e) =>
		{
			ftp.SetPassiveMode(true);
			ftp.ConnectToServer(args[0], int.Parse(args[1]), args[2], args[3]);
			ftp.uploadFiles(args[4], localDir, files);
			ftp.downloadFiles(args[4], downloadDir, files);
			foreach (string file in files)
			{
				if (!File.Exists(downloadDir + file))
				{
					Console.WriteLine("{0}: not transferred", file);
					continue;
				}
				Console.WriteLine("{0}: {1} bytes back, server time {2:yyyy-MM-dd HH:mm:ss}",
					file, new FileInfo(downloadDir + file).Length, ftp.getFileTime(args[4], file));
			}
			ftp.Disconnect();
			form.Close();
		};
		Application.Run(form);
		return 0;
	}
}
