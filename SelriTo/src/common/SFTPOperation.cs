/*
 * Keeps one SSH.NET SftpClient that connects on the first Get and stays connected for later
 * downloads until Dispose.
 */
using System;
using System.IO;
using Renci.SshNet;

namespace SelriTo.common
{
    /// <summary>
    /// SFTP 下载
    /// </summary>
    public class SFTPOperation : IDisposable
    {
        SftpClient sftp;

        public SFTPOperation(string host, string user, string pwd)
        {
            sftp = new SftpClient(host, user, pwd);
        }

        /// <summary>
        /// 下载远程文件到本地路径
        /// </summary>
        public void Get(string remotePath, string localPath)
        {
            if (!sftp.IsConnected)
            {
                sftp.Connect();
            }
            string dir = Path.GetDirectoryName(localPath);
            // Missing local folders are created first; File.Create then overwrites any file
            // already at localPath.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            using (FileStream fs = File.Create(localPath))
            {
                sftp.DownloadFile(remotePath, fs);
            }
        }

        public void Dispose()
        {
            // Disconnects only when connected, then releases the client either way.
            if (sftp.IsConnected)
            {
                sftp.Disconnect();
            }
            sftp.Dispose();
        }
    }
}
