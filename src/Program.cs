/*
 * Creates one Dnbackup and calls CreateDatabaseBackup, CreateBackupFile and Uploadatftp on it, in
 * that order.
 */
namespace DatabaseBackup
{
    static class Program
    {
        static void Main()
        {
            Dnbackup backup = new Dnbackup();
            backup.CreateDatabaseBackup();
            backup.CreateBackupFile();
            backup.Uploadatftp();
        }
    }
}
