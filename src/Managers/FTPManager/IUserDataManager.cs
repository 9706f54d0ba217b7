using System;

namespace Garretor.User.Managers.FTPManager
{
    /// <summary>
    /// 用户数据管理接口
    /// </summary>
    public interface IUserDataManager
    {
        /// <summary>
        /// 将本地用户数据表和服务器的文件进行比较
        /// 判断本地哪些文件需要更新
        /// </summary>
        ValueTuple<bool, string> UserDataCompare();
        /// <summary>
        ///  将本地用户数据文件更新为指定版本的
        /// </summary>
        bool DataFileUpdate(string remoteFilePath);

        /// <summary>
        /// 用户数据文件同步到远端的路径中
        /// </summary>
        bool DataFileUpload();
    }
}
