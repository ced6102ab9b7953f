// Stand-in for the local SQL Server Express instance and the SMO types Dnbackup calls. The instance
// keeps each database as the file <name>.mdf in the working folder, and a backup copies that file
// to each device.
using System.Collections.Generic;
using System.IO;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        public ServerConnection(string serverInstance)
        {
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    public enum BackupActionType { Database }

    public enum DeviceType { File }

    public enum BackupTruncateLogType { Truncate }

    public class Database
    {
    }

    public class DatabaseCollection
    {
        public Database this[string name]
        {
            get { return File.Exists(name + ".mdf") ? new Database() : null; }
        }
    }

    public class Server
    {
        public DatabaseCollection Databases = new DatabaseCollection();

        public Server(ServerConnection connection)
        {
        }
    }

    public class BackupDeviceItem
    {
        public string Name;

        public BackupDeviceItem(string name, DeviceType deviceType)
        {
            Name = name;
        }
    }

    public class Backup
    {
        public BackupActionType Action;
        public BackupTruncateLogType LogTruncation;
        public string BackupSetDescription, BackupSetName, Database;
        public bool Initialize, Checksum, ContinueAfterError, Incremental, FormatMedia;
        public List<BackupDeviceItem> Devices = new List<BackupDeviceItem>();

        public void SqlBackup(Server server)
        {
            foreach (BackupDeviceItem device in Devices)
                File.Copy(Database + ".mdf", device.Name, Initialize);
        }
    }
}
