/*
 * Makes a full SQL Server backup of the local DynamicST database to a .bak file, zips it with
 * recent log files and two XML files, and uploads the zip by FTP. The calls must run in order:
 * CreateDatabaseBackup writes the .bak that CreateBackupFile zips, and Uploadatftp sends only a
 * zip that exists. The zip's local path and its remote name share one name built from registry
 * values.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.IO;
using Microsoft.SqlServer.Management.Smo;
using Chilkat;
using Microsoft.SqlServer.Management.Common;
using System.Windows.Forms;
namespace DatabaseBackup
{
    class Dnbackup
    {
       
        /// <summary>
        /// Built once per instance from the registry; for example, Terminal T1 and shop S2 give
        /// T1-S2-stdatabase.zip.
        /// </summary>
        string filenameS = DNRegistry.GetRegistryValue("Terminal") + "-" + DNRegistry.GetRegistryValue("shop")+"-stdatabase.zip";
        string backupPath= "c:\\dnpr\\Stbackup\\" + DNRegistry.GetRegistryValue("Terminal") + "-" + DNRegistry.GetRegistryValue("shop") + "-stdatabase.zip";

        public void CreateDatabaseBackup()
        {
           
            string filepathS = "c:/dnpr/DynamicST/dynamicst.bak";
            Backup bkpDBFull = new Backup();
            bkpDBFull.Action = BackupActionType.Database;
            bkpDBFull.BackupSetDescription = "ArchiveDataBase:" + System.DateTime.Now.ToShortDateString();
            bkpDBFull.BackupSetName = "Archive";
            bkpDBFull.Database = "DynamicST";

            BackupDeviceItem bdiFull = new BackupDeviceItem(filepathS, DeviceType.File);
            ServerConnection con = new ServerConnection(".\\SQLEXPRESS");
            Microsoft.SqlServer.Management.Smo.Server srvMain = new Microsoft.SqlServer.Management.Smo.Server(con);
            Database oDatabase = srvMain.Databases["DynamicST"];

            // Initialize overwrites earlier backup sets in the .bak, so the zipped file holds only
            // this backup.
            bkpDBFull.Initialize = true;
            bkpDBFull.Checksum = true;
            bkpDBFull.ContinueAfterError = true;
            bkpDBFull.Devices.Add(bdiFull);
            bkpDBFull.Incremental = false;
            bkpDBFull.LogTruncation = BackupTruncateLogType.Truncate;


            bkpDBFull.FormatMedia = false;
            bkpDBFull.SqlBackup(srvMain);
 
        }


        public void CreateBackupFile()
        {
            Chilkat.Zip zip = new Chilkat.Zip();

            bool success = zip.UnlockComponent("ZIP_UNLOCK_CODE");
            if (!(Directory.Exists("c:\\dnpr\\Stbackup")))
                Directory.CreateDirectory("c:\\dnpr\\Stbackup");

            // AddMonths(-1) also rolls the year back in January. Months are zero-padded, so the
            // patterns match Log followed by a four-digit year and a two-digit month.
            DateTime previousMonth = System.DateTime.Now.AddMonths(-1);
            success = zip.NewZip(backupPath);
            // The log patterns search subfolders too, while the .bak and the two XML files are
            // taken from the top folder only.
            success = zip.AppendFiles("c:/dnpr/DynamicST/*.bak", false);
            success = zip.AppendFiles("c:/dnpr/DynamicST/Log" + System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString("00") + "*.txt", true);
            success = zip.AppendFiles("c:/dnpr/DynamicST/Log" + previousMonth.Year.ToString() + previousMonth.Month.ToString("00") + "*.txt", true);
            success = zip.AppendFiles("c:/dnpr/DynamicST/Settings.xml", false);
            success = zip.AppendFiles("c:/dnpr/DynamicST/Layout.xml", false);
            
            success = zip.WriteZipAndClose();
            // If the write fails, the partial zip is deleted, so the existence check in
            // Uploadatftp skips the upload.
            if (!success)
                File.Delete(backupPath);

        }
        public void Uploadatftp()
        {
            if (File.Exists(backupPath))
            {
                Ftp2 ftp = new Ftp2();
                bool success = ftp.UnlockComponent("FTP_UNLOCK_CODE");
                ftp.Hostname = System.Configuration.ConfigurationManager.AppSettings["FtpHostname"];
                ftp.Username = System.Configuration.ConfigurationManager.AppSettings["FtpUsername"];
                ftp.Password = System.Configuration.ConfigurationManager.AppSettings["FtpPassword"];
                ftp.Port = 21;
                ftp.Passive = true;
                ftp.Connect();

                if (ftp.IsConnected)
                {
                    // The remote copy keeps the local file name under the support folder, and
                    // Disconnect runs even when Connect failed.
                    success = ftp.PutFile(backupPath, "/ToSupport/Stdatabasebackup/"+filenameS);
                }
                ftp.Disconnect();
            }       
        }

    }

}
