/*
 * Wraps one shared FluentFTP client. Constructing the helper builds the client from the config and
 * connects it, storing both in static fields. The static methods take a client and download,
 * upload, list or reset a remote directory, turning FtpStatus into an FtpExecuteResult code.
 * Exceptions from the library reach the caller.
 */
using FluentFTP;
using Garretor.CIM.Managers.DataFiles;
using System;
using System.IO;
using System.Linq;

namespace Garretor.User.Managers.FTPManager
{
    public class FluentFTPHelper
    {
        /// <summary>
        /// Static, so each construction replaces the config and client for all callers.
        /// </summary>
        private static UserDataFileConfig _config;
        public static FtpClient ftpClient;

        public FluentFTPHelper(UserDataFileConfig userDataFileConfig)
        {
            _config = userDataFileConfig;
            ftpClient = GetFtpClient();
            ftpClient.Connect();
        }

        /// <summary>
        /// 获取FTP客户端
        /// </summary>
        /// <returns></returns>
        private static FtpClient GetFtpClient()
        {
            // Host, user, password and port come from the config's FTPUserDBLink, and failed
            // operations are retried up to three times.
            FtpClient ftpClient = new FtpClient(_config.FTPUserDBLink.LinkHost, _config.FTPUserDBLink.LinkUser, _config.FTPUserDBLink.LinkPass, _config.FTPUserDBLink.LinkPort, new FtpConfig()
            {
                RetryAttempts = 3
            }, null);
            // On .NET Core the GBK code page exists only after this provider is registered;
            // without it GetEncoding("GBK") throws.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            // File names and commands are encoded as GBK, so Chinese names on the server come
            // through correctly.
            ftpClient.Encoding = System.Text.Encoding.GetEncoding("GBK");
            return ftpClient;
        }
        public static FtpExecuteResult DownloadFile(FtpClient ftpClient, string remotePath, string localDirectory)
        {

            FtpExecuteResult fileResult = new FtpExecuteResult(FTPExecuteCode.Failed);
            try
            {

                string[] pathNodes = remotePath.Split('/');
                // The local name is the last segment of the remote path; for example "/a/b/x.db"
                // goes to localDirectory\x.db.
                string localFilePath = Path.Combine(localDirectory, pathNodes.Last());
                // Overwrite replaces an existing local file. Only Success counts, so any other
                // status leaves the result at Failed.
                FtpStatus ftpResult = ftpClient.DownloadFile(localFilePath, remotePath, FtpLocalExists.Overwrite, 0);
                if (ftpResult == FtpStatus.Success)
                {
                    fileResult.Code = FTPExecuteCode.Succeed;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return fileResult;
        }
        public static FtpExecuteResult UploadFile(FtpClient ftpClient, string remotePath, string localPath)
        {
            FtpExecuteResult fileResult = new FtpExecuteResult(FTPExecuteCode.Failed);
            try
            {
                // A disconnected client returns Failed without trying to reconnect.
                if (ftpClient.IsConnected)
                {
                    // Overwrite replaces a remote file of the same name, and true creates missing
                    // remote directories.
                    FtpStatus ftpResult = ftpClient.UploadFile(localPath, remotePath, FtpRemoteExists.Overwrite, true, 0);
                    if (ftpResult == FtpStatus.Success)
                    {
                        fileResult.Code = FTPExecuteCode.Succeed;
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return fileResult;
        }
        public static string[] GetRemoteDirectoryAllFiles(FtpClient ftpClient, string remoteDic)
        {
            string[] filesArray = new string[] { };
            try
            {
                // Returns the entries of remoteDic as the server lists them; UserDataManager
                // parses timestamps out of these names.
                filesArray = ftpClient.GetNameListing(remoteDic);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return filesArray;
        }
        public static void RefreshRemoteDirectoryAllFiles(FtpClient ftpClient, string remoteDic)
        {
            try
            {
                // 判断目录是否存在
                if (ftpClient.DirectoryExists(remoteDic))
                {
                    // The directory is deleted with its contents and then recreated, so the call
                    // always ends with an empty remoteDic.
                    ftpClient.DeleteDirectory(remoteDic);
                }
                // 刷新文件
                ftpClient.CreateDirectory(remoteDic);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
