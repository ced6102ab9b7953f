using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace DatabaseBackup
{
    public class DnbackupTests : IDisposable
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string uploads;
        Process server;

        public DnbackupTests()
        {
            Registry.CurrentUser.CreateSubKey("Software\\ObriRa\\Terminal").SetValue("Terminal", "T07");
            Registry.CurrentUser.CreateSubKey("Software\\ObriRa\\Shop").SetValue("shop", "S12");
            uploads = Path.Combine(folder, "ftp/ToSupport/Stdatabasebackup");
            Directory.CreateDirectory(uploads);
            Directory.CreateDirectory(Path.Combine(folder, "c:/dnpr/DynamicST"));
            Environment.CurrentDirectory = folder;
            server = Process.Start("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 21 -w -u FTP_USERNAME -P FTP_PASSWORD -d ftp");
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", 21).Close();
                    break;
                }
                catch (SocketException)
                {
                    if (tries == 100)
                        throw;
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RunBacksUpPacksAndUploadsTheDatabase()
        {
            File.WriteAllText("DynamicST.mdf", "database pages");
            string[] logs = new[] { 0, -1, -2 }.Select(months => "Log" + DateTime.Now.AddMonths(months).ToString("yyyyMM") + "01.txt").ToArray();
            foreach (string name in logs.Concat(new[] { "Settings.xml", "Layout.xml" }))
                File.WriteAllText("c:/dnpr/DynamicST/" + name, name);

            Dnbackup backup = new Dnbackup();
            backup.CreateDatabaseBackup();
            backup.CreateBackupFile();
            backup.Uploadatftp();

            Assert.Equal(File.ReadAllBytes("DynamicST.mdf"), File.ReadAllBytes("c:/dnpr/DynamicST/dynamicst.bak"));
            using (ZipArchive archive = ZipFile.OpenRead(Path.Combine(uploads, "T07-S12-stdatabase.zip")))
            {
                string[] expected = { "dynamicst.bak", logs[0], logs[1], "Settings.xml", "Layout.xml" };
                Assert.Equal(expected.OrderBy(name => name), archive.Entries.Select(entry => entry.FullName).OrderBy(name => name));
            }
        }

        [Fact]
        public void UploadSendsNothingWithoutAnArchive()
        {
            new Dnbackup().Uploadatftp();

            Assert.Empty(Directory.GetFiles(uploads));
        }
    }
}
