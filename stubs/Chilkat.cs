// Stand-in for the Chilkat Zip and Ftp2 components, with only the members Dnbackup calls: Zip hands
// the work on to System.IO.Compression and Ftp2 to System.Net.FtpWebRequest. It holds no unlock
// code, so UnlockComponent always refuses.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace Chilkat
{
    public class Zip
    {
        string zipPath;
        // Entry name, relative to the folder of the pattern that added it, to the file's path.
        Dictionary<string, string> entries = new Dictionary<string, string>();

        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        public bool NewZip(string path)
        {
            zipPath = path;
            entries.Clear();
            return true;
        }

        public bool AppendFiles(string pattern, bool recurse)
        {
            string folder = Path.GetDirectoryName(pattern);
            SearchOption option = recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(pattern), option))
                entries[file.Substring(folder.Length + 1)] = file;
            return true;
        }

        public bool WriteZipAndClose()
        {
            File.Delete(zipPath);
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, string> entry in entries)
                    archive.CreateEntryFromFile(entry.Value, entry.Key);
            }
            return true;
        }
    }

    public class Ftp2
    {
        public string Hostname, Username, Password;
        public int Port;
        public bool Passive, IsConnected;

        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        FtpWebRequest Request(string remotePath, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + Hostname + ":" + Port + remotePath);
            request.Method = method;
            request.Credentials = new NetworkCredential(Username, Password);
            request.UsePassive = Passive;
            request.KeepAlive = false;
            return request;
        }

        /// <summary>
        /// This only checks the login with one request that is then closed, whereas Chilkat's
        /// Connect keeps a logged-in control connection open until Disconnect.
        /// </summary>
        public bool Connect()
        {
            try
            {
                Request("/", WebRequestMethods.Ftp.PrintWorkingDirectory).GetResponse().Close();
                IsConnected = true;
            }
            catch (WebException)
            {
                IsConnected = false;
            }
            return IsConnected;
        }

        /// <summary>
        /// Failures here throw WebException or IOException and true is the only return value,
        /// whereas Chilkat's PutFile reports failure by returning false.
        /// </summary>
        public bool PutFile(string localPath, string remotePath)
        {
            FtpWebRequest request = Request(remotePath, WebRequestMethods.Ftp.UploadFile);
            using (Stream upload = request.GetRequestStream())
            using (FileStream file = File.OpenRead(localPath))
                file.CopyTo(upload);
            request.GetResponse().Close();
            return true;
        }

        public void Disconnect()
        {
            IsConnected = false;
        }
    }
}
