/*
 * Integration tests that drive FtpCtrl against a local FTP server from FtpServerFixture, which all
 * tests in the class share. xUnit builds a new instance for each test, so each test gets a fresh
 * control and its own empty temporary folder, and Dispose disconnects and deletes that folder
 * afterwards. Tests log in through Connect, which fails the test at once if login does not
 * succeed.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Xunit;

namespace FtpCtrl.Tests
{
	public class FtpCtrlTests : IClassFixture<FtpServerFixture>, IDisposable
	{
		private readonly FtpServerFixture server;
		private readonly global::FtpCtrl.FtpCtrl ctrl = new global::FtpCtrl.FtpCtrl();
		private readonly string local = Path.Combine(Path.GetTempPath(), "ftplocal-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

		public FtpCtrlTests(FtpServerFixture server)
		{
			this.server = server;
			Directory.CreateDirectory(local);
			ctrl.ReCreate();
		}

		public void Dispose()
		{
			if (ctrl.IsConnect()) ctrl.Disconnect();
			Directory.Delete(local, true);
		}

		private void Connect(bool passive)
		{
			ctrl.SetPassiveMode(passive);
			Assert.True(ctrl.ConnectToServer("127.0.0.1", server.Port, FtpServerFixture.User, FtpServerFixture.Password));
		}

		[Fact]
		public void ConnectsAndDisconnects()
		{
			Connect(true);
			Assert.True(ctrl.IsConnect());
			ctrl.Disconnect();
			Assert.False(ctrl.IsConnect());
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void UploadsAndDownloadsSeveralFilesByteForByte(bool passive)
		{
			// A fixed seed gives the same file contents on every run. The names carry the mode, so
			// the passive and active runs do not overwrite each other's files in the shared server
			// folder.
			var rnd = new Random(7);
			var names = new ArrayList { "a" + passive + ".bin", "b" + passive + ".bin", "empty" + passive + ".txt" };
			// The sizes cover a file of 10000 bytes, one of exactly 4096 bytes and an empty one.
			var sizes = new[] { 10000, 4096, 0 };
			for (int i = 0; i < names.Count; i++)
			{
				var data = new byte[sizes[i]];
				rnd.NextBytes(data);
				File.WriteAllBytes(local + names[i], data);
			}
			Connect(passive);

			ctrl.uploadFiles("/incoming", local, names);
			foreach (string name in names)
				Assert.Equal(File.ReadAllBytes(local + name), File.ReadAllBytes(Path.Combine(server.Root, "incoming", name)));
			Assert.Equal(100, ctrl.getStatus());

			var back = local + "back" + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(back);
			ctrl.downloadFiles("/incoming", back, names);
			foreach (string name in names)
				Assert.Equal(File.ReadAllBytes(local + name), File.ReadAllBytes(back + name));
		}

		[Fact]
		public void GetsTheServersFileTime()
		{
			var path = Path.Combine(server.Root, "incoming", "dated.txt");
			File.WriteAllText(path, "x");
			var stamp = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc);
			File.SetLastWriteTimeUtc(path, stamp);
			Connect(true);

			var time = ctrl.getFileTime("/incoming", "dated.txt");

			// The stamp is set in UTC, and a result of Local kind is converted back to UTC, so the
			// test accepts either kind.
			Assert.Equal(stamp, time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time);
		}

		[Fact]
		public void MissingRemoteFileLeavesNoLocalFileAndKeepsTheSession()
		{
			Connect(true);

			ctrl.downloadFiles("/incoming", local, new ArrayList { "nothere.bin" });

			Assert.False(File.Exists(local + "nothere.bin"));
			Assert.True(ctrl.IsConnect());
		}
	}
}
