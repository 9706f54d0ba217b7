/*
 * Keeps the local user database JTUser.db in sync with an FTP directory through copies named
 * JTUser-yyyyMMddHHmmss.db. UserDataCompare reports whether the newest remote copy is newer than
 * anything in the local cache. DataFileUpdate clears the cache, downloads the named copy and puts
 * it in place as JTUser.db. DataFileUpload snapshots JTUser.db into the cache and replaces the
 * remote directory's contents with that snapshot. All methods use FluentFTPHelper's static client
 * and report failures as false after logging them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Garretor.User.Managers.FTPManager
{
    public class UserDataManager : IUserDataManager
    {
        private readonly UserDataFileConfig _userDataFileConfig;
        public UserDataManager(UserDataFileConfig userDataFileConfig) 
        { 
            _userDataFileConfig = userDataFileConfig;
            // The helper object is discarded; constructing it matters only because it sets and
            // connects the static client that every method here uses.
            if (_userDataFileConfig.DataFileEnable)
                new FluentFTPHelper(userDataFileConfig);
        }
        public (bool, string) UserDataCompare()
        {
            try
            {
                DirectoryInfo localDirectory = new DirectoryInfo(_userDataFileConfig.LocalCacheDirectory);
                if (!localDirectory.Exists) {
                    localDirectory.Create();
                }
                var remoteFileArray = FluentFTPHelper.GetRemoteDirectoryAllFiles(FluentFTPHelper.ftpClient, _userDataFileConfig.RemoteDirectory);
                var localFileArray = localDirectory.GetFiles("*").Select(x => x.Name).ToArray();
                DateTime remoteFileDT = DateTime.MinValue, localFileDT = DateTime.MinValue;
                string remoteFileName = string.Empty;
                foreach (var remoteName in remoteFileArray)
                {
                    // The timestamp is the text between the last '-' and the last '.'. For
                    // example, "JTUser-yyyyMMddHHmmss.db" yields the yyyyMMddHHmmss part. A name
                    // with no '.' makes Substring throw, which ends the compare with (false, "").
                    // Names that do not parse are skipped.
                    var index = remoteName.LastIndexOf('.');
                    var fileName = remoteName.Substring(0, index);
                    var fileDT = fileName.Split("-").Last();
                    bool success = DateTime.TryParseExact(fileDT, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out var regTime);
                    if (success)
                    {
                        // Keeps the newest remote time and its file name; on equal times the first
                        // one listed wins.
                        if (remoteFileDT < regTime)
                        {
                            remoteFileDT = regTime;
                            remoteFileName = remoteName;
                        }
                    }
                }
                foreach (var localName in localFileArray)
                {
                    var index = localName.LastIndexOf('.');
                    var fileName = localName.Substring(0, index);
                    var fileDT = fileName.Split("-").Last();
                    bool success = DateTime.TryParseExact(fileDT, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out var regTime);
                    if (success) 
                    {
                        // Only the newest local time matters here, not the local file name.
                        if (localFileDT < regTime)
                        {
                            localFileDT = regTime;
                        }
                    }
                }
                // True only when the remote copy is strictly newer. No parseable remote file
                // leaves MinValue and gives false. An empty cache with any parseable remote file
                // gives true.
                if (localFileDT < remoteFileDT)
                {
                    return (true, remoteFileName);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return (false, string.Empty);
        }
        public bool DataFileUpdate(string remoteFilePath)
        {
            try
            {
                DirectoryInfo localDirectory = new DirectoryInfo(_userDataFileConfig.LocalCacheDirectory);
                // Delete throws if the cache directory does not exist, and the method then returns
                // false. Otherwise the wipe ensures only the downloaded copy is in the cache.
                localDirectory.Delete(true);
                localDirectory.Create();
                var ftpResult = FluentFTPHelper.DownloadFile(FluentFTPHelper.ftpClient, remoteFilePath, _userDataFileConfig.LocalCacheDirectory);
                if (ftpResult.Code == FTPExecuteCode.Succeed) {
                    var pathNodes = remoteFilePath.Split("/");
                    string localUserDB = Path.Combine(_userDataFileConfig.LocalCacheDirectory, pathNodes.Last());
                    // Overwrites the working database under the fixed name JTUser.db.
                    File.Copy(localUserDB, Path.Combine(_userDataFileConfig.LocalDirectory, "JTUser.db"), true);
                    return true;
                }
            
            }catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return false;
        }
        public bool DataFileUpload()
        {
            try
            {
                // One timestamp names both the cache copy and the uploaded file, so the remote
                // name sorts correctly in UserDataCompare.
                string currentTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                if (File.Exists(Path.Combine(_userDataFileConfig.LocalDirectory, "JTUser.db")))
                {
                    DirectoryInfo localDirectory = new DirectoryInfo(_userDataFileConfig.LocalCacheDirectory);
                    if (!localDirectory.Exists)
                    {
                        localDirectory.Create();
                    }
                    File.Copy(Path.Combine(_userDataFileConfig.LocalDirectory, "JTUser.db"), Path.Combine(_userDataFileConfig.LocalCacheDirectory, $"JTUser-{currentTime}.db"), true);
                    // Empties the remote directory first, so after a successful upload it holds
                    // only this snapshot.
                    FluentFTPHelper.RefreshRemoteDirectoryAllFiles(FluentFTPHelper.ftpClient, _userDataFileConfig.RemoteDirectory);
                    var ftpResult = FluentFTPHelper.UploadFile(FluentFTPHelper.ftpClient, Path.Combine(_userDataFileConfig.RemoteDirectory, $"JTUser-{currentTime}.db"), Path.Combine(_userDataFileConfig.LocalCacheDirectory, $"JTUser-{currentTime}.db"));
                    return ftpResult.Code == FTPExecuteCode.Succeed;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return false;
        }
    }
}
