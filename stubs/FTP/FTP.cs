// Stand-in for the FTP client class that FtpCtrl holds in FtpCtrl.ftplib: the original is outside
// code that no package registry serves. It keeps the members FtpCtrl calls and hands the protocol
// work on to FluentFTP (served as a NuGet package).
using System;
using System.IO;
using FluentFTP;

namespace FtpCtrl
{
	public class FTP
	{
		private const int BlockSize = 4096;
		private FtpClient client;
		private Stream source;
		private Stream target;
		private bool passiveMode = true;
		private readonly byte[] buffer = new byte[BlockSize];

		/// <summary>Bytes moved so far by the open download or upload.</summary>
		public long BytesTotal { get; private set; }

		/// <summary>Size of the file being moved: the remote file's on download, the local file's on upload.</summary>
		public long FileSize { get; private set; }

		public bool IsConnected
		{
			get { return client != null && client.IsConnected; }
		}

		public bool PassiveMode
		{
			get { return passiveMode; }
			set
			{
				passiveMode = value;
				if (client != null)
					client.Config.DataConnectionType = value ? FtpDataConnectionType.AutoPassive : FtpDataConnectionType.AutoActive;
			}
		}

		public void Connect(string host, int port, string user, string pass)
		{
			client = new FtpClient(host, user, pass, port);
			PassiveMode = passiveMode;
			client.Connect();
		}

		public void Disconnect()
		{
			CloseTransfer();
			if (client != null)
				client.Disconnect();
		}

		public void ChangeDir(string dir)
		{
			client.SetWorkingDirectory(dir);
		}

		public void OpenDownload(string remoteName, string localPath, bool resume)
		{
			CloseTransfer();
			FileSize = client.GetFileSize(remoteName, 0);
			long offset = resume && File.Exists(localPath) ? new FileInfo(localPath).Length : 0;
			source = client.OpenRead(remoteName, FtpDataType.Binary, offset, true);
			target = new FileStream(localPath, resume ? FileMode.Append : FileMode.Create, FileAccess.Write);
			BytesTotal = offset;
		}

		/// <summary>Moves one block; returns the bytes moved by this call, 0 once the file is done.</summary>
		public long DoDownload()
		{
			return MoveBlock();
		}

		public void OpenUpload(string localPath, string remoteName)
		{
			CloseTransfer();
			source = new FileStream(localPath, FileMode.Open, FileAccess.Read);
			FileSize = source.Length;
			target = client.OpenWrite(remoteName, FtpDataType.Binary, false);
			BytesTotal = 0;
		}

		public long DoUpload()
		{
			return MoveBlock();
		}

		public DateTime GetFileDate(string fileName)
		{
			return client.GetModifiedTime(fileName);
		}

		private long MoveBlock()
		{
			if (source == null)
				return 0;
			int read = source.Read(buffer, 0, buffer.Length);
			if (read <= 0)
			{
				CloseTransfer();
				return 0;
			}
			target.Write(buffer, 0, read);
			BytesTotal += read;
			return read;
		}

		private void CloseTransfer()
		{
			Stream remote = source is FileStream ? target : source;
			if (source != null)
				source.Dispose();
			if (target != null)
				target.Dispose();
			source = null;
			target = null;
			if (remote != null)
				client.GetReply();
		}
	}
}
