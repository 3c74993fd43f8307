/*
 * Runs a local FTP server for tests: a fresh temporary root holding an empty incoming folder, a
 * port the OS reported free, and a python3 pyftpdlib process with write access and the one login
 * below. The constructor returns only once that port accepts a connection, and Dispose stops the
 * process and deletes the root with its contents.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FtpCtrl.Tests
{
	/// <summary>Debian's pyftpdlib on 127.0.0.1, on a free port, serving a fresh folder.</summary>
	public sealed class FtpServerFixture : IDisposable
	{
		public const string User = "tester";
		public const string Password = "secret";
		public readonly int Port;
		public readonly string Root;
		private readonly Process server;

		public FtpServerFixture()
		{
			Root = Path.Combine(Path.GetTempPath(), "ftproot-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(Root, "incoming"));
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
				"-m pyftpdlib -i 127.0.0.1 -p " + Port + " -w -d " + Root + " -u " + User + " -P " + Password)
			{ UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
			// Both redirected pipes are drained asynchronously, so the server cannot stall on a
			// full log pipe.
			server.BeginErrorReadLine();
			server.BeginOutputReadLine();
			for (int i = 0; i < 100; i++)
			{
				try { using (new TcpClient("127.0.0.1", Port)) return; }
				catch (SocketException) { Thread.Sleep(100); }
			}
			throw new InvalidOperationException("pyftpdlib did not start");
		}

		public void Dispose()
		{
			if (!server.HasExited) server.Kill();
			Directory.Delete(Root, true);
		}
	}
}
