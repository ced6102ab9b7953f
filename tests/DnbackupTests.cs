/*
 * xUnit tests that run Dnbackup in a scratch folder set as the current directory, with terminal
 * and shop registry values and a local pyftpdlib server on port 21 serving the folder's ftp
 * subfolder. xUnit builds a new instance for each test, so each test gets fresh setup from the
 * constructor and teardown from Dispose. One test writes a fake database file, three monthly logs
 * and two XML files, runs all three steps in order, and checks the .bak copy and the uploaded
 * zip's entries. The other test checks that an upload on its own sends nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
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
            // On Linux, c: is an ordinary folder name, so relative c:/dnpr paths resolve inside
            // the scratch folder.
            Directory.CreateDirectory(Path.Combine(folder, "c:/dnpr/DynamicST"));
            Environment.CurrentDirectory = folder;
            // The -d ftp root is relative, so the server must start after the directory change; -w
            // gives write permission so uploads are accepted.
            ProcessStartInfo start = new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 21 -w -u FTP_USERNAME -P FTP_PASSWORD -d ftp");
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            server = Process.Start(start);
            // Logged once it listens; if port 21 is taken, the stream ends first and the test fails.
            string line;
            do
                line = server.StandardError.ReadLine();
            while (!line.Contains(">>> starting FTP server"));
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
            // The names are LogyyyyMM01.txt for this month and the two before it; only the two
            // newest are expected in the archive.
            string[] logs = new[] { 0, -1, -2 }.Select(months => "Log" + DateTime.Now.AddMonths(months).ToString("yyyyMM") + "01.txt").ToArray();
            foreach (string name in logs.Concat(new[] { "Settings.xml", "Layout.xml" }))
                File.WriteAllText("c:/dnpr/DynamicST/" + name, name);

            Dnbackup backup = new Dnbackup();
            backup.CreateDatabaseBackup();
            backup.CreateBackupFile();
            backup.Uploadatftp();

            // The Smo stub's backup copies DynamicST.mdf byte for byte, so the .bak must match it
            // exactly.
            Assert.Equal(File.ReadAllBytes("DynamicST.mdf"), File.ReadAllBytes("c:/dnpr/DynamicST/dynamicst.bak"));
            using (ZipArchive archive = ZipFile.OpenRead(Path.Combine(uploads, "T07-S12-stdatabase.zip")))
            {
                string[] expected = { "dynamicst.bak", logs[0], logs[1], "Settings.xml", "Layout.xml" };
                // Both sides are sorted, so the order of entries inside the zip does not matter.
                Assert.Equal(expected.OrderBy(name => name), archive.Entries.Select(entry => entry.FullName).OrderBy(name => name));
            }
        }

        [Fact]
        public void UploadSendsNothingWithoutAnArchive()
        {
            new Dnbackup().Uploadatftp();

            // The folder is new for each test, so any file here could only have come from this
            // call.
            Assert.Empty(Directory.GetFiles(uploads));
        }
    }
}
